/*
 * Represents one chip bet on a gate and drives its on-screen object, which is borrowed from a
 * shared pool. A chip belongs either to a remote player (otherPlayer) or to a UI player
 * (uiPlayer), and that owner decides where the chip flies from. BetWithTop tweens a new object
 * from the owner to a random spot on the gate, then registers the chip with the gate once it
 * lands. The gate may later return the object to the pool, leaving chipItem null; ReShowChipObject
 * rebuilds it at posTarget. The return methods tween objects back to posStart and pool them when
 * the tween ends.
 */
using UnityEngine;

public class BCPlayerChip
{
    public int index;
    public int value;
    public bool isMe;
    public int indexGate;
    public ChipItem chipItem;
    /// <summary>
    /// Extra object made by CreateCloneAndShow; MoveGameWin sends it home together with the chip.
    /// </summary>
    private ChipItem chipClone;
    /// <summary>
    /// Both positions are set in BetWithTop. Return tweens aim at posStart, and re-shown objects
    /// appear at posTarget.
    /// </summary>
    public Vector3 posStart;
    public Vector3 posTarget;
    public UIBCGate bcGate;
    public PlayerInGameBauCua uiPlayer;
    public XOObjectPoolManager xoChipPool;
    public BCOtherPlayer otherPlayer;

    public BCPlayerChip(int index, int value, int indexGate, UIBCGate bcGate, XOObjectPoolManager xoChipPool)
    {
        this.index = index;
        this.value = value;
        this.indexGate = indexGate;
        this.isMe = false;
        this.bcGate = bcGate;
        this.xoChipPool = xoChipPool;
    }

    public void SetPlayer(BCOtherPlayer otherPlayer)
    {
        this.otherPlayer = otherPlayer;
    }

    public void SetPlayer(PlayerInGameBauCua uiPlayer, bool isMe)
    {
        this.uiPlayer = uiPlayer;
        this.isMe = isMe;
    }

    /// <summary>
    /// Only the visual object is released. The chip stays in the gate's list with its value
    /// counted, and ReShowChipObject can bring the object back.
    /// </summary>
    public void PushChipObjectComeBack()
    {
        if (chipItem != null)
        {
            xoChipPool.GiveBackObject(chipItem.gameObject);
            chipItem = null;
        }
    }

    public void PlayerOutGame()
    {
        this.uiPlayer = null;
        this.otherPlayer = null;
        isMe = false;
    }

    /// <summary>
    /// Does nothing while an object already exists, so repeated calls never stack objects. A
    /// negative indexChild leaves the object where SetParent placed it.
    /// </summary>
    public void ReShowChipObject(int indexChild)
    {
        if (chipItem == null)
        {
            chipItem = xoChipPool.BorrowObject<ChipItem>();
            chipItem.InitChip(index);
            chipItem.transform.position = posTarget;
            chipItem.transform.SetParent(bcGate.posChip, true);
            if (indexChild >= 0)
            {
                chipItem.transform.SetSiblingIndex(indexChild);
            }
        }
    }

    public void BetWithTop(Transform transMove, Transform transOtherPlayer)
    {
        chipItem = xoChipPool.BorrowObject<ChipItem>();
        chipItem.InitChip(index);
        // If otherPlayer is set, the chip starts at transOtherPlayer; otherwise uiPlayer's avatar
        // is used, so one of the two SetPlayer overloads must be called first.
        posStart = otherPlayer != null ? transOtherPlayer.position : uiPlayer.imgAvatar.transform.position;
        posTarget = bcGate.GetPosChip();
        chipItem.transform.position = posStart;
        // The object is parented to transMove with its world position kept, so the tween runs in
        // that transform's local space; that is why the target goes through InverseTransformPoint.
        chipItem.transform.SetParent(transMove, true);

        LeanTween.moveLocal(chipItem.gameObject, transMove.InverseTransformPoint(posTarget), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            AudioController.Instance.PlayAudio("xd_put_chip");
            chipItem.transform.SetParent(bcGate.posChip, true);
            // The gate registers the chip only when the 0.4 s tween finishes, so the gate totals
            // change as the chip lands.
            this.bcGate.Bet(this);
        });
    }

    public void UnBetWithTop(int indexInList, Transform transMove)
    {
        // The gate removes the chip and lowers its totals before any animation starts.
        this.bcGate.UnBet(this);

        // Only the first five positions in the caller's list get a rebuilt object, which caps how
        // many hidden chips are animated.
        if(indexInList < 5 && chipItem == null)
        {
            ReShowChipObject(-1);
        }

        if(chipItem != null)
        {
            chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(chipItem.gameObject, transMove.InverseTransformPoint(posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(chipItem.gameObject);
            });
        }
    }

    public void MoveWithTopToHide(Transform transMove, Vector3 target)
    {
        if (chipItem != null)
        {
            chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(chipItem.gameObject, transMove.InverseTransformPoint(target), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(chipItem.gameObject);
                chipItem = null;
            });
        }
    }

    /// <summary>
    /// The clone starts at vStart and lands 0.06 right and 0.06 down of the chip, so it shows as a
    /// second chip beside it. No completion callback is set, so the clone stays until MoveGameWin
    /// moves it.
    /// </summary>
    public void CreateCloneAndShow(Transform transMove, Vector3 vStart)
    {
        if (chipItem != null)
        {
            GameObject chipGo = xoChipPool.BorrowObject();
            chipClone = chipGo.GetComponent<ChipItem>();
            chipClone.InitChip(index);
            chipClone.transform.position = vStart;
            chipClone.transform.SetParent(transMove, true);
            Vector3 target = chipItem.transform.position + new Vector3(0.06f, -0.06f, 0f);
            LeanTween.moveLocal(chipClone.gameObject, transMove.InverseTransformPoint(target), 0.4f).setEase(LeanTweenType.easeInSine);
        }
    }

    public void MoveGameWin(int indexInList, Transform transMove)
    {
        if(indexInList < 5 && chipItem == null)
        {
            ReShowChipObject(-1);
        }

        if (chipItem != null)
        {
            chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(chipItem.gameObject, transMove.InverseTransformPoint(posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(chipItem.gameObject);
            });
        }
        // The clone also flies to posStart and then goes back to the pool.
        if (chipClone != null)
        {
            chipClone.transform.SetParent(transMove, true);
            LeanTween.moveLocal(chipClone.gameObject, transMove.InverseTransformPoint(posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(chipClone.gameObject);
            });
        }
    }

    public void MoveGameRefund(int indexInList, Transform transMove)
    {
        if(indexInList < 5 && chipItem == null)
        {
            ReShowChipObject(-1);
        }

        if (chipItem != null)
        {
            chipItem.transform.SetParent(transMove, true);
            LeanTween.moveLocal(chipItem.gameObject, transMove.InverseTransformPoint(posStart), 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
            {
                xoChipPool.GiveBackObject(chipItem.gameObject);
            });
        }
    }
}
