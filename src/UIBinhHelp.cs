/*
 * Help panel with two tabs, each filling the ten item slots with config entries chosen by help
 * index. ShowHelp stores the config before SelectTab reads it. CloseHelp hides every item's info
 * and fires the Close animation, and OnCloseHelp deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBinhHelp : MonoBehaviour
{
	public enum BinhInfo
	{
		MauThau = 0,
		Don = 1,
		Thu = 2,
		SamCo = 3,
		Sanh = 4,
		Thung = 5,
		CuLu = 6,
		TuQuy = 7,
		ThungPhaSanh = 8,
		TuQuyAt = 9,
		SamCoChi3 = 10,
		CuLuChi2 = 11,
		TuQuyType2 = 12,
		ThungPhaSanhType2 = 13,
		BaSanh = 14,
		BaThung = 15,
		LucPheBon = 16,
		NamDoiMotSam = 17,
		SanhRong = 18,
		RongCuon = 19
	}

	public List<UIBinhHelpItem> uiItems;

	public Image[] tabBgs;

	public Text[] txtTabs;

	public Animator anim;

	public ConfigMauBinh config;

	private int currentIndex;

	public void ShowHelp(ConfigMauBinh config)
	{
		this.config = config;
		if (!base.gameObject.activeSelf)
		{
			// Resetting to -1 keeps SelectTab(0) from being skipped by its same-index check, so
			// the slots are refilled on every opening.
			currentIndex = -1;
			SelectTab(0);
			base.gameObject.SetActive(value: true);
		}
	}

	public void CloseHelp()
	{
		if (base.gameObject.activeSelf)
		{
			uiItems.ForEach(delegate(UIBinhHelpItem a)
			{
				a.gInfo.SetActive(value: false);
			});
			anim.SetTrigger("Close");
		}
	}

	public void OnCloseHelp()
	{
		base.gameObject.SetActive(value: false);
	}

	public void SelectTab(int index)
	{
		if (currentIndex != index)
		{
			uiItems.ForEach(delegate(UIBinhHelpItem a)
			{
				a.gInfo.SetActive(value: false);
			});
			currentIndex = index;
			// Two tabs are styled: the selected one gets full alpha and yellow text, and the other
			// gets 0.6 alpha and white text.
			for (int i = 0; i < 2; i++)
			{
				tabBgs[i].color = new Color(tabBgs[i].color.r, tabBgs[i].color.g, tabBgs[i].color.b, (i != index) ? 0.6f : 1f);
				txtTabs[i].color = Common.ParseColor((i != index) ? Common.HEX_WHITE : Common.HEX_YELLOW);
			}
			// Tab 1 reads help indexes 10 to 19 into slots 0 to 9 by way of j % 10.
			for (int j = index * 10; j < (index + 1) * 10; j++)
			{
				ConfigMauBinhItem helpItem = config.GetConfigByHelpIndex(j);
				uiItems[j % 10].Init(helpItem.name, helpItem.info);
			}
		}
	}
}
