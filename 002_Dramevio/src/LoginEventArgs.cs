using System;

/// <summary>
/// What the user entered to log in: the login, the password and whether to remember them.
/// </summary>
public class LoginEventArgs : EventArgs
{
    public LoginEventArgs(string login, string password, bool isRemember)
    {
        Login = login;
        Password = password;
        IsRemember = isRemember;
    }

    public string Login { get; private set; }
    public string Password { get; private set; }
    public bool IsRemember { get; private set; }
}
