/*
 * One betting gate on the table. It keeps the total staked by all players and by the local user,
 * shows both as money text, and tracks the chips placed on it in order. Bet adds a chip and
 * returns an older chip's object to the pool once the count reaches maxChip, while ReShowChip
 * borrows objects back for the newest maxChip chips. Clear resets the totals, the chips and the
 * win/lose display for a new round.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIXDGate : MonoBehaviour
{
    public Text txtPlayerCoin;
    public Text txtUserCoin;
    public Transform posChip;
    public Vector2 range;

    public GameObject gEffectWin;
    public CanvasGroup canvasWin;

    [HideInInspector]
    public double playerCoin;
    [HideInInspector]
    public double userCoin;
    public int maxChip;
    int countChip;

    public List<XDPlayerChip> chips = new List<XDPlayerChip>();
    private void AddCoin(double coin, bool isMe)
    {
        this.playerCoin += coin;
        this.txtPlayerCoin.text = Common.ConvertSubMoneyString(this.playerCoin, 3, false);
        if (isMe)
        {
            this.userCoin += coin;
            this.txtUserCoin.text = Common.ConvertSubMoneyString(this.userCoin, 3, false);
        }
    }

    public void ReduceCoin(double coin, bool isMe)
    {
        this.playerCoin -= coin;
        this.txtPlayerCoin.text = Common.ConvertSubMoneyString(this.playerCoin, 3, false);
        if (isMe)
        {
            this.userCoin -= coin;
            this.txtUserCoin.text = Common.ConvertSubMoneyString(this.userCoin, 3, false);
        }
    }

    public void Bet(XDPlayerChip chip)
    {
        // Once the count reaches maxChip, one older chip's object is returned to the pool so the
        // visible stack stays bounded; the chip's value still counts. For example, with maxChip 10
        // and countChip 12, chips[2] is hidden.
        if (this.countChip >= this.maxChip)
        {
            this.chips[this.countChip - this.maxChip].PushChipObjectComeBack();
        }

        this.chips.Add(chip);
        this.AddCoin(chip.value, chip.isMe);
        this.countChip++;
    }

    public void UnBet(XDPlayerChip chip)
    {
        this.ReduceCoin(chip.value, chip.isMe);
        this.chips.Remove(chip);
        this.countChip--;
    }

    /// <summary>
    /// Drops the chip without changing either coin total, unlike UnBet.
    /// </summary>
    public void RemoveChip(XDPlayerChip chip)
    {
        this.chips.Remove(chip);
        this.countChip--;
    }

    public void ReShowChip()
    {
        // Only the newest maxChip chips are redrawn, from the top index down. For example,
        // countChip 12 and maxChip 10 redraw chips[11] down to chips[2], each using its list index
        // as sibling index.
        int index = countChip - maxChip;
        if (index < 0)
        {
            index = 0;
        }
        for (int i = countChip - 1; i >= index; i--)
        {
            this.chips[i].ReShowChipObject(i);
        }
    }

    public void ShowLose()
    {
        this.canvasWin.alpha = 0.4f;
    }

    public void ShowWin()
    {
        this.gEffectWin.SetActive(true);
    }

    public void Clear()
    {
        this.txtPlayerCoin.text = "0";
        this.txtUserCoin.text = "0";
        this.playerCoin = 0;
        this.userCoin = 0;
        this.countChip = 0;

        this.canvasWin.alpha = 1;
        this.gEffectWin.SetActive(false);
        this.chips.Clear();
    }

    /// <summary>
    /// Random offset within plus or minus range on x and y around posChip, with z unchanged. For
    /// example, range (30, 20) puts x within 30 of posChip on either side.
    /// </summary>
    public Vector3 GetPosChip()
    {
        float dirx = Random.Range(-this.range.x, this.range.x);
        float diry = Random.Range(-this.range.y, this.range.y);
        return new Vector3(this.posChip.position.x + dirx, this.posChip.position.y + diry, this.posChip.position.z);
    }
}
