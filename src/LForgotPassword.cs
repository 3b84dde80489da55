/*
 * Runs a two-step password reset against the web service. Step 1 sends the account and phone to
 * request an OTP, and a successful reply stores the user id and moves to step 2. Step 2 sends the
 * new password, its repeat, that id and the OTP. ShowLayer resets to step 1 and subscribes to
 * responses, and BeforeHideLayer removes that subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LForgotPassword : UILayer
{
    public GameObject gStep1;
    public GameObject gStep2;
    public Text txtButton;
    /// <summary>
    /// 1 shows the account form and 2 the password form; LoadStep and ButtonAcceptClickListener
    /// both read it.
    /// </summary>
    int step = 1;

    public InputField inputAccount;
    public InputField inputPhone;

    public InputField inputPass;
    public InputField inputRePass;
    public InputField inputOTP;

    /// <summary>
    /// Step 2 is reached only after this is set, so its UserId is available when the reset request
    /// is sent.
    /// </summary>
    MGetOTPForgotPass mData;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        Init();

        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;        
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

    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.OTPForgotPass:
                // The loading indicator is hidden for either code whatever the error; on a
                // non-zero error the layer stays on its current step.
                UILayerController.Instance.HideLoading();
                var baseResOtp = JsonUtility.FromJson<WSBaseResponse>(baseData);
                if (baseResOtp.error == 0)
                {
                    mData = JsonUtility.FromJson<MGetOTPForgotPass>(data);
                    step = 2;
                    LoadStep();
                }
                break;
            case WebServiceCode.Code.ForgotPass:
                UILayerController.Instance.HideLoading();
                var baseRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                if (baseRes.error == 0)
                {
                    // The server's message is shown as is, and the layer closes only on success.
                    LPopup.OpenPopup("THÔNG BÁO", baseRes.message, true);
                    Close();
                }
                break;
            default:
                break;
        }
    }
    
    public void ButtonAcceptClickListener()
    {
        // Ignores presses unless this layer is the current one.
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LForgotPassword))
            return;

        if (step == 1)
        {
            if (String.IsNullOrEmpty(inputAccount.text) || String.IsNullOrEmpty(inputPhone.text))
            {
                NotifyController.Instance.Init("Chưa nhập đủ thông tin!", NotifyController.TypeNotify.Error);
                return;
            }

            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetOTPForgotPass(inputAccount.text, inputPhone.text);
        }
        else
        {
            if (String.IsNullOrEmpty(inputPass.text) || String.IsNullOrEmpty(inputRePass.text) ||
                String.IsNullOrEmpty(inputOTP.text))
            {
                NotifyController.Instance.Init("Chưa nhập đủ thông tin!", NotifyController.TypeNotify.Error);
                return;
            }

            // The two fields must match exactly, and the server still receives both.
            if (!inputPass.text.Equals(inputRePass.text))
            {
                NotifyController.Instance.Init("'Nhập lại mật khẩu' không đúng!", NotifyController.TypeNotify.Error);
                return;
            }

            UILayerController.Instance.ShowLoading();
            SendRequest.SendForgotPassRequest(inputPass.text, inputRePass.text, mData.UserId, inputOTP.text);
        }
    }

    public void Init()
    {
        step = 1;
        LoadStep();
    }

    void LoadStep()
    {
        gStep1.SetActive(step == 1);
        gStep2.SetActive(step == 2);
        txtButton.text = step == 1 ? "TIẾP TỤC" : "ĐỒNG Ý";
    }
}
