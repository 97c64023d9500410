/// <summary>
/// Widget factory exposing a public atlas prefab alongside WidgetFactoryComp behaviour.
/// </summary>
public class MinigameTaskWidgetController : WidgetFactoryComp {
	public UIAtlas atlasPrefab;
}
