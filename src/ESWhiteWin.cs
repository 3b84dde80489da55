/*
 * Parses a payload in which "winner", "whiteWinType", "cards" and "playerList" are each optional.
 * Absent keys leave null, 0 or an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

public class ESWhiteWin
{
	public string winner;

	public int whiteWinType;

	public List<int> cards;

	public List<PlayerObject> playerList;

	public ESWhiteWin(SFSObject sfo)
	{
		cards = new List<int>();
		playerList = new List<PlayerObject>();
		if (sfo.ContainsKey("winner"))
		{
			winner = sfo.GetUtfString("winner");
		}
		if (sfo.ContainsKey("whiteWinType"))
		{
			whiteWinType = sfo.GetInt("whiteWinType");
		}
		if (sfo.ContainsKey("cards"))
		{
			cards = sfo.GetIntArray("cards").ToList();
			// The card values are sorted ascending, so [40, 3, 17] becomes [3, 17, 40] and the
			// order received is not kept.
			cards = cards.OrderBy((int a) => a).ToList();
		}
		if (sfo.ContainsKey("playerList"))
		{
			ISFSArray players = sfo.GetSFSArray("playerList");
			for (int i = 0; i < players.Count; i++)
			{
				PlayerObject playerObject = new PlayerObject();
				playerObject.SetPlayerObject((SFSObject)players.GetSFSObject(i));
				playerList.Add(playerObject);
			}
		}
	}
}
