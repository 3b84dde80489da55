using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends every web API call and raises OnWebServiceResponse on the main loop with the status, the
/// envelope's inner data (as JSON text; a JSON string gives its plain content) and the whole body.
/// URL = urlApi + path, where path is apiLinkConfig[(int)code] or the code's name (CheckAPI always
/// "CheckAPI"); a GET appends idGame for GetGameData / GetInfoGame*, then dataGame, which is
/// cleared once sent. The session token goes in the "Authorization" header and is taken from the
/// answers of SignIn, TwoFactorSignIn, FacebookLogin and SignUp.
/// A 2xx answer is OK (its handlers read the envelope's error), a 4xx one ERROR, a 5xx one
/// SERVER_EXCEPTION. The bool of SendGetRequest / SendPostRequest says whether the controller
/// reports a failed call itself: with true (login, profile and money calls, sent behind the loading
/// view) an answer that is not OK or whose error is not 0 hides the loading view and shows the
/// error as a notice after the listeners ran; with false (polls and mini-game plays) the listeners
/// alone deal with it.
/// </summary>
public class WebServiceController : MonoBehaviour
{
    public delegate void WebServiceResponseDelegate(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData);

    public static WebServiceController Instance;

    /// <summary>
    /// Base of every API URL; CheckUpdate sets it from the remote setting url_api.
    /// </summary>
    public static string urlApi = string.Empty;

    public event WebServiceResponseDelegate OnWebServiceResponse;

    public string token = string.Empty;
    public Dictionary<int, string> apiLinkConfig;
    public int idGame;
    public string dataGame = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    public void SendGetRequest(WebServiceCode.Code code, bool isShowError)
    {
        string path = GetPath(code);
        if (code == WebServiceCode.Code.GetGameData
            || code == WebServiceCode.Code.GetInfoGameMiniPoker
            || code == WebServiceCode.Code.GetInfoGameCaoThap
            || code == WebServiceCode.Code.GetInfoGameLuckySpin
            || code == WebServiceCode.Code.GetInfoGameDaQuy
            || code == WebServiceCode.Code.GetInfoGameDaoMo)
        {
            path += idGame;
        }
        path += dataGame;
        dataGame = string.Empty;

        UnityWebRequest request = UnityWebRequest.Get(urlApi + path);
        StartCoroutine(SendRequest(code, request, isShowError));
    }

    public void SendPostRequest(WebServiceCode.Code code, BaseRequest data, bool isShowError)
    {
        UnityWebRequest request = UnityWebRequest.Post(urlApi + GetPath(code), data.GetWWWForm());
        StartCoroutine(SendRequest(code, request, isShowError));
    }

    /// <summary>
    /// A plain POST to a full URL (the remote user_config link); nobody listens to its answer.
    /// </summary>
    public void SendPostRequest(string url, WWWForm form)
    {
        StartCoroutine(SendFormRequest(UnityWebRequest.Post(url, form)));
    }

    private string GetPath(WebServiceCode.Code code)
    {
        string path;
        if (code != WebServiceCode.Code.CheckAPI && apiLinkConfig != null && apiLinkConfig.TryGetValue((int)code, out path))
        {
            return path;
        }
        return code.ToString();
    }

    private IEnumerator SendRequest(WebServiceCode.Code code, UnityWebRequest request, bool isShowError)
    {
        if (!string.IsNullOrEmpty(token))
        {
            request.SetRequestHeader("Authorization", token);
        }
        yield return request.SendWebRequest();

        WebServiceStatus.Status status;
        string data = string.Empty;
        string baseData = string.Empty;
        string message = string.Empty;
        int error = 0;
        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            status = WebServiceStatus.Status.INTERNET_ERROR;
        }
        else if (request.responseCode >= 500)
        {
            status = WebServiceStatus.Status.SERVER_EXCEPTION;
            baseData = request.downloadHandler.text;
        }
        else if (request.result != UnityWebRequest.Result.Success)
        {
            status = WebServiceStatus.Status.ERROR;
            baseData = request.downloadHandler.text;
            ReadEnvelope(baseData, out data, out message, out error);
        }
        else
        {
            baseData = request.downloadHandler.text;
            status = ReadEnvelope(baseData, out data, out message, out error);
            if (status == WebServiceStatus.Status.OK && !string.IsNullOrEmpty(data)
                && (code == WebServiceCode.Code.SignIn || code == WebServiceCode.Code.TwoFactorSignIn
                    || code == WebServiceCode.Code.FacebookLogin || code == WebServiceCode.Code.SignUp))
            {
                token = data;
            }
        }
        request.Dispose();
        XODebug.Log("WebService " + code + " " + status);

        if (OnWebServiceResponse != null)
        {
            OnWebServiceResponse(code, status, data, baseData);
        }

        if (isShowError && (status != WebServiceStatus.Status.OK || error != 0))
        {
            UILayerController.Instance.HideLoading();
            switch (status)
            {
                case WebServiceStatus.Status.INTERNET_ERROR:
                    NotifyController.Instance.Init("Kết nối không ổn định! Hãy kiểm tra lại kết nối mạng.", NotifyController.TypeNotify.Error);
                    break;
                case WebServiceStatus.Status.SERVER_EXCEPTION:
                    NotifyController.Instance.Init("Máy chủ đang được bảo trì! Xin vui lòng quay lại sau!", NotifyController.TypeNotify.Error);
                    break;
                default:
                    if (!string.IsNullOrEmpty(message))
                    {
                        NotifyController.Instance.Init(message, NotifyController.TypeNotify.Error);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reads {"error","message","status","data"} of a successful answer: it is OK, and the
    /// handlers read its error themselves. A body that is not an object (a bare array) is its own
    /// data; a body that is not JSON is an ERROR.
    /// </summary>
    private WebServiceStatus.Status ReadEnvelope(string body, out string data, out string message, out int error)
    {
        data = string.Empty;
        message = string.Empty;
        error = 0;
        JsonData root;
        try
        {
            root = JsonMapper.ToObject(body);
        }
        catch (Exception)
        {
            data = body;
            return WebServiceStatus.Status.ERROR;
        }
        if (root == null || !root.IsObject)
        {
            data = body;
            return WebServiceStatus.Status.OK;
        }

        JsonData value = root.ContainsKey("data") ? root["data"] : null;
        if (value != null)
        {
            data = value.IsString ? (string)value : value.ToJson();
        }
        value = root.ContainsKey("message") ? root["message"] : null;
        if (value != null && value.IsString)
        {
            message = (string)value;
        }
        value = root.ContainsKey("error") ? root["error"] : null;
        if (value != null)
        {
            if (value.IsInt)
            {
                error = (int)value;
            }
            else if (value.IsLong)
            {
                error = (int)(long)value;
            }
            else if (value.IsString)
            {
                int.TryParse((string)value, out error);
            }
        }
        return WebServiceStatus.Status.OK;
    }

    private IEnumerator SendFormRequest(UnityWebRequest request)
    {
        yield return request.SendWebRequest();
        XODebug.Log("WebService POST " + request.url + " " + request.responseCode);
        request.Dispose();
    }
}
