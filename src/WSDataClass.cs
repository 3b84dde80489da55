/*
 * Serializable shapes for web-service replies about jackpots, game URLs, game locks and events,
 * with small helpers that filter, order or convert the parsed data. The jackpot helpers read the
 * deserialized data list and return new lists, leaving data itself unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region TopJackpot
[Serializable]
public class WSTopJackpot
{
    public List<WSTopJackpotItem> data;

    public List<WSTopJackpotItem> GetDataByBet(int bet)
    {
        // A RoomBet of -1 matches every bet. For bet 100, active items with RoomBet -1 or 100 are
        // kept and sorted from the largest GetAmount down.
        return data.Where(a => (a.RoomBet == -1 || a.RoomBet == bet) && a.IsActive).OrderByDescending(a => a.GetAmount()).ToList();
    }

    public List<WSTopJackpotItem> GetDataByIdGame(int typeGame, int idGame)
    {
        // A null data list yields a new empty list instead of an exception; matches are sorted by
        // RoomBet, smallest first.
        if (data != null)
        {
            return data.Where(a => a.IsActive && a.GameType == Common.LinkGameId(typeGame, idGame)).OrderBy(a => a.RoomBet).ToList();
        }
        return new List<WSTopJackpotItem>();
    }
}

[Serializable]
public class WSTopJackpotItem
{
    public int Id;
    public int GameType;
    public string GameName;
    public double Amount;
    public int RoomBet;
    public int Multiple;
    public bool IsActive;

    public double GetAmount()
    {
        // Multiple scales the amount only when it is positive: Amount 5000 with Multiple 2 gives
        // 10000, while 0 or a negative Multiple returns Amount unchanged.
        if (Multiple > 0)
            return Amount * Multiple;
        return Amount;
    }
}
#endregion

#region DataGame
[Serializable]
public class WSPeldaTorBaseResponse
{
    public bool status;
    public string failed;
    public string success;
}

[Serializable]
public class WSGetUrlGameResponse
{
    public string Url;
    public double Money;
}

[Serializable]
public class WSGetListGameLockResponse
{
    public List<WSGetListTypeGameLockResponse> data;
}

[Serializable]
public class WSGetListTypeGameLockResponse
{
    public string CateName;
    public List<WSGetListGameLockResponseItem> ListGame;
}

[Serializable]
public class WSGetListGameLockResponseItem
{
    public int Id;
    public int UserId;
    public int GameCateId;
    public int GameId;
    public string GameName;
    public bool IsPlay;
}
#endregion

#region WSAllTopJackpot

[Serializable]
public class WSGetAllTopJackpotResponse
{
    public List<WSGetAllTopJackpotItem> data;
}

[Serializable]
public class WSGetAllTopJackpotItem
{
    public string GameName;
    public string UserName;
    public string CreatedDate;
    public double Amount;

    public DateTime GetDateTime()
    {
        // Parsing uses the current culture, so the same CreatedDate text can read differently
        // under different locales; a null string gives DateTime.MinValue.
        return Convert.ToDateTime(CreatedDate);
    }
}

#endregion

#region WSCheckEvent

[Serializable]
public class WSCheckEventResponse
{
    public bool HasEvent;
    public string UrlEvent;
}

#endregion
