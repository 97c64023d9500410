using System;

/// <summary>
/// The e-mail address a password reset is asked for.
/// </summary>
public class ResetPassEventArgs : EventArgs
{
    public ResetPassEventArgs(string mail)
    {
        this.mail = mail;
    }

    public string mail { get; private set; }
}
