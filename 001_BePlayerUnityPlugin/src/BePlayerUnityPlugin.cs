/*
 * Lazily creates one shared stream player object whose control methods all have empty bodies and
 * whose init flags always report false, so its only state is a stored progress value; nothing here
 * raises the three events.
 */
namespace BePlayerUnityPlugin
{
    public delegate void BePlayerCallback();

    public class BeStreamPlayerNative
    {
        public event BePlayerCallback OnPlayClick;
        public event BePlayerCallback OnPauseClick;
        public event BePlayerCallback OnBackClick;

        /// <summary>
        /// Reports false unconditionally, as do the three init flags below.
        /// </summary>
        public bool initialized
        {
            get { return false; }
        }

        public bool initPlayer
        {
            get { return false; }
        }

        public bool initMenu
        {
            get { return false; }
        }

        public bool initSubs
        {
            get { return false; }
        }

        private static BeStreamPlayerNative _instance;
        /// <summary>
        /// Creates the single instance on first read and returns that same object afterwards; the
        /// private constructor stops other code from making more.
        /// </summary>
        public static BeStreamPlayerNative instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BeStreamPlayerNative();

                return _instance;
            }
        }

        private float _progress = 0.0f;
        /// <summary>
        /// Returns whatever was last assigned, starting at 0, with no range check.
        /// </summary>
        public float progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
            }
        }

        private BeStreamPlayerNative()
        {
        }
        /// <summary>
        /// Every method from here to HideSubs has an empty body, so calls change nothing.
        /// </summary>
        public void Initialize()
        {
        }
        public void Hide()
        {
        }
        public void Show()
        {
        }
        public void SetSource(string url)
        {
        }
        public void Play()
        {
        }
        public void Stop()
        {
        }
        public void Pause()
        {
        }
        public void ShowPlayer()
        {
        }
        public void HidePlayer()
        {
        }
        public void ShowMenu()
        {
        }
        public void HideMenu()
        {
        }
        public void SetSubs(string subs)
        {
        }
        public void ShowSubs()
        {
        }
        public void HideSubs()
        {
        }
    }
}
