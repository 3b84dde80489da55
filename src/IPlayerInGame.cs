/*
 * Serves as the base for a player's seat at the table. It holds references to the avatar, status,
 * name, coin, captain mark, chat and info popup, plus the seat's state flags. Money changes go
 * through DegreeMoney, which updates the stored UserPlayingInfo, redraws the coin text and plays
 * the change animation. UpdateUserInfo applies only updates newer than the stored one. ClearUI
 * calls the overridable ResetPlayer, then returns the seat to an empty, hidden state.
 */
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

public class IPlayerInGame : MonoBehaviour
{
    [Space(10)]
    public TextDegree uiTDCoin;
    public ChatClient uiChatClient;
    public BgUserClick uiUserInfo;

    [Space(10)]
    public Image imgAvatar;
    public Image imgStatus;
    public Image imgBorderRank;

    [Space(10)]
    public Text txtUserName;
    public Text txtUserLevel;
    public Text txtCoin;

    [Space(10)]
    public GameObject gCaptain;
    public GameObject gDivice;

    [Space(10)]
    public Vector3 posShowInfo;

    /// <summary>
    /// BgUserClick reads this flag to decide whether the kick button is enabled.
    /// </summary>
    public bool isCaptain = false;
    public bool isReady = false;
    public bool isPlaying = false;
    public UserPlayingInfo userInfo;
    public Room room;

    public void SetStatus(string status)
    {
        if (imgStatus == null)
        {
            return;
        }
        // A null or empty status hides the status image instead of loading a sprite.
        if (string.IsNullOrEmpty(status))
        {
            this.imgStatus.gameObject.SetActive(false);
            return;
        }
        this.imgStatus.sprite = SpriteController.Instance.GetSpriteStatusByName(status);
        this.imgStatus.SetNativeSize();
        Vector2 sizeSprite = imgStatus.rectTransform.sizeDelta;
        Vector2 pivotSprite = this.imgStatus.sprite.pivot;
        // SetNativeSize gives the rect the sprite's size, and dividing the sprite's pixel pivot by
        // that size gives a normalized pivot. A 100x40 status with pivot (50,0) becomes (0.5,0),
        // so the zero position lines up with the sprite's own pivot.
        Vector2 pivotSet = new Vector2(pivotSprite.x / sizeSprite.x, pivotSprite.y / sizeSprite.y);
        this.imgStatus.rectTransform.pivot = pivotSet;
        this.imgStatus.transform.localPosition = Vector3.zero;
        this.imgStatus.gameObject.SetActive(true);
    }

    public void SetVipBorder(int vipIndex)
    {
    }

    public void UpdateUserInfo(UserPlayingInfo newInfo)
    {
        // Nothing happens until a userInfo exists, and nothing happens when newInfo is not newer
        // than its lastTimeUpdate.
        if (this.userInfo != null && newInfo.IsNewestUpdate(this.userInfo.lastTimeUpdate))
        {
            userInfo.UpdateInfo(newInfo);
            ShowTextCoin(userInfo.coin);
            SetVipBorder(newInfo.vipIndex);
        }
    }

    public void DegreeMoney(double coin)
    {
        this.userInfo.IncreaseMoney(coin);
        ShowTextCoin(this.userInfo.coin);
        // The change animation shows the delta, while the text shows the new total.
        this.uiTDCoin.Init(coin);
    }

    public void DegreeMoney(string gold)
    {
        // int.Parse throws on text that is not an integer.
        DegreeMoney(int.Parse(gold));
    }

    public void ShowTextCoin(double coin)
    {
        // Amounts below 10,000,000 get the full formatting, and larger ones use the shortened
        // form.
        this.txtCoin.text = coin < 10000000 ? Common.ConvertStringMoney(coin) : Common.ConvertSubMoneyString(coin, 4, true);
    }

    public void SetCaptain(bool isCaptain)
    {
        this.isCaptain = isCaptain;
        this.gCaptain.SetActive(isCaptain);
    }

    public void ShowChat(string data)
    {
        this.uiChatClient.Init(data);
    }

    public virtual void ResetPlayer()
    {
    }

    public virtual void ClearUI()
    {
        ResetPlayer();
        this.isCaptain = false;
        this.isReady = false;
        this.isPlaying = false;
        this.SetStatus(string.Empty);
        if(this.uiTDCoin!=null){
            this.uiTDCoin.gameObject.SetActive(false);
        }
        if(this.uiChatClient!=null)
        {
            this.uiChatClient.gameObject.SetActive(false);
        }
        // Restores the default avatar and clears the rank border so the next occupant starts
        // blank.
        this.imgAvatar.sprite = SpriteController.Instance.GetSpriteAvataDefault();
        this.imgBorderRank.sprite = null;
        this.gameObject.SetActive(false);
    }
}
