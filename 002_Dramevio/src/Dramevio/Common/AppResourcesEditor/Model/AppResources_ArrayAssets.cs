/*
 * Data model for editing app resources. Each resource carries a key, a version, a value and two
 * hashes, and comparing the hashes marks it new, modified or missing. Resources are grouped either
 * as a keyed dictionary or as an editable array; the array tracks duplicate keys as conflicts and
 * can be turned into a dictionary. A manifest maps names to dictionaries and can be flattened into
 * a key-to-hash table. Keys, hashes, assets and conflict flags are marked JsonIgnore.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace Dramevio.Common.AppResourcesEditor.Model
{
    public class AppResourceData : ICloneable
    {
        public const string OS_PREFIX_VAR = "%OS%";
        public const string COMMON_PREFIX = "Common";

        [JsonIgnore]
        public string key;

        public int version;

        public string value;

        [JsonIgnore]
        public string currHash;
        [JsonIgnore]
        public string prevHash;

        [JsonIgnore]
        public UnityEngine.Object asset;

        public AppResourceData() 
        {
        }

        /// <summary>
        /// Copy used by Clone. asset is a Unity object reference, so the clone points to the same
        /// asset.
        /// </summary>
        private AppResourceData(AppResourceData source) : this()
        {
            asset = source.asset;
            key = source.key;
            value = source.value;
            currHash = source.currHash;
            prevHash = source.prevHash;
            version = source.version;
            IsConflicted = source.IsConflicted;
        }

        /// <summary>
        /// The two hashes decide the state. Both set and different means modified, only currHash
        /// set means new, and only prevHash set means missing. Both empty, or both equal, means
        /// none of these.
        /// </summary>
        public bool IsModified
        { 
            get
            {
                return !string.IsNullOrEmpty(prevHash) && !string.IsNullOrEmpty(currHash) && currHash != prevHash;
            }
        }

        public bool IsNew
        { 
            get
            {
                return string.IsNullOrEmpty(prevHash) && !string.IsNullOrEmpty(currHash);
            }
        }

        public bool IsMissing
        { 
            get
            {
                return !string.IsNullOrEmpty(prevHash) && string.IsNullOrEmpty(currHash);
            }
        }

        [JsonIgnore]
        public bool IsConflicted
        { 
            get;
            set;
        }

        public object Clone()
        {
            return new AppResourceData(this);
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class AppResourceHashData 
    {
        [System.Runtime.Serialization.DataMember]
        private Dictionary<string, string> _hash;

        public AppResourceHashData()
        {
            _hash = new Dictionary<string, string>();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an absent key, so call ContainsKey first.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return _hash[key];
            }
        }

        public bool ContainsKey(string key)
        {
            return _hash.ContainsKey(key);
        }

        /// <summary>
        /// Throws on a duplicate key; AddOrReplace overwrites instead.
        /// </summary>
        public void Add(string key, string value)
        {
            _hash.Add(key, value);
        }

        public void AddOrReplace(string key, string value)
		{
			if(_hash.ContainsKey(key))
			{
                _hash.Remove(key);
			}
			_hash.Add(key, value);
		}

        public void Remove(string key)
        {
            _hash.Remove(key);
        }

        /// <summary>
        /// Flattens every dictionary of the manifest into one key-to-currHash table. A key that
        /// appears in several dictionaries keeps the hash from the last one visited.
        /// </summary>
        public static AppResourceHashData Create(AppResourcesManifest manifest)
        {
            var hashData = new AppResourceHashData();
            foreach(var dicEntry in manifest.dictionaries)
            {
                foreach(var valueEntry in dicEntry.Value.resources)
                {
                    hashData.AddOrReplace(valueEntry.Key, valueEntry.Value.currHash);
                }
            }

            return hashData;
        }

    }

    public class AppResourceMeta
    {
        public string key;

        #region Constructor
		
		public AppResourceMeta ()
		{
		}
		
		#endregion
    }

    public class AppResourcesDictionary : ICloneable
    {
        public Dictionary<string, AppResourceData> resources
        {
            get;
            set;
        }

        #region Constructor
		
		public AppResourcesDictionary ()
		{
            resources = new Dictionary<string, AppResourceData>();
		}

        /// <summary>
        /// Deep copy: each resource is cloned, so edits to the copy do not reach the source
        /// entries.
        /// </summary>
        private AppResourcesDictionary(AppResourcesDictionary source) : this()
        {
            foreach(var entry in source.resources)
            {
                resources.Add(entry.Key, (AppResourceData)entry.Value.Clone());
            }
            IsMissing = source.IsMissing;
        }

        [JsonIgnore]
        public bool IsMissing
        {
            get;
            set;
        }

        public object Clone()
        {
            return new AppResourcesDictionary(this);
        }
		
		#endregion
    }

    public class AppResourcesArray : ICloneable
    {
        public List<AppResourceData> resources;

        [JsonIgnore]
        public UnityEngine.Object asset;

        #region Constructor
		
		public AppResourcesArray ()
		{
            resources = new List<AppResourceData>();
		}

        private AppResourcesArray(AppResourcesArray source) : this()
        {
            asset = source.asset;
            foreach(var res in source.resources)
            {
                resources.Add((AppResourceData)res.Clone());
            }
            IsMissing = source.IsMissing;
        }
		
		#endregion

        public bool IsMissing 
        {
            set;
            get;
        }

        public bool ContainsKey(string key)
        {
            // Linear scan that is true if any entry has the key.
            return resources.Find(r => r.key == key) != null;
        }

        /// <summary>
        /// Renames the resource and refreshes the conflict flags. Example: with keys [a, a, b],
        /// renaming the second a to b leaves one a, whose flag is cleared, and two b entries, which
        /// are both marked conflicted. Renaming to the current key does nothing.
        /// </summary>
        public void UpdateKey(string newKey, AppResourceData resource)
        {
            if(resource.key == newKey)
            {
                return;
            }
            
            var oldKey = resource.key;
            resource.key = newKey; 
            // The renamed entry starts unflagged. If it is in the list, the duplicate check below
            // flags it again when newKey is already taken.
            resource.IsConflicted = false;
            var matched = resources.FindAll(r => r.key == oldKey);
            // Exactly one entry left under the old key means it is no longer a duplicate.
            if(matched.Count == 1)
            {
                matched.ForEach(r => r.IsConflicted = false);
            }
            matched = resources.FindAll(r => r.key == newKey);
            if(matched.Count > 1)
            {
                matched.ForEach(r => r.IsConflicted = true);
            }
        }

        public bool HasConflicts()
        {
            return resources.Find(r => r.IsConflicted) != null;
        }

        public object Clone()
        {
            return new AppResourcesArray(this);
        }

        /// <summary>
        /// The first resource for each key wins and later duplicates are dropped; entries are
        /// shared, not cloned. Example: [a(v1), a(v2)] gives a dictionary holding only a(v1).
        /// </summary>
        public AppResourcesDictionary ToDictionary()
        {
            var dictionary = new AppResourcesDictionary();
            dictionary.IsMissing = IsMissing;
            foreach(var res in resources)
            {
                if(!dictionary.resources.ContainsKey(res.key))
                {
                    dictionary.resources.Add(res.key, res);
                }
            }
            return dictionary;
        }
    }

    public class AppResourcesManifest : ICloneable
    {
        public const string MANIFEST_FILENAME = "manifest";

        public int version;
        public int subversion;

        public Dictionary<string, AppResourcesDictionary> dictionaries;

        #region Constructor
		
		public AppResourcesManifest ()
		{
            dictionaries = new Dictionary<string, AppResourcesDictionary>();
		}
		
		public AppResourcesManifest (int version, int subversion) : this()
		{
            this.version = version;
            this.subversion = subversion;
		}

        /// <summary>
        /// Copies the version numbers and adds the source's dictionary objects themselves, so Clone
        /// shares those dictionaries with the source.
        /// </summary>
        public AppResourcesManifest (AppResourcesManifest source) : this(source.version, source.subversion)
        {
            AddDictionaries(source.dictionaries);
        }
		
		#endregion

        /// <summary>
        /// A duplicate name is logged as an error and skipped, so the first dictionary added under
        /// that name stays.
        /// </summary>
        public void AddDictionary(string key, AppResourcesDictionary dic)
        {
            if(dictionaries.ContainsKey(key))
            {
                Debug.LogError("Manifest has already contained " + key + " dectionary!");
                return;
            }
            dictionaries.Add(key, dic);
        }

        public void AddDictionaries(Dictionary<string, AppResourcesDictionary> dics)
        {
            foreach(var kvpEntry in dics)
            {
                AddDictionary(kvpEntry.Key, kvpEntry.Value);
            }
        }

        public object Clone()
        {
            return new AppResourcesManifest(this);
        }
    }
}
