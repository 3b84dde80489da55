/*
 * Holds a lucky-spin result; money strings are normalized by Common before parsing, and
 * GetResultIdx maps result codes to indexes 0 to 9.
 */
using System;
using UnityEngine;

[Serializable]
public class MLuckySpinData
{
    public int numberSpin;
    public int resultIndex;
    public String msg;
    public String resultDes;
    public String timeSpin;
    public int soTienCuoc;
    public string userMoney;
    public string jackpot;
    public string moneyAdd;

    public double GetUserMoney()
    {
        // double.Parse throws if the normalized string is not a number.
        return double.Parse(Common.ConvertStringMoneyToNormalString(userMoney));
    }

    public double GetJackpot()
    {
        return double.Parse(Common.ConvertStringMoneyToNormalString(jackpot));
    }

    /// <summary>
    /// Codes 11 and 1 share 0, codes 12 and 7 share 1, and the rest map one to one, e.g. 8 gives 3;
    /// any other code returns -1.
    /// </summary>
    public int GetResultIdx()
    {
        switch(resultIndex)
        {
            case 11:
            case 1:
                return 0;
            case 12:
            case 7:
                return 1;
            case 3:
                return 2;
            case 8:
                return 3;
            case 5:
                return 4;
            case 6:
                return 5;
            case 4:
                return 6;
            case 9:
                return 7;
            case 10:
                return 8;
            case 2:
                return 9;
        }

        return -1;
    }
}
