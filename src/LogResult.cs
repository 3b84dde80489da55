/*
 * Holds a page of log entries with a count; each entry's GetDateTime strips the /Date(...)/
 * wrapper from datetime and converts the number through Common.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ESSlotType1Log
{
    public List<ESSlotType1LogItem> Entities;
    public int Count;
}

[Serializable]
public class ESSlotType1LogItem
{
    public String vanid;
    public String datetime;
    public string roombet;
    public string addmoney;

    public DateTime GetDateTime()
    {
        var milliseconds = datetime.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(milliseconds));
    }
}
