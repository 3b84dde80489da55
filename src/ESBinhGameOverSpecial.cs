/*
 * Reads userName and, when present, the "result" array into ESSpecialBinhResult entries. Without
 * that key, result stays an empty list rather than null.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class ESBinhGameOverSpecial
{
	public string userName;

	public List<ESSpecialBinhResult> result;

	public ESBinhGameOverSpecial(SFSObject sfo)
	{
		result = new List<ESSpecialBinhResult>();
		userName = sfo.GetUtfString("userName");
		if (sfo.ContainsKey("result"))
		{
			ISFSArray results = sfo.GetSFSArray("result");
			for (int i = 0; i < results.Count; i++)
			{
				result.Add(new ESSpecialBinhResult((SFSObject)results.GetSFSObject(i)));
			}
		}
	}
}
