/// <summary>
/// Widget factory that adds only a public, inspector-assignable atlas prefab field.
/// </summary>
public class MentorFBWidgetController : WidgetFactoryComp {
	public UIAtlas atlasPrefab;
}
