/*
 * Drives one package entry in the lobby menu. It shows the package's icon, localized title, star
 * score and buy or download buttons, and it owns a grid of lesson buttons that is created when the
 * first lesson is added. Init stores the navigation settings and subscribes to the package's
 * change event, so later changes refresh the labels; OnDestroy unsubscribes. Clicks on the
 * package, its lessons, buy and download are re-raised as this controller's own events. AddLesson
 * and the LessonsPanel setter read the settings that Init stores, so Init has to run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.GameEntity.Variables;
using Dramevio.LessonsStructure.Model;
using UnityEngine;

namespace Dramevio.UI
{
  public class MenuPackageViewController : LobbyUIButton
  {
    /// <summary>
    /// These three constants place the star and the score label according to the score's character
    /// count. For "12": the star x is 2 * -10 + -30 = -50 and the label x is (2 - 1) * 9 = 9; for
    /// "5" they are -40 and 0.
    /// </summary>
    const float STAR_OFFSET = -30f;
    const float STAR_MULTIPLIER = -10f;
    const float SCORE_MULTIPLIER = 9f;
    public delegate void ClickLsnEvent(MenuLessonViewController lesson);
    public delegate void ClickPackageEvent(MenuPackageViewController package);
    public event ClickLsnEvent OnLessonBtnClick;
    public event ClickPackageEvent OnPackageBtnClick;
    public event ClickPackageEvent OnBuyPackageClick;
    public event ClickPackageEvent OnDownloadPackageClick;

    [SerializeField]
    UISprite _packageBackground;
    [SerializeField]
    UISprite _packageIcon;
    [SerializeField]
    UILabel _currentScoreLabel;
    [SerializeField]
    UILabel _maxScoreLabel;
    [SerializeField]
    UILabel _packageTitle;
    [SerializeField]
    GameObject _lessonsPanel;
    [SerializeField]
    GameObject _lessonButtonPref;
    [SerializeField]
    GameObject _lessonGridPref;
    [SerializeField]
    Transform _ownedStar;
    [SerializeField]
    GameObject _buyButton;
    [SerializeField]
    GameObject _downloadButton;

    public List<MenuLessonViewController> lessonsList;
    public TweenPosition tp;
    public string packageId;
    Widgets.NavigationWidgetSettings _settings;
    UIGrid _lsnGrid;
    Package _packageData;
    bool _owned;

    /// <summary>
    /// Vertical scroll bar value that ShowLessons restores; a value below Mathf.Epsilon resets the
    /// scroll view instead.
    /// </summary>
    public float ScrollValue { get; set; }
    public bool Owned
    {
      get { return _owned; }
      // The buy button is visible only when the package is not owned, and the download button only
      // when it is owned.
      set
      {
        _owned = value;
        _buyButton.SetActive(!value);
        _downloadButton.SetActive(value);
      }
    }
    /// <summary>
    /// Write-only: the download button is shown only when the package is owned and not downloaded.
    /// A later set of Owned to true shows it again.
    /// </summary>
    public bool Downloaded
    {
      set
      {
        _downloadButton.SetActive(!value && _owned);
      }
    }
    public UIAtlas Atlas
    {
      get
      {
        return _packageIcon.atlas;
      }
      set
      {
        _packageIcon.atlas = value;
      }
    }
    public string IconName
    {
      get
      {
        return _packageIcon.spriteName;
      }
      set
      {
        _packageIcon.spriteName = value;
      }
    }
    public string Title
    {
      get { return _packageTitle.text; }
      set { _packageTitle.text = value; }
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
        _ownedStar.localPosition = new Vector3(value.Length * STAR_MULTIPLIER + STAR_OFFSET, _ownedStar.localPosition.y);
        _currentScoreLabel.transform.localPosition = new Vector3((value.Length - 1) * SCORE_MULTIPLIER, _currentScoreLabel.transform.localPosition.y);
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
        // The label holds the value with a slash in front, so the getter returns "/30" after
        // MaxScore is set to "30".
        _maxScoreLabel.text = "/" + value;
      }
    }
    public GameObject LessonsPanel
    {
      get
      {
        return _lessonsPanel;
      }
      set
      {
        // A null value is ignored and the current panel is kept.
        if (value != null)
        {
          _lessonsPanel = value;
          // The x position is copied from the settings' lesson grid transform, plus 20 on
          // extra-wide screens; z is forced to 0.
          _lessonsPanel.transform.localPosition = new Vector3(AppSettings.Instance.ScreenAspect != AppSettings.ScreenAspects.ExtraWide ? _settings.lessonGridTransform.localPosition.x : _settings.lessonGridTransform.localPosition.x + 20f, _settings.lessonGridTransform.localPosition.y, 0f);
          _lsnGrid = _lessonsPanel.GetComponent<UIGrid>();
          _lsnGrid.maxPerLine = _settings.LessonsMaxCount;
        }
      }
    }

    public Package PackageData
    {
      get
      {
        return _packageData;
      }

      set
      {
        // Assigning the same package again does nothing, so the handler is never subscribed twice.
        if (_packageData != value)
        {
          if (_packageData != null)
          {
            _packageData.OnPackageChanged -= PackageData_OnChanged;
          }
          _packageData = value;
          _packageData.OnPackageChanged += PackageData_OnChanged;
        }
      }
    }

    public void Init(Package package, Widgets.NavigationWidgetSettings settings)
    {
      _settings = settings;
      // Values are written before the assignment, so the labels refresh even when the same package
      // is passed again and the setter skips it.
      SetPackageValues(package);
      PackageData = package;
    }

    void PackageData_OnChanged(Package package)
    {
      SetPackageValues(package);
    }

    void SetPackageValues(Package package)
    {
      this.packageId = package.Id;
      this.IconName = package.Icon;
      this.Title = LocalizedStringVar.GetValue(package.Name);
      this.CurrentScore = package.StarsCount.ToString();
      this.MaxScore = package.MaxStarsCount.ToString();
    }

    /// <summary>
    /// Returns the name of the resource as a texture, or an empty string when the key yields
    /// nothing or a non-Texture2D object.
    /// </summary>
    string GetResourceTextureName(string key)
    {
      var outPic = string.Empty;
      var tex = UnitySingleton<Common.Resources.ResourceManager>.Instance.GetResourceValue(key) as Texture2D;

      if (null != tex)
      {
        outPic = tex.name;
      }

      return outPic;
    }

    public void OnDestroy()
    {
      // Removes the handler so a later package change no longer reaches this destroyed controller.
      if (_packageData != null)
      {
        _packageData.OnPackageChanged -= PackageData_OnChanged;
      }
    }

    public MenuLessonViewController GetLesson(string key)
    {
      // Returns the first button whose lKey matches, or null when none does.
      return lessonsList.FirstOrDefault(item => item.lKey == key);
    }

    public void PackageBtnClick()
    {
      if (OnPackageBtnClick != null)
      {
        OnPackageBtnClick(this);
      }
    }

    void LessonBtn_OnClick(MenuLessonViewController lesson)
    {
      if (OnLessonBtnClick != null)
      {
        OnLessonBtnClick(lesson);
      }
    }

    public void ShowLessons()
    {
      if (this.LessonsPanel != null)
      {
        NGUITools.SetActive(this.LessonsPanel, true);
        var scrollView = LessonsPanel.transform.GetComponentInParent<UIScrollView>();
        // A zero scroll value resets the view. Any other value is applied in a coroutine run on
        // the CoroutinesManager instance.
        if (ScrollValue < Mathf.Epsilon)
        {
          scrollView.ResetPosition();
        }
        else
        {
          UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateScrollPosition(scrollView));
        }
      }
      else
      {
        Debug.LogWarning("There is no lesson panel attached to " + packageId + " package");
      }
    }

    IEnumerator UpdateScrollPosition(UIScrollView scrollView)
    {
      // The scroll bar value is set first; after waiting for the end of the frame, UpdatePosition
      // moves the content to match it.
      scrollView.verticalScrollBar.value = ScrollValue;
      yield return new WaitForEndOfFrame();
      scrollView.UpdatePosition();
    }

    public void HideLessons()
    {
      if (this.LessonsPanel != null)
      {
        NGUITools.SetActive(this.LessonsPanel, false);
      }
      else
      {
        Debug.LogWarning("There is no lesson panel attached to " + packageId + " package");
      }
    }

    public MenuLessonViewController AddLesson(Lesson lesson)
    {
      // Unity's bool conversion is false both for a null grid and for a destroyed one, so the grid
      // is created on the first add and again after RemoveAllLesson.
      if (!_lsnGrid)
      {
        //Create Lessons Grid
        LessonsPanel = NGUITools.AddChild(_settings.lessonRoot, _lessonGridPref);  //Generate LessonsGrid
      }

      GameObject childItem = NGUITools.AddChild(_lsnGrid.gameObject, _lessonButtonPref); //Generate Lesson button

      var lButton = childItem.GetComponent<MenuLessonViewController>();
      lButton.Init(lesson);

      lButton.OnLessonBtnClick +=
        new MenuLessonViewController.ClickLsnEvent(LessonBtn_OnClick);
      lessonsList.Add(lButton);

      // After repositioning, the panel is hidden, so lessons stay invisible until ShowLessons is
      // called.
      _lsnGrid.Reposition();
      HideLessons(); //hide lessons for current package
      return lButton;
    }

    public MenuLessonViewController AddLesson(Lesson lesson, UIAtlas iconAtlas)
    {
      var button = AddLesson(lesson);
      button.Atlas = iconAtlas;
      return button;
    }

    public void SetLessonEnable(string key, bool state)
    {
      var lesson = GetLesson(key);
      if (lesson == null)
      {
        Debug.LogWarning("Lesson " + key + " doesn't exist");
      }
      else
      {
        lesson.IsEnabled = state;
      }
    }

    public void RemoveLesson(string key)
    {
      var lesson = GetLesson(key);
      if (lesson == null)
      {
        Debug.LogWarning("Lesson " + key + " doesn't exist");
      }
      else
      {
        lesson.OnLessonBtnClick -= LessonBtn_OnClick;
        // Destroy takes effect at the end of the frame, but the button is taken out of the list at
        // once, so GetLesson stops finding it immediately.
        Destroy(lesson.gameObject);
        lessonsList.Remove(lesson);
      }
    }

    public void RemoveAllLesson()
    {
      foreach (MenuLessonViewController lBtn in lessonsList)
      {
        lBtn.OnLessonBtnClick -= LessonBtn_OnClick;
        // Buttons are destroyed at once. The panel is then destroyed and the grid reference
        // cleared, so the next AddLesson builds a new grid.
        GameObject.DestroyImmediate(lBtn.gameObject);
      }
      lessonsList.Clear();

      GameObject.Destroy(LessonsPanel);
      _lsnGrid = null;
    }

    public void BuyButtonClick()
    {
      if (OnBuyPackageClick != null)
      {
        OnBuyPackageClick(this);
      }
    }

    public void DownloadButtonClick()
    {
      if (OnDownloadPackageClick != null)
      {
        OnDownloadPackageClick(this);
      }
    }
  }
}
