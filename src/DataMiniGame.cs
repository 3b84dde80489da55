/*
 * Data classes for mini-game server responses: lucky-spin ranks, jackpots and history, mini-poker
 * results, several other game results, rankings and play history. Each is a [Serializable] class
 * with public fields, so a serializer can fill it from response data. Some carry small helpers
 * that turn the server's text fields into usable values. Formatted money strings are passed
 * through Common.ConvertStringMoneyToNormalString before double.Parse, delimited strings are split
 * into integer lists, and wrapped JSON dates become DateTime via Common.ConvertLongToDateTime. The
 * classes share no state, and each helper reads only its own object's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
[Serializable]
public class MLuckySpinRankData
{
    public int posTop;
    public string userName;
    public string moneyTop;
}
[Serializable]
public class MLuckySpinRankDatas
{
    public List<MLuckySpinRankData> datas;

    /// <summary>
    /// Starts datas as an empty list rather than null.
    /// </summary>
    public MLuckySpinRankDatas()
    {
        datas = new List<MLuckySpinRankData>();
    }
}
[Serializable]
public class MLuckySpinJackPosts
{
    public List<MLuckySpinJackPost> datas;

    public MLuckySpinJackPosts()
    {
        datas = new List<MLuckySpinJackPost>();
    }

    /// <summary>
    /// Reads only the first entry's jackPot. The list must hold at least one item, because indexing
    /// an empty list throws ArgumentOutOfRangeException.
    /// </summary>
    public double GetJackPost()
    {
        return datas[0].jackPot;
    }
}
[Serializable]
public class MLuckySpinJackPost
{
    public double jackPot;
}
[Serializable]
public class MLuckySpinHistorys
{
    public List<MLuckySpinHistory> datas;

    public MLuckySpinHistorys()
    {
        datas = new List<MLuckySpinHistory>();
    }
}
[Serializable]
public class MLuckySpinHistory
{
    public string timeSpin;
    public int resultDes;
    public int addMoney;

    public string GetStringDes()
    {
        // Result codes 0 to 9 map to fixed display labels. Any other code yields an empty string
        // rather than an error.
        switch (resultDes)
        {
            case 0:
                return "Thêm lượt";
            case 1:
                return "Trượt rồi";
            case 2:
                return "Trúng 500";
            case 3:
                return "Trúng 1,000";
            case 4:
                return "Trúng 5,000";
            case 5:
                return "Trúng 10,000";
            case 6:
                return "Trúng 50,000";
            case 7:
                return "Trúng 100,000";
            case 8:
                return "Trúng lớn";
            case 9:
                return "Trúng hũ";
            default:
                return string.Empty;
        }
    }
}
[Serializable]
public class MMiniPokerData
{
    public int result;
    public string msg;
    public string resultDes;
    public int soTienCuoc;
    public string userMoney;
    public string jackpot;
    public string item;
    public int moneyAdd;
    public string money_jackpot;

    public double GetUserMoney()
    {
        // userMoney arrives as formatted text, so its formatting is stripped before parsing. Text
        // that is still not numeric makes double.Parse throw FormatException.
        return double.Parse(Common.ConvertStringMoneyToNormalString(userMoney));
    }

    public double GetJackPostMoney()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(money_jackpot));
    }

    /// <summary>
    /// Splits the comma-separated card list and skips empty tokens, such as one left by a trailing
    /// comma. Each number is converted with Common.ConvertCardMiniToCaoThap, so "3,14," yields two
    /// converted values.
    /// </summary>
    public List<int> GetListItem()
    {
        var items = item.Split(',');
        var listItem = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            if (!string.IsNullOrEmpty(items[i]))
            {
                listItem.Add(Common.ConvertCardMiniToCaoThap(int.Parse(items[i])));
            }
        }
        return listItem;
    }
}
[Serializable]
public class MGameCaoThapItem
{
    public int resultIndex;
    public int value_a;
    public int bet;
    public string resultDes;
    public int soTienCuoc;
    public string userMoney;
    public int numA;
    public string moneyJackpot;
    public string moneyAdd;
    public string moneyHigh;
    public string moneyLow;
    public int bigWin;
    public string moneyBigWin;
    public int timeLeft;

    public double GetUserMoney()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(userMoney));
    }

    public double GetMoneyJackPot()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(moneyJackpot));
    }
}
[Serializable]
public class MGameDaoMoItem
{
    public int result;
    public string msg;
    public string userMoney;
    public string jackpot;
    public string moneyAdd;
    public string totalMoneyBet;
    public string totalMoneyAdd;
    public int soTienCuoc;
    public int soLuotCon;
    public List<int> resultOpen;
    public bool is_jackpot;
    public bool is_bigwin;
    public string gameId;

    public double GetUserMoney()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(userMoney));
    }

    public double GetMoneyJackPot()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(jackpot));
    }
}
[Serializable]
public class MGameCaoThapData
{
    public MGameCaoThapItem datas;
}
[Serializable]
public class MGameDaQuyItem
{
    public int result;
    public string msg;
    public int soTienCuoc;
    public string userMoney;
    public string line;
    public double moneyAdd;
    public string money_jackpot;
    public bool is_jackpot;
    public bool is_bigwin;
    public string diamond_mobile;

    /// <summary>
    /// Parses dash-separated line numbers, so "1-5-9" becomes [1, 5, 9]. A null or empty line gives
    /// an empty list, and any non-numeric token makes int.Parse throw.
    /// </summary>
    public List<int> GetLines()
    {
        var lines = new List<int>();
        if (!string.IsNullOrEmpty(line))
        {
            var items = line.Split('-');
            if (items != null || items.Length > 0)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    lines.Add(int.Parse(items[i]));
                }
            }
        }
        return lines;
    }

    public double GetUserMoney()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(userMoney));
    }

    public double GetJackPostMoney()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(money_jackpot));
    }

    /// <summary>
    /// Builds a nine-cell grid from dash-separated values read column by column and stores them row
    /// by row. Index i goes to row i % 3 and column i / 3, so the second value (i = 1) lands in
    /// cells[3] and the sixth (i = 5) in cells[7]. Values not supplied stay 0, and an empty string
    /// returns nine zeros.
    /// </summary>
    public List<int> GetItems()
    {
        var cells = new int[9];
        if (!string.IsNullOrEmpty(diamond_mobile))
        {
            var items = diamond_mobile.Split('-');
            for (int i = 0; i < items.Length; i++)
            {
                var row = i % 3;
                var column = i / 3;
                cells[row * 3 + column] = int.Parse(items[i]);
            }
        }
        return cells.ToList<int>();
    }
}
[Serializable]
public class MGameMiniItem
{
    public int money_bet;
    public double jackpot;
    public int multiple;
}
[Serializable]
public class MGameMiniData
{
    public List<MGameMiniItem> datas;
}
[Serializable]
public class MResultGameMiniItem
{
    public string value;
}
[Serializable]
public class MGameMiniPokerHistoryItem
{
    public string GameStartedTime;
    public string ResultText;
    public double WinloseAmount;
    public double BetAmount;
    public string MiniGameBettingId;
    public string GameId;

    public DateTime GetDateTime()
    {
        // Strips the "/Date(" and ")/" wrapper of a JSON date such as "/Date(1500000000000)/" and
        // passes the remaining number to Common.ConvertLongToDateTime. Anything left besides
        // digits makes long.Parse throw.
        var dateStr = GameStartedTime.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }
}
[Serializable]
public class MHistoryGameMiniData
{
    /// <summary>
    /// totalCount is a separate server value and is not derived from list.Count.
    /// </summary>
    public List<MGameMiniPokerHistoryItem> list;
    public int totalCount;
}
[Serializable]
public class MRankGameMiniData
{
    public List<MRankGameMiniItem> datas;
}
[Serializable]
public class MRankGameMiniItem
{
    public string name;
    public double money;

    public string GetMoney()
    {
        return Common.ConvertStringMoney(money);
    }
}
