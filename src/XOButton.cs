using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button có thêm trạng thái làm mờ: khi không bấm được, hình nút (hoặc cả các hình con với
/// SetupAll) mờ đi một nửa.
/// </summary>
public class XOButton : Button
{
    private const float ALPHA_DISABLE = 0.5f;

    public bool XOInteractable
    {
        get { return interactable; }
        set
        {
            interactable = value;
            if (image != null)
            {
                SetAlpha(image, value);
            }
        }
    }

    /// <summary>
    /// Bật/tắt nút và làm mờ mọi hình, chữ bên trong nó.
    /// </summary>
    public void SetupAll(bool isEnable)
    {
        interactable = isEnable;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            SetAlpha(graphic, isEnable);
        }
    }

    private void SetAlpha(Graphic graphic, bool isEnable)
    {
        Color color = graphic.color;
        color.a = isEnable ? 1f : ALPHA_DISABLE;
        graphic.color = color;
    }
}
