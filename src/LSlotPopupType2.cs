/*
 * End-of-round popup for a slot game with two forms: a bonus mini-game offer with dig and fast-dig
 * buttons, and a finish panel showing winnings with a spin button. Each form starts a countdown of
 * timeAutoClose. Either a button click or the countdown's end closes the popup and passes a
 * SlotType2Action to the callback given by the latest Init call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LSlotPopupType2 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public XOCountDown xoCountDown;

    [Space(10)]
    public Text txtFinishMoney;
    public Text txtMiniGameContent;
    public Text txtAutoNotify;

    [Space(10)]
    public GameObject gMiniGame;
    public GameObject gFinish;
    public GameObject gBtSpin;
    public GameObject gBtDigg;
    public GameObject gBtFastDigg;

    [Space(10)]
    public string strBonusGame;
    public string strAutoBonusGame;
    public string strAutoNextSpin;

    [Space(10)]
    public float timeAutoClose;

    /// <summary>
    /// Replaced by each Init call and kept after closing.
    /// </summary>
    private Action<SlotType2Action> ResultAction;

    #region ---------------**** BASE CLASS ****---------------
    public override void StartLayer()
    {
        base.StartLayer();
        // Subscribed once, when the layer starts, and never removed in this code.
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
        // The countdown is stopped so a hidden popup does not fire OnCountDownDone later.
        xoCountDown.StopCountDown();
        gMiniGame.SetActive(false);
        gFinish.SetActive(false);
        gBtSpin.SetActive(false);
        gBtDigg.SetActive(false);
        gBtFastDigg.SetActive(false);
    }
    #endregion

    #region ---------------**** BUTTON LISTENER - TỔNG HỢP ****---------------
    public void ButtonActionClickListener(int action)
    {
        // The popup closes before the callback runs. The button's int argument is cast directly to
        // SlotType2Action.
        Close();
        ResultAction?.Invoke((SlotType2Action)action);
    }
    #endregion

    #region ---------------**** EVENT LISTENER - TỔNG HỢP ****---------------
    public void OnCountDownDone()
    {
        Close();

        // Later checks override earlier ones. With both spin and fast-dig active, the result would
        // be DIGGING_FAST.
        SlotType2Action action = SlotType2Action.DIGGING;
        if (gBtSpin.gameObject.activeSelf)
        {
            action = SlotType2Action.NEXT_SPIN;
        }
        if (gBtFastDigg.gameObject.activeSelf)
        {
            action = SlotType2Action.DIGGING_FAST;
        }

        ResultAction?.Invoke(action);
    }
    #endregion

    #region ---------------**** ACTION ****---------------
    public void InitBonusGame(int number, Action<SlotType2Action> action)
    {
        ResultAction = action;

        gMiniGame.SetActive(true);
        gBtFastDigg.SetActive(true);
        gBtDigg.SetActive(true);
        // strBonusGame is a format string whose {0} receives the number.
        txtMiniGameContent.text = string.Format(strBonusGame, number.ToString());
        txtAutoNotify.text = strAutoBonusGame;
        xoCountDown.gameObject.SetActive(true);
        // Both forms use the same timeout. When it ends, OnCountDownDone picks the action.
        xoCountDown.Init(timeAutoClose);
        xoCountDown.StartCountDown();
    }

    public void InitFinish(double money, Action<SlotType2Action> action)
    {
        ResultAction = action;

        gFinish.SetActive(true);
        gBtSpin.SetActive(true);
        txtFinishMoney.text = Common.ConvertStringMoney(money);
        txtAutoNotify.text = strAutoNextSpin;
        xoCountDown.gameObject.SetActive(true);
        xoCountDown.Init(timeAutoClose);
        xoCountDown.StartCountDown();
    }
    #endregion
}
