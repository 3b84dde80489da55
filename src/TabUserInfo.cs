/*
 * Fills a user profile tab from MUserLogin and local settings, and handles avatar change, cache
 * clearing and the settings toggles. Changing the avatar takes two steps. OnImageLoad, subscribed
 * only while the tab is enabled, keeps the picked image and sends it. ChangeAvatarSuccess later
 * applies it to this tab, the main game and the lobby. The update buttons switch LUserInfo to its
 * security tab and hand it the stored MUserLogin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabUserInfo : MonoBehaviour
{
    public Toggle toggleInvite;
    public GameObject gtoggleInvite;
    public Toggle toggleMusic;
    public GameObject gtoggleMusic;
    public Toggle toggleQuantity;
    public GameObject gtoggleQuantity;
    public GameObject gButtonUpdateSdt;
    public GameObject gButtonUpdateName;

    public Text txtUserName;
    public Text txtUserID;
    public Text txtMoney;
    public Text txtSDT;
    public Text txtEmail;
    public Text txtLevel;

    public Image imgAvt;

    public Text txtButtonEmail;
    public Text txtButtonSDT;

    private MUserLogin mData;
    private Sprite newAvatar;

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so the handler is attached only while the tab
        // is enabled.
        PickerEventListener.onImageLoad += OnImageLoad;
    }

    private void OnDisable()
    {
        PickerEventListener.onImageLoad -= OnImageLoad;
    }

    private void OnImageLoad(string imgPath, Texture2D tex)
    {
        UILayerController.Instance.ShowLoading();
        // The sprite is held until ChangeAvatarSuccess; nothing on screen changes here.
        newAvatar = Common.ConvertTexture2Sprite(tex);
        SendRequest.SendChangeAvatarRequest(tex);
    }

    public void ChangeAvatarSuccess()
    {
        Common.avatar = newAvatar;
        imgAvt.sprite = Common.avatar;
        LMainGame mainGame = UILayerController.Instance.GetLayer<LMainGame>();
        mainGame.imgAvatar.sprite = Common.avatar;
        LLobby lobby = UILayerController.Instance.GetLayer<LLobby>();
        // LLobby may be absent, so only that layer is null-checked.
        if (lobby != null)
            lobby.imgAvt.sprite = Common.avatar;
    }

    public void ButtonUpdateListener(int idx)
    {
        LUserInfo userInfo = UILayerController.Instance.GetLayer<LUserInfo>();
        userInfo.ReloadData();
        // The tab is switched before Init, so the security panel opens on the TypeUpdate cast from
        // idx.
        userInfo.currentTab = LUserInfo.Tab.Security;
        userInfo.ChangeStatusButton();
        userInfo.tabSecurity.Init((TabSecurity.TypeUpdate)idx, mData);
    }

    public void ButtonChangePasswordListener()
    {
        UILayerController.Instance.ShowLayer(UILayerKey.LChangePass);
    }

    public void ButtonChangeAvtClickListener()
    {
        ImageVideoContactPicker.AndroidPicker.BrowseImage(false, 1, 1);
    }

    public void ButtonClearCacheClickListener()
    {
        LPopup.OpenPopup("HƯỚNG DẪN", "Xóa tất cả trò chơi đã tải về máy. Ví dụ như trò chơi: " + "'Slot Võ Lâm, Slot Hoa Quả,...'. " + "Bạn có chắc chắn không?", (bool isOk) =>
          {
              if (isOk)
              {
                  // Game layers are removed before the asset bundle cache is cleared.
                  UILayerController.Instance.RemoveLayerGame();
                  AssetbundlesManager.Instance.ClearCache();
                  LPopup.OpenPopup("THÔNG BÁO", "Xóa Cache thành công!", true);
              }
          }, true);
    }

    public void ToggleCantInvite()
    {
        Database.Instance.SaveCantInvite(toggleInvite.isOn);
    }

    public void ToggleSound()
    {
        // The setting is stored inverted: the toggle on means sound on and is saved as the negated
        // off flag. Quality works the same way.
        Database.Instance.SaveMusic(!toggleMusic.isOn);
    }

    public void ToggleHighQuantity()
    {
        Database.Instance.SettingHighQuantity(!toggleQuantity.isOn);
    }

    public void Init(MUserLogin mData)
    {
        this.mData = mData;
        imgAvt.sprite = Common.avatar;
        txtUserName.text = mData.displayName;
        txtUserID.text = mData.uid;
        txtMoney.text = Common.ConvertStringMoney(mData.coin);
        txtSDT.text = string.IsNullOrEmpty(mData.phone) ? "CHỜ CẬP NHẬT" : Common.ConvertStringStar(mData.phone, 4, 4);
        txtEmail.text = Common.ConvertStringStar(mData.username, 2, 4);   
        // The rename button is shown only while displayName still equals username.
        gButtonUpdateName.SetActive(mData.displayName.Equals(mData.username)); 
        txtLevel.text = "Cấp độ: " + mData.GetVip();
        toggleInvite.isOn = Database.Instance.dLocal.dLocalModel.cantInvite;
        toggleMusic.isOn = !Database.Instance.dLocal.dLocalModel.isOffSound;
        toggleQuantity.isOn = !Database.Instance.dLocal.dLocalModel.isLowQuantity;
        ReloadButton();
        gameObject.SetActive(true);
    }

    public void ReloadButton()
    {
        // The update-phone button is shown only when no phone is on record.
        gButtonUpdateSdt.SetActive(string.IsNullOrEmpty(mData.phone));
    }
}
