/*
 * Keeps a single pool of CardItem objects. InitStart pre-creates initStart inactive cards under
 * parentCardPref, but only while the list is empty. LoadCardItem hands out the first inactive
 * card, re-centred and placed at pos under the given parent, or makes and registers a new one when
 * none is free. HideCard parks a card back under parentCardPref and deactivates it, which makes it
 * free again.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
public class CardPooling : MonoBehaviour
{
    private static CardPooling instance;
    public static CardPooling Instance
    {
        get
        {
            // Finds the scene instance lazily on first access. The result is null when none
            // exists.
            if (instance == null)
            {
                instance = FindObjectOfType<CardPooling>();
            }
            return instance;
        }
    }

    public int initStart;
    public GameObject cardPref;
    public Transform parentCardPref;
    public List<CardItem> cards;
    public List<Sprite> sprCards;

    private void Awake()
    {
        cards = new List<CardItem>();
    }

    public void InitStart()
    {
        // Returns early when the list already has cards, so repeated calls do not grow the pool.
        if (cards.Count > 0)
        {
            return;
        }
        for (int i = 0; i < initStart; i++)
        {
            GameObject g = Instantiate(cardPref, parentCardPref);
            g.SetActive(false);
            CardItem cardItem = g.GetComponent<CardItem>();
            cards.Add(cardItem);
        }
    }

    public CardItem LoadCardItem(Vector3 pos, Transform parrent)
    {
        if (cards == null || cards.Count <= 0)
        {
            InitStart();
        }
        CardItem cardItem = null;
        // A destroyed card in the list makes a.gameObject throw. The catch logs the error and
        // drops null entries, and cardItem stays null, so the code below makes a fresh card.
        try
        {
            cardItem = cards.FirstOrDefault(a => a.gameObject.activeSelf == false);
        }
        catch (Exception e)
        {
            XODebug.LogWarning(e.Message);
            cards.RemoveAll(a => a == null);
        }
        if (cardItem != null)
        {
            cardItem.SetDefaultAnchor();
            cardItem.transform.SetParent(parrent);
            cardItem.transform.position = pos;
            return cardItem;
        }
        GameObject g = Instantiate(cardPref, parrent);
        g.transform.position = pos;
        CardItem c = g.GetComponent<CardItem>();
        cards.Add(c);
        return c;
    }
    public void HideCard(GameObject g)
    {
        g.transform.SetParent(parentCardPref);
        g.gameObject.SetActive(false);
    }


    /// <summary>
    /// Destroys every pooled card and then the pool object itself.
    /// </summary>
    public void RemoveAll()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            Destroy(cards[i].gameObject);
        }
        Destroy(gameObject);
    }
    public Sprite GetSpriteCardById(int id)
    {
        // The id indexes sprCards directly, so it must lie in 0 to Count-1. CardItem uses 52 for
        // the card back.
        return sprCards[id];
    }
}
