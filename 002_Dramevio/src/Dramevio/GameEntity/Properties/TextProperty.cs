/*
 * Keeps a text string on the object in a Unity-serialized field; Text reads and writes it.
 */
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// A text shown on the object.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Text")]
    public class TextProperty : ObjectProperty
    {
        [SerializeField]
        private string _text;

        public string Text
        {
            get { return _text; }
            // Only stores the value; nothing else is told of the change.
            set { _text = value; }
        }
    }
}
