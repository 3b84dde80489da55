/*
 * Bet chip button. Init stores its slot index and value and shows the value as short money text. A
 * chip is selectable while gHide is inactive, and SelectChip raises it to 20 on local y.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIXDChipItem : MonoBehaviour
{
    public Text txtPrice;
    public GameObject gHide;
    [HideInInspector]
    public int index;
    [HideInInspector]
    public int value;

    public void Init(int index, int value)
    {
        this.index = index;
        this.value = value;
        this.txtPrice.text = Common.ConvertSubMoneyString(this.value, 3, false);
    }

    public void SelectChip()
    {
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, 20f, this.transform.localPosition.z);
    }

    public void UnSelectChip()
    {
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, 0, this.transform.localPosition.z);
    }

    public void Clear()
    {
        this.UnSelectChip();
        this.Disable();
    }

    public void ValidateChip(double money)
    {
        // Hidden only when the money is strictly below the value: value 500 with money 499
        // activates gHide, and money 500 leaves the chip selectable.
        this.gHide.SetActive(money < this.value);
    }

    public void Disable()
    {
        this.gHide.SetActive(true);
    }

    public bool CanSelect()
    {
        return !this.gHide.activeSelf;
    }
}
