/*
 * Hosts the player profile window with five tabs (user info, VIP, security, safe and history) and
 * routes web service replies for all of them. SelectTab hides every tab panel through ReloadData
 * and highlights the matching button. It then sets up the chosen tab from the stored user info or,
 * for VIP before its data is loaded, requests data that the GetVipInfo reply fills in.
 * OnWebServiceResponse handles only replies with status OK: for each code it parses the JSON,
 * updates the stored user record and any open main game or lobby layer, and passes the data to the
 * tab component that owns it. The handler is subscribed in ShowLayer and removed in HideLayer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LUserInfo : UILayer
{
    #region Message define
    /// <summary>
    /// Values double as indexes into btTabs and are what ButtonChangeTabClickListener receives as
    /// int; None (-1) means no tab is selected.
    /// </summary>
    public enum Tab
    {
        None = -1,
        UserInfo,
        Vip,
        Security,
        Safe,
        History,
    }

    #endregion

    #region Define 
    [Space(20)]
    public Tab currentTab;

    public TabUserInfo tabInfo;
    public TabSecurity tabSecurity;
    public TabSaveMoney TabSaveMoney;
    public TabHistory tabHistory;
    public TabVip tabVip;

    /// <summary>
    /// Index 0 is the normal button sprite, index 1 the selected one.
    /// </summary>
    public Sprite[] sprSelectButton;
    /// <summary>
    /// Must be ordered like Tab, with UserInfo at index 0.
    /// </summary>
    public List<Button> btTabs;
    #endregion

    #region Variable define
    #endregion

    #region Private functions
    #endregion

    #region Public functions
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        // Hides every tab and forgets the current one, so the next open shows the tab it asks for.
        ReloadData();
        currentTab = Tab.None;
    }

    /// <summary>
    /// idx is cast straight to Tab, so each button's index must match its enum value.
    /// </summary>
    public void ButtonChangeTabClickListener(int idx)
    {
        SelectTab((Tab)idx);
    }
    #endregion

    #region WebRequest
    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        // Replies with any other status are skipped by every case, including the loading-indicator
        // calls.
        if (status == WebServiceStatus.Status.OK)
        {
            switch (code)
            {
                case WebServiceCode.Code.Safe:
                    {
                        UILayerController.Instance.HideLoading();
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        // The success flag and message come from the baseData envelope; the
                        // amounts come from data.
                        if (result.error == 0)
                        {
                            LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                            var safeMoney = JsonUtility.FromJson<MSafeMoney>(data);
                            // A safe operation changes both the safe balance and the coin balance,
                            // so both are written before the displays refresh.
                            Database.Instance.UserInfo().safeAmout = safeMoney.safeAmount;
                            Database.Instance.UpdateUserCoin(safeMoney.userMoney);
                            // The main game and lobby layers each show the safe figure, and each
                            // is refreshed only if that layer exists.
                            var lGame = UILayerController.Instance.GetLayer<LMainGame>();
                            if (lGame != null)
                            {
                                lGame.ShowKetSat();
                            }
                            var lobby = UILayerController.Instance.GetLayer<LLobby>();
                            if (lobby != null)
                            {
                                lobby.ShowKetSat();
                            }
                            // Redraws the safe tab's balance texts and clears its amount and OTP
                            // inputs.
                            TabSaveMoney.LoadMoney();
                        }
                    }
                    break;
                case WebServiceCode.Code.VerifyPhone:
                    {
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            UILayerController.Instance.HideLoading();
                            LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                        }
                    }
                    break;
                case WebServiceCode.Code.UpdatePhone:
                    {
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            UILayerController.Instance.HideLoading();
                            LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                            // Once the server reports success, the stored phone number is copied
                            // from the security tab's input field.
                            Database.Instance.UserInfo().phone = tabSecurity.inpPhone.text;
                        }
                    }
                    break;
                case WebServiceCode.Code.HistoryPurchase:
                    {
                        // History pages do not hide the loading indicator here;
                        // TabHistory.LoadData hides it when it redraws.
                        var result = JsonUtility.FromJson<MHistoryPurchaseGWData>(data);
                        tabHistory.AddData(result);
                    }
                    break;
                case WebServiceCode.Code.HistoryReward:
                    {
                        var result = JsonUtility.FromJson<MHistoryRewardGWData>(data);
                        tabHistory.AddData(result);
                    }
                    break;
                case WebServiceCode.Code.HistoryTransferGo:
                    {
                        var result = JsonUtility.FromJson<MHistoryTransferGoGWData>(data);
                        tabHistory.AddData(result);
                    }
                    break;
                case WebServiceCode.Code.HistoryGame:
                    {
                        var result = JsonUtility.FromJson<MHistoryPlayGameGWData>(data);
                        tabHistory.AddData(result);
                    }
                    break;
                case WebServiceCode.Code.HistoryTransferMoney:
                    {
                        var result = JsonUtility.FromJson<MHistoryTransferData>(data);
                        tabHistory.AddData(result);
                    }
                    break;
                case WebServiceCode.Code.GetVipInfo:
                    {
                        UILayerController.Instance.HideLoading();
                        // Fills the VIP tab; later visits reuse it once tabVip.isLoad is true (see
                        // SelectTab).
                        var result = JsonUtility.FromJson<MVipInfos>(data);
                        tabVip.Init(result);
                    }
                    break;
                case WebServiceCode.Code.ChangeName:
                    {
                        UILayerController.Instance.HideLoading();
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            // The new display name is read from tabSecurity.inpMail and copied
                            // into the stored record and into the name labels of the main game and
                            // lobby layers.
                            Database.Instance.UserInfo().displayName =
                            tabSecurity.inpMail.text;
                            var lGame = 
                            UILayerController.Instance.GetLayer<LMainGame>();
                            if (lGame != null)
                            {
                                lGame.txtName.text = tabSecurity.inpMail.text;
                            }

                            var lobby = 
                            UILayerController.Instance.GetLayer<LLobby>();
                            if (lobby != null)
                            {
                                lobby.txtName.text = tabSecurity.inpMail.text;
                            }

                            // Switches to the user info tab to show the new name; if that tab is
                            // already current, SelectTab's guard makes this call do nothing.
                            Init(LUserInfo.Tab.UserInfo);
                        }
                    }
                    break;
                case WebServiceCode.Code.ChangeAvatar:
                    {
                        UILayerController.Instance.HideLoading();
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            tabInfo.ChangeAvatarSuccess();
                        }
                    }
                    break;
                case WebServiceCode.Code.SecurityLogin:
                    {
                        UILayerController.Instance.HideLoading();
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            // On success the stored two-factor flag is inverted locally and the
                            // security tab redraws from it.
                            Database.Instance.UserInfo().twoFactor =
                                !Database.Instance.UserInfo().twoFactor;

                            tabSecurity.UpdateStatus();
                            LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                        }
                    }
                    break;
                case WebServiceCode.Code.GetListGameLock:
                    {
                        UILayerController.Instance.HideLoading();
                        // Any failure while converting or parsing the list shows a no-data popup
                        // instead of escaping the handler.
                        try
                        {
                            // This reply is read from baseData after Common.ConvertJsonDatas
                            // reshapes it under the "data" key, not from data.
                            var json = Common.ConvertJsonDatas("data", baseData);
                            var result = JsonUtility.FromJson<WSGetListGameLockResponse>(json);
                            tabSecurity.dataGameLocks = result.data;
                            tabSecurity.UpdateLockGame();
                        }
                        catch (Exception)
                        {
                            LPopup.OpenPopup("THÔNG BÁO", "KHÔNG CÓ DỮ LIỆU", true);
                        }
                    }
                    break;
                case WebServiceCode.Code.UpdateGameLock:
                    {
                        UILayerController.Instance.HideLoading();
                        var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                        if (result.error == 0)
                        {
                            // The tab stores the new lock settings only on success, but the server
                            // message is shown either way.
                            tabSecurity.SaveLockGame();
                        }
                        LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                    }
                    break;
                default: break;
            }
        }
    }
    #endregion

    #region UI Event
    public void Init(Tab tab)
    {
        //Nếu đang ở tab thì không xử lý gì thêm
        SelectTab(tab);
    }

    public void SelectTab(Tab tab)
    {
        // Re-selecting the shown tab returns early, leaving its panel and data untouched.
        if (tab == currentTab) return;
        currentTab = tab;
        // The button highlight and the hiding of every panel run before the switch, which then
        // reactivates only the chosen tab's panel.
        ChangeStatusButton();
        ReloadData();

        switch (tab)
        {
            case Tab.UserInfo:
                tabInfo.Init(Database.Instance.UserInfo());
                break;
            case Tab.Security:
                // The security tab always opens in its phone mode.
                tabSecurity.Init(TabSecurity.TypeUpdate.PHONE, Database.Instance.UserInfo());
                break;
            case Tab.Safe:
                TabSaveMoney.Init(global::TabSaveMoney.Tab.SaveMoney);
                break;
            case Tab.History:
                tabHistory.Init(TabHistory.Tab.Game);
                break;
            case Tab.Vip:
                // VIP data is requested until tabVip.isLoad is true; after that the panel is only
                // shown again, with no request.
                if (!tabVip.isLoad)
                {
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendGetVipInfoRequest();
                }
                else
                {
                    tabVip.gameObject.SetActive(true);
                }
                break;
        }
    }

    public void ChangeStatusButton()
    {
        // Every button gets the normal sprite first, then the current tab's button, found by its
        // enum value, gets the selected one.
        btTabs.ForEach(a => a.image.sprite = sprSelectButton[0]);
        btTabs[(int)currentTab].image.sprite = sprSelectButton[1];
    }

    /// <summary>
    /// Called on every tab switch and from HideLayer; deactivating the panels also runs their
    /// OnDisable, which resets TabHistory and TabSaveMoney to no tab.
    /// </summary>
    public void ReloadData()
    {
        //Tắt toàn bộ tab
        tabSecurity.gameObject.SetActive(false);
        tabInfo.gameObject.SetActive(false);
        TabSaveMoney.gameObject.SetActive(false);
        tabHistory.gameObject.SetActive(false);
        tabVip.gameObject.SetActive(false);
    }
    #endregion
}
