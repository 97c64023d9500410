using UnityEngine;

namespace Dramevio.Extensions
{
    /// <summary>
    /// Lets a drag on this object move two scroll views, one horizontal and one vertical, as
    /// UIDragScrollView does for one. The owner sets both views.
    /// </summary>
    public class TwinDragScrollView : MonoBehaviour
    {
        public UIScrollView horizontalScrollView;
        public UIScrollView verticalScrollView;
    }
}
