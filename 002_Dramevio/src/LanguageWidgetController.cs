/*
 * Factory for language widgets, with no members beyond WidgetFactoryComp.
 */
using Languages;

public class LanguageWidgetController : WidgetFactoryComp
{
}
