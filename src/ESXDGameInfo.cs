/*
 * Parses a dice room's state and its round results from SmartFox objects. ESXDGameInfo reads the
 * top-level fields and builds the nested statistic and room-master objects. ESXDGameResult builds
 * one ESXDPlayerResult per array entry and can look one up by player name.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System.Linq;

public class ESXDGameInfo {
    public string gameState;
    public string jackPot;
    public int remainTime;
    public int redNumber;
    public int whiteNumber;

    public ESXDStatistic statistic;
    public ESXDMasterInfo masterInfo;

    public ESXDGameInfo(SFSObject sfo) {
        // Only remainTime is checked for presence. Every other key, including both nested objects,
        // is read directly.
        gameState = sfo.GetUtfString("gameState");
        jackPot = sfo.GetUtfString("jackPot");
        if (sfo.ContainsKey("remainTime")) {
            remainTime = sfo.GetInt("remainTime");
        }
        redNumber = sfo.GetInt("redNumber");
        whiteNumber = sfo.GetInt("whiteNumber");

        statistic = new ESXDStatistic((SFSObject) sfo.GetSFSObject("statistic"));
        masterInfo = new ESXDMasterInfo((SFSObject) sfo.GetSFSObject("roomMasterInfo"));
    }
}


public class ESXDStatistic {
    public List<int> resultQueue;

    public ESXDStatistic(SFSObject sfo) {
        resultQueue = sfo.GetIntArray("resultQueue").ToList();
    }
}

public class ESXDMasterInfo {
    public bool isRoomMaster;
    public string playerName;
    public bool isBot;
    public bool isQuit;

    public ESXDMasterInfo(SFSObject sfo) {
        isRoomMaster = sfo.GetBool("isRoomMaster");
        playerName = sfo.GetUtfString("playerName");
        isBot = sfo.GetBool("isBot");
        isQuit = sfo.GetBool("isQuit");
    }
}

public class ESXDGameResult {
    public List<ESXDPlayerResult> playerResult;

    public ESXDGameResult(SFSObject sfo) {
        playerResult = new List<ESXDPlayerResult>();
        ISFSArray pResult = sfo.GetSFSArray("playerResult");
        for (int i = 0; i < pResult.Count; i++) {
            playerResult.Add(new ESXDPlayerResult((SFSObject) pResult.GetSFSObject(i)));
        }
    }

    /// <summary>
    /// Returns the first result whose playerName exactly equals username, or null if none matches.
    /// </summary>
    public ESXDPlayerResult GetResultByUserName(string username) {
        if (playerResult != null) {
            return playerResult.FirstOrDefault(a => a.playerName.Equals(username));
        }
        return null;
    }
}

public class ESXDPlayerResult {
    public bool isRoomMaster;
    public string playerName;
    public int cash;
    public double totalAdd;

    public ESXDPlayerResult(SFSObject sfo) {
        isRoomMaster = sfo.GetBool("isRoomMaster");
        // The nested "betInfo" object holds the name, the cash and an array that is also keyed
        // "betInfo".
        SFSObject betInfo = (SFSObject) sfo.GetSFSObject("betInfo");
        playerName = betInfo.GetUtfString("playerName");
        cash = betInfo.GetInt("cash");

        ISFSArray bets = betInfo.GetSFSArray("betInfo");
        // totalAdd is the sum of the totalAdd of every bet entry: entries of 100 and 250 give 350.
        totalAdd = 0;
        for (int i = 0; i < bets.Count; i++) {
            totalAdd += ((SFSObject) bets.GetSFSObject(i)).GetInt("totalAdd");
        }
    }
}
