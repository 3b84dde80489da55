/*
 * Shows a big-win or jackpot celebration where the amount counts up from zero over the length of
 * its sound clip. It closes on its own after a set delay or when the player closes it. The close
 * button works in two steps: a press before the count-up finishes stops the sound and count-up and
 * allows closing, and the next press closes. Close invokes the ActionClose callback stored by
 * InitJackPot or InitBigWin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LSlotWinType1 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public XOTextValueChange xoTxtBigWinMoney;
    public XOTextValueChange xoTxtJackPotMoney;
    public Image imgAlpha;
    public GameObject gBigWin, gJackPot;
    public GameObject gButtonClose;
    public AudioSource audioBigWin;
    public AudioSource audioJackpot;

    public float delayBigWinClose;
    public float delayJackpotClose;

    public Action ActionClose;
    /// <summary>
    /// Reset to false on each show; set by the first close press or by WaitToClose once the
    /// count-up time has passed.
    /// </summary>
    bool canClose;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        canClose = false;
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

    public override void HideLayer()
    {
        base.HideLayer();
        gBigWin.SetActive(false);
        gJackPot.SetActive(false);
        gButtonClose.SetActive(false);
    }

    public override void Close()
    {
        base.Close();
        // Runs after base.Close, for both the automatic close and the button close.
        if (ActionClose != null)
        {
            ActionClose();
        }
    }

    public void ButtonCloseClickListener()
    {
        if (canClose)
        {
            this.Close();
        }
        else
        {
            canClose = true;
            // Only the jackpot group is checked, and anything else is treated as a big win.
            if (gJackPot.activeSelf)
            {
                audioJackpot.enabled = false;
                xoTxtJackPotMoney.StopValueChange();
            }
            else
            {
                audioBigWin.enabled = false;
                xoTxtBigWinMoney.StopValueChange();
            }
        }
    }

    [ContextMenu("TEST JACKPOT")]
    public void StartTestJackPot()
    {
        // Editor context-menu test that shows the layer with a sample amount and no close
        // callback.
        InitLayer(UILayerKey.LChangePass, 1.4f);
        SetSortOrder(0);
        InitJackPot(2361236213, null);
    }

    [ContextMenu("TEST BIGWIN")]
    public void StartTestBigWin()
    {
        InitLayer(UILayerKey.LChangePass, 1.4f);
        SetSortOrder(0);
        InitBigWin(2783462, null);
    }

    public void InitJackPot(double money, Action actionClose)
    {
        ActionClose = actionClose;

        StartCoroutine(WaitToShowJackPot(money));
    }

    public void InitBigWin(double money, Action actionClose)
    {
        ActionClose = actionClose;
        StartCoroutine(WaitToShowBigWin(money));
    }

    public void SetAlpha(float alpha)
    {
        // Does nothing without an overlay image, and changes only the alpha.
        if (imgAlpha != null)
        {
            imgAlpha.color = new Color(imgAlpha.color.r, imgAlpha.color.g, imgAlpha.color.b, alpha);
        }
    }

    private IEnumerator WaitToShowBigWin(double money)
    {
        yield return new WaitForEndOfFrame();

        // Without Database the sound plays regardless of the local setting.
        if (Database.Instance != null)
            audioBigWin.enabled = !Database.Instance.dLocal.dLocalModel.isOffSound;
        else
            audioBigWin.enabled = true;
        // The count-up runs for the clip's length, so the number lands as the sound ends.
        xoTxtBigWinMoney.SetTimeRun(audioBigWin.clip.length);
        xoTxtBigWinMoney.SetNumber(0);
        xoTxtBigWinMoney.UpdateNumber(money);
        gBigWin.SetActive(true);
        StartCoroutine(WaitToClose(delayBigWinClose));
    }

    private IEnumerator WaitToShowJackPot(double money)
    {
        yield return new WaitForEndOfFrame();

        if (Database.Instance != null)
            audioJackpot.enabled = !Database.Instance.dLocal.dLocalModel.isOffSound;
        else
            audioJackpot.enabled = true;
        xoTxtJackPotMoney.SetTimeRun(audioJackpot.clip.length);
        xoTxtJackPotMoney.SetNumber(0);
        xoTxtJackPotMoney.UpdateNumber(money);
        gJackPot.SetActive(true);
        StartCoroutine(WaitToClose(delayJackpotClose));
    }

    private IEnumerator WaitToClose(float time)
    {
        // The active group decides which clip length sets the timing.
        float timeRunText = gBigWin.activeSelf ? audioBigWin.clip.length : audioJackpot.clip.length;
        yield return new WaitForSeconds(1);
        gButtonClose.SetActive(true);

        yield return new WaitForSeconds(timeRunText);
        canClose = true;
        // With a delay of 8 and a 5-second clip: the close button appears at 1 s, closing is
        // allowed at 6 s, and it closes itself at 8 s.
        yield return new WaitForSeconds(time - 1f - timeRunText);
        Close();
    }
}
