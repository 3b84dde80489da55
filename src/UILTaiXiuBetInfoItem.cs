using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Một dòng lịch sử cược Tài Xỉu của người chơi: phiên, thời gian, cửa đặt, kết quả, tiền đặt,
/// tiền hoàn và tiền thắng.
/// </summary>
public class UILTaiXiuBetInfoItem : MonoBehaviour
{
    public Image imgBg;
    public Text txtPhien;
    public Text txtTime;
    public Text txtCua;
    public Text txtResult;
    public Text txtBet;
    public Text txtRefund;
    public Text txtWin;

    public void Load(ESTaiXiuWebMyHistoryItem item, int index)
    {
        // Dòng chẵn hiện nền, dòng lẻ ẩn nền để các dòng xen kẽ.
        imgBg.enabled = index % 2 == 0;
        txtPhien.text = "#" + item.GameId;
        txtTime.text = item.GetDateTime().ToString("dd/MM/yyyy HH:mm:ss");
        // BetFor true là cửa Tài, như BetResult của thống kê.
        txtCua.text = item.BetFor ? "Tài" : "Xỉu";
        txtResult.text = item.ResultText;
        txtBet.text = Common.ConvertStringMoney(item.BetAmount);
        txtRefund.text = Common.ConvertStringMoney(item.RefundAmount);
        txtWin.text = Common.ConvertStringMoney(item.WinloseAmount);
    }
}
