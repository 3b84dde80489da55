/*
 * Hosts a tabbed deposit and payout screen with purchase, reward, sell, agent and money-transfer
 * panels. SelectTab hides all five panels through ReloadData and highlights the matching button.
 * It then either initialises the chosen panel directly or shows the loading overlay and sends a
 * web request. Replies come back through OnWebServiceResponse, which is subscribed only between
 * ShowLayer and BeforeHideLayer. It parses the JSON, stores the result on a panel or in this
 * class, mostly hides the loading overlay, and lets the panel redraw. The agent list is fetched
 * once and then reused by both the sell and agent tabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LPurchaseInfo : UILayer
{
    /// <summary>
    /// Values double as indices into btTabs and as the int passed to ButtonChangeTabClickListener,
    /// so Purchase 0 through ChangeMoney 4 must match the button order; None (-1) means no tab is
    /// selected.
    /// </summary>
    public enum Tab
    {
        None = -1,
        Purchase = 0,
        Reward = 1,
        Sell = 2,
        Agent = 3,
        ChangeMoney = 4
    }

    [Space(20)]
    public Tab currentTab;
    public TabPurchase tabPurchase;
    public TabReward tabReward;
    public TabSell tabSell;
    public TabAgent tabAgent;
    public TabTransfer tabTransfer;
    /// <summary>
    /// Index 0 is the idle button sprite and index 1 the selected one, as ChangeStatusButton uses
    /// them.
    /// </summary>
    public Sprite[] sprSelectButton;
    public List<Button> btTabs;
    public List<XOControlButton> xoControls;

    /// <summary>
    /// Agent list cached after the first GetDaiLy response; while it is null, the Sell and Agent
    /// tabs request it instead of drawing.
    /// </summary>
    MAgentData dataAgent = null;
    /// <summary>
    /// Handed to tabSell along with the cached list when the Sell tab is opened after the Agent
    /// tab.
    /// </summary>
    public MAgentItem dataAgentItem;
    /// <summary>
    /// Remembers whether Sell or Agent asked for the agent list, so the GetDaiLy response
    /// initialises that panel.
    /// </summary>
    bool isAgentTab = false;

    /// <summary>
    /// Pin and serial of the last card from a successful TransReward, stripped of separators and
    /// kept for the copy popup callback.
    /// </summary>
    string moblieCardId;
    string moblieCardSeri;
    /// <summary>
    /// Sub-tab requested for ChangeMoney, held while the wallet request is in flight and reset to
    /// -1 once the response has used it.
    /// </summary>
    int cacheSubTab;

    public override void StartLayer()
    {
        base.StartLayer();
        // Clears the purchase caches so the first visit re-checks the server rules; this happens
        // once per layer start, not on every show.
        tabPurchase.FirstInit();
        tabReward.FirstInit();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Subscribed here and removed in BeforeHideLayer, so responses reach this layer only while
        // it is shown and the handler is not added twice.
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
        xoControls.ForEach(a => { a.CheckTab(); });
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        // Resetting to None makes the next SelectTab run in full even for the tab that was open
        // before hiding, since SelectTab skips a repeated tab.
        currentTab = Tab.None;
        ReloadData();
    }

    public void ButtonChangeTabClickListener(int idx)
    {
        // Top-level tab clicks always open sub-tab 0.
        SelectTab((Tab)idx, 0);
    }

    /// <summary>
    /// Only OK responses are handled; any other status falls through without changing anything.
    /// </summary>
    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        if (status.Equals(WebServiceStatus.Status.OK))
        {
            switch (code)
            {
                case WebServiceCode.Code.CheckNapCard:
                    UILayerController.Instance.HideLoading();
                    // Storing the rule check and calling LoadTabPurchaseCard moves its staged
                    // loading forward: with error 0 it next requests the card types, otherwise it
                    // shows the message.
                    tabPurchase.mCardDataError = JsonUtility.FromJson<MReponseDataError>(baseData);
                    tabPurchase.LoadTabPurchaseCard();
                    break;
                case WebServiceCode.Code.CheckRulesDepositBank:
                    UILayerController.Instance.HideLoading();
                    tabPurchase.mBankDataError = JsonUtility.FromJson<MReponseDataError>(baseData);
                    tabPurchase.LoadTabPurchaseBank();
                    break;
                case WebServiceCode.Code.GetAllTypeCard:
                    UILayerController.Instance.HideLoading();
                    tabPurchase.mCardData = JsonUtility.FromJson<MAllTypeCardPurchases>(Common.ConvertJsonDatas(data));
                    tabPurchase.LoadTabPurchaseCard();
                    break;
                case WebServiceCode.Code.ListDepositBank:
                    UILayerController.Instance.HideLoading();
                    tabPurchase.mBankData = JsonUtility.FromJson<MPurchaseListBank>(baseData);
                    tabPurchase.LoadTabPurchaseBank();
                    // A non-zero error still redraws the bank tab, then also opens an error popup.
                    if (tabPurchase.mBankData.error != 0)
                        LPopup.OpenPopup("LỖI", "Lỗi khi lấy dữ liệu Ngân Hàng", true);

                    break;
                case WebServiceCode.Code.GetBankReceiver:
                    UILayerController.Instance.HideLoading();
                    MPurchaseBankReceiverResponse receiver = JsonUtility.FromJson<MPurchaseBankReceiverResponse>(baseData);
                    // The purchase tab caches receiver.data under the bank id it last requested
                    // and fills the transfer fields from it.
                    tabPurchase.GetBankReceiverResponse(receiver.data);

                    if (receiver.error != 0)
                        LPopup.OpenPopup("LỖI", "Lỗi khi lấy dữ liệu Ngân Hàng", true);
                    break;

                case WebServiceCode.Code.DepositBank:
                    UILayerController.Instance.HideLoading();
                    WSBaseResponse depositBankRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    if (depositBankRes.error == 0)
                        LPopup.OpenPopup("THÔNG BÁO", depositBankRes.message, true);
                    break;

                case WebServiceCode.Code.CheckDoiThuong:
                    UILayerController.Instance.HideLoading();
                    tabReward.mCardDataError = JsonUtility.FromJson<MReponseDataError>(baseData);
                    tabReward.LoadTabCard();
                    break;
                case WebServiceCode.Code.GetListReward:
                    UILayerController.Instance.HideLoading();
                    tabReward.mCardData = JsonUtility.FromJson<MCardProducts>(Common.ConvertJsonDatas(data));
                    tabReward.LoadTabCard();
                    break;
                case WebServiceCode.Code.CheckRulesWithdrawalBank:
                    UILayerController.Instance.HideLoading();
                    tabReward.mBankDataError = JsonUtility.FromJson<MReponseDataError>(baseData);
                    tabReward.LoadTabBank();
                    break;
                case WebServiceCode.Code.ListWithdrawalBank:
                    UILayerController.Instance.HideLoading();
                    tabReward.mBankData = JsonUtility.FromJson<MPurchaseListBank>(baseData);
                    tabReward.LoadTabBank();
                    if (tabReward.mBankData.error != 0)
                        LPopup.OpenPopup("LỖI", "Lỗi khi lấy dữ liệu Ngân Hàng", true);
                    break;

                case WebServiceCode.Code.WithdrawalProcess:
                    UILayerController.Instance.HideLoading();
                    MWithdrawalBankResponse response = JsonUtility.FromJson<MWithdrawalBankResponse>(baseData);
                    if (response.error != 0)
                        LPopup.OpenPopup("LỖI", response.message, true);
                    else
                    {
                        // On success the server's new balance replaces the local coin value and
                        // the bank form reloads.
                        Database.Instance.UpdateUserCoin(response.userMoney);
                        tabReward.ReLoadTabBank();
                    }
                    break;

                case WebServiceCode.Code.TransReward:
                    UILayerController.Instance.HideLoading();
                    // Purchase inputs are cleared whatever the outcome; this response counts
                    // status 1 as success rather than error 0.
                    tabPurchase.inputSeri.text = string.Empty;
                    tabPurchase.inputCode.text = string.Empty;

                    WSBaseResponse transRewardRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    if (transRewardRes.status != 1)
                        LPopup.OpenPopup("THÔNG BÁO", transRewardRes.message, true);
                    else
                    {
                        MPurchase moneyData = JsonUtility.FromJson<MPurchase>(data);
                        Database.Instance.UpdateUserCoin(moneyData.userMoney);
                        MPurchaseSuccess card = JsonUtility.FromJson<MPurchaseSuccess>(data);
                        string message = "Bạn đã đổi thành công " + card.name + "\n Seri: " + card.serial + "\n Mã thẻ: " + card.pin;
                        // Dashes, underscores and dots are removed, e.g. a pin "1234-5678" is kept
                        // as "12345678", so the copied text can be pasted as one run of
                        // characters.
                        moblieCardId = card.pin.Replace("-", string.Empty).Replace("_", string.Empty).Replace(".", string.Empty);
                        moblieCardSeri = card.serial.Replace("-", string.Empty).Replace("_", string.Empty).Replace(".", string.Empty);
                        // The user's choice comes back through OnPopupActionTransRewardSuccess,
                        // which reads the two fields set just above.
                        LPopup.OpenPopup("THÔNG BÁO", message, "LƯU MÃ NẠP", "LƯU THẺ", OnPopupActionTransRewardSuccess, true);
                        XOAnalyticsManager.Instance.TrackTranReward(card.name);
                    }
                    break;

                case WebServiceCode.Code.GetDaiLy:
                    dataAgent = JsonUtility.FromJson<MAgentData>(Common.ConvertJsonDatas(data));
                    // Routes the list to the tab that asked for it, using the flag set in
                    // SelectTab.
                    if (!isAgentTab)
                        tabSell.Init(dataAgent, null);
                    else
                        tabAgent.Init(dataAgent);
                    UILayerController.Instance.HideLoading();
                    break;

                case WebServiceCode.Code.FindAgent:
                    UILayerController.Instance.HideLoading();
                    MCheckAgent mAgent = JsonUtility.FromJson<MCheckAgent>(data);
                    tabSell.LoadCheck(mAgent);
                    break;

                case WebServiceCode.Code.TransferGO:
                    UILayerController.Instance.HideLoading();
                    WSBaseResponse transferRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    if (transferRes.error == 0)
                    {
                        MPurchase transferGoData = JsonUtility.FromJson<MPurchase>(data);
                        Database.Instance.UpdateUserCoin(transferGoData.userMoney);
                        // Analytics reads the amount, agent id and agent name back from tabSell's
                        // current fields.
                        XOAnalyticsManager.Instance.TrackTransferGoAgent((int)tabSell.money, tabSell.idAgent, tabSell.inputNameAgent.text);
                        LPopup.OpenPopup("THÔNG BÁO", transferRes.message, true);
                    }
                    break;

                case WebServiceCode.Code.Purchase:
                    UILayerController.Instance.HideLoading();
                    WSBaseResponse purchase = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    if (purchase.error == 0)
                    {
                        MPurchase purchaseData = JsonUtility.FromJson<MPurchase>(data);
                        Database.Instance.UpdateUserCoin(purchaseData.userMoney);
                        LPopup.OpenPopup("THÔNG BÁO", purchase.message, true);

                        // Card purchases are tracked as purchase and clear code and serial; any
                        // other sub-tab, Bank included, is tracked as giftcode and clears the gift
                        // code input.
                        if (tabPurchase.curTab == TabPurchase.TypeTab.Card)
                        {
                            XOAnalyticsManager.Instance.TrackPurchase(purchaseData.moneyAdd);
                            tabPurchase.inputCode.text = string.Empty;
                            tabPurchase.inputSeri.text = string.Empty;
                        }
                        else
                        {
                            XOAnalyticsManager.Instance.TrackGiftcode(purchaseData.moneyAdd);
                            tabPurchase.inputGiftCode.text = string.Empty;
                        }
                    }
                    break;

                case WebServiceCode.Code.GetUserWalletsNew:
                    MTransferMoneyData transData = JsonUtility.FromJson<MTransferMoneyData>(Common.ConvertJsonDatas(data));
                    // Hands the wallets and the cached sub-tab to tabTransfer, then clears the
                    // cache to -1.
                    tabTransfer.Init(transData, cacheSubTab);
                    cacheSubTab = -1;
                    break;

                case WebServiceCode.Code.FundTransfer:
                    UILayerController.Instance.HideLoading();
                    WSBaseResponse transferMoneyRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    if (transferMoneyRes.error == 0)
                    {
                        MPurchase transferData = JsonUtility.FromJson<MPurchase>(data);
                        Database.Instance.UpdateUserCoin(transferData.userMoney);
                        Close();
                        LPopup.OpenPopup("THÔNG BÁO", transferMoneyRes.message, true);
                    }
                    break;

                default:
                    break;
            }
        }
    }
    public void Init(Tab tab, int subTab)
    {
        SelectTab(tab, subTab);
    }

    public void SelectTab(Tab tab, int subTab)
    {
        // Selecting the tab that is already open does nothing, even when a different subTab is
        // passed.
        if (tab == currentTab) return;

        currentTab = tab;
        // The button highlight and hiding all panels happen before the switch, so each case only
        // has to open its own panel.
        ChangeStatusButton();
        ReloadData();

        switch (tab)
        {
            case Tab.Purchase:
                // subTab is cast straight to the panel's own TypeTab, e.g. 1 opens Bank on the
                // purchase panel.
                tabPurchase.Init((TabPurchase.TypeTab)subTab);
                break;
            case Tab.Reward:
                tabReward.Init((TabReward.TypeTab)subTab);
                break;
            case Tab.Sell:
                if (dataAgent == null)
                {
                    isAgentTab = false;
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendGetDaiLyData();
                }
                else
                {
                    // With the list cached, a plain Sell visit passes no item; a visit right after
                    // the Agent tab passes dataAgentItem and clears the flag, so a later Sell
                    // visit does not reuse it.
                    if (!isAgentTab)
                        tabSell.Init(dataAgent, null);
                    else
                    {
                        isAgentTab = false;
                        tabSell.Init(dataAgent, dataAgentItem);
                    }
                }
                break;
            case Tab.Agent:
                if (dataAgent == null)
                {
                    isAgentTab = true;
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendGetDaiLyData();
                }
                else
                {
                    isAgentTab = true;
                    tabAgent.Init(dataAgent);
                }
                break;

            case Tab.ChangeMoney:
                // Wallets are fetched again on every entry; the sub-tab waits in cacheSubTab until
                // the response arrives.
                cacheSubTab = subTab;
                UILayerController.Instance.ShowLoading();
                SendRequest.SendGetUserWalletsRequest();
                break;

            default:
                break;
        }
    }

    public void ChangeStatusButton()
    {
        btTabs.ForEach(a => { a.image.sprite = sprSelectButton[0]; });
        // Needs a real tab here, because the enum value is the list index and None (-1) is out of
        // range.
        btTabs[(int)currentTab].image.sprite = sprSelectButton[1];
    }

    public void ReloadData()
    {
        // Only hides panels; cached data such as dataAgent and the purchase caches are kept.
        tabPurchase.gameObject.SetActive(false);
        tabReward.gameObject.SetActive(false);
        tabSell.gameObject.SetActive(false);
        tabAgent.gameObject.SetActive(false);
        tabTransfer.gameObject.SetActive(false);
    }

    public void OnPopupActionTransRewardSuccess(bool isOk)
    {
        string copyText = string.Empty;
        // isOk true copies the dial string built around the pin; false copies pin and serial as
        // two labelled lines.
        if (isOk)
        {
            copyText = "*100*" + moblieCardId + "#";
            NotifyController.Instance.Init("Sao chép cú pháp nạp tiền thành công! Bấm trình quay số rồi dán để nạp thẻ!", NotifyController.TypeNotify.Success);
        }
        else
        {
            copyText = "Mã thẻ: " + moblieCardId + "\nSeri: " + moblieCardSeri;
            NotifyController.Instance.Init("Sao chép thành công", NotifyController.TypeNotify.Success);
        }
        Common.CopyToClipboard(copyText);
    }
}
