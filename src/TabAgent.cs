/*
 * Shows the agent list in a recycling scroll view on Init and clears its cells whenever disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabAgent : MonoBehaviour
{
    public LoopVerticalScrollRect scroll;

    public void Init(MAgentData mData)
    {
        scroll.Load<MAgentItem>(mData.datas, true);
        gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        scroll.ClearCells();
    }
}
