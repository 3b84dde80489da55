/*
 * Shows a jackpot win: Init plays the jackpot sound, displays the formatted amount and the jackpot
 * object, and two seconds later reveals the notice and the next button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LJackPot : UILayer
{
    [Space(20)]
    public GameObject gNotify;
    public GameObject gButtonNext;
    public GameObject gJackPot;
    public Text txtMoney;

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

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
    }

    public void Init(double money)
    {
        AudioController.Instance.PlayAudio("slot_vl_jackpot");
        txtMoney.text = Common.ConvertStringMoney(money);
        gJackPot.SetActive(true);
        StartCoroutine(WaitToShowNext());

    }

    IEnumerator WaitToShowNext()
    {
        // The next button stays hidden for these two seconds, so the win cannot be skipped right
        // away.
        yield return new WaitForSeconds(2f);
        gNotify.SetActive(true);        
        gButtonNext.SetActive(true);
    }
}
