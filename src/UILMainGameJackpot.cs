/*
 * Jackpot panel shown on a game tile. LoadJackpot shows one entry object per list item in order,
 * hides the rest and sets each amount. UpdateJackpot only refreshes amounts and leaves visibility
 * as the last LoadJackpot set it. Both index txtJackpots with gJackpots' indices, so it must be at
 * least as long.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILMainGameJackpot : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public GameObject[] gJackpots;
    public XOTextValueChange[] txtJackpots;

    public void LoadJackpot(List<WSTopJackpotItem> jackpots)
    {
        for (int i = 0; i < gJackpots.Length; i++)
        {
            if (jackpots.Count > i)
            {
                gJackpots[i].SetActive(true);
                txtJackpots[i].UpdateNumber(jackpots[i].GetAmount());
            }
            else
            {
                gJackpots[i].SetActive(false);
            }
        }
    }

    public void UpdateJackpot(List<WSTopJackpotItem> jackpots)
    {
        for (int i = 0; i < gJackpots.Length; i++)
        {
            if (jackpots.Count > i)
            {
                txtJackpots[i].UpdateNumber(jackpots[i].GetAmount());
            }
        }
    }
}
