/*
 * Shows one video as a button in the gallery: key, categories, localized name, background preview,
 * watched mark and loading spinner. On Start it registers its background sprite name with
 * PreviewsLoadingController. Then, on each FixedUpdate until IsLoaded becomes true, it reports
 * only changes in whether the sprite is visible inside its panel. A click passes videoKey to
 * callback.
 */
using System;
using UnityEngine;
using Dramevio.Hospitality.DataManagment;

namespace Dramevio.UI
{
    public class VideoButtonView : MonoBehaviour, IDymanicAtlasDependent
    {
        public UISprite playIconSprite;
        [SerializeField]
        private UISprite _backgroundSprite;
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _timeLabel;
        [SerializeField]
        private UISprite _watchedSprite;
        [SerializeField]
        private UISprite _loadingSpinner;

        public Action<string> callback;
        public string[] categoriesKeys;
        public string videoKey;

        public string videoLocalizationKey;
        /// <summary>
        /// The setter ignores a value equal to the current one. The spinner is shown while not
        /// loaded, so setting true from the initial false hides it.
        /// </summary>
        public bool IsLoaded { set
            {
                if (value == _isLoaded)
                {
                    return;
                }
                _isLoaded = value;
                NGUITools.SetActive(_loadingSpinner.gameObject, !_isLoaded);
            }
        }

        public UIAtlas Atlas
        {
            get { return _backgroundSprite.atlas; }
            set { _backgroundSprite.atlas = value; }
        }

        public string BackgroundName
        {
            get { return _backgroundSprite.spriteName; }
            set
            {
                // Also sets the button's normal sprite, so the button shows the same preview when
                // it returns to its rest state.
                GetComponent<UIButton>().normalSprite = value;
                _backgroundSprite.spriteName = value;
            }
        }

        public UILabel Caption
        {
            get { return _nameLabel; }
        }

        public string VideoName
        {
            get { return _nameLabel.text; }
            set { _nameLabel.text = value; }
        }

        private DateTime _lastTimeWatched;
        private bool _watched;
        private bool _isLoaded = false;
        public bool Watched
        {
            get { return _watched; }
            set
            {
                _watched = value;
                // Uses alpha 1 or 0, so the watched mark is hidden without deactivating its
                // object.
                _watchedSprite.alpha = _watched ? 1 : 0;
            }
        }

        public DateTime LastTimeWatched
        {
            get { return _lastTimeWatched; }
            set
            {
                _lastTimeWatched = value;
                // Setting a time always marks the video watched. Clearing the mark needs a
                // separate Watched = false.
                Watched = true;
            }
        }

        public void VideoBtnClick()
        {
            if (callback != null)
            {
                callback(videoKey);
            }
        }
        bool _isBecameVisible = false;
        public void Start()
        {
            // Registration uses BackgroundName as it is when Start runs. AddVideo sets the name
            // right after creating the object, before Start.
            PreviewsLoadingController.Register(this, BackgroundName);
        }
        /// <summary>
        /// The flag makes only visibility changes get sent. Example: visible, visible, hidden sends
        /// true once and then false once. After loading, nothing more is sent.
        /// </summary>
        void FixedUpdate()
        {
            if (_isLoaded)
            {
                return;
            }
            if (_backgroundSprite.panel.IsVisible(_backgroundSprite))
            {
                if (!_isBecameVisible)
                {
                    PreviewsLoadingController.UpdateState(BackgroundName, true);
                    _isBecameVisible = true;
                }
               
            }
            else
            {
                if (_isBecameVisible)
                {
                    _isBecameVisible = false;
                    PreviewsLoadingController.UpdateState(BackgroundName, false);
                    
                }
            }
        }
    }
}
