/*
 * Wraps a private Dictionary and raises CollectionChanged after each successful change, with
 * KeyValuePair items so handlers get both the key and the value. Reads and enumeration go straight
 * to the inner dictionary. The indexer setter, Add, Remove and Clear are the only ways to change
 * it, because Keys and Values are the inner dictionary's read-only views. Each event fires after
 * the inner dictionary has changed, so handlers already see the new contents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DCSMP.Utility
{
    /// <summary>
    /// A dictionary that tells of its changes: Add and Remove carry the pair, setting an existing
    /// key carries the new pair and the old one (Replace), and Clear raises a Remove for each pair,
    /// so listeners learn which entries left.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                TValue old;
                // For a present key, Replace carries the new pair first and the old pair second,
                // even when the value is unchanged. An absent key goes through Add and raises Add
                // instead.
                if (dictionary.TryGetValue(key, out old))
                {
                    dictionary[key] = value;
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys => dictionary.Keys;

        public ICollection<TValue> Values => dictionary.Values;

        public int Count => dictionary.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // A duplicate or null key makes Dictionary.Add throw before the event, so no
            // notification is sent for it.
            dictionary.Add(key, value);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                new KeyValuePair<TKey, TValue>(key, value)));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            TValue old;
            // A missing key returns false and raises nothing.
            if (!dictionary.TryGetValue(key, out old))
            {
                return false;
            }
            dictionary.Remove(key);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                new KeyValuePair<TKey, TValue>(key, old)));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match; values are compared with the default
            // equality comparer.
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            // The keys are copied first because Remove changes the dictionary while the loop runs.
            // An empty dictionary raises nothing, and Clear never raises a Reset.
            foreach (TKey key in new List<TKey>(dictionary.Keys))
            {
                Remove(key);
            }
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>) dictionary).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>) dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Runs synchronously on the caller's thread; with no subscribers nothing happens.
            CollectionChanged?.Invoke(this, e);
        }
    }
}
