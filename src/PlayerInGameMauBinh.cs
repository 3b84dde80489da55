/*
 * Shows one seat in a 13-card game. Init sets name, avatar, coin and status, and deals
 * placeholders when a non-viewer seat is playing. InitMauBinhResult stores the round result. After
 * that, ShowMauBinhChiResult reveals one group of cards at a time, ShowMauBinhBonusChi shows the
 * bonus or penalty, and ShowMauBinhDegreeCoin shows the money. Each of these three does nothing
 * until a result is stored.
 */
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;

public class PlayerInGameMauBinh : IPlayerInGame
{
    [Space(10f)] public TextDegree uiTextChi;
    [Space(10f)] public ConfigPlayer uiConfig;
    [HideInInspector] public List<CardItem> cards;
    public UserPlayer player;

    /// <summary>
    /// Result of the round; null until InitMauBinhResult runs and again after ResetPlayer.
    /// </summary>
    public ESPlayerBinhResult binhResult;

    public void Init(UserPlayer player, ESUserPlayer esUserPlayer, UserPlayingInfo userInfo, Room room)
    {
        this.player = player;
        this.userInfo = userInfo;
        this.room = room;
        isPlaying = esUserPlayer.gameState.Equals("playing");
        isReady = !isPlaying && player.ready;
        if (txtUserLevel != null)
        {
            txtUserLevel.text = userInfo.level;
        }

        SetStatus(!esUserPlayer.gameState.Equals("playing") && player.ready ? "Sẵn sàng" : string.Empty);
        // Viewers get no cards even while the room is playing.
        if (!player.isViewer && esUserPlayer.gameState.Equals("playing"))
        {
            LoadDefaultCard();
        }

        gameObject.SetActive(true);
        if (player.userName.Equals(Database.Instance.UserInfo().uid))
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
        ShowTextCoin(userInfo.coin);
        SetCaptain(player.userName.Equals(esUserPlayer.roomMaster));
        SetVipBorder(userInfo.vipIndex);
    }

    public void LoadDefaultCard()
    {
        // Adds one placeholder per transform in uiConfig.tranDealCards, so that list sets the hand
        // size.
        for (int i = 0; i < uiConfig.tranDealCards.Count; i++)
        {
            CardItem cardItem =
                CardPooling.Instance.LoadCardItem(uiConfig.tranDealCards[i].position, uiConfig.tranDealCards[i]);
            cardItem.Init(52, false);
            cards.Add(cardItem);
        }
    }

    public bool CanSortCard()
    {
        return cards.Count > 0 && !imgStatus.gameObject.activeSelf;
    }

    public override void ResetPlayer()
    {
        base.ResetPlayer();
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

        binhResult = null;
    }

    public void ButtonInfoClickListener()
    {
        uiUserInfo.Init(posShowInfo, userInfo, room, imgAvatar);
    }

    public void InitMauBinhResult(ESPlayerBinhResult binhResult)
    {
        // The result is ignored unless all 13 cards are laid out, which leaves binhResult null.
        if (cards.Count == 13)
        {
            this.binhResult = binhResult;
            SetStatus(binhResult.isBinhLung ? "Binh lủng" : string.Empty);
        }
    }

    public void ShowMauBinhChiResult(int chi, bool isFlip)
    {
        if (binhResult == null)
        {
            return;
        }

        int start = 0;
        int end = 0;
        int endGray = 0;
        // Cards 0-12 form groups 0-4, 5-9 and 10-12. chi 1 reveals 0-4; chi 2 grays 0-4 and
        // reveals 5-9; any other value starts at 5, grays 5-9 and reveals 10-12. A revealed card
        // flips to binhResult.GetChiCard(i) when isFlip is set; otherwise it is only whitened.
        if (chi == 1)
        {
            end = 5;
        }
        else if (chi == 2)
        {
            endGray = 5;
            end = 10;
        }
        else
        {
            endGray = 10;
            start = 5;
            end = 13;
        }

        for (int i = start; i < end; i++)
        {
            if (i < endGray)
            {
                cards[i].SetColor(Common.HEX_GRAY_CARD);
            }
            else
            {
                if (isFlip)
                {
                    cards[i].SetupFlipCard(binhResult.GetChiCard(i));
                    cards[i].FlipCard();
                }
                else
                {
                    cards[i].SetColor(Common.HEX_WHITE);
                }
            }
        }

        uiTextChi.Init((double)binhResult.GetNumberChi(chi));
    }

    /// <summary>
    /// result must have at least as many entries as cards, and each card flips to result[i].
    /// </summary>
    public void ShowMauBinhResult(int[] result)
    {
        for (var i = 0; i < cards.Count; i++)
        {
            cards[i].SetupFlipCard(result[i]);
            cards[i].FlipCard();
        }
    }

    public void ShowMauBinhBonusChi()
    {
        if (binhResult == null)
        {
            return;
        }
        // A zero value shows nothing. The sign picks the prefix and color, and only a positive
        // value gets an explicit plus, so 2 ends in "+2 chi" and -1 in "-1 chi".
        if (binhResult.bonusChi != 0)
        {
            uiTextChi.Init((binhResult.bonusChi > 0 ? "Thưởng " : " Phạt ") + (binhResult.bonusChi > 0 ? "+" : string.Empty) + binhResult.bonusChi + " chi",
                binhResult.bonusChi > 0 ? Common.HEX_GREEN_LIGHT : Common.HEX_RED_LIGHT);
        }
    }
    public void ShowMauBinhDegreeCoin()
    {
        if (binhResult == null)
        {
            return;
        }
        // binhResult.money must be integer text. Its sign picks the win, draw or lose status,
        // which is shown only if the seat is not ready.
        int bonus = int.Parse(binhResult.money);
        if (!isReady)
        {
            SetStatus(bonus > 0 ? "Thắng" : bonus == 0 ? "Hòa" : "Thua");
        }
        DegreeMoney(binhResult.money);
    }
}
