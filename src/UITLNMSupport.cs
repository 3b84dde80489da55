/*
 * Records which of 52 card ids each of three players has played and displays them. InitGame must
 * run first: it blanks the three hands, shows each table card by its own id in white, and creates
 * the id lists. DidCard adds ids to one player's sorted list, redraws that hand, then greys those
 * ids among all cards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UITLNMSupport : MonoBehaviour
{
    public List<CardItem> player1Cards;
    public List<CardItem> player2Cards;
    public List<CardItem> player3Cards;
    public List<CardItem> allCards;
    public List<int> idCard1;
    public List<int> idCard2;
    public List<int> idCard3;
    public void InitGame()
    {
        // Id 52 lies just past the 0–51 table range and fills hand slots holding no card.
        player1Cards.ForEach(a => { a.Init(52, false); });
        player2Cards.ForEach(a => { a.Init(52, false); });
        player3Cards.ForEach(a => { a.Init(52, false); });
        for (int i = 0; i < 52; i++)
        {
            allCards[i].Init(i, false);
            allCards[i].SetColor("#FFFFFFFF");
        }
        idCard1 = new List<int>();
        idCard2 = new List<int>();
        idCard3 = new List<int>();
        gameObject.SetActive(true);
    }
    public void GameOver()
    {
        gameObject.SetActive(false);
    }

    public void DealCard(List<int> ids)
    {
        for (int i = 0; i < 52; i++)
        {
            if (ids.Contains(i))
            {
                allCards[i].SetColor("#3E3E3EFF");
            }
        }
    }

    /// <summary>
    /// A player number outside 1 to 3 changes no hand but still greys the ids.
    /// </summary>
    public void DidCard(int player, List<int> ids)
    {
        switch (player)
        {
            case 1:
                idCard1.AddRange(ids);
                // Sorting after each append keeps ascending order, e.g. [7] plus [2, 9] gives [2,
                // 7, 9].
                idCard1 = idCard1.OrderBy(a => a).ToList();
                LoadPlayerCard(player1Cards, idCard1);
                break;
            case 2:
                idCard2.AddRange(ids);
                idCard2 = idCard2.OrderBy(a => a).ToList();
                LoadPlayerCard(player2Cards, idCard2);
                break;
            case 3:
                idCard3.AddRange(ids);
                idCard3 = idCard3.OrderBy(a => a).ToList();
                LoadPlayerCard(player3Cards, idCard3);
                break;
        }
        DealCard(ids);
    }

    public void LoadPlayerCard(List<CardItem> cards, List<int> ids)
    {
        // Needs at least 13 entries in cards; ids past the thirteenth are not shown.
        for (int i = 0; i < 13; i++)
        {
            if (ids.Count > i)
            {
                cards[i].Init(ids[i], false);
            }
            else
            {
                cards[i].Init(52, false);
            }
        }
    }
}
