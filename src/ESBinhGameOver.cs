/*
 * Parses the optional "result" array into ESPlayerBinhResult entries, and a missing key leaves the
 * list empty. IsHaveBonusChi is true when any player has a non-zero bonusChi, and false for an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

public class ESBinhGameOver
{
	public List<ESPlayerBinhResult> players;

	public ESBinhGameOver(SFSObject sfo)
	{
		players = new List<ESPlayerBinhResult>();
		if (sfo.ContainsKey("result"))
		{
			ISFSArray results = sfo.GetSFSArray("result");
			for (int i = 0; i < results.Count; i++)
			{
				players.Add(new ESPlayerBinhResult((SFSObject)results.GetSFSObject(i)));
			}
		}
	}

	public bool IsHaveBonusChi()
	{
		return players.Any((ESPlayerBinhResult a) => a.bonusChi != 0);
	}
}
