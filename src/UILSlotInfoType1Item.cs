/*
 * Holds the four text cells of one table row; LoadData overwrites all of them, and empty strings
 * blank the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILSlotInfoType1Item : MonoBehaviour
{
    public Text txtTime;
    public Text txtGate;
    public Text txtName;
    public Text txtMoney;

    public void LoadData(string strTime, string strGate, string strName, string strMoney)
    {
        txtTime.text = strTime;
        txtGate.text = strGate;
        txtName.text = strName;
        txtMoney.text = strMoney;
    }
}
