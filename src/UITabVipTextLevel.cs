/*
 * Shows the name and formatted point threshold of VIP entry idx from MVipInfos.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabVipTextLevel : MonoBehaviour
{
    public int idx;
    public Text txtName;
    public Text txtValue;

    public void Init(MVipInfos info)
    {
        txtName.text = info.Entities[idx].Name;
        txtValue.text = Common.ConvertStringMoney(info.Entities[idx].Point);
    }
}
