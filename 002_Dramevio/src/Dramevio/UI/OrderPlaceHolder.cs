/*
 * A numbered slot component that shows its number on a label, switches its background between the
 * color captured on enable and a highlight color, and holds a reference to one OrderTask.
 */
using UnityEngine;

namespace Dramevio.UI
{
	public class OrderPlaceHolder : MonoBehaviour
	{
		[SerializeField] private UILabel _numberLabel = null;
		public UISprite bgrdSprite;
		public Color highLightColor;

		private int _number;
		public int Number
		{
			get{ return _number; }
			set
			{
				_number = value;
				_numberLabel.text = value.ToString();
			}
		}

		public bool IsHighlighted
		{
			get{ return bgrdSprite.color == highLightColor; }
			// Clearing restores the color captured in OnEnable, and the getter compares exact
			// colors.
			set{ bgrdSprite.color = (value == false) ? _defaultColor : highLightColor; }
		}

		private OrderTask _task;
		public OrderTask Task
		{
			get{ return _task; }
			set{ _task = value; }
		}

		void OnEnable()
		{
			_defaultColor = bgrdSprite.color;
		}

		private Color _defaultColor;

		public void ShowNumber(bool state)
		{
			NGUITools.SetActive(_numberLabel.gameObject, state);
		}
	}
}
