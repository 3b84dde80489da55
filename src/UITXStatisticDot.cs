using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One dot of the Tai Xiu statistic charts: the dot sprite, an optional number, and a line drawn
/// back to the previous dot of the same chain (dots of a chain share one parent).
/// </summary>
public class UITXStatisticDot : MonoBehaviour
{
    public Image imgDot;
    public Text txtNumber;
    public Image imgLine;

    /// <summary>
    /// number is the dice total, shown on the dot when showNumber is set.
    /// </summary>
    public void Init(int number, bool showNumber, Sprite sprDot, Transform lastDot = null)
    {
        imgDot.sprite = sprDot;
        txtNumber.text = number.ToString();
        txtNumber.gameObject.SetActive(showNumber);
        DrawLine(lastDot);
    }

    /// <summary>
    /// number is one die's face; each die's chain has its own colour and sprite.
    /// </summary>
    public void InitDice(int number, Color color, Sprite sprDice, Transform lastDot)
    {
        imgDot.sprite = sprDice;
        txtNumber.text = number.ToString();
        txtNumber.gameObject.SetActive(true);
        imgLine.color = color;
        DrawLine(lastDot);
    }

    /// <summary>
    /// Nhấp nháy để đánh dấu phiên mới nhất.
    /// </summary>
    public void AddAnimation()
    {
        StopAllCoroutines();
        StartCoroutine(Blink());
    }

    private void DrawLine(Transform lastDot)
    {
        if (lastDot == null)
        {
            imgLine.gameObject.SetActive(false);
            return;
        }

        Vector3 diff = lastDot.localPosition - transform.localPosition;
        RectTransform rect = imgLine.rectTransform;
        rect.localPosition = diff / 2f;
        rect.sizeDelta = new Vector2(diff.magnitude, rect.sizeDelta.y);
        rect.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
        imgLine.gameObject.SetActive(true);
    }

    private IEnumerator Blink()
    {
        for (int i = 0; i < 10; i++)
        {
            imgDot.transform.localScale = (i % 2 == 0) ? Vector3.one * 1.3f : Vector3.one;
            yield return new WaitForSeconds(0.3f);
        }
        imgDot.transform.localScale = Vector3.one;
    }
}
