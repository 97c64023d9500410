/*
 * Persistent system UI layer that is loaded additively as its own scene and reached through static
 * accessors for the message box, download bar, spinner, tooltip, cancel button, store objects and
 * splash screen. CreateInstance must finish before any accessor is used, because each one reads
 * the static instance that it finds. A static cancel-click event lets callers hook the shared
 * cancel button, and ResetCancelButton removes all subscribers at once.
 */
using Dramevio.Common.Resources;
using Dramevio.Stores;
using Dramevio.UI.View;
using Dramevio.UI.Widgets;
using Dramevio.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;


public class SystemUIScene : MonoBehaviour
{
    public delegate void ClickEvent();

    /// <summary>
    /// Static, so subscribers stay attached across scene changes until ResetCancelButton clears
    /// them.
    /// </summary>
    public static event ClickEvent OnCancelButtonClick;

    public static AppMessageBoxWidget AppMessageBox { get { return _instance._appMessageBoxWidget; } }
    public static HotelDownloadBar DownloadBar { get { return _instance._downloadBar; } }
    public static HotelLoadingSpinner LoadingSpinner { get { return _instance._loadingSpinner; } }
    public static Image BoostLoader { get { return _instance._boostLoaderImage; } }
    public static HKTooltip Tooltip { get { return _instance._tooltip; } }
    public static GameObject CancelButton { get { return _instance._cancelButton; } }
    public static IAPManager IapManager { get { return _instance._iapManager; } }
    public static IAPWidget IapWidget { get { return _instance._iapWidget; } }
    public static UIPlayTween Tweener { get { return _instance._playTween; } }
    private const string _SCENE_NAME = "UI-System";

    [SerializeField]
    private AppMessageBoxWidget _appMessageBoxWidget;
    [SerializeField]
    private HotelDownloadBar _downloadBar;
    [SerializeField]
    private HotelLoadingSpinner _loadingSpinner;
    [SerializeField]
    private HKTooltip _tooltip;
    [SerializeField]
    private GameObject _cancelButton;
    [SerializeField]
    private Animator _splashScreenAnimator;
    [SerializeField]
    private Image _boostLoaderImage;
    [SerializeField]
    private Image _boostLoaderText;
    [SerializeField]
    IAPManager _iapManager;
    [SerializeField]
    IAPWidget _iapWidget;
    [SerializeField]
    UIPlayTween _playTween;

    private static SystemUIScene _instance;
    public static SystemUIScene Instance { get { return _instance; } }

    public static IEnumerator CreateInstance()
    {
        yield return SceneManager.LoadSceneAsync(_SCENE_NAME, LoadSceneMode.Additive);
        // Polls at the end of each frame until the loaded scene's component can be found, then
        // keeps its object alive through later scene loads.
        while (_instance == null)
        {
            yield return new WaitForEndOfFrame();
            _instance = FindObjectOfType<SystemUIScene>();
            DontDestroyOnLoad(_instance.gameObject);
        }
    }

    public static void ResetCancelButton()
    {
        OnCancelButtonClick = null;
    }

    public void CancelButtonClick()
    {
        if (OnCancelButtonClick != null)
            OnCancelButtonClick();
    }

    public IEnumerator ShowSplashScreen(bool instant = false)
    {
        _boostLoaderImage.enabled = true;
        _boostLoaderText.enabled = true;
        if (instant)
        {
            // Jumps to normalized time 1 on layer 0, the end of the show clip, instead of playing
            // it; the non-instant path waits one second for the clip to play.
            _splashScreenAnimator.Play("show", 0, 1);
        }
        else
        {
            _splashScreenAnimator.Play("show");
            yield return new WaitForSeconds(1);
        }
        yield return null;
    }

    public void HideSplashScreen()
    {
        // The loader image and text are hidden at once while the hide animation plays.
        _splashScreenAnimator.Play("hide");
        _boostLoaderImage.enabled = false;
        _boostLoaderText.enabled = false;
    }

    /// <summary>
    /// Toggles only the loader image; the loader text keeps its current state.
    /// </summary>
    public void SetBoostLoaderActive(bool value)
    {
        _boostLoaderImage.enabled = value;
    }
}
