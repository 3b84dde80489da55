/*
 * Shows a list of result rows and hides itself after a five-second countdown. Init loads the rows
 * into the scroll view and starts the countdown, and Close stops all coroutines, which ends the
 * countdown before it can hide the layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LGameOver : UILayer
{
	public LoopVerticalScrollRect scroll;

	public List<MGameOverData> datas;

	public Text txtCount;

	private int countDown;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
	}

	public override void EnableLayer()
	{
		base.EnableLayer();
	}

	public override void DisableLayer()
	{
		base.DisableLayer();
	}

	public override void Close()
	{
		StopAllCoroutines();
		base.Close();
	}

	public void Init(List<MGameOverData> datas)
	{
		this.datas = datas;
		scroll.Load(datas, true);
		countDown = 5;
		txtCount.text = countDown.ToString();
		StartCoroutine(CoolDown());
	}

	/// <summary>
	/// Each run waits one second, shows the lowered count and starts a new run while the count is
	/// above 0; starting from 5, that is five ticks and then HideLayer.
	/// </summary>
	private IEnumerator CoolDown()
	{
		yield return new WaitForSeconds(1f);
		countDown--;
		txtCount.text = countDown.ToString();
		if (countDown > 0)
		{
			StartCoroutine(CoolDown());
		}
		else
		{
			UILayerController.Instance.HideLayer(this);
		}
	}
}
