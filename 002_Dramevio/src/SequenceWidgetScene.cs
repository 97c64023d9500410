/*
 * Scene class whose start coroutine ends at once. LoadSceneAsync has the navigation service
 * singleton load the scene additively.
 */
using UnityEngine;
using System.Collections;

public class SequenceWidgetScene : HKAppScene
{
    private const string _SCENE_NAME = "SequenceWidgetScene";
    public static string UnitySceneName { get { return _SCENE_NAME; } }

    public override IEnumerator OnStart()
    {
        yield break;
    }

    public static IEnumerator LoadSceneAsync()
    {
        return UnitySingleton<AppNavigationService.NavigationService>.Instance.LoadSceneAdditiveAsync<SequenceWidgetScene>(false);
    }
}
