/*
 * Shows one category of lockable games as UITabSecurityGameItem rows under a category toggle. Init
 * reuses rows matched by game name and instantiates the rest from gItemPrefab. toggleAll shows
 * whether every game in the category is allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
public class UITabSecurityListGame : MonoBehaviour
{
    public GameObject gItemContent;
    public GameObject gItemPrefab;
    public Toggle toggleAll;
    public Text txtGameType;

    public WSGetListTypeGameLockResponse data;
    public List<UITabSecurityGameItem> uiGameItems;

    public void Init(WSGetListTypeGameLockResponse data)
    {
        this.data = data;
        txtGameType.text = data.CateName;
        if (uiGameItems == null)
        {
            uiGameItems = new List<UITabSecurityGameItem>();
        }
        bool allOn = true;
        foreach (WSGetListGameLockResponseItem item in data.ListGame)
        {
            if(!item.IsPlay)
            {
                allOn = false;
            }
            // Rows are matched by GameName; a matching row is re-bound, otherwise a new row is
            // created.
            UITabSecurityGameItem uiData = uiGameItems.FirstOrDefault(a => a.data.GameName.Equals(item.GameName));
            if (uiData!=null)
            {
                uiData.Init(item);
            }
            else
            {
                GameObject gItem = Instantiate(gItemPrefab);
                uiData = gItem.GetComponent<UITabSecurityGameItem>();
                uiData.Init(item);
                uiGameItems.Add(uiData);
                // Parented under gItemContent, then position and scale are reset so the row sits
                // correctly in the layout.
                gItem.transform.SetParent(gItemContent.transform);
                gItem.transform.localPosition = new Vector3(0f, 0f, 0f);
                gItem.transform.localScale = new Vector3(1f, 1f, 1f);
                gItem.SetActive(true);
            }
        }
        // On only if every game's IsPlay is true, so an empty ListGame leaves it on.
        toggleAll.isOn = allOn;
    }

    public void OnToggleAction(Toggle changedToggle)
    {
        // This list's own toggleAll pushes its state to all rows. Any other toggle, including one
        // from another list, only makes toggleAll recompute.
        if (changedToggle.Equals(toggleAll))
        {
            foreach (UITabSecurityGameItem item in uiGameItems)
            {
                item.toggle.isOn = toggleAll.isOn;
            }
        }
        else
        {
            ReloadToggle();
        }
    }

    public void ReloadToggle()
    {
        bool allOn = true;
        foreach (UITabSecurityGameItem item in uiGameItems)
        {
            if (!item.toggle.isOn)
            {
                allOn = false;
            }
        }
        toggleAll.isOn = allOn;
    }


   
}
