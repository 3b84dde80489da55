/*
 * Holds one player's fields taken from a server SFSObject. SetPlayerObject copies only keys that
 * are present, so absent keys keep earlier values: null strings, the empty cards list and
 * resultPosition 0.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

public class PlayerObject
{
	public string userName;

	public string displayName;

	public string description;

	public string money;

	public string moneyInHand;

	public List<int> cards;

	public int resultPosition;

	public PlayerObject()
	{
		cards = new List<int>();
	}

	public void SetPlayerObject(SFSObject sfo)
	{
		if (sfo.ContainsKey("userName"))
		{
			userName = sfo.GetUtfString("userName");
		}
		if (sfo.ContainsKey("displayName"))
		{
			displayName = sfo.GetUtfString("displayName");
		}
		if (sfo.ContainsKey("description"))
		{
			description = sfo.GetUtfString("description");
		}
		if (sfo.ContainsKey("money"))
		{
			money = sfo.GetUtfString("money");
		}
		if (sfo.ContainsKey("moneyInHand"))
		{
			moneyInHand = sfo.GetUtfString("moneyInHand");
		}
		if (sfo.ContainsKey("cards"))
		{
			cards = sfo.GetIntArray("cards").ToList();
		}
		if (sfo.ContainsKey("resultPosition"))
		{
			// The position arrives as text, and int.Parse throws a FormatException if that text is
			// not an integer.
			resultPosition = int.Parse(sfo.GetUtfString("resultPosition"));
		}
	}
}
