/// <summary>
/// The steps of the login screen. Idle shows nothing.
/// </summary>
public enum UILoginSceneStates
{
    Idle,
    Welcome,
    Login,
    ResetPassword
}
