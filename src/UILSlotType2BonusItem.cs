/*
 * A bonus tile whose Open trigger reveals the given number sprite and whose Hide trigger plays
 * when another tile is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILSlotType2BonusItem : MonoBehaviour
{
    public Animator anim;
    public Button btItem;
    public Image imgNumber;

    public void Open(Sprite sprNumber)
    {
        imgNumber.sprite = sprNumber;
        anim.SetTrigger("Open");
    }

    public void Hide()
    {
        anim.SetTrigger("Hide");
    }
}
