using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelveRia
{
    [Serializable]
    public class KvPair<TKey, TValue>
    {
        [SerializeField] private TKey _key;
        [SerializeField] private TValue _value;

        public TKey Key { get => _key; set => _key = value; }
        public TValue Value { get => _value; set => _value = value; }
    }

    /// <summary>
    /// A dictionary serialized as a list of pairs; lookups walk the list and enumeration follows its
    /// order.
    /// </summary>
    [Serializable]
    public class KvDict<TItem, TKey, TValue> : IEnumerable<TItem> where TItem : KvPair<TKey, TValue>, new()
    {
        [SerializeField] private List<TItem> _items = new List<TItem>();

        private TItem Find(TKey key) => _items.Find(item => EqualityComparer<TKey>.Default.Equals(item.Key, key));

        /// <summary>
        /// value is default when the key is missing.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            var item = Find(key);
            value = item == null ? default : item.Value;
            return item != null;
        }

        /// <summary>
        /// Overwrites the pair with this key, or adds one at the end.
        /// </summary>
        public TValue this[TKey key]
        {
            set
            {
                var item = Find(key);
                if (item == null)
                    _items.Add(item = new TItem { Key = key });
                item.Value = value;
            }
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
