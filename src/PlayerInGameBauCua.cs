/*
 * Tracks one seat's bets. Bet deducts the chips' total from userInfo, records each chip under its
 * gate in gateChips and adds to betedValue. UnBet, RefundChip and CollectWinChip animate chips
 * away and stop tracking them. Init must run first because it creates gateChips. ResetPlayer also
 * nulls userInfo, after which CollectWinChip and RefundChip return early.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using UnityEngine;

public class PlayerInGameBauCua : IPlayerInGame
{
    /// <summary>
    /// Chips placed by this seat, keyed by gate number; created in Init.
    /// </summary>
    [HideInInspector] public Dictionary<int, List<BCPlayerChip>> gateChips;

    private XOObjectPoolManager chipPool;

    /// <summary>
    /// Running total of money this seat has staked this round.
    /// </summary>
    private double betedValue;

    public void Init(UserPlayingInfo userInfo, Room room, XOObjectPoolManager chipPool)
    {
        this.userInfo = userInfo;
        this.room = room;
        this.chipPool = chipPool;

        betedValue = 0;
        gateChips = new Dictionary<int, List<BCPlayerChip>>();

        if (txtUserLevel != null)
        {
            txtUserLevel.text = userInfo.level;
        }

        gameObject.SetActive(true);
        if (userInfo.userName.Equals(Database.Instance.UserInfo().uid))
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

        txtUserName.text = Common.ConvertEllipseText(userInfo.displayName, 12);
        ShowTextCoin(userInfo.coin);
        SetVipBorder(userInfo.vipIndex);
    }

    public override void ResetPlayer()
    {
        base.ResetPlayer();

        userInfo = null;
        room = null;
        betedValue = 0;
        if (gateChips != null)
        {
            gateChips.Clear();
        }
    }

    /// <summary>
    /// Forgets bets without moving any chips, unlike GiveBackChip, which calls PlayerOutGame on
    /// each.
    /// </summary>
    public void ClearData()
    {
        betedValue = 0;
        if (gateChips != null)
        {
            gateChips.Clear();
        }
    }

    public void GiveBackChip()
    {
        if (gateChips != null)
        {
            foreach (var pair in gateChips)
            {
                pair.Value.ForEach(a => { a.PlayerOutGame(); });
            }

            gateChips.Clear();
        }
    }

    public void Bet(List<int> chipValues, List<UIXDChipItem> chipItems, int gateType, UIBCGate bcGate,
        Transform transChipMove, Transform transOtherPlayer, bool isMe)
    {
        if (!gateChips.ContainsKey(gateType))
        {
            gateChips.Add(gateType, new List<BCPlayerChip>());
        }

        int moneySum = 0;
        foreach (int chipValue in chipValues)
        {
            // For example, chipValues [100, 500] adds two chips and 600 to betedValue. FindIndex
            // gives -1 when no chip item has that value.
            moneySum += chipValue;
            BCPlayerChip bcChip = new BCPlayerChip(chipItems.FindIndex(a => a.value == chipValue), chipValue,
                gateType, bcGate, chipPool);
            bcChip.SetPlayer(this, isMe);
            gateChips[gateType].Add(bcChip);
            bcChip.BetWithTop(transChipMove, transOtherPlayer);
        }

        userInfo.DecreaseMoney(moneySum);
        betedValue += moneySum;

        ShowTextCoin(userInfo.coin);
    }

    public void UnBet(Transform transMove)
    {
        // Credits the whole stake back at once, then animates every chip.
        userInfo.IncreaseMoney(betedValue);
        ShowTextCoin(userInfo.coin);
        betedValue = 0;
        foreach (var pair in gateChips)
        {
            // OrderBy on a bool puts chips whose chipItem is null first, and the position i is
            // passed to each animation.
            List<BCPlayerChip> chips = pair.Value.OrderBy(a => a.chipItem != null).ToList();
            for (var i = 0; i < chips.Count; i++)
            {
                chips[i].UnBetWithTop(i, transMove);
            }
        }

        gateChips.Clear();
    }

    public void LoadLastBet(Dictionary<int, List<int>> lastBet)
    {
        // lastBet is replaced only when this round has chips, so an empty round keeps the previous
        // record.
        if (gateChips.Count > 0)
        {
            lastBet.Clear();
            foreach (var pair in gateChips)
            {
                lastBet.Add(pair.Key, pair.Value.Select(a => a.value).ToList());
            }
        }
    }

    public void CollectWinChip(List<int> winGates, Transform transMove)
    {
        if (userInfo == null)
        {
            return;
        }

        // Only chips on winning gates animate. The rest are dropped from gateChips without moving,
        // and no money is credited here.
        foreach (var pair in gateChips)
        {
            if (winGates.Contains(pair.Key))
            {
                List<BCPlayerChip> chips = pair.Value.OrderBy(a => a.chipItem != null).ToList();
                for (var i = 0; i < chips.Count; i++)
                {
                    chips[i].MoveGameWin(i, transMove);
                }
            }
        }

        gateChips.Clear();
    }

    public void RefundChip(int gateIndex, Transform transMove)
    {
        if (userInfo == null)
        {
            return;
        }

        if (gateChips.ContainsKey(gateIndex))
        {
            List<BCPlayerChip> chipList = gateChips[gateIndex];
            // Each refunded chip is credited to userInfo and taken off betedValue, and then the
            // gate is removed.
            for (int i = 0; i < chipList.Count; i++)
            {
                chipList[i].MoveGameRefund(i, transMove);
                userInfo.IncreaseMoney(chipList[i].value);
                betedValue -= chipList[i].value;
            }

            gateChips.Remove(gateIndex);
            ShowTextCoin(userInfo.coin);
        }
    }

    public void ShowGameResult(ESBCPlayerResult result)
    {
        // Bets are cleared before the null check. Only a positive moneyAdd shows the coin popup
        // and credits userInfo.
        ClearData();
        if (result == null)
        {
            return;
        }

        if (result.moneyAdd > 0)
        {
            uiTDCoin.Init(result.moneyAdd);
            userInfo.IncreaseMoney(result.moneyAdd);
        }

        ShowTextCoin(userInfo.coin);
    }

    public double GetMoneyBeted()
    {
        return betedValue;
    }
}
