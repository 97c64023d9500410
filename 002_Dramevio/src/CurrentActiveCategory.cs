/*
 * Button view for the active category: two serialized sprites back the icon atlas, sprite name and
 * background colour properties, and a click raises OnCurrentCategoryClick with categoryKey.
 */
using UnityEngine;
using Dramevio.Common.Singleton;
using Dramevio.UI;


public class CurrentActiveCategory : MonoBehaviour
{
    public delegate void CategoryClickEvent(string categoryKey);

    public event CategoryClickEvent OnCurrentCategoryClick;
    [SerializeField]
    private UISprite _background;
    [SerializeField]
    private UISprite _icon;

    public string categoryKey;

    public UIAtlas Atlas { get { return _icon.atlas; } set { _icon.atlas = value; } }
    public string IconName { get { return _icon.spriteName; } set { _icon.spriteName = value; } }
    public Color BackgroundColor { get { return _background.color; } set { _background.color = value; } }

    /// <summary>
    /// Meant as the button's click callback; with no subscribers a click does nothing.
    /// </summary>
    public void CategoryBtnClick()
    {
        if(OnCurrentCategoryClick != null)
            OnCurrentCategoryClick(categoryKey);
    }

}
