// Stand-in for UnityEngine.Animator: animates nothing; StringToHash gives stable ids, triggers are taken and ignored.
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs, like Unity's own hash.
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(int id)
        {
        }
    }
}
