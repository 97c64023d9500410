using UnityEngine;

namespace Dramevio.UI.View
{
    /// <summary>
    /// A sprite look (active or inactive) that a view keeps a reference to; nothing reads it yet.
    /// </summary>
    public class UISpriteStyleBehaviour : MonoBehaviour
    {
    }
}
