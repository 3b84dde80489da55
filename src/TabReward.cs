/*
 * Drives the reward tab of a purchase screen, which has two sub-tabs: card exchange and bank
 * withdrawal. Each sub-tab loads in stages. With no error record it sends a rules check. With a
 * non-zero error it shows the message. With error zero it requests the list if absent, or fills
 * the dropdowns once present. The four hidden data fields are only read here, apart from FirstInit
 * nulling them, so the flow advances only when other code assigns them and loads the tab again.
 * Withdrawal validates inputs, confirms through a popup and sends from the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TabReward : MonoBehaviour
{
    /// <summary>
    /// Values match the indices given to ButtonSelectListener: 0 is card and 1 is bank. None means
    /// no tab is selected.
    /// </summary>
    public enum TypeTab { None = -1, Card = 0, Bank }

    public GameObject gCard, gCardNone, gBank;

    public GameObject gArrowCard, gArrowBank;

    public Text txtMessageNone;

    /// <summary>
    /// Index 0 is the normal tab button sprite and index 1 the selected one.
    /// </summary>
    public Sprite[] imgButton;

    public List<Button> buttons;

    // Doi the cao
    public Dropdown dMenuViettel, dMenuMobi, dMenuVina;

    // Rut tien ngan hang
    [Space(20)]
    public Dropdown dMenuBank;

    public Text txtMoneyGo, txtBankHelp;

    public InputField inputMoney, inputCardName, inputCardNumber, inputOTP;

    [HideInInspector]
    public MCardProducts mCardData;
    [HideInInspector]
    public MReponseDataError mCardDataError;

    [HideInInspector]
    public MPurchaseListBank mBankData;
    [HideInInspector]
    public MReponseDataError mBankDataError;

    TypeTab curTab = TypeTab.None;
    /// <summary>
    /// Exchange buttons in the order Viettel, MobiPhone, VinaPhone. Each is enabled only when its
    /// dropdown has options.
    /// </summary>
    public List<Button> btDoiThe;

    /// <summary>
    /// The inspector-supplied index is cast straight to TypeTab, so 0 selects card and 1 selects
    /// bank.
    /// </summary>
    public void ButtonSelectListener(int idx)
    {
        SelectTab((TypeTab)idx);
    }

    public void ButtonRewardViettelClickListener()
    {
        Reward("Viettel", 0);
    }

    public void ButtonRewardMobiClickListener()
    {
        Reward("MobiPhone", 1);
    }

    public void ButtonRewardVinaClickListener()
    {
        Reward("VinaPhone", 2);
    }

    /// <summary>
    /// The index picks which operator dropdown supplies the face value. The caption text, not the
    /// option index, is used with the operator name to look up the product. Any idx other than 0 to
    /// 2 leaves value empty.
    /// </summary>
    public void Reward(string name, int idx)
    {
        UILayerController.Instance.ShowLoading();
        string value = string.Empty;
        if (idx == 0)
        {
            value = dMenuViettel.captionText.text;
        }
        else if (idx == 1)
        {
            value = dMenuMobi.captionText.text;
        }
        else if (idx == 2)
        {
            value = dMenuVina.captionText.text;
        }
        MCardProduct product = mCardData.GetProduct(name, value);
        LPopUpDoiThuong popup = (LPopUpDoiThuong)
        UILayerController.Instance.ShowLayer(UILayerKey.LPopUpDoiThuong);
        popup.Init(product);
        UILayerController.Instance.HideLoading();
    }

    /// <summary>
    /// Ignored unless the purchase info layer is the current layer, so clicks while another layer
    /// is on top do nothing. Checks run in the order bank, account number, holder name, OTP,
    /// amount, and the first failure shows its error and stops.
    /// </summary>
    public void ButtonSendWithdrawalProcess()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo))
        {
            return;
        }

        // A bank caption with no value in the bank list counts as no bank chosen.
        if (string.IsNullOrEmpty(mBankData.GetValueByBankName(dMenuBank.captionText.text)))
        {
            NotifyController.Instance.Init("Bạn chưa chọn 'NGÂN HÀNG NHẬN TIỀN'", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputCardNumber.text))
        {
            NotifyController.Instance.Init("Bạn chưa nhập 'SỐ TÀI KHOẢN'", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputCardName.text))
        {
            NotifyController.Instance.Init("Bạn chưa nhập 'TÊN CHỦ TÀI KHOẢN'", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputOTP.text))
        {
            NotifyController.Instance.Init("Bạn chưa nhập 'OTP'", NotifyController.TypeNotify.Error);
            return;
        }

        // Zero is rejected only as the literal text "0", which is what ReLoadTabBank and the
        // value-change handler write for an empty field.
        if (string.IsNullOrEmpty(inputMoney.text) || inputMoney.text.Equals("0"))
        {
            NotifyController.Instance.Init("Bạn chưa nhập số tiền muốn rút", NotifyController.TypeNotify.Error);
            return;
        }

        string message = "Bạn có chắc chắn muốn rút " + Common.FillColorString(inputMoney.text + " GO", Common.HEX_BLUE_LIGHT)
            + " tới tài khoản ngân hàng "
            + Common.FillColorString(inputCardNumber.text + " - " + inputCardName.text + " - " + dMenuBank.captionText.text, Common.HEX_BLUE_LIGHT);

        LPopup.OpenPopup("THÔNG BÁO", message, OnPopupSendWithdrawalProcess, true);
    }

    /// <summary>
    /// Clearing both error records makes the next LoadTabCard or LoadTabBank start again with the
    /// rules check.
    /// </summary>
    public void FirstInit()
    {
        this.mCardData = null;
        this.mCardDataError = null;
        this.mBankDataError = null;
        this.mBankData = null;
    }

    public void Init(TypeTab tab)
    {
        this.gameObject.SetActive(true);
        SelectTab(tab);
    }

    /// <summary>
    /// Every content panel, including the shared message panel, is hidden first, so only the panel
    /// the load method turns on ends up visible. None gets no analytics event and loads nothing,
    /// leaving all panels hidden and both arrows off.
    /// </summary>
    public void SelectTab(TypeTab curTab)
    {
        switch (curTab)
        {
            case TypeTab.Card:
                XOAnalyticsManager.Instance.TrackNoParam("click_transreward");
                break;
            case TypeTab.Bank:
                XOAnalyticsManager.Instance.TrackNoParam("click_transbank");
                break;
            default:
                break;
        }

        this.curTab = curTab;

        gArrowCard.SetActive(curTab == TypeTab.Card);
        gArrowBank.SetActive(curTab == TypeTab.Bank);

        gCard.SetActive(false);
        gBank.SetActive(false);
        gCardNone.SetActive(false);

        // buttons needs at least two entries and imgButton two sprites.
        buttons[0].image.sprite = curTab == TypeTab.Card ? imgButton[1] : imgButton[0];
        buttons[1].image.sprite = curTab == TypeTab.Bank ? imgButton[1] : imgButton[0];

        switch (curTab)
        {
            case TypeTab.Card:
                LoadTabCard();
                break;
            case TypeTab.Bank:
                LoadTabBank();
                break;
        }
    }

    /// <summary>
    /// There are three states. No error record yet sends the rules check. A non-zero error shows
    /// its message in the message panel. Error zero requests the product list if it is missing,
    /// otherwise it shows the card panel. Each request path shows loading and leaves every panel
    /// hidden.
    /// </summary>
    public void LoadTabCard()
    {
        if (mCardDataError == null)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendCheckDoiThuong();
        }
        else
        {
            if (mCardDataError.error != 0)
            {
                gCardNone.SetActive(true);
                txtMessageNone.text = mCardDataError.message;
            }
            else
            {
                if (mCardData == null)
                {
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendGetListRewardRequest();
                }
                else
                {
                    gCard.SetActive(true);

                    // An operator with no products gets an empty dropdown, and its exchange button
                    // is disabled.
                    Common.LoadDropDownMenu(mCardData.GetListProductItemByName("Viettel"), dMenuViettel);
                    btDoiThe[0].interactable = dMenuViettel.options.Count > 0;
                    
                    Common.LoadDropDownMenu(mCardData.GetListProductItemByName("MobiPhone"), dMenuMobi);
                    btDoiThe[1].interactable = dMenuMobi.options.Count > 0;

                    Common.LoadDropDownMenu(mCardData.GetListProductItemByName("VinaPhone"), dMenuVina);
                    btDoiThe[2].interactable = dMenuVina.options.Count > 0;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same staged flow as LoadTabCard, using the bank rules check and bank list. The
    /// message panel and its text are shared with the card tab.
    /// </summary>
    public void LoadTabBank()
    {
        if (mBankDataError == null)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendCheckRulesWithdrawalBank();
        }
        else
        {
            if (mBankDataError.error != 0)
            {
                gCardNone.SetActive(true);
                txtMessageNone.text = mBankDataError.message;
            }
            else
            {
                if (mBankData == null)
                {
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendListWithdrawalBank();
                }
                else
                {
                    gBank.SetActive(true);
                    Common.LoadDropDownMenu(mBankData.GetListBank(), dMenuBank);

                    txtMoneyGo.text = "<color='#F9D821FF'>Số dư tài khoản:</color> " + Common.ConvertStringMoney(Database.Instance.UserInfo().coin) + " GO";
                    // Message key 2 supplies the help text. Without it, the previous text stays.
                    if (Common.dictMessage.ContainsKey(2))
                    {
                        txtBankHelp.text = Common.dictMessage[2];
                    }
                    // Clears the form and rewrites the balance line that was just set above.
                    ReLoadTabBank();
                }
            }
        }
    }

    /// <summary>
    /// Resets the withdrawal form but keeps the bank choice, and refreshes the balance line from
    /// the current user info.
    /// </summary>
    public void ReLoadTabBank()
    {
        inputCardName.text = string.Empty;
        inputCardNumber.text = string.Empty;
        inputMoney.text = "0";
        inputOTP.text = string.Empty;
        txtMoneyGo.text = "<color='#F9D821FF'>Số dư tài khoản:</color> " + Common.ConvertStringMoney(Database.Instance.UserInfo().coin) + " GO";
    }

    /// <summary>
    /// Clamps the same way as the other money fields: empty becomes "0", and values above the
    /// balance are cut to the balance's whole part.
    /// </summary>
    public void InputFieldBankMoneyValueChange()
    {
        if (string.IsNullOrEmpty(inputMoney.text))
        {
            inputMoney.text = "0";
            return;
        }

        double money = Database.Instance.UserInfo().coin;
        double curNum = Common.GetInputFieldNumber(inputMoney.text);
        curNum = curNum > money ? Math.Truncate(money) : curNum;
        inputMoney.text = Common.ConvertStringMoney(curNum);
        inputMoney.MoveTextEnd(false);
    }

    /// <summary>
    /// Runs only after confirmation. The inputs are read again at this point, and the bank list's
    /// value for the caption is parsed as an integer id.
    /// </summary>
    public void OnPopupSendWithdrawalProcess(bool isOk)
    {
        if (isOk)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendWithdrawalProcess(inputCardNumber.text, inputCardName.text, int.Parse(mBankData.GetValueByBankName(dMenuBank.captionText.text)), Common.ConvertStringMoneyToDouble(inputMoney.text), inputOTP.text);
        }
    }
}
