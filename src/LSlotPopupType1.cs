/*
 * Shows a prompt between slot rounds: either a mini-game notice listing bonus digs and free spins,
 * or a finish summary with the amount won. The chosen next step goes back through an Action taking
 * SlotPopupType1Action. Each Init method stores the callback, turns on its group and buttons and
 * starts a countdown. A button press or countdown expiry closes the popup and calls the callback.
 * The Init methods only switch things on, so they rely on HideLayer having turned every group and
 * button off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#region MODEL

#endregion

public class LSlotPopupType1 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public XOCountDown xoCountDown;
    [Space(10)]
    public Text txtFinishMoney;
    public Text txtFinishContent;
    public Text txtMiniGameContent;
    public Text txtAutoNotify;

    [Space(10)]
    public GameObject gMiniGame;
    public GameObject gFinish;
    public GameObject gBtSpin;
    public GameObject gBtDigg;
    public GameObject gBtFastDigg;
    [Space(10)]
    public float timeAutoClose;
    [Space(10)]
    public string strBonus;
    public string strFree;
    public string strOtherBonus;
    public string strWinBonus;
    public string strWinFree;
    public string strAutoBonus;
    public string strAutoNext;

    /// <summary>
    /// Set by each Init method and invoked by whichever close path runs, a button or the countdown.
    /// </summary>
    private Action<SlotPopupType1Action> ResultAction;


    public override void StartLayer()
    {
        base.StartLayer();
        xoCountDown.OnCountDownComplete += OnCountDownDone;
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

    public override void HideLayer()
    {
        base.HideLayer();
        // Stopping the countdown keeps it from firing OnCountDownDone after the popup is gone.
        xoCountDown.StopCountDown();
        gMiniGame.SetActive(false);
        gFinish.SetActive(false);
        gBtSpin.SetActive(false);
        gBtDigg.SetActive(false);
        gBtFastDigg.SetActive(false);
    }

    public void ButtonActionClickListener(int action)
    {
        this.Close();
        if (ResultAction != null)
        {
            ResultAction(
                (SlotPopupType1Action)action);
        }
    }

    public void OnCountDownDone()
    {
        this.Close();
        // NextDigg is the fallback when no spin or fast-dig button is shown; FastDigg is checked
        // last, so it wins when both are visible.
        SlotPopupType1Action result = SlotPopupType1Action.NextDigg;
        if (gBtSpin.gameObject.activeSelf)
        {
            result = SlotPopupType1Action.NextSpin;
        }
        if (gBtFastDigg.gameObject.activeSelf)
        {
            result = SlotPopupType1Action.FastDigg;
        }
        if (ResultAction != null)
        {
            ResultAction(result);
        }
    }

    public void InitMiniGame(int numberDaoVang, int numberFree, Action<SlotPopupType1Action> action)
    {
        ResultAction = action;
        gMiniGame.SetActive(true);
        string strReturn = string.Empty;
        if (numberDaoVang > 0)
        {
            gBtDigg.SetActive(true);
            gBtFastDigg.SetActive(true);
            // With numberDaoVang 2 and numberFree 3, the text is the formatted strBonus, a line
            // break, then strFree, with dig buttons shown and strAutoBonus as the notice.
            strReturn += string.Format(strBonus, numberDaoVang.ToString());
            txtAutoNotify.text = strAutoBonus;
        }

        if (numberFree > 0)
        {
            // The spin button appears only when there are no bonus digs, so expiry then reports
            // NextSpin.
            if (numberDaoVang <= 0)
            {
                gBtSpin.SetActive(true);
                txtAutoNotify.text = strAutoNext;
            }
            else
            {
                strReturn += "\n";
            }
            strReturn += string.Format(strFree, numberFree.ToString());
        }

        // With both counts zero the text stays empty, no button appears, and expiry reports
        // NextDigg.
        txtMiniGameContent.text = strReturn;
        xoCountDown.gameObject.SetActive(true);
        xoCountDown.Init(timeAutoClose);
        xoCountDown.StartCountDown();
    }

    public void InitFinish(double money, int number, bool isFree, Action<SlotPopupType1Action> action)
    {
        ResultAction = action;
        gFinish.SetActive(true);
        // The spin button is always shown here, so expiry reports NextSpin.
        gBtSpin.SetActive(true);
        txtFinishMoney.text = Common.ConvertStringMoney(money);
        if (isFree)
        {
            txtFinishContent.text = string.Format(strWinFree, number.ToString());
        }
        else
        {
            txtFinishContent.text = string.Format(strWinBonus, number.ToString());
        }
        txtAutoNotify.text = strAutoNext;
        xoCountDown.gameObject.SetActive(true);
        xoCountDown.Init(timeAutoClose);
        xoCountDown.StartCountDown();
    }

    public void InitFinishFreeSpin(double money, int number, float timeClose, Action<SlotPopupType1Action> action)
    {
        ResultAction = action;
        gFinish.SetActive(true);
        txtFinishMoney.text = Common.ConvertStringMoney(money);
        txtFinishContent.text = string.Format(strWinFree, number.ToString());
        txtAutoNotify.text = strAutoNext;
        xoCountDown.gameObject.SetActive(true);
        // Zero or less shows the spin button and uses timeAutoClose; a positive timeClose is used
        // as the countdown and leaves spin off, so with fast-dig also off expiry falls back to
        // NextDigg.
        if (timeClose <= 0)
        {
            gBtSpin.SetActive(true);
            xoCountDown.Init(timeAutoClose);
        }
        else
        {
            xoCountDown.Init(timeClose);
        }
        xoCountDown.StartCountDown();
    }

    public void InitFinishDaoVang(double money, int number, int diggNumer, Action<SlotPopupType1Action> action)
    {
        ResultAction = action;
        gFinish.SetActive(true);
        txtFinishMoney.text = Common.ConvertStringMoney(money);
        // With no digs left it offers spin and reports NextSpin on expiry; otherwise it shows
        // strOtherBonus with both dig buttons, and expiry reports FastDigg.
        if (diggNumer <= 0)
        {
            txtFinishContent.text = string.Format(strWinBonus, number.ToString());
            txtAutoNotify.text = strAutoNext;
            gBtSpin.SetActive(true);
        }
        else
        {
            txtFinishContent.text = string.Format(strOtherBonus, diggNumer.ToString());
            txtAutoNotify.text = strAutoBonus;
            gBtDigg.SetActive(true);
            gBtFastDigg.SetActive(true);
        }
        xoCountDown.gameObject.SetActive(true);
        xoCountDown.Init(timeAutoClose);
        xoCountDown.StartCountDown();
    }

    public enum SlotPopupType1Action
    {
        None, NextSpin, NextDigg, FastDigg
    }
}
