/*
 * Shows a chip: InitChip stores the index and loads the matching sprite from SpriteController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipItem : MonoBehaviour
{
    public Image imgIcon;
    public int index;

    public void InitChip(int index)
    {
        this.index = index;
        this.imgIcon.sprite = SpriteController.Instance.GetSpriteChipByIndex(index);
    }
}
