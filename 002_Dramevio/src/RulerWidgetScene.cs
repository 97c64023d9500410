/*
 * Holds the Unity scene name and a helper that returns the navigation service's enumerator for
 * loading this scene additively. Its start routine ends at once without doing any work.
 */
using System.Collections;
using UnityEngine;

public class RulerWidgetScene : HKAppScene
{
	#region Static Fields
	private const string _SCENE_NAME = "RulerWidgetScene";
	#endregion Fields

	#region Static Properties
	public static string UnitySceneName { get { return _SCENE_NAME; } }
	#endregion Static Properties

	public override IEnumerator OnStart ()
	{
		yield break;
	}

	public static IEnumerator LoadSceneAsync()
	{
		return UnitySingleton<AppNavigationService.NavigationService>.Instance.LoadSceneAdditiveAsync<RulerWidgetScene>(false);
	}
}
