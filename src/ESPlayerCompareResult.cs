/*
 * Holds one comparison entry: a userName and its per-chi compareArrays. GetTotalChi sums the array
 * and returns 0 when it is null.
 */
using Sfs2X.Entities.Data;

public class ESPlayerCompareResult
{
	public string userName;

	public int[] compareArrays;

	public ESPlayerCompareResult(SFSObject sfo)
	{
		userName = sfo.GetUtfString("userName");
		compareArrays = sfo.GetIntArray("compareArrays");
	}

	public int GetTotalChi()
	{
		if (compareArrays == null)
		{
			return 0;
		}
		int total = 0;
		foreach (int chi in compareArrays)
		{
			total += chi;
		}
		return total;
	}
}
