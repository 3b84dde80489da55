/*
 * Holds client-side slot state and the shapes of spin results. ESSlotType1Data keeps the chosen
 * bet index and derives the current bet, total bet and jackpot from parallel lists. The demo
 * config hands out random spin and digging results.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class ESSlotType1Data {

    public List<int> bets;
    public List<int> lines;
    public List<double> jackpots;
    public int indexBet;

    public int freeSpins;
    public int digging;

    // Game State
    public string serverState;
    public string gameState;

    // User info
    public string username;
    public double myMoney;

    /// <summary>
    /// Starts with all 20 lines (1 to 20) selected and the first bet chosen. bets and jackpots stay
    /// null until set from outside, and both need an entry at indexBet.
    /// </summary>
    public ESSlotType1Data() {
        lines = new List<int>();
        for (int i = 1; i <= 20; i++) {
            lines.Add(i);
        }
        indexBet = 0;
    }

    public int GetNumberLineSelected() {
        return lines.Count;
    }

    public int GetCurrentBet() {
        return bets[indexBet];
    }

    /// <summary>
    /// Current bet times the number of selected lines: a bet of 100 with 20 lines gives 2000.
    /// </summary>
    public int GetTotalBet() {
        return GetCurrentBet() * lines.Count;
    }

    public float GetJackpot() {
        return (float)jackpots[indexBet];
    }

    /// <summary>
    /// Locally adds one percent of the total bet to the jackpot at indexBet: a total of 2000 adds
    /// 20.
    /// </summary>
    public void FakeUpdateJackpot() {
        jackpots[indexBet] += GetTotalBet() * 0.01f;
    }
}

[Serializable]
public class ESSlotType1Result {
    public double coins;
    public double winCoins;
    public double jackpot;
    public int freeSpins;
    public int digging;
    public bool isWinSpecial;
    public bool isWinJackPot;
    public bool isFreeTurn;
    public List<int> slots;
    public List<ESSlotType1ResultLine> payLines;
}

[Serializable]
public class ESSlotType1ResultLine {
    public int line;
    public List<int> matched;
}

[Serializable]
public class ESSlotType1DiggingBean {
    public List<int> pick;
    public double money;

    public ESSlotType1DiggingBean() {
        pick = new List<int>();
    }

    public ESSlotType1DiggingBean(SFSObject sfo) {
        pick = new List<int>();
        money = sfo.GetInt("money");
        ISFSArray picks = sfo.GetSFSArray("pick");
        for (int i = 0; i < picks.Count; i++) {
            pick.Add(picks.GetInt(i));
        }
    }

    /// <summary>
    /// Counts from the end of the list. With pick [3, 7, 9], GetValue(1) is 9 and GetValue(3) is 3.
    /// A count of 0, or one above the list size, is out of range.
    /// </summary>
    public int GetValue(int count) {
        return pick[pick.Count - count];
    }

    public int GetValueByIndex(int index) {
        return pick[index];
    }
}

[Serializable]
public class ESSlotType1DemoConfig {
    public List<ESSlotType1Result> spins;
    public List<ESSlotType1DiggingBean> diggs;
    public double money;
    public double jackpot;
    public int bet_value;

    public ESSlotType1Result GetRandomSpinResult() {
        // UnityEngine.Random.Range with int arguments excludes the upper bound, so any index from
        // 0 to Count-1 can come out. An empty list has no valid index.
        return spins[UnityEngine.Random.Range(0, spins.Count)];
    }

    public ESSlotType1DiggingBean GetRandomDiggResult() {
        return diggs[UnityEngine.Random.Range(0, diggs.Count)];
    }

    /// <summary>
    /// Draws with replacement, so the same entry can appear more than once.
    /// </summary>
    public List<ESSlotType1DiggingBean> GetRandomDiggs(int number) {
        List<ESSlotType1DiggingBean> results = new List<ESSlotType1DiggingBean>();
        for (int i = 0; i < number; i++) {
            results.Add(diggs[UnityEngine.Random.Range(0, diggs.Count)]);
        }

        return results;
    }
}

[Serializable]
public class ESSlotType1TopJackpot {
    public List<ESSlotType1TopJackpotItem> Entities;
    public int Count;
}
