/*
 * Cell that shows sprite idx and, on a button press, appends idx to TestManager's listTop or
 * listPlayer, then reloads the matching second scroll with that list's new count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarItemTest : MonoBehaviour
{
    public Image img;
    int idx;

    void Load(int idx)
    {
        this.idx = idx;
        img.sprite = TestManager.Instance.sprImage[idx];
    }

    public void ButtonLeftClickListener()
    {
        TestManager.Instance.listTop.Add(idx);
        
        TestManager.Instance.leftScroll1.Load(TestManager.Instance.listTop.Count);
    }

    public void ButtonRightClickListener()
    {
        TestManager.Instance.listPlayer.Add(idx);
       
        TestManager.Instance.rightScroll1.Load(TestManager.Instance.listPlayer.Count);

        TestManager.Instance.CheckDanh();
    }
}
