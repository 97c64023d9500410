namespace TrolleyWidgetSpace
{
    /// <summary>
    /// The additive scene that holds the in-game trolley widget factory.
    /// </summary>
    public class TrolleyWidgetScene : HKAppScene
    {
        private const string _SCENE_NAME = "TrolleyWidgetScene";

        public static string UnitySceneName { get { return _SCENE_NAME; } }
    }
}
