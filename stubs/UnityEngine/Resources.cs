// Stand-in for Unity's Resources: the assets under the game's Resources folder, loaded by path without the
// extension. A .json file fills a ScriptableObject by Unity's field rules, other text files become TextAssets,
// and art (textures, audio clips, prefabs) is a blank placeholder, since no art ships with the code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".xml", ".bytes", ".csv" };
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static string _folder;

        /// <summary>The Resources folder: 002_Dramevio/Resources found above the working or base directory, unless set.</summary>
        public static string folder
        {
            get { return _folder ?? (_folder = FindFolder()); }
            set
            {
                _folder = value;
                Loaded.Clear();
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>As in Unity, loading the same asset again gives the same object until it is unloaded.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (Loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = Read(path, systemTypeInstance);
            if (asset != null) Loaded[key] = asset;
            return asset;
        }

        /// <summary>Every object of the type, active or not, assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Live.OfType<T>().Where(o => !o.Destroyed).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            Loaded.Clear();
            return new AsyncOperation { isDone = true };
        }

        private static Object Read(string path, Type type)
        {
            var name = Path.GetFileName(path);
            var file = FindFile(path);
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type) && Path.GetExtension(file) == ".json")
            {
                var asset = ScriptableObject.CreateInstance(type);
                Fill(asset, JObject.Parse(File.ReadAllText(file)), 0);
                asset.name = name;
                return asset;
            }
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            if (type == typeof(GameObject)) return Prefab(name);
            return null;
        }

        /// <summary>
        /// A prefab is an asset, not part of the scene: Find does not see it or the components it grows, they get no
        /// messages, and Instantiate copies it in.
        /// </summary>
        internal static GameObject Prefab(string name)
        {
            var go = new GameObject(name, true) { Blank = true, Asset = true };
            Object.Live.Remove(go.transform);
            Object.Live.Remove(go);
            return go;
        }

        private static string FindFile(string path)
        {
            if (folder == null) return null;
            var dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => TextExtensions.Contains(Path.GetExtension(f)));
        }

        private static string FindFolder()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "002_Dramevio", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            return null;
        }

        /// <summary>Sets each field Unity serializes from the member of the same name; fields the JSON lacks keep their values.</summary>
        private static void Fill(object target, JObject json, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType()))
            {
                JToken token;
                if (json.TryGetValue(field.Name, out token)) field.SetValue(target, Value(token, field.FieldType, depth));
            }
        }

        private static object Value(JToken token, Type type, int depth)
        {
            // References to other assets are not written in this format.
            if (typeof(Object).IsAssignableFrom(type) || depth > 10) return null;
            var element = Serialization.ElementType(type);
            if (element != null)
            {
                var items = token.Type == JTokenType.Array ? token.Select(t => Value(t, element, depth + 1)).ToList() : new List<object>();
                var list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                return list;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return token.ToObject(type);
            var value = Activator.CreateInstance(type, true);
            if (token is JObject) Fill(value, (JObject)token, depth + 1);
            return value;
        }
    }
}
