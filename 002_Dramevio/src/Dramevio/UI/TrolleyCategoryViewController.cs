/*
 * Manages one category of the trolley: its icon, its button and the list of tool views that belong
 * to it. Tools are created on demand by AddTool, which builds the category's tools grid the first
 * time under the scene's TrolleyWidgetController tools panel and then instantiates one tool prefab
 * per key. Clicks from each tool are relayed outward through OnTrolleyToolClick, and a click on
 * the category itself raises OnTrolleyCategoryClick with categoryKey. SetToolsPanelActive, with
 * ShowToolsPanel and HideToolsPanel, toggles the panel, the tools' colliders and the parent scroll
 * view together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.UI
{
    /// <summary>
    /// Class for TrolleyWidget category.
    /// </summary>
    public class TrolleyCategoryViewController : MonoBehaviour
    {
        // Event handler #1
        public event TrolleyItemClickEvent OnTrolleyCategoryClick;
        // Event handler #2
        public event EventHandler OnTrolleyToolClick;

        [SerializeField]
        private UISprite _icon;
        [SerializeField]
        private GameObject _toolVCPref;
        [SerializeField]
        private GameObject _toolsGridPref;
        public UIButton button;
        public string categoryKey;

        private UIGrid _toolsGrid;
        private GameObject _toolsPanel;

        /// <summary>
        /// Kept in creation order; GetTool and SetToolsActive search and toggle this list, not the
        /// grid's children.
        /// </summary>
        public List<TrolleyToolViewController> tools = new List<TrolleyToolViewController>();

        // Gets or sets widget icon name
        public string IconName
		{
			get { return _icon.spriteName; }
			set { _icon.spriteName = value; }
		}
        public UIAtlas IconAtlas
        {
            get { return _icon.atlas; }
            set { _icon.atlas = value; }
        }
        /// <summary>
        /// The setter ignores null and caches the panel's UIGrid, so assigning a panel also sets
        /// ToolsGrid.
        /// </summary>
        public GameObject ToolsPanel
        {
            get { return _toolsPanel; }
            set
            {
                if (value != null)
                {
                    _toolsPanel = value;
                    _toolsGrid = _toolsPanel.GetComponent<UIGrid>();
                }
            }
        }
        public UIGrid ToolsGrid 
        {
            get { return _toolsGrid; }
            set { _toolsGrid = value; }
        }

        public Transform GetToolTransform(string toolKey)
        {
            return GetTool(toolKey).transform;
        }

        public void SetToolsActive(bool state)
        {
            // Enables or disables each tool's Collider, which NGUI needs to deliver clicks, so
            // false makes every tool unclickable without hiding it.
            tools.ForEach(tool => tool.GetComponent<Collider>().enabled = state);
        }

        public TrolleyToolViewController GetTool(string key)
        {
            // Returns the first tool whose key matches, or null when none does; with duplicate
            // keys later tools are never found.
            return tools.FirstOrDefault(item => item.toolKey == key);
        }

        public void ShowTools()
        {
            // A missing panel only logs a warning instead of throwing.
            if (ToolsPanel != null)
            {
                NGUITools.SetActive(ToolsPanel, true);
            }
            else
            {
                Debug.LogWarning("There is no tools panel attached to " + categoryKey + " category");
            }
        }

        public void HideTools()
        {
            if (ToolsPanel != null)
            {
                NGUITools.SetActive(ToolsPanel, false);
            }
            else
            {
                Debug.LogWarning("There is no tools panel attached to " + categoryKey + " category");
            }
        }

        public TrolleyToolViewController AddTool(string key)
        {
            var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
            // The grid is created lazily: on the first AddTool the grid prefab is added under the
            // tools panel, and the ToolsPanel setter stores its UIGrid.
            if (!this.ToolsGrid)
            {
                this.ToolsPanel =  NGUITools.AddChild(trolleyWidgetFactory.toolsPanel, this._toolsGridPref);
            }
            var toolGo = Instantiate(_toolVCPref) as GameObject;
            this.ToolsGrid.AddChild(toolGo.transform);
            // Reset after reparenting into the grid so each tool keeps its prefab size.
            toolGo.transform.localScale = Vector3.one;

            var toolViewController = toolGo.GetComponent<TrolleyToolViewController>();
            // Names are prefixed with the tool's index in the list, e.g. the third tool with key
            // "k" is named "2-k".
            toolGo.name = tools.Count + "-" + key;
            toolViewController.toolKey = key;
            // Tool clicks go to TrolleyTool_OnClick, which forwards them with the original sender.
            toolViewController.OnTrolleyToolClick += TrolleyTool_OnClick;

            this.tools.Add(toolViewController);
            // Lays the new tool out immediately rather than on the grid's next update.
            this.ToolsGrid.Reposition();

            return toolViewController;
        }

        public void SetToolIcon(string key, UIAtlas atlas, string iconName)
        {
            var tool = GetTool(key);
            tool.Atlas = atlas;
            tool.IconName = iconName;
        }

        public TrolleyToolViewController AddTool(string key, string iconName)
        {
            // Both overloads create the tool through AddTool(key) first and then set its display
            // properties on the result.
            var tool = AddTool(key);
            tool.IconName = iconName;
            return tool;
        }

        public TrolleyToolViewController AddTool(string key, string locKey, UIAtlas atlas, string iconName)
        {
            var tool = AddTool(key);
            tool.toolDescription = locKey;
            tool.Atlas = atlas;
            tool.IconName = iconName;
            return tool;
        }

        private void TrolleyTool_OnClick(object sender, EventArgs e)
        {
            if (OnTrolleyToolClick != null)
            {
                OnTrolleyToolClick(sender, e);
            }
        }

        /// <summary>
        /// Raises the trolley category click event.
        /// </summary>
        public void TrolleyCategory_OnClick()
		{            
			if(OnTrolleyCategoryClick != null)
			{
                OnTrolleyCategoryClick(this.categoryKey);
			}
		}

        public void SetToolsPanelActive(bool state)
        {
            NGUITools.SetActive(ToolsPanel, state);
            // The scroll view is looked up on the panel's parent on each call; this line and
            // ToolsGrid need ToolsPanel to be set.
            var scrollView = ToolsPanel.transform.parent.GetComponent<UIScrollView>();
            SetToolsActive(state);
            if (state)
            {
                // Below six tools scrolling is off: with 4 tools the vertical scroll bar is hidden
                // and the scroll view disabled, with 6 they are left as they were.
                if (tools.Count < 6)
                {
                    scrollView.verticalScrollBar.gameObject.SetActive(false);
                    scrollView.enabled = false;
                }
                ToolsGrid.animateSmoothly = true;
            }
            else
            {
                // Closing clears the current flag on every tool and restores the scroll bar and
                // scrolling for the next opening.
                foreach (var tool in tools)
                {
                    tool.isCurrent = false;
                }
                scrollView.verticalScrollBar.gameObject.SetActive(true);
                scrollView.enabled = true;
                ToolsGrid.animateSmoothly = false;
            }
        }

        public void ShowToolsPanel()
        {
            SetToolsPanelActive(true);
            var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
            // Position and clip offset are set by opposite amounts, the way NGUI scroll views move
            // content: the panel and its children shift while the clipped window stays in place in
            // the parent.
            trolleyWidgetFactory.toolsPanel.transform.localPosition = new Vector3(0, 215);
            trolleyWidgetFactory.toolsPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, -215);
        }

        public void HideToolsPanel()
        {
            SetToolsPanelActive(false);
        }
    }
}
