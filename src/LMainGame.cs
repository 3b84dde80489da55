/*
 * Runs the main lobby screen after login. It shows the user's name, id, cash, safe balance and
 * mail badge, builds a tab strip and a grid of game items from an MMainGame, and answers taps by
 * opening other layers or sending requests. Web-service, Facebook and user-update handlers are
 * added in ShowLayer and removed in BeforeHideLayer, so responses reach this layer only in
 * between. OnWebServiceResponse routes each OK response by code: mail, mini-game info and rank
 * data open their layers; GetGameData either opens a slot layer or starts a SmartFox connect,
 * login and join that ends in the lobby layer; GetUrlGameNew builds a launch URL for the selected
 * item and offers a money transfer first when its wallet is empty. Init stores the data and, one
 * frame later, builds the tabs, whose first selection loads the game items.
 */
using Facebook.Unity;
using Sfs2X.Entities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Lobby layer built on UILayerSmartfox, whose SFS helpers and connection callbacks it uses to
/// reach a game zone before handing the connection to LLobby.
/// </summary>
public class LMainGame : UILayerSmartfox
{
    [Space(20)]
    public UniScrollButton scrollGame;
    [Space(10)]
    public Image imgAvatar;
    public Text txtName;
    public Text txtId;
    public Text txtCash;
    /// <summary>
    /// Shows the safe amount and is filled only by ShowKetSat.
    /// </summary>
    public Text txtKetSat;

    [Space(10)]
    public string url;

    [Space(10)]
    public XOObjectPoolManager xoJackpotPool;
    /// <summary>
    /// Lends UILMainGameSlot objects through GetUIGameItemSlotByGameId and gets them all back on
    /// each item rebuild.
    /// </summary>
    public XOObjectPoolManager xoSlotRunPool;

    [Space(10)]
    public MessageInfo msgInfo;

    [Space(10)]
    public GameObject gNotiMail;
    public Text txtNotiMail;

    [Space(10)]
    public GameObject gTabPrefab;
    public GameObject gTabContent;
    public RectTransform rectTabSelected;

    [Space(10)]
    public GameObject gGameItemPrefab;
    public GameObject gGameItemContent;

    /// <summary>
    /// Hidden on every ShowLayer and shown again only when a CheckEvent response reports HasEvent.
    /// </summary>
    public List<GameObject> gEfectEvent;

    /// <summary>
    /// Tab objects made by LoadTab; all of them are destroyed and rebuilt each time LoadTab runs.
    /// </summary>
    private List<GameObject> gObjTabs;
    /// <summary>
    /// Game item views kept across tab changes; the list only grows, and surplus items are hidden
    /// rather than destroyed.
    /// </summary>
    private List<UILMainGameItem> uiGameItems;

    public List<XOControlButton> xoControls;

    public MMainGame mainGameData;
    /// <summary>
    /// Last selected tab; SelectTab returns early when it is chosen again, and LoadTab resets it to
    /// null.
    /// </summary>
    private UILMainGameTab uiTabCurrent;
    /// <summary>
    /// False until the first LoadGameItem ends; newly created items get 0.5 as their second Init
    /// argument before that and 0 after.
    /// </summary>
    private bool isLoadGameFirst;
    /// <summary>
    /// SmartFox zone built in the GetGameData case and reused by OnConnectionResponse for the login
    /// request.
    /// </summary>
    private string zoneName;
    /// <summary>
    /// URL from the last CheckEvent response; ButtonGiftCodeClickListener falls back to a server
    /// link when it is null or empty.
    /// </summary>
    private string urlEvent;
    /// <summary>
    /// WalletId of the selected game item, set on GetUrlGameNew and passed to the transfer tab by
    /// the popup callbacks.
    /// </summary>
    private int idGameWallet;

    [HideInInspector]
    public UILMainGameItem uiGameItemSelected;
    /// <summary>
    /// Launch URL kept from GetUrlGameNew so a popup callback can open the game after the user
    /// answers.
    /// </summary>
    private string urlSlotGame;

	#region UIFormBase's Functions.
	public override void StartLayer() {
		base.StartLayer();
	}

	public override void ShowLayer() {
		base.ShowLayer();

        // Effects start hidden; only a CheckEvent response turns them on.
        gEfectEvent.ForEach(a => {
            a.SetActive(false);
        });

        // Paired with the removals in BeforeHideLayer, so these events reach the layer only while
        // it is shown.
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
        FacebookManager.Instance.OnFacebookResult += OnFacebookResult;
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;

        xoControls.ForEach(a => {
            a.CheckTab();
        });
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();

        // Amounts under 1,000,000 use the full money format and larger ones the shortened format;
        // e.g. 999,999 goes to ConvertStringMoney and 2,500,000 to ConvertSubMoneyString.
        txtCash.text = Database.Instance.UserInfo().coin < 1000000 ? 
            Common.ConvertStringMoney(Database.Instance.UserInfo().coin) :
            Common.ConvertSubMoneyString(Database.Instance.UserInfo().coin);

        // Refreshes the mail badge from the cached user info.
        CheckNotificationMail(Database.Instance.UserInfo());
    }

