using UnityEngine;

/// <summary>
/// Canvas con có thứ tự vẽ tính từ thứ tự của layer cha: parentOrder + order.
/// </summary>
public class UILayerChildOrder : MonoBehaviour
{
    public int order = 1;

    public void ResetOrder(int parentOrder)
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = parentOrder + order;
    }
}
