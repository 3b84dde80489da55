/*
 * One wallet row in the transfer tab's side panel. Init adds pointer enter and exit entries to the
 * hint icon's EventTrigger and shows the icon only when the wallet has hint text. It displays the
 * name and balance: the GO wallet truncated to a whole number, others as currency. Hovering shows
 * the hint through the purchase info layer's transfer tab, and leaving hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITabTransferContent : MonoBehaviour
{
    public Text txtName, txtValue;
    public GameObject gHelp;

    MTransferMoneyItem data;

    public void Init(MTransferMoneyItem data)
    {
        EventTrigger trigger = gHelp.GetComponent<EventTrigger>();
        EventTrigger.Entry enterEntry = new EventTrigger.Entry();
        enterEntry.eventID = EventTriggerType.PointerEnter;
        enterEntry.callback.AddListener((triggerData) => { OnPointerEnter((PointerEventData)triggerData); });
        EventTrigger.Entry exitEntry = new EventTrigger.Entry();
        exitEntry.eventID = EventTriggerType.PointerExit;
        exitEntry.callback.AddListener((triggerData) => { OnPointerExit((PointerEventData)triggerData); });
        trigger.triggers.Add(enterEntry);
        trigger.triggers.Add(exitEntry);
        this.data = data;
        this.gHelp.SetActive(!string.IsNullOrEmpty(data.LableHint));
        txtName.text = data.UserMoneyWalletTypeName;
        txtValue.text = data.IsTransferGO() ? Common.ConvertStringMoney(Math.Truncate(data.UserMoneyCurrentMoney)) : data.UserMoneyCurrentMoney.ToString("C");
    }

    public void OnPointerEnter(PointerEventData pData)
    {
        if (!string.IsNullOrEmpty(this.data.LableHint))
        {
            UILayerController.Instance.GetLayer<LPurchaseInfo>().tabTransfer.ShowHelp(this.data.LableHint, this.gHelp.transform.position);
        }
    }

    public void OnPointerExit(PointerEventData pData)
    {
        // Hides the help panel on exit even for wallets that have no hint.
        UILayerController.Instance.GetLayer<LPurchaseInfo>().tabTransfer.HideHelp();
    }
}
