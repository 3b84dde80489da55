/*
 * Drives a dice animation. SetDice colors and scatters four dice, and MoBat, UpBat and XocDia fire
 * animator triggers with sound. Animation events report back, and OnUpBatDone chains straight into
 * XocDia.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XOXocDia : MonoBehaviour
{
    public Animator anim;
    public Image[] imgDices;
    public float range;
    public Vector2[] vCenters;
    /// <summary>
    /// False from SetDice until the MoBat animation event calls OnMoBatDone.
    /// </summary>
    public bool isMoBatState;

    public void SetDice(int whiteNum)
    {
        isMoBatState = false;
        // Mix all value
        var randKeys = new List<int> { 0, 1, 2, 3 };
        Common.Shuffle(randKeys);

        // The first whiteNum shuffled slots are white and the rest red, so whiteNum 3 gives three
        // random white dice and one red. Each die is offset up to range from its center on both
        // axes.
        for (var i = 0; i < 4; i++)
        {
            var rIndex = randKeys[i];
            var image = imgDices[rIndex];
            var vCenter = vCenters[rIndex];

            image.color = Common.ParseColor(i < whiteNum ? Common.HEX_WHITE : Common.HEX_RED_DICE);
            image.transform.localPosition =
                new Vector3(vCenter.x + Random.Range(-range, range), vCenter.y + Random.Range(-range, range), 0);
        }
    }

    public void MoBat()
    {
        anim.SetTrigger("MoBat");
        AudioController.Instance.PlayAudio("xd_move_disk");
    }

    public void UpBat()
    {
        anim.SetTrigger("UpBat");
        AudioController.Instance.PlayAudio("xd_move_disk");
    }

    public void XocDia()
    {
        AudioController.Instance.PlayAudio(AudioController.SoundType.DICING);
        anim.SetTrigger("XocDia");
    }

    public void Idle()
    {
        anim.SetTrigger("Idle");
    }

    // Animation
    public void OnMoBatDone()
    {
        isMoBatState = true;
    }

    public void OnUpBatDone()
    {
        XocDia();
    }

    public void OnXocDiaDone()
    {
    }
}
