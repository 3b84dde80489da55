/*
 * Tracks a dice betting round fed by polled web data. UpdateGameInfo maps the server's payment
 * code to a local state, stamps the time and stores a countdown, which GetCountDown later reduces
 * by the time elapsed since then. UpdateHistory rebuilds the history list and AddHistory pushes
 * the latest round onto it, so UpdateHistory must run first. The remaining serializable classes
 * mirror web payloads and add helpers for dice totals, display strings and bet times.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class ESTaiXiu {
	public string gameState;
	public float countdown;
	public DateTime lastUpdate;
	public List<ESTaiXiuResult> histories;

	public string taiMoneyAll;
	public string taiMoneyMe;
	public string taiPlayer;
	public string xiuMoneyAll;
	public string xiuMoneyMe;
	public string xiuPlayer;

	public float moneyTaiBeted;
	public float moneyXiuBeted;

	public float maxTimeForGameOver;

	public int point;
	public int[] dice;

	public bool isNan;
	public bool isMaintainance;
	public bool isLogin;
	public bool isJustChangeState;

	public string vanId;

	public ESTaiXiuEvent txEvent;
    public UnityEngine.Sprite sprEventIcon;

	public ESTaiXiu() {
		Init();
	}

	/// <summary>
	/// Resets only the state and the bet fields. countdown, dice, point and histories are kept.
	/// </summary>
	void Init() {
		maxTimeForGameOver = 0;
		taiMoneyMe = "0";
		xiuMoneyMe = "0";
		moneyTaiBeted = 0;
		moneyXiuBeted = 0;
		gameState = "waiting";
	}

	/// <summary>
	/// Only resets when the server reports maintenance or no login. Otherwise every call refreshes
	/// lastUpdate, so the countdown is always measured from the latest poll.
	/// </summary>
	public void UpdateGameInfo(ESTaiXiuWebData taiXiuWebData) {
		isMaintainance = taiXiuWebData.IsMaintainance;
		isLogin = taiXiuWebData.login;
		if (isMaintainance || !isLogin) {
			Init();
		}
		else {
			string newState = "waiting";
			this.lastUpdate = DateTime.Now;
			// A payment code other than 0, 1 or 2 leaves newState at "waiting" and keeps the
			// previous countdown. Each countdown text must be a valid float, or float.Parse
			// throws.
			switch (taiXiuWebData.payment)
			{
				case "0":
					newState = "betting";
					countdown = float.Parse(taiXiuWebData.countdown);
					break;
				case "1":
					newState = "refun";
					countdown = float.Parse(taiXiuWebData.scountdown_delay);
					break;
				case "2":
					newState = "gameOver";
					countdown = float.Parse(taiXiuWebData.scountdown);
					dice = taiXiuWebData.result;
					this.point = 0;
					// point is the dice sum: 4, 5 and 2 give 11.
					foreach (int face in dice)
					{
						this.point += face;
					}
					break;
			}

			// isJustChangeState is true only on the call where the state changes.
			if (gameState != newState) {
                isJustChangeState = true;
            } else {
            	isJustChangeState = false;
            }

            // On the step from refun to gameOver, maxTimeForGameOver becomes the countdown minus
            // 2, but never less than 15. A countdown of 20 gives 18, and one of 12 gives 15.
            if (gameState == "refun" && newState == "gameOver") {
            	maxTimeForGameOver = countdown - 2;
            	if (maxTimeForGameOver < 15) {
            		maxTimeForGameOver = 15;
            	}
            }
            // On the step from gameOver to betting, Init sets the state to "waiting" rather than
            // "betting" and clears the player's own bets. The next poll with payment 0 then
            // switches to "betting" and raises isJustChangeState again.
            if (gameState == "gameOver" && newState == "betting") {
            	this.Init(); 
            } else {
				gameState = newState;
            }
			// These fields are refreshed on every logged-in poll, even right after Init. uval and
			// unum feed the xiu side, oval and onum feed the tai side, and "F0" drops the
			// decimals.
			vanId = taiXiuWebData.diceId.ToString();
            xiuMoneyAll = taiXiuWebData.uval.ToString("F0");
            xiuPlayer = taiXiuWebData.unum.ToString("F0");

			taiMoneyAll = taiXiuWebData.oval.ToString("F0");
			taiPlayer = taiXiuWebData.onum.ToString("F0");
		}
	}

	public void UpdateMeBet(ESTaiXiuWebUserData taiXiuWebUserData) {
		moneyTaiBeted = (float) taiXiuWebUserData.oval;
		moneyXiuBeted = (float) taiXiuWebUserData.uval;
	}

	/// <summary>
	/// Replaces the list on each call, and null records give an empty list. gate is 1 for totals
	/// above 10 and 0 otherwise. No 20-entry cap is applied here.
	/// </summary>
	public void UpdateHistory(ESTaiXiuWebHistory taiXiuWebHistory) {
		histories = new List<ESTaiXiuResult>();
		if (taiXiuWebHistory.records != null) {
			for (int i=0; i<taiXiuWebHistory.records.Count; i++) {
				histories.Add(new ESTaiXiuResult() {
					gate = taiXiuWebHistory.records[i].dice_total > 10 ? 1 : 0,
					point = taiXiuWebHistory.records[i].dice_total,
					id = taiXiuWebHistory.records[i].sessid.ToString(),
				});
			}
		}
	}

	/// <summary>
	/// Needs histories to exist, so UpdateHistory must have run first. The newest round goes first,
	/// and the list is trimmed back to 20 by dropping the oldest entry.
	/// </summary>
	public void AddHistory() {
		histories.Insert(0, new ESTaiXiuResult() {
			gate = point > 10 ? 1 : 0,
			point = point,
			id = vanId
		});
		if (histories.Count > 20) {
			histories.RemoveAt(histories.Count-1);
		}
	}

	/// <summary>
	/// Returns 30 while the game is unavailable. Otherwise it returns countdown minus the seconds
	/// since lastUpdate, floored at 0. Example: a countdown of 25 read 7.5 s ago gives 17.5.
	/// </summary>
	public float GetCountDown () {
		if (isMaintainance || !isLogin) {
			return 30;
		}
		var seconds = (float) (DateTime.Now - lastUpdate).TotalSeconds;
		seconds = countdown - seconds;
		return seconds <= 0 ? 0 : seconds;
	}

	/// <summary>
	/// Returns 1 for a total above 10 and 0 otherwise, so 11 gives 1 and 10 gives 0.
	/// </summary>
	public int GateWin () {
		return point > 10 ? 1 : 0;
	}
}

public class ESTaiXiuResult {
	public int point;
	public int gate;
	public string id;
}

[System.Serializable]
public class ESTaiXiuWebDetail {
	public int total;
	public ESTaiXiuWebDetailAllBet data;

	/// <summary>
	/// Wraps the session code in a Unity rich-text color tag and follows it with the start time in
	/// brackets.
	/// </summary>
	public override string ToString() {
		return "Phiên: <color='#FFF800FF'>#"+data.sess_code + "</color> (" + data.StartedTime + ")";
	}

	public int Total() {
		return data.DiceNumber1 + data.DiceNumber2 + data.DiceNumber3;
	}
}

[System.Serializable]
public class ESTaiXiuWebDetailAllBet {
	public List<ESTaiXiuWebDetailBet> tai;
	public List<ESTaiXiuWebDetailBet> xiu;

	public int DiceNumber1;
	public int DiceNumber2;
	public int DiceNumber3;

	public double totalBetTai;
	public double totalRefunTai;
	public double totalBetXiu;
	public double totalRefunXiu;
	public string StartedTime;
	public string sess_code;
}

[System.Serializable]
public class ESTaiXiuWebDetailBet {
	public string CreatedBy;
	public string BetTime;
	public double BetAmount;
	public double RefundAmount;
	public double WinloseAmount;

	/// <summary>
	/// Strips the "/Date(" and ")/" wrapper and parses the rest as milliseconds, so "/Date(123)/"
	/// yields 123. Any other text left over makes long.Parse throw.
	/// </summary>
	public DateTime GetDateTime() {
		string digits = this.BetTime.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
		long milliseconds = long.Parse(digits);
		return Common.ConvertLongToDateTime(milliseconds);
	}
}

#region Web

[System.Serializable]
public class ESTaiXiuWebData {
	public bool IsMaintainance;

	// thoi gian nhan tien cuoc
	public string countdown;

	// thoi gian trả cầu
	public string scountdown;

	// thoi gian delay hien tra cau
	public string scountdown_delay;

	public int diceId;
	public bool login;

	// so nguoi dat
	public int onum;
	// tong so tien
	public double oval;

	// so nguoi dat
	public int unum;
	// so tien
	public double uval;

	// 0: betting, 1: refun, 2 gameover
	public string payment;

	public int[] result;
}
[System.Serializable]
public class ESTaiXiuWebUserData {
	public string currency;
	public double uval;
	public double oval;
	public double currentBlance;
	public bool login;
}

[System.Serializable]
public class ESTaiXiuWebHistory {
	public List<ESTaiXiuWebHistoryItem> records;
}

[System.Serializable]
public class ESTaiXiuWebHistoryItem {
	public int dice_total;
	public int sessid;
}

[System.Serializable]
public class ESTaiXiuBetResponse {
	public bool status;
	public string failed;
	public string success;
}



[System.Serializable]
public class ESTaiXiuWebStatisticItem {
	public int DiceNumber1;
	public int DiceNumber2;
	public int DiceNumber3;
	public int Id;
	public string StartedTime;
	public string FinishedTime;

	public bool BetResult;

	public int GetTotal() {
		return DiceNumber1 + DiceNumber2 + DiceNumber3;
	}

	/// <summary>
	/// Example: Id 7 with dice 6, 5 and 1 gives "#7 - TÀI 12 (6+5+1)".
	/// </summary>
	public override string ToString() {
		var total = GetTotal();
		return "#" + Id + " - " + (total > 10 ? "TÀI" : "XỈU") + " " + total + " (" + DiceNumber1 + "+" + DiceNumber2 + "+" + DiceNumber3 + ")";
	}
}

[System.Serializable]
public class ESTaiXiuWebChatItem {
	public int Id;
	public string Username;
	public string Content;
	public string Create;

	/// <summary>
	/// The first character of Content is the VIP digit read by GetVip, and it is cut off here, so
	/// Content needs at least one character. Names with vip above 0 get extra leading spaces.
	/// Example: "3hello" shows the colored name followed by "hello".
	/// </summary>
	public string GetContent(int vip) {
		string line = "<color=" + GetColorVip(vip) + ">" + (vip > 0 ? "      [" : "["  ) + Username + "]: </color>";
		line += Content.Substring(1);
		return line;
	}

	/// <summary>
	/// Parses only the first character, so the result is 0 to 9. An empty Content or a non-digit
	/// returns 0 through the catch.
	/// </summary>
	public int GetVip() {
		try {
			return int.Parse(Content.Substring(0, 1));
		} catch (Exception) {
			return 0;
		}
	}

	/// <summary>
	/// Levels 1 to 10 map to fixed hex colors. Any other value, including 0, gets the default
	/// color.
	/// </summary>
	public string GetColorVip(int vip) {
		switch (vip) {
		case 1:
			return "#bd805a";
		case 2:
			return "#b3b6b8";
		case 3:
			return "#e1c089";
		case 4:
			return "#8dcd5c";
		case 5:
			return "#d477cf";
		case 6:
			return "#76d7a8";
		case 7:
			return "#8599d7";
		case 8:
			return "#e27778";
		case 9:
			return "#81c3d3";
		case 10:
			return "#947dc4";
		default:
			return "#8ae8ff";
		}
	}
	
}

[System.Serializable]
public class ESTaiXiuWebResult {
	public int refundBido;
	public int refundBidu;
	public int winAmount;
}

[System.Serializable]
public class ESTaiXiuWebMyHistory {
	public int totalCount;
	public List<ESTaiXiuWebMyHistoryItem> list;
}

[System.Serializable]
public class ESTaiXiuWebMyHistoryItem {
	public int GameId;
	public string BetTime;
	public string ResultText;
	public double BetAmount;
	public double RefundAmount;
	public double WinloseAmount;

	public bool BetFor;
	public bool BetResult;

	public DateTime GetDateTime() {
		string digits = this.BetTime.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
		long milliseconds = long.Parse(digits);
		return Common.ConvertLongToDateTime(milliseconds);
	}
}


[System.Serializable]
public class ESTaiXiuEvent {
	public bool HasEventTX;
	public string UrlEventTX;
	public string ImageEventTX;
	public string NameEventTX;
}

#endregion

#region Test
[System.Serializable]
public class ESTestSpecialCard {
    public int[] cards1;
    public int[] cards2;
    public int[] cards3;
    public int[] cards4;

    public ESTestSpecialCard() {
        cards1 = new int[0];
        cards2 = new int[0];
        cards3 = new int[0];
        cards4 = new int[0];
    }

    /// <summary>
    /// Packs the four card arrays under the keys cardArray1 to cardArray4. By default each array is
    /// empty.
    /// </summary>
    public SFSObject GetSFSObject() {
        SFSObject sfo = new SFSObject();
        sfo.PutIntArray("cardArray1", cards1);
        sfo.PutIntArray("cardArray2", cards2);
        sfo.PutIntArray("cardArray3", cards3);
        sfo.PutIntArray("cardArray4", cards4);

        return sfo;
    }
}

#endregion
