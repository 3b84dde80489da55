/*
 * Builds ESBCPlayerResult entries from the "playerResult" array of a server SFSObject and finds
 * one entry by player name.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

public class ESBCGameResult
{
	public List<ESBCPlayerResult> playerResult;

	public ESBCGameResult(SFSObject sfo)
	{
		playerResult = new List<ESBCPlayerResult>();
		ISFSArray results = sfo.GetSFSArray("playerResult");
		for (int i = 0; i < results.Count; i++)
		{
			playerResult.Add(new ESBCPlayerResult((SFSObject)results.GetSFSObject(i)));
		}
	}

	public ESBCPlayerResult GetResultByUserName(string username)
	{
		if (playerResult != null)
		{
			// Returns the first entry whose playerName matches username exactly, with ordinal and
			// case-sensitive comparison, or null when none matches.
			return playerResult.FirstOrDefault((ESBCPlayerResult a) => a.playerName.Equals(username));
		}
		return null;
	}
}
