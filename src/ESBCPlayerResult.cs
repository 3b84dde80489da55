using Sfs2X.Entities.Data;

public class ESBCPlayerResult
{
	public bool isRoomMaster;

	public string playerName;

	public double moneyAdd;

	/// <summary>
	/// moneyAdd sums only the positive totalAdd values; adds of 5, -3 and 2 give 7.
	/// </summary>
	public ESBCPlayerResult(SFSObject sfo)
	{
		isRoomMaster = sfo.GetBool("isRoomMaster");
		// The outer "betInfo" is an object holding playerName and an inner "betInfo" array.
		SFSObject sFSObject = (SFSObject)sfo.GetSFSObject("betInfo");
		playerName = sFSObject.GetUtfString("playerName");
		ISFSArray sFSArray = sFSObject.GetSFSArray("betInfo");
		for (int i = 0; i < sFSArray.Count; i++)
		{
			SFSObject sFSObject2 = (SFSObject)sFSArray.GetSFSObject(i);
			int @int = sFSObject2.GetInt("totalAdd");
			if (@int > 0)
			{
				moneyAdd += (double)@int;
			}
		}
	}
}
