/*
 * Row of the in-game player list. Load casts its argument to UserPlayingInfo, shows the name and
 * coin, and loads the avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILPlayerInGameItem : MonoBehaviour
{
    public Image imgAvt;
    public Text txtName;
    public Text txtCoin;
    UserPlayingInfo data;

    void Load(object obj)
    {
        data = (UserPlayingInfo)obj;
        txtName.text = data.displayName;
        // Amounts below 10,000,000 use the full money format; larger ones use the shortened
        // format.
        txtCoin.text = data.coin < 10000000 ? Common.ConvertStringMoney(data.coin) : Common.ConvertSubMoneyString(data.coin);
        StartCoroutine(Common.LoadImageFromURL(imgAvt, data.avatar, 0.6f));
    }
}
