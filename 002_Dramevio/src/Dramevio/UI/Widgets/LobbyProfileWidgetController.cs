/*
 * Declares an empty WidgetFactoryComp subclass; all of its behaviour comes from the base class.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class LobbyProfileWidgetController : WidgetFactoryComp
    {
    }
}
