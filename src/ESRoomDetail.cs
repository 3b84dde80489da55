/*
 * Turns server payloads into room settings and lobby invitations. ESRoomDetail fills itself from
 * an SFSObject in its constructor, while InviteInLobby starts empty and is filled later by
 * SetInivite. In both, a key missing from the payload leaves its field at the default. Each type
 * then derives a minimum join amount with GetMinMoney, and ESRoomDetail also builds a rule label
 * with GetRule.
 */
using System;
using LitJson;
using Sfs2X.Entities.Data;

public class ESRoomDetail {
    public string description;
    public int roomBet;

    public bool hideCard;

    public bool isDice;
    public bool isSolo;
    public bool hassPass;
    public bool isLock;

    public string roomPass;

    public string roomName;

    public bool listDauGiai;
    public bool persis;
    public bool isGiaiDau;

    public string statTime;
    public string endTime;

    public int minMoneyJoin;

    public int maxBet;
    public int minBet;

    public string[] chipType;

    public ESRoomDetail() { }

    /// <summary>
    /// Every key is optional, so a field whose key is absent keeps its default of 0, false or null.
    /// </summary>
    public ESRoomDetail(SFSObject sfo) {
        if (sfo.ContainsKey("roomBet")) {
            // GetLong is tried first and its result is cast to int. If GetLong throws, for example
            // because the value is stored as an int, the catch reads it with GetInt instead.
            try {
                this.roomBet = (int) sfo.GetLong("roomBet");
            } catch (Exception) {
                this.roomBet = sfo.GetInt("roomBet");
            }
        }

        if (sfo.ContainsKey("minMoneyJoin")) {
            // Uses the same long-then-int fallback as roomBet.
            try {
                this.minMoneyJoin = (int) sfo.GetLong("minMoneyJoin");
            }
            catch (Exception) {
                this.minMoneyJoin = sfo.GetInt("minMoneyJoin");
            }
        }

        if (sfo.ContainsKey("hiddenCard")) {
            this.hideCard = sfo.GetBool("hiddenCard");
        }

        if (sfo.ContainsKey("roomPass")) {
            this.roomPass = sfo.GetUtfString("roomPass");
        }

        if (sfo.ContainsKey("description")) {
            this.description = sfo.GetUtfString("description");
        }

        if (sfo.ContainsKey("roomName")) {
            this.roomName = sfo.GetUtfString("roomName");
        }
        if (sfo.ContainsKey("isDice")) {
            this.isDice = sfo.GetBool("isDice");
        }
        if (sfo.ContainsKey("isSolo")) {
            this.isSolo = sfo.GetBool("isSolo");
        }
        // The payload key "hasPass" feeds the field hassPass, and "startTime" below feeds
        // statTime.
        if (sfo.ContainsKey("hasPass")) {
            this.hassPass = sfo.GetBool("hasPass");
        }
        if (sfo.ContainsKey("isLock")) {
            this.isLock = sfo.GetBool("isLock");
        }
        // Only the presence of this key matters. Its value is never read, so any value sets
        // listDauGiai to true.
        if (sfo.ContainsKey("listDauGiai")) {
            this.listDauGiai = true;
        }

        if (sfo.ContainsKey("isPersis")) {
            this.persis = sfo.GetBool("isPersis");
        }

        if (sfo.ContainsKey("startTime")) {
            this.statTime = sfo.GetUtfString("startTime");
        }

        if (sfo.ContainsKey("endTime")) {
            this.endTime = sfo.GetUtfString("endTime");
        }

        if (sfo.ContainsKey("maxBet")) {
            this.maxBet = sfo.GetInt("maxBet");
        }

        if (sfo.ContainsKey("minBet")) {
            this.minBet = sfo.GetInt("minBet");
        }

        if (sfo.ContainsKey("chipType")) {
            // chipType arrives as JSON text, which LitJson parses into a string array.
            this.chipType = JsonMapper.ToObject<string[]>(sfo.GetUtfString("chipType"));
        }
    }

    /// <summary>
    /// Returns the first positive source: minMoneyJoin, then minBet, otherwise ten times roomBet.
    /// Example: with minMoneyJoin 0, minBet 0 and roomBet 500 it returns 5000; with minBet 2000 it
    /// returns 2000.
    /// </summary>
    public int GetMinMoney() {
        if (minMoneyJoin > 0) {
            return minMoneyJoin;
        }
        if (minBet > 0) {
            return minBet;
        }

        return roomBet*10;
    }

    /// <summary>
    /// isGiaiDau is checked before isDice. For dice rooms the hideCard label is appended after a
    /// comma only when hideCard is set.
    /// </summary>
    public string GetRule() {
        if (isGiaiDau) {
            return "Đấu giải";
        }

        if (isDice) {
            return "Xóc Đĩa" + (hideCard ? ", Ẩn bài" : string.Empty);
        }
        return (hideCard ? "Ẩn bài" : "Hiện bài");
    }
}

/// <summary>
/// Unlike ESRoomDetail, roomBet is kept here as a string and is parsed only in GetMinMoney.
/// </summary>
public class InviteInLobby
{
    public string avatar;
    public string userName;
    public string displayName;
    public string roomBet;
    public int roomId;
    public string roomName;
    public string message;
    public string roomPass;
    public string gameType;
    public int minMoneyToJoin;

    public InviteInLobby()
    {
    }

    public void SetInivite(SFSObject sfo)
    {
        if (sfo.ContainsKey("avatar"))
        {
            this.avatar = sfo.GetUtfString("avatar");
        }
        if (sfo.ContainsKey("userName"))
        {
            this.userName = sfo.GetUtfString("userName");
        }
        if (sfo.ContainsKey("displayName"))
        {
            this.displayName = sfo.GetUtfString("displayName");
        }
        if (sfo.ContainsKey("roomBet"))
        {
            this.roomBet = sfo.GetUtfString("roomBet");
        }
        if (sfo.ContainsKey("roomId"))
        {
            this.roomId = sfo.GetInt("roomId");
        }
        if (sfo.ContainsKey("roomName"))
        {
            this.roomName = sfo.GetUtfString("roomName");
        }
        if (sfo.ContainsKey("message"))
        {
            this.message = sfo.GetUtfString("message");
        }
        if (sfo.ContainsKey("roomPass"))
        {
            this.roomPass = sfo.GetUtfString("roomPass");
        }
        if (sfo.ContainsKey("gameType"))
        {
            this.gameType = sfo.GetUtfString("gameType");
        }

        if (sfo.ContainsKey("minMoneyJoin")) {
            // Here minMoneyJoin is read with GetInt only, with no long fallback.
            this.minMoneyToJoin = sfo.GetInt("minMoneyJoin");
        }
    }

    /// <summary>
    /// Returns minMoneyToJoin when it is positive, otherwise ten times roomBet parsed as an int.
    /// Example: roomBet "1000" gives 10000. A null or non-numeric roomBet leaves bet at 0, so the
    /// method returns 0.
    /// </summary>
    public int GetMinMoney() {
        if (minMoneyToJoin > 0) {
            return minMoneyToJoin;
        }

        int bet = 0;
        int.TryParse(roomBet, out bet);
        return bet*10;
    }
}
