/*
 * Shows one seat in a card game. Init fills in name, avatar, coin and status from the server
 * player record. For opponents mid-game, or any seat in the "sam" state, it also deals pooled
 * placeholder cards. SetRunTime starts a 16-second turn countdown, and Update runs it down each
 * frame. SetCountCard and DegreeCards keep player.numCard and the on-screen counter in step, and
 * ResetPlayer or ClearUI empty the seat between rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerInGameBai : IPlayerInGame
{
    [Space(10f)] public ConfigPlayer uiConfig;
    /// <summary>
    /// Pooled cards on this seat; each one is hidden before the list is cleared.
    /// </summary>
    [HideInInspector] public List<CardItem> cards;
    private ESRoomDetail roomDetail;
    public int position;
    public GameObject gCount;
    public Text txtCount;
    public Image imgCooldown;
    public Text txtCooldown;
    private float currTime;
    /// <summary>
    /// Marks the local user's seat, which skips the card counter and the countdown.
    /// </summary>
    private bool isPlayer;

    public GameObject gSamStatus;
    public Text txtSamStatus;
    public UserPlayer player;

    private void Update()
    {
        // Runs only while the countdown is active. The fill is the share of 16 seconds left, so 8
        // seconds gives 0.5, and "F0" rounds the label, so 7.6 shows as 8.
        if (currTime > 0f)
        {
            currTime -= Time.deltaTime;
            if (currTime <= 0f)
            {
                currTime = 0f;
            }

            if (imgCooldown != null)
            {
                imgCooldown.fillAmount = currTime / 16;
            }

            txtCooldown.text = currTime.ToString("F0");
        }
    }

    public void ButtonInfoClickListener()
    {
        uiUserInfo.Init(posShowInfo, userInfo, room, imgAvatar);
    }

    public void Init(UserPlayer player, ESUserPlayer esUserPlayer, UserPlayingInfo userInfo, Room room,
        ESRoomDetail roomDetail)
    {
        this.player = player;
        this.userInfo = userInfo;
        this.room = room;
        this.roomDetail = roomDetail;
        isPlayer = player.userName.Equals(Database.Instance.UserInfo().uid);
        isPlaying = esUserPlayer.gameState.Equals("playing");
        isReady = !isPlaying && player.ready;

        if (gSamStatus != null)
        {
            gSamStatus.SetActive(false);
        }

        SetStatus(!esUserPlayer.gameState.Equals("playing") && player.ready ? "Sẵn sàng" : string.Empty);
        if ((!isPlayer && esUserPlayer.gameState.Equals("playing")) || esUserPlayer.gameState.Equals("sam"))
        {
            LoadDefaultCard(player.numCard);
        }

        if (txtUserLevel != null)
        {
            txtUserLevel.text = userInfo.level;
        }

        gameObject.SetActive(true);
        // The local user's VIP, coin and avatar come from the local Database, while other seats
        // load a remote avatar unless it is the default one.
        if (isPlayer)
        {
            userInfo.vipIndex = Database.Instance.UserInfo().vipIndex;
            imgAvatar.sprite = Common.avatar;
            userInfo.coin = Database.Instance.UserInfo().coin;
            if (txtUserLevel != null)
            {
                txtUserLevel.text = Database.Instance.UserInfo().GetVip();
            }
        }
        else
        {
            if (!Common.IsAvatarDefault(userInfo.avatar))
            {
                StartCoroutine(Common.LoadImageFromURL(imgAvatar, userInfo.avatar, 1.0f));
            }

            gDivice.SetActive(userInfo.device == 4 || userInfo.device == 5);
        }

        txtUserName.text = Common.ConvertEllipseText(player.displayName, 12);
        // When roomDetail.isGiaiDau is set, the seat shows cash instead of coin.
        ShowTextCoin(roomDetail.isGiaiDau ? userInfo.cash : userInfo.coin);
        SetCaptain(player.userName.Equals(esUserPlayer.roomMaster));
        SetVipBorder(userInfo.vipIndex);
    }

    public void LoadDefaultCard(int count)
    {
        // With roomDetail.hideCard set, the real count is ignored and a fixed 10 (SamLoc) or 13
        // placeholders are dealt, so SamLoc with hideCard and count 7 gives 10.
        // uiConfig.tranDealCards needs at least that many entries.
        int defaultCount = Database.Instance.IsCurrentGame(ESGameCode.SamLoc) ? 10 : 13;
        var dealDefault = roomDetail.hideCard ? defaultCount : count;
        for (int i = 0; i < dealDefault; i++)
        {
            CardItem cardItem = CardPooling.Instance.LoadCardItem(uiConfig.tranDealCards[i].position,
                uiConfig.tranDealCards[i]);
            cardItem.Init(52, false);
            cards.Add(cardItem);
        }
        SetCountCard(dealDefault);
    }

    public bool CanSortCard()
    {
        return cards.Count > 0 && !imgStatus.gameObject.activeSelf;
    }

    public void SetCountCard(int count)
    {
        // Does nothing for the local user, an inactive seat or an empty hand, and player.numCard
        // is left unchanged in those cases.
        if (!gameObject.activeSelf || isPlayer || cards == null || cards.Count <= 0)
        {
            return;
        }

        player.numCard = count;
        txtCount.text = count.ToString();
        if (gCount != null)
        {
            gCount.SetActive(count > 0);
        }
    }

    public override void ResetPlayer()
    {
        base.ResetPlayer();
        // A ready status is kept across the reset.
        if (!isReady)
        {
            SetStatus(string.Empty);
        }

        isPlaying = false;
        if (cards != null)
        {
            cards.ForEach(a => { a.HideCard(); });
            cards.Clear();
        }

        if (player != null)
        {
            player.numCard = 0;
        }

        if (gCount != null)
        {
            gCount.SetActive(false);
        }

        if (gSamStatus != null)
        {
            gSamStatus.SetActive(false);
        }

        SetRunTime(false);
    }

    public void DegreeCards(int count)
    {
        // For example, 13 minus 3 leaves 10, and the counter hides at 0 or below. It updates the
        // counter for any seat, including the local user's.
        player.numCard -= count;
        txtCount.text = player.numCard.ToString();

        if (gCount != null)
        {
            gCount.SetActive(player.numCard > 0);
        }
    }

    public void SetRunTime(bool isRunTime)
    {
        if (isPlayer)
        {
            return;
        }

        if (imgCooldown != null)
        {
            imgCooldown.fillAmount = 1f;
            imgCooldown.gameObject.SetActive(isRunTime);
        }
        currTime = isRunTime ? 16 : 0;
    }

    public override void ClearUI()
    {
        base.ClearUI();
        currTime = 0;
        if (imgCooldown)
        {
            imgCooldown.gameObject.SetActive(false);
        }
        if (gCount != null)
        {
            gCount.SetActive(false);
        }
    }

    public void ShowCardGameOver(List<int> ids, string money)
    {
        // money must be numeric text, because double.Parse throws on anything else.
        uiTDCoin.Init(double.Parse(money));
        cards.ForEach(a =>
        {
            a.HideCard();
        });
        // Placeholders are cleared first, then one revealed card per id in ids is laid out under
        // uiConfig.tranShowCardsGameOver.
        cards.Clear();
        for (int i = 0; i < ids.Count; i++)
        {
            CardItem cardItem =
                CardPooling.Instance.LoadCardItem(Vector3.zero, uiConfig.tranShowCardsGameOver);
            cardItem.Init(ids[i], false);
            cards.Add(cardItem);
        }
    }

    public void ShowSamStatus(string status)
    {
        // This one status shows for two seconds and then hides itself. Any other status stays
        // until it is replaced, and an empty one hides the panel.
        if (status.Equals("Hủy sâm"))
        {
            StartCoroutine(SamStatusCoroutine(status));
        }
        else
        {
            txtSamStatus.text = status;
            gSamStatus.SetActive(!string.IsNullOrEmpty(status));
        }
    }

    private IEnumerator SamStatusCoroutine(string status)
    {
        txtSamStatus.text = status;
        gSamStatus.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        gSamStatus.SetActive(false);
    }
}
