/*
 * Holds the Unity scene name and a static helper that returns the navigation service's enumerator
 * for loading this scene additively, passing false as its flag.
 */
using System.Collections;


public class OrderWidgetScene : HKAppScene
{
    #region Static Fields
    private const string _SCENE_NAME = "OrderWidgetScene";
    #endregion Fields

    #region Static Properties
    public static string UnitySceneName { get { return _SCENE_NAME; } }
    #endregion Static Properties

    public static IEnumerator LoadSceneAsync()
	{
		return UnitySingleton<AppNavigationService.NavigationService>.Instance.LoadSceneAdditiveAsync<OrderWidgetScene>(false);
	}
}
