/*
 * Holds the chips bet on one gate in the order they landed and keeps two coin totals, one for all
 * players and one for the local user (isMe chips), each shown as text. Bet, UnBet and RemoveChip
 * keep the chips list and countChip in step. maxChip caps how many chip objects stay visible, and
 * ReShowChip restores the newest ones. Clear resets the gate for a new round.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIBCGate : MonoBehaviour
{
    public List<BCPlayerChip> chips = new List<BCPlayerChip>();
    public Text txtPlayerCoin;
    public Text txtUserCoin;
    public Image imgIcon;
    public GameObject gEffectWin;
    public Transform posChip;
    /// <summary>
    /// Half-width and half-height of the random scatter that GetPosChip applies around posChip.
    /// </summary>
    public Vector2 range;
    public int maxChip;
    [HideInInspector]
    public double playerCoin;
    [HideInInspector]
    public double userCoin;
    int countChip;

    void AddCoin(double coin, bool isMe)
    {
        playerCoin += coin;
        txtPlayerCoin.text = Common.ConvertSubMoneyString(playerCoin, 3, false);
        if (isMe)
        {
            userCoin += coin;
            txtUserCoin.text = Common.ConvertSubMoneyString(userCoin, 3, false);
        }
    }

    public void ReduceCoin(double coin, bool isMe)
    {
        playerCoin -= coin;
        txtPlayerCoin.text = Common.ConvertSubMoneyString(playerCoin, 3, false);
        if (isMe)
        {
            userCoin -= coin;
            txtUserCoin.text = Common.ConvertSubMoneyString(userCoin, 3, false);
        }
    }

    public void Bet(BCPlayerChip chip)
    {
        // Once the count reaches maxChip, an older chip's object is returned to the pool so the
        // number of visible objects stays bounded, while the chip's value still counts.
        if (countChip >= maxChip)
        {
            // With maxChip 20, the 21st bet (countChip 20) hides the chip at index 0, and the 26th
            // hides the one at index 5.
            chips[countChip - maxChip].PushChipObjectComeBack();
        }
        chips.Add(chip);
        AddCoin(chip.value, chip.isMe);
        countChip++;
    }

    public void UnBet(BCPlayerChip chip)
    {
        ReduceCoin(chip.value, chip.isMe);
        chips.Remove(chip);
        countChip--;
    }

    public void RemoveChip(BCPlayerChip chip)
    {
        chips.Remove(chip);
        countChip--;
    }

    /// <summary>
    /// Rebuilds objects for the newest maxChip chips, from the last one down, and uses each list
    /// index as the sibling index. With countChip 25 and maxChip 20, indices 24 down to 5 are
    /// shown.
    /// </summary>
    public void ReShowChip()
    {
        int indexWatch = countChip - maxChip;
        if (indexWatch < 0)
            indexWatch = 0;
        for (int i = countChip - 1; i >= indexWatch; i--)
        {
            chips[i].ReShowChipObject(i);
        }
    }

    public void ShowLose()
    {
        imgIcon.color = new Color(1f, 1f, 1f, 0.4f);
    }

    public void ShowWin()
    {
        gEffectWin.SetActive(true);
    }

    public void Clear()
    {
        this.txtPlayerCoin.text = "0";
        this.txtUserCoin.text = "0";
        playerCoin = 0;
        userCoin = 0;
        countChip = 0;
        imgIcon.color = new Color(1f, 1f, 1f, 1f);
        gEffectWin.SetActive(false);
        chips.Clear();
    }

    /// <summary>
    /// Each axis gets a uniform offset within ±range around posChip, and z is kept.
    /// </summary>
    public Vector3 GetPosChip()
    {
        float xRands = UnityEngine.Random.Range(-range.x, range.x);
        float yRands = UnityEngine.Random.Range(-range.y, range.y);

        return new Vector3(posChip.position.x + xRands, posChip.position.y + yRands, posChip.position.z);
    }

}
