/*
 * Password-change dialog layer that checks the old, new and repeated password fields locally, then
 * shows loading and sends a change request with the OTP field. Server replies come through the
 * WebServiceController event, which is subscribed in ShowLayer and removed in HideLayer. Only
 * ChangePass and GetOTP replies are handled. An OTP can be requested through a confirmation popup.
 * isForceChangePass selects the forced flow: no local credentials are saved on success, and
 * HideLayer clears Database data so the user has to log in again.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LChangePass : UILayer
{
    [Space(20)]
    public InputField inputPass;
    public InputField inputPassNew;
    public InputField inputPassRe;
    public InputField inputOTP;

    public bool isForceChangePass;

    #region ---------------**** BASE CLASS ****---------------
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Replies for other codes reach this handler too, but the switch ignores them.
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
        // The flag is reset on every show, so code that wants the forced flow has to set it after
        // ShowLayer.
        isForceChangePass = false;
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        // On a forced change, local data is wiped when the dialog hides, whether or not the change
        // succeeded.
        if (isForceChangePass)
        {
            Database.Instance.ClearData();
        }
    }
    #endregion

    #region ---------------**** BUTTON LISTENER - TỔNG HỢP ****---------------
    public void ButtonConfirmClickListener()
    {
        // Clicks are ignored unless this dialog is the topmost layer.
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LChangePass))
        {
            return;
        }

        // The OTP field is not checked here and is sent as typed, even when empty.
        if (string.IsNullOrEmpty(inputPassNew.text) || string.IsNullOrEmpty(inputPass.text) || string.IsNullOrEmpty(inputPassRe.text))
        {
            NotifyController.Instance.Init("Chưa nhập đủ thông tin!", NotifyController.TypeNotify.Error);
            return;
        }

        // \s matches any whitespace character. The repeat field needs no separate check, because
        // it must equal the new password below.
        if (Regex.IsMatch(inputPass.text, @"\s") || Regex.IsMatch(inputPassNew.text, @"\s"))
        {
            NotifyController.Instance.Init("'Mật khẩu' không được chứa khoảng trắng.", NotifyController.TypeNotify.Error);
            return;
        }

        // Length is counted in UTF-16 characters, and 6 to 20 are accepted inclusive: "abc123"
        // passes, "abc12" fails.
        if (inputPassNew.text.Length < 6 || inputPassNew.text.Length > 20)
        {
            NotifyController.Instance.Init("Độ dài 'Mật khẩu' phải từ 6 đến 20 kí tự.", NotifyController.TypeNotify.Error);
            return;
        }

        if (!inputPassNew.text.Equals(inputPassRe.text))
        {
            NotifyController.Instance.Init("'Nhập lại mật khẩu' không đúng.", NotifyController.TypeNotify.Error);
            return;
        }

        // The loading overlay is hidden in the ChangePass branch of OnWebServiceResponse.
        UILayerController.Instance.ShowLoading();
        SendRequest.SendChangePassRequest(inputPass.text, inputPassNew.text, inputPassRe.text, inputOTP.text);
    }

    public void ButtonGetOTPClickListener()
    {
        LPopup.OpenPopupOTP(GetOTP);
    }
    #endregion

    #region ---------------**** EVENT LISTENER - TỔNG HỢP ****---------------
    /// <summary>
    /// Callback from the OTP confirmation popup. A negative answer does nothing.
    /// </summary>
    void GetOTP(bool isOK)
    {
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetOTPRequest(TypeOTP.ChangePass, 0d);
        }
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.ChangePass:
                UILayerController.Instance.HideLoading();
                // Only error 0 counts as success. Any other value leaves the dialog open, with
                // loading hidden and no message from this code.
                WSBaseResponse wsBaseResponse = JsonUtility.FromJson<WSBaseResponse>(baseData);
                if (wsBaseResponse.error == 0)
                {
                    if (!isForceChangePass)
                    {
                        // Saved credentials are updated to the new password only on a voluntary
                        // change.
                        Database.Instance.SavelLocalUser(Database.Instance.UserInfo().username, inputPassNew.text);
                    }
                    Close();
                    if (isForceChangePass)
                    {
                        LPopup.OpenPopup("THÔNG BÁO", "Đổi mật khẩu thành công! Xin vui lòng đăng nhập lại!", true);
                    }
                    else
                    {
                        LPopup.OpenPopup("THÔNG BÁO", "Đổi mật khẩu thành công.", true);
                    }
                }
                break;
            case WebServiceCode.Code.GetOTP:
                // The GetOTP reply carries the message to show in its base data.
                WSBaseResponse wsBaseOtp = JsonUtility.FromJson<WSBaseResponse>(baseData);
                if (wsBaseOtp.error == 0)
                {
                    UILayerController.Instance.HideLoading();
                    LPopup.OpenPopup("THÔNG BÁO", wsBaseOtp.message, true);
                }
                break;
        }
    }
    #endregion
}
