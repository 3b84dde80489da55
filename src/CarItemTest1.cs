/*
 * Cell showing the sprite whose index sits at position idx of listTop.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarItemTest1 : MonoBehaviour
{
    public Image img;

    void Load(int idx)
    {
        img.sprite = TestManager.Instance.sprImage[TestManager.Instance.listTop[idx]];
    }
}
