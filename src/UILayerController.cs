using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Quản lý các layer UI: tạo layer từ prefab "Layers/&lt;UILayerKey&gt;" (hoặc từ asset bundle), giữ
/// danh sách layer đang hiện theo thứ tự Bottom, Middle, Top, cất layer đã ẩn để dùng lại, và hiện
/// loading qua LLoading.
/// </summary>
public class UILayerController : MonoBehaviour
{
    public static UILayerController Instance { get; private set; }

    /// <summary>
    /// Thư mục Resources chứa prefab của các layer, mỗi prefab mang tên UILayerKey của nó.
    /// </summary>
    public const string LAYER_FOLDER = "Layers/";

    public UILayerKey firstLayer = UILayerKey.LLogin;
    /// <summary>
    /// Màn hình rộng hơn tỉ lệ này thì canvas của layer khớp theo chiều cao.
    /// </summary>
    public float screenRatio = 1.9f;
    public Camera uiCamera;

    private LLoading layerLoading;
    private readonly List<UILayer> showingLayers = new List<UILayer>();
    private readonly List<UILayer> cacheLayers = new List<UILayer>();
    /// <summary>
    /// Layer tạo từ asset bundle (layer game), với tên bundle của nó. RemoveLayerGame hủy các layer
    /// này khi chúng không còn hiện.
    /// </summary>
    private readonly Dictionary<UILayer, string> gameLayers = new Dictionary<UILayer, string>();

    /// <summary>
    /// Các layer trượt, chiếm cả màn hình: mở một layer này sẽ che và tắt layer trượt bên dưới.
    /// </summary>
    private static readonly HashSet<UILayerKey> bottomLayers = new HashSet<UILayerKey>
    {
        UILayerKey.LLogin,
        UILayerKey.LMainGame,
        UILayerKey.LLobby,
        UILayerKey.LGameSam,
        UILayerKey.LGameTLMN,
        UILayerKey.LGameMauBinh,
        UILayerKey.LGameXocDia,
        UILayerKey.LGameBauCua,
        UILayerKey.LGameSlot20LineType1,
        UILayerKey.LGameSlot25LineType2
    };

    private static readonly HashSet<UILayerKey> topLayers = new HashSet<UILayerKey>
    {
        UILayerKey.LPopup,
        UILayerKey.LPopupTop
    };

    /// <summary>
    /// Các layer đang hiện, từ dưới lên trên (phần tử cuối là layer trên cùng).
    /// </summary>
    public IList<UILayer> ShowingLayers
    {
        get { return showingLayers.AsReadOnly(); }
    }

    public bool IsLoading
    {
        get { return layerLoading != null && layerLoading.gameObject.activeSelf; }
    }

    void Awake()
    {
        Instance = this;

        GameObject prefab = Resources.Load<GameObject>(LAYER_FOLDER + "LLoading");
        layerLoading = Instantiate(prefab, transform).GetComponent<LLoading>();
        layerLoading.InitLayer(UILayerKey.None, screenRatio);
        layerLoading.StartLayer();
        layerLoading.SetSortOrder(10000);
        layerLoading.gameObject.SetActive(false);
    }

    void Start()
    {
        UILayer layer = ShowLayer(firstLayer);
        layer.FirstLoadLayer();
    }

    #region Show
    /// <summary>
    /// Hiện layer theo key và trả về nó sau khi StartLayer (nếu mới tạo) và ShowLayer đã chạy. Layer
    /// đang hiện được đưa lên trên cùng; riêng LPopup luôn là một bản mới, để nhiều popup có thể mở
    /// cùng lúc.
    /// </summary>
    public UILayer ShowLayer(UILayerKey key)
    {
        UILayer layer = null;
        if (key != UILayerKey.LPopup)
        {
            layer = showingLayers.LastOrDefault(a => a.layerKey == key);
        }
        if (layer == null)
        {
            layer = TakeCacheLayer(key, null);
        }
        if (layer == null)
        {
            GameObject prefab = Resources.Load<GameObject>(LAYER_FOLDER + key);
            if (prefab == null)
            {
                XODebug.LogError("Không có prefab của layer " + key);
                return null;
            }
            layer = CreateLayer(key, prefab);
        }
        ShowLayer(layer);
        return layer;
    }

