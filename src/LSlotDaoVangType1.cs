/*
 * Runs a timed pick-the-tile bonus round. Init loads a digging result and starts a countdown. Each
 * item click reveals the next value of the result as money, as a key that raises the multiplier,
 * or as a chest that opens a second pick among uiChests. The remaining pick count, the multiplier
 * and the pending chest (bonusChestValue, uiItemChest) are shared by the click handlers, the
 * coroutines and OnCountDownDone. If the countdown expires first, OnCountDownDone reveals every
 * remaining pick on random tiles. Either way WaitToShowResult closes the layer and hands the
 * result to the callback given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LSlotDaoVangType1 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40), Header("CONFIG")]

    public AudioClip _SoundOpenItem;
    public AudioClip _SoundOpenChest;

    [Space(20)]
    public List<UILSlotDaoVangType1Item> uiItems;
    public List<UILSlotDaoVangType1Item> uiChests;

    [Space(10)]
    public XOCountDown xoCountDown;

    [Space(10)]
    public Text txtLuotQuay;
    public Text txtTichLuy;

    [Space(10)]
    public CanvasGroup canvasItems;
    public GameObject gChets;

    [Space(10)]
    public float timeAutoDigg;

    /// <summary>
    /// Values drawn at random for the chests the player did not pick; when the list is empty, those
    /// chests show the real chest amount.
    /// </summary>
    public List<int> resultValueRandom;

    Action<ESSlotType1DiggingBean> ResultAction;
    ESSlotType1DiggingBean result;
    /// <summary>
    /// Picks left, and also the argument to result.GetValue, so the first click reads
    /// GetValue(pick.Count) and the last reads GetValue(1).
    /// </summary>
    int count;
    /// <summary>
    /// Multiplier used by GetMoney; Init sets it to 1 and each key adds one, so picks after a key
    /// pay more.
    /// </summary>
    int bonus;

    int betValue;
    /// <summary>
    /// Value of a chest found but not yet resolved; above zero means a chest round is pending,
    /// which blocks the early finish in ButtonItemClickListener.
    /// </summary>
    int bonusChestValue;
    /// <summary>
    /// Tile that revealed the pending chest; it shows the chest's final state once the chest round
    /// ends.
    /// </summary>
    UILSlotDaoVangType1Item uiItemChest;

    #region Layer

    public override void StartLayer()
    {
        base.StartLayer();
        // Subscribed once here rather than in Init, so the handler stays attached across rounds.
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
        ClearUI();
    }

    #endregion

    #region User Interaction
    public void ButtonItemClickListener(UILSlotDaoVangType1Item item)
    {
        if (count > 0)
        {
            AudioController.Instance.PlayAudio(_SoundOpenItem);

            // Values above 4 mean a chest, negative values a key, and anything else a plain amount
            // scaled by GetMoney.
            var value = result.GetValue(count);

            if (value > 4)
            {
                bonusChestValue = value;
                uiItemChest = item;
                // Money 0 leaves the tile's text blank; the chest's amount is paid only when a
                // chest in uiChests is picked.
                item.ShowReward(0, UILSlotDaoVangType1Item.BonusItemType.CHEST);
                StartCoroutine(WaitToShowChest());
            }
            else if (value < 0)
            {
                // The key raises the multiplier for every later pick: with one key and bet 100, a
                // later value of 3 pays 3 * 2 * 100 = 600.
                bonus++;
                ShowTichLuy();
                item.ShowReward(0, UILSlotDaoVangType1Item.BonusItemType.KEY);
            }
            else
            {
                item.ShowReward(GetMoney(value), UILSlotDaoVangType1Item.BonusItemType.NORNAL);
            }

            // Disabling the button keeps the same tile from consuming another pick.
            item.btItem.enabled = false;
            count--;
            ShowLuotQuay();
        }

        if (count <= 0)
        {
            uiItems.ForEach(a => a.btItem.enabled = false);
            // While a chest is pending, WaitToShowItem finishes the round instead, and after a
            // timeout OnCountDownDone already has.
            if (bonusChestValue <= 0 && !xoCountDown.isCountDone)
            {
                xoCountDown.StopCountDown();
                StartCoroutine(WaitToShowResult());
            }
        }
    }

    public void ButtonChestClickListener(UILSlotDaoVangType1Item item)
    {
        AudioController.Instance.PlayAudio(_SoundOpenChest);

        // The picked chest pays the real chest value; the other chests only display amounts.
        item.ShowReward(GetMoney(bonusChestValue), UILSlotDaoVangType1Item.BonusItemType.OPEN_CHEST);
        foreach (var chest in uiChests)
        {
            chest.btItem.enabled = false;
            if (chest != item)
            {
                var reward = GetMoney(bonusChestValue);
                
                if (resultValueRandom.Count > 0) {
                    // Random.Range with int bounds excludes the upper bound, so any index of the
                    // list can be drawn.
                    reward = GetMoney(resultValueRandom[UnityEngine.Random.Range(0, resultValueRandom.Count)]);
                }
                chest.ShowReward(reward,
                    UILSlotDaoVangType1Item.BonusItemType.OPEN_CHEST_FAKE);
            }
        }
        StartCoroutine(WaitToShowItem());
    }

    public void OnCountDownDone()
    {
        // A chest found and not yet opened at timeout (its pick open or about to show) is closed
        // and paid out as if the player had picked it.
        if (uiItemChest != null)
        {
            gChets.SetActive(false);
            if (canvasItems != null)
            {
                canvasItems.alpha = 1;
            }
            uiItemChest.ShowReward(GetMoney(bonusChestValue), UILSlotDaoVangType1Item.BonusItemType.OPEN_CHEST);
        }

        // Only tiles the player has not opened are collected, so the automatic reveal never lands
        // on a revealed tile.
        var indexUnOpen = new List<int>();
        for (int i = 0; i < uiItems.Count; i++)
        {
            var item = uiItems[i];
            item.btItem.enabled = false;
            if (!item.isOpen)
                indexUnOpen.Add(i);
        }

        Common.Shuffle<int>(indexUnOpen);
        // Reveals the remaining turns on random unopened items, each taking the next value as a
        // click would; indexUnOpen must hold more than count entries because index count is read
        // first and index 0 is skipped.
        for (int i = count; i > 0; i--)
        {
            var value = result.GetValue(count);
            var item = uiItems[indexUnOpen[i]];
            count--;

            if (value > 4)
            {
                // Chests found here are paid at once instead of starting a chest round, since the
                // time is over.
                item.ShowReward(GetMoney(value), UILSlotDaoVangType1Item.BonusItemType.OPEN_CHEST);
            }
            else if (value < 0)
            {
                bonus++;
                item.ShowReward(0, UILSlotDaoVangType1Item.BonusItemType.KEY);
            }
            else
            {
                item.ShowReward(GetMoney(value), UILSlotDaoVangType1Item.BonusItemType.NORNAL);
            }
        }

        ShowLuotQuay();
        ShowTichLuy();
        StartCoroutine(WaitToShowResult());
    }
    #endregion

    #region Dao Vang Logic

    public void Init(int betValue, ESSlotType1DiggingBean diggingResult, Action<ESSlotType1DiggingBean> action)
    {
        // Clearing first stops coroutines and resets every tile from the previous round.
        ClearUI();
        ResultAction = action;
        result = diggingResult;
        this.betValue = betValue;
        count = diggingResult.pick.Count;
        // The multiplier is reset here rather than in ClearUI, so picks without a key pay value *
        // betValue.
        bonus = 1;
        ShowLuotQuay();
        ShowTichLuy();
        xoCountDown.Init(timeAutoDigg);
        xoCountDown.StartCountDown();
    }

    public void ShowLuotQuay()
    {
        txtLuotQuay.text = count.ToString();
    }

    public void ShowTichLuy()
    {
        txtTichLuy.text = bonus.ToString();
    }

    /// <summary>
    /// Example: value 2, bonus 1, betValue 500 gives 1000. The product is formed in int and then
    /// widened to double.
    /// </summary>
    double GetMoney(int value)
    {
        return value * bonus * betValue;
    }

    #endregion

    #region Coroutines

    IEnumerator WaitToShowChest()
    {
        // The inherited graphicRaycaster is switched off so no clicks land during the one-second
        // wait.
        graphicRaycaster.enabled = false;
        yield return new WaitForSeconds(1);
        graphicRaycaster.enabled = true;
        // If time ran out during the wait, OnCountDownDone has already paid the chest, so the
        // chest panel stays hidden.
        if (!xoCountDown.isCountDone)
        {
            gChets.SetActive(true);
            if (canvasItems != null)
            {
                // The tiles are faded out rather than deactivated, so their state stays intact
                // behind the chest panel.
                canvasItems.alpha = 0;
            }
            uiChests.ForEach(a => a.btItem.enabled = true);
            uiChests.ForEach(a => a.ShowReward(0, UILSlotDaoVangType1Item.BonusItemType.CHEST));
        }
    }

    IEnumerator WaitToShowItem()
    {
        graphicRaycaster.enabled = false;
        yield return new WaitForSeconds(1);
        graphicRaycaster.enabled = true;
        // Clearing bonusChestValue and uiItemChest ends the pending chest that
        // ButtonItemClickListener and OnCountDownDone test for.
        uiItemChest.ShowReward(GetMoney(bonusChestValue), UILSlotDaoVangType1Item.BonusItemType.CHEST_OPENED);
        bonusChestValue = 0;
        uiItemChest = null;
        gChets.SetActive(false);
        if (canvasItems != null)
        {
            canvasItems.alpha = 1;
        }

        // After a timeout OnCountDownDone has already started the result.
        if (count <= 0 && !xoCountDown.isCountDone)
        {
            uiItems.ForEach(a => a.btItem.enabled = false);
            xoCountDown.Init(0);
            xoCountDown.StopCountDown();
            StartCoroutine(WaitToShowResult());
        }
    }

    IEnumerator WaitToShowResult()
    {
        // The result waits for the chest panel to close, so a pending chest round is seen through
        // before the layer closes.
        if (gChets.activeSelf)
        {
            yield return new WaitUntil(() => !gChets.activeSelf);
        }

        yield return new WaitForSeconds(1.5f);
        Close();
        // The callback runs after Close and receives the same result object given to Init.
        if (ResultAction != null) ResultAction(result);
    }

    #endregion

    #region Clear UI

    public void ClearUI()
    {
        count = 0;
        bonusChestValue = 0;
        gChets.SetActive(false);
        if (canvasItems != null)
        {
            canvasItems.alpha = 1;
        }

        uiItems.ForEach(a => a.ClearUI());
        uiChests.ForEach(a => a.ClearUI());

        uiItemChest = null;
        // Stopping coroutines cancels any delayed chest or result step left over from an earlier
        // round.
        StopAllCoroutines();
        xoCountDown.StopCountDown();
    }
    #endregion
}
