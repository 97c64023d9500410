// Stand-in for Unity UI's Image: a component that shows a sprite when enabled. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
    }
}
