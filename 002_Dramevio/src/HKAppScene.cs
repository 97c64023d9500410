/*
 * Base scene for the app. It shares one AppDataProvider across all scene instances through a
 * static field created on the first OnStart, and exposes the string and resource names that the
 * provider loads for the scene. The navigation hooks apply quality settings and switch background
 * music only when this scene is the navigation service's current one, and leaving a scene clears
 * and destroys the resource manager.
 */
using AppNavigationService;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.Hospitality.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HKAppScene : ApplicationScene, IStringsDependent, IResourceDependent
{
    [SerializeField]
    private List<string> _strings;
    [SerializeField]
    private AudioClip _backgroundMusic;
    /// <summary>
    /// Static, so loading progress state and cancel subscriptions live in one provider shared by
    /// all scenes.
    /// </summary>
    private static AppDataProvider _dataProvider;

    protected AudioClip BackgroundMusic
    {
        get { return _backgroundMusic; }
    }

    protected static AppDataProvider DataProvider
    {
        get { return _dataProvider; }
    }

    public bool IsDataLoading { get; set; }

    /// <summary>
    /// Serialized string names that LoadScene passes to LocalizationReceiver.
    /// </summary>
    public virtual List<string> GetStringsDependencies
    {
        get { return _strings; }
    }

    /// <summary>
    /// App scene specific initialization
    /// </summary>
    /// <returns>Coroutine</returns>
    public override IEnumerator OnStart()
    {
        if (NavigationService.Instance.CurrentScene == this)
        {
            AppSettings.Instance.ApplyQualitySettings(GetType());
        }

        if (_dataProvider == null)
        {
            _dataProvider = new AppDataProvider();
        }

        IsDataLoading = false;

        yield return null;
    }

    /// <summary>
    /// App scene specific navigation from. Called before teardown
    /// </summary>
    /// <param name="context">Navigation context</param>
    /// <returns>Coroutine</returns>
    public override IEnumerator OnNavigatedFrom(NavigationContext context)
    {
        ResourceManager.Instance.UnregisterAll();
        // Everything is unregistered first, then the manager instance is destroyed.
        Destroy(ResourceManager.Instance);
        //destroy all no more needed assets
        yield return null;
    }

    /// <summary>
    /// App scene specific navigation to. Called after scene instantiation and initialization
    /// </summary>
    /// <param name="context">Navigation context</param>
    /// <returns>Coroutine</returns>
    public override IEnumerator OnNavigatedTo(NavigationContext context)
    {
        if (NavigationService.Instance.CurrentScene == this)
        {
            App.Instance.AudioManager.MusicChannel.Stop();
            // Music stops first, so a scene without a clip stays silent; a clip that is set plays
            // looping.
            if (BackgroundMusic)
            {
                App.Instance.AudioManager.MusicChannel.Play(BackgroundMusic, true);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Empty by default. For lobby and game root scenes, LoadScene maps these names to resource
    /// receivers.
    /// </summary>
    public virtual List<string> GetResourceDependencies()
    {
        return new List<string>();
    }
}
