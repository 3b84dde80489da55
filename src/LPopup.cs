using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup thông báo / xác nhận. Mỗi lần mở là một layer riêng (UILayerKey.LPopup), nên nhiều popup
/// có thể mở chồng lên nhau. callback nhận true khi bấm nút đồng ý, false khi bấm nút hủy; nút đóng
/// (X) chỉ đóng popup.
/// </summary>
public class LPopup : UILayer
{
    public Text txtTitle;
    public Text txtMessage;
    public Text txtButtonOk;
    public Text txtButtonCancel;
    public GameObject gButtonCancel;
    public GameObject gButtonClose;

    private Action<bool> callback;

    #region Static helpers
    /// <summary>
    /// Chỉ có nút đồng ý; isShowClose hiện thêm nút đóng.
    /// </summary>
    public static void OpenPopup(string title, string message, bool isShowClose)
    {
        Open(title, message, "ĐỒNG Ý", string.Empty, null, isShowClose);
    }

    /// <summary>
    /// Chỉ có nút đồng ý, không đóng được cách khác: callback(true) khi bấm.
    /// </summary>
    public static void OpenPopup(string title, string message, Action<bool> callback)
    {
        Open(title, message, "ĐỒNG Ý", string.Empty, callback, false);
    }

    /// <summary>
    /// Hỏi xác nhận: nút đồng ý và nút hủy.
    /// </summary>
    public static void OpenPopup(string title, string message, Action<bool> callback, bool isShowClose)
    {
        Open(title, message, "ĐỒNG Ý", "HỦY", callback, isShowClose);
    }

    /// <summary>
    /// Nhãn hai nút do người gọi đặt; nhãn hủy rỗng thì không có nút hủy.
    /// </summary>
    public static void OpenPopup(string title, string message, string textOk, string textCancel, Action<bool> callback)
    {
        Open(title, message, textOk, textCancel, callback, false);
    }

    public static void OpenPopup(string title, string message, string textOk, string textCancel, Action<bool> callback, bool isShowClose)
    {
        Open(title, message, textOk, textCancel, callback, isShowClose);
    }

    public static void OpenPopupTop(string title, string message)
    {
        Open(title, message, "ĐỒNG Ý", string.Empty, null, true);
    }

    /// <summary>
    /// Hỏi người chơi có muốn nhận mã OTP không. Khi đồng ý, người gọi tự đóng popup bằng
    /// HideLayer(UILayerKey.LPopup) rồi gửi yêu cầu lấy OTP.
    /// </summary>
    public static void OpenPopupOTP(Action<bool> callback)
    {
        Open("XÁC NHẬN OTP", "Mã OTP sẽ được gửi đến số điện thoại bạn đã đăng ký. Bạn có muốn nhận mã OTP không?", "NHẬN OTP", "HỦY", callback, true);
    }

    public static void OpenPopupLoiKetNoi()
    {
        Open("LỖI", "Lỗi kết nối! Xin vui lòng kiểm tra lại kết nối mạng và thử lại!", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupConnectionError(Action<bool> callback)
    {
        Open("LỖI", "Kết nối đến máy chủ bị lỗi! Xin vui lòng thử lại!", "ĐỒNG Ý", string.Empty, callback, false);
    }

    public static void OpenPopupDisconnect(Action<bool> callback)
    {
        Open("THÔNG BÁO", "Mất kết nối đến máy chủ! Xin vui lòng đăng nhập lại!", "ĐỒNG Ý", string.Empty, callback, false);
    }

    public static void OpenPopupOutRoom(Action<bool> callback)
    {
        Open("XÁC NHẬN", "Bạn có muốn rời khỏi phòng chơi không?", "ĐỒNG Ý", "HỦY", callback, false);
    }

    public static void OpenPopupBiDuoi()
    {
        Open("THÔNG BÁO", "Bạn đã bị chủ phòng mời ra khỏi phòng chơi!", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupKhongDuTien()
    {
        Open("THÔNG BÁO", "Bạn không đủ tiền để tiếp tục chơi!", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupKhongDuTienToJoinRoom(int money)
    {
        Open("THÔNG BÁO", "Bạn không đủ tiền để vào phòng! Cần tối thiểu " + Common.ConvertStringMoney((double)money) + " để vào phòng.", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupKhongDuTienToCreateRoom(long money)
    {
        Open("THÔNG BÁO", "Bạn không đủ tiền để tạo phòng! Cần tối thiểu " + Common.ConvertStringMoney((double)money) + " để tạo phòng.", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupKhongDuocCuocQuaMucCuoc()
    {
        Open("THÔNG BÁO", "Bạn không được đặt cược quá mức cược cho phép!", "ĐỒNG Ý", string.Empty, null, true);
    }

    public static void OpenPopupKickByNotEnoughMoney(int minBet)
    {
        Open("THÔNG BÁO", "Bạn đã bị mời ra khỏi phòng vì không đủ tiền! Cần tối thiểu " + Common.ConvertStringMoney((double)minBet) + " để chơi tiếp.", "ĐỒNG Ý", string.Empty, null, true);
    }

    private static LPopup Open(string title, string message, string textOk, string textCancel, Action<bool> callback, bool isShowClose)
    {
        LPopup popup = (LPopup)UILayerController.Instance.ShowLayer(UILayerKey.LPopup);
        popup.Init(title, message, textOk, textCancel, callback, isShowClose);
        return popup;
    }
    #endregion

    public void Init(string title, string message, string textOk, string textCancel, Action<bool> callback, bool isShowClose)
    {
        this.callback = callback;
        txtTitle.text = title;
        txtMessage.text = message;
        txtButtonOk.text = textOk;

        bool isShowCancel = !string.IsNullOrEmpty(textCancel);
        txtButtonCancel.text = textCancel;
        txtButtonCancel.gameObject.SetActive(isShowCancel);
        gButtonCancel.SetActive(isShowCancel);
        gButtonClose.SetActive(isShowClose);
    }

    public override void HideLayer()
    {
        base.HideLayer();
        callback = null;
    }

    #region Button listener
    public void ButtonOkClickListener()
    {
        Answer(true);
    }

    public void ButtonCancelClickListener()
    {
        Answer(false);
    }

    public void ButtonCloseClickListener()
    {
        callback = null;
        Close();
    }

    /// <summary>
    /// callback chạy trước, khi popup còn mở (callback có thể tự đóng nó, như popup OTP); sau đó
    /// popup đóng nếu vẫn còn hiện.
    /// </summary>
    private void Answer(bool isOk)
    {
        Action<bool> action = callback;
        callback = null;
        if (action != null)
        {
            action(isOk);
        }
        if (UILayerController.Instance.ShowingLayers.Contains(this))
        {
            Close();
        }
    }
    #endregion
}
