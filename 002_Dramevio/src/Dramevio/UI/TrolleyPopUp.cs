/*
 * Runs the trolley pop-up: a grid of category views, a header that stands in for the opened
 * category, and the show and hide animations. Categories are added by key, and their category and
 * tool clicks are relayed through this class's own events. Opening a category swaps the grid for
 * the header, plays the tools background tween and shows that category's tools; a click on the
 * header reverses this and brings the grid back after the background tween's duration. One
 * UIPlayTween, fetched in OnEnable, drives both the grid and the tools background, so every use
 * first sets its tweenTarget.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Dramevio.UI 
{
    /// <summary>
    /// Trolley pop up panel. Contains the user inventory.
    /// </summary>
    public class TrolleyPopUp : UnitySingleton<TrolleyPopUp>
    {
        // Event notifier triggered when user clicks on the trolley button.
        public event EventHandler OnTrolleyBtnClick;
        // Event notifier triggered when user clicks on a category.
        public event TrolleyItemClickEvent OnTrolleyCategoryClick;

        public event EventHandler OnTrolleyToolClick;
        

        [SerializeField]
        private UIGrid _categoriesGrid;
        [SerializeField]
        private GameObject _categoryVCPref;
        [SerializeField]
        private GameObject _root;

        /// <summary>
        /// Header shown in place of the grid while a category is open; its categoryKey names that
        /// category.
        /// </summary>
        public CurrentActiveCategory currActiveCategory;

        private UIPlayTween _playTween;
        public List<TrolleyCategoryViewController> categories = new List<TrolleyCategoryViewController>();

        public void Show()
        {
            // Without a root object Show and Hide do nothing.
            if (!_root)
            {
                return;
            }

            NGUITools.SetActive(_root, true);
            _playTween.tweenTarget = _categoriesGrid.gameObject;
            this._playTween.Play(true);
        }

        public void Hide()
        {
            if (!_root)
            {
                return;
            }
            // Hide runs as a coroutine so the root stays active until the close tween has
            // finished; StartCoroutine needs this component to be active.
            StartCoroutine(CHide());
        }

        private IEnumerator CHide()
        {
            var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
            var trolleyWidget = trolleyWidgetFactory.WidgetGo as TrolleyWidget;
            // An open category is closed first, so the header and tools panel are hidden and
            // listeners get its key before the pop-up folds away.
            if (!String.IsNullOrEmpty(trolleyWidget.currentCategory))
            {
                this.CurrentCategory_OnClick(this.currActiveCategory.categoryKey);
            }

            _playTween.tweenTarget = _categoriesGrid.gameObject;
            this._playTween.Play(false);

            // Waits the grid TweenPosition duration so that deactivating the root does not cut off
            // the reverse animation.
            yield return new WaitForSeconds(this._categoriesGrid.GetComponent<TweenPosition>().duration);

            NGUITools.SetActive(_root, false);
        }

        public void TrolleyClick()
		{
			if(OnTrolleyBtnClick != null)
			{
				// Raised with null event args.
				OnTrolleyBtnClick(this, null);
			}
		}

        public Transform GetCategoryTransform(string catKey)
        {
            // While a category is open the header is returned for any key, since the grid is
            // hidden.
            if (this.currActiveCategory.gameObject.activeInHierarchy)
            {
                return currActiveCategory.transform;
            }
            return GetCategory(catKey).transform;
        }

        public Transform GetToolTransform(string catKey, string toolKey)
        {
            // A tool from another category is not visible while one is open, so the header is
            // returned instead; otherwise the tool's transform comes from its category.
            if (this.currActiveCategory.gameObject.activeInHierarchy
                && this.currActiveCategory.categoryKey != catKey)
            {
                return currActiveCategory.transform;
            }
            return GetCategory(catKey).GetToolTransform(toolKey);
        }

        public TrolleyCategoryViewController GetCategory(string key)
        {
            return categories.FirstOrDefault(item => item.categoryKey == key);
        }

        public TrolleyCategoryViewController AddCategory(string key)
        {
            // One view per key: a second AddCategory with the same key returns the existing view
            // and subscribes nothing new.
            var category = this.GetCategory(key);
            if (null != category)
            {
                return category;
            }

            var categoryGo = NGUITools.AddChild(this._categoriesGrid.gameObject, this._categoryVCPref);
            var categoryViewController = categoryGo.GetComponent<TrolleyCategoryViewController>();
            categoryViewController.categoryKey = key;
            categoryViewController.OnTrolleyCategoryClick += TrolleyCategory_OnClick;
            categoryViewController.OnTrolleyToolClick += TrolleyTool_OnClick;
            categoryViewController.button.tweenTarget = null;

            this.categories.Add(categoryViewController);

            // Flags the grid for layout on its next update, unlike the tools grid, which
            // repositions immediately.
            this._categoriesGrid.repositionNow = true;
            return categoryViewController;
        }

        private void TrolleyTool_OnClick(object sender, EventArgs e)
        {
            if (OnTrolleyToolClick != null)
            {
                OnTrolleyToolClick(sender, e);
            }
        }

        /// <summary>
        /// Trolley category view controller trolley category on click event callback.
        /// </summary>
        /// <param name="itemKey">Item key.</param>
        private void TrolleyCategory_OnClick(string itemKey)
        {
            if (OnTrolleyCategoryClick != null)
            {
                OnTrolleyCategoryClick(itemKey);
            }
        }

        public void SetCategoryIcon(string key, UIAtlas atlas, string iconName)
        {
            var category = GetCategory(key);
            category.IconAtlas = atlas;
            category.IconName = iconName;
        }

        public TrolleyCategoryViewController AddCategory(string key, UIAtlas atlas, string iconName)
        {
            var category = AddCategory(key);
            // Sets the icon even when the category already existed.
            SetCategoryIcon(key, atlas, iconName);
            return category;
        }

        public void SetCategoryActive(string key, bool state)
        {
            var category = GetCategory(key);
            if (category == null)
            {
                Debug.LogWarning("Category " + key + " doesn't exists");
            }
            else
            {
                // Only true acts; passing false leaves everything as it is.
                if (state)
                {
                    // The header is placed on the clicked category, and SetStartToCurrentValue
                    // makes its TweenPosition start from there, so it moves out from that slot.
                    currActiveCategory.transform.position = category.transform.position;
                    currActiveCategory.GetComponent<TweenPosition>().SetStartToCurrentValue();
                    NGUITools.SetActive(_categoriesGrid.gameObject, false);
                    NGUITools.SetActive(currActiveCategory.gameObject, true);
                    currActiveCategory.categoryKey = category.categoryKey;
                    currActiveCategory.IconName = category.IconName;
                    var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
                    // The shared tween is retargeted from the grid to the tools background before
                    // playing.
                    this._playTween.tweenTarget = trolleyWidgetFactory.toolsBackground;
                    this._playTween.Play(true);
                    category.ShowToolsPanel();
                }
            }
        }

        private void CurrentCategory_OnClick(string categoryKey)
        {
            var category = GetCategory(categoryKey);
            var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
            // Undoes SetCategoryActive: the header is hidden, the tools panel closed and the
            // background tween played backward.
            NGUITools.SetActive(currActiveCategory.gameObject, false);
            category.HideToolsPanel();
            this._playTween.tweenTarget = trolleyWidgetFactory.toolsBackground;
            this._playTween.Play(false);
            // The grid reappears only after the background tween's duration, while the click event
            // below fires at once.
            StartCoroutine(CShowCategoriesGrid());
            if (this.OnTrolleyCategoryClick != null)
            {
                // Listeners receive the same event as a grid category click, with the closed
                // category's key.
                OnTrolleyCategoryClick(categoryKey);
            }
        }

        private IEnumerator CShowCategoriesGrid()
        {
            var trolleyWidgetFactory = UnityEngine.Object.FindObjectOfType<TrolleyWidgetController>() as TrolleyWidgetController;
            yield return new WaitForSeconds(trolleyWidgetFactory.toolsBackground.GetComponent<TweenPosition>().duration);
            NGUITools.SetActive(_categoriesGrid.gameObject, true);
        }

        public void OnEnable()
        {
            this._playTween = this.GetComponent<UIPlayTween>();
            // Paired with the unsubscribe in OnDisable so enabling again does not add a second
            // handler.
            this.currActiveCategory.OnCurrentCategoryClick += this.CurrentCategory_OnClick;
        }

        /// <summary>
        /// Unsubscribes from the current category click event.
        /// </summary>
        private void OnDisable()
        {
            currActiveCategory.OnCurrentCategoryClick -= CurrentCategory_OnClick;
        }

        /// <summary>
        /// Gets the dictionary of all available tools in the trolley.
        /// </summary>
        /// <returns>The tools dictionary.</returns>
        public Dictionary<string, Transform> GetAvailableTools()
        {
            var tools = new Dictionary<string, Transform>();
            // Empty unless a category is open; then every child of that category's tools grid is
            // added under its toolKey, and Dictionary.Add throws on a repeated key.
            if (this.currActiveCategory != null && this.currActiveCategory.gameObject.activeInHierarchy)
            {
                var tList = GetCategory(this.currActiveCategory.categoryKey).ToolsGrid.GetChildList();
                foreach (var t in tList)
                {
                    var trtCtrl = t.GetComponent<TrolleyToolViewController>();
                    tools.Add(trtCtrl.toolKey, trtCtrl.transform);
                }
            }
            return tools;
        }
    }
}
