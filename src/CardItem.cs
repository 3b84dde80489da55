/*
 * Shows a pooled, animated playing card. Init and SetupFlipCard turn a card id into a sprite index
 * and two sort keys through Common.ConvertIdCard, and sprite 52 is the face-down image. Move and
 * flip tweens are held in ltDescMove and ltDescFlip. Each is cancelled before a replacement starts
 * and cleared when it completes, so IsAnim tells whether either is running. Taps toggle isChose,
 * raise or lower the card by 35 units and report to the current game's layer. HideCard cancels the
 * tweens, clears state and hands the object back to CardPooling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;

 public class CardItem : MonoBehaviour
{
    public Image imgCard;
    public Button btCard;
    public RectTransform rect;
    /// <summary>
    /// Index 0 is the normal card size and index 1 is the size a player's card takes after dealing,
    /// so the list needs at least two entries.
    /// </summary>
    public List<Vector2> size;
    public CardItemEvent cardEvent;
    public int id;
    public int idSortType;
    public int idSortValue;
    /// <summary>
    /// Decides whether the card's button works and whether a deal ends with the card flipping face
    /// up.
    /// </summary>
    private bool isPlayer;
    public bool isChose;
    public bool isFliped;
    [HideInInspector]
    public int idSprite;
    [HideInInspector]
    public Transform oldParent;
    #region LTDESC
    LTDescr ltDescMove;
    LTDescr ltDescFlip;
    #endregion

    private void Awake()
    {
        // Links the event component back to this card so pointer handlers can pass it to the game
        // layer.
        cardEvent.card = this;
    }

    /// <summary>
    /// Compares by the chosen key and falls back to id on a tie. Type sorts descending, value sorts
    /// ascending, and id sorts descending. For example, under Type, idSortType 3 against 1 returns
    /// -1, so the first card comes first; with equal keys, ids 10 and 20 return 1, so id 20 comes
    /// first.
    /// </summary>
    public int CompareTo(CardItem other, SortCard.TypeSord type)
    {
        int result = 0;

        if (type == SortCard.TypeSord.Type)
        {
            result = this.CompareByType(other);
        }
        else if (type == SortCard.TypeSord.Value)
        {
            result = this.CompareByValue(other);
        }
        if (result == 0)
        {
            result = this.CompareById(other);
        }
        return result;
    }

    private int CompareById(CardItem other)
    {
        if (this.id > other.id)
        {
            return -1;
        }
        else if (this.id == other.id)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    private int CompareByType(CardItem other)
    {
        if (this.idSortType > other.idSortType)
        {
            return -1;
        }

        if (this.idSortType == other.idSortType)
        {
            return 0;
        }
        return 1;
    }

    private int CompareByValue(CardItem other)
    {
        if (this.idSortValue > other.idSortValue)
        {
            return 1;
        }

        if (this.idSortValue == other.idSortValue)
        {
            return 0;
        }
        return -1;
    }

    public void Init(int id, bool isPlayer)
    {
        // Pooled objects keep state from an earlier hand, so every flag, size, colour, scale and
        // rotation is reset here.
        cardEvent.enabled = false;
        imgCard.raycastTarget = true;
        this.id = id;
        this.isPlayer = isPlayer;
        isFliped = false;
        isChose = false;
        btCard.enabled = isPlayer;
        rect.sizeDelta = size[0];
        // Fills idSprite, idSortValue and idSortType from the card id in one call.
        Common.ConvertIdCard(id, out this.idSprite, out this.idSortValue, out this.idSortType);
        imgCard.sprite = CardPooling.Instance.GetSpriteCardById(idSprite);
        SetColor(Common.HEX_WHITE);
        gameObject.transform.localScale = Vector3.one;
        rect.transform.localEulerAngles = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void SetupDealCard()
    {
        // Shows the card back, which is sprite index 52, so sprCards needs at least 53 entries.
        imgCard.sprite = CardPooling.Instance.GetSpriteCardById(52);
    }

    public void DealCard(float timeMove)
    {
        // The fade-in finishes 0.1 s before the move does.
        LeanTween.alpha(rect, 1, timeMove - 0.1f);
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        // Slides to zero with an overshoot ease. On arrival only the player's own cards grow to
        // size[1] and flip face up, while other cards stay face down.
        ltDescMove = LeanTween.move(rect, Vector3.zero, timeMove).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            ltDescMove = null;
            if (isPlayer)
            {
                rect.sizeDelta = size[1];
                FlipCard();
            }
        });
    }

    public void SetupFlipCard(int idCard)
    {
        // Gives the card its real identity but keeps the back sprite, so a later FlipCard reveals
        // the face.
        id = idCard;
        Common.ConvertIdCard(idCard, out this.idSprite, out this.idSortValue, out this.idSortType);
        isFliped = false;
        imgCard.sprite = CardPooling.Instance.GetSpriteCardById(52);
    }

    public void FlipCard()
    {
        isFliped = true;
        if (ltDescFlip != null)
        {
            LeanTween.cancel(ltDescFlip.id);
        }
        // Flips in two 0.2 s half-turns. The card turns to 90° on Y so it is edge-on, swaps to the
        // face sprite while unseen, then turns back to 0. ltDescFlip holds the second tween once
        // the first ends.
        ltDescFlip = LeanTween.rotateY(gameObject, 90, 0.2f).setOnComplete(() =>
        {
            imgCard.sprite = CardPooling.Instance.GetSpriteCardById(idSprite);
            ltDescFlip = LeanTween.rotateY(gameObject, 0, 0.2f).setOnComplete(() =>
            {
                ltDescFlip = null;
            });
        });
    }

    public void ChangeSpriteCard(int idSprite)
    {
        this.idSprite = idSprite;
        imgCard.sprite = CardPooling.Instance.GetSpriteCardById(idSprite);
    }

    public void HideCard()
    {
        // Tweens are stopped before state is reset so no pending callback moves or resizes the
        // card after it goes back to the pool.
        CancelAnim();
        ResetCard();
        imgCard.color = Color.white;
        CardPooling.Instance.HideCard(gameObject);
        rect.transform.localEulerAngles = Vector3.zero;
        rect.transform.localPosition = Vector3.zero;
        this.isChose = false;
    }

    public void CancelAnim()
    {
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }

        if (ltDescFlip != null)
        {
            LeanTween.cancel(ltDescFlip.id);
        }

        // Also stops untracked tweens on this object, such as the alpha fade from DealCard and the
        // scale tweens from the sort moves.
        LeanTween.cancel(this.gameObject);
        ltDescMove = null;
        ltDescFlip = null;
    }

    public bool IsAnim()
    {
        return ltDescMove != null || ltDescFlip != null;
    }

    public void Move(Vector3 to, bool reSort)
    {
        // When reSort is false the card returns to size[0]; a re-sort keeps its current size.
        if (!reSort)
        {
            rect.sizeDelta = size[0];
        }
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(rect, to, 0.25f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
    }

    public void Move(Transform to, bool reSort, Transform parent)
    {
        if (!reSort)
        {
            rect.sizeDelta = size[0];
        }
        // Reparents at once, then slides the local position to zero so the card settles on its new
        // parent's origin.
        rect.SetParent(parent);
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.moveLocal(gameObject, Vector3.zero, 0.25f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
    }

    public void Move(Vector3 to, Transform parent)
    {
        rect.SetParent(parent);
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(rect, to, 0.25f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
    }

    public void MoveSort(Transform trans)
    {
        // Passing worldPositionStays true keeps the card where it is on screen, so the tween
        // starts from there toward the new parent's origin while the scale returns to 1.
        rect.SetParent(trans, true);
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(rect, Vector3.zero, 0.2f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
        LeanTween.scale(rect, new Vector3(1f, 1f, 1f), 0.2f);
    }

    public void MoveSortWithTop(Transform trans, Transform tranTemp)
    {
        // The card stays under tranTemp while it travels and scales to match trans. It is
        // reparented to trans only when the move completes.
        rect.SetParent(tranTemp, true);
        LeanTween.scale(rect, new Vector3(trans.localScale.x, trans.localScale.y, 1f), 0.2f);
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(gameObject, trans.position, 0.2f).setOnComplete(() =>
        {
            ltDescMove = null;
            rect.SetParent(trans, true);
        });
    }

    public void Reset()
    {
        // Clears the selection and lowers the card by 35 units from where it stands, undoing the
        // lift from SuggestCard or a tap.
        isChose = false;
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(rect, new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - 35, this.transform.localPosition.z), 0.1f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
    }

    public void ResetCard()
    {
        this.isChose = false;
        this.isFliped = false;
        cardEvent.enabled = false;
    }

    public void EnableEventAction()
    {
        cardEvent.enabled = true;
    }
    public void DisableEventAction()
    {
        cardEvent.enabled = false;
    }

    public void ButtonCardClickListener()
    {

        // Ids of 52 and above are not selectable cards, so taps on them change nothing.
        if (id >= 52)
        {
            return;
        }
        this.isChose = !this.isChose;

        ActionGame(this.isChose);
    }

    /// <summary>
    /// In the three shedding games the layer hears about the choice first, then the card rises 35
    /// units when chosen and drops 35 when not. A card at y 0 goes to 35 on the first tap and back
    /// to 0 on the second. Binh hands selection to its layer with no tween. Other games only keep
    /// the toggled isChose.
    /// </summary>
    private void ActionGame(bool isChoose)
    {
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.SamLoc:
                LGameSam l1 = UILayerController.Instance.GetLayer<LGameSam>();
                l1.OnActionAddCardSamListener(this, isChoose);
                if (ltDescMove != null)
                {
                    LeanTween.cancel(ltDescMove.id);
                }
                ltDescMove = LeanTween.move(rect, new Vector3(this.transform.localPosition.x, isChose ? this.transform.localPosition.y + 35 : this.transform.localPosition.y - 35, this.transform.localPosition.z), 0.1f).setOnComplete(() =>
                {
                    ltDescMove = null;
                });
                break;
            case (int)ESGameCode.TienLen123:
                LGameTLMN l2 = UILayerController.Instance.GetLayer<LGameTLMN>();
                l2.OnActionAddCardTLMN123Listener(this, isChoose);
                if (ltDescMove != null)
                {
                    LeanTween.cancel(ltDescMove.id);
                }
                ltDescMove = LeanTween.move(rect, new Vector3(this.transform.localPosition.x, isChose ? this.transform.localPosition.y + 35 : this.transform.localPosition.y - 35, this.transform.localPosition.z), 0.1f).setOnComplete(() =>
                {
                    ltDescMove = null;
                });
                break;
            case (int)ESGameCode.TienLenMienNam:
                LGameTLMN l3 = UILayerController.Instance.GetLayer<LGameTLMN>();
                l3.OnActionAddCardTLMNListener(this, isChoose);
                if (ltDescMove != null)
                {
                    LeanTween.cancel(ltDescMove.id);
                }
                ltDescMove = LeanTween.move(rect, new Vector3(this.transform.localPosition.x, isChose ? this.transform.localPosition.y + 35 : this.transform.localPosition.y - 35, this.transform.localPosition.z), 0.1f).setOnComplete(() =>
                {
                    ltDescMove = null;
                });
                break;
            case (int)ESGameCode.Binh:
                LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
                l.CardSelected(this);
                break;
            default:
                break;
        }
    }
    public void SuggestCard()
    {
        // Marks the card chosen and raises it 35 units without notifying any game layer.
        this.isChose = true;
        if (ltDescMove != null)
        {
            LeanTween.cancel(ltDescMove.id);
        }
        ltDescMove = LeanTween.move(rect, new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + 35, this.transform.localPosition.z), 0.1f).setOnComplete(() =>
        {
            ltDescMove = null;
        });
    }
    public void SetColor(string color)
    {
        this.imgCard.color = Common.ParseColor(color);
    }

    public void SetColorById(string color, int idCondition)
    {
        // Tints only ids strictly above idCondition. With idCondition 10, id 11 is tinted and id
        // 10 keeps its colour.
        if (id > idCondition)
        {
            this.imgCard.color = Common.ParseColor(color);
        }
    }

    public void SetColorByConstandId(string color, List<int> ids)
    {
        // Matches against idSortValue, not against the raw card id.
        if (ids.Contains(idSortValue))
        {
            this.imgCard.color = Common.ParseColor(color);
        }
    }

    public void SetDefaultAnchor()
    {
        // Centres the anchors and pivot so a position set from outside refers to the card's
        // centre.
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
    }
}
