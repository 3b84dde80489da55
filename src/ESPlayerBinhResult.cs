/*
 * Reads one player's result record: ranks and card arrays for chi 1 to 3, bonus values, money
 * strings and compareList, which holds one comparison entry per userName. GetTotalChi adds
 * bonusChi to the sum of every comparison. GetNumberChi sums one chi's entry across all
 * comparisons. GetChiCard maps a flat 0-based index onto the three card arrays.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class ESPlayerBinhResult
{
	public string userName;

	public string displayName;

	public bool isBinhLung;

	public int rankChi1;

	public int rankChi2;

	public int rankChi3;

	public int[] cardsChi1;

	public int[] cardsChi2;

	public int[] cardsChi3;

	public List<ESPlayerCompareResult> compareList;

	public int numberSap;

	public string bonusMoney;

	public int bonusChi;

	public string money;

	public ESPlayerBinhResult(SFSObject sfo)
	{
		compareList = new List<ESPlayerCompareResult>();
		userName = sfo.GetUtfString("userName");
		displayName = sfo.GetUtfString("displayName");
		isBinhLung = sfo.GetBool("isBinhLung");
		rankChi1 = sfo.GetInt("rankChi1");
		rankChi2 = sfo.GetInt("rankChi2");
		rankChi3 = sfo.GetInt("rankChi3");
		cardsChi1 = sfo.GetIntArray("cardsChi1");
		cardsChi2 = sfo.GetIntArray("cardsChi2");
		cardsChi3 = sfo.GetIntArray("cardsChi3");
		numberSap = sfo.GetInt("numberSap");
		bonusMoney = sfo.GetUtfString("bonusMoney");
		bonusChi = sfo.GetInt("bonusChi");
		money = sfo.GetUtfString("money");
		ISFSArray compares = sfo.GetSFSArray("compareList");
		for (int i = 0; i < compares.Count; i++)
		{
			compareList.Add(new ESPlayerCompareResult((SFSObject)compares.GetSFSObject(i)));
		}
	}

	public int GetTotalChi()
	{
		int total = bonusChi;
		foreach (ESPlayerCompareResult compare in compareList)
		{
			// For example, bonusChi 2 with comparisons summing to 3 and -1 gives 4. A comparison
			// whose compareArrays is null adds 0.
			total += compare.GetTotalChi();
		}
		return total;
	}

	public int GetNumberChi(int chi)
	{
		int total = 0;
		foreach (ESPlayerCompareResult compare in compareList)
		{
			// chi is 1-based, so chi 1 reads compareArrays[0]. For example, comparisons [1,-1,2]
			// and [0,1,1] give GetNumberChi(3) = 3. Every comparison needs a non-null array with
			// at least chi entries.
			total += compare.compareArrays[chi - 1];
		}
		return total;
	}

	public int GetChiCard(int index)
	{
		// Indices 0–4 read cardsChi1, 5–9 read cardsChi2 at index-5, and 10 and up read cardsChi3
		// at index-10, so 12 gives cardsChi3[2]. The splits at 5 and 10 match first and second
		// arrays of five cards each.
		if (index < 5)
		{
			return cardsChi1[index];
		}
		if (index < 10)
		{
			return cardsChi2[index - 5];
		}
		return cardsChi3[index - 10];
	}
}
