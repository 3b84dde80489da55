/*
 * Connects a card's pointer events to the game. A press turns off the card image's raycast target
 * and, in Binh only, asks the Mau Binh layer whether the card may be dragged. While dragging is
 * allowed, the card follows the pointer. In Binh, enter, exit and release also go to that layer.
 * Release turns raycasting back on and ends dragging. In other games these events only toggle
 * raycasting and log.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CardItemEvent : EventTrigger
{
    public CardItem card;

    public bool allowMove;

    public override void OnDrag(PointerEventData data)
    {
        if (allowMove)
        {
            Vector3 pos = UILayerController.Instance.GetMousePoint();
            // Only x and y follow the pointer, and the card keeps its own z.
            gameObject.transform.position = new Vector3(pos.x, pos.y, gameObject.transform.position.z);
        }
    }

    public override void OnPointerDown(PointerEventData data)
    {
        // While the card is held it stops catching raycasts, so enter and exit events can reach
        // the cards beneath it.
        this.card.imgCard.raycastTarget = false;
        XODebug.Log("OnPointerDown called." + gameObject.name);
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.Binh:
                LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
                allowMove = l.OnCardSelectToMove(card);
                break;
        }
    }

    public override void OnPointerEnter(PointerEventData data)
    {
        XODebug.Log("OnPointerEnter called." + gameObject.name);
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.Binh:
                LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
                l.OnCardMoveEnter(card);
                break;
        }
    }

    public override void OnPointerExit(PointerEventData data)
    {
        XODebug.Log("OnPointerExit called." + gameObject.name);
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.Binh:
                LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
                l.OnCardMoveExit(card);
                break;
        }
    }

    public override void OnPointerUp(PointerEventData data)
    {
        this.card.imgCard.raycastTarget = true;
        // Cleared on release so a later drag moves nothing unless a new Binh press allows it
        // again.
        allowMove = false;
        XODebug.Log("OnPointerUp called." + gameObject.name);
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.Binh:
                LGameMauBinh l = UILayerController.Instance.GetLayer<LGameMauBinh>();
                l.OnCardDeSelectToEndMove(card);
                break;
        }
    }
}
