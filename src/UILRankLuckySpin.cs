/*
 * Fills one row of the ranking scroll from the shared layer's rank data by index. The top five
 * show a rank sprite and later rows show their position number.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILRankLuckySpin : MonoBehaviour
{
    public Color[] color;

    public Image imgColor;

    public Text txtCount;

    public Text txtName;

    public Text txtMoney;

    public Image imgAvt;

    public Sprite[] imgRank;

    private LHistoryLuckySpin layer;

    private void Load(int idx)
    {
        if (this.layer == null)
        {
            this.layer = UILayerController.Instance.GetLayer<LHistoryLuckySpin>();
        }
        // Even indexes get color[0] and odd ones color[1], the reverse of the history rows.
        this.imgColor.color = ((idx % 2 != 0) ? this.color[1] : this.color[0]);
        // Needs imgRank to hold at least five sprites; idx 5 and above show the number instead, so
        // idx 5 shows "6".
        if (idx < 5)
        {
            this.imgAvt.sprite = this.imgRank[idx];
        }
        this.txtCount.text = (idx + 1).ToString();
        this.imgAvt.gameObject.SetActive(idx < 5);
        this.txtCount.gameObject.SetActive(idx >= 5);
        this.txtName.text = this.layer.ranks.datas[idx].name;
        this.txtMoney.text = this.layer.ranks.datas[idx].GetMoney();
    }
}
