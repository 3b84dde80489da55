using System;

/// <summary>
/// The envelope with a plain string data, e.g. the session token of SignUp and TwoFactorSignIn.
/// </summary>
[Serializable]
public class WSBaseResponseData
{
    public int error;
    public string data;
}
