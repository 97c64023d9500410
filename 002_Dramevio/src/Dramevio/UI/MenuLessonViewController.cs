/*
 * Drives one lesson button in the lobby menu, showing the lesson's icon, localized title and
 * earned stars. Init fills these values and then subscribes to the lesson's change event, so later
 * changes redraw the button; OnDestroy removes that subscription. Clicks are passed on through
 * OnLessonBtnClick.
 */
using Dramevio.LessonsStructure.Model;
using Dramevio.GameEntity.Variables;
using UnityEngine;

namespace Dramevio.UI
{
    public class MenuLessonViewController : LobbyUIButton
    {
        #region Delegates

        public delegate void ClickLsnEvent(MenuLessonViewController lesson);

        #endregion

        #region Events

        public event ClickLsnEvent OnLessonBtnClick;

        #endregion

        #region Inspector variables

        [SerializeField] private UISprite _lBgr;
        [SerializeField] private UIButton _lBtn;
        [SerializeField] private UISprite _lIcon;
        [SerializeField] private UILabel _lTitle;
        /// <summary>
        /// Star sprites are coloured in order, so the earned ones are always the leading entries.
        /// </summary>
        [SerializeField] private UISprite[] _stars;

        #endregion

        #region Public fields

        public string lKey;

        #endregion

        #region Private fields

        private Lesson _lessonData;
        /// <summary>
        /// The number of earned stars, already capped at four by SetLessonValues.
        /// </summary>
        private int _starsCount;
        private bool _isEnabled = true;

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Assigning the current value again does nothing.
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    SetActive(!value);
                }
            }
        }

        public string BackgroundName
        {
            get
            {
                return _lBgr.spriteName;
            }
            set
            {
                _lBgr.spriteName = value;
            }
        }

        public UIAtlas Atlas
        {
            get
            {
                return _lIcon.atlas;
            }
            set
            {
                _lIcon.atlas = value;
            }
        }

        public string IconName
        {
            get
            {
                return _lIcon.spriteName;
            }
            set
            {
                _lIcon.spriteName = value;
            }
        }

        public string Title
        {
            get
            {
                return _lTitle.text;
            }
            set
            {
                _lTitle.text = value;
            }
        }

        /// <summary>
        /// Write-only; every assignment recolours the star sprites.
        /// </summary>
        public int Stars
        {
            set
            {
                _starsCount = value;
                FillStars();
            }
        }

        public Lesson LessonData
        {
            get
            {
                return _lessonData;
            }
            set
            {
                // Moves the change subscription from the old lesson to the new one.
                if (_lessonData != value)
                {
                    if (_lessonData != null)
                        _lessonData.OnLessonChanged -= LessonDataOnChanged;
                    _lessonData = value;
                    _lessonData.OnLessonChanged += LessonDataOnChanged;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Values are drawn before subscribing, so the button is filled straight away.
        /// </summary>
        public void Init(Lesson lesson)
        {
            SetLessonValues(lesson);
            LessonData = lesson;
        }

        private void LessonDataOnChanged(Lesson lesson)
        {
            SetLessonValues(lesson);
        }

        private void SetLessonValues(Lesson lesson)
        {
            IsEnabled = lesson.Enabled;
            lKey = lesson.Id;
            IconName = lesson.Icon;
            Title = LocalizedStringVar.GetValue(lesson.Name);
            // Example: a PassedCount of 6 becomes 4 stars, and a PassedCount of 2 stays 2.
            Stars = Mathf.Min(lesson.PassedCount, 4);
        }

        string GetResourceTextureName(string key)
        {
            string resName = string.Empty;
            Texture2D resource = Common.Resources.ResourceManager.Instance.GetResourceValue(key) as Texture2D;
            if (null != resource)
                resName = resource.name;
            return resName;
        }

        #endregion

        #region MonoBehaviour

        void Start()
        {
            // Clearing the button's tween target leaves its state colour changes with no widget to
            // act on.
            _lBtn.tweenTarget = null;
        }

        /// <summary>
        /// Unsubscribes so that the lesson no longer calls into this destroyed button.
        /// </summary>
        public void OnDestroy()
        {
            if (_lessonData != null)
                _lessonData.OnLessonChanged -= LessonDataOnChanged;
        }

        #endregion

        #region Interface private methods

        private void FillStars()
        {
            // Example: with 5 sprites and 3 stars, all five are dimmed first and then sprites 0 to
            // 2 are coloured as earned. The second loop also stops at the array length, so a count
            // larger than the array is safe.
            for (var i = 0; i < _stars.Length; i++)
                _stars[i].color = GameUIColors.DisableColor;
            for (var i = 0; i < _starsCount && i < _stars.Length; i++)
                _stars[i].color = GameUIColors.EarnedStarColor;
        }

        #endregion

        #region Button events handlers

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void LessonBtnClick()
        {
            if (null != OnLessonBtnClick)
                OnLessonBtnClick(this);
        }

        #endregion
    }
}
