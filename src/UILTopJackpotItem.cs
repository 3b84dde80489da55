/*
 * One row of the top jackpot list. Even rows use the first colour and odd rows the second, the
 * rank is the zero-based index plus one, and the time is shown as day/month/year with a 24-hour
 * clock.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILTopJackpotItem : MonoBehaviour
{
    public Color[] color;
    public Text txtStt;
    public Text txtName, txtMoney;
    public Text txtGameName, txtTime;
    public Image imgColor;

    public void Load(WSGetAllTopJackpotItem data, int idx)
    {
        imgColor.color = idx % 2 == 0 ? color[0] : color[1];
        this.txtStt.text = (idx + 1).ToString();
        this.txtName.text = data.UserName;
        this.txtGameName.text = data.GameName;
        this.txtMoney.text = Common.ConvertStringMoney(data.Amount);
        this.txtTime.text = string.Format("{0:dd/MM/yyyy HH:mm:ss}", data.GetDateTime());
    }
}
