/*
 * Tab button in the main game screen. Init stores the tab data and shows its name, and a click
 * asks LMainGame to select this tab.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILMainGameTab : MonoBehaviour
{
    public Text txtName;
    public MGameTab mTabData;

    public void Init(MGameTab mTabData)
    {
        this.mTabData = mTabData;
        txtName.text = mTabData.Name;
    }

    public void ButtonTabClickListener()
    {
        UILayerController.Instance.GetLayer<LMainGame>().SelectTab(this);
    }
}
