/*
 * Result layer that lists a set of cards under a title. Init and InitMauBinh each build a fresh
 * list of pooled CardItems from card ids, and HideLayer calls HideCard on every item in that list.
 * The other lifecycle overrides only forward to UILayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LWhiteWin : UILayer
{
    public Text txtTitle;
    public GameObject gContent;
    public List<CardItem> cardItems;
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

    public override void HideLayer()
    {
        base.HideLayer();
        cardItems.ForEach(a => a.HideCard());
    }
    public void Init(int[] cards, string title)
    {
        txtTitle.text = title.ToUpper();
        // The list is replaced rather than cleared, so items from an earlier Init are no longer
        // reachable from cardItems. Call HideLayer first to pass them to HideCard.
        cardItems = new List<CardItem>();
        for (int i = 0; i < cards.Length; i++)
        {
            CardItem cardItem = CardPooling.Instance.LoadCardItem(Vector3.zero, gContent.transform);
            cardItem.Init(cards[i], false);
            cardItems.Add(cardItem);
        }
    }

    public void InitMauBinh(int[] cards, string title)
    {
        txtTitle.text = title.ToUpper();
        cardItems = new List<CardItem>();
        for (int i = 0; i < cards.Length; i++)
        {
            // Cards are created under the parent of gContent and moved into gContent only after
            // sorting, so their sibling order follows the sorted value order.
            CardItem cardItem = CardPooling.Instance.LoadCardItem(Vector3.zero, gContent.transform.parent);
            cardItem.Init(cards[i], false);
            cardItems.Add(cardItem);
        }
        cardItems.Sort((c1, c2) => c1.CompareTo(c2, SortCard.TypeSord.Value));
        for (int i = 0; i < cardItems.Count; i++)
        {
            cardItems[i].transform.SetParent(gContent.transform);
        }
    }
}
