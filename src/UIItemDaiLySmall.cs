/*
 * One row of an agent list. Load numbers the row from 1, alternates the background colour and
 * fills the texts; the address text is optional. The row's buttons pass the agent to the purchase
 * info layer's sell tab, either checking the name in place or storing the agent and switching to
 * that tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemDaiLySmall : MonoBehaviour
{
    public Text txtSTT, txtName, txtPhone, txtAdress;
    public Image bg;

    MAgentItem data;

    public Color[] colors;
    public void Load(object[] rowData)
    {
        data = (MAgentItem)rowData[0];
        // rowData is expected to hold the agent item at 0 and the row index at 1; even and odd rows
        // alternate background colours.
        int idx = (int)rowData[1];
        bg.color = idx % 2 == 0 ? colors[0] : colors[1];

        txtName.text = data.userName;
        txtSTT.text = (idx + 1) + string.Empty;
        txtPhone.text = data.phoneNumber;
        if (txtAdress != null)
        {
            txtAdress.text = data.address;
        }
    }

    public void ButtonClickListner()
    {
        LPurchaseInfo layer = UILayerController.Instance.GetLayer<LPurchaseInfo>();
        layer.tabSell.CheckAgent(data.userName);
    }

    public void ButtonOpenLink()
    {
        Application.OpenURL(data.facebookLink);
    }

    public void ButtonGotoTabSell()
    {
        LPurchaseInfo layer = UILayerController.Instance.GetLayer<LPurchaseInfo>();
        layer.dataAgentItem = data;
        layer.ButtonChangeTabClickListener((int)LPurchaseInfo.Tab.Sell);
    }
}
