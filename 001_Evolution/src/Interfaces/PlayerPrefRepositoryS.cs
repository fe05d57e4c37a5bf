/*
 * Stores items of T as serialized strings in Unity PlayerPrefs under the key prefix plus an
 * integer id. An id-to-key index, saved as JSON under "Indices" plus the prefix, is loaded in the
 * constructor and rewritten after every Store or Remove, so GetAll and Clear can find the items
 * again. GetAll removes entries whose stored string deserializes to null. The index always goes
 * through JsonConvert, while items use the injected serializer, which defaults to
 * JsonDotNetSerializer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Evolution.Interfaces
{
    public class PlayerPrefRepositoryS<T> : IRepository<T>
    {
        /// <summary>
        /// Key of the saved index, built from the prefix, so repositories with different prefixes
        /// keep separate indexes.
        /// </summary>
        private readonly string _indexIndex;
        private readonly string _keyPrefix;
        private readonly ISerializer _serializer;
        /// <summary>
        /// Maps each id to its full PlayerPrefs key; it starts empty and is replaced by the saved
        /// index when one exists.
        /// </summary>
        private Dictionary<int, string> _indices = new Dictionary<int, string>();
 
        public PlayerPrefRepositoryS(string id = "KeyValueStore_", ISerializer serializer = null)
        {
            _keyPrefix = id;
            _serializer = serializer;
            if (_serializer == null) _serializer = new JsonDotNetSerializer();
 
            _indexIndex = "Indices" + id;
 
            // With no saved index, GetString returns "" and deserialization gives no dictionary,
            // so the null check below keeps the empty one.
            var indicesJson = PlayerPrefs.GetString(_indexIndex, "");
            var indices = JsonConvert.DeserializeObject<Dictionary<int, string>>(indicesJson);
 
            if (indices != null)
                _indices = indices;
        }
 
        /// <summary>
        /// Returns the lowest non-negative id not yet indexed by scanning upward; for ids {0, 1, 3}
        /// it returns 2.
        /// </summary>
        private int GetUniqueId()
        {
            var result = 0;
 
            while (_indices.ContainsKey(result))
            {
                result++;
            }
 
            return result;
        }
 
        private void StoreIndices()
        {
            PlayerPrefs.SetString(_indexIndex, JsonConvert.SerializeObject(_indices));            
        }
 
 
 
        /// <summary>
        /// The item is read before its key is deleted so it can be returned; for a missing key the
        /// result is whatever the serializer gives for an empty string.
        /// </summary>
        public T Remove(int id)
        {
            var itemJsonString = PlayerPrefs.GetString(_keyPrefix + id);
            var item = _serializer.Deserialize<T>(itemJsonString);
 
            PlayerPrefs.DeleteKey(_keyPrefix + id);
            _indices.Remove(id);
 
            StoreIndices();
 
            return item;
        }
 
 
 
        /// <summary>
        /// Ids of unreadable items are collected first and removed after the loop, because removing
        /// from _indices while enumerating it would throw.
        /// </summary>
        public IEnumerable<T> GetAll()
        {
            var toDelete = new List<int>();
            var allItems = new List<T>();
 
            foreach (var index in _indices)
            {
                var jsonstring = PlayerPrefs.GetString(index.Value);
                var item = _serializer.Deserialize<T>(jsonstring);
 
                if (item == null)
                {
                    toDelete.Add(index.Key);
                }
                else allItems.Add(item);
            }
 
            foreach (var del in toDelete)
            {
                Remove(del);
            }
 
            return allItems;
        }
 
        /// <summary>
        /// Overwrites any item already stored under this id; the index entry is added only once.
        /// </summary>
        public void Store(int id, T t)
        {
            var jsonString = _serializer.Serialize(t);
 
            PlayerPrefs.SetString(_keyPrefix + id, jsonString);
            PlayerPrefs.Save();
 
            if(!_indices.ContainsKey(id))
                _indices.Add(id, _keyPrefix + id);

            StoreIndices();
        }
 
        /// <summary>
        /// The chosen id is not returned, so items stored this way are reached through GetAll.
        /// </summary>
        public void Store(T t)
        {
            var uniqueId = GetUniqueId();
            var jsonString = _serializer.Serialize(t);
 
            PlayerPrefs.SetString(_keyPrefix + uniqueId, jsonString);
            PlayerPrefs.Save();
 
            if (!_indices.ContainsKey(uniqueId))
                _indices.Add(uniqueId, _keyPrefix + uniqueId);

            StoreIndices();
        }
 
        /// <summary>
        /// Reads the key directly without consulting the index.
        /// </summary>
        public T Get(int id)
        {
            var jsonString = PlayerPrefs.GetString(_keyPrefix + id);
 
            return _serializer.Deserialize<T>(jsonString);
        }
 
 
        /// <summary>
        /// Deletes every indexed item, then the saved index itself, and saves so the deletion
        /// persists.
        /// </summary>
        public void Clear()
        {
            foreach (var index in _indices)
            {
                PlayerPrefs.DeleteKey(index.Value);
            }
 
            _indices = new Dictionary<int, string>();
            PlayerPrefs.DeleteKey(_indexIndex);
 
            PlayerPrefs.Save();
        }


    }
}
