using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Đồng hồ đếm ngược theo giây: Init đặt thời gian và hiện số giây (làm tròn lên), StartCountDown
/// đếm về 0 rồi bắn OnCountDownComplete.
/// </summary>
public class XOCountDown : MonoBehaviour
{
    public Text txtCountDown;

    public event Action OnCountDownComplete;

    [HideInInspector]
    public bool isCountDone;

    private float timeLeft;
    private Coroutine countDown;

    public void Init(float time)
    {
        StopCountDown();
        timeLeft = Mathf.Max(0, time);
        isCountDone = false;
        ShowTime();
    }

    public void StartCountDown()
    {
        StopCountDown();
        isCountDone = false;
        countDown = StartCoroutine(CountDown());
    }

    public void StopCountDown()
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
            countDown = null;
        }
    }

    private IEnumerator CountDown()
    {
        while (timeLeft > 0)
        {
            yield return null;
            timeLeft -= Time.deltaTime;
            if (timeLeft < 0)
            {
                timeLeft = 0;
            }
            ShowTime();
        }
        countDown = null;
        isCountDone = true;
        if (OnCountDownComplete != null)
        {
            OnCountDownComplete();
        }
    }

    private void ShowTime()
    {
        txtCountDown.text = Mathf.CeilToInt(timeLeft).ToString();
    }
}
