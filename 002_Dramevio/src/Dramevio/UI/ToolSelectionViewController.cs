/*
 * Lets a player step through a row of tool views one at a time with left and right arrow buttons.
 * OnEnable collects the child tool controllers and the grid, resets the selection to the first
 * tool, and wires the arrows. GoLeft and GoRight then clamp the index and run the same three
 * updates in turn: icon alpha, grid offset and arrow visibility. OnDisable clears the arrow
 * handlers and hides both arrows, so each enable starts from the same state.
 */
using UnityEngine;

namespace Dramevio.UI
{
	public class ToolSelectionViewController : MonoBehaviour
	{
		public UIButton leftArrow;
		public UIButton rightArrow;

		/// <summary>
		/// Index into _tools of the selected tool; GoLeft and GoRight keep it between 0 and the
		/// last index.
		/// </summary>
		private int _currentTool;
		private UIGrid _grid;
		private TrolleyToolViewController[] _tools;

		/// <summary>
		/// Unity calls OnEnable before Start, so on first activation this runs after OnEnable's
		/// SetGridPosition, which also gives x = 0 for tool 0.
		/// </summary>
		void Start ()
		{
			this.transform.localPosition = Vector3.zero;
		}

		void OnEnable ()
		{
			this._grid = this.GetComponent<UIGrid>();
			this._tools = GetComponentsInChildren<TrolleyToolViewController> ();
			this._currentTool = 0;

			this.UpdateTranspadency();
			this.SetGridPosition();
			if (leftArrow && rightArrow)
			{
				// The handlers are bound by method name, so renaming GoRight or GoLeft breaks the
				// arrows without a compile error.
				EventDelegate onClickAction = new EventDelegate(this, "GoRight");
				EventDelegate onLeftArrowClickAction = new EventDelegate(this, "GoLeft");

				leftArrow.onClick.Add(onLeftArrowClickAction);
				rightArrow.onClick.Add(onClickAction);
				this.UpdateArrowView();
			}

			foreach (TrolleyToolViewController tool in this._tools)
			{
				tool.button.tweenTarget = null;
			}
		}

		public void GoRight()
		{
			// Clamped at the last tool: with 3 tools and the index at 2, Min(3, 2) keeps it at 2.
			this._currentTool = Mathf.Min(this._currentTool + 1, this._tools.Length - 1);
			this.UpdateTranspadency();
			this.SetGridPosition();
			this.UpdateArrowView();
		}

		public void GoLeft()
		{
			this._currentTool = Mathf.Max(this._currentTool - 1, 0);
			this.UpdateTranspadency();
			this.SetGridPosition();
			this.UpdateArrowView();
		}

		public void SetGridPosition()
		{
			// Slides the whole grid left by one cell per step so the selected tool sits at the
			// origin: with cellWidth 120 and tool 2, x becomes -240.
			this.transform.localPosition = new Vector3(-(this._currentTool * this._grid.cellWidth), 0f);
		}

		private void UpdateTranspadency()
		{
			// The selected icon gets alpha 1 and every other icon alpha 0.5; RGB is kept, and the
			// color is written only when the alpha differs.
			for (int i = 0; i < this._tools.Length; i++)
			{
				if (i != this._currentTool)
				{
					var color = this._tools[i].icon.color;
					if (color.a != 0.5f)
					{
						this._tools[i].icon.color = new Color(this._tools[i].icon.color.r,
						                                      this._tools[i].icon.color.g,
						                                      this._tools[i].icon.color.b, 0.5f);
					}
				}
				else if (i == this._currentTool)
				{
					var color = this._tools[i].icon.color;
					if (color.a != 1)
					{
						this._tools[i].icon.color = new Color(this._tools[i].icon.color.r,
					                                      this._tools[i].icon.color.g,
					                                      this._tools[i].icon.color.b, 1f);
					}
				}
			}
		}

		private void UpdateArrowView()
		{
			// With a single tool neither arrow is changed here.
			if (this._tools.Length == 1)
			{
				return;
			}

			// On the first tool only the right arrow shows, on the last only the left, and in
			// between both.
			if (this._currentTool == 0)
			{
				NGUITools.SetActive(leftArrow.gameObject, false);
				if (!rightArrow.gameObject.activeInHierarchy)
				{
					NGUITools.SetActive(rightArrow.gameObject, true);
				}
			}
			else if (this._currentTool == this._tools.Length - 1)
			{
				NGUITools.SetActive(rightArrow.gameObject, false);
				if (!leftArrow.gameObject.activeInHierarchy)
				{
					NGUITools.SetActive(leftArrow.gameObject, true);
				}
			}
			else
			{
				if (!rightArrow.gameObject.activeInHierarchy)
				{
					NGUITools.SetActive(rightArrow.gameObject, true);
				}
				if (!leftArrow.gameObject.activeInHierarchy)
				{
					NGUITools.SetActive(leftArrow.gameObject, true);
				}
			}
		}

		void OnDisable ()
		{
			if (leftArrow && rightArrow)
			{
				// Clearing the onClick lists pairs with the Add calls in OnEnable, so enabling
				// again does not register the handlers twice.
				leftArrow.onClick.Clear();
				rightArrow.onClick.Clear();

				NGUITools.SetActive(leftArrow.gameObject, false);
				NGUITools.SetActive(rightArrow.gameObject, false);
			}
		}
	}
}
