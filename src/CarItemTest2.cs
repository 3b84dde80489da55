/*
 * Cell showing the sprite whose index sits at position idx of listPlayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarItemTest2 : MonoBehaviour
{
    public Image img;

    void Load(int idx)
    {
        img.sprite = TestManager.Instance.sprImage[TestManager.Instance.listPlayer[idx]];
    }
}
