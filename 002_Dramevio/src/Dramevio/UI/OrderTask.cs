/*
 * A draggable task tile that shows either a plain text name or an icon with its own name label. It
 * turns drag-and-drop activity into events that carry the task itself. Drops reported by the
 * attached HKUIDragAndDropItem, whether onto a placeholder, a base or a missing surface, are
 * forwarded with this task added. Unity drag messages become start, drag and end events, and the
 * subscriptions to the drop item exist only while the component is enabled.
 */
using UnityEngine;

namespace Dramevio.UI
{
	public class OrderTask : MonoBehaviour
	{
		public delegate void DragEvent(OrderTask task);
		public event DragEvent OnTaskDragStart;
		public event DragEvent OnTaskDrag;
		public delegate void DropEvent(OrderTask task, OrderPlaceHolder ph);
		public event DropEvent OnTaskPlaceHolderDrop;
		public event DragEvent OnTaskBaseDrop;
		public event DragEvent OnTaskMissingSurfaceDrop;
		public event DragEvent OnTaskDragEnd;

		[SerializeField] private HKUIDragAndDropItem _ddi = null;
		[SerializeField] private UISprite _iconSprite = null;
		[SerializeField] private UILabel _nameLabel = null;
		[SerializeField] private UILabel _iconNameLabel = null;
		public string tKey;

		public string IconName
		{
			get{ return _iconSprite.spriteName; }
			set
			{
				_iconSprite.spriteName = value;
				// A null or empty icon name leaves label visibility unchanged, while a non-empty
				// one switches to the icon-name label.
				if (!string.IsNullOrEmpty(value))
				{
					_nameLabel.gameObject.SetActive(false);
					_iconNameLabel.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// This setter always falls back to the plain text label, so set TaskName before IconName
		/// when an icon should show.
		/// </summary>
		public string TaskName
		{
			get{ return _nameLabel.text; }
			set
			{
				_nameLabel.text = value;
				_iconNameLabel.text = value;
				_nameLabel.gameObject.SetActive(true);
				_iconNameLabel.gameObject.SetActive(false);
			}
		}

		public UIAtlas AtlasName
		{
			get{ return _iconSprite.atlas; }
			set
			{
				_iconSprite.atlas = value;
				// Whenever an atlas is assigned, the name label's left anchor is set to an
				// absolute offset of 80.
				_nameLabel.leftAnchor.absolute = 80;
			}
		}

		/// <summary>
		/// This pairs with OnDisable so handlers are attached only while enabled.
		/// </summary>
		void OnEnable()
		{
			_ddi.OnOrderPlaceHolderDrop += OrderPlaceHolderOnDrop;
			_ddi.OnOrderBaseDrop += OrderBase_OnDrop;
			_ddi.OnMissingSurfaceDrop += MissingSurface_OnDrop;
		}

		void OnDisable()
		{
			_ddi.OnOrderPlaceHolderDrop -= OrderPlaceHolderOnDrop;
			_ddi.OnOrderBaseDrop -= OrderBase_OnDrop;
			_ddi.OnMissingSurfaceDrop -= MissingSurface_OnDrop;
		}

		void MissingSurface_OnDrop()
		{
			if (OnTaskMissingSurfaceDrop != null)
			{ OnTaskMissingSurfaceDrop(this); }
		}

		void OrderBase_OnDrop()
		{
			if (OnTaskBaseDrop != null)
			{ OnTaskBaseDrop(this); }
		}

		void OrderPlaceHolderOnDrop(OrderPlaceHolder oph)
		{
			if (OnTaskPlaceHolderDrop != null)
			{ OnTaskPlaceHolderDrop(this, oph); }
		}

		void OnDragStart()
		{
			if (OnTaskDragStart != null)
			{ OnTaskDragStart(this); }
		}

		/// <summary>
		/// The delta is ignored, so listeners receive only the task.
		/// </summary>
		void OnDrag(Vector2 delta)
		{
			if (OnTaskDrag != null)
			{ OnTaskDrag(this); }
		}
			
		void OnDragEnd()
		{
			// The collider is re-enabled before listeners are notified.
			GetComponent<Collider>().enabled = true;
			if (OnTaskDragEnd != null)
			{ OnTaskDragEnd(this); }
		}
	}
}
