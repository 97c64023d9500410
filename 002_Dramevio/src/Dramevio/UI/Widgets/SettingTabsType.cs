/*
 * Lists the tabs of the settings widget.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public enum SettingTabsType
    {
        Audio,
        Video,
        About
    }
}