    /// <summary>
    /// Layer game slot: bundle được chọn theo id game.
    /// </summary>
    public void ShowLayer(UILayerKey key, int gameId)
    {
        AssetBundleSettingItem item = Database.Instance.serverSetting.GetAssetItemByGameId(gameId);
        if (item == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Trò chơi đang được cập nhật! Xin vui lòng quay lại sau!", true);
            return;
        }
        ShowLayer(key, item.name, null);
    }

    /// <summary>
    /// Layer lấy từ asset bundle bundleName. Bundle được tải (có loading) nếu chưa có layer nào của
    /// bundle đó đang được cất; callback (có thể null) nhận layer sau khi nó hiện.
    /// </summary>
    public void ShowLayer(UILayerKey key, string bundleName, Action<UILayer> callback)
    {
        UILayer layer = showingLayers.LastOrDefault(a => a.layerKey == key && IsLayerOfBundle(a, bundleName));
        if (layer == null)
        {
            layer = TakeCacheLayer(key, bundleName);
        }
        if (layer != null)
        {
            ShowLayer(layer);
            if (callback != null)
            {
                callback(layer);
            }
            return;
        }

        ShowLoading(false);
        AssetbundlesManager.Instance.DownloadBundle(bundleName, (asset) =>
        {
            if (asset == null)
            {
                HideLoading();
                LPopup.OpenPopup("LỖI", "Tải dữ liệu trò chơi không thành công! Xin vui lòng thử lại!", true);
                return;
            }
            AssetbundlesManager.Instance.LoadPrefabFromAsset(asset, key.ToString(), (prefab) =>
            {
                HideLoading();
                if (prefab == null)
                {
                    LPopup.OpenPopup("LỖI", "Tải dữ liệu trò chơi không thành công! Xin vui lòng thử lại!", true);
                    return;
                }
                UILayer newLayer = CreateLayer(key, prefab);
                gameLayers[newLayer] = bundleName;
                ShowLayer(newLayer);
                if (callback != null)
                {
                    callback(newLayer);
                }
            });
        });
    }

    private bool IsLayerOfBundle(UILayer layer, string bundleName)
    {
        string name;
        return gameLayers.TryGetValue(layer, out name) && name == bundleName;
    }

    private UILayer TakeCacheLayer(UILayerKey key, string bundleName)
    {
        UILayer layer = cacheLayers.FirstOrDefault(a => a.layerKey == key
            && (bundleName == null ? !gameLayers.ContainsKey(a) : IsLayerOfBundle(a, bundleName)));
        if (layer != null)
        {
            cacheLayers.Remove(layer);
        }
        return layer;
    }

    private UILayer CreateLayer(UILayerKey key, GameObject prefab)
    {
        GameObject go = Instantiate(prefab, transform);
        go.name = key.ToString();
        UILayer layer = go.GetComponent<UILayer>();
        layer.InitLayer(key, screenRatio);
        layer.position = bottomLayers.Contains(key) ? UILayer.Position.Bottom
            : topLayers.Contains(key) ? UILayer.Position.Top : UILayer.Position.Middle;
        layer.StartLayer();
        return layer;
    }

    /// <summary>
    /// Đặt layer lên trên cùng trong nhóm vị trí của nó rồi gọi ShowLayer, Disable/EnableLayer, che
    /// layer trượt bên dưới (OnLayerSlideHideDone) và OnLayerOpenDone.
    /// </summary>
    private void ShowLayer(UILayer layer)
    {
        UILayer oldTop = GetTopLayer();
        showingLayers.Remove(layer);

        UILayer slideBelow = null;
        if (layer.position == UILayer.Position.Bottom)
        {
            slideBelow = showingLayers.LastOrDefault(a => a.position == UILayer.Position.Bottom);
        }

        int index = showingLayers.Count;
        while (index > 0 && showingLayers[index - 1].position > layer.position)
        {
            index--;
        }
        showingLayers.Insert(index, layer);
        layer.gameObject.SetActive(true);
        SortLayers();

        layer.ShowLayer();

        UILayer newTop = GetTopLayer();
        if (newTop != oldTop)
        {
            if (oldTop != null)
            {
                oldTop.DisableLayer();
            }
            newTop.EnableLayer();
        }

        if (slideBelow != null && slideBelow.gameObject.activeSelf)
        {
            slideBelow.OnLayerSlideHideDone();
        }
        layer.OnLayerOpenDone();
    }

