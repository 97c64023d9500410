/*
 * Shows the video preload toggle and the quality buttons, and activates only the buttons whose
 * quality matches the current one. Setup pushes stored values into the controls through the
 * property setters. User input does not change the stored values: each change raises
 * OnVideoSettingsChange with a new VideoSettings that pairs the changed value with the other
 * current one. Button handlers are attached in OnEnable and detached in OnDisable.
 */
using Dramevio.Core;
using UnityEngine;
namespace Dramevio.UI.View
{
  public class VideoSettingsView : MonoBehaviour
  {
    public delegate void VideoSettingsChange(VideoSettings settings);
    public delegate void VideoQualityChange(AppSettings.VideoQualities quality);
    public event VideoSettingsChange OnVideoSettingsChange;

    public bool Preload
    {
      get { return _preload; }
      set
      {
        // Setting the current value again does not touch the toggle.
        if (_preload != value)
        {
          _preloadToggle.value = value;
          _preload = value;
        }
      }
    }

    public AppSettings.VideoQualities Quality
    {
      get { return _quality; }
      set
      {
        // Because _quality starts as Low, a first Setup with Low leaves every button in its
        // serialized active state.
        if (_quality != value)
        {
          for (int i = 0; i < _videoQualityButtons.Length; ++i)
          {
            _videoQualityButtons[i].SetActive(_videoQualityButtons[i].quality == value);
          }
          _quality = value;
        }
      }
    }

    [SerializeField]
    VideoQualityButton[] _videoQualityButtons;
    [SerializeField]
    UIToggle _preloadToggle;
    [SerializeField]
    UISpriteStyleBehaviour activeSyle;
    [SerializeField]
    UISpriteStyleBehaviour inactiveSyle;


    bool _preload;
    AppSettings.VideoQualities _quality = AppSettings.VideoQualities.Low;

    void OnEnable()
    {
      for (int i = 0; i < _videoQualityButtons.Length; ++i)
      {
        _videoQualityButtons[i].OnVideoButtonClick += VideoSettingsView_OnVideoButtonClick;
      }
    }

    void OnDisable()
    {
      for (int i = 0; i < _videoQualityButtons.Length; ++i)
      {
        _videoQualityButtons[i].OnVideoButtonClick -= VideoSettingsView_OnVideoButtonClick;
      }
    }

    public void Setup(bool preload, AppSettings.VideoQualities quality)
    {
      Preload = preload;
      Quality = quality;
    }

    void VideoSettingsView_OnVideoButtonClick(AppSettings.VideoQualities quality)
    {
      if (OnVideoSettingsChange != null)
      {
        OnVideoSettingsChange(new VideoSettings(Preload, quality));
      }
    }

    public void PreloadValueChanged(bool newValue)
    {
      if (OnVideoSettingsChange != null)
      {
        // Passes newValue but does not store it; Preload keeps its old value until it is set
        // again.
        OnVideoSettingsChange(new VideoSettings(newValue, Quality));
      }
    }
  }

  public class VideoSettings
  {
    public bool preload;
    public AppSettings.VideoQualities quality;

    public VideoSettings(bool preload, AppSettings.VideoQualities quality)
    {
      this.preload = preload;
      this.quality = quality;
    }
  }
}
