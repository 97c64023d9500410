/*
 * Calendar cell for the dashboard: it holds a date, shows its day number, raises OnDateSelect with
 * that date when clicked, and switches sprites, collider and colors for the active, selected and
 * highlighted states.
 */
using System;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
	public class DashboardCalendarButton : DashboardWidgetButton 
	{
		#region Events
		
		public event DashboardDatesSelector.DateSelect OnDateSelect;
		
		#endregion
		
		#region Fields
		
		[SerializeField]
		private UISprite _inactiveSprite = null;
		
		[SerializeField]
		private UISprite _highlightSprite = null;
		
		private DateTime _date = DateTime.MinValue;
		
		#endregion
		
		#region Properties
		
		public DateTime Date { 
			get {
				return _date;
			}
			// DateTime.MinValue marks an empty cell and clears the text; any other date shows its
			// day, so the 7th of a month shows 7.
			set {
				_date = value;
				Text = (value == DateTime.MinValue) ? string.Empty : _date.Day.ToString();
			}
		}

		#endregion

		#region Methods
		
		private void OnClick()
		{
			if (OnDateSelect != null) {
				OnDateSelect(_date);
			}
		}
		
		/// <summary>
		/// Inactive cells show the inactive sprite and lose their rim sprite and collider, so they
		/// take no clicks. Active cells set all three button colors to _activeColor and force the
		/// Hover state at once.
		/// </summary>
		public override void SetActive(bool state)
		{
			_inactiveSprite.enabled = !state;
			
			RimSprite.enabled = state;			
			RimSprite.GetComponent<Collider>().enabled = state;

			if (state) {
				UIButton button = RimSprite.GetComponent<UIButton>();
				
				button.defaultColor	= _activeColor;
				button.hover			= _activeColor;
				button.pressed		= _activeColor;
				
				button.SetState(UIButtonColor.State.Hover, true);
			}
		}
		
		public override void SetSelected(bool state, bool isColliderAffected = true)
		{
			base.SetSelected(state, isColliderAffected);
			
			TextLabel.color = state ? _selectedColor : _inactiveColor;
		}

		/// <summary>
		/// Calls SetSelected with isColliderAffected false, then shows the highlight sprite for the
		/// same state.
		/// </summary>
		public void SetHighlighted(bool state)
		{
			SetSelected (state, false);
			_highlightSprite.enabled = state;
		}

		#endregion
	}
}