    private void SortLayers()
    {
        for (int i = 0; i < showingLayers.Count; i++)
        {
            showingLayers[i].transform.SetSiblingIndex(i);
            showingLayers[i].SetSortOrder((i + 1) * 10);
        }
        layerLoading.transform.SetAsLastSibling();
    }
    #endregion

    #region Hide
    public void HideLayer(UILayerKey key)
    {
        UILayer layer = showingLayers.LastOrDefault(a => a.layerKey == key);
        if (layer != null)
        {
            HideLayer(layer);
        }
    }

    /// <summary>
    /// Gỡ layer khỏi danh sách; layer bên dưới được bật lại, ReloadLayer (và EnableLayer nếu nó
    /// thành layer trên cùng); rồi layer bị ẩn nhận BeforeHideLayer và OnLayerCloseDone (HideLayer)
    /// đúng một lần (layer không trượt nhận OnLayerCloseDone khi animation đóng xong, cuối frame);
    /// cuối cùng layer trượt bên dưới nhận OnLayerReOpenDone.
    /// </summary>
    public void HideLayer(UILayer layer)
    {
        int index = showingLayers.IndexOf(layer);
        if (index < 0)
        {
            return;
        }
        bool wasTop = index == showingLayers.Count - 1;
        UILayer slideBelow = null;
        if (layer.position == UILayer.Position.Bottom && index > 0
            && showingLayers[index - 1].position == UILayer.Position.Bottom)
        {
            slideBelow = showingLayers[index - 1];
        }
        showingLayers.RemoveAt(index);

        if (index > 0)
        {
            UILayer below = showingLayers[index - 1];
            below.gameObject.SetActive(true);
            below.ReloadLayer();
            if (wasTop && GetTopLayer() == below)
            {
                below.EnableLayer();
            }
        }

        layer.BeforeHideLayer();
        if (layer.position == UILayer.Position.Bottom)
        {
            layer.OnLayerCloseDone();
        }
        else
        {
            StartCoroutine(CloseDoneAtEndOfFrame(layer));
        }

        if (slideBelow != null && showingLayers.Contains(slideBelow))
        {
            slideBelow.OnLayerReOpenDone();
        }
    }

    private IEnumerator CloseDoneAtEndOfFrame(UILayer layer)
    {
        yield return new WaitForEndOfFrame();
        // Layer được hiện lại trong lúc đóng thì giữ nguyên.
        if (layer != null && !showingLayers.Contains(layer))
        {
            layer.OnLayerCloseDone();
        }
    }

    /// <summary>
    /// Gọi từ UILayer.OnLayerCloseDone: layer đã ẩn được cất lại để dùng lần sau, hoặc bị hủy nếu
    /// allowDestroy.
    /// </summary>
    public void CacheLayer(UILayer layer)
    {
        if (showingLayers.Contains(layer) || cacheLayers.Contains(layer))
        {
            return;
        }
        if (layer.allowDestroy)
        {
            DestroyLayer(layer);
        }
        else
        {
            cacheLayers.Add(layer);
        }
    }

    private void DestroyLayer(UILayer layer)
    {
        cacheLayers.Remove(layer);
        gameLayers.Remove(layer);
        layer.DestroyLayer();
        Destroy(layer.gameObject);
    }

    /// <summary>
    /// Ẩn layer mà không bật lại layer bên dưới (dùng khi đóng hàng loạt).
    /// </summary>
    private void HideLayerSilent(UILayer layer)
    {
        if (!showingLayers.Remove(layer))
        {
            return;
        }
        layer.DisableLayer();
        layer.BeforeHideLayer();
        layer.OnLayerCloseDone();
    }

