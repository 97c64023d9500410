/*
 * Settings tab button that raises OnSettingsTabButtonClick with itself when clicked, so listeners
 * can read its tabType.
 */
namespace Dramevio.UI.Widgets
{
  public class SettingsTabButton : LobbyUIButton
  {
    public delegate void SettingsTabButtonClick(SettingsTabButton tabButton);

    public SettingTabsType tabType;

    public event SettingsTabButtonClick OnSettingsTabButtonClick;

    [UnityEngine.SerializeField]
    UISpriteExt _sprite;


    public void OnClick()
    {
      if (OnSettingsTabButtonClick != null)
      {
        OnSettingsTabButtonClick(this);
      }
    }
  }
}
