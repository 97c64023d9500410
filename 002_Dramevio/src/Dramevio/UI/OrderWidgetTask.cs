/*
 * A draggable task card that passes drag and drop notifications on to listeners, with itself as
 * the first argument. The three drop notifications come from the drag-and-drop item and are
 * subscribed only while the card is enabled, so a disabled card forwards none of them. The drag
 * start, drag and drag end handlers are not subscribed here; they run when the UI event system
 * sends those messages by name.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class OrderWidgetTask : MonoBehaviour
    {
        [SerializeField]
        HKUIDragAndDropItem _ddi;
        [SerializeField]
        UILabel _nameLabel;

        /// <summary>
        /// Key that the owning order uses to find this card and to report it in the result order.
        /// </summary>
        public string tKey;

        /// <summary>
        /// Reads and writes the label text directly, so the name is kept in one place only.
        /// </summary>
        public string TaskName
        {
            get { return _nameLabel.text; }
            set { _nameLabel.text = value; }
        }

        public delegate void DragEvent (OrderWidgetTask task);
        public delegate void DropEvent (OrderWidgetTask task, GameObject surface);
        public event DragEvent OnTaskDragStart;
        public event DragEvent OnTaskDrag;
        public event DragEvent OnTaskDragEnd;
        public event DragEvent OnTaskMissingSurfaceDrop;
        public event DragEvent OnTaskBaseDrop;
        public event DropEvent OnTaskAreaDrop;

        /// <summary>
        /// Each enable adds exactly one handler per event and each disable removes it, so repeated
        /// enable and disable cycles never stack duplicate forwards.
        /// </summary>
        void OnEnable()
        {
            _ddi.OnSurfAreaDrop += OrderArea_OnDrop;
            _ddi.OnOrderBaseDrop += OrderBase_OnDrop;
            _ddi.OnMissingSurfaceDrop += MissingSurface_OnDrop;
        }

        void OnDisable()
        {
            _ddi.OnSurfAreaDrop -= OrderArea_OnDrop;
            _ddi.OnOrderBaseDrop -= OrderBase_OnDrop;
            _ddi.OnMissingSurfaceDrop -= MissingSurface_OnDrop;
        }

        /// <summary>
        /// Passes on the surface the card landed on, so the listener can choose a list from it.
        /// </summary>
        void OrderArea_OnDrop(GameObject go)
        {
            if(OnTaskAreaDrop != null)
            {
                OnTaskAreaDrop(this, go);
            }
        }

        void MissingSurface_OnDrop()
        {
            if(OnTaskMissingSurfaceDrop != null)
            {
                OnTaskMissingSurfaceDrop(this);
            }
        }

        void OrderBase_OnDrop()
        {
            if(OnTaskBaseDrop != null)
            {
                OnTaskBaseDrop(this);
            }
        }

        void OnDragStart()
        {
            if(OnTaskDragStart != null)
            {
                OnTaskDragStart(this);
            }
        }

        /// <summary>
        /// The movement delta is dropped, so listeners get only the card.
        /// </summary>
        void OnDrag(Vector2 delta)
        {
            if(OnTaskDrag != null)
            {
                OnTaskDrag(this);
            }
        }

        void OnDragEnd()
        {
            if(OnTaskDragEnd != null)
            {
                OnTaskDragEnd(this);
            }
        }
    }
}
