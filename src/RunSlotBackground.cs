/*
 * Keeps one background-running slot item per game id and manages each item's lifetime, using one
 * dictionary for each of the two machine kinds. RunBackground clones the matching prefab under
 * this object and registers it under the game id from the layer's first data entry. It then links
 * the item to the lobby tile for that game. StopRunBackground and StopAllRunBackground clear an
 * item's data before destroying it. ClearMainItem and ReloadMainItem drop and rebuild the tile
 * links, and ReconnectSlot forwards to the item's own reconnect.
 */
using System.Collections.Generic;
using UnityEngine;

public class RunSlotBackground : MonoBehaviour
{
    /// <summary>
    /// Keyed by game id, so a second RunBackground for an id that is still registered throws
    /// ArgumentException from Add, before Init runs on the new clone.
    /// </summary>
    public Dictionary<int, RunSlotType1BackgroundItem> dicSlotType1Background;
    public Dictionary<int, RunSlotType2BackgroundItem> dicSlotType2Background;
    public GameObject gType1ItemPrefab;
    public GameObject gType2ItemPrefab;
    // define
    private static RunSlotBackground instance;
    /// <summary>
    /// Resolved lazily: the first read searches the scene and caches the result; if no component
    /// exists it returns null and a later read searches again.
    /// </summary>
    public static RunSlotBackground Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<RunSlotBackground>();
            }
            return instance;
        }
    }
    // Function Unity
    public void Awake()
    {
        // Both dictionaries exist only after Awake, so calling any method on this component before
        // it has awoken throws NullReferenceException.
        dicSlotType1Background = new Dictionary<int, RunSlotType1BackgroundItem>();
        dicSlotType2Background = new Dictionary<int, RunSlotType2BackgroundItem>();
    }
    // Function
    public void RunBackground(LGameSlot20LineType1 lLayer)
    {
        GameObject instanceObj = Instantiate(gType1ItemPrefab);
        instanceObj.transform.SetParent(this.transform);
        // The clone must be active before Init below, because Init starts a coroutine and
        // StartCoroutine fails on an inactive GameObject.
        instanceObj.SetActive(true);

        RunSlotType1BackgroundItem item = instanceObj.GetComponent<RunSlotType1BackgroundItem>();
        // The same first-entry gid becomes the item's _GameId in Init, which keeps the dictionary
        // key and the item's own id equal for ReloadMainItem.
        int gId = lLayer.mGameData.datas[0].gid;
        dicSlotType1Background.Add(gId, item);

        LMainGame mainGame = UILayerController.Instance.GetLayer<LMainGame>();
        item.Init(lLayer);
        // Assigned after Init because the type 1 Init sets mainGameItem to null; swapping these
        // two lines would leave the item with no tile.
        item.mainGameItem = mainGame.GetUIGameItemSlotByGameId(gId);
    }
    public void RunBackground(LGameSlot25LineType2 lLayer)
    {
        GameObject instanceObj = Instantiate(gType2ItemPrefab);
        instanceObj.transform.SetParent(this.transform);
        instanceObj.SetActive(true);

        RunSlotType2BackgroundItem item = instanceObj.GetComponent<RunSlotType2BackgroundItem>();
        int gId = lLayer.mGameData.datas[0].gid;
        dicSlotType2Background.Add(gId, item);

        LMainGame mainGame = UILayerController.Instance.GetLayer<LMainGame>();
        // Here the tile is assigned before Init; the type 2 Init leaves mainGameItem as it is,
        // unlike the type 1 Init above.
        item.mainGameItem = mainGame.GetUIGameItemSlotByGameId(gId);
        item.Init(lLayer);
    }
    // Function
    public void ClearMainItem()
    {
        foreach (var item in dicSlotType1Background.Values)
        {
            item.mainGameItem = null;
        }
        foreach (var item in dicSlotType2Background.Values)
        {
            item.mainGameItem = null;
        }
    }
    /// <summary>
    /// Relinks each item through its own _GameId and shows the tile again; an id with no tile on
    /// the new layer leaves the link null.
    /// </summary>
    public void ReloadMainItem(LMainGame lMainGame)
    {
        foreach (var item in dicSlotType1Background.Values)
        {
            item.mainGameItem = lMainGame.GetUIGameItemSlotByGameId(item._GameId);
            if (item.mainGameItem != null)
            {
                item.mainGameItem.gameObject.SetActive(true);
            }
        }
        foreach (var item in dicSlotType2Background.Values)
        {
            item.mainGameItem = lMainGame.GetUIGameItemSlotByGameId(item._GameId);
            if (item.mainGameItem != null)
            {
                item.mainGameItem.gameObject.SetActive(true);
            }
        }
    }
    public void StopRunBackground(int gameId)
    {
        // An id is looked up in the type 1 dictionary first; an id found in neither dictionary is
        // ignored.
        if (dicSlotType1Background.ContainsKey(gameId))
        {
            RunSlotType1BackgroundItem item = dicSlotType1Background[gameId];
            dicSlotType1Background.Remove(gameId);
            item.ClearData();
            Destroy(item.gameObject);
        }
        else if (dicSlotType2Background.ContainsKey(gameId))
        {
            RunSlotType2BackgroundItem item = dicSlotType2Background[gameId];
            dicSlotType2Background.Remove(gameId);
            item.ClearData();
            Destroy(item.gameObject);
        }
    }
    public void ReconnectSlot(int gameId)
    {
        if (dicSlotType1Background.ContainsKey(gameId))
        {
            RunSlotType1BackgroundItem item = dicSlotType1Background[gameId];
            item.Reconnect();
        }
        else if (dicSlotType2Background.ContainsKey(gameId))
        {
            RunSlotType2BackgroundItem item = dicSlotType2Background[gameId];
            item.Reconnect();
        }
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so destroying inside the loop is allowed, but
    /// the dictionary is cleared only after the loop because changing it during enumeration would
    /// throw.
    /// </summary>
    public void StopAllRunBackground()
    {
        foreach (var item in dicSlotType1Background.Values)
        {
            item.ClearData();
            Destroy(item.gameObject);
        }
        dicSlotType1Background.Clear();
        foreach (var item in dicSlotType2Background.Values)
        {
            item.ClearData();
            Destroy(item.gameObject);
        }
        dicSlotType2Background.Clear();
    }
    public bool IsHaveRunBackground(int gameId)
    {
        // True if either kind has an item for the id; RunBackground's Add throws on a duplicate,
        // so this check lets a caller avoid that.
        return dicSlotType1Background.ContainsKey(gameId) || dicSlotType2Background.ContainsKey(gameId);
    }
}
