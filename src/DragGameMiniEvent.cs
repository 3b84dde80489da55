using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Kéo một vật (như bát nặn Tài Xỉu) theo chuột; isStop khóa việc kéo.
/// </summary>
public class DragGameMiniEvent : EventTrigger
{
    [HideInInspector]
    public bool isStop;

    private Vector3 offset;

    public override void OnInitializePotentialDrag(PointerEventData data)
    {
        offset = transform.position - UILayerController.Instance.GetMousePoint();
        offset.z = 0;
    }

    public override void OnDrag(PointerEventData data)
    {
        if (isStop)
        {
            return;
        }
        Vector3 pos = UILayerController.Instance.GetMousePoint();
        transform.position = new Vector3(pos.x, pos.y, transform.position.z) + offset;
    }
}
