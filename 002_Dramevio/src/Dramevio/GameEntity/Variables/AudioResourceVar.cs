using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A loaded audio clip, by its resource key.
    /// </summary>
    [Serializable]
    public class AudioResourceVar : ResourceVar
    {
        [JsonIgnore]
        public AudioClip Value
        {
            get { return GetValue<AudioClip>(); }
        }
    }
}
