/*
 * Loads the image for VIP entry id and, when clicked, asks the TabVip to show that entry's
 * details.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabVipButton : MonoBehaviour
{
    public Image imgAvt;
    public int id;
    private MVipInfos data;
    public TabVip tab;

    public void Init(MVipInfos data)
    {
        StartCoroutine(Common.LoadImageFromURL(imgAvt, data.Entities[id].ImageVip, 0.02f));
    }

    public void ButtonClickListener()
    {
        tab.InitDetail(id);
    }
}
