using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chữ số tiền chạy dần từ giá trị hiện tại tới giá trị mới trong timeRun giây, và luôn dừng đúng ở
/// giá trị mới.
/// </summary>
public class XOTextValueChange : MonoBehaviour
{
    public Text txtValue;
    public float timeRun = 1f;

    private double numCurrent;
    private double numTarget;
    private Coroutine valueChange;

    public void SetTimeRun(float time)
    {
        timeRun = time;
    }

    /// <summary>
    /// Đặt ngay giá trị, không chạy số.
    /// </summary>
    public void SetNumber(double num)
    {
        StopRun();
        numCurrent = num;
        numTarget = num;
        ShowNumber(num);
    }

    public void UpdateNumber(double num)
    {
        StopRun();
        numTarget = num;
        if (timeRun <= 0 || !gameObject.activeInHierarchy)
        {
            numCurrent = num;
            ShowNumber(num);
            return;
        }
        valueChange = StartCoroutine(RunValue(numCurrent, num));
    }

    /// <summary>
    /// Dừng chạy số và hiện ngay giá trị cuối.
    /// </summary>
    public void StopValueChange()
    {
        StopRun();
        numCurrent = numTarget;
        ShowNumber(numTarget);
    }

    private void StopRun()
    {
        if (valueChange != null)
        {
            StopCoroutine(valueChange);
            valueChange = null;
        }
    }

    private IEnumerator RunValue(double from, double to)
    {
        float time = 0;
        while (time < timeRun)
        {
            yield return null;
            time += Time.deltaTime;
            numCurrent = from + (to - from) * Mathf.Clamp01(time / timeRun);
            ShowNumber(System.Math.Round(numCurrent));
        }
        numCurrent = to;
        ShowNumber(to);
        valueChange = null;
    }

    private void ShowNumber(double num)
    {
        txtValue.text = Common.ConvertStringMoney(num);
    }
}
