using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bàn phím đặt cược Tài Xỉu: digit and quick-amount keys build otherNum, which shows in the input
/// text of the selected gate; Đồng ý hands the bet to the Tai Xiu layer, Hủy bỏ clears it.
/// </summary>
public class XOTaiXiuKeyboard : MonoBehaviour
{
    [HideInInspector]
    public LGameTaiXiu lTaiXiu;

    [HideInInspector]
    public int otherNum;

    private Text txtView;

    /// <summary>
    /// Switching gate moves the amount being typed to the new gate's input.
    /// </summary>
    public void SetTextView(Text txt)
    {
        if (txtView != null && txtView != txt)
        {
            txtView.text = "0";
        }
        txtView = txt;
        ShowNumber();
    }

    public void ButtonNumberClickListener(int number)
    {
        // Further digits are ignored once another would overflow the amount.
        if (otherNum > (int.MaxValue - 9) / 10)
        {
            return;
        }
        otherNum = otherNum * 10 + number;
        ShowNumber();
    }

    public void ButtonMoneyClickListener(int money)
    {
        if (otherNum > int.MaxValue - money)
        {
            return;
        }
        otherNum += money;
        ShowNumber();
    }

    public void ButtonDongYClickListener()
    {
        lTaiXiu.ButtonDongYClickListener();
    }

    public void ButtonHuyBoClickListener()
    {
        otherNum = 0;
        ShowNumber();
    }

    private void ShowNumber()
    {
        if (txtView != null)
        {
            txtView.text = Common.ConvertStringMoney(otherNum);
        }
    }
}
