// Stand-in for UnityEngine.Animator: animates nothing; records the parameters, the last trigger and the last state played.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        // Stand-in only: what the game last asked for.
        public string LastTrigger { get; private set; }
        public string LastPlayed { get; private set; }

        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs, like Unity's own hash.
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var ch in name) hash = (hash ^ ch) * 16777619;
                Names[hash] = name;
                return hash;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
            LastTrigger = Names.TryGetValue(id, out var name) ? name : id.ToString();
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);

        public void SetBool(string name, bool value) => _bools[StringToHash(name)] = value;
        public bool GetBool(string name) => _bools.TryGetValue(StringToHash(name), out var v) && v;

        public void Play(string stateName) => LastPlayed = stateName;
    }
}
