/*
 * Tracks which inventory tool is selected. It listens to its TrolleyPanelView, toggles the clicked
 * tool's current flag, shows a localized tooltip for a newly selected tool, and re-raises the
 * choice through its own OnToolChanged. SetActive forwards to the view and records the state that
 * TrolleyShowed reports.
 */
using UnityEngine;

using System;

using Dramevio.Core;
using Dramevio.GameEntity.Variables;

namespace Dramevio.UI.Widgets
{
    public class TrolleyWidgetPanel: Widget
    {
        public delegate void ToolChanged(string tool);
        public event ToolChanged OnToolChanged;

        [SerializeField]
        private TrolleyPanelView _trolleyView;
        private bool _isTrolleyActive = false;

        public float tooltipTime = 3f;

        /// <summary>
        /// Key of the selected tool; null or empty when none is selected.
        /// </summary>
        public string CurrentTool { get; set; }
        public TrolleyPanelView TrolleyView { get { return _trolleyView; } }
        public bool TrolleyShowed { get { return _isTrolleyActive; } }

        public void Start()
        {
            // Subscribed in Start, so clicks before Start are not handled here.
            this._trolleyView.OnToolChanged += InventoryTool_OnClick;
            this._isTrolleyActive = false;
        }

        private void OnEnable()
        {

        }

        private void InventoryTool_OnClick(string toolKey)
        {
            var tool = _trolleyView.GetTool(toolKey);
            // Clicking the selected tool again deselects it: with "a" current, clicking "a" gives
            // "", clicking "b" gives "b".
            if (this.CurrentTool == tool.toolKey)
            {
                SetCurrentToolInactive();
            }
            else
            {
                if (!String.IsNullOrEmpty(this.CurrentTool))
                {
                    SetCurrentToolInactive();
                }

                tool.isCurrent = true;
                this.CurrentTool = tool.toolKey;

                var text = LocalizedStringVar.GetValue(tool.toolDescription);
                SystemUIScene.Tooltip.Show(tool.transform.position, text, tooltipTime);
            }

            // Raised after every click, with an empty string after a deselect.
            if (OnToolChanged != null)
            {
                OnToolChanged(this.CurrentTool);
            }
        }

        public Transform GetToolTransform(string targetTool)
        {
            return _trolleyView.GetToolTransform(targetTool);
        }

        public void SetActive(bool state)
        {
            this.TrolleyView.SetActive(state);
            this._isTrolleyActive = state;
        }

        public void SetCurrentToolInactive()
        {
            if (!String.IsNullOrEmpty(CurrentTool))
            {
                _trolleyView.GetTool(CurrentTool).isCurrent = false;
                SystemUIScene.Tooltip.Hide();
            }
            // Set to empty even when no tool was selected.
            this.CurrentTool = String.Empty;
        }
    }
}
