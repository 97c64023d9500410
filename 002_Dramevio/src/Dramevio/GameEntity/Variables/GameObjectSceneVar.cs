using System;
using Dramevio.Common.Resources;
using Dramevio.GameEntity.Core;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// An object of the lesson's scene, by the id it was placed under: the spawn tasks and the
    /// minigames that replace objects register each one in the ResourceManager under its id.
    /// </summary>
    [Serializable]
    public class GameObjectSceneVar : DataVar
    {
        public string ObjectID;

        private GameObjectBehaviour _goBehaviour;

        /// <summary>
        /// Looked up on first use and kept while the object lives; null if no such object is in
        /// the scene.
        /// </summary>
        [JsonIgnore]
        public GameObjectBehaviour GOBehaviour
        {
            get
            {
                if (!_goBehaviour)
                {
                    _goBehaviour = ResourceManager.Instance.GetResourceValue<GameObjectBehaviour>(ObjectID);
                }

                return _goBehaviour;
            }
            set { _goBehaviour = value; }
        }

        public override string GetResourceDependency()
        {
            return null;
        }

        public override string GetSerialized()
        {
            return ObjectID;
        }

        public override void SetSerialized(string serialized)
        {
            ObjectID = serialized;
            _goBehaviour = null;
        }
    }
}
