using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of a slot reel. index is the cell's place on the board (set on the prefab), iconIndex
/// the symbol it shows. A win plays the symbol's animation over the highlight; a loss greys it.
/// </summary>
public class XOSlotMachineItem : MonoBehaviour
{
    public int index;
    public int iconIndex;

    public Image imgIcon;
    public Animator anim;
    public GameObject gWin;

    public Color colorLose = new Color(0.4f, 0.4f, 0.4f, 1f);

    public void SetItem(Sprite icon, RuntimeAnimatorController animator, int iconIndex)
    {
        this.iconIndex = iconIndex;
        imgIcon.sprite = icon;
        anim.runtimeAnimatorController = animator;
        anim.enabled = false;
    }

    public void SetIcon(Sprite icon)
    {
        imgIcon.sprite = icon;
    }

    public void ShowWin()
    {
        imgIcon.color = Color.white;
        gWin.SetActive(true);
        // Only cells holding a result symbol carry an animator.
        anim.enabled = anim.runtimeAnimatorController != null;
    }

    public void ShowLose()
    {
        imgIcon.color = colorLose;
        gWin.SetActive(false);
        anim.enabled = false;
    }

    public void HideWin()
    {
        imgIcon.color = Color.white;
        gWin.SetActive(false);
        anim.enabled = false;
    }

    public void DisableAnim()
    {
        anim.enabled = false;
    }
}
