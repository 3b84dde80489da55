/*
 * Drives the login screen: it signs in by account, by Facebook or with a one-time code, registers
 * new accounts, and after any sign-in walks a chain of requests that ends by opening the main game
 * layer. StartLayer subscribes OnWebServiceResponse and OnFacebookResult, and BeforeHideLayer
 * removes them. Each web answer arrives in OnWebServiceResponse by code and sends the next
 * request: a sign-in answer asks for the game list, the game list asks for notifications,
 * notifications start the first-tab icon preload, and the preload asks for user info, whose
 * GetUserMobile answer opens LMainGame. Server settings arrive through
 * OnUpdateRemoteCompleteEvent, whose CheckUpdate handles maintenance, forced updates and lock
 * settings, and then requests the API config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LLogin : UILayer
{
    /// <summary>
    /// Sign-in form fields. After an account login or a two-factor success, SavelLocalUser stores
    /// their text.
    /// </summary>
    [Space(20)]
    public InputField inpName;
    public InputField inpPass;

    /// <summary>
    /// Registration form fields, checked by ButtonRegisterMainClickListener. After a sign-up the
    /// name is copied into inpName.
    /// </summary>
    public InputField inputName;
    public InputField inputPass;
    public InputField inputPass2;
    /// <summary>
    /// Second-factor code. It is cleared each time the OTP panel opens and again once the user info
    /// has loaded.
    /// </summary>
    public InputField inputOTP;
    /// <summary>
    /// Its text goes with every sign-in request, and it is emptied each time a new captcha image is
    /// shown.
    /// </summary>
    public InputField inputCapcha;
    public GameObject gLogin;
    public GameObject gRegister;
    public GameObject gLoginOTP;
    public GameObject gCapcha;
    public Image imgCapcha;
    /// <summary>
    /// Turned off and on again around every change to gCapcha, so the group lays out its children
    /// again.
    /// </summary>
    public VerticalLayoutGroup layoutGroup;
    /// <summary>
    /// Never read or written.
    /// </summary>
    private bool isFanpage = false;

    public Text txtVersion;
    public GameObject gButtonFB;

    /// <summary>
    /// Set once server settings have been applied. While it is false, ShowLayer and
    /// OnLayerReOpenDone start Database.WaitServerSetting again. It is cleared when the layer
    /// slides away, by ReconnectInterNet and by OpenMaintainLink.
    /// </summary>
    private bool isCheckedTab;
    /// <summary>
    /// Only its android_url is read, by GetOpenMarket.
    /// </summary>
    private MTestRequest mTest = new MTestRequest();
    private bool isRequestServerSetting;

    /// <summary>
    /// User id from a sign-in answer that carried no token. ButtonLoginOTPClickListener sends it
    /// back together with the typed code.
    /// </summary>
    string uidLoginOtp;
    /// <summary>
    /// How the login that asked for the second factor was made (account or Facebook); the OTP
    /// answer signs in that way.
    /// </summary>
    Database.LoginType typeLoginOtp;
    /// <summary>
    /// Game list from GetGameListNew, or from the bundled default. WaitToLoadFirstIconGame reads
    /// it, and it is handed to LMainGame.Init.
    /// </summary>
    private MMainGame mMainGame;
    /// <summary>
    /// Starts as an empty ServerSetting and is replaced by Database's copy in CheckUpdate. Its
    /// maintain and all_link values feed the popups.
    /// </summary>
    public ServerSetting serverSetting;

    public override void StartLayer()
    {
        base.StartLayer();
        XOAnalyticsManager.Instance.TrackVersionRunning();

        // A zero-duration tween that puts the layer's RectTransform at the origin at once.
        LeanTween.move(gameObject.GetComponent<RectTransform>(), Vector3.zero, 0f);

        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;

        FacebookManager.Instance.OnFacebookResult += OnFacebookResult;
        FacebookManager.Instance.InitFacebook();
        isCheckedTab = false;
        txtVersion.text = "Cổng game Quốc tế PELDATOR. " + Common.GetVersionGame();

        serverSetting = new ServerSetting();
        Database.Instance.OnCheckRemoteCompleteEvent += OnUpdateRemoteCompleteEvent;

        // The asset bundle cache is cleared only on the first run. The flag is saved with
        // SaveLocalData, so later launches skip this step.
        if (!Database.Instance.dLocal.isClearCache)
        {
            AssetbundlesManager.Instance.ClearCache();
            Database.Instance.dLocal.isClearCache = true;
            Database.Instance.SaveLocalData();
        }
    }

    /// <summary>
    /// Returns to a logged-out state on every show: it empties the password, closes the mini-game,
    /// jackpot menus and slot backgrounds, drops loaded bundles and clears Database's session data.
    /// </summary>
    public override void ShowLayer()
    {
        base.ShowLayer();
        inpPass.text = string.Empty;
        MenuMiniGame.Instance.Disconnect();
        MenuMiniGame.Instance.Hide();
        AssetbundlesManager.Instance.ClearAssetBundle();
        MenuTopJackpot.Instance.Close();
        MenuTableTopJackpot.Instance.Hide();
        RunSlotBackground.Instance.StopAllRunBackground();

        // Resets the count that chooses between the two maintenance popups in the SignIn case.
        countSignInError = 0;
        Database.Instance.currentGame = 0;
        Database.Instance.ClearData();
        // Fetches server settings again unless they were already applied for this showing.
        if (!isCheckedTab)
        {
            StartCoroutine(Database.Instance.WaitServerSetting());
        }
    }

    public override void FirstLoadLayer()
    {
        base.FirstLoadLayer();
    }

    /// <summary>
    /// Clearing the flag here makes the next show or reopen fetch server settings again.
    /// </summary>
    public override void OnLayerSlideHideDone()
    {
        isCheckedTab = false;
        base.OnLayerSlideHideDone();
    }

    /// <summary>
    /// The same reset as ShowLayer, run when the layer is reopened.
    /// </summary>
    public override void OnLayerReOpenDone()
    {
        base.OnLayerReOpenDone();
        inpPass.text = string.Empty;
        MenuMiniGame.Instance.Disconnect();
        MenuMiniGame.Instance.Hide();
        MenuTopJackpot.Instance.Close();
        MenuTableTopJackpot.Instance.Hide();
        AssetbundlesManager.Instance.ClearAssetBundle();
        RunSlotBackground.Instance.StopAllRunBackground();

        countSignInError = 0;
        Database.Instance.currentGame = 0;
        Database.Instance.ClearData();
        if (!isCheckedTab)
        {
            StartCoroutine(Database.Instance.WaitServerSetting());
        }
    }

    /// <summary>
    /// Removes the two handlers that StartLayer added.
    /// </summary>
    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        FacebookManager.Instance.OnFacebookResult -= OnFacebookResult;
    }

    #region Server response and action

    /// <summary>
    /// Handles the answer to every web request. Each case parses baseData or data, as that case
    /// shows, and then either changes the panels or sends the next request. Codes without a case
    /// are ignored.
    /// </summary>
    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.SignIn:
                if (status == WebServiceStatus.Status.OK)
                {
                    MLogin mLogin = JsonUtility.FromJson<MLogin>(baseData);
                    // Error 0 with a token in data finishes the sign-in. Error 0 with empty data
                    // opens the OTP panel. Error 999 opens a popup for a password update. Any
                    // other error only hides the loading view.
                    if (mLogin != null && mLogin.error == 0)
                    {
                        if (!string.IsNullOrEmpty(mLogin.data))
                        {
                            Database.Instance.typeLogin = Database.LoginType.Account;
                            // Stores the typed name and password. The game list request then
                            // starts the post-login chain.
                            Database.Instance.SavelLocalUser(inpName.text, inpPass.text);
                            SendRequest.SendGetGameListRequest();
                        }
                        else
                        {
                            inputOTP.text = string.Empty;
                            UILayerController.Instance.HideLoading();
                            // Remembers who needs the code and how they signed in, so the
                            // TwoFactorSignIn answer can finish the same way.
                            uidLoginOtp = mLogin.userId;
                            typeLoginOtp = Database.LoginType.Account;
                            layoutGroup.enabled = false;
                            gCapcha.SetActive(false);
                            layoutGroup.enabled = true;
                            gLogin.SetActive(false);
                            gLoginOTP.SetActive(true);
                        }
                    }
                    else if (mLogin != null && mLogin.error == 999)
                    {
                        UILayerController.Instance.HideLoading();
                        // The popup's answer goes to OpenForceChangePassword.
                        LPopup.OpenPopup("THÔNG BÁO", mLogin.message, "CẬP NHẬT", "HỦY BỎ", OpenForceChangePassword);
                    }
                    else
                    {
                        UILayerController.Instance.HideLoading();
                    }
                }
                else if (status == WebServiceStatus.Status.ERROR)
                {
                    // On an error answer only code 111 is handled. It shows the captcha panel,
                    // clears the old answer and draws a new image decoded from the Base64 in
                    // mLogin.data.
                    MLogin mLogin = JsonUtility.FromJson<MLogin>(baseData);
                    // Show layout capcha
                    if (mLogin != null && mLogin.error == 111)
                    {

                        layoutGroup.enabled = false;
                        gCapcha.SetActive(true);
                        layoutGroup.enabled = true;
                        inputCapcha.text = string.Empty;
                        StartCoroutine(Common.LoadImageFromBase64(imgCapcha, mLogin.data));
                    }
                }
                else if (status == WebServiceStatus.Status.SERVER_EXCEPTION)
                {
                    // Each server exception adds one to the count, and the count resets when the
                    // layer shows or reopens. Example: the first two failures show the
                    // come-back-later notice. The third, when lock_all is off, shows the notice
                    // that offers the website through OpenWebsite.
                    countSignInError++;
                    if (countSignInError >= 3 && !Database.Instance.LockSetting().lock_all)
                    {
                        LPopup.OpenPopup("THÔNG BÁO", "Máy chủ đang được bảo trì! Xin vui lòng vào website để chơi!", OpenWebsite);
                    }
                    else
                    {
                        LPopup.OpenPopup("THÔNG BÁO", "Máy chủ đang được bảo trì! Xin vui lòng quay lại sau!", true);
                    }
                }
                break;
            case WebServiceCode.Code.TwoFactorSignIn:
                {
                    // Success signs in the way the first step was made, saves the typed name only
                    // for an account login, and continues the chain.
                    WSBaseResponseData responseData = JsonUtility.FromJson<WSBaseResponseData>(baseData);
                    if (responseData != null && responseData.error == 0)
                    {
                        Database.Instance.typeLogin = typeLoginOtp;
                        if (typeLoginOtp == Database.LoginType.Account)
                            Database.Instance.SavelLocalUser(inpName.text, inpPass.text);
                        SendRequest.SendGetGameListRequest();
                    }
                    break;
                }
            case WebServiceCode.Code.SignUp:
                {
                    WSBaseResponseData responseData = JsonUtility.FromJson<WSBaseResponseData>(baseData);
                    if (responseData != null && responseData.error == 0)
                    {
                        NotifyController.Instance.Init("Đăng ký thành công.", NotifyController.TypeNotify.Success);
                        // The token from data is set on WebServiceController before the game list
                        // request. The new name is copied into the sign-in form.
                        WebServiceController.Instance.token = responseData.data;
                        Database.Instance.typeLogin = Database.LoginType.Account;
                        Database.Instance.SavelLocalUser(inputName.text, inputPass.text);
                        inpName.text = inputName.text;
                        SendRequest.SendGetGameListRequest();
                        XOAnalyticsManager.Instance.TrackSignUp();
                    }
                    else
                    {
                        UILayerController.Instance.HideLoading();
                    }

                    break;
                }
            case WebServiceCode.Code.GetUserMobile:
                {
                    // Last step of the login chain. It stores the user, opens LMainGame with
                    // mMainGame, and puts this layer back to the plain login panel for its next
                    // showing.
                    UILayerController.Instance.HideLoading();
                    if (!string.IsNullOrEmpty(data))
                    {
                        MUserLogin muser = JsonUtility.FromJson<MUserLogin>(data);
                        muser.EmailCheck();
                        Database.Instance.SetUserInfo(muser);
                        ((LMainGame)UILayerController.Instance.ShowLayer(UILayerKey.LMainGame)).Init(muser, mMainGame);

                        layoutGroup.enabled = false;
                        gCapcha.SetActive(false);
                        layoutGroup.enabled = true;
                        gLogin.SetActive(true);
                        gRegister.SetActive(false);
                        gLoginOTP.SetActive(false);

                        inputOTP.text = string.Empty;
                        SendRequest.SendCheckEvent();
                        SendRequest.SendSaveUserInfoMobileRequest(muser);
                        XOAnalyticsManager.Instance.TrackLogIn(muser.uid);
                    }
                    else
                    {
                        // With no user data the player stays on this layer, and the loading view
                        // was already hidden above.
                        LPopup.OpenPopup("THÔNG BÁO", "Đăng nhập không thành công. Thử lại sau!!!", true);
                    }
                    break;
                }
            // Empty data with error 0 again means an OTP step is needed; a failed answer (no body
            // or an error) is left to WebServiceController, which hides the loading view.
            case WebServiceCode.Code.FacebookLogin:
                {
                    MLogin responseData = JsonUtility.FromJson<MLogin>(baseData);
                    // Any non-empty data completes the Facebook sign-in, whatever the error value.
                    // No name or password is saved for this way of signing in.
                    if (responseData != null && !string.IsNullOrEmpty(responseData.data))
                    {
                        Database.Instance.typeLogin = Database.LoginType.Facebook;
                        SendRequest.SendGetGameListRequest();
                    }
                    else if (responseData != null && responseData.error == 0)
                    {
                        inputOTP.text = string.Empty;
                        UILayerController.Instance.HideLoading();
                        uidLoginOtp = responseData.userId;
                        typeLoginOtp = Database.LoginType.Facebook;
                        layoutGroup.enabled = false;
                        gCapcha.SetActive(false);
                        layoutGroup.enabled = true;
                        gLogin.SetActive(false);
                        gLoginOTP.SetActive(true);
                    }
                    break;
                }
            case WebServiceCode.Code.GetGameListNew:
                if (status == WebServiceStatus.Status.OK)
                {
                    mMainGame = JsonUtility.FromJson<MMainGame>(Common.ConvertJsonDatas("Tabs", baseData));
                    // With lock_all set, only tabs with Id 0, 2 and 7 are kept, and the first kept
                    // tab's list is replaced by the games of the tabs after it. Example: tabs 0,
                    // 2, 5, 7 become 0, 2, 7, and index 0 then lists the games of tabs 2 and 7.
                    // WaitToLoadFirstIconGame preloads only that first list.
                    if (Database.Instance.LockSetting().lock_all)
                    {
                        mMainGame.Tabs.RemoveAll(a => a.Id != 0 && a.Id != 2 && a.Id != 7);
                        mMainGame.Tabs[0].ListGame = new List<MGameInfo>();
                        for (int i = 1; i < mMainGame.Tabs.Count; i++)
                        {
                            mMainGame.Tabs[0].ListGame.AddRange(mMainGame.Tabs[i].ListGame);
                        }
                    }
                    SendRequest.SendGetNotifyRequest();
                }
                else if (status == WebServiceStatus.Status.INTERNET_ERROR)
                {
                    // Closes bottom popups and offers a retry. ReconnectInterNet turns the retry
                    // into a new server-settings fetch.
                    UILayerController.Instance.CloseAllPopupBottom();
                    UILayerController.Instance.HideLoading();
                    LPopup.OpenPopup("LỖI", "Kết nối không ổn định! Hãy kiểm tra lại kết nối mạng.", ReconnectInterNet);
                }
                else if (status == WebServiceStatus.Status.SERVER_EXCEPTION)
                {
                    // The bundled Data/ListGameDefault text asset is used in place of the server's
                    // list. It passes through the same lock filter, and the chain goes on.
                    string defaultGameList = Common.LoadTextAsset("Data/ListGameDefault").text;
                    mMainGame = JsonUtility.FromJson<MMainGame>(Common.ConvertJsonDatas("Tabs", defaultGameList));
                    if (Database.Instance.LockSetting().lock_all)
                    {
                        mMainGame.Tabs.RemoveAll(a => a.Id != 0 && a.Id != 2 && a.Id != 7);
                        mMainGame.Tabs[0].ListGame = new List<MGameInfo>();
                        for (int i = 1; i < mMainGame.Tabs.Count; i++)
                        {
                            mMainGame.Tabs[0].ListGame.AddRange(mMainGame.Tabs[i].ListGame);
                        }
                    }
                    SendRequest.SendGetNotifyRequest();
                }
                break;
            case WebServiceCode.Code.GetNotify:
                // If parsing fails, an empty MNotifyData is stored, so a bad answer still leads on
                // to the icon preload.
                try
                {
                    MNotifyData mDataNotify = JsonUtility.FromJson<MNotifyData>(data);
                    Database.Instance.SetNotifyData(mDataNotify);
                }
                catch (Exception)
                {
                    Database.Instance.SetNotifyData(new MNotifyData());
                }

                StartCoroutine(WaitToLoadFirstIconGame());
                break;
            case WebServiceCode.Code.CheckAPI:
                {
                    UILayerController.Instance.HideLoading();
                    // apiLinkConfig is set to null first and assigned only after both loops
                    // finish. A parse failure or a repeated key, which makes Dictionary.Add throw,
                    // leaves it null, and the retry popup below appears. An empty api list also
                    // leads to the popup.
                    WebServiceController.Instance.apiLinkConfig = null;
                    try
                    {
                        WebServiceApiConfig apiConfig = LitJson.JsonMapper.ToObject<WebServiceApiConfig>(baseData);
                        var apiDict = new Dictionary<int, string>();
                        foreach(var entry in apiConfig.api)
                        {
                            apiDict.Add(entry.key, entry.value);
                        }
                        Common.dictMessage = new Dictionary<int, string>();
                        foreach (var entry in apiConfig.message)
                        {                            
                            Common.dictMessage.Add(entry.key, entry.value);
                        }
                        WebServiceController.Instance.apiLinkConfig = apiDict;
                        XODebug.LogWarning("apiLinkConfig.Count " + WebServiceController.Instance.apiLinkConfig.Count);
                    }
                    catch (Exception)
                    {

                    }
                    if (WebServiceController.Instance.apiLinkConfig == null || WebServiceController.Instance.apiLinkConfig.Count <= 0)
                    {
                        LPopup.OpenPopup("LỖI", "Không kết nối được đến máy chủ!", ReloadApiConfig);
                    }
                }
                break;


        }
    }

    /// <summary>
    /// Shared with CountIconGameAction. The coroutine waits until the finished count reaches the
    /// number of games.
    /// </summary>
    int countIconGame;
    int maxIconGame;
    /// <summary>
    /// Starts every first-tab icon load at once and asks for user info once all of their callbacks
    /// have come in. An empty list asks for it straight away. Example: 4 games start 4 loads, and
    /// the wait ends after CountIconGameAction has run 4 times.
    /// </summary>
    IEnumerator WaitToLoadFirstIconGame()
    {
        countIconGame = 0;
        maxIconGame = mMainGame.Tabs[0].ListGame.Count;
        if (countIconGame >= maxIconGame)
        {
            SendRequest.SendGetUserInfoMobileRequest();
            yield break;
        }
        foreach (var item in mMainGame.Tabs[0].ListGame)
        {
            StartCoroutine(Common.LoadFirstIconGameFromURL(item.IdImage, item.UrlImage, CountIconGameAction));
        }
        yield return new WaitUntil(() => countIconGame >= maxIconGame);
        SendRequest.SendGetUserInfoMobileRequest();
        yield break;
    }

    int countSignInError;

    #endregion

    /// <summary>
    /// Completion callback given to each icon load. Each call moves WaitToLoadFirstIconGame one
    /// step nearer its target.
    /// </summary>
    public void CountIconGameAction()
    {
        countIconGame++;
    }

    #region Button action


    /// <summary>
    /// Callback sau khi gọi Login
    /// </summary>
    public void OnFacebookResult(FacebookManager.FacebookAction action, global::Facebook.Unity.IResult result, string data)
    {

        // Only a Login result acts here: it shows loading and sends data as a Facebook sign-in.
        // Avatar and logout results are ignored.
        switch (action)
        {
            case FacebookManager.FacebookAction.Login:
                UILayerController.Instance.ShowLoading();
                SendRequest.SendLoginFacebookRequest(data);
                break;
            case FacebookManager.FacebookAction.GetAvatar:
                break;
            case FacebookManager.FacebookAction.Logout:
                break;
        }
    }

    /// <param name="token"></param>
    public void OnFacebookWevViewResult(string token)
    {
        // Sends the given token with the same Facebook sign-in request as the Login case above.
        UILayerController.Instance.ShowLoading();
        SendRequest.SendLoginFacebookRequest(token);
    }

    /// <summary>
    /// Button dăng nhập
    /// </summary>
    public void LoginButton()
    {
        // Taps are ignored unless this layer is the current one.
        if (!UILayerController.Instance.IsCurrentLayer(layerKey))
        {
            return;
        }
        if (string.IsNullOrEmpty(inpName.text))
        {
            NotifyController.Instance.Init("'Tên đăng nhập' không được để trống!", NotifyController.TypeNotify.Error);
            return;
        }
        if (string.IsNullOrEmpty(inpPass.text))
        {
            NotifyController.Instance.Init("'Mật khẩu' không được để trống!", NotifyController.TypeNotify.Error);
            return;
        }
        // CheckUpdate stores LockSetting. While it is null, this popup's answer goes to
        // ReconnectInterNet, which fetches server settings again.
        if (Database.Instance.LockSetting() == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Phiên bản hiện tại đã cũ! Xin vui lòng vào trang chủ để cập nhật!", ReconnectInterNet);
            return;
        }

        UILayerController.Instance.ShowLoading(false);



        // The captcha field's current text goes with every attempt.
        SendRequest.SendSignInRequest(inpName.text, inpPass.text, inputCapcha.text);
    }
    /// <summary>
    /// Button quên mật khẩu
    /// </summary>
    public void ButtonFogotPasswordClickListener()
    {
        UILayerController.Instance.ShowLayer(UILayerKey.LForgotPassword);
    }
    /// <summary>
    /// Button submit login OTP
    /// </summary>
    public void ButtonLoginOTPClickListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(layerKey))
        {
            return;
        }
        UILayerController.Instance.ShowLoading();
        // Sends the uid remembered from the first step together with the typed code.
        SendRequest.SendLoginOTPRequest(uidLoginOtp, inputOTP.text);
    }

    /// <summary>
    /// Click button đăng nhập Facebook
    /// </summary>
    public void ButtonLoginFBClickListener()
    {
        if (Database.Instance.LockSetting() == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Phiên bản hiện tại đã cũ! Xin vui lòng vào trang chủ để cập nhật!", ReconnectInterNet);
            return;
        }

        // The result comes back through OnFacebookResult.
        FacebookManager.Instance.FBlogin();
    }

    /// <summary>
    /// Button submit đăng kí
    /// </summary>
    public void ButtonRegisterMainClickListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(layerKey))
        {
            return;
        }
        // The checks run in order and stop at the first failure: name present, name different from
        // the password, password present, length 6 to 20, confirmation present and equal. Example:
        // a 5-character password stops at the length check.
        if (string.IsNullOrEmpty(inputName.text))
        {
            NotifyController.Instance.Init("'Tên đăng nhập' không được để trống!", NotifyController.TypeNotify.Error);
            return;
        }
        if (inputName.text.Equals(inputPass.text))
        {
            NotifyController.Instance.Init("'Tên đăng nhập' và 'Mật khẩu' không được trùng nhau!", NotifyController.TypeNotify.Error);
            return;
        }
        if (string.IsNullOrEmpty(inputPass.text))
        {
            NotifyController.Instance.Init("'Mật khẩu' không được để trống!", NotifyController.TypeNotify.Error);
            return;
        }
        if (inputPass.text.Length < 6 || inputPass.text.Length > 20)
        {
            NotifyController.Instance.Init("Độ dài 'Mật khẩu' phải từ 6 đến 20 kí tự!", NotifyController.TypeNotify.Error);
            return;
        }
        if (string.IsNullOrEmpty(inputPass2.text))
        {
            NotifyController.Instance.Init("'Nhập lại mật khẩu' không được để trống!", NotifyController.TypeNotify.Error);
            return;
        }
        if (!inputPass.text.Equals(inputPass2.text))
        {
            NotifyController.Instance.Init("'Nhập lại mật khẩu' không đúng!", NotifyController.TypeNotify.Error);
            return;
        }

        if (Database.Instance.LockSetting() == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Phiên bản hiện tại đã cũ! Xin vui lòng vào trang chủ để cập nhật!", ReconnectInterNet);
            return;
        }

        UILayerController.Instance.ShowLoading(false);
        SendRequest.SendSignUpRequest(inputName.text, inputPass.text, inputPass2.text);
    }
    #endregion

    #region TAB SERVER SIVE

    /// <summary>
    /// Marks the settings as applied before CheckUpdate, so ShowLayer and reopen stop fetching
    /// them.
    /// </summary>
    public void OnUpdateRemoteCompleteEvent()
    {
        isCheckedTab = true;
        CheckUpdate();
    }

    /// <summary>
    /// Answer to the third-failure maintenance popup. Only OK opens serverSetting.all_link.server.
    /// </summary>
    public void OpenWebsite(bool isOK)
    {
        if (isOK)
        {
            Common.OpenLink(serverSetting.all_link.server);
        }
    }

    /// <summary>
    /// OK opens the change-password layer in forced mode. Any other answer clears the session data.
    /// </summary>
    public void OpenForceChangePassword(bool isOK)
    {
        if (isOK)
        {
            LChangePass layerChangePass = (LChangePass)UILayerController.Instance.ShowLayer(UILayerKey.LChangePass);
            layerChangePass.isForceChangePass = true;
        }
        else
        {
            Database.Instance.ClearData();
        }
    }

    /// <summary>
    /// Cancel does nothing. OK clears isCheckedTab and starts the server-settings fetch again.
    /// </summary>
    public void ReconnectInterNet(bool isOK)
    {
        if (isOK)
        {
            isCheckedTab = false;
            StartCoroutine(Database.Instance.WaitServerSetting());
        }
    }

    public void GetOpenMarket(bool isOK)
    {
        if (isOK)
        {
            Application.OpenURL(mTest.android_url);
        }
    }

    /// <summary>
    /// Set by CheckUpdate when a newer version is found, and reused by OpenUpdateLink each time it
    /// reopens its popup.
    /// </summary>
    string newVersion = string.Empty;
    string urlUpdate = string.Empty;

    /// <summary>
    /// Applies newly loaded server settings in a fixed order: the API url, then maintenance, then a
    /// newer version, then the lock setting, the saved user name, the AssetGameController bundle
    /// and the API config request. A maintenance or update popup stops everything after it.
    /// </summary>
    private void CheckUpdate()
    {
        UILayerController.Instance.HideLoading();

        serverSetting = Database.Instance.serverSetting;
        // The API url is replaced only when the server sends one that is non-empty and different.
        if (!string.IsNullOrEmpty(serverSetting.url_api) &&
            !serverSetting.url_api.Equals(WebServiceController.urlApi))
        {
            WebServiceController.urlApi = serverSetting.url_api;
        }

        if (serverSetting.IsHaveMaintenance())
        {
            OpenMaintain();
        }
        else
        {
            VersionSetting versionSetting = Database.Instance.serverSetting.GetVersionSetting();
            // Both version strings are turned into numbers with ConvertStringMoneyToNumber before
            // they are compared.
            if (versionSetting != null &&
                Common.ConvertStringMoneyToNumber(versionSetting.version) >
                Common.ConvertStringMoneyToNumber(Common.VersionGame()))
            {
                newVersion = versionSetting.version;
                urlUpdate = versionSetting.link;
                LPopup.OpenPopup("Thông báo", "Đã có phiên bản mới \"" + Common.FillColorString(newVersion, Common.HEX_GREEN_LIGHT) + "\". Hãy cập nhật!!!", OpenUpdateLink);
            }
            else
            {
                List<LockSetting> lockSettings = Database.Instance.serverSetting.GetLockSetting();

                LockSetting lockSetting = null;
                if (lockSettings != null)
                {
                    // The first entry whose version text contains all_version or the running
                    // version applies. With no match, every lock is off. Contains tests for a
                    // substring, so an entry "1.0.1,1.0.2" matches a running "1.0.2".
                    lockSetting = lockSettings.FirstOrDefault(a => a.version.Contains("all_version") || a.version.Contains(Common.VersionGame()));
                }
                if (lockSetting == null)
                {
                    lockSetting = new LockSetting { lock_all = false, lock_doi = false, lock_nap = false };
                }
                Database.Instance.SetLockSetting(lockSetting);

                if (!string.IsNullOrEmpty(Database.Instance.dLocal.dLocalModel.userName))
                {
                    inpName.text = Database.Instance.dLocal.dLocalModel.userName;
                }
                // Runs only while no AssetGameController exists. It downloads bundle -1,
                // instantiates its AssetGameController prefab and unloads the bundle with false,
                // so the new object keeps its assets. When a controller already exists, this
                // method sends no API config request.
                if (AssetGameController.Instance == null)
                {
                    AssetBundleSettingItem bundlesItem = Database.Instance.serverSetting.GetAssetItemByGameId(-1);
                    if (bundlesItem == null)
                    {
                        XODebug.Log("Không có data AssetGameController", Common.HEX_RED);
                    }
                    else
                    {
                        AssetbundlesManager.Instance.DownloadBundle(-1, (asset) =>
                        {
                            if (asset != null)
                                AssetbundlesManager.Instance.LoadPrefabFromAsset(asset, "AssetGameController", (prefab) =>
                                {
                                    if (prefab != null)
                                        Instantiate(prefab);
                                    asset.Unload(false);
                                });
                        });
                    }
                    // Called right after the download starts, not from its callback.
                    ReloadApiConfig(true);
                }
            }
        }
    }

    /// <summary>
    /// Without a link the popup uses default buttons. With a link it offers website and reload
    /// buttons. Either way OpenMaintainLink takes the answer.
    /// </summary>
    public void OpenMaintain()
    {
        if (string.IsNullOrEmpty(serverSetting.maintain.link))
        {
            LPopup.OpenPopup("THÔNG BÁO", serverSetting.maintain.msg, OpenMaintainLink);
        }
        else
        {
            LPopup.OpenPopup("THÔNG BÁO", serverSetting.maintain.msg, "MỞ WEBSITE", "TẢI LẠI", OpenMaintainLink);
        }
    }

    /// <summary>
    /// Opens the update url and then shows the same popup again whatever the answer, so the update
    /// prompt keeps coming back.
    /// </summary>
    public void OpenUpdateLink(bool isOK)
    {
        Application.OpenURL(urlUpdate);
        LPopup.OpenPopup("THÔNG BÁO", "Hiện đã có phiên bản mới \"" + Common.FillColorString(newVersion, Common.HEX_GREEN_LIGHT) + "\". Xin vui lòng cập nhật!!!", OpenUpdateLink);
    }

    /// <summary>
    /// Opens the maintenance link if one is set, whatever isOK is, and then fetches settings again
    /// so the maintenance check runs once more.
    /// </summary>
    public void OpenMaintainLink(bool isOK)
    {

        if (!string.IsNullOrEmpty(serverSetting.maintain.link))
        {
            Application.OpenURL(serverSetting.maintain.link);
        }
        isCheckedTab = false;
        StartCoroutine(Database.Instance.WaitServerSetting());


    }

    #endregion

    /// <summary>
    /// Shows loading and asks for the API config. The CheckAPI case hides loading and, on an empty
    /// or failed result, offers this method again.
    /// </summary>
    public void ReloadApiConfig(bool isOk)
    {
        UILayerController.Instance.ShowLoading(false);
        SendRequest.SendGetAPIConfigRequest();
    }

}
