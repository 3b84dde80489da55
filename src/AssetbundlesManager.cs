using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads the asset bundles listed in the server setting (asset_bundle.link + "/" + name) and
/// keeps each loaded bundle by its name until it is cleared. The version of every bundle loaded is
/// recorded in the local database.
/// </summary>
public class AssetbundlesManager : MonoBehaviour
{
    public static AssetbundlesManager Instance;

    private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
    private int countDownloading;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Gives the bundle that lists gid (null when none is listed or the download fails).
    /// </summary>
    public void DownloadBundle(int gid, Action<AssetBundle> callback)
    {
        StartDownload(Database.Instance.serverSetting.GetAssetItemByGameId(gid), "cho game " + gid, callback);
    }

    /// <summary>
    /// Same as DownloadBundle(gid), for a bundle named in the server setting.
    /// </summary>
    public void DownloadBundle(string bundleName, Action<AssetBundle> callback)
    {
        StartDownload(Database.Instance.serverSetting.GetAssetItemByName(bundleName), bundleName, callback);
    }

    /// <summary>
    /// An item the server setting does not list (null) gives null, with a warning naming what was asked.
    /// </summary>
    private void StartDownload(AssetBundleSettingItem item, string what, Action<AssetBundle> callback)
    {
        if (item == null)
        {
            XODebug.LogWarning("Không có asset bundle " + what);
            callback(null);
            return;
        }
        StartCoroutine(LoadBundle(item, callback));
    }

    private IEnumerator LoadBundle(AssetBundleSettingItem item, Action<AssetBundle> callback)
    {
        AssetBundle bundle;
        if (bundles.TryGetValue(item.name, out bundle) && bundle != null)
        {
            callback(bundle);
            yield break;
        }

        string url = Database.Instance.serverSetting.asset_bundle.link + "/" + item.name;
        countDownloading++;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        countDownloading--;

        bundle = null;
        if (request.result == UnityWebRequest.Result.Success)
        {
            bundle = AssetBundle.LoadFromMemory(request.downloadHandler.data);
        }
        else
        {
            XODebug.LogError("Tải asset bundle lỗi " + url + ": " + request.error);
        }
        request.Dispose();

        if (bundle != null)
        {
            // A second download of the same bundle that finished first keeps its copy.
            AssetBundle loaded;
            if (bundles.TryGetValue(item.name, out loaded) && loaded != null)
            {
                bundle.Unload(false);
                bundle = loaded;
            }
            else
            {
                bundles[item.name] = bundle;
                Database.Instance.AddSettingAssetBundle(item.name, item.version);
            }
        }
        callback(bundle);
    }

    public void LoadPrefabFromAsset(AssetBundle bundle, string prefabName, Action<GameObject> callback)
    {
        callback(bundle.LoadAsset<GameObject>(prefabName));
    }

    public bool IsDownloading()
    {
        return countDownloading > 0;
    }

    /// <summary>
    /// Unloads the bundle kept under key (its name); objects made from it stay.
    /// </summary>
    public void ClearAssetBundleByKey(string key)
    {
        AssetBundle bundle;
        if (!string.IsNullOrEmpty(key) && bundles.TryGetValue(key, out bundle))
        {
            bundles.Remove(key);
            if (bundle != null)
            {
                bundle.Unload(false);
            }
        }
    }

    public void ClearAssetBundle()
    {
        foreach (AssetBundle bundle in bundles.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(false);
            }
        }
        bundles.Clear();
    }

    /// <summary>
    /// Forgets every downloaded bundle, so each is downloaded again on next use.
    /// </summary>
    public void ClearCache()
    {
        ClearAssetBundle();
        Database.Instance.dLocal.assetItems.Clear();
        Database.Instance.SaveLocalData();
    }
}
