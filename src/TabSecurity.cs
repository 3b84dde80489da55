/*
 * Drives a security panel with four tabs chosen by TypeUpdate: phone update, display-name change
 * (the EMAIL tab), login OTP registration and per-game locks. Init and ButtonChangeTab both go
 * through SelectTab, which calls LoadData only when the tab actually changes. LoadData restyles
 * the tab buttons, shows the matching group and fills it from the MUserLogin stored by Init. The
 * button handlers check their input, show loading and send requests through SendRequest. The
 * lock-game tab mirrors dataGameLocks into UITabSecurityListGame lists, and toggleCache stops
 * toggle events from re-entering while states are set in code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TabSecurity : MonoBehaviour
{
    /// <summary>
    /// The values double as indices into imgButton and txtButton in LoadData, so those lists must
    /// follow this order. None marks that no tab is shown.
    /// </summary>
    public enum TypeUpdate
    {
        None = -1,
        PHONE,
        EMAIL,
        OTP_LOGIN,
        LOCK_GAME,
    }

    public TypeUpdate typeUpdate;
    public InputField inpPhone;
    public InputField inpMail;
    public InputField inpOTP;
    public InputField inpOTPLogin;
    public InputField inpOTPLockGame;
    public Sprite[] sprButton;
    public List<Button> imgButton;
    public List<Text> txtButton;
    /// <summary>
    /// Set by Init and read by LoadData and ButtonChangeCapchaListener, so Init must run before
    /// either of them.
    /// </summary>
    private MUserLogin mData;
    public GameObject gOTP;
    public GameObject btUpdate;
    public GameObject btUpdateName;
    public GameObject gUpdatePhone;
    public GameObject gUpdateName;
    public GameObject gUpdateLogin;
    public GameObject gUpdateLockGame;
    public Text statusLogin;
    public Text btNameOTPLogin;


    /***
     *
     * Vuot Lock Game
     * */

    public Toggle toggleLockAll;
    public List<UITabSecurityListGame> uiListGames;

    /// <summary>
    /// Cached category list. LoadData requests it from the server only while it is null or empty.
    /// </summary>
    public List<WSGetListTypeGameLockResponse> dataGameLocks;
    /// <summary>
    /// Non-null while toggle states are being set in code. OnToggleLockValueChange returns at once
    /// during that time, so those writes don't cascade.
    /// </summary>
    private Toggle toggleCache;

    private void OnDisable()
    {
        // Resetting to None makes the next Init run LoadData even when it reopens the same tab,
        // because SelectTab skips an unchanged tab.
        typeUpdate = TypeUpdate.None;
    }

    public void ButtonUpdateSDTListener()
    {
        // The EMAIL tab edits the display name, so inpMail is checked and sent as a name change,
        // not as an email.
        if (typeUpdate == TypeUpdate.EMAIL)
        {
            if (string.IsNullOrEmpty(inpMail.text))
            {
                LPopup.OpenPopup("THÔNG BÁO", "Không được bỏ trống thông tin.", true);
                return;
            }

            // Rejects a name that equals the currently stored displayName.
            if (inpMail.text.Equals(Database.Instance.UserInfo().displayName))
            {
                LPopup.OpenPopup("THÔNG BÁO", "Tên nhân vật không được trùng với tên tài khoản.", true);
                return;
            }

            UILayerController.Instance.ShowLoading();
            SendRequest.SendChangeNameRequest(inpMail.text);
        }
        else
        {
            // A phone update needs both an OTP and a number, and the OTP is checked first.
            if (string.IsNullOrEmpty(inpOTP.text))
            {
                LPopup.OpenPopup("THÔNG BÁO", "Vui lòng nhập mã OTP.", true);
                return;
            }

            if (string.IsNullOrEmpty(inpPhone.text))
            {
                LPopup.OpenPopup("THÔNG BÁO", "Không được bỏ trống thông tin.", true);
                return;
            }

            UILayerController.Instance.ShowLoading();
            SendRequest.SendUpdatePhoneRequest(inpPhone.text, inpOTP.text);
        }
    }

    public void ButtonChangeCapchaListener()
    {
        if (typeUpdate == TypeUpdate.EMAIL)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Tính năng này đang được cập nhập!!!", true);
        }
        else
        {
            // With no phone on record, the typed number is sent for verification. Otherwise an OTP
            // for the stored number is requested.
            if (string.IsNullOrEmpty(mData.phone))
            {
                if (string.IsNullOrEmpty(inpPhone.text))
                {
                    LPopup.OpenPopup("THÔNG BÁO", "Cần nhập số điện thoại.", true);
                    return;
                }

                SendRequest.SendVerifyPhoneRequest(inpPhone.text);
            }
            else
            {
                SendRequest.SendGetOTPRequest(TypeOTP.VerifyPhoneNumber, 0);
            }
        }
    }

    public void ButtonUpdateLockGameListener()
    {
        UILayerController.Instance.ShowLoading();
        // Builds copies that carry each toggle's current state, from visible lists only.
        // GetNewData leaves item data unchanged, so local state is written only by SaveLockGame.
        List<WSGetListGameLockResponseItem> lockItems = new List<WSGetListGameLockResponseItem>();
        for (int i = 0; i < uiListGames.Count; i++)
        {
            if (uiListGames[i].gameObject.activeSelf)
            {
                foreach (UITabSecurityGameItem item in uiListGames[i].uiGameItems)
                {
                    lockItems.Add(item.GetNewData());
                }
            }
        }

        // The OTP field text is sent with the list as it stands.
        SendRequest.SendUpdateListGameLock(lockItems, inpOTPLockGame.text);
    }

    /// <summary>
    /// Callback for the OTP popup; a false result does nothing.
    /// </summary>
    void GetOTP(bool isOK)
    { 
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetOTPRequest(TypeOTP.RegisterSecurity, 1000);
        }
    }

    public void ButtonChangeTab(int idx)
    {
        // idx is cast directly, so 0 is PHONE, 1 EMAIL, 2 OTP_LOGIN and 3 LOCK_GAME.
        SelectTab((TypeUpdate)idx);
    }

    public void InputEvent()
    {
        // Switches the field back to numeric input, undoing the Standard type that LoadData sets
        // so the starred number can be shown.
        inpPhone.contentType = InputField.ContentType.IntegerNumber;
    }

    public void ButtonUpdateLoginOTP()
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendSecurityOTPRequest(inpOTPLogin.text);
    }

    public void ButtonGetOTP()
    {
        LPopup.OpenPopupOTP(GetOTP);
    }

    public void Init(TypeUpdate typeUpdate, MUserLogin mData)
    {
        this.mData = mData;
        SelectTab(typeUpdate);
        gameObject.SetActive(true);
    }

    public void SelectTab(TypeUpdate typeUpdate)
    {
        if (this.typeUpdate == typeUpdate)
            return;
        this.typeUpdate = typeUpdate;
        LoadData();
    }

    void LoadData()
    {
        // Every tab button gets sprButton[0] and white text, then the selected one gets
        // sprButton[1] and black text. typeUpdate must not be None here, because -1 is not a valid
        // index into these lists.
        imgButton.ForEach(a => a.image.sprite = sprButton[0]);
        txtButton.ForEach(a => a.color = Color.white);

        imgButton[(int)typeUpdate].image.sprite = sprButton[1];
        txtButton[(int)typeUpdate].color = Color.black;

        // Exactly one group is active, the one that matches the selected tab.
        gUpdateLogin.SetActive(typeUpdate == TypeUpdate.OTP_LOGIN);
        gUpdateName.SetActive(typeUpdate == TypeUpdate.EMAIL);
        gUpdatePhone.SetActive(typeUpdate == TypeUpdate.PHONE);
        gUpdateLockGame.SetActive(typeUpdate == TypeUpdate.LOCK_GAME);

        switch (typeUpdate)
        {
            case TypeUpdate.EMAIL:
                inpMail.text = mData.displayName;
                // The rename button is shown only while displayName still equals username.
                btUpdateName.SetActive(mData.displayName.Equals(mData.username));
                break;

            case TypeUpdate.PHONE:
                // The Standard content type lets the starred number display. With no phone the
                // field is empty, and LoadButton(true) shows the OTP and update controls.
                inpPhone.contentType = InputField.ContentType.Standard;
                inpPhone.text = string.IsNullOrEmpty(mData.phone) ? string.Empty : Common.ConvertStringStar(mData.phone, 4, 4);
                LoadButton(string.IsNullOrEmpty(inpPhone.text));
                break;

            case TypeUpdate.OTP_LOGIN:
                UpdateStatus();
                break;


            /*****
             *
             * 
             * Vuot Lock Game
             * 
             * */
            case TypeUpdate.LOCK_GAME:
               
                if(dataGameLocks==null||dataGameLocks.Count==0)
                {
                    UILayerController.Instance.ShowLoading();
                    SendRequest.SendGetListGameLock();
                }
                else
                {
                    UpdateLockGame();
                }
                break; 
                
                
        }
    }

    public void LoadButton(bool isActive)
    {
        gOTP.SetActive(isActive);
        btUpdate.SetActive(isActive);
    }

    public void UpdateStatus()
    {
        inpOTPLogin.text = string.Empty;
        // twoFactor picks both the status text and its color. The button label switches between
        // registering and cancelling.
        statusLogin.text = "Trạng thái: " + Common.FillColorString((Database.Instance.UserInfo().twoFactor ? "Đã kích hoạt bảo mật" : "Chưa kích hoạt bảo mật"), (Database.Instance.UserInfo().twoFactor) ? Common.HEX_YELLOW_DARK : Common.HEX_RED_LIGHT_2);
        btNameOTPLogin.text = (Database.Instance.UserInfo().twoFactor ? "HỦY ĐĂNG KÝ" : "ĐĂNG KÝ");
    }



    /***
     *
     *
     * Vuot Lock Game
     * 
     * */

    public void UpdateLockGame()
    {
        // Setting the guard to a non-null toggle keeps the isOn writes below from running the
        // OnToggleLockValueChange logic.
        toggleCache = toggleLockAll;
        bool allOn = true;
        // Lists beyond dataGameLocks.Count are hidden. The master toggle ends on only if every
        // shown list's toggleAll is on, so it is also on when no list is shown.
        for (int i = 0; i < uiListGames.Count; i++)
        {
            if (i < dataGameLocks.Count)
            {
                uiListGames[i].gameObject.SetActive(true);
                uiListGames[i].Init(dataGameLocks[i]);
                if(!uiListGames[i].toggleAll.isOn)
                {
                    allOn = false;
                }
            }
            else
            {
                uiListGames[i].gameObject.SetActive(false);
            }
        }
        toggleLockAll.isOn = allOn;
        toggleCache = null; 
    }

    public void OnToggleLockValueChange(Toggle changedToggle)
    {
        if (toggleCache != null)
        {
            return;
        }
        toggleCache = changedToggle;
        // For the master toggle, its state is pushed to every item in the visible lists, then each
        // list's toggleAll is recomputed.
        if (changedToggle.Equals(toggleLockAll))
        {
            for (int i = 0; i < uiListGames.Count; i++)
            {
                if (uiListGames[i].gameObject.activeSelf)
                {
                    foreach (UITabSecurityGameItem item in uiListGames[i].uiGameItems)
                    {
                        item.toggle.isOn = toggleLockAll.isOn;
                    }
                    uiListGames[i].ReloadToggle();
                }
            }
        }
        else
        {
            // Any other toggle is passed to every visible list. A list's own toggleAll pushes its
            // state to its items, and any other toggle makes the list recompute. The master toggle
            // is then on only if all visible lists are fully on.
            bool allOn = true;
            for (int i = 0; i < uiListGames.Count; i++)
            {
                if (uiListGames[i].gameObject.activeSelf)
                {
                    uiListGames[i].OnToggleAction(changedToggle);
                    if (!uiListGames[i].toggleAll.isOn)
                    {
                        allOn = false;
                    }
                }
            }
            toggleLockAll.isOn = allOn;
        }
        // Cleared so that later user changes are handled again.
        toggleCache = null;
    }

    /// <summary>
    /// Writes each visible item's toggle into its data and into Database through SaveData.
    /// </summary>
    public void SaveLockGame()
    {
        for (int i = 0; i < uiListGames.Count; i++)
        {
            if (uiListGames[i].gameObject.activeSelf)
            { 
                foreach (UITabSecurityGameItem item in uiListGames[i].uiGameItems)
                {
                    item.SaveData();
                }
            }
        }
    }
}
