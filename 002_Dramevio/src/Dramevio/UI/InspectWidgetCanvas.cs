/*
 * Forwards each drag delta from this object's OnDrag message to OnCnavasDrag subscribers, and does
 * nothing when there are none.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class InspectWidgetCanvas : MonoBehaviour
    {
    public delegate void InspectCanvasDrag(Vector2 delta);
    
    public event InspectCanvasDrag OnCnavasDrag;

    void OnDrag(Vector2 delta)
    {
        if (OnCnavasDrag != null)
        {
            OnCnavasDrag(delta);
        }
    }
        
    }

}
