/*
 * Fills one jackpot row with its game icon, name, animated amount and an optional multiplier
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuTopJackpot : MonoBehaviour
{
    public Image imgIcon;
    public Text txtName;
    public XOTextValueChange txtMoney;
    public Text txtBonus;
    public GameObject gBonus;

    //khởi tạo thông tin
    public void Init(Sprite sprIcon, WSTopJackpotItem data) {
        imgIcon.sprite = sprIcon;
        txtName.text = data.GameName;

        txtMoney.UpdateNumber(data.GetAmount());

        // The badge appears only for values above 1, so Multiple 3 shows X3; 1 or less hides both
        // parts.
        if (data.Multiple > 1) {
            gBonus.SetActive(true);
            txtBonus.gameObject.SetActive(true);
            txtBonus.text = "X" + data.Multiple;
        } else {
            gBonus.SetActive(false);
            txtBonus.gameObject.SetActive(false);
        }
    }
}
