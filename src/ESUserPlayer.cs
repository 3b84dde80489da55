/*
 * Parses player and room snapshots from SmartFox objects into plain fields. ESUserPlayer holds the
 * room state and rebuilds its UserPlayer list from each playerList it receives. UserPlayingInfos
 * collects UserPlayingInfo records from a userList. UserPlayingInfo keeps balances, clamps local
 * money changes at zero, and stamps lastTimeUpdate when it is filled from the server, so
 * IsNewestUpdate can compare snapshots. Chat lines and money transfers are read in the same
 * key-by-key way.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;

public class ESUserPlayer {
    public string gameState;
    public int winnerIndex;
    public string roomMaster;
    public string currentTurn;
    public string jackPot;
    public List<int> currentCardGroup;
    public bool isLock;
    public List<SFSObject> playerList;
    public List<UserPlayer> pList;

    public ESUserPlayer () {
        currentCardGroup = new List<int>();
        playerList = new List<SFSObject>();
        pList = new List<UserPlayer>();
    }

    /// <summary>
    /// This is a partial update: only keys that are present overwrite fields, so values from
    /// earlier calls survive.
    /// </summary>
    public void SetUserPlayer (SFSObject sfo) {
        if (sfo.ContainsKey("jackPot")) {
            this.jackPot = sfo.GetUtfString("jackPot");
        }
        if (sfo.ContainsKey("gameState")) {
            this.gameState = sfo.GetUtfString("gameState");
        }
        if (sfo.ContainsKey("winnerIndex")) {
            this.winnerIndex = sfo.GetInt("winnerIndex");
        }
        if (sfo.ContainsKey("roomMaster")) {
            this.roomMaster = sfo.GetUtfString("roomMaster");
        }
        if (sfo.ContainsKey("currentTurn")) {
            this.currentTurn = sfo.GetUtfString("currentTurn");
        }
        if (sfo.ContainsKey("currentCardGroup")) {
            // The int array is copied into a new list that replaces the previous card group.
            this.currentCardGroup = sfo.GetIntArray("currentCardGroup").ToList();
        }

        if (sfo.ContainsKey("lockState")) {
            this.isLock = sfo.GetBool("lockState");
        }
        // A player list replaces pList. The playerList field is never filled here.
        if (sfo.ContainsKey("playerList")) {
            ISFSArray playerArray = sfo.GetSFSArray("playerList");
            this.pList = new List<UserPlayer>();
            for (int i = 0; i < playerArray.Count; i++) {
                UserPlayer player = new UserPlayer();
                // Each array element is cast to SFSObject and filled through
                // UserPlayer.SetUserPlayer.
                player.SetUserPlayer((SFSObject) playerArray.GetSFSObject(i));
                pList.Add(player);
                // Passes each player's display name to XODebug.LogWarning.
                XODebug.LogWarning("pArray " + player.displayName);
            }
        }
    }
}

public class UserPlayer {
    public int numCard;
    public string userName;
    public string displayName;
    public bool isViewer;
    public bool isCurrentWinner;
    public bool turnOff;
    public int position;
    public bool ready;

    public UserPlayer () { }

    /// <summary>
    /// Same partial-update rule: absent keys keep their earlier values.
    /// </summary>
    public void SetUserPlayer (SFSObject sfo) {
        if (sfo.ContainsKey("numCard")) {
            this.numCard = sfo.GetInt("numCard");
        }
        if (sfo.ContainsKey("userName")) {
            this.userName = sfo.GetUtfString("userName");
        }
        if (sfo.ContainsKey("displayName")) {
            this.displayName = sfo.GetUtfString("displayName");
        }
        if (sfo.ContainsKey("isViewer")) {
            this.isViewer = sfo.GetBool("isViewer");
        }
        if (sfo.ContainsKey("isCurrentWinner")) {
            this.isCurrentWinner = sfo.GetBool("isCurrentWinner");
        }
        if (sfo.ContainsKey("position")) {
            this.position = sfo.GetInt("position");
        }
        if (sfo.ContainsKey("turnOff")) {
            this.turnOff = sfo.GetBool("turnOff");
        }
        if (sfo.ContainsKey("ready")) {
            this.ready = sfo.GetBool("ready");
        }
    }
}

public class UserPlayingInfos {
    public List<UserPlayingInfo> players;
    public UserPlayingInfos() {
        players = new List<UserPlayingInfo>();
    }
    /// <summary>
    /// Appends to players without clearing, so a second call adds the same users again. Entries
    /// without "userInfo" are skipped, and a missing userList leaves players unchanged.
    /// </summary>
    public void SetUsers(SFSObject sfo) {
        ISFSArray pArray = null;
        if (sfo.ContainsKey("userList")) {
            pArray = sfo.GetSFSArray("userList");
        }
        if (pArray != null) {
            for (int i = 0; i < pArray.Count; i++) {
                SFSObject pInfo = (SFSObject)pArray.GetSFSObject(i);
                if(pInfo.ContainsKey("userInfo")) {
                    players.Add(new UserPlayingInfo((SFSObject)pInfo.GetSFSObject("userInfo")));
                }
            }
        }
    }
}

public class UserPlayingInfo {
    public string displayName;
    public string userName;
    public string avatar;
    public double money;
    public double coin;
    public double cash;
    public string sex;
    public int device;
    public string level;
    public string vipPoint;
    public int vipIndex;

    public bool isViewer;

    public System.DateTime lastTimeUpdate;

    public UserPlayingInfo() { }

    /// <summary>
    /// Builds a coin-only snapshot stamped with the current time.
    /// </summary>
    public UserPlayingInfo(double newCoin) {
        lastTimeUpdate = System.DateTime.Now;
        coin = newCoin;
    }

    /// <summary>
    /// Reads the user variable "userInfo" from the SmartFox user and parses it like any other
    /// payload.
    /// </summary>
    public UserPlayingInfo(SFSUser sfu) {
        SFSObject user = (SFSObject)sfu.GetVariable("userInfo").GetSFSObjectValue();
        SetUserPlayingInfo(user);
    }

    public UserPlayingInfo(SFSObject sfo) {
        SetUserPlayingInfo(sfo);
    }

    /// <summary>
    /// Balances arrive as strings and are parsed with double.Parse, which throws on non-numeric
    /// text. money is read before coin so that the fallback below uses the fresh value.
    /// </summary>
    public void SetUserPlayingInfo(SFSObject sfo) {
        this.lastTimeUpdate = System.DateTime.Now;
        if (sfo.ContainsKey("displayName")) {
            this.displayName = sfo.GetUtfString("displayName");
        }
        if (sfo.ContainsKey("userName")) {
            this.userName = sfo.GetUtfString("userName");
        }
        if (sfo.ContainsKey("avatar")) {
            this.avatar = sfo.GetUtfString("avatar");
        }
        if (sfo.ContainsKey("money")) {
            this.money = double.Parse(sfo.GetUtfString("money"));
        }
        // When coin is absent, coin copies money: money "1500" with no coin gives a coin of 1500.
        if (sfo.ContainsKey("coin")) {
            this.coin = double.Parse(sfo.GetUtfString("coin"));
        }
        else {
            this.coin = this.money;
        }
        if (sfo.ContainsKey("cash")) {
            this.cash = double.Parse(sfo.GetUtfString("cash"));
        }
        if (sfo.ContainsKey("sex")) {
            this.sex = sfo.GetUtfString("sex");
        }
        if (sfo.ContainsKey("vipPoint")) {
            this.vipPoint = sfo.GetUtfString("vipPoint");
        }
        if (sfo.ContainsKey("vipIndex")) {
            this.vipIndex = sfo.GetInt("vipIndex");
        }
        if (sfo.ContainsKey("device")) {
            this.device = sfo.GetInt("device");
        }

        if (sfo.ContainsKey("level")) {
            this.level = sfo.GetUtfString("level");
        }
    }

    /// <summary>
    /// Clamps at 0, so a coin of 100 plus -150 gives 0. None of the three money methods touch
    /// lastTimeUpdate.
    /// </summary>
    public void IncreaseMoney(double num) {
        this.coin += num;
        if (this.coin < 0) {
            this.coin = 0;
        }
    }

    /// <summary>
    /// A coin of 100 minus 150 gives 0 rather than -50.
    /// </summary>
    public void DecreaseMoney(double num) {
        this.coin -= num;
        if (this.coin < 0) {
            this.coin = 0;
        }
    }

    public void UpdateMoney(double num) {
        this.coin = num;
        if (this.coin < 0) {
            this.coin = 0;
        }
    }

    /// <summary>
    /// Copies only balances, VIP data and level. Names, avatar, sex and device stay as they are.
    /// </summary>
    public void UpdateInfo(UserPlayingInfo newInfo) {
        this.lastTimeUpdate = System.DateTime.Now;
        this.coin = newInfo.coin;
        this.money = newInfo.money;
        this.cash = newInfo.cash;
        this.vipIndex = newInfo.vipIndex;
        this.vipPoint = newInfo.vipPoint;
        this.level = newInfo.level;
    }

    /// <summary>
    /// Works like SetUserPlayingInfo without the identity fields, and coin again falls back to
    /// money when absent.
    /// </summary>
    public void UpdateInfo(SFSObject sfo) {
        this.lastTimeUpdate = System.DateTime.Now;
        if (sfo.ContainsKey("money")) {
            this.money = double.Parse(sfo.GetUtfString("money"));
        }
        if (sfo.ContainsKey("coin")) {
            this.coin = double.Parse(sfo.GetUtfString("coin"));
        }
        else {
            this.coin = this.money;
        }
        if (sfo.ContainsKey("cash")) {
            this.cash = double.Parse(sfo.GetUtfString("cash"));
        }
        if (sfo.ContainsKey("vipPoint")) {
            this.vipPoint = sfo.GetUtfString("vipPoint");
        }
        if (sfo.ContainsKey("vipIndex")) {
            this.vipIndex = sfo.GetInt("vipIndex");
        }

        if (sfo.ContainsKey("level")) {
            this.level = sfo.GetUtfString("level");
        }
    }

    /// <summary>
    /// The comparison is strict, so an equal time returns false.
    /// </summary>
    public bool IsNewestUpdate(System.DateTime time) {
        return this.lastTimeUpdate > time;
    }
}

public class ChatData {
    public string userName;
    public string displayName;
    public string chat;

    public ChatData () { }

    /// <summary>
    /// The "content" key feeds the chat field.
    /// </summary>
    public ChatData(SFSObject sfo) {
        if (sfo.ContainsKey("userName")) {
            this.userName = sfo.GetUtfString("userName");
        }
        if (sfo.ContainsKey("displayName")) {
            this.displayName = sfo.GetUtfString("displayName");
        }
        if (sfo.ContainsKey("content")) {
            this.chat = sfo.GetUtfString("content");
        }
    }
}

public class AddMoney {
    public string plusName;
    public string subName;
    public string plusMoney;
    public string subMoney;

    public AddMoney () { }

    /// <summary>
    /// All four values, including the amounts, are kept as strings.
    /// </summary>
    public void SetAddMoney(SFSObject sfo) {
        if (sfo.ContainsKey("plusName")) {
            this.plusName = sfo.GetUtfString("plusName");
        }
        if (sfo.ContainsKey("plusMoney")) {
            this.plusMoney = sfo.GetUtfString("plusMoney");
        }
        if (sfo.ContainsKey("subName")) {
            this.subName = sfo.GetUtfString("subName");
        }
        if (sfo.ContainsKey("subMoney")) {
            this.subMoney = sfo.GetUtfString("subMoney");
        }
    }
}
