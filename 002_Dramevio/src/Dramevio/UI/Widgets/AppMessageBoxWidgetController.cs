/*
 * Factory for app message box widgets, inheriting all behaviour from WidgetFactoryComp.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class AppMessageBoxWidgetController : WidgetFactoryComp
    {
    }
}
