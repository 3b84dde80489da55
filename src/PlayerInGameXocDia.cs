/*
 * Tracks one seat's bets. Bet takes the chips' total from userInfo, files each chip under its gate
 * in gateChips and adds to betedValue. UnBet, RefundChip and CollectWinChip animate chips off and
 * stop tracking them. gateChips exists only after Init. ResetPlayer nulls userInfo, so later
 * CollectWinChip and RefundChip calls return at once. A round result either credits winnings or
 * resets the balance from the server's cash.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using UnityEngine;

public class PlayerInGameXocDia : IPlayerInGame
{
    /// <summary>
    /// This seat's chips keyed by gate number, built fresh in Init.
    /// </summary>
    [HideInInspector] public Dictionary<int, List<XDPlayerChip>> gateChips;

    private XOObjectPoolManager chipPool;

    /// <summary>
    /// Money staked this round: Bet adds to it, RefundChip subtracts from it, and UnBet and
    /// ClearData zero it.
    /// </summary>
    private double betedValue;

    public void Init(UserPlayingInfo userInfo, Room room, XOObjectPoolManager chipPool)
    {
        this.userInfo = userInfo;
        this.room = room;
        this.chipPool = chipPool;

        betedValue = 0;
        gateChips = new Dictionary<int, List<XDPlayerChip>>();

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

    public void ClearData()
    {
        // Drops bet records only; GiveBackChip also sends each chip off through PlayerOutGame.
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

    public void Bet(List<int> chipValues, List<UIXDChipItem> chipItems, int gateType, UIXDGate xdGate,
        Transform transChipMove, Transform transOtherPlayer, bool isMe)
    {

        if (!gateChips.ContainsKey(gateType))
        {
            gateChips.Add(gateType, new List<XDPlayerChip>());
        }

        int moneySum = 0;
        foreach (int chipValue in chipValues)
        {
            // A single call may place several chips on one gate, so [50, 50, 200] stakes 300 as
            // three chips. A value with no matching chip item gets index -1.
            moneySum += chipValue;
            XDPlayerChip xdChip = new XDPlayerChip(chipItems.FindIndex(a => a.value == chipValue), chipValue,
                gateType, xdGate, chipPool);
            xdChip.SetPlayer(this, isMe);
            gateChips[gateType].Add(xdChip);
            xdChip.BetWithTop(transChipMove, transOtherPlayer);
        }

        userInfo.DecreaseMoney(moneySum);
        betedValue += moneySum;

        ShowTextCoin(userInfo.coin);
    }

    public void UnBet(Transform transMove)
    {
        // Returns the full stake in one step before animating the chips back.
        userInfo.IncreaseMoney(betedValue);
        ShowTextCoin(userInfo.coin);
        betedValue = 0;
        foreach (var pair in gateChips)
        {
            // Chips with a null chipItem sort first because false orders before true, and i gives
            // each chip its place in the animation.
            List<XDPlayerChip> chips = pair.Value.OrderBy(a => a.chipItem != null).ToList();
            for (var i = 0; i < chips.Count; i++)
            {
                chips[i].UnBetWithTop(i, transMove);
            }
        }

        gateChips.Clear();
    }

    public void LoadLastBet(Dictionary<int, List<int>> lastBet, bool haveNhaCai)
    {
        // An empty round leaves the caller's lastBet untouched.
        if (gateChips.Count > 0)
        {
            lastBet.Clear();
            foreach (var pair in gateChips)
            {
                // With haveNhaCai set, only gates 2 and 5 are copied; otherwise every gate is.
                if (!haveNhaCai || pair.Key == 2 || pair.Key == 5)
                {
                    lastBet.Add(pair.Key, pair.Value.Select(a => a.value).ToList());
                }
            }
        }
    }

    public void CollectWinChip(List<int> winGates, Transform transMove)
    {
        if (userInfo == null)
        {
            return;
        }

        // Chips on losing gates are simply forgotten when the dictionary is cleared, and no money
        // moves here.
        foreach (var pair in gateChips)
        {
            if (winGates.Contains(pair.Key))
            {
                List<XDPlayerChip> chips = pair.Value.OrderBy(a => a.chipItem != null).ToList();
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
            List<XDPlayerChip> chipList = gateChips[gateIndex];
            // Each chip is animated, credited and removed from betedValue, so two 100 chips return
            // 200.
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

    public void ShowGameResult(ESXDPlayerResult result)
    {
        // Clearing comes first, so a null result still resets the bets.
        ClearData();
        if (result == null)
        {
            return;
        }

        // A positive totalAdd is credited with a popup; otherwise the balance is overwritten with
        // result.cash.
        if (result.totalAdd > 0)
        {
            uiTDCoin.Init(result.totalAdd);
            userInfo.IncreaseMoney(result.totalAdd);
        }
        else
        {
            userInfo.UpdateMoney(result.cash);
        }

        ShowTextCoin(userInfo.coin);
    }

    public double GetMoneyBeted()
    {
        return betedValue;
    }
}
