/*
 * Builds one display row with an avatar, a name, an amount and a description from each kind of
 * result object. Money strings are parsed into num, some names get a coloured chi total, and desc
 * collects the names of special combinations found in the config, joined by "; ".
 */
using UnityEngine;

public class MGameOverData
{
	public Sprite avatar;

	public string name;

	public string desc;

	public double num;

	public MGameOverData()
	{
	}

	public MGameOverData(ESPlayerBinhResult result, Sprite avatar, ConfigMauBinh config)
	{
		this.avatar = avatar;
		name = result.displayName;
		num = double.Parse(result.money);
		desc = string.Empty;
		int totalChi = result.GetTotalChi();
		// A positive total reads like "(+3 chi)" in green, a negative one like "(-2 chi)" in red,
		// and zero reads "(0 chi)" with no colour.
		string chiText = (totalChi <= 0) ? ((totalChi >= 0) ? "(0 chi)" : Common.FillColorString("(" + totalChi + " chi)", Common.HEX_RED_LIGHT)) : Common.FillColorString("(+" + totalChi + " chi)", Common.HEX_GREEN_LIGHT);
		name = name + " " + chiText;
		// Binh lủng takes precedence over the Sập count, so at most one of them is written.
		if (result.isBinhLung)
		{
			desc = "Binh lủng";
		}
		else if (result.numberSap > 0)
		{
			desc = "Sập " + result.numberSap + " nhà";
		}
		// Each rank is appended only if the config marks it as special; isFirst drops the "; "
		// while desc is still empty, so two special ranks after an empty desc give "first;
		// second".
		desc = SetSpecialCardsName(result.rankChi1, desc, config, string.IsNullOrEmpty(desc));
		desc = SetSpecialCardsName(result.rankChi2, desc, config, string.IsNullOrEmpty(desc));
		desc = SetSpecialCardsName(result.rankChi3, desc, config, string.IsNullOrEmpty(desc));
	}

	public MGameOverData(ESWhiteWinBinhResult result, Sprite avatar, ConfigMauBinh config)
	{
		this.avatar = avatar;
		name = result.displayName;
		num = int.Parse(result.money);
		desc = string.Empty;
		if (result.isBinhLung)
		{
			desc = "Binh lủng";
		}
		else if (result.description != null)
		{
			int length = result.description.Length;
			for (int j = 0; j < length; j++)
			{
				// A name skips the separator while nothing precedes it.
				desc = SetSpecialCardsName(result.description[j], desc, config, string.IsNullOrEmpty(desc));
			}
		}
	}

	public MGameOverData(ESSpecialBinhResult result, Sprite avatar)
	{
		this.avatar = avatar;
		name = result.display;
		num = int.Parse(result.money);
		desc = string.Empty;
		// totalChi arrives as a string here and is parsed, whereas the first constructor gets it
		// from GetTotalChi.
		int totalChi = int.Parse(result.totalChi);
		string chiText = (totalChi <= 0) ? ((totalChi >= 0) ? "(0 chi)" : Common.FillColorString("(" + totalChi + " chi)", Common.HEX_RED_LIGHT)) : Common.FillColorString("(+" + totalChi + " chi)", Common.HEX_GREEN_LIGHT);
		name = name + " " + chiText;
	}

	public MGameOverData(PlayerObject player, Sprite avt, bool isGameSam)
	{
		avatar = avt;
		name = player.displayName;
		num = int.Parse(player.money);
		desc = Common.ConvertEndGameDes(player.description, isGameSam);
	}

	/// <summary>
	/// Returns desc unchanged when the id is unknown or its entry has chi of 1 or less.
	/// </summary>
	public string SetSpecialCardsName(int id, string desc, ConfigMauBinh config, bool isFirst)
	{
		ConfigMauBinhItem special = config.GetSpecialConfigById(id);
		if (special != null)
		{
			desc = desc + (isFirst ? string.Empty : "; ") + special.name;
		}
		return desc;
	}
}
