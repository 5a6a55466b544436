/*
 * Serializable record of a sign-in method number and its credentials, saved locally for automatic
 * re-login.
 */
using System;

[Serializable]
public class LoginInfo
{
    public string Email;
    public string Password;
    public string Token;
    public int Method;
}
