using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Một dòng người đặt cược trong chi tiết phiên Tài Xỉu: thời gian, tên, tiền đặt và tiền hoàn.
/// </summary>
public class UILTaiXiuGameInfoItem : MonoBehaviour
{
    public Image imgBg;
    public Text txtTime;
    public Text txtName;
    public Text txtBet;
    public Text txtRefund;

    public void Load(ESTaiXiuWebDetailBet item, int index)
    {
        // Dòng chẵn hiện nền, dòng lẻ ẩn nền để các dòng xen kẽ.
        imgBg.enabled = index % 2 == 0;
        txtTime.text = item.GetDateTime().ToString("HH:mm:ss");
        txtName.text = item.CreatedBy;
        txtBet.text = Common.ConvertStringMoney(item.BetAmount);
        txtRefund.text = Common.ConvertStringMoney(item.RefundAmount);
    }
}
