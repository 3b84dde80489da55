/*
 * Drives a coin transfer form: the player enters a recipient name, which is looked up on the
 * server, then an amount, a note and an OTP, and submits. EndInput and CheckAgent send a FindUser
 * lookup, and its reply, through OnWebServiceResponse and LoadCheck, shows either the gCheck or
 * the gCancel mark. Submission is accepted only while gCheck is shown. The OTP is requested
 * through a popup first, and a successful TransferGOToUser reply updates the stored coin balance
 * and records an analytics event. Replies arrive only between ShowLayer and BeforeHideLayer, which
 * subscribe and unsubscribe the handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTransferGO : UILayer
{
    #region Message define   

    #endregion

    #region Define   
    [Space(20)]

    public InputField inputNameAgent;
    public InputField inputMoney;
    public InputField inputContent;
    public InputField inputOTP;
    public GameObject gCheck;
    public GameObject gCancel;
    #endregion

    #region Variable define
    /// <summary>
    /// Last FindUser reply; its data.userId is the recipient sent with the transfer and tracked on
    /// success.
    /// </summary>
    private MCheckAgent mCheck;
    /// <summary>
    /// Name last sent for lookup; EndInput compares against it to skip repeat lookups, and it is
    /// the recipient name sent with the transfer.
    /// </summary>
    private string inputOld = string.Empty;
    /// <summary>
    /// Amount parsed from inputMoney, shared by the OTP request, the transfer request and the
    /// analytics call on success.
    /// </summary>
    private double money;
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

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }
    #endregion

    #region WebRequest
    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.FindUser:
                UILayerController.Instance.HideLoading();
                // The reply is stored whether or not it reports an error; LoadCheck picks the mark
                // to show from its error code.
                mCheck = JsonUtility.FromJson<MCheckAgent>(data);
                LoadCheck(mCheck);
                break;
            case WebServiceCode.Code.TransferGOToUser:
                UILayerController.Instance.HideLoading();
                var result = JsonUtility.FromJson<WSBaseResponse>(baseData);
                // The error code comes from the outer envelope in baseData, while the payload with
                // the new balance is in data.
                if (result.error == 0)
                {
                    var purchase = JsonUtility.FromJson<MPurchase>(data);
                    Database.Instance.UpdateUserCoin(purchase.userMoney);
                    // money is cast to int for tracking; for example 12500.0 becomes 12500.
                    XOAnalyticsManager.Instance.TrackTransferGoUser((int)money, mCheck.data.userId, inputOld);
                    LPopup.OpenPopup("THÔNG BÁO", result.message, true);
                }
                break;
            default: break;
        }
    }
    #endregion

    #region UI Event
    public void ButtonGetOTPClickListener()
    {
        // The balance must be at least 1000 before an OTP is requested, and the typed amount at
        // least 10000.
        if (Database.Instance.UserInfo().coin < 1000)
        {
            NotifyController.Instance.Init("Số dư tài khoản của bạn không đủ.", NotifyController.TypeNotify.Error);
            return;
        }

        money = Common.GetInputFieldNumber(inputMoney.text);
        if (money < 10000)
        {
            NotifyController.Instance.Init("Cần chuyển tối thiểu là 10,000", NotifyController.TypeNotify.Error);
            return;
        }

        // OpenPopupOTP calls GetOTP with the user's choice, and the OTP is requested only on
        // confirmation.
        LPopup.OpenPopupOTP(GetOTP);
    }

    private void GetOTP(bool isOK)
    {
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            // The OTP request carries the amount already checked in ButtonGetOTPClickListener.
            SendRequest.SendGetOTPRequest(TypeOTP.TransferGo, money);
        }
    }

    public void ButtonChuyenClickListener()
    {
        // Clicks are ignored while another layer is on top of this one.
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LTransferGO))
            return;

        // gCheck is shown only after a FindUser reply with error 0, so this rejects unknown names
        // and names whose lookup has not returned.
        if (!gCheck.activeSelf)
        {
            NotifyController.Instance.Init("Tên người chơi không hợp lệ.", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputNameAgent.text)
            || string.IsNullOrEmpty(inputMoney.text))
        {
            NotifyController.Instance.Init("Vui lòng nhập đầy đủ thông tin.", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputOTP.text))
        {
            NotifyController.Instance.Init("Chưa nhập OTP!", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputContent.text))
        {
            NotifyController.Instance.Init("Chưa nhập nội dung chuyển khoản!", NotifyController.TypeNotify.Error);
            return;
        }

        // The amount is read and checked again because the field may have changed since the OTP
        // was requested.
        money = Common.GetInputFieldNumber(inputMoney.text);
        if (money < 10000)
        {
            NotifyController.Instance.Init("Cần chuyển tối thiểu là 10,000", NotifyController.TypeNotify.Error);
            return;
        }

        UILayerController.Instance.ShowLoading();
        SendRequest.SendTransferGoUserRequest(mCheck.data.userId, inputOld, money, inputOTP.text, inputContent.text);
    }

    public void ButtonHuyClickListener()
    {
        inputNameAgent.text = string.Empty;
        inputMoney.text = string.Empty;
        inputContent.text = string.Empty;
        inputOTP.text = string.Empty;
        // Clearing inputOld lets the same name trigger a fresh lookup next time.
        inputOld = string.Empty;
        gCheck.SetActive(false);
        gCancel.SetActive(false);
    }

    public void EndInput()
    {
        // No server call is made when editing ends on the same name as the last lookup.
        if (inputOld.Equals(inputNameAgent.text)) return;
        inputOld = inputNameAgent.text;
        CheckAgent(inputNameAgent.text);
    }

    public void CheckAgent(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            gCancel.SetActive(false);
            gCheck.SetActive(false);
            return;
        }
        else
        {
            // Both marks are hidden while the lookup runs, so no stale result shows and submission
            // is refused until the reply arrives.
            gCancel.SetActive(false);
            gCheck.SetActive(false);
            UILayerController.Instance.ShowLoading();
            // The field's current text is sent; name is used only for the empty check.
            SendRequest.SendFindUserRequest(inputNameAgent.text);
        }
    }

    public void LoadCheck(MCheckAgent check)
    {
        // Exactly one mark shows: gCheck for error 0, gCancel for any other code.
        gCancel.SetActive(check.error != 0);
        gCheck.SetActive(check.error == 0);
    }

    public void InputFieldValueChange()
    {
        // An emptied field is reset to "0" rather than left blank.
        if (string.IsNullOrEmpty(inputMoney.text))
        {
            inputMoney.text = "0";
            return;
        }

        var max = Database.Instance.UserInfo().coin;
        var number = Common.GetInputFieldNumber(inputMoney.text);
        // The amount is capped at the current balance with its fraction dropped; for example, a
        // balance of 25400.7 and a typed 30000 gives 25400.
        number = number > max ? Math.Truncate(max) : number;
        inputMoney.text = Common.ConvertStringMoney(number);
        // Rewriting the text moves the caret, so it is put back at the end to keep typing natural.
        inputMoney.MoveTextEnd(false);
    }
    #endregion
}
