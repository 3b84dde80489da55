/*
 * Holds a game-history row, mostly as string fields, plus a list type for per-user stop-money
 * entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MHistoryDetailItem
{

    public String id;
    public String vanid;
    public String userid;
    public String gameid;
    public String roombet;
    public String startmoney;
    public String stopmoney;
    public int addmoney;
    public int maxbet;
    public String datetime;
    public int totalbet;
    public String username;
    public String name;

    /// <summary>
    /// Returns the text before the first space, e.g. "day time" gives "day"; a value without spaces
    /// comes back whole.
    /// </summary>
    public String GetDateTime()
    {
        String[] parts = datetime.Split(' ');

        return parts[0];
    }
}

[Serializable]
public class MHistoryDetailStopMoney
{
    public String userid;
    public String money;
    public int moneyAdd;
}

[Serializable]
public class MHistoryDetailStopMoneyData
{
    public List<MHistoryDetailStopMoney> datas;

    public MHistoryDetailStopMoneyData()
    {
        this.datas = new List<MHistoryDetailStopMoney>();
    }
}
