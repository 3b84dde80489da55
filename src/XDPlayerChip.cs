/*
 * One bet chip's state and its pooled ChipItem on screen. The chip belongs to either an
 * XDOtherPlayer or a seated PlayerInGameXocDia, and it remembers where it flew from (posStart) and
 * where it landed on the gate (posTarget). Its object is moved with LeanTween. chipItem is null
 * while the gate has hidden the chip, and ReShowChipObject borrows a new object at posTarget. The
 * move and unbet methods re-show only chips with a list index below 5 before flying them back to
 * posStart.
 */
using UnityEngine;

public class XDPlayerChip
{
    public int index;
    public int value;
    public bool isMe;
    public int indexGate;
    public ChipItem chipItem;
    ChipItem chipClone;

    public Vector3 posStart;
    public Vector3 posTarget;

    public XDOtherPlayer otherPlayer;
    public PlayerInGameXocDia uiPlayer;
    public UIXDGate xdGate;
    public XOObjectPoolManager xoChipPool;

    public XDPlayerChip(int index, int value, int indexGate, UIXDGate xdGate, XOObjectPoolManager xoChipPool)
    {
        this.index = index;
        this.value = value;
        this.indexGate = indexGate;
        this.isMe = false;
        this.xdGate = xdGate;
        this.xoChipPool = xoChipPool;
    }

    public void SetPlayer(XDOtherPlayer otherPlayer)
    {
        this.otherPlayer = otherPlayer;
    }

    public void SetPlayer(PlayerInGameXocDia uiPlayer, bool isMe)
    {
        this.uiPlayer = uiPlayer;
        this.isMe = isMe;
    }

    public void PushChipObjectComeBack()
    {
        // Repeated calls do nothing after the first. Clearing chipItem marks the chip hidden for
        // ReShowChipObject.
        if (this.chipItem != null)
        {
            this.xoChipPool.GiveBackObject(this.chipItem.gameObject);
            this.chipItem = null;
        }
    }

    public void PlayerOutGame()
    {
        this.uiPlayer = null;
        this.otherPlayer = null;
        this.isMe = false;
    }

    public void ReShowChipObject(int indexChild)
    {
        if (this.chipItem == null)
        {
            this.chipItem = xoChipPool.BorrowObject<ChipItem>();
            this.chipItem.InitChip(index);
            this.chipItem.transform.position = this.posTarget;
            // Parenting keeps the world position, so the object stays at posTarget under the
            // gate's chip holder.
            this.chipItem.transform.SetParent(xdGate.posChip, true);
            // -1 skips setting the sibling index, which leaves the new object last among the
            // holder's children.
            if (indexChild >= 0)
            {
                this.chipItem.transform.SetSiblingIndex(indexChild);
            }
        }
    }

    public void BetWithTop(Transform transMove, Transform transOtherPlayer)
    {
        this.chipItem = xoChipPool.BorrowObject<ChipItem>();
        this.chipItem.InitChip(index);
        // Other players' chips start at transOtherPlayer; otherwise uiPlayer must be set, because
        // its avatar position is read.
        this.posStart = this.otherPlayer != null ? transOtherPlayer.position : this.uiPlayer.imgAvatar.transform.position;
        this.posTarget = this.xdGate.GetPosChip();
        this.chipItem.transform.position = this.posStart;
        this.chipItem.transform.SetParent(transMove, true);

        // Over 0.4 s the chip flies under transMove to its gate spot. On landing it plays a sound,
        // reparents to the gate, and only then joins the gate's chips and totals.
        LeanTween.moveLocal(this.chipItem.gameObject, transMove.InverseTransformPoint(this.posTarget), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            AudioController.Instance.PlayAudio("xd_put_chip");
            chipItem.transform.SetParent(xdGate.posChip, true);
            xdGate.Bet(this);
        });
    }

    public void UnBetWithTop(int indexInList, Transform transMove)
    {
        // The gate's totals drop at once, before the chip flies back.
        this.xdGate.UnBet(this);
        if (indexInList < 5 && this.chipItem == null)
        {
            ReShowChipObject(-1);
        }
        if (this.chipItem != null)
        {
            this.chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(this.chipItem.gameObject, transMove.InverseTransformPoint(this.posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(this.chipItem.gameObject);
            });
        }
    }

    public void MoveWithTopToHide(Transform transMove, Vector3 target)
    {
        if (this.chipItem != null)
        {
            this.chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(this.chipItem.gameObject, transMove.InverseTransformPoint(target), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                // Unlike UnBetWithTop, this clears chipItem when the object goes back to the pool.
                xoChipPool.GiveBackObject(this.chipItem.gameObject);
                this.chipItem = null;
            });
        }
    }

    public void CreateCloneAndShow(Transform transMove, Vector3 vStart)
    {
        if (this.chipItem != null)
        {
            this.chipClone = xoChipPool.BorrowObject().GetComponent<ChipItem>();
            this.chipClone.InitChip(index);
            this.chipClone.transform.position = vStart;
            this.chipClone.transform.SetParent(transMove, true);
            // The clone lands 0.06 to the right of and 0.06 below the original chip in world
            // units, so the two show stacked.
            Vector3 posTarget = this.chipItem.transform.position + new Vector3(0.06f, -0.06f, 0);

            LeanTween.moveLocal(this.chipClone.gameObject, transMove.InverseTransformPoint(posTarget), 0.4f).setEase(LeanTweenType.easeInSine);
        }
    }

    public void MoveGameWin(int indexInList, Transform transMove)
    {
        if (indexInList < 5 && this.chipItem == null)
        {
            ReShowChipObject(-1);
        }
        if (this.chipItem != null)
        {
            this.chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(this.chipItem.gameObject, transMove.InverseTransformPoint(this.posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(this.chipItem.gameObject);
            });
        }
        // A clone made by CreateCloneAndShow flies back with the original, so a win returns two
        // chips to the player.
        if (this.chipClone != null)
        {
            this.chipClone.transform.SetParent(transMove, true);
            LeanTween.moveLocal(this.chipClone.gameObject, transMove.InverseTransformPoint(this.posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(this.chipClone.gameObject);
            });
        }
    }
    /// <summary>
    /// Same move as MoveGameWin, without the clone.
    /// </summary>
    public void MoveGameRefund(int indexInList, Transform transMove)
    {
        if (indexInList < 5 && this.chipItem == null)
        {
            ReShowChipObject(-1);
        }
        if (this.chipItem != null)
        {
            this.chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(this.chipItem.gameObject, transMove.InverseTransformPoint(this.posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(this.chipItem.gameObject);
            });
        }
    }
}
