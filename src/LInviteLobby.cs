/*
 * Shows an invitation received in the lobby, with a countdown that closes it when it runs out.
 * Joining goes through LLobby.JoinRoom only when the player's coin covers the invite's minimum. A
 * toggle saves a preference not to be invited.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LInviteLobby : UILayer
{
    public Image imgAvt;
    public Text txtName;
    public Text txtNameRoom;
    public Text txtRoomId;
    public Text txtRoomBet;
    public Text txtRoomType;
    public Text txtRoomMess;
    public Text txtCoolDown;

    Sfs2X.Entities.Room room;

    InviteInLobby currInv;

    int coolDown;

    LLobby layer;

    public Toggle cantInviteToggle;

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
    }

    public void ButtonJoinRoomClickListener()
    {
        Close();
        // Closes first in both cases, so a failed money check shows its popup without this layer.
        if (Database.Instance.UserInfo().coin >= currInv.GetMinMoney())
        {
            layer.JoinRoom(currInv.roomId, currInv.roomPass);
        }
        else
        {
            LPopup.OpenPopupKhongDuTienToJoinRoom(currInv.GetMinMoney());
        }

    }

    public void ButtonCloseClickListener()
    {
        StopCoroutine(CoolDown());
        Close();
    }

    public void ToggleCantInvite()
    {
        Database.Instance.SaveCantInvite(cantInviteToggle.isOn);
    }

    public void Init(LLobby layer, InviteInLobby invite, int cooldown, Sfs2X.Entities.Room room)
    {
        this.layer = layer;
        currInv = invite;
        this.room = room;

        // Reset to off for each new invite.
        cantInviteToggle.isOn = false;
        LoadData(invite, cooldown);

    }

    void LoadData(InviteInLobby invite, int cooldown)
    {
        StartCoroutine(Common.LoadImageFromURL(imgAvt, invite.avatar, 0.5f));
        txtName.text = invite.displayName;
        txtNameRoom.text = "Tên phòng: " + invite.roomName;
        txtRoomId.text = "Số phòng: " + invite.roomId;
        txtRoomBet.text = "Mức cược: " + invite.roomBet;
        txtRoomType.text = "Kiểu chơi: " + invite.gameType;
        txtRoomMess.text = "Tin nhắn: " +  invite.message;

        coolDown = cooldown;
        txtCoolDown.text = cooldown.ToString();
        StartCoroutine(CoolDown());
    }

    IEnumerator CoolDown()
    {
        // Decrements before waiting: a cooldown of 3 shows 3, then 2 and 1 a second apart, and the
        // layer closes about three seconds after it opens.
        coolDown--;
        yield return new WaitForSeconds(1f);
        if (coolDown >= 1)
        {
            txtCoolDown.text = coolDown.ToString();
            // Each tick starts a new coroutine for the next second instead of looping.
            StartCoroutine(CoolDown());
        }
        else
        {
            ButtonCloseClickListener();
        }
    }
}
