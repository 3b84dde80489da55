using System.Collections;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bát đĩa of a dice table: on "dicing" it shakes, then opens on the dice faces the server sent
/// (key "result", one face 1-6 per die) and closes again after a while.
/// </summary>
public class BatDia : MonoBehaviour
{
    public Animator anim;
    public Image[] imgDices;
    /// <summary>
    /// Mặt xúc xắc 1-6 theo thứ tự.
    /// </summary>
    public Sprite[] sprDices;
    public float timeShake = 1.5f;
    public float timeShow = 3f;

    public void Init(SFSObject sfo)
    {
        int[] dices = sfo.ContainsKey(ESConsts.RESULT) ? sfo.GetIntArray(ESConsts.RESULT) : new int[0];

        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Dicing(dices));
    }

    private IEnumerator Dicing(int[] dices)
    {
        for (int i = 0; i < imgDices.Length; i++)
        {
            imgDices[i].gameObject.SetActive(false);
        }
        anim.SetTrigger("XocDia");

        yield return new WaitForSeconds(timeShake);

        // Faces past the sprites or dice past the images are not drawn.
        for (int i = 0; i < imgDices.Length && i < dices.Length; i++)
        {
            int face = dices[i] - 1;
            if (face >= 0 && face < sprDices.Length)
            {
                imgDices[i].sprite = sprDices[face];
                imgDices[i].gameObject.SetActive(true);
            }
        }
        anim.SetTrigger("MoBat");

        yield return new WaitForSeconds(timeShow);

        gameObject.SetActive(false);
    }
}