    // enable layer.
    public override void EnableLayer() {
        base.EnableLayer();
        // Resumes the notice ticker each time the layer is enabled.
        msgInfo.Continue();
    }

    public override void DisableLayer() {
        base.DisableLayer();
    }
	public override void OnLayerSlideHideDone() {
        // Calls RemoveLayerGame before the base class finishes the slide-out.
        UILayerController.Instance.RemoveLayerGame();
		base.OnLayerSlideHideDone ();
	}
	public override void OnLayerReOpenDone ()
    {
		base.OnLayerReOpenDone ();
        // On coming back to the lobby, game layers are removed and a CheckEvent request is sent;
        // its response updates urlEvent and the event effects.
        UILayerController.Instance.RemoveLayerGame();
        SendRequest.SendCheckEvent();
	}

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();

        // Handlers are removed before BackToLogin so none of them runs on the hidden layer.
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        FacebookManager.Instance.OnFacebookResult -= OnFacebookResult;
        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;

        // Hiding this layer always goes back to the login screen.
        UILayerController.Instance.BackToLogin();
    }
    #endregion

    public void ButtonShowInfoClickListener()
    {
        // While the lock_all setting is on, the info screen does not open.
        if (Database.Instance.LockSetting().lock_all)
            return;

        // Shares the current avatar sprite so the user info layer can show it.
        Common.avatar = imgAvatar.sprite;
        LUserInfo uiInfo = (LUserInfo) UILayerController.Instance.ShowLayer(UILayerKey.LUserInfo);
        uiInfo.Init(LUserInfo.Tab.UserInfo);
    }

    public void ButtonSignOutClickListener()
    {
        // Yes/no confirmation; SignOutListener receives the choice.
        LPopup.OpenPopup("XÁC NHẬN", "Bạn có muốn đăng xuất không?", SignOutListener, true);
    }

    public void ButtonMailClickListener()
    {
        UILayerController.Instance.ShowLoading();
        // Asks for page 1 with 30 entries; the GetMail response hides the loading and opens LMail.
        SendRequest.SendMailPageRequest(1, 30);
    }

    public void ButtonPurchaseListener()
    {
        Database.Instance.ButtonBuyClickListener();
    }

    public void ButtonPurchaseIAPListener()
    {
        UILayerController.Instance.ShowLayer(UILayerKey.LInAppPurchase);
    }

    public void ButtonChuyenQuyListener()
    {
        LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo) UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        // Opens the transfer tab with -1 in the argument that the popup callbacks fill with
        // idGameWallet.
        uiPurchaseInfo.Init(LPurchaseInfo.Tab.ChangeMoney, -1);
    }

    public void ButtonRewardClickListener()
    {
        LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo) UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        uiPurchaseInfo.Init(LPurchaseInfo.Tab.Reward, 0);
    }

    public void ButtonAgentClickListner()
    {
        LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo) UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        uiPurchaseInfo.Init(LPurchaseInfo.Tab.Agent, 0);
    }

    public void ButtonSupportClickListener()
    {
    }

    public void ButtonFullVersionClickListener()
    {
        // Opens the support link from server settings in a web view.
        Common.ShowWebView(Database.Instance.serverSetting.all_link.support, "Hỗ trợ khách hàng" );
    }

    public void ButtonUpdateClickListener()
    {
        UILayerController.Instance.ShowLayer(UILayerKey.LTransferGO);
    }

    public void ButtonEventClickListener()
    {
        Common.ShowWebView(Database.Instance.serverSetting.all_link.news, "Tin tức");
    }

    public void ButtonGiftCodeClickListener()
    {
        // Prefers the URL from the latest CheckEvent response and falls back to the levent link
        // when it is null or empty.
        string url = string.IsNullOrEmpty(urlEvent) ? Database.Instance.serverSetting.all_link.levent : urlEvent;
        Common.ShowWebView(url, "Sự kiện");
    }

    public void ButtonSaveMoneyClickListener()
    {
        Common.avatar = imgAvatar.sprite;
        LUserInfo uiInfo = (LUserInfo)UILayerController.Instance.ShowLayer(UILayerKey.LUserInfo);
        uiInfo.Init(LUserInfo.Tab.Safe);
    }

    #region WebServiceController's Functions.
    /// <summary>
    /// Only OK statuses are handled; other statuses and any code without a case here are ignored by
    /// this layer.
    /// </summary>
    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        if (status == WebServiceStatus.Status.OK)
        {
            switch (code)
            {
                case WebServiceCode.Code.GetMail:
                    {
                        UILayerController.Instance.HideLoading();
                        // ConvertDataJson reshapes the raw data before JsonUtility parses it into
                        // mail data.
                        MMailData mailData = JsonUtility.FromJson<MMailData>(Common.ConvertDataJson(data));

                        LMail uiMail = (LMail)UILayerController.Instance.ShowLayer(UILayerKey.LMail);
                        uiMail.Init(mailData);
                        break;
                    }

                case WebServiceCode.Code.GetMailNoti:
                    {
                        // baseData holds the envelope; a message equal to "Ko" sends the user to
                        // login with a session notice instead of updating the badge.
                        WSBaseResponse responseBase = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (responseBase.message.Equals("Ko"))
                        {
                            UILayerController.Instance.GotoLogin();
                            LPopup.OpenPopupTop("THÔNG BÁO", "Phiên đăng nhập của bạn đã hết hạn hoặc tài khoản của bạn đã bị khóa.");
                        }
                        else
                        {
                            MMailData mailData = JsonUtility.FromJson<MMailData>(Common.ConvertDataJson(data));
                            // Stores the new-mail count in the cached user info before the badge
                            // reads it.
                            Database.Instance.UserInfo().new_mess = mailData.GetMail();
                            CheckNotificationMail(Database.Instance.UserInfo());
                        }
                        break;
                    }

                //-------------- Game --------------//
                case WebServiceCode.Code.GetGameData:
                    {
                        Common.avatar = imgAvatar.sprite;
                        // Stores the parsed game data in Database so later layers can read it.
                        MGameData gameData = JsonUtility.FromJson<MGameData>(Common.ConvertJsonDatas(data));
                        Database.Instance.gameData = gameData;

                        // Slot games of type 1 and type 2 open their own layers with currentGame;
                        // any other game connects to SmartFox.
                        if (Database.Instance.serverSetting.IsHaveGameSlotType1(Database.Instance.currentGame))
                        {
                            UILayerController.Instance.HideLoading();
                            UILayerController.Instance.ShowLayer(UILayerKey.LGameSlot20LineType1, Database.Instance.currentGame);
                        }
                        else if (Database.Instance.serverSetting.IsHaveGameSlotType2(Database.Instance.currentGame))
                        {
                            UILayerController.Instance.HideLoading();
                            UILayerController.Instance.ShowLayer(UILayerKey.LGameSlot25LineType2, Database.Instance.currentGame);
                        }
                        else
                        {
                            // Creates the client and adds listeners before SFSInit so the
                            // connection result reaches OnConnectionResponse.
                            SFSCreateServer();
                            AddListener();

                            GameClientData gameClientData = Database.Instance.GetGameClientDataById(Database.Instance.currentGame);
                            // Zone is prefixGameName followed by the grid of the first data entry,
                            // whose host and port are used for the connection; e.g. prefix "ab"
                            // and grid 3 give "ab3".
                            zoneName = gameClientData.prefixGameName + gameData.datas[0].grid;
                            SFSInit(Common.ConvertHostString(gameData.datas[0].host), gameData.datas[0].port, zoneName);
                        }
                    }
                    break;

                case WebServiceCode.Code.GetInfoGameMiniPoker:
                    {
                        UILayerController.Instance.HideLoading();
                        // Each mini-game case parses MGameMiniData and hands it to its own layer's
                        // Init.
                        MGameMiniData gameMiniData = JsonUtility.FromJson<MGameMiniData>(Common.ConvertJsonDatas(data));
                        LGameMiniPoker uiGameMini = (LGameMiniPoker)UILayerController.Instance.ShowLayer(UILayerKey.LGameMiniPoker);
                        uiGameMini.Init(gameMiniData);
                    }
                    break;

                case WebServiceCode.Code.GetInfoGameLuckySpin:
                    {
                        UILayerController.Instance.HideLoading();
                        MGameMiniData gameMiniData = JsonUtility.FromJson<MGameMiniData>(Common.ConvertJsonDatas(data));
                        LGameLuckySpin uiGameMini = (LGameLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LGameLuckySpin);
                        uiGameMini.Init(gameMiniData);
                    }
                    break;


                case WebServiceCode.Code.GetInfoGameCaoThap:
                    {
                        UILayerController.Instance.HideLoading();
                        MGameMiniData gameMiniData = JsonUtility.FromJson<MGameMiniData>(Common.ConvertJsonDatas(data));
                        LGameCaoThap uiGameMini = (LGameCaoThap)UILayerController.Instance.ShowLayer(UILayerKey.LGameCaoThap);
                        uiGameMini.Init(gameMiniData);
                    }
                    break;

                case WebServiceCode.Code.GetInfoGameDaQuy:
                    {
                        UILayerController.Instance.HideLoading();
                        MGameMiniData gameMiniData = JsonUtility.FromJson<MGameMiniData>(Common.ConvertJsonDatas(data));
                        LGameDaQuy uiGameMini = (LGameDaQuy)UILayerController.Instance.ShowLayer(UILayerKey.LGameDaQuy);
                        uiGameMini.Init(gameMiniData);
                    }
                    break;

                case WebServiceCode.Code.GetInfoGameDaoMo:
                    {
                        UILayerController.Instance.HideLoading();
                        MGameMiniData gameMiniData = JsonUtility.FromJson<MGameMiniData>(Common.ConvertJsonDatas(data));
                        LGameDaoMo uiGameMini = (LGameDaoMo)UILayerController.Instance.ShowLayer(UILayerKey.LGameDaoMo);
                        uiGameMini.Init(gameMiniData);
                    }
                    break;


                //-------------- Rank MiniGame --------------//
                case WebServiceCode.Code.GetRankMiniPoker:
                // All rank codes share one parser and one history layer.
                case WebServiceCode.Code.GetRankCaoThap:
                case WebServiceCode.Code.GetRankVQMM:
                case WebServiceCode.Code.GetRankTaiXiu:
                case WebServiceCode.Code.GetRankDaQuy:
                case WebServiceCode.Code.GetRankDaoMo:
                    {
                        UILayerController.Instance.HideLoading();

                        MRankGameMiniData gameListRank = JsonUtility.FromJson<MRankGameMiniData>(Common.ConvertJsonDatas(data));
                        LHistoryLuckySpin uiGameMiniRank = (LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin);
                        uiGameMiniRank.Init(gameListRank);
                    }
                    break;


                //-------------- OTP --------------//
                case WebServiceCode.Code.GetOTP:
                    {
                        WSBaseResponse responseBase = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        // Only error 0 hides the loading and shows the server message; other error
                        // values are not handled in this case.
                        if (responseBase.error == 0)
                        {
                            UILayerController.Instance.HideLoading();
                            LPopup.OpenPopup("THÔNG BÁO", responseBase.message, true);
                        }
                        break;
                    }

                // CheckEvent;
                case WebServiceCode.Code.CheckEvent:
                    {
                        // Parse errors are swallowed, leaving urlEvent and the effects unchanged.
                        try
                        {
                            WSCheckEventResponse checkEventData = JsonUtility.FromJson<WSCheckEventResponse>(baseData);
                            urlEvent = checkEventData.UrlEvent;
                            gEfectEvent.ForEach(a => 
                            { 
                                a.SetActive(checkEventData.HasEvent);
                            });
                        }
                        catch (System.Exception)
                        { }
                        break;
                    }

                // Jackpot
                case WebServiceCode.Code.GetAllTopJackpot:
                    {
                        UILayerController.Instance.HideLoading();

                        try
                        {
                            // ConvertJsonDatas with the "data" key reshapes baseData before
                            // parsing; a null result, an empty list or a thrown error all end in
                            // the same no-data popup.
                            WSGetAllTopJackpotResponse responseJackpot = JsonUtility.FromJson<WSGetAllTopJackpotResponse>(Common.ConvertJsonDatas("data", baseData));

                            if (responseJackpot != null && responseJackpot.data != null && responseJackpot.data.Count > 0)
                            {
                                LTopJackpot uiJackpot = (LTopJackpot)UILayerController.Instance.ShowLayer(UILayerKey.LTopJackpot);
                                uiJackpot.Init(responseJackpot);
                            }
                            else
                            {
                                LPopup.OpenPopup("THÔNG BÁO", "KHÔNG CÓ DỮ LIỆU", true);
                            }
                        }
                        catch (System.Exception)
                        {
                            LPopup.OpenPopup("THÔNG BÁO", "KHÔNG CÓ DỮ LIỆU", true);
                        }
                        break;
                    }

                // Get All Url Game New.
                case WebServiceCode.Code.GetUrlGameNew:
                    {
                        UILayerController.Instance.HideLoading();

                        WSGetUrlGameResponse response = JsonUtility.FromJson<WSGetUrlGameResponse>(data);
                        // Url is lowercased before any search in it; a null or empty Url shows the
                        // maintenance popup.
                        string url = response.Url == null ? null : response.Url.ToLower();

                        if (string.IsNullOrEmpty(url))
                        {
                            LPopup.OpenPopup("THÔNG BÁO", "Game đang được bảo trì! Xin vui lòng quay lại sau!", true);
                        }
                        else
                        {
                            // Wallet id is kept so a later transfer popup opens the matching
                            // wallet.
                            idGameWallet = uiGameItemSelected.mGameInfo.WalletId;
                            // CateId picks how the launch URL is built; a CateId with no case here
                            // does nothing after the loading hides.
                            switch (uiGameItemSelected.mGameInfo.CateId)
                            {
                                case (int)ESCategory.Slots:
                                    {
                                        // Keeps the URL up to the first "&gameplay=" and
                                        // re-appends that key with no value; e.g.
                                        // "...?a=1&gameplay=x&b=2" becomes "...?a=1&gameplay=".
                                        urlSlotGame = url.Substring(0, url.IndexOf("&gameplay=")) + "&gameplay=";
                                        // Zero or less money shows a two-button popup;
                                        // PopupGameChuyenQuySlotCallback either opens the transfer
                                        // tab or opens the game anyway.
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví Slot. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", "CHƠI THỬ", PopupGameChuyenQuySlotCallback, true);
                                        }
                                        else
                                        {
                                            // Passes false as the third argument, while the
                                            // popup's play path passes true.
                                            StartCoroutine(Common.WaitingToOpenSlot(urlSlotGame, uiGameItemSelected.mGameInfo.Name, false));
                                        }
                                        break;
                                    }

                                // Here the trimmed URL goes to a local instead of urlSlotGame, and
                                // the popup has only the transfer button, handled by
                                // PopupGameChuyenQuyCallback.
                                case 7:
                                    {
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví Slot. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", string.Empty, PopupGameChuyenQuyCallback, true);
                                        }
                                        else
                                        {
                                            url = url.Substring(0, url.IndexOf("&gameplay=")) + "&gameplay=";
                                            StartCoroutine(Common.WaitingToOpenOther(url, uiGameItemSelected.mGameInfo.Name));
                                        }
                                        break;
                                    }

                                case 1:
                                    {
                                        // Appends the current Unix time, the username and the game
                                        // token without its first two characters; e.g. token
                                        // "xy123" adds "123".
                                        urlSlotGame = url + Common.UnixTimeNow() + "&username=" + Database.Instance.UserInfo().username + "&accessToken=" + Database.Instance.UserInfo().gameToken.Substring(2);
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví CASINO. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", "VÀO CHƠI", PopupGameChuyenQuyOtherCallback, true);
                                        }
                                        else
                                        {
                                            StartCoroutine(Common.WaitingToOpenOther(urlSlotGame, uiGameItemSelected.mGameInfo.Name));
                                        }
                                        break;
                                    }

                                case 4:
                                    {
                                        // Appends the whole game token to the URL.
                                        urlSlotGame = url + Database.Instance.UserInfo().gameToken;
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví Thể Thao. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", "VÀO CHƠI", PopupGameChuyenQuyOtherCallback, true);
                                        }
                                        else
                                        {
                                            StartCoroutine(Common.WaitingToOpenOther(urlSlotGame, uiGameItemSelected.mGameInfo.Name));
                                        }
                                        break;
                                    }
                                case 5:
                                    {
                                        // The URL is used as it came, lowercased.
                                        urlSlotGame = url;
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví Đá Gà. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", "VÀO CHƠI", PopupGameChuyenQuyOtherCallback, true);
                                        }
                                        else
                                        {
                                            StartCoroutine(Common.WaitingToOpenOther(urlSlotGame, uiGameItemSelected.mGameInfo.Name));
                                        }
                                        break;
                                    }

                                
                                case 8:
                                    {
                                        // Percent escapes are decoded, e.g. "%3D" becomes "=".
                                        urlSlotGame = UnityWebRequest.UnEscapeURL(url);
                                        if (response.Money <= 0)
                                        {
                                            LPopup.OpenPopup("THÔNG BÁO", "Bạn chưa có tiền trong ví Playtech. Hãy chuyển quỹ để chơi game!", "CHUYỂN QUỸ", "VÀO CHƠI", PopupGameChuyenQuyOtherCallback, true);
                                        }
                                        else
                                        {
                                            StartCoroutine(Common.WaitingToOpenOther(urlSlotGame, uiGameItemSelected.mGameInfo.Name));
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Yes opens the transfer tab for idGameWallet; no opens the saved URL with the third argument
    /// true.
    /// </summary>
    public void PopupGameChuyenQuySlotCallback(bool isOK)
    {
        if (isOK)
        {
            LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
            uiPurchaseInfo.Init(LPurchaseInfo.Tab.ChangeMoney, idGameWallet);
        }
        else
            StartCoroutine(Common.WaitingToOpenSlot(urlSlotGame, uiGameItemSelected.mGameInfo.Name, true));
    }

    /// <summary>
    /// Same choice for non-slot games, opening urlSlotGame through WaitingToOpenOther with false.
    /// </summary>
    public void PopupGameChuyenQuyOtherCallback(bool isOK)
    {
        if (isOK)
        {
            LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
            uiPurchaseInfo.Init(LPurchaseInfo.Tab.ChangeMoney, idGameWallet);
        }
        else
            StartCoroutine(Common.WaitingToOpenOther(urlSlotGame, uiGameItemSelected.mGameInfo.Name, false));
    }

    /// <summary>
    /// Only the transfer path exists here; declining does nothing.
    /// </summary>
    public void PopupGameChuyenQuyCallback(bool isOK)
    {
        if (isOK)
        {
            LPurchaseInfo uiPurchaseInfo = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
            uiPurchaseInfo.Init(LPurchaseInfo.Tab.ChangeMoney, idGameWallet);
        }
    }

    #endregion



    #region FacebookManager's Functions.
    public void OnFacebookResult(FacebookManager.FacebookAction action, IResult result, string data)
    {
        switch (action)
        {
            case FacebookManager.FacebookAction.GetAvatar:
                {
                    // Builds a 200x200 sprite with a centred pivot from the Facebook avatar
                    // texture, matching the size asked for by FBGetAvatar(200) in Init.
                    imgAvatar.sprite = Sprite.Create(FacebookManager.Instance.avatar, new Rect(0.0f, 0.0f, 200, 200), new Vector2(0.5f, 0.5f));
                    break;
                }

            case FacebookManager.FacebookAction.Logout: { break; }
        }
    }
    #endregion


    #region SmartfoxManager's Functions.
    protected override void OnConnectionResponse(Sfs2X.Core.BaseEvent resData)
    {
        // On success logs in with uid, session_id and the zone set in GetGameData; on failure
        // hides the loading and shows a connection error popup.
        if ((bool)resData.Params["success"])
            SFSSendLoginRequest(Database.Instance.UserInfo().uid, Database.Instance.UserInfo().session_id, zoneName);
        else
        {
            UILayerController.Instance.HideLoading();
            LPopup.OpenPopupLoiKetNoi();
        }
    }

    protected override void OnConnectionLostResponse(Sfs2X.Core.BaseEvent resData)
    {
    }

    protected override void OnLoginResponse(Sfs2X.Core.BaseEvent resData)
    {
    }

    protected override void OnLoginErrorResponse(Sfs2X.Core.BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        // Disconnects before the error popup so a failed login leaves no open connection.
        SFSDisconnect();
        OpenErrorPopup(resData);
    }

    protected override void OnJoinRoomResponse(Sfs2X.Core.BaseEvent resData)
    {
        Room room = (Room)resData.Params["room"];

        // RemoveListener runs before the connection _sfs is handed to LLobby with the joined room.
        RemoveListener();
        LLobby uiLobby = (LLobby)UILayerController.Instance.ShowLayer(UILayerKey.LLobby);
        uiLobby.Init(Database.Instance.UserInfo(), room, _sfs);

        UILayerController.Instance.HideLoading();
    }

    protected override void OnJoinRoomErrorResponse(Sfs2X.Core.BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        // Same cleanup as a login error when the room join fails.
        SFSDisconnect();
        OpenErrorPopup(resData);
    }

    #endregion

    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    { 
        // Updates only the cash text, with the same 1,000,000 threshold as ReloadLayer.
        txtCash.text = newInfo.coin < 1000000 ? 
            Common.ConvertStringMoney(newInfo.coin) : 
            Common.ConvertSubMoneyString(newInfo.coin);
    }

    public void Init(MUserLogin mUser, MMainGame mainGameData)
    {
        // Stores the main-game data on Database and this layer, and resets isLoadGameFirst so new
        // items use the first-load argument.
        Database.Instance.mMainGame = mainGameData;
        this.mainGameData = mainGameData;
        isLoadGameFirst = false;

        msgInfo.Init(Database.Instance.NotifyData().GetStringNotify());
        // Tabs are built one frame later by the coroutine below.
        StartCoroutine(DelayToLoadFirstTab());

        // Clears the shared avatar until a new one is loaded.
        Common.avatar = null;
        txtName.text = mUser.displayName;

        txtCash.text = mUser.coin < 1000000 ?
            Common.ConvertStringMoney(mUser.coin) :
            Common.ConvertSubMoneyString(mUser.coin);

        txtId.text  = "ID: " + mUser.uid;

        ShowKetSat();

        CheckNotificationMail(mUser);

        // Non-Facebook logins load avatar_url into imgAvatar; Facebook logins ask for a 200-pixel
        // avatar whose result arrives in OnFacebookResult.
        if (Database.Instance.typeLogin != Database.LoginType.Facebook)
            StartCoroutine(Common.LoadImageFromURL(imgAvatar, mUser.avatar_url, 0.5f));
        else
            FacebookManager.Instance.FBGetAvatar(200);

        // Menu Jackpot;
        MenuTopJackpot.Instance.Show();
        MenuTableTopJackpot.Instance.Show();
        // Menu MiniGame;
        MenuMiniGame.Instance.Show();

        // Kích hoạt Check tài xỉu.
        MenuMiniGame.Instance.InitTaiXiu();
    }

    private IEnumerator DelayToLoadFirstTab()
    {
        // Defers LoadTab to the end of the current frame.
        yield return new WaitForEndOfFrame();
        LoadTab();
    }

    public void LoadTab()
    {
        // Hides the highlight so the next SelectTab places it without animation.
        rectTabSelected.gameObject.SetActive(false);
        uiTabCurrent = null;

        // Old tabs are destroyed and the list reused; the list is created on first use.
        if (gObjTabs != null && gObjTabs.Count > 0)
        {
            gObjTabs.ForEach(a => 
            {
                Destroy(a);
            });

            gObjTabs.Clear();
        }
        else
            gObjTabs = new List<GameObject>();

        // One tab object per MGameTab, named with its index.
        for (int i = 0; i < mainGameData.Tabs.Count; i++)
        {
            MGameTab tabData = mainGameData.Tabs[i];
            GameObject gObj = Instantiate(gTabPrefab, new Vector3(0, 0, 0), gTabPrefab.transform.rotation);
            gObj.name = gObj.name + "_" + i;
            gObj.SetActive(true);

            UILMainGameTab uiTab = gObj.GetComponent<UILMainGameTab>();
            uiTab.Init(tabData);

            // Parented after Init, then scale reset to 1.
            gObj.transform.SetParent(gTabContent.transform);
            gObj.transform.localScale = new Vector3(1, 1, 1);

            gObjTabs.Add(gObj);
        }

        // The strip shows only with more than one tab; with a single tab SelectTab never places
        // the highlight, since it checks activeSelf.
        gTabContent.SetActive(gObjTabs.Count > 1);

        // With zero tabs nothing is selected and no items load.
        if (mainGameData.Tabs.Count > 0)
            StartCoroutine(DelayToLoadFirstTab(gObjTabs[0].GetComponent<UILMainGameTab>()));
    }

    private IEnumerator DelayToLoadFirstTab(UILMainGameTab uiTab)
    {
        yield return new WaitForEndOfFrame();
        SelectTab(uiTab);
    }

    public void SelectTab(UILMainGameTab uiTab)
    {
        // Re-selecting the current tab returns early so its items are not rebuilt.
        if (uiTabCurrent != null && uiTabCurrent.Equals(uiTab))
            return;

        uiTabCurrent = uiTab;

        if (gTabContent.activeSelf)
        {
            // Highlight starts 15 left of the tab and is 30 wider, 15 on each side; e.g. a tab at
            // x=100 with width 120 gives x=85 and width 150.
            float x = uiTab.transform.localPosition.x - 15;
            float width = uiTab.GetComponent<RectTransform>().sizeDelta.x + 30;

            // First placement jumps straight there; later ones tween position and width over 0.14
            // seconds.
            if (!rectTabSelected.gameObject.activeSelf)
            {
                rectTabSelected.gameObject.SetActive(true);
                rectTabSelected.localPosition = new Vector3(x, rectTabSelected.localPosition.y, rectTabSelected.localPosition.z);
                rectTabSelected.sizeDelta = new Vector2(width, rectTabSelected.sizeDelta.y);
            }
            else
            {
                LeanTween.moveLocalX(rectTabSelected.gameObject, x, 0.14f);
                LeanTween.value(rectTabSelected.gameObject, rectTabSelected.sizeDelta.x, width, 0.14f).setOnUpdate((float val) =>
                {
                    rectTabSelected.sizeDelta = new Vector2(val, rectTabSelected.sizeDelta.y);
                });
            }
        }

        LoadGameItem(uiTab.mTabData.ListGame);
    }

    public void LoadGameItem(List<MGameInfo> games)
    {
        if (uiGameItems == null)
            uiGameItems = new List<UILMainGameItem>();

        // Clears running slot backgrounds and hides every existing item before reuse.
        RunSlotBackground.Instance.ClearMainItem();
        foreach (UILMainGameItem ui in uiGameItems)
        {
            ui.ClearUI();
            ui.gameObject.SetActive(false);
        }

        // Returns all jackpot and slot-run objects to their pools so items start without them.
        xoJackpotPool.GiveBackAll();
        xoSlotRunPool.GiveBackAll();

        // Items below count are reused with argument 0; only new ones are created; e.g. 5 existing
        // items and 8 games reuse items 0 to 4 and create 5 to 7.
        int count = uiGameItems.Count;
        for (int i = 0; i < games.Count; i++)
        {
            MGameInfo gameData = games[i];

            if (i < count)
            {
                uiGameItems[i].gameObject.SetActive(true);
                uiGameItems[i].Init(gameData, 0.0f);
            }
            else
            {
                GameObject gObj = Instantiate(gGameItemPrefab, new Vector3(0, 0, 0), gGameItemPrefab.transform.rotation);
                gObj.name = gObj.name + "_" + i;
                gObj.transform.SetParent(gGameItemContent.transform);
                gObj.SetActive(true);
                gObj.transform.localScale = new Vector3(1, 1, 1);

                UILMainGameItem ui = gObj.GetComponent<UILMainGameItem>();
                ui.Init(gameData, isLoadGameFirst ? 0.0f : 0.5f);
                uiGameItems.Add(ui);
            }
        }

        // After the first load, newly created items get 0.
        isLoadGameFirst = true;
        // The scroll waits a frame, while backgrounds and jackpots reload at once.
        StartCoroutine(DelayToInitScrollRect());
        RunSlotBackground.Instance.ReloadMainItem(this);
        LoadJackPotItemGame(MenuTopJackpot.Instance.top);
    }

    IEnumerator DelayToInitScrollRect()
    {
        yield return new WaitForEndOfFrame();
        scrollGame.Init();
    }

    public void ShowKetSat()

    {
        // safeAmout uses the same 1,000,000 threshold as the cash text.
        double amount = Database.Instance.UserInfo().safeAmout;
        txtKetSat.text = amount < 1000000 ?
            Common.ConvertStringMoney(amount) :
            Common.ConvertSubMoneyString(amount);
    }

    private void CheckNotificationMail(MUserLogin mUser)
    {
        // A null user leaves the badge as it is; the badge shows only when the count is above
        // zero.
        if (mUser != null)
        {
            txtNotiMail.text = mUser.new_mess.ToString();
            gNotiMail.SetActive(mUser.new_mess > 0);
        }
    }
    
    public void SignOutListener(bool isOK)
    {
        if (isOK)
        {
            // Facebook logins also sign out of Facebook before local data is cleared.
            if (Database.Instance.typeLogin == Database.LoginType.Facebook)
                FacebookManager.Instance.FBlogout();

            // Clear Data;
            Database.Instance.ClearData();
            // Saves empty stored credentials, then closes the layer.
            Database.Instance.SavelLocalUser(string.Empty, string.Empty);
            Close();
        }
    }

    public void LoadJackPotItemGame(WSTopJackpot mTopJackpot)
    {
        // Skipped with no jackpot data or no items yet; only visible Slots items load jackpots,
        // using xoJackpotPool.
        if (mTopJackpot != null && uiGameItems != null)
        {
            foreach (UILMainGameItem item in uiGameItems)
            {
                if (item.gameObject.activeSelf && item.mGameInfo.CateId == (int)ESCategory.Slots)
                    item.LoadJackpot(mTopJackpot.GetDataByIdGame(item.mGameInfo.CateId, item.mGameInfo.Id), xoJackpotPool);
            }
        }
    }

    public UILMainGameSlot GetUIGameItemSlotByGameId(int gameId)
    {
        // Searches every item, hidden ones included, for the first with this game id.
        UILMainGameItem ui = uiGameItems.FirstOrDefault(a => a.mGameInfo.Id == gameId);

        if (ui != null)
        {
            // Borrows a slot object, attaches it to the item and returns it hidden; null when no
            // item matches.
            UILMainGameSlot uiSlot = xoSlotRunPool.BorrowObject<UILMainGameSlot>();
            uiSlot.Init(xoSlotRunPool, gameId);

            ui.AddSlotRunbackground(uiSlot);
            uiSlot.gameObject.SetActive(false);
            return uiSlot;
        }

        return null;
    }
}
