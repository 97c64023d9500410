/*
 * Empty marker component that tags objects as drop surfaces for dragged items.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class HKUIDragAndDropSurface : MonoBehaviour
    {
    }
}
