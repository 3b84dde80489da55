/*
 * Counts a money text from numCurrent toward a target in steps of a hundredth of the gap, at least
 * 1 per step, every 0.015 seconds, then raises OnRunComplete. A new target cancels the current
 * run, which then starts from wherever numCurrent stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XOTextIncrease : MonoBehaviour
{
    public Text txtNum;
    public double numCurrent;
    double numTarget;

    #region Event run complete
    public event RunCompleteDelegate OnRunComplete;
    public delegate void RunCompleteDelegate();
    #endregion

    public void AddNewNum(double num)
    {
        StopAllCoroutines();

        numTarget = num;
        // Example: going from 0 to 500 gives a step of 5 and about 100 ticks, while going from
        // 1000 to 1050 gives a step of 0.5, which is raised to 1, so about 50 ticks.
        double move = (num - numCurrent) / 100;
        if (Mathf.Abs((float)move) < 1)
        {
            // A zero gap becomes a step of +1, so the run passes the target on its first tick,
            // clamps and ends at once.
            if (move < 0) move = -1;
            else move = 1;
        }
        txtNum.text = Common.ConvertStringMoney(num);
        StartCoroutine(RunIncrease(move, num));
    }

    public void StopRun()
    {
        // Stopping shows the target text, but numCurrent keeps its partial value and OnRunComplete
        // is not raised.
        StopAllCoroutines();
        txtNum.text = Common.ConvertStringMoney(numTarget);
    }

    /// <summary>
    /// Sets both values at once, with no animation and no completion event.
    /// </summary>
    public void SetNum(double num)
    {
        numTarget = num;
        numCurrent = num;
        txtNum.text = Common.ConvertStringMoney(num);
    }

    IEnumerator RunIncrease(double step, double target)
    {
        bool isRun = true;
        while (isRun)
        {
            numCurrent = numCurrent + step;
            // When a step overshoots the target, numCurrent is clamped to it and the loop ends, so
            // the last text shown is exactly the target.
            if (step > 0 && numCurrent > target)
            {
                numCurrent = target;
                isRun = false;
            }
            else if(step < 0 && numCurrent < target)
            {
                numCurrent = target;
                isRun = false;
            }

            txtNum.text = Common.ConvertStringMoney(numCurrent);
            yield return new WaitForSeconds(0.015f);
        }
        if (OnRunComplete != null) OnRunComplete();
    }
}
