/*
 * Builds and drives the lobby's category menu. Categories are created from a prefab into a grid,
 * and their category, package and lesson clicks pass through handlers here before being raised
 * again as this widget's events. Clicks toggle: the first click on a category or package opens it
 * and stores its id in currentCategory or currentPackage, and a second click on the same one
 * closes it. Opening and closing run as coroutines on the shared CoroutinesManager. While a
 * transition runs, _isBackBtnBlocked drops further clicks until the transition clears it. On the
 * first Show, the stored ids are applied again without animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.LessonsStructure.Model;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class LobbyNavigationWidget : Widget
    {
        #region Public properties

        #region Events
        public event ClickCategoryEvent OnCategoryBtnClick;
        public event ClickPackageEvent OnPackageBuyClick;
        public event ClickPackageEvent OnPackageDownloadClick;

        public event ClickLsnEvent OnLessonBtnClick;
        public delegate void ClickCategoryEvent(MenuCategoryViewController category);
        public delegate void ClickPackageEvent(MenuPackageViewController package);
        public delegate void ClickLsnEvent(MenuLessonViewController lesson);
        #endregion

        #region Settings

        /// <summary>
        /// Passed to every category through Init. It is read for tween timing, the lesson page size
        /// and the lesson scroll objects, and SetFirstView sets its tweenDuration to zero for a
        /// while.
        /// </summary>
        public NavigationWidgetSettings settings;

        #endregion

        /// <summary>
        /// Ids of the open package and category, empty when none is open. The click handlers toggle
        /// against these ids, and setting them before the first Show makes that Show restore the
        /// selection.
        /// </summary>
        public string currentPackage = string.Empty;
        public string currentCategory = string.Empty;

        /// <summary>
        /// Vertical scrollbar value of the lesson scroll view. It is saved into a package as that
        /// package closes.
        /// </summary>
        public float CurrentScrollValue
        {
            get
            {
                return settings.lessonRoot.GetComponent<UIScrollView>().verticalScrollBar.value;
            }
        }

        /// <summary>
        /// Given to the restored package on the first Show, before the package is opened.
        /// </summary>
        public float InitialScrollValue
        {
            get; set;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only the first call restores the saved category and package; later calls just activate
        /// the root.
        /// </summary>
        public override void Show()
        {
            _widgetRoot.SetActive(true);

            if (_firstShow)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(SetFirstView());
                _firstShow = false;
            }
        }

        /// <summary>
        /// Restores the saved selection with no visible motion. The tween duration is set to zero,
        /// the category is selected with animation off, and at the next end of frame the package is
        /// opened. A saved package requires currentCategory to name a category that has already
        /// been added.
        /// </summary>
        private IEnumerator SetFirstView()
        {
            if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.ExtraWide)
            {
                // Extra-wide screens shift the category grid once, on the first Show only.
                _categoriesGrid.transform.localPosition = new Vector3(57, -50, 0);
            }

            float prevDuration = settings.tweenDuration;
            settings.tweenDuration = 0;

            yield return new WaitForEndOfFrame();
            if (!string.IsNullOrEmpty(currentCategory))
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(SetCategorySelected(currentCategory,true,false));
            }

            yield return new WaitForEndOfFrame();
            if (!string.IsNullOrEmpty(currentPackage))
            {
                MenuCategoryViewController category = GetCategory(currentCategory);
                MenuPackageViewController package = category.GetPackageViewController(currentPackage);

                // Cleared before the click, so PackageBtn_OnClick sees a different id and takes
                // the opening branch instead of closing the package.
                currentPackage = string.Empty;
                package.ScrollValue = InitialScrollValue;
                PackageBtn_OnClick(package);
            }

            settings.tweenDuration = prevDuration;
        }

        public override void Hide()
        {
            _widgetRoot.SetActive(false);
        }

        /// <summary>
        /// Returns the first category with a matching id, or null when none matches.
        /// </summary>
        public MenuCategoryViewController GetCategory(string key)
        {
            return _categoriesList.FirstOrDefault(item => item.categoryId == key);
        }

        /// <summary>
        /// Creates the category prefab under the grid, hands it the shared settings, and routes its
        /// category, package and lesson events through this widget's handlers. Setting
        /// repositionNow asks the grid to lay out its children later rather than at once.
        /// </summary>
        public MenuCategoryViewController AddCategory(Category category)
        {
            GameObject newItem = NGUITools.AddChild(_categoriesGrid.gameObject, _categoryBtnPrefab);
            MenuCategoryViewController ctl = newItem.GetComponent<MenuCategoryViewController>();
            newItem.name = "Category - " + category.Id;

            ctl.Init(category, settings);
            ctl.OnCategoryBtnClick += CategoryBtn_OnClick;
            ctl.OnPackageBtnClick += PackageBtn_OnClick;
            ctl.OnPackageBuyClick += PackageBtn_OnBuyClick;
            ctl.OnPackageDownloadClick += PackageBtn_OnDownloadClick;

            ctl.OnLessonBtnClick += LessonBtn_OnClick;
            _categoriesList.Add(ctl);
            _categoriesGrid.repositionNow = true;

            return ctl;
        }

        void PackageBtn_OnBuyClick(MenuPackageViewController package)
        {
            if (OnPackageBuyClick!=null)
                OnPackageBuyClick(package);
        }

        void PackageBtn_OnDownloadClick(MenuPackageViewController package)
        {
            if (OnPackageDownloadClick != null)
                OnPackageDownloadClick(package);
        }

        /// <summary>
        /// Works like the single-argument overload, then assigns the icon atlas to the new
        /// controller.
        /// </summary>
        public MenuCategoryViewController AddCategory(Category category, UIAtlas iconAtlas)
        {
            MenuCategoryViewController ctl = AddCategory(category);
            ctl.Atlas = iconAtlas;

            return ctl;
        }

        /// <summary>
        /// An unknown key only logs a warning. Collider, star sprite and button state are switched
        /// together, so a disabled category neither reacts to input nor looks pressable.
        /// </summary>
        public void SetCategoryEnable(string key, bool state)
        {
            MenuCategoryViewController ctl = GetCategory(key);
            if (ctl == null)
            {
                Debug.LogWarning("Category " + key + " doesn't exist");
                return;
            }

            ctl.IsEnabled = state;
            ctl.GetComponent<Collider>().enabled = state; // for press/hover effect (through trigger)
            ctl.StarSprite.enabled = state; // lock <> star

            ctl.GetComponent<UIButton>().state = state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled; // for press/hover effect (through state)
        }

        /// <summary>
        /// Steps back one level. Because the click handlers toggle, passing in the open package
        /// closes it; with no package open, passing in the open category closes that. It does
        /// nothing while _isBackBtnBlocked is set.
        /// </summary>
        public void SetPreviosState()
        {
            if (!string.IsNullOrEmpty(currentPackage))
            {
                PackageBtn_OnClick(GetCategory(currentCategory).GetPackageViewController(currentPackage));
            }
            else if (!string.IsNullOrEmpty(currentCategory))
            {
                CategoryBtn_OnClick(GetCategory(currentCategory));   
            }
        }


        /// <summary>
        /// Set by each category or package click and cleared when its transition ends. That happens
        /// at the end of SetCategorySelected, or in the callback given to SetPackageSelected.
        /// Clicks that arrive during a transition are ignored.
        /// </summary>
        private bool _isBackBtnBlocked = false;
        void CategoryBtn_OnClick(MenuCategoryViewController category)
        {
            if (_isBackBtnBlocked)
                return;
            _isBackBtnBlocked = true;
            // Turned back on at the end of SetCategorySelected.
            category.GetComponent<Collider>().enabled = false; // press / yellow effect

            // Clicking the open category closes any open package first and then the category
            // itself; clicking another category selects it.
            if (currentCategory == category.categoryId)
            {
                if (!string.IsNullOrEmpty(currentPackage))
                {
                    HideCurrentPackages();
                }

                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(SetCategorySelected(currentCategory, false));
                currentCategory = string.Empty;
            }
            else
            {
                currentCategory = category.categoryId;
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(SetCategorySelected(currentCategory, true));
            }

            if (OnCategoryBtnClick != null)
            {
                OnCategoryBtnClick(category);
            }
        }

        void PackageBtn_OnClick(MenuPackageViewController package)
        {
            if (_isBackBtnBlocked)
                return;
            _isBackBtnBlocked = true;
            package.GetComponent<Collider>().enabled = false; // press / yellow effect

            // Number of lesson pages, rounded up. For example, 7 lessons with a LessonsMaxCount of
            // 3 give arg 2.33 and count 2, which is then raised to 3. LessonsMaxCount must not be
            // zero, because integer division by zero throws.
            float arg = (float)package.lessonsList.Count / (float)settings.LessonsMaxCount;
            int count = package.lessonsList.Count / settings.LessonsMaxCount;
            if (arg > count)
            {
                count++;
            }

            // Closing branch: the current scroll position is saved into the package, and the
            // callback releases the click guard once the category has finished deselecting it.
            if (currentPackage == package.packageId)
            {
                package.ScrollValue = CurrentScrollValue;
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(GetCategory(currentCategory).SetPackageSelected(package.packageId, false, () => _isBackBtnBlocked = false));
                currentPackage = string.Empty;

                // Background tiles are only used past two pages, so they are only hidden in that
                // case.
                if (count > 2)
                {
                    for (int j = 0; j < settings.lessonBGRGrid.transform.childCount; j++)
                    {
                        settings.lessonBGRGrid.transform.GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(GetCategory(currentCategory).SetPackageSelected(package.packageId, true, () => _isBackBtnBlocked = false));
                currentPackage = package.packageId;

                if (count > 2)
                {
                    // Tiles are created as needed and kept for reuse, so the grid only grows. The
                    // first count tiles are linked to the lesson scroll view and shown.
                    int currentCount = settings.lessonBGRGrid.transform.childCount;
                    if (currentCount < count)
                    {
                        for (int i = 0; i < (count - currentCount); i++)
                        {
                            NGUITools.AddChild(settings.lessonBGRGrid, settings.lessonScrollBgr);
                        }
                    }

                    UIScrollView sv = settings.lessonRoot.GetComponent<UIScrollView>();

                    for (int i = 0; i < count; i++)
                    {
                        var tmp = settings.lessonBGRGrid.transform.GetChild(i);
                        tmp.GetComponent<UIDragScrollView>().scrollView = sv;
                        tmp.gameObject.SetActive(true);
                    }
                    // Lays out the grid at the end of the frame, after the tiles above have been
                    // activated.
                    StartCoroutine(RepositionLessonBgr());
                    
                    // Turns on dragging on each lesson so that dragging one scrolls the lesson
                    // list.
                    foreach (var x in package.lessonsList)
                    {
                        x.GetComponent<UIDragScrollView>().enabled = true;
                    }
                }
            }
        }

        void LessonBtn_OnClick(MenuLessonViewController lesson)
        {
            if (OnLessonBtnClick!=null)
            {
                OnLessonBtnClick(lesson);
            }
        }

        IEnumerator RepositionLessonBgr()
        {
            yield return new WaitForEndOfFrame();
            settings.lessonBGRGrid.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Selecting hides the other categories and records the current position as the tween
        /// start. It then moves the category to CategoryActivePosition by tween or by snapping, and
        /// shows its packages. Deselecting hides the packages, shows all categories, tweens back or
        /// snaps to the recorded start, and repositions the grid without waiting for the tween.
        /// Both paths then re-enable the collider and release the click guard. An unknown key logs
        /// a warning and ends before those last two steps.
        /// </summary>
        IEnumerator SetCategorySelected(string key, bool state, bool withAnimation = true)
        {
            MenuCategoryViewController category = GetCategory(key);
            if (category == null)
            {
                Debug.LogWarning("Category " + key + " doesn't exist");
                yield break;
            }

            category.SetActive(state);

            if (state)
            {// Show category
                foreach (var item in _categoriesList)
                {
                    if (item.categoryId != category.categoryId)
                        NGUITools.SetActive(item.gameObject, false);
                }

                category.tweenPosition.from = category.transform.localPosition;
                category.tweenPosition.to = settings.CategoryActivePosition;

                yield return new WaitForEndOfFrame();
                if (withAnimation)
                {
                    settings.playTween.tweenTarget = category.gameObject;
                    category.tweenPosition.duration = settings.tweenDuration;
                    settings.playTween.Play(true);

                    // Packages are shown only after the tween's duration has passed.
                    yield return new WaitForSeconds(settings.tweenDuration);
                }
                else
                {
                    category.transform.localPosition = category.tweenPosition.to;
                    category.transform.localScale = category.tweenScale.to;
                }
                category.ShowPackages();
            }
            else
            {// Hide category
                category.HidePackages();

                foreach (var item in _categoriesList)
                {
                    NGUITools.SetActive(item.gameObject, true); //Show another categories
                }

                if (withAnimation)
                {
                    settings.playTween.tweenTarget = category.gameObject;
                    category.tweenPosition.duration = settings.tweenDuration;
                    settings.playTween.Play(false);
                }
                else
                {
                    category.transform.localPosition = category.tweenPosition.from;
                    category.transform.localScale = category.tweenScale.from;
                }
                _categoriesGrid.Reposition();
            }

            category.GetComponent<Collider>().enabled = true;
            _isBackBtnBlocked = false;
        }

        /// <summary>
        /// Closes the open package without a completion callback and hides every lesson background
        /// tile.
        /// </summary>
        private void HideCurrentPackages()
        {
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(GetCategory(currentCategory).SetPackageSelected(currentPackage, false));
            currentPackage = string.Empty;

            for (int j = 0; j < settings.lessonBGRGrid.transform.childCount; j++)
            {
                settings.lessonBGRGrid.transform.GetChild(j).gameObject.SetActive(false);
            }
        }
        #endregion

        #region Private fields

        [SerializeField]
        private GameObject _widgetRoot;

        [SerializeField]
        private Transform _categoryPlaceHolder;

        [SerializeField]
        private UIGrid _categoriesGrid;

        [SerializeField]
        private GameObject _categoryBtnPrefab;

        [SerializeField]
        private List<MenuCategoryViewController> _categoriesList;

        private bool _firstShow = true;
        #endregion
    }
}
