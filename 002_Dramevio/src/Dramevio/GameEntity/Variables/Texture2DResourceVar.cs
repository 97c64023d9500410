/*
 * Holds a texture's resource key and reads the texture back from the ResourceManager, typed as
 * Texture2D.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A loaded texture, by its resource key.
    /// </summary>
    [Serializable]
    public class Texture2DResourceVar : ResourceVar
    {
        public Texture2DResourceVar()
        {
        }

        public Texture2DResourceVar(string resourceKey) : base(resourceKey)
        {
        }

        [JsonIgnore]
        public Texture2D Texture
        {
            // Looked up again on every read; nothing is cached here.
            get { return GetValue<Texture2D>(); }
        }
    }
}
