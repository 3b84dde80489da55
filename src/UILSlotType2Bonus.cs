/*
 * Runs a pick-one bonus over a slot machine. ShowBonus places one item over each matching machine
 * cell and starts a countdown. A click, or the timeout, selects an item and notifies the owning
 * layer, which then calls OpenItem with the digging result. The chosen item reveals its number
 * while the others hide, and the panel closes after timeHideBonus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILSlotType2Bonus : MonoBehaviour
{
    public LGameSlot25LineType2 _layer;
    public XOSlotMachine _machine;
    public XOCountDown xoCountDownHide;
    public List<UILSlotType2BonusItem> uiItems;
    public List<GameObject> gActives;
    public float timeAutoDigg;
    public float timeHideBonus;
    public Sprite[] sprNumbers;
    List<int> matchBonus;
    UILSlotType2BonusItem uiItemSelected;

    #region Show/Hide Bonus

    public void ShowBonus(List<int> matchBonus)
    {
        this.matchBonus = matchBonus;
        CalculatorItemPos();
        gameObject.SetActive(true);
        gActives.ForEach(a => a.SetActive(true));
        xoCountDownHide.Init(timeAutoDigg);
        xoCountDownHide.StartCountDown();
        // HideBonus removes this handler, so each ShowBonus pairs with one HideBonus.
        xoCountDownHide.OnCountDownComplete += CountDownDone;
    }

    public void HideBonus()
    {
        uiItems.ForEach(a => a.gameObject.SetActive(false));
        xoCountDownHide.StopCountDown();
        xoCountDownHide.OnCountDownComplete -= CountDownDone;
        gActives.ForEach(a => a.SetActive(false));
        gameObject.SetActive(false);
    }

    void CountDownDone()
    {
        DisableItem();
        // On timeout, a random active item stands in as the player's pick.
        uiItemSelected = Common.FindRandomObjectActive<UILSlotType2BonusItem>(uiItems);
        _layer.OnPopupActionResult(SlotType2Action.DIGGING_FAST);
    }

    void CalculatorItemPos()
    {
        uiItems.ForEach(a => a.gameObject.SetActive(false));
        for (int i = 0; i < matchBonus.Count; i++)
        {
            var item = _machine.GetItemByIndex(matchBonus[i]);
            uiItems[i].transform.position =
                item ? item.transform.position : Vector3.zero;

            uiItems[i].btItem.enabled = true;
            uiItems[i].gameObject.SetActive(true);
        }
    }

    #endregion

    #region User Interaction

    public void OpenItem(ESSlotType2DiggingBean diggingResult)
    {
        xoCountDownHide.StopCountDown();
        // pickme is 1-based, so pickme 1 shows sprNumbers[0].
        uiItemSelected.Open(sprNumbers[diggingResult.pickme - 1]);
        foreach (var item in uiItems)
            if (!item.Equals(uiItemSelected))
                item.Hide();
        StartCoroutine(WaitShowBonusFinish());
    }

    public void ButtonItemClick(UILSlotType2BonusItem item)
    {
        uiItemSelected = item;
        xoCountDownHide.StopCountDown();
        DisableItem();
        _layer.OnPopupActionResult(SlotType2Action.DIGGING);
    }

    public void DisableItem()
    {
        uiItems.ForEach(a => a.btItem.enabled = false);
    }

    public void EnableItem()
    {
        uiItems.ForEach(a => a.btItem.enabled = true);
    }

    #endregion

    #region Coroutines

    IEnumerator WaitShowBonusFinish()
    {
        yield return new WaitForSeconds(timeHideBonus);
        HideBonus();
    }

    #endregion
}
