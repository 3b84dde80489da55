/*
 * Jackpot display that stores the latest amount, restarts the effect object and passes the amount
 * to an XOTextIncrease counter; StopHu jumps the text to its target, and ClearHu sets zero without
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class XOHuCommon : MonoBehaviour
{
    public XOTextIncrease uiIncrease;
    public GameObject effect;
    public double number;

    private void Awake()
    {
        uiIncrease.OnRunComplete += OnTextRunComplete;
    }

    public void UpdateHu(double amount)
    {
        number = amount;
        // Turning the effect off and then on restarts it even when it was already active.
        effect.SetActive(false);
        effect.SetActive(true);
        uiIncrease.AddNewNum(amount);
    }

    public void StopHu()
    {
        effect.SetActive(false);
        uiIncrease.StopRun();    
    }

    public void ClearHu()
    {
        number = 0;
        uiIncrease.SetNum(number);
        effect.SetActive(false);
    }

    public void OnTextRunComplete()
    {
    }
}
