using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dòng chữ thông báo chạy ngang. Init đặt nội dung và bắt đầu chạy; Continue chạy tiếp khi layer
/// hiện lại (coroutine dừng khi object bị tắt).
/// </summary>
public class MessageInfo : MonoBehaviour
{
    public Text txtMessage;
    /// <summary>
    /// Tốc độ chạy chữ, đơn vị mỗi giây.
    /// </summary>
    public float speed = 100f;
    public float width = 1000f;
    public float charWidth = 12f;

    private Coroutine running;

    void OnDisable()
    {
        running = null;
    }

    public void Init(string message)
    {
        txtMessage.text = message;
        Stop();
        Continue();
    }

    public void Continue()
    {
        if (running != null || string.IsNullOrEmpty(txtMessage.text) || !gameObject.activeInHierarchy)
        {
            return;
        }
        running = StartCoroutine(RunMessage());
    }

    private void Stop()
    {
        if (running != null)
        {
            StopCoroutine(running);
            running = null;
        }
    }

    /// <summary>
    /// Chữ đi từ mép phải (width / 2) sang trái cho đến khi cả dòng (mỗi ký tự rộng charWidth)
    /// đã ra khỏi mép trái, rồi lặp lại.
    /// </summary>
    private IEnumerator RunMessage()
    {
        RectTransform rect = txtMessage.rectTransform;
        while (true)
        {
            float x = width / 2;
            float end = -width / 2 - txtMessage.text.Length * charWidth;
            while (x > end)
            {
                rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
                yield return null;
                x -= speed * Time.deltaTime;
            }
        }
    }
}
