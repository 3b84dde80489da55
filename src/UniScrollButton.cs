using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Danh sách cuộn ngang với nút sang trái/phải; mỗi lần bấm cuộn một bước, nút ẩn khi đã tới đầu
/// hoặc cuối.
/// </summary>
public class UniScrollButton : MonoBehaviour
{
    public ScrollRect scrollRect;
    public GameObject btLeft;
    public GameObject btRight;
    public float step = 0.25f;

    /// <summary>
    /// Đưa danh sách về đầu, gọi sau khi các item đã được tạo.
    /// </summary>
    public void Init()
    {
        SetPosition(0);
    }

    public void ButtonLeftClickListener()
    {
        SetPosition(scrollRect.normalizedPosition.x - step);
    }

    public void ButtonRightClickListener()
    {
        SetPosition(scrollRect.normalizedPosition.x + step);
    }

    private void SetPosition(float x)
    {
        x = Mathf.Clamp01(x);
        scrollRect.normalizedPosition = new Vector2(x, scrollRect.normalizedPosition.y);
        btLeft.SetActive(x > 0);
        btRight.SetActive(x < 1);
    }
}
