/*
 * Holds one row of a special result, with name, display, money and totalChi all read as UTF
 * strings and none parsed as numbers.
 */
using Sfs2X.Entities.Data;

public class ESSpecialBinhResult
{
	public string name;

	public string display;

	public string money;

	public string totalChi;

	public ESSpecialBinhResult(SFSObject sfo)
	{
		name = sfo.GetUtfString("name");
		display = sfo.GetUtfString("display");
		money = sfo.GetUtfString("money");
		totalChi = sfo.GetUtfString("totalChi");
	}
}
