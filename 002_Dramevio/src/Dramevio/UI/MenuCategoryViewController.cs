/*
 * Drives one category button in the lobby menu. It shows the category's icon, localized title and
 * "current/max" star score, and redraws them whenever the bound Category raises its change event.
 * It also owns a grid panel of package buttons that is created the first time a package is added.
 * The click, buy, download and lesson events of each package button are forwarded through this
 * controller's own events. Init must run before AddPackage, because the panel setter and
 * AddPackage both read the stored settings. SetPackageSelected is a coroutine that either moves
 * one package to its active position and hides its siblings, or reverses that.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.Common.Resources;
using Dramevio.LessonsStructure.Model;
using Dramevio.GameEntity.Variables;
using Dramevio.UI.Widgets;
using UnityEngine;

namespace Dramevio.UI
{
    public class MenuCategoryViewController : LobbyUIButton
    {
        #region Delegates

        public delegate void ClickCategoryEvent(MenuCategoryViewController category);

        public delegate void ClickPackageEvent(MenuPackageViewController package);

        public delegate void ClickLsnEvent(MenuLessonViewController lesson);

        #endregion

        #region Events

        /// <summary>
        /// Raised with this category itself; the four events below are raised with the package or
        /// lesson that was clicked inside this category.
        /// </summary>
        public event ClickCategoryEvent OnCategoryBtnClick;
        public event ClickPackageEvent OnPackageBtnClick;
        public event ClickPackageEvent OnPackageBuyClick;
        public event ClickPackageEvent OnPackageDownloadClick;
        public event ClickLsnEvent OnLessonBtnClick;

        #endregion

        #region Inspector variables

        [SerializeField] private GameObject _packagesPanel;
        [SerializeField] private GameObject _packageButtonPrefab;
        [SerializeField] private GameObject _packagesGridPrefab;
        /// <summary>
        /// Filled by AddPackage and emptied by the remove methods; lookups by packageId return the
        /// first match.
        /// </summary>
        [SerializeField] private List<MenuPackageViewController> _packageViewControllers;

        [SerializeField] private UISprite _categoryBackground;
        [SerializeField] private UIButton _categoryButton;
        [SerializeField] private UISprite _categoryIcon;
        [SerializeField] private UISprite _categoryStar;

        [SerializeField] private UIWidget _scoreWidget;

        [SerializeField] private UILabel _currentScoreLabel;
        [SerializeField] private UILabel _maxScoreLabel;
        [SerializeField] private UILabel _categoryTitle;

        #endregion

        #region Public fields

        public TweenPosition tweenPosition;
        public TweenScale tweenScale;
        public string categoryId;

        #endregion

        #region Private fields

        private bool _isEnabled;

        /// <summary>
        /// Stays null until a panel is assigned through PackagesPanel; AddPackage checks it to
        /// decide whether the grid must be created first.
        /// </summary>
        private UIGrid _packagesGrid;
        private Category _categoryData;
        /// <summary>
        /// Shift currently added to the score widget's left anchor, equal to the score text length
        /// times SCORE_OFFSET.
        /// </summary>
        private int _appliedScoreOffset;

        #endregion

        #region Widget settings

        NavigationWidgetSettings _settings;

        #endregion

        #region Constants

        /// <summary>
        /// Anchor shift per character of the current score text.
        /// </summary>
        private const int SCORE_OFFSET = 23;

        #endregion

        #region Properties

        /// <summary>
        /// Only stores the flag; nothing in this class reads it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        public UIAtlas Atlas
        {
            get
            {
                return _categoryIcon.atlas;
            }
            set
            {
                _categoryIcon.atlas = value;
            }
        }

        public string IconName
        {
            get
            {
                return _categoryIcon.spriteName;
            }
            set
            {
                _categoryIcon.spriteName = value;
            }
        }

        public string Title
        {
            get
            {
                return _categoryTitle.text;
            }
            set
            {
                _categoryTitle.text = value;
            }
        }

        public string CurrentScore
        {
            get
            {
                return _currentScoreLabel.text;
            }
            set
            {
                _currentScoreLabel.text = value;
            }
        }

        public string MaxScore
        {
            get
            {
                return _maxScoreLabel.text;
            }
            set
            {
                _maxScoreLabel.text = value;
            }
        }

        public UISprite StarSprite
        {
            get
            {
                return _categoryStar;
            }
        }

        public GameObject PackagesPanel
        {
            get
            {
                return _packagesPanel;
            }
            set
            {
                // A null assignment is ignored, so the panel cannot be cleared through this
                // setter.
                if (null != value)
                {
                    _packagesPanel = value;
                    // On extra-wide screens x is fixed at -500; otherwise x comes from the
                    // settings' grid transform. y always comes from that transform and z is set to
                    // 0.
                    _packagesPanel.transform.localPosition = new Vector3(
                        AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.ExtraWide
                            ? -500f
                            : _settings.packageGridTransform.localPosition.x,
                        _settings.packageGridTransform.localPosition.y, 0);
                    _packagesGrid = _packagesPanel.GetComponent<UIGrid>();
                    // The settings decide how many packages fit on one grid line.
                    _packagesGrid.maxPerLine = _settings.PackagesMaxCount;
                }
            }
        }

        public Category CategoryData
        {
            get
            {
                return _categoryData;
            }
            set
            {
                // Moves the change subscription from the old category to the new one, so this view
                // listens to a single category at a time.
                if (_categoryData != value)
                {
                    if (_categoryData != null)
                        _categoryData.OnCategoryChanged -= CategoryData_OnChanged;
                    _categoryData = value;
                    _categoryData.OnCategoryChanged += CategoryData_OnChanged;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// _settings is stored first because PackagesPanel and AddPackage read it later. Values are
        /// filled before subscribing, so the first draw does not wait for a change event.
        /// </summary>
        public void Init(Category category, NavigationWidgetSettings settings)
        {
            _settings = settings;
            SetCategoryValues(category);
            CategoryData = category;
        }

        private void SetCategoryValues(Category category)
        {
            categoryId = category.Id;
            IconName = category.Icon;
            Title = LocalizedStringVar.GetValue(category.Name);
            CurrentScore = category.StarsCount.ToString();
            // The previously applied shift is taken back before the new one is added, so repeated
            // calls from a category change keep the widget at the offset for the current score.
            _scoreWidget.leftAnchor.absolute += CurrentScore.Length * SCORE_OFFSET - _appliedScoreOffset;
            // Example: a score of 7 shifts the anchor by 23. When the score later becomes 12, it
            // shifts by a further 46 - 23 = 23, for a total of 46.
            _appliedScoreOffset = CurrentScore.Length * SCORE_OFFSET;
            // Example: MaxStarsCount 30 shows "/30" next to the current score.
            MaxScore = "/" + category.MaxStarsCount;
        }

        /// <summary>
        /// Returns the name of the resource stored under key when that resource is a Texture2D;
        /// otherwise it returns an empty string.
        /// </summary>
        string GetResourceTextureName(string key)
        {
            string resName = string.Empty;
            Texture2D resource = ResourceManager.Instance.GetResourceValue(key) as Texture2D;
            if (null != resource)
                resName = resource.name;
            return resName;
        }

        void CategoryData_OnChanged(Category category)
        {
            SetCategoryValues(category);
        }

        #endregion

        #region MonoBehaviour

        void Start()
        {
            // Records the position the button has at Start as the start value of its position
            // tween.
            tweenPosition.SetStartToCurrentValue();
        }

        /// <summary>
        /// Drops the subscription so that the category no longer calls into this destroyed view.
        /// </summary>
        public void OnDestroy()
        {
            if (_categoryData != null)
                _categoryData.OnCategoryChanged -= CategoryData_OnChanged;
        }

        #endregion

        #region Interface public methods

        /// <summary>
        /// Returns null when no package has that id; the callers below log a warning in that case.
        /// </summary>
        public MenuPackageViewController GetPackageViewController(string key)
        {
            return _packageViewControllers.FirstOrDefault(item => item.packageId == key);
        }

        #endregion

        #region Button events handlers

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void CategoryBtnClick()
        {
            if (null != OnCategoryBtnClick)
                OnCategoryBtnClick(this);
        }

        /// <summary>
        /// Forwards a click on a package button that is wired up in AddPackage.
        /// </summary>
        void PackageBtn_OnClick(MenuPackageViewController package)
        {
            if (null != OnPackageBtnClick)
                OnPackageBtnClick(package);
        }

        void Package_OnBuyButtonClick(MenuPackageViewController package)
        {
            if (null != OnPackageBuyClick)
                OnPackageBuyClick(package);
        }

        void Package_OnDownloadButtonClick(MenuPackageViewController package)
        {
            if (null != OnPackageDownloadClick)
                OnPackageDownloadClick(package);
        }

        void LessonBtn_OnClick(MenuLessonViewController lesson)
        {
            if (null != OnLessonBtnClick)
                OnLessonBtnClick(lesson);
        }

        #endregion

        #region Public logic methods

        /// <summary>
        ///     Показывает панель пакетов
        /// </summary>
        public void ShowPackages()
        {
            // Before any package has been added there is no panel, so only a warning is logged.
            if (PackagesPanel != null)
                NGUITools.SetActive(PackagesPanel, true);
            else
                Debug.LogWarning("There is no package panel attached to " + categoryId + " category");
        }

        /// <summary>
        ///     Скрывает панельс пакетами
        /// </summary>
        public void HidePackages()
        {
            if (PackagesPanel != null)
                NGUITools.SetActive(PackagesPanel, false);
            else
                Debug.LogWarning("There is no package panel attached to " + categoryId + " category");
        }

        /// <summary>
        ///     Добавляет кнопку пакета в категорию
        /// </summary>
        /// <returns>MenuPackageViewController</returns>
        public MenuPackageViewController AddPackage(Package package)
        {
            // The first call creates the grid panel under the settings' package root; the
            // PackagesPanel setter then positions it and fills _packagesGrid.
            if (!_packagesGrid)
                PackagesPanel = NGUITools.AddChild(_settings.packageRoot, _packagesGridPrefab);

            var newPackageObj = NGUITools.AddChild(_packagesGrid.gameObject, _packageButtonPrefab);
            var package_vc = newPackageObj.GetComponent<MenuPackageViewController>();
            newPackageObj.name = "Package - " + package.Id;
            // The package is initialised before its events are hooked, so any events raised during
            // its setup are not forwarded.
            package_vc.Init(package, _settings);
            package_vc.OnPackageBtnClick += PackageBtn_OnClick;
            package_vc.OnBuyPackageClick += Package_OnBuyButtonClick;
            package_vc.OnDownloadPackageClick += Package_OnDownloadButtonClick;
            package_vc.OnLessonBtnClick += LessonBtn_OnClick;
            // Stored so that lookups, selection and removal can find this package by its id.
            _packageViewControllers.Add(package_vc);
            // Lays the grid out again to include the new button.
            _packagesGrid.Reposition();
            // The panel stays hidden after each addition until ShowPackages is called.
            HidePackages();
            return package_vc;
        }

        /// <summary>
        ///     Добавляет кнопку пакета в категорию
        /// </summary>
        /// <returns>MenuPackageViewController</returns>
        public MenuPackageViewController AddPackage(Package package, UIAtlas iconAtlas)
        {
            // Same as the overload above, then sets the package icon atlas.
            MenuPackageViewController package_vc = AddPackage(package);
            package_vc.Atlas = iconAtlas;
            return package_vc;
        }

        /// <summary>
        ///     Выделяет кнопку пакета с определённым Id
        /// </summary>
        /// <param name="key">Идентификатор пакета</param>
        public IEnumerator SetPackageSelected(string key, bool state, System.Action postAction = null,
            bool withAnimation = true)
        {
            // нужен для того чтобы вызванный Init не сработал позже и заново не обновил коордиаты пакетов
            _packagesGrid.Reposition();
            // Waits one frame so the grid layout has settled before positions are read. Start it
            // with StartCoroutine; it needs the grid created by an earlier AddPackage.
            yield return new WaitForEndOfFrame();
            // An unknown key ends the coroutine without running postAction.
            var package = GetPackageViewController(key);
            if (package == null)
            {
                Debug.LogWarning("Package " + key + " doesn't exist");
                yield break;
            }

            package.SetActive(state);

            // Selecting hides the sibling packages and moves the chosen package to the active
            // position from the settings.
            if (state)
            {
                foreach (var temp in _packageViewControllers)
                {
                    if (temp.packageId != package.packageId)
                        NGUITools.SetActive(temp.gameObject, false);
                }

                package.tp.from = package.transform.localPosition;
                package.tp.to = _settings.PackageActivePosition;
                // tp.from holds the pre-move position, and deselecting later returns the package
                // to it.
                yield return new WaitForEndOfFrame();
                if (withAnimation)
                {
                    //Animate to active position
                    _settings.playTween.tweenTarget = package.gameObject;
                    package.tp.duration = _settings.tweenDuration;
                    // Plays the shared tween forward on this package, from tp.from to tp.to.
                    _settings.playTween.Play(true);
                    // Lessons are shown only after the move has had time to finish.
                    yield return new WaitForSeconds(_settings.tweenDuration);
                }
                else
                {
                    package.transform.localPosition = package.tp.to;
                }

                package.ShowLessons();
            }
            else
            {
                package.HideLessons();
                // Deselecting hides the lessons first, then brings the sibling packages back.
                foreach (var temp in _packageViewControllers)
                {
                    if (temp.packageId != package.packageId)
                        NGUITools.SetActive(temp.gameObject, true);
                }

                if (withAnimation)
                {
                    //restore position
                    _settings.playTween.tweenTarget = package.gameObject;
                    package.tp.duration = _settings.tweenDuration;
                    // Plays the tween in reverse toward tp.from, without waiting for it to finish.
                    _settings.playTween.Play(false);
                }
                else
                {
                    package.transform.localPosition = package.tp.from;
                }

                // Lays the grid out again now that the siblings are active.
                _packagesGrid.Reposition();
            }

            package.GetComponent<Collider>().enabled = true;

            // Runs after both branches, once the collider has been re-enabled.
            if (null != postAction)
                postAction();
        }

        /// <summary>
        ///     Удаляет кнопку пакеты, освобождая память
        /// </summary>
        public void RemovePackage(string key)
        {
            // A missing key only logs a warning; the list is left unchanged.
            var package = GetPackageViewController(key);

            if (package == null)
            {
                Debug.LogWarning("Package " + key + " doesn't exist");
            }
            else
            {
                package.OnPackageBtnClick -= PackageBtn_OnClick;
                package.OnBuyPackageClick -= Package_OnBuyButtonClick;
                package.OnDownloadPackageClick -= Package_OnDownloadButtonClick;
                package.OnLessonBtnClick -= LessonBtn_OnClick;
                // Handlers are removed before destruction so nothing is forwarded afterwards.
                // Destroy takes effect at the end of the frame, but the list entry is removed at
                // once, so lookups miss the package immediately.
                Destroy(package.gameObject);
                _packageViewControllers.Remove(package);
            }
        }

        /// <summary>
        ///     Удаляет кнопки пакетов, освобождая память
        /// </summary>
        public void RemoveAllPackages()
        {
            // Each package is unhooked the same way as in RemovePackage.
            foreach (var package in _packageViewControllers)
            {
                package.OnPackageBtnClick -= PackageBtn_OnClick;
                package.OnBuyPackageClick -= Package_OnBuyButtonClick;
                package.OnDownloadPackageClick -= Package_OnDownloadButtonClick;
                package.OnLessonBtnClick -= LessonBtn_OnClick;
                // Destroyed immediately rather than at frame end, so the old buttons are gone
                // before the list is cleared and any new grid is built.
                DestroyImmediate(package.gameObject);
            }

            _packageViewControllers.Clear();

            // The panel field still refers to the destroyed object. The grid is cleared, so a later
            // AddPackage rebuilds it, also in this frame.
            Destroy(PackagesPanel);
            _packagesGrid = null;
        }

        #endregion
    }
}
