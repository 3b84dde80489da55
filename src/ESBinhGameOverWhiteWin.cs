/*
 * Builds ESWhiteWinBinhResult entries from the optional "result" array. The list is empty, not
 * null, when the key is absent.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class ESBinhGameOverWhiteWin
{
	public List<ESWhiteWinBinhResult> result;

	public ESBinhGameOverWhiteWin(SFSObject sfo)
	{
		result = new List<ESWhiteWinBinhResult>();
		if (sfo.ContainsKey("result"))
		{
			ISFSArray results = sfo.GetSFSArray("result");
			for (int i = 0; i < results.Count; i++)
			{
				result.Add(new ESWhiteWinBinhResult((SFSObject)results.GetSFSObject(i)));
			}
		}
	}
}
