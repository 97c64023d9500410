/*
 * Forwards to the lesson root scene: once started and current, it sends a user who is not ready to
 * AppStartScene, and otherwise navigates to AppGameRootScene, passing the serialized lesson keyed
 * by the LessonContainer type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene handles main game logic
/// </summary>
public class AppGameScene : HKAppScene
{

    [SerializeField]
    private Dramevio.Hospitality.Lessons.LessonBehaviour _lessonBehaviour;

    public override IEnumerator OnStart()
    {
        yield return StartCoroutine(base.OnStart());

        // When another scene is current, nothing is navigated from here.
        if (AppNavigationService.NavigationService.Instance.CurrentScene == this)
        {
            if (Dramevio.Core.AppSettings.Instance.AuthSettings.IsUserReady == false)
            {
                AppNavigationService.NavigationService.Instance.Navigate<AppStartScene>();
            }
            else
            {
                AppNavigationService.NavigationService.Instance.Navigate<AppGameRootScene>(false,
                    new Dictionary<System.Type, object>
                    {
                        {typeof(Dramevio.Hospitality.Lessons.Model.LessonContainer), _lessonBehaviour.GetSerialized()}
                    });
            }
        }
    }
}
