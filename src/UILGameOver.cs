/*
 * Fills one result row from an object array that holds the row data and the row index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILGameOver : MonoBehaviour
{
	public Text txtName;

	public Text txtGold;

	public Text txtNote;

	public Image avt;

	public GameObject gBackground;

	private MGameOverData data;

	public void Load(object[] obj)
	{
		data = (MGameOverData)obj[0];
		int index = (int)obj[1];
		// Only even rows show the background, which gives alternating stripes.
		gBackground.SetActive(index % 2 == 0);
		if (data.avatar != null)
		{
			avt.sprite = data.avatar;
		}
		txtName.text = data.name;
		txtGold.text = Common.ConvertStringMoney(data.num);
		txtNote.text = data.desc;
		// num is truncated to int for this check, so 0.4 counts as zero and stays white; otherwise
		// positive amounts are green with a "+" prefix and negative ones are red.
		if ((int)data.num == 0)
		{
			txtGold.color = Common.ParseColor(Common.HEX_WHITE);
			return;
		}
		txtGold.color = Common.ParseColor(!(data.num > 0.0) ? Common.HEX_RED_LIGHT : Common.HEX_GREEN_LIGHT);
		if (data.num > 0.0)
		{
			txtGold.text = "+" + txtGold.text;
		}
		else if (data.num < 0.0)
		{
			txtGold.text = txtGold.text;
		}
	}
}
