namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// The panels of the login widget: the first choice (log in or play now), the login form and
    /// the password reset form.
    /// </summary>
    public enum LoginWidgetStates
    {
        Enter,
        Login,
        Reset
    }
}
