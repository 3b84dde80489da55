// Stand-in for the UniWebView plug-in (a native web view; global namespace), with only the members the
// game's code calls. It renders nothing: it keeps the URL or HTML it was given and the cookies set
// for each host, and Show/Hide keep the list of shown views (UniWebView.Shown) that the start prints.
// A load raises OnPageFinished(view, 200, url) on the next frame. RequestClose() is the user pressing
// the view's close button: it asks OnShouldClose and, when that answers true (or nobody listens),
// hides the view and destroys the component, as the plug-in does. The enums UniWebViewToolbarPosition
// and UniWebViewTransitionEdge are in src.
using System;
using System.Collections.Generic;
using UnityEngine;

// The answer of a JavaScript evaluation.
public class UniWebViewNativeResultPayload
{
    public string resultCode;
    public string data;
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);

    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageFinishedDelegate OnPageFinished;

    public event ShouldCloseDelegate OnShouldClose;

    static readonly List<UniWebView> shown = new List<UniWebView>();

    // host -> cookie name -> value
    static readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>>();

    bool zoomEnabled;

    // The web views now on screen, in the order they were shown.
    public static IEnumerable<UniWebView> Shown
    {
        get
        {
            shown.RemoveAll(v => v == null);
            return shown.ToArray();
        }
    }

    // The page last loaded by URL (null when HTML was loaded last).
    public string Url { get; private set; }

    // The HTML last loaded (null when a URL was loaded last).
    public string Html { get; private set; }

    public RectTransform ReferenceRectTransform { get; set; }

    public Rect Frame { get; set; }

    public void SetZoomEnabled(bool enabled)
    {
        zoomEnabled = enabled;
    }

    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        Url = url;
        Html = null;
        FinishLoading(url);
    }

    public void LoadHTMLString(string htmlString, string baseUrl, bool skipEncoding = false)
    {
        Html = htmlString;
        Url = null;
        FinishLoading(baseUrl);
    }

    void FinishLoading(string url)
    {
        EngineLoop.Post(() =>
        {
            if (this != null && OnPageFinished != null)
            {
                OnPageFinished(this, 200, url);
            }
        });
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        if (!shown.Contains(this))
        {
            shown.Add(this);
        }
        Complete(completionHandler);
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        shown.Remove(this);
        Complete(completionHandler);
        return true;
    }

    static void Complete(Action completionHandler)
    {
        if (completionHandler != null)
        {
            EngineLoop.Post(completionHandler);
        }
    }

    // No script engine here: the script is not run and the handler gets an empty answer next frame.
    public void EvaluateJavaScript(string jsString, Action<UniWebViewNativeResultPayload> completionHandler = null)
    {
        if (completionHandler != null)
        {
            EngineLoop.Post(() => completionHandler(new UniWebViewNativeResultPayload { resultCode = "0", data = string.Empty }));
        }
    }

    // Stand-in only: the user closes the web view (its close button or the back key).
    public void RequestClose()
    {
        bool shouldClose = true;
        if (OnShouldClose != null)
        {
            shouldClose = OnShouldClose(this);
        }
        if (shouldClose)
        {
            Hide();
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        shown.Remove(this);
    }

    static string HostOf(string url)
    {
        Uri uri;
        return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url;
    }

    // cookie is "name=value" with optional attributes after ';'.
    public static void SetCookie(string url, string cookie, bool skipEncoding = false)
    {
        string pair = cookie.Split(';')[0];
        int eq = pair.IndexOf('=');
        string name = (eq < 0 ? pair : pair.Substring(0, eq)).Trim();
        string value = eq < 0 ? string.Empty : pair.Substring(eq + 1).Trim();
        string host = HostOf(url);
        if (!cookies.ContainsKey(host))
        {
            cookies[host] = new Dictionary<string, string>();
        }
        cookies[host][name] = value;
    }

    public static string GetCookie(string url, string key, bool skipEncoding = false)
    {
        Dictionary<string, string> jar;
        string value;
        if (cookies.TryGetValue(HostOf(url), out jar) && jar.TryGetValue(key, out value))
        {
            return value;
        }
        return string.Empty;
    }

    public static void ClearCookies()
    {
        cookies.Clear();
    }
}
