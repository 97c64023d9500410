/*
 * Shows a sliding inventory strip of tool views. AddInventory builds each tool from a prefab into
 * a grid with its collider off, so tools take clicks only after SetActive(true) enables the
 * colliders and plays the slide tween. A click on a tool is reported through OnToolChanged as that
 * tool's key, which TrolleyWidgetPanel subscribes to.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Dramevio.Core;

namespace Dramevio.UI.Widgets
{
    public class TrolleyPanelView : MonoBehaviour
    {
        public event TrolleyWidgetPanel.ToolChanged OnToolChanged;

        [SerializeField]
        private UISpriteExt _panelSprite;
        [SerializeField]
        private UIGrid _toolsGrid;
        [SerializeField]
        private GameObject _toolPrefab;

        [SerializeField]
        private TweenPosition _tweenPosition;

        public List<TrolleyToolViewController> tools = new List<TrolleyToolViewController>();


        private TrolleyToolViewController AddInventory(string key)
        {
            var toolGo = Instantiate(_toolPrefab) as GameObject;
            _toolsGrid.AddChild(toolGo.transform);
            toolGo.transform.localScale = Vector3.one;

            var toolViewController = toolGo.GetComponent<TrolleyToolViewController>();
            // Named by list index and key, e.g. "0-k" for the first tool with key "k".
            toolGo.name = tools.Count + "-" + key;
            toolViewController.toolKey = key;

            // Starts unclickable; SetActive(true) turns the collider on.
            toolViewController.GetComponent<Collider>().enabled = false;
            toolViewController.OnTrolleyToolClick += InventoryTool_OnClick;

            this.tools.Add(toolViewController);

            _toolsGrid.Reposition();

            return toolViewController;
        }

        private void InventoryTool_OnClick(object sender, EventArgs e)
        {
            if (OnToolChanged != null)
            {
                // The sender is cast back to the tool controller to report its key.
                OnToolChanged((sender as TrolleyToolViewController).toolKey);
            }
        }

        public TrolleyToolViewController AddInventory(string key, string locKey, UIAtlas atlas, string iconName)
        {
            var toolController = AddInventory(key);
            toolController.toolDescription = locKey;
            toolController.Atlas = atlas;
            toolController.IconName = iconName;

            return toolController;
        }

        public void SetActive(bool state)
        {
            if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.ExtraWide)
            {
                // On extra-wide screens the tween endpoints are replaced before every play.
                _tweenPosition.@from = new Vector3(-5f, 150f);
                _tweenPosition.to = new Vector3(80f, 150f);
            }
            // True plays forward toward to, false back toward from; the colliders follow the same
            // state.
            _tweenPosition.Play(state);
            tools.ForEach(tool => tool.GetComponent<Collider>().enabled = state);
        }

        public TrolleyToolViewController GetTool(string toolKey)
        {
            // Returns the first tool with a matching key, or null when none matches.
            return tools.FirstOrDefault(item => item.toolKey == toolKey);
        }

        public Transform GetToolTransform(string toolKey)
        {
            return GetTool(toolKey).transform;
        }
    }
}
