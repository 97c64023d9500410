/// <summary>
/// A sprite the program's prefabs place where a plain UISprite would do; it adds nothing of its own.
/// </summary>
public class UISpriteExt : UISprite
{
}
