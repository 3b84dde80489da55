using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base của mọi layer UI. UILayerController tạo layer từ prefab và gọi các hàm vòng đời theo thứ
/// tự: InitLayer, StartLayer (một lần), ShowLayer, EnableLayer/DisableLayer, OnLayerOpenDone; khi ẩn:
/// BeforeHideLayer rồi OnLayerCloseDone (gọi HideLayer); DestroyLayer trước khi hủy.
/// </summary>
public class UILayer : MonoBehaviour
{
    /// <summary>
    /// Bottom: layer trượt chiếm cả màn hình (đăng nhập, sảnh, bàn chơi); Middle: cửa sổ và mini
    /// game; Top: popup.
    /// </summary>
    public enum Position
    {
        Bottom,
        Middle,
        Top
    }

    [HideInInspector]
    public UILayerKey layerKey;
    [HideInInspector]
    public Position position = Position.Middle;
    [System.NonSerialized]
    public Canvas canvas;
    [System.NonSerialized]
    public GraphicRaycaster graphicRaycaster;

    /// <summary>
    /// Layer được hủy khi ẩn thay vì giữ lại để dùng lại.
    /// </summary>
    [HideInInspector]
    public bool allowDestroy;

    [HideInInspector]
    public bool isLayerAnimOpenDone;

    /// <summary>
    /// Gán key, canvas và raycaster; màn hình rộng hơn screenRatio thì canvas khớp theo chiều cao.
    /// </summary>
    public void InitLayer(UILayerKey key, float screenRatio)
    {
        layerKey = key;

        canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
        }
        graphicRaycaster = GetComponent<GraphicRaycaster>();
        if (graphicRaycaster == null)
        {
            graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
        }

        CanvasScaler scaler = GetComponent<CanvasScaler>();
        if (scaler != null && Screen.height > 0)
        {
            scaler.matchWidthOrHeight = (float)Screen.width / Screen.height > screenRatio ? 1f : 0f;
        }
    }

    public void SetSortOrder(int order)
    {
        canvas.sortingOrder = order;
    }

    #region Vòng đời
    /// <summary>
    /// Gọi một lần, ngay sau khi layer được tạo.
    /// </summary>
    public virtual void StartLayer()
    {
    }

    /// <summary>
    /// Gọi mỗi lần hiện, trước khi UILayerController.ShowLayer trả về.
    /// </summary>
    public virtual void ShowLayer()
    {
        isLayerAnimOpenDone = false;
    }

    /// <summary>
    /// Layer ở dưới được hiện lại khi layer phía trên nó đóng.
    /// </summary>
    public virtual void ReloadLayer()
    {
    }

    /// <summary>
    /// Layer trở thành layer trên cùng.
    /// </summary>
    public virtual void EnableLayer()
    {
    }

    /// <summary>
    /// Một layer khác được mở đè lên layer này.
    /// </summary>
    public virtual void DisableLayer()
    {
    }

    public virtual void OnLayerOpenDone()
    {
        isLayerAnimOpenDone = true;
    }

    /// <summary>
    /// Một layer trượt khác đã che hết layer này, nên layer được tắt.
    /// </summary>
    public virtual void OnLayerSlideHideDone()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Layer trượt phía trên đã đóng, layer này hiện lại.
    /// </summary>
    public virtual void OnLayerReOpenDone()
    {
    }

    public virtual void BeforeHideLayer()
    {
    }

    /// <summary>
    /// Kết thúc việc ẩn: HideLayer, tắt layer rồi trả nó về controller để dùng lại hoặc hủy.
    /// </summary>
    public virtual void OnLayerCloseDone()
    {
        HideLayer();
        gameObject.SetActive(false);
        UILayerController.Instance.CacheLayer(this);
    }

    public virtual void HideLayer()
    {
        isLayerAnimOpenDone = false;
    }

    /// <summary>
    /// Gọi trước khi gameObject của layer bị hủy.
    /// </summary>
    public virtual void DestroyLayer()
    {
    }

    /// <summary>
    /// Chỉ gọi một lần, cho layer đầu tiên của scene.
    /// </summary>
    public virtual void FirstLoadLayer()
    {
    }

    public virtual void Close()
    {
        UILayerController.Instance.HideLayer(this);
    }
    #endregion
}
