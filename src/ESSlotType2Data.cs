/*
 * Keeps the state of a slot game: a bet list, the selected bet index, a jackpot per bet and a
 * fixed 25-line selection, from which current bet, total bet and jackpot are derived. The
 * serializable result, line, special-line and digging types hold spin and dig data, with helpers
 * that decide special and bonus wins. ESSlotType2DemoConfig picks stored spin and dig results at
 * random.
 */
using System.Collections.Generic;
using UnityEngine;

public class ESSlotType2Data
{

    public List<int> bets;
    public List<int> lines;
    public List<double> jackpots;
    public int indexBet;
    public int digging;
    public List<int> matchDigging;

    public string serverState;
    public string gameState;
    public string username;
    public double myMoney;

    /// <summary>
    /// Fills lines with 1 through 25, so totals always assume 25 lines; bets and jackpots stay null
    /// until assigned, and the getters throw until then.
    /// </summary>
    public ESSlotType2Data()
    {
        this.lines = new List<int>();
        for (int i = 1; i <=25; i++) {
            this.lines.Add(i);
        }
        indexBet = 0;
    }

    public int GetNumberLineSelected()
    {
        return lines.Count;
    }

    public int GetCurrentBet()
    {
        return bets[indexBet];
    }

    /// <summary>
    /// With a current bet of 100 and 25 lines, the total is 2500.
    /// </summary>
    public int GetTotalBet()
    {
        return GetCurrentBet() * lines.Count;
    }
    /// <summary>
    /// Uses the same indexBet as bets, so jackpots must line up with bets and be at least as long.
    /// </summary>
    public float GetJackpot()
    {
        return (float)jackpots[indexBet];
    }

    /// <summary>
    /// Adds 1% of the total bet to the selected jackpot locally, e.g. a total of 2500 adds 25.
    /// </summary>
    public void FakeUpdateJackpot()
    {
        jackpots[indexBet] += GetTotalBet() * 0.01f;
    }

}

[System.Serializable]
public class ESSlotType2Result
{
    public List<int> slots;
    public List<int> matchDigging;

    public double coins;
    public double winCoins;
    public double jackpot;
    public int digging;
    public bool isWinSpecial;
    public bool isWinJackPot;

    public List<ESSlotType2ResultLine> payLines;

    public ESSlotType2ResultSpecialLine specialLine;


    /// <summary>
    /// True only with three or more matched entries; a null specialLine or matched gives false.
    /// </summary>
    public bool IsWinSpecial()
    {
        return (this.specialLine != null && this.specialLine.matched != null && this.specialLine.matched.Count >2);
    }

    /// <summary>
    /// Needs both a positive digging count and at least one matchDigging entry.
    /// </summary>
    public bool IsWinBonus()
    {
        return (this.digging>0 && this.matchDigging!=null && this.matchDigging.Count>0);
    }
}

[System.Serializable]
public class ESSlotType2ResultLine
{
    public int line;
    public List<int> matched;
}

[System.Serializable]
public class ESSlotType2ResultSpecialLine
{
    public List<int> matched;
}

[System.Serializable]
public class ESSlotType2DiggingResult
{
    public ESSlotType2DiggingBean diggingBean;
    public double money;
    public double bet;
}

[System.Serializable]
public class ESSlotType2DiggingBean
{
    public List<ESSlotType2DiggingBeanItem> pickMeBean;

    public ESSlotType2DiggingBean()
    {
        this.pickMeBean = new List<ESSlotType2DiggingBeanItem>();
    }

    public double total;
    public int pickme;
}

[System.Serializable]
public class ESSlotType2DiggingBeanItem
{
    public List<int> weight;
    public List<int> money;
    public List<int> weightindex;
    public double total;
}
[System.Serializable]
public class ESSlotType2DemoConfig
{
    public List<ESSlotType2Result> spins;
    public List<ESSlotType2DiggingResult> diggs;
    public int bet_value;

    public double money;
    public double jackpot;

    public ESSlotType2Result GetRandomSpinResult()
    {
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Count-1 can come up; an empty list throws.
        return this.spins[Random.Range(0, spins.Count)];
    }

    public ESSlotType2DiggingResult GetRandomDiggResult()
    {
        return diggs[Random.Range(0, diggs.Count)];
    }

    /// <summary>
    /// Draws each result independently, so duplicates can occur; a number of 0 or less returns an
    /// empty list.
    /// </summary>
    public List<ESSlotType2DiggingResult> GetRandomDiggs(int number)
    {
        List<ESSlotType2DiggingResult> results= new List<ESSlotType2DiggingResult>();
        for (int i = 0; i < number; i++)
        {
            results.Add(diggs[Random.Range(0, diggs.Count)]);
        }

        return results;
    }
}
