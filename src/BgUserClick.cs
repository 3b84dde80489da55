/*
 * Drives the popup panel for a seat's player info. Init stores that player's data, room and avatar
 * image, moves the panel to a given position, and enables the kick button only when the local
 * seat's uiUser is captain. The info button opens the user-info layer with the stored avatar and
 * data. The kick button finds the active game's layer, checks captain status again, asks for
 * confirmation, and on OK sends the kick through that layer. Init must run before either button,
 * because both read userPlayingInfo.
 */
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

public class BgUserClick : MonoBehaviour
{
    public XOButton btnKick;
    public IPlayerInGame uiUser;

    [HideInInspector]
    public UserPlayingInfo userPlayingInfo;
    [HideInInspector]
    public UILayerSmartfox layer;
    Room room;
    [HideInInspector]
    public LPopup lPopup;

    Image avt;
    public void Init(Vector3 pos, UserPlayingInfo userPlayingInfo, Room room, Image avt)
    {
        lPopup = null;
        this.userPlayingInfo = userPlayingInfo;
        this.room = room;
        this.avt = avt;

        // A null uiUser leaves the kick button disabled, the same as a player who is not captain.
        btnKick.XOInteractable = uiUser != null && uiUser.isCaptain;
        gameObject.SetActive(true);
        gameObject.transform.localPosition = pos;
    }

    public void ButtonInfoClickListener()
    {
        LUserPlayingInfo l = (LUserPlayingInfo)UILayerController.Instance.ShowLayer(UILayerKey.LUserPlayingInfo);
        l.Init(avt, userPlayingInfo);
    }

    public void ButtonKickClickListener()
    {
        // Each branch stores the current game's layer in layer so the confirmation callback can
        // send the kick through it. It also returns without opening a popup when the local player
        // is not captain in that layer.
        if (Database.Instance.IsCurrentGame(ESGameCode.SamLoc))
        {
            LGameSam l = UILayerController.Instance.GetLayer<LGameSam>();
            layer =l;
            if(!l.uiUser.isCaptain){
                return;
            }
        }
        else if (Database.Instance.IsCurrentGame(ESGameCode.TienLenMienNam) || Database.Instance.IsCurrentGame(ESGameCode.TienLen123))
        {
            LGameTLMN l = UILayerController.Instance.GetLayer<LGameTLMN>();
            layer = l;
            if (!l.uiUser.isCaptain)
            {
                return;
            }
        }
        else if (Database.Instance.IsCurrentGame(ESGameCode.Binh))
        {
            LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
            layer = l;
             if(!l.uiUser.isCaptain){
                return;
            }
        }
        // The popup calls KickUserClick with the player's choice. The message shows displayName in
        // yellow, but the request later uses userName.
        LPopup.OpenPopup("Xác nhận", "Bạn có muốn đuổi " + Common.FillColorString(userPlayingInfo.displayName,Common.HEX_YELLOW) + " ra khỏi phòng chơi không?",KickUserClick, true);
    }

    public void ButtonOKClickListener()
    {

    }

    public void ButtonCloseClickListener()
    {
        this.gameObject.SetActive(false);
    }

    private void KickUserClick(bool isOk)
    {
        lPopup = null;
        if (isOk)
        {
            // The kick request is keyed by userName. The panel hides only after a confirmed kick,
            // and cancelling leaves it open.
            layer.SFSSendKickUserRequest(userPlayingInfo.userName);
            this.gameObject.SetActive(false);
        }
    }
}
