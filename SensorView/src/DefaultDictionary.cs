/*
 * Wraps a Dictionary so that reading a missing key through the indexer creates the entry. Every
 * other member passes straight through to the inner dictionary, so only the indexer getter and Add
 * behave differently from a plain Dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace SensorView
{
    /// <summary>
    /// A dictionary whose indexer creates a missing entry: reading an absent key stores and
    /// returns the factory's value (default(V) without a factory). Add replaces an existing value.
    /// </summary>
    public class DefaultDictionary<K, V> : IDictionary<K, V>
    {
        private readonly Dictionary<K, V> _items = new Dictionary<K, V>();
        /// <summary>
        /// Null when the parameterless constructor is used; missing entries then get default(V),
        /// which is null for reference types.
        /// </summary>
        private readonly Generator<V> _factory;

        public DefaultDictionary()
        {
        }

        public DefaultDictionary(Generator<V> factory)
        {
            _factory = factory;
        }

        public V this[K key]
        {
            get
            {
                V value;
                // TryGetValue keeps to one lookup for a present key; an entry stored as null or
                // default(V) counts as present and is returned as it is.
                if (!_items.TryGetValue(key, out value))
                {
                    value = _factory != null ? _factory() : default(V);
                    // Stores the new value, so a later read returns the same instance; a factory
                    // that makes a list, for example, lets callers write dict[k].Add(x) and keep
                    // the list.
                    _items[key] = value;
                }

                return value;
            }
            set { _items[key] = value; }
        }

        public void Add(K key, V value)
        {
            // Uses the indexer setter, so an existing key is overwritten instead of throwing
            // ArgumentException as Dictionary.Add does.
            _items[key] = value;
        }

        public void Add(KeyValuePair<K, V> item)
        {
            Add(item.Key, item.Value);
        }

        public ICollection<K> Keys { get { return _items.Keys; } }
        public ICollection<V> Values { get { return _items.Values; } }
        /// <summary>
        /// Includes the entries that the indexer created when an absent key was only read.
        /// </summary>
        public int Count { get { return _items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public bool ContainsKey(K key)
        {
            return _items.ContainsKey(key);
        }

        public bool Remove(K key)
        {
            return _items.Remove(key);
        }

        public bool TryGetValue(K key, out V value)
        {
            // Unlike the indexer, this never creates an entry: a missing key gives false and
            // default(V).
            return _items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(KeyValuePair<K, V> item)
        {
            return ((ICollection<KeyValuePair<K, V>>)_items).Contains(item);
        }

        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<K, V>>)_items).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<K, V> item)
        {
            return ((ICollection<KeyValuePair<K, V>>)_items).Remove(item);
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
