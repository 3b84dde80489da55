/*
 * Reads one player's result. It takes the room-master flag, then from the nested "betInfo" object
 * the player name and the "totalAdd" of each bet in its inner "betInfo" array.
 */
using Sfs2X.Entities.Data;

public class ESBCPlayerResult
{
	public bool isRoomMaster;

	public string playerName;

	public double moneyAdd;

	public ESBCPlayerResult(SFSObject sfo)
	{
		isRoomMaster = sfo.GetBool("isRoomMaster");
		SFSObject betInfo = (SFSObject)sfo.GetSFSObject("betInfo");
		playerName = betInfo.GetUtfString("playerName");
		ISFSArray bets = betInfo.GetSFSArray("betInfo");
		for (int i = 0; i < bets.Count; i++)
		{
			SFSObject bet = (SFSObject)bets.GetSFSObject(i);
			int totalAdd = bet.GetInt("totalAdd");
			// Zero and negative totals are skipped, so bets of 100, -50 and 30 give a moneyAdd of
			// 130.
			if (totalAdd > 0)
			{
				moneyAdd += (double)totalAdd;
			}
		}
	}
}
