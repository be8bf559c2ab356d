// Stand-in for UniRx's ReactiveDictionary: a dictionary that reports replaced values through ObserveReplace.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue NewValue { get; }

        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key;
            NewValue = newValue;
        }
    }

    public class ReactiveDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _inner = new Dictionary<TKey, TValue>();
        private readonly Subject<DictionaryReplaceEvent<TKey, TValue>> _replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        // Setting an existing key raises a replace event, even for an equal value; a new key is just added.
        public TValue this[TKey key]
        {
            get => _inner[key];
            set
            {
                if (_inner.TryGetValue(key, out var oldValue))
                {
                    _inner[key] = value;
                    _replace.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, oldValue, value));
                }
                else
                {
                    _inner[key] = value;
                }
            }
        }

        public void Add(TKey key, TValue value) => _inner.Add(key, value);

        public bool ContainsKey(TKey key) => _inner.ContainsKey(key);

        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => _replace;
    }
}
