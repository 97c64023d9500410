// Stand-in for Unity's AssetBundle. A real bundle is built by the Unity editor, so a bundle file here is the
// list of its asset names, one a line; loading one of those names as a GameObject gives a blank prefab of
// that name, as Resources.Load does for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly string[] _assetNames;
        private readonly List<Object> _loaded = new List<Object>();

        private AssetBundle(string[] assetNames)
        {
            _assetNames = assetNames;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var names = Encoding.UTF8.GetString(binary).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => n.Trim().ToLowerInvariant()).ToArray();
            return new AssetBundleCreateRequest { assetBundle = new AssetBundle(names), isDone = true };
        }

        /// <summary>Lower case, as Unity gives them.</summary>
        public string[] GetAllAssetNames()
        {
            return (string[])_assetNames.Clone();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            Object asset = null;
            if (typeof(T) == typeof(GameObject) && name != null && _assetNames.Contains(name.ToLowerInvariant()))
            {
                asset = Resources.Prefab(Path.GetFileNameWithoutExtension(name));
                _loaded.Add(asset);
            }
            return new AssetBundleRequest { asset = asset, isDone = true };
        }

        /// <summary>With true, the assets loaded from the bundle go too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                _loaded.ForEach(a => DestroyImmediate(a, true));
            _loaded.Clear();
            DestroyImmediate(this);
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
