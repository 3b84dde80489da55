/*
 * Popup for redeeming a card product with an OTP. Init must run first, because it stores the
 * product that both requests read. The OTP button opens an OTP popup; if that popup is confirmed,
 * GetOTP hides it, shows loading and asks the server for a withdrawal OTP for the product price.
 * The reward button sends the product id with the typed OTP and then closes this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LPopUpDoiThuong : UILayer
{
    [Space(20)]
    public Text txtInfo;
    public Text txtDes;
    public InputField inputOTP;

    MCardProduct mdata;
    public override void StartLayer()
    {
        base.StartLayer();
    }
    public override void ShowLayer()
    {
        base.ShowLayer();
    }
    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }
    public override void EnableLayer(){ base.EnableLayer(); }
    public override void DisableLayer() { base.DisableLayer();}
    public override void HideLayer(){ base.HideLayer(); }

    public void BtOTPClickListener()
    {
        LPopup.OpenPopupOTP(GetOTP);
    }

    public void BtRewardClickListener()
    {
        // An empty OTP field only shows a notice. No request is sent and the popup stays open.
        if (string.IsNullOrEmpty(inputOTP.text))
        {
            LPopup.OpenPopup("THÔNG BÁO", "Chưa nhập mã OTP", true);
            return;
        }
        UILayerController.Instance.ShowLoading();
        SendRequest.SendRewardRequest(mdata.ProductID, inputOTP.text);
        Close();
    }

    public void GetOTP(bool isOK)
    {
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetOTPRequest(TypeOTP.Widthdrawl, mdata.ProductPrice);
        }
    }

    public void Init(MCardProduct data)
    {
        mdata = data;
        txtDes.text = Common.otp;
        txtInfo.text = "Đổi thẻ "+ Common.FillColorString(data.ProductName, Common.HEX_GREEN_LIGHT) +" VNĐ với " + Common.FillColorString(Common.ConvertStringMoney(data.ProductOriginalPrice), Common.HEX_YELLOW) + " GO";
    }
}
