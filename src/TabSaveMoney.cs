/*
 * Drives the safe panel, where the player moves coins between the wallet and a safe balance: the
 * SaveMoney tab deposits, and the Withdrawal tab withdraws with an OTP. Init reads the user record
 * into mData, fills the profile texts, balance texts and suggested-amount labels, and then
 * SelectTab shows the controls for the requested tab. The quick-add buttons, the all button and
 * InputFieldValueChange all edit inputMoney, clamped against mData's coin or safe balance, and
 * ButtonChuyenClickListener sends the matching request. The owning layer handles the replies and
 * calls LoadMoney to redraw the balances. OnDisable resets curTab so the next Init rebuilds the
 * tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabSaveMoney : MonoBehaviour
{
    #region Message define
    public enum Tab
    {
        None = -1,
        SaveMoney,
        Withdrawal
    }

    #endregion

    #region Define
    public Text txtGold;
    public Text txtGoldSave;
    public Text txtName;
    public Text txtId;
    public Text txtDesc;
    public Text txtBtChange;
    public Image imgAvt;
    public InputField inputMoney;
    public InputField inputOTP;
    public GameObject gButtonSaveMoney;
    public GameObject gButtonWithdrawal;
    public GameObject gOTP;
    public GameObject gBtAction;
    /// <summary>
    /// Index 0 is the selected tab sprite, index 1 the unselected one.
    /// </summary>
    public Sprite[] btSprites;
    /// <summary>
    /// Index 0 is the SaveMoney button, index 1 the Withdrawal button.
    /// </summary>
    public List<Button> btTabs;
    public List<Text> txtBtTabs;
    public List<Text> txtSuggestMoneys;
    #endregion

    #region Variable define
    /// <summary>
    /// None after OnDisable; SelectTab skips its work when asked for the tab already shown.
    /// </summary>
    public Tab curTab = Tab.None;
    /// <summary>
    /// Amounts added by the quick-add buttons, chosen by button index; Init also builds their
    /// labels from these values.
    /// </summary>
    public int[] suggestMoney = new int[] { 1000, 5000, 10000, 50000 };
    private MUserLogin mData;
    #endregion

    #region Private functions   
    private void OnDisable()
    {
        curTab = Tab.None;
    }
    #endregion

    #region Public functions
    #endregion

    #region UI Event
    public void ButtonSelectTab(int tab)
    {
        SelectTab((Tab)tab);
    }

    public void ButtonAddMoneyClickListener(int idx)
    {
        switch (curTab)
        {
            case Tab.None:
                break;
            case Tab.SaveMoney:
                var depositAmount = Common.GetInputFieldNumber(inputMoney.text);
                // The suggestion is added to whatever is typed; for example, 2000 typed plus index
                // 1 gives 7000, written as "7000" with no grouping.
                depositAmount += suggestMoney[idx];
                inputMoney.text = depositAmount.ToString("F0");
                break;
            case Tab.Withdrawal:
                var withdrawalAmount = Common.GetInputFieldNumber(inputMoney.text);
                withdrawalAmount += suggestMoney[idx];
                inputMoney.text = withdrawalAmount.ToString("F0");
                break;
            default:
                break;
        }
    }

    public void ButtonAddMoneyAllListener()
    {
        switch (curTab)
        {
            case Tab.None:
                break;
            case Tab.SaveMoney:
                // Fills in the whole wallet balance with any fraction dropped.
                inputMoney.text = Math.Truncate(mData.coin).ToString("F0");
                break;
            case Tab.Withdrawal:
                // Fills in the whole safe balance with any fraction dropped.
                inputMoney.text = Math.Truncate(mData.safeAmout).ToString("F0");
                break;
            default:
                break;
        }
    }

    public void ButtonChuyenClickListener()
    {
        if (string.IsNullOrEmpty(inputMoney.text))
        {
            LPopup.OpenPopup("THÔNG BÁO", "Không được bỏ trống thông tin.", true);
            return;
        }

        // Deposits need no OTP; any other tab, including Withdrawal, requires one.
        if (curTab == Tab.SaveMoney)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendSafeMoneyRequest(Common.GetInputFieldNumber(inputMoney.text));
            return;
        }
        else
        {
            if (string.IsNullOrEmpty(inputOTP.text))
            {
                LPopup.OpenPopup("THÔNG BÁO", "Chưa nhập mã OTP.", true);
                return;
            }

            UILayerController.Instance.ShowLoading();
            // Withdrawals send the amount together with the typed OTP.
            SendRequest.SendSafeRequest(Common.GetInputFieldNumber(inputMoney.text), inputOTP.text);
        }
    }

    public void ButtonOTPClickListener()
    {
        LPopup.OpenPopupOTP(GetOTP);
    }

    private void GetOTP(bool isOK)
    {
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            // The OTP request carries the current amount, with the money formatting removed before
            // parsing; an empty field sends 0.
            SendRequest.SendGetOTPRequest(
                  TypeOTP.Safe,
                  String.IsNullOrEmpty(inputMoney.text) ? 0 :
                 Double.Parse(Common.ConvertStringMoneyToNormalString(inputMoney.text)));
        }
    }

    public void ButtonCancelClickListener()
    {
        inputOTP.text = string.Empty;
        inputMoney.text = string.Empty;
    }

    public void InputFieldValueChange()
    {
        if (string.IsNullOrEmpty(inputMoney.text))
        {
            inputMoney.text = "0";
            return;
        }
        switch (curTab)
        {
            case Tab.None:
                break;
            case Tab.SaveMoney:
                {
                    // Deposits are capped at the wallet balance with its fraction dropped; for
                    // example, coin 8200.5 and a typed 9000 gives 8200.
                    var max = mData.coin;
                    var number = Common.GetInputFieldNumber(inputMoney.text);
                    number = number > max ? Math.Truncate(max) : number;
                    inputMoney.text = Common.ConvertStringMoney(number);
                }
                break;
            case Tab.Withdrawal:
                {
                    // Withdrawals must leave 1000 in the safe; for example, a safe of 5000 caps
                    // the amount at 4000, and a safe of 800 gives a max of -200, which forces the
                    // amount to 0.
                    var max = mData.safeAmout - 1000;
                    var number = Common.GetInputFieldNumber(inputMoney.text);
                    number = max <= 0 ? 0 : number > max ? Math.Truncate(max) : number;
                    inputMoney.text = Common.ConvertStringMoney(number);
                }
                break;
            default:
                break;
        }
        // Rewriting the text moves the caret, so it is put back at the end.
        inputMoney.MoveTextEnd(false);
    }

    public void Init(Tab curTab)
    {
        // mData is read again on every Init, and LoadMoney and the clamping rely on it afterwards.
        mData = Database.Instance.UserInfo();
        imgAvt.sprite = Common.avatar;
        txtName.text = mData.displayName;
        txtId.text = "ID: " + mData.uid;
        LoadMoney();
        txtDesc.text = Common.otp;

        // txtSuggestMoneys must not have more entries than suggestMoney.
        for (int i = 0; i < txtSuggestMoneys.Count; i++)
        {
            txtSuggestMoneys[i].text =
                Common.ConvertSubMoneyString(suggestMoney[i], 3, false);
        }

        // Runs after LoadMoney, and the tab switch clears the inputs again, so a newly selected
        // tab starts with empty fields.
        SelectTab(curTab);
        gameObject.SetActive(true);
    }

    private void SelectTab(Tab curTab)
    {
        // Returns early when the tab is unchanged; because OnDisable resets curTab, reopening a
        // hidden panel always runs the setup below.
        if (this.curTab == curTab) return;
        this.curTab = curTab;
        // Button looks are updated before the switch, from the new curTab.
        SaveButton();

        switch (curTab)
        {
            case Tab.None:
                break;
            case Tab.SaveMoney:
                inputMoney.text = string.Empty;
                gButtonSaveMoney.SetActive(true);
                gButtonWithdrawal.SetActive(false);
                gOTP.SetActive(false);
                txtBtChange.text = "GỬI";
                // The action button sits at a fixed local position for each tab, and only the
                // Withdrawal tab shows the OTP row.
                gBtAction.transform.localPosition = new Vector3(331, -240.5f);
                break;
            case Tab.Withdrawal:
                inputMoney.text = string.Empty;
                inputOTP.text = string.Empty;
                gButtonSaveMoney.SetActive(false);
                gButtonWithdrawal.SetActive(true);
                gOTP.SetActive(true);
                txtBtChange.text = "RÚT";
                gBtAction.transform.localPosition = new Vector3(331, -305);
                break;
            default:
                break;
        }
    }

    public void SaveButton()
    {
        // The selected tab gets sprite 0 and black text, the other tab sprite 1 and white text.
        btTabs[0].image.sprite =
            curTab == Tab.SaveMoney ? btSprites[0] : btSprites[1];
        btTabs[1].image.sprite =
            curTab == Tab.Withdrawal ? btSprites[0] : btSprites[1];
        txtBtTabs[0].color =
           curTab == Tab.SaveMoney ? Color.black : Color.white;
        txtBtTabs[1].color =
            curTab == Tab.Withdrawal ? Color.black : Color.white;
    }

    public void LoadMoney()
    {
        txtGold.text = Common.ConvertStringMoney(mData.coin);
        txtGoldSave.text = Common.ConvertStringMoney(mData.safeAmout);
        // The inputs are cleared here as well, so a reply that calls LoadMoney also empties the
        // form.
        inputMoney.text = string.Empty;
        inputOTP.text = string.Empty;
    }
    #endregion
}
