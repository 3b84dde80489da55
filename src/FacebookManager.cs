using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in over the Facebook SDK. OnFacebookResult reports a finished Login (data = the
/// access token), GetAvatar (avatar holds the picture) or Logout; a cancelled or failed call is
/// only logged.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public enum FacebookAction
    {
        Login,
        GetAvatar,
        Logout
    }

    public static FacebookManager Instance;

    public event Action<FacebookAction, IResult, string> OnFacebookResult;

    /// <summary>
    /// The profile picture from the last FBGetAvatar.
    /// </summary>
    public Texture2D avatar;

    void Awake()
    {
        Instance = this;
    }

    public void InitFacebook()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
        }
    }

    private void OnInitComplete()
    {
        XODebug.Log("Facebook init: " + FB.IsInitialized);
    }

    public void FBlogin()
    {
        if (!FB.IsInitialized)
        {
            // Logs in as soon as the SDK is ready.
            FB.Init(LogIn);
            return;
        }
        LogIn();
    }

    private void LogIn()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, OnLoginResult);
    }

    private void OnLoginResult(ILoginResult result)
    {
        if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
        {
            XODebug.LogWarning("Facebook login: " + (result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error));
            return;
        }
        RaiseResult(FacebookAction.Login, result, result.AccessToken.TokenString);
    }

    public void FBlogout()
    {
        if (FB.IsInitialized)
        {
            FB.LogOut();
        }
        avatar = null;
        RaiseResult(FacebookAction.Logout, null, string.Empty);
    }

    /// <summary>
    /// Fetches the square profile picture of size x size pixels into avatar.
    /// </summary>
    public void FBGetAvatar(int size)
    {
        FB.API("/me/picture?type=square&height=" + size + "&width=" + size, HttpMethod.GET, OnAvatarResult);
    }

    private void OnAvatarResult(IGraphResult result)
    {
        if (result == null || !string.IsNullOrEmpty(result.Error) || result.Texture == null)
        {
            XODebug.LogWarning("Facebook avatar: " + (result == null ? "no result" : result.Error));
            return;
        }
        avatar = result.Texture;
        RaiseResult(FacebookAction.GetAvatar, result, string.Empty);
    }

    private void RaiseResult(FacebookAction action, IResult result, string data)
    {
        if (OnFacebookResult != null)
        {
            OnFacebookResult(action, result, data);
        }
    }
}
