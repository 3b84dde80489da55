/*
 * Shows three dice images with chosen faces at jittered positions and fires the animator's MoBat
 * and XocDia triggers with sound. Its animation event handlers do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XOXocDiaBauCua : MonoBehaviour
{
    public Animator anim;
    public Image[] imgDices;
    public Sprite[] sprDices;
    public Vector2[] vCenters;
    public Vector2[] vRanges;

    public void SetDice(List<int> indexs)
    {
        // indexs needs at least three entries, each a valid index into sprDices. Every die is
        // offset per axis within its vRanges entry.
        for (int i = 0; i < 3; i++)
        {
            imgDices[i].sprite = sprDices[indexs[i]];
            float tempX = vCenters[i].x + Random.Range(-vRanges[i].x, vRanges[i].x);
            float tempY = vCenters[i].y + Random.Range(-vRanges[i].y, vRanges[i].y);
            imgDices[i].transform.localPosition = new Vector3(tempX, tempY, 0);
        }
    }

    public void MoBat()
    {
        anim.SetTrigger("MoBat");
        AudioController.Instance.PlayAudio("xd_move_disk");
    }

    public void XocDia()
    {
        AudioController.Instance.PlayAudio(AudioController.SoundType.DICING);
        anim.SetTrigger("XocDia");
    }

    // Animation
    public void OnMoBatDone()
    {
    }

    public void OnXocDiaDone()
    {
    }
}
