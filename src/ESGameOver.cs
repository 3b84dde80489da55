/*
 * Parses a game-over payload in which "winners", "winner" and "playerList" are each optional.
 * Absent keys leave the two lists empty and winner null.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

public class ESGameOver
{
	public List<string> winners;

	public string winner;

	public List<PlayerObject> playerList;

	public ESGameOver(SFSObject sfo)
	{
		winners = new List<string>();
		playerList = new List<PlayerObject>();
		if (sfo.ContainsKey("winners"))
		{
			winners = sfo.GetUtfStringArray("winners").ToList();
		}
		if (sfo.ContainsKey("winner"))
		{
			winner = sfo.GetUtfString("winner");
		}
		if (sfo.ContainsKey("playerList"))
		{
			ISFSArray players = sfo.GetSFSArray("playerList");
			for (int i = 0; i < players.Count; i++)
			{
				PlayerObject playerObject = new PlayerObject();
				// SetPlayerObject copies only the keys present in each element, so missing fields
				// keep PlayerObject's defaults.
				playerObject.SetPlayerObject((SFSObject)players.GetSFSObject(i));
				playerList.Add(playerObject);
			}
		}
	}
}
