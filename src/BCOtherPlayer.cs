/*
 * Tracks one remote player's bets during a round: the total staked so far and the chips placed on
 * each gate, keyed by gate number. Bet creates chips that fly from the player to a gate and debits
 * the player's money. UnBet, CollectWinChip and RefundChip send chips back and empty the per-gate
 * lists. Init must run before Bet or UnBet, because those methods use gateChips without a null
 * check. ShowGameResult resets the round state and credits any positive winnings.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class BCOtherPlayer
{
    public UserPlayingInfo userInfo;
    public Room room;
    public XOObjectPoolManager chipPool;
    public Dictionary<int, List<BCPlayerChip>> gateChips;
    /// <summary>
    /// Running total staked this round. UnBet credits all of it back in one call, while RefundChip
    /// subtracts it chip by chip.
    /// </summary>
    double betedValue;


    public void Init(UserPlayingInfo userInfo, Room room, XOObjectPoolManager chipPool)
    {
        this.userInfo = userInfo;
        this.room = room;
        this.chipPool = chipPool;
        this.betedValue = 0;
        this.gateChips = new Dictionary<int, List<BCPlayerChip>>();
    }

    public void ResetPlayer()
    {
        userInfo = null;
        room = null;
        betedValue = 0;
        if(gateChips != null)
            gateChips.Clear();
    }

    public void ClearData()
    {
        betedValue = 0;
        if(gateChips != null)
            gateChips.Clear();
    }

    /// <summary>
    /// Detaches every chip from this player through PlayerOutGame and then forgets them. Chip
    /// objects are neither moved nor pooled here, so they stay on the gates.
    /// </summary>
    public void GiveBackChip()
    {
        if(gateChips != null)
        {
            foreach(var item in gateChips)
            {
                item.Value.ForEach(a =>
                {
                    a.PlayerOutGame();
                });
            }
            gateChips.Clear();
        }
    }

    /// <summary>
    /// Each entry in chipValues becomes one chip. Its sprite index is the position of the first
    /// chip item with the same value, or -1 if none matches. The sum is debited once after the
    /// loop, so values 10, 10 and 50 debit 70.
    /// </summary>
    public void Bet(List<int> chipValues, List<UIXDChipItem> chipItems, int gateType, UIBCGate bcGate, Transform transChipMove, Transform transOtherPlayer)
    {
        if (!gateChips.ContainsKey(gateType))
        {
            gateChips.Add(gateType, new List<BCPlayerChip>());
        }

        int sumValue = 0;

        foreach (var value in chipValues)
        {
            sumValue += value;
            BCPlayerChip bcPlayerChip = new BCPlayerChip(chipItems.FindIndex(a => a.value == value), value, gateType, bcGate, this.chipPool);
            bcPlayerChip.SetPlayer(this);
            gateChips[gateType].Add(bcPlayerChip);
            bcPlayerChip.BetWithTop(transChipMove, transOtherPlayer);
        }
        userInfo.DecreaseMoney(sumValue);
        betedValue += sumValue;
    }

    /// <summary>
    /// Records a chip that was already created and animated elsewhere. Only bookkeeping and the
    /// money debit happen here.
    /// </summary>
    public void Bet(BCPlayerChip chip)
    {
        if (!gateChips.ContainsKey(chip.indexGate))
        {
            gateChips.Add(chip.indexGate, new List<BCPlayerChip>());
        }
        gateChips[chip.indexGate].Add(chip);

        userInfo.DecreaseMoney(chip.value);
        betedValue += chip.value;
    }

    public void UnBet(Transform transMove)
    {
        userInfo.IncreaseMoney(betedValue);
        betedValue = 0;
        foreach (var item in gateChips)
        {
            // OrderBy on a bool puts false first, so chips whose object went back to the pool
            // (chipItem null) get the lowest indices. UnBetWithTop re-creates objects only for
            // indices below 5, so at most five hidden chips per gate reappear.
            List<BCPlayerChip> chips = item.Value.OrderBy(a => a.chipItem != null).ToList();
            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].UnBetWithTop(i, transMove);
            }
        }
        gateChips.Clear();
    }

    /// <summary>
    /// Only gates listed in winGates animate back. Chips on other gates are dropped from the
    /// dictionary with no animation. No money changes here; ShowGameResult credits the winnings.
    /// </summary>
    public void CollectWinChip(List<int> winGates, Transform transMove)
    {
        if (userInfo == null)
            return;
        foreach (var item in gateChips)
        {
            if (winGates.Contains(item.Key))
            {
                List<BCPlayerChip> chips = item.Value.OrderBy(a => a.chipItem != null).ToList();
                for (int i = 0; i < chips.Count; i++)
                {
                    chips[i].MoveGameWin(i, transMove);
                }
            }
        }
        gateChips.Clear();
    }

    /// <summary>
    /// Credits each chip's value back and lowers betedValue by the same amount. Unlike UnBet, the
    /// chips keep their list order, so the re-show limit of five applies to the first five placed.
    /// </summary>
    public void RefundChip(int gateIndex, Transform transMove)
    {
        if (userInfo == null)
            return;
        if (gateChips.ContainsKey(gateIndex))
        {
            var chips = gateChips[gateIndex];
            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].MoveGameRefund(i, transMove);
                userInfo.IncreaseMoney(chips[i].value);
                betedValue -= chips[i].value;
            }
            gateChips.Remove(gateIndex);
        }
    }

    public void ShowGameResult(ESBCPlayerResult result)
    {
        // Runs before the null check, so the round state is reset even when there is no result.
        ClearData();
        if(result == null)
            return;
        if (result.moneyAdd > 0)
        {
            userInfo.IncreaseMoney(result.moneyAdd);
        }
    }
}
