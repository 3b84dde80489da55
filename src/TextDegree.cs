/*
 * Shows a money or text label that rises moveY units over timeShow seconds, then returns to its
 * start and hides. Every Init sets colour and text and calls Show, which restarts the single
 * rise-and-hide coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chữ cộng/trừ tiền bay lên trên đầu người chơi: hiện timeShow giây rồi tự ẩn.
/// </summary>
public class TextDegree : MonoBehaviour
{
    public Text txtDegree;
    public float timeShow = 2f;
    public float moveY = 50f;

    /// <summary>
    /// Captured on the first Show only, so a Show during a rise uses the resting position, not a
    /// raised one.
    /// </summary>
    private Vector3 startPosition;
    private bool isSavePosition;

    public void Init(double money)
    {
        txtDegree.color = Common.ParseColor(money >= 0 ? Common.HEX_GREEN_LIGHT : Common.HEX_RED_LIGHT);
        Show(GetMoneyString(money));
    }

    public void Init(int money)
    {
        Init((double)money);
    }

    public void Init(string text, Color color)
    {
        txtDegree.color = color;
        Show(text);
    }

    public void Init(string text, string hexColor)
    {
        Init(text, Common.ParseColor(hexColor));
    }

    /// <summary>
    /// Như Init(int) nhưng giữ nguyên màu chữ.
    /// </summary>
    public void InitNoColor(int money)
    {
        Show(GetMoneyString(money));
    }

    private string GetMoneyString(double money)
    {
        // Zero counts as a gain and gets "+".
        return (money >= 0 ? "+" : string.Empty) + Common.ConvertStringMoney(money);
    }

    private void Show(string text)
    {
        if (!isSavePosition)
        {
            startPosition = transform.localPosition;
            isSavePosition = true;
        }
        txtDegree.text = text;
        gameObject.SetActive(true);
        // A second Show restarts the rise from startPosition instead of running two coroutines.
        StopAllCoroutines();
        StartCoroutine(MoveAndHide());
    }

    private IEnumerator MoveAndHide()
    {
        float time = 0;
        while (time < timeShow)
        {
            // With timeShow 2 and moveY 50, at time 1 the label sits 25 units up.
            transform.localPosition = startPosition + new Vector3(0, moveY * time / timeShow, 0);
            yield return null;
            time += Time.deltaTime;
        }
        transform.localPosition = startPosition;
        gameObject.SetActive(false);
    }
}
