// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity), a sign-in service, with only the
// calls the game's code makes. Setting (environment variable, read at each log in):
//   GAME_FACEBOOK_ACCOUNT - the account the log in answers for: its access token is
//                           "fb-token:<account>" (the server stand-in accepts that form for that
//                           account). Unset or empty: the log in answers Cancelled.
// Every answer comes on the next frame, as the SDK's do. The only graph request the code makes is the
// avatar ("/me/picture?...&height=H&width=W"): it answers a blank W x H Texture2D (200 x 200 when not
// given); without a log in it answers an error.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
    }

    class FBResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public AccessToken AccessToken { get; set; }

        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string account = Environment.GetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT");
            EngineLoop.Post(() =>
            {
                FBResult result = new FBResult();
                if (string.IsNullOrEmpty(account))
                {
                    result.Cancelled = true;
                }
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken("fb-token:" + account);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            EngineLoop.Post(() =>
            {
                FBResult result = new FBResult();
                if (token == null)
                {
                    result.Error = "An active access token must be used to query information about the current user.";
                }
                else
                {
                    result.Texture = new Texture2D(SizeIn(query, "width"), SizeIn(query, "height"));
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        static int SizeIn(string query, string key)
        {
            Match m = Regex.Match(query, "[?&]" + key + "=(\\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 200;
        }
    }
}
