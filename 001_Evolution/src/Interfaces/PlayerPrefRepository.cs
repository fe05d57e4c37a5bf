/*
 * Stores items of type T as JSON strings in Unity PlayerPrefs, each under the key prefix followed
 * by its integer id. An index from id to key is kept as JSON under "Indices" plus the prefix. The
 * constructor loads that index, and each Store and Remove rewrites it, so GetAll and Clear can
 * reach every stored key.
 */
using System.Collections.Generic;
using Evolution.Common;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Evolution.Interfaces
{
    public class PlayerPrefRepository<T> : IRepository<T>
    {
        private readonly string _keyPrefix;

        private readonly string IndexIndex;

        private Dictionary<int, string> _indices = new Dictionary<int, string>();

        /// <summary>
        /// With no saved index, the empty default string deserializes to null and the empty map is
        /// kept.
        /// </summary>
        public PlayerPrefRepository(string id = "KeyValueStore_")
        {
            _keyPrefix = id;
            IndexIndex = "Indices" + id;

            var indexString = PlayerPrefs.GetString(IndexIndex, "");
            var indices = JsonConvert.DeserializeObject<Dictionary<int, string>>(indexString);
            if (indices != null)
                _indices = indices;
        }

        public IEnumerable<T> GetAll()
        {
            List<int> removeIndices = new List<int>();
            List<T> list = new List<T>();
            // Entries whose JSON reads back as null are collected first and removed after the
            // loop, since the dictionary cannot change while it is being enumerated.
            foreach (var item in _indices)
            {
                var jsonString = PlayerPrefs.GetString(item.Value);
                T t = JsonConvert.DeserializeObject<T>(jsonString);
                if (t == null)
                    removeIndices.Add(item.Key);
                else
                    list.Add(t);
            }
            foreach (int index in removeIndices)
            {
                Remove(index);
            }
            return list;
        }

        /// <summary>
        /// Storing an existing id overwrites its JSON; the index entry is added only once.
        /// </summary>
        public void Store(int id, T t)
        {
            var jsonString = JsonConvert.SerializeObject(t);
            PlayerPrefs.SetString($"{_keyPrefix}{id}", jsonString);
            PlayerPrefs.Save();

            if (!_indices.ContainsKey(id))
                _indices.Add(id, $"{_keyPrefix}{id}");

            // StoreIndices sets the index key without calling Save, unlike the item write above.
            StoreIndices();
        }

        /// <summary>
        /// Stores the item under the smallest id not yet used.
        /// </summary>
        public void Store(T t)
        {
            // With ids 0, 1 and 3 in use, the loop stops at 2.
            var id = 0;
            while (_indices.ContainsKey(id))
                id++;
            Store(id, t);
        }

        public T Get(int id)
        {
            // A missing key gives an empty string, which deserializes to the default of T.
            var jsonString = PlayerPrefs.GetString($"{_keyPrefix}{id}");
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        public void Clear()
        {
            foreach (var item in _indices)
            {
                PlayerPrefs.DeleteKey(item.Value);
            }

            _indices = new Dictionary<int, string>();
            PlayerPrefs.DeleteKey(IndexIndex);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The item is read back before its key is deleted, so the caller gets the removed value,
        /// or the default of T for an unknown id.
        /// </summary>
        public T Remove(int id)
        {
            var jsonString = PlayerPrefs.GetString($"{_keyPrefix}{id}");
            T item = JsonConvert.DeserializeObject<T>(jsonString);
            PlayerPrefs.DeleteKey($"{_keyPrefix}{id}");
            _indices.Remove(id);

            StoreIndices();
            return item;
        }

        private void StoreIndices()
        {
            var jsonString = JsonConvert.SerializeObject(_indices);
            PlayerPrefs.SetString(IndexIndex, jsonString);
        }
    }
}
