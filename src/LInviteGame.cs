/*
 * Lets the player pick users from the lobby and invite them to the current game room. Init stores
 * the lobby list and shows either the empty state or a scroll list with one row per user. The rows
 * (UILInviteGame) read userLobby and add or remove entries in the shared userInvitee list. The
 * invite button sends that list through the Smartfox layer.
 */
using Facebook.Unity;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LInviteGame : UILayer
{
    public LoopVerticalScrollRect scroll;
    public Toggle toggleSelectAll;
    public GameObject gNone;

    public GameObject gBtMoiChoi;
    public GameObject gMoiAll;
    public List<User> userLobby;

    public UserPlayingInfo userInviter;
    public ESRoomDetail esRoomDetail;

    Room gameRoom;
    UILayerSmartfox layer;

    public List<User> userInvitee;

    public override void StartLayer()
    {
        base.StartLayer();

        // Created once in StartLayer and emptied on each show.
        userInvitee = new List<User>();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        toggleSelectAll.isOn = false;
        userInvitee.Clear();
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

    public void ButtonInviteClickListener()
    {
        layer.SFSSendInviteUserToPlayRequest(userInvitee, "Làm ván giải trí nào!", userInviter, esRoomDetail);

        Close();
    }

    public void Init(UILayerSmartfox layer, List<User> userLobby, UserPlayingInfo userInfo, Room gameRoom, ESRoomDetail esRoomDetail)
    {
        this.layer = layer;
        this.esRoomDetail = esRoomDetail;

        this.userLobby = userLobby;
        this.userInviter = userInfo;
        this.gameRoom = gameRoom;

        // A null or empty list hides both invite controls, so no invite can be sent without users.
        if (userLobby == null || userLobby.Count <= 0)
        {
            gNone.SetActive(true);
            gMoiAll.SetActive(false);
            gBtMoiChoi.SetActive(false);
        }
        else
        {
            gNone.SetActive(false);
            gMoiAll.SetActive(true);
            gBtMoiChoi.SetActive(true);

            // Rows build from the shared lists, so userLobby must be set before this call.
            scroll.Load(userLobby.Count);
        }
    }

    public void OnToggleSelectedAll()
    {
        if (toggleSelectAll.isOn)
        {
            userInvitee.Clear();

            foreach (var user in userLobby)
            {
                userInvitee.Add(user);
            }
        }
        else
        {
            userInvitee.Clear();
        }

        // Only rows currently under the scroll content are updated; rows loaded later take their
        // state from userInvitee. SetChoose skips users already in the list, so no duplicates
        // arise.
        for (int i = 0; i < scroll.content.childCount; i++)
        {
            UILInviteGame item = scroll.content.GetChild(i).GetComponent<UILInviteGame>();
            item.SetChoose(toggleSelectAll.isOn);
        }
    }
}
