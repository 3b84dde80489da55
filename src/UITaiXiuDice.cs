using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ba xúc xắc Tài Xỉu. Init rolls them (random faces) until the result is due, Show puts the
/// result up at once, OnDiceDone ends a roll on the result, Clear hides them.
/// </summary>
public class UITaiXiuDice : MonoBehaviour
{
    public Image[] imgDices;
    /// <summary>
    /// Mặt 1-6 theo thứ tự.
    /// </summary>
    public Sprite[] sprDices;
    public float timeRoll = 1.6f;

    private int[] dices;

    public void Init(int[] dices)
    {
        this.dices = dices;
        StopAllCoroutines();
        StartCoroutine(Roll());
    }

    public void Show(int[] dices)
    {
        this.dices = dices;
        StopAllCoroutines();
        ShowDices();
    }

    public void OnDiceDone()
    {
        StopAllCoroutines();
        ShowDices();
    }

    public void Clear()
    {
        StopAllCoroutines();
        dices = null;
        foreach (Image img in imgDices)
        {
            img.gameObject.SetActive(false);
        }
    }

    private IEnumerator Roll()
    {
        foreach (Image img in imgDices)
        {
            img.gameObject.SetActive(true);
        }

        float time = 0f;
        while (time < timeRoll)
        {
            for (int i = 0; i < imgDices.Length && sprDices.Length > 0; i++)
            {
                imgDices[i].sprite = sprDices[Random.Range(0, sprDices.Length)];
            }
            yield return new WaitForSeconds(0.1f);
            time += 0.1f;
        }
        ShowDices();
    }

    /// <summary>
    /// Faces outside 1-6 leave that die hidden.
    /// </summary>
    private void ShowDices()
    {
        for (int i = 0; i < imgDices.Length; i++)
        {
            int face = (dices != null && i < dices.Length) ? dices[i] : 0;
            bool show = face >= 1 && face <= sprDices.Length;
            if (show)
            {
                imgDices[i].sprite = sprDices[face - 1];
            }
            imgDices[i].gameObject.SetActive(show);
        }
    }
}
