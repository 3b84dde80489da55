/*
 * Test component whose context-menu actions print sample money formatting and play LeanTween fade
 * and card-flip animations on the assigned Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveTest : MonoBehaviour
{
    public Image img;
    public LeanTweenType type;
    public float time;

    [ContextMenu("TEST")]
    public void Move()
    {
        print(Common.ConvertStringMoney(832482347823478d));
        print(Common.ConvertStringMoney(9999d));
        print(Common.ConvertStringMoney(99d));
    }

    [ContextMenu("ALPHA")]
    public void Alpha()
    {
        LeanTween.alpha(img.rectTransform, 0, time);
    }
    [ContextMenu("ALPHA 2")]
    public void Alpha2()
    {
        LeanTween.alpha(img.rectTransform, 1, time);
    }

    [ContextMenu("FLIP")]
    public void Flip()
    {
        img.sprite = CardPooling.Instance.GetSpriteCardById(52);
        // The sprite is swapped in the completion callback at 90 degrees, where the image is
        // edge-on, so the change is hidden mid-flip before rotating back.
        LeanTween.rotateY(gameObject, 90, time).setOnComplete(() =>
        {
            img.sprite = CardPooling.Instance.GetSpriteCardById(23);
            LeanTween.rotateY(gameObject, 0, time);
        });
    }
}
