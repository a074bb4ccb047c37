// Serializable dictionary: keys and values are kept in two serialized lists (so that copies of the
// owning asset or component keep them); the indexer reads and writes entries by key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiveRix
{
    [Serializable]
    public class UDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public TValue this[TKey key]
        {
            get
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    throw new KeyNotFoundException("Key not found: " + key);
                }
                return values[index];
            }
            set
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    keys.Add(key);
                    values.Add(value);
                }
                else
                {
                    values[index] = value;
                }
            }
        }
    }
}
