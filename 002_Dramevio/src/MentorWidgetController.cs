/// <summary>
/// Widget factory holding one public atlas prefab field besides WidgetFactoryComp.
/// </summary>
public class MentorWidgetController : WidgetFactoryComp {
	public UIAtlas atlasPrefab;
}
