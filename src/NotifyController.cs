/*
 * Queues toast messages and shows them one at a time in a single Text. Init enqueues an item and
 * starts ShowNotifies only when no run is active and the object is active. The coroutine drains
 * the queue, colouring each text by its type, then hides the text and clears isShowing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Thông báo ngắn (toast) ở đầu màn hình. Các thông báo xếp hàng, mỗi cái hiện timeShow giây rồi ẩn.
/// </summary>
public class NotifyController : MonoBehaviour
{
    public enum TypeNotify
    {
        Normal,
        Success,
        Error
    }

    public static NotifyController Instance { get; private set; }

    public Text txtNotify;
    public float timeShow = 3f;

    private readonly Queue<NotifyItemData> notifies = new Queue<NotifyItemData>();
    private bool isShowing;

    void Awake()
    {
        Instance = this;
        if (txtNotify == null)
        {
            // Without an assigned Text, one is created as a child so the coroutine always has a
            // target.
            txtNotify = new GameObject("TextNotify").AddComponent<Text>();
            txtNotify.transform.SetParent(transform, false);
        }
        txtNotify.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Coroutine dừng khi object tắt, nên hàng đợi bắt đầu lại ở lần Init sau.
        isShowing = false;
    }

    public void Init(string content, TypeNotify type)
    {
        notifies.Enqueue(new NotifyItemData { type = type, content = content });
        // An inactive object can't start coroutines, so the item waits in the queue for a later
        // Init.
        if (!isShowing && gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowNotifies());
        }
    }

    private IEnumerator ShowNotifies()
    {
        isShowing = true;
        // Items queued during a wait are picked up by this same loop.
        while (notifies.Count > 0)
        {
            NotifyItemData item = notifies.Dequeue();
            txtNotify.text = item.content;
            txtNotify.color = GetColor(item.type);
            txtNotify.gameObject.SetActive(true);
            yield return new WaitForSeconds(timeShow);
        }
        txtNotify.gameObject.SetActive(false);
        isShowing = false;
    }

    private Color GetColor(TypeNotify type)
    {
        switch (type)
        {
            case TypeNotify.Success:
                return Color.green;
            case TypeNotify.Error:
                return Color.red;
            default:
                return Color.white;
        }
    }
}
