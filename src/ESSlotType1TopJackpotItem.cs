/*
 * Holds one top-jackpot entry; GetDateTime strips the /Date(...)/ wrapper from CreatedDate and
 * passes the remaining number to Common.ConvertLongToDateTime.
 */
using System;

[Serializable]
public class ESSlotType1TopJackpotItem
{
    public String CreatedDate;
    public double TransactionExchangeAmount;
    public String TransactionEffectedUserName;
    public int ReferenceTableName;

    public DateTime GetDateTime()
    {
        var milliseconds = CreatedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(milliseconds));
    }
}
