/*
 * Draws one user row in the LInviteGame list and toggles that user's place in the layer's shared
 * userInvitee list.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class UILInviteGame : MonoBehaviour
{
    public Image imgAvt;
    public Text txtName;
    public Text txtCoin;

    User data;

    LInviteGame linvite;

    public GameObject gLight;
    bool isChoose;

    private void Load(int idx)
    {
        linvite = UILayerController.Instance.GetLayer<LInviteGame>();

        if (linvite == null)
            return;

        // The row's index points into the layer's userLobby, and its highlight is restored from
        // userInvitee so a reused row shows the current selection.
        data = linvite.userLobby[idx];

        if (linvite.userInvitee != null)
        {
            isChoose = linvite.userInvitee.Contains(data);
        }
        else
        {
            isChoose = false;
        }

        gLight.SetActive(isChoose);

        UserPlayingInfo info = new UserPlayingInfo((SFSUser)data);

        txtName.text = Common.ConvertEllipseText(info.displayName, 10);
        // Balances under 10,000,000 are shown in full; larger ones use the shortened money string.
        txtCoin.text = info.coin < 10000000 ? Common.ConvertStringMoney(info.coin) : Common.ConvertSubMoneyString(info.coin, 4, true);
        // A recycled row drops the download of the user it showed before.
        StopAllCoroutines();
        StartCoroutine(Common.LoadImageFromURL(imgAvt, info.avatar, 0.6f));
    }

    public void ButtonInviteClickListener()
    {
        SetChoose(!isChoose);
    }

    /// <summary>
    /// Needs Load to have set linvite and data first; the Contains checks keep the list free of
    /// duplicates.
    /// </summary>
    public void SetChoose(bool choose)
    {
        isChoose = choose;
        gLight.SetActive(isChoose);
        if (isChoose)
        {
            if (!linvite.userInvitee.Contains(data))
                linvite.userInvitee.Add(data);
        }
        else
        {
            if (linvite.userInvitee.Contains(data))
                linvite.userInvitee.Remove(data);
        }
    }
}