    /// <summary>
    /// Đóng mọi popup đang mở.
    /// </summary>
    public void CloseAllPopupBottom()
    {
        List<UILayer> popups = showingLayers.Where(a => a.layerKey == UILayerKey.LPopup).ToList();
        for (int i = popups.Count - 1; i >= 0; i--)
        {
            HideLayer(popups[i]);
        }
    }

    /// <summary>
    /// Hủy các layer game (lấy từ asset bundle) đang được cất, không hủy layer đang hiện.
    /// </summary>
    public void RemoveLayerGame()
    {
        List<UILayer> layers = cacheLayers.Where(a => gameLayers.ContainsKey(a)).ToList();
        foreach (UILayer layer in layers)
        {
            DestroyLayer(layer);
        }
    }

    /// <summary>
    /// Gọi từ LMainGame.BeforeHideLayer khi sảnh đã được gỡ: đóng mọi layer còn lại trừ layer đăng
    /// nhập và hủy các layer game.
    /// </summary>
    public void BackToLogin()
    {
        UILayer oldTop = GetTopLayer();
        CloseAllExceptLogin();
        RemoveLayerGame();
        UILayer newTop = GetTopLayer();
        if (newTop != null && newTop != oldTop)
        {
            newTop.gameObject.SetActive(true);
            newTop.EnableLayer();
        }
    }

    /// <summary>
    /// Quay về đăng nhập từ bất kỳ đâu (mất kết nối, phiên hết hạn): đóng mọi layer khác, hủy layer
    /// game, rồi hiện lại layer đăng nhập (ShowLayer của nó reset phiên).
    /// </summary>
    public void GotoLogin()
    {
        CloseAllExceptLogin();
        RemoveLayerGame();

        UILayer login = showingLayers.FirstOrDefault(a => a.layerKey == UILayerKey.LLogin);
        if (login == null)
        {
            ShowLayer(UILayerKey.LLogin);
            return;
        }
        login.gameObject.SetActive(true);
        login.DisableLayer();
        login.ShowLayer();
        login.EnableLayer();
    }

    private void CloseAllExceptLogin()
    {
        UILayer layer = showingLayers.LastOrDefault(a => a.layerKey != UILayerKey.LLogin);
        while (layer != null)
        {
            HideLayerSilent(layer);
            layer = showingLayers.LastOrDefault(a => a.layerKey != UILayerKey.LLogin);
        }
    }
    #endregion

    #region Query
    /// <summary>
    /// Layer trên cùng (null nếu không có layer nào).
    /// </summary>
    public UILayer GetTopLayer()
    {
        return showingLayers.Count > 0 ? showingLayers[showingLayers.Count - 1] : null;
    }

    /// <summary>
    /// Layer đang hiện có key này, bản trên cùng nếu có nhiều bản.
    /// </summary>
    public UILayer GetLayer(UILayerKey key)
    {
        return showingLayers.LastOrDefault(a => a.layerKey == key);
    }

    /// <summary>
    /// Layer đang hiện có kiểu T, hoặc null.
    /// </summary>
    public T GetLayer<T>() where T : UILayer
    {
        return showingLayers.OfType<T>().LastOrDefault();
    }

    public bool IsLayerExisted(UILayerKey key)
    {
        return showingLayers.Any(a => a.layerKey == key);
    }

    public bool IsCurrentLayer(UILayerKey key)
    {
        UILayer top = GetTopLayer();
        return top != null && top.layerKey == key;
    }

    /// <summary>
    /// Vị trí chuột trong không gian của camera UI.
    /// </summary>
    public Vector3 GetMousePoint()
    {
        Vector3 point = uiCamera != null ? uiCamera.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
        point.z = 0;
        return point;
    }
    #endregion

    #region Loading
    public void ShowLoading()
    {
        ShowLoading(true);
    }

    /// <summary>
    /// autoHide: loading tự ẩn sau 60 giây nếu không có phản hồi.
    /// </summary>
    public void ShowLoading(bool autoHide)
    {
        layerLoading.ShowLoading(autoHide);
    }

    public void HideLoading()
    {
        layerLoading.HideLoading();
    }
    #endregion
}
