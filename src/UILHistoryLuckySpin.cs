/*
 * Fills one row of the history scroll from the shared history layer's rows by index, alternating
 * the background colour. When the row ten from the end is bound, it asks the layer for the next
 * page. The layer is looked up once and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILHistoryLuckySpin : MonoBehaviour
{
    public Color[] color;

    public Image bgImg;

    public Text txtIDvan;

    public Text txtMoneyBet;

    public Text txtTime;

    public Text txtDes;

    public Text txtMoney;

    private LHistoryLuckySpin layer;

    private void Load(int idx)
    {
        if (this.layer == null)
        {
            this.layer = UILayerController.Instance.GetLayer<LHistoryLuckySpin>();
        }
        // Odd indexes get color[0] and even ones color[1], so the array needs at least two
        // entries.
        this.bgImg.color = ((idx % 2 != 0) ? this.color[0] : this.color[1]);
        // With 30 rows held this fires at idx 20; a list shorter than 10 rows never triggers it.
        if (idx == this.layer.historyMinis.list.Count - 10)
        {
            this.layer.LoadNextPage();
        }
        this.txtTime.text = this.layer.historyMinis.list[idx].GetDateTime().ToString("dd/MM/yyyy HH:mm:ss");
        // DaoMo rows show GameId; all other games show MiniGameBettingId.
        this.txtIDvan.text = ((this.layer.game != ESGameCode.DaoMo) ? "#" + this.layer.historyMinis.list[idx].MiniGameBettingId : "#" + this.layer.historyMinis.list[idx].GameId);
        this.txtDes.text = this.layer.historyMinis.list[idx].ResultText;
        this.txtMoney.text = Common.ConvertStringMoney(this.layer.historyMinis.list[idx].WinloseAmount);
        this.txtMoneyBet.text = Common.ConvertStringMoney(this.layer.historyMinis.list[idx].BetAmount);
    }
}
