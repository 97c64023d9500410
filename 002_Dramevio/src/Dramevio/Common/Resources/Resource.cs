using System;
using UnityEngine;

namespace Dramevio.Common.Resources
{
    /// <summary>
    /// A loaded piece of content under its key: a texture, audio clip, prefab, text or file path. Disposing it
    /// tells the listeners (for example to unload its bundle) and lets the content go.
    /// </summary>
    [Serializable]
    public class Resource : IDisposable
    {
        public event Action<Resource> OnDispose;

        public string Key { get; private set; }
        public object Data { get; private set; }

        /// <summary>
        /// The text of the content: a string as it is, a text asset's text, otherwise null.
        /// </summary>
        public string DataAsString
        {
            get
            {
                var textAsset = Data as TextAsset;
                return textAsset != null ? textAsset.text : Data as string;
            }
        }

        public static Resource CreateResource(string key, object data)
        {
            return new Resource { Key = key, Data = data };
        }

        public void Dispose()
        {
            if (OnDispose != null)
            {
                OnDispose(this);
            }
            Data = null;
        }
    }
}
