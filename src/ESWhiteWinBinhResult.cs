/*
 * Reads one player's record: three scores and money as strings, the isBinhLung flag and an
 * int-array description. Unlike PlayerObject, it reads every key without first checking that the
 * key is present.
 */
using Sfs2X.Entities.Data;

public class ESWhiteWinBinhResult
{
	public string userName;

	public string displayName;

	public string score1;

	public string score2;

	public string score3;

	public string money;

	public bool isBinhLung;

	public int[] description;

	public ESWhiteWinBinhResult(SFSObject sfo)
	{
		userName = sfo.GetUtfString("userName");
		displayName = sfo.GetUtfString("displayName");
		score1 = sfo.GetUtfString("score1");
		score2 = sfo.GetUtfString("score2");
		score3 = sfo.GetUtfString("score3");
		money = sfo.GetUtfString("money");
		isBinhLung = sfo.GetBool("isBinhLung");
		description = sfo.GetIntArray("description");
	}
}
