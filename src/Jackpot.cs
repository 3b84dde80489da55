/*
 * Shows a jackpot or big-win effect. Create loads the JackPot prefab from Resources and
 * instantiates it under parent with zero local position and unit scale. Each Init method plays its
 * sound, re-bases the sorting order of every entry in childOrders on parentOrder, sets the amount
 * text and shows its panel. The clear button destroys the whole object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Jackpot : MonoBehaviour
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public Text txtBigWinMoney;
    public Text txtJackPotMoney;
    public GameObject gBigWin;
    public GameObject gJackPot;
    public List<UILayerChildOrder> childOrders;

    public void ButtonClearClickListener()
    {
        Destroy(this.gameObject);
    }

    public static Jackpot Create(Transform parent)
    {
        GameObject gObj = Resources.Load("UI/Game/JackPot") as GameObject;
        gObj = Instantiate(gObj, parent);
        gObj.transform.localPosition = Vector3.zero;
        gObj.transform.localScale = Vector3.one;
        return gObj.GetComponent<Jackpot>();
    }

    public void InitJackPot(double money, int parentOrder)
    {
        // The numeric overload formats the amount as money before the string overload runs.
        InitJackPot(Common.ConvertStringMoney(money), parentOrder);
    }

    public void InitJackPot(string money, int parentOrder)
    {
        AudioController.Instance.PlayAudio("slot_vl_jackpot");
        // Re-bases child sorting orders on the caller's order so the effect draws relative to the
        // layer that opened it.
        childOrders.ForEach(a => a.ResetOrder(parentOrder));
        this.txtJackPotMoney.text = money;
        this.gJackPot.SetActive(true);
    }

    public void InitBigWin(double money, int parentOrder)
    {
        InitBigWin(Common.ConvertStringMoney(money), parentOrder);
    }

    public void InitBigWin(string money, int parentOrder)
    {
        AudioController.Instance.PlayAudio("slot_vl_big_win");
        childOrders.ForEach(a => a.ResetOrder(parentOrder));
        this.txtBigWinMoney.text = Common.ConvertStringMoney(money);
        this.gBigWin.SetActive(true);
    }
}
