/*
 * Tracks one other player's bets in a round: chips per gate in gateChips, the running stake in
 * betedValue, and money changes on userInfo. Bet either creates chip objects and animates them
 * from the player's seat, or records an existing chip. UnBet, CollectWinChip and RefundChip send
 * chips away and empty gateChips, either fully or per gate. Init must run before any bet because
 * it creates gateChips; ResetPlayer and ClearData keep the dictionary and only empty it.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class XDOtherPlayer
{
    public UserPlayingInfo userInfo;

    public Room room;

    public XOObjectPoolManager chipPool;

    public Dictionary<int, List<XDPlayerChip>> gateChips;

    private double betedValue;

    public XDOtherPlayer()
    {
    }

    public void Init(UserPlayingInfo userInfo, Room room, XOObjectPoolManager chipPool)
    {
        this.userInfo = userInfo;
        this.room = room;
        this.chipPool = chipPool;
        this.betedValue = 0;
        this.gateChips = new Dictionary<int, List<XDPlayerChip>>();
    }

    public void ResetPlayer()
    {
        this.userInfo = null;
        this.room = null;
        this.betedValue = 0;
        if (this.gateChips != null)
        {
            this.gateChips.Clear();
        }
    }

    public void ClearData()
    {
        this.betedValue = 0;
        if (this.gateChips != null)
        {
            this.gateChips.Clear();
        }
    }

    /// <summary>
    /// Detaches every chip from this player without moving or pooling its object, so the chips stay
    /// on the gate after the player leaves.
    /// </summary>
    public void GiveBackChip()
    {
        if (this.gateChips != null)
        {
            foreach (KeyValuePair<int, List<XDPlayerChip>> kv in gateChips)
            {
                kv.Value.ForEach(a =>
                {
                    a.PlayerOutGame();
                });
            }
            this.gateChips.Clear();
        }
    }

    public void Bet(List<int> chipValues, List<UIXDChipItem> chipItems, int gateType, UIXDGate xdGate, Transform transChipMove, Transform transOtherPlayer)
    {
        if (!gateChips.ContainsKey(gateType))
        {
            gateChips.Add(gateType, new List<XDPlayerChip>());
        }

        int chipValueTotal = 0;
        foreach(int chipValue in chipValues)
        {
            chipValueTotal += chipValue;
            // The chip's sprite index is the position of the first chip item with the same value,
            // or -1 if none matches.
            XDPlayerChip xdChip = new XDPlayerChip(chipItems.FindIndex(a => a.value == chipValue), chipValue, gateType, xdGate, chipPool);
            xdChip.SetPlayer(this);
            gateChips[gateType].Add(xdChip);
            xdChip.BetWithTop(transChipMove, transOtherPlayer);
        }
        // Money is decreased once by the sum while each chip animates on its own. For example,
        // values 100 and 500 decrease it by 600.
        userInfo.DecreaseMoney(chipValueTotal);
        betedValue += chipValueTotal;
    }

    /// <summary>
    /// Records a chip built elsewhere; unlike the other Bet, this one neither animates nor calls
    /// the gate.
    /// </summary>
    public void Bet(XDPlayerChip chip)
    {
        if (!gateChips.ContainsKey(chip.indexGate))
        {
            gateChips.Add(chip.indexGate, new List<XDPlayerChip>());
        }
        gateChips[chip.indexGate].Add(chip);
        userInfo.DecreaseMoney(chip.value);
        betedValue += chip.value;
    }

    public void UnBet(Transform transMove)
    {
        // The whole stake is credited back in one step before any chip is moved.
        userInfo.IncreaseMoney(this.betedValue);
        this.betedValue = 0;
        foreach (KeyValuePair<int, List<XDPlayerChip>> kv in gateChips)
        {
            // OrderBy on a bool puts chips with no object (false) first and keeps order otherwise.
            // Indexes 0 to 4, which UnBetWithTop re-shows if hidden, therefore go to hidden chips.
            List<XDPlayerChip> chips = kv.Value.OrderBy(a => a.chipItem != null).ToList();
            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].UnBetWithTop(i, transMove);
            }
        }
        this.gateChips.Clear();
    }

    /// <summary>
    /// Chips on gates not in winGates get no animation and are only dropped from gateChips.
    /// </summary>
    public void CollectWinChip(List<int> winGates, Transform transMove)
    {
        if (this.userInfo == null)
        {
            return;
        }

        foreach (KeyValuePair<int, List<XDPlayerChip>> kv in this.gateChips)
        {
            if (winGates.Contains(kv.Key))
            {
                List<XDPlayerChip> chips = kv.Value.OrderBy(a => a.chipItem != null).ToList();
                for (int i = 0; i < chips.Count; i++)
                {
                    chips[i].MoveGameWin(i, transMove);
                }
            }
        }
        gateChips.Clear();
    }

    /// <summary>
    /// Each chip is credited separately and subtracted from the running stake; the other gates keep
    /// their chips.
    /// </summary>
    public void RefundChip(int gateIndex, Transform transMove)
    {
        if (this.userInfo == null)
        {
            return;
        }
        if (this.gateChips.ContainsKey(gateIndex))
        {
            List<XDPlayerChip> chips = this.gateChips[gateIndex];
            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].MoveGameRefund(i, transMove);
                userInfo.IncreaseMoney(chips[i].value);
                this.betedValue -= chips[i].value;
            }
            this.gateChips.Remove(gateIndex);
        }
    }

    public void ShowGameResult(ESXDPlayerResult result)
    {
        this.ClearData();
        // ClearData runs first, so a null result still empties the stake and chips. A positive
        // totalAdd is added to current money; otherwise money is set to result.cash.
        if (result == null)
        {
            return;
        }
        if (result.totalAdd > 0)
        {
            this.userInfo.IncreaseMoney(result.totalAdd);
        }
        else
        {
            this.userInfo.UpdateMoney(result.cash);
        }
    }
}
