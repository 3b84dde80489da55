/*
 * Background-spin panel attached to a game tile for a slot running in the background. Init must
 * supply the pool and game id before use: hiding returns the object to that pool, and the stop and
 * reconnect buttons pass the game id to RunSlotBackground. Stopping asks for confirmation first.
 * Reconnect hides its own button before retrying.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILMainGameSlot : MonoBehaviour
{
    [Space(20)]
    [Header("SLOT RUN BACKGROUND")]
    public TextDegree txtSlotDegree;
    public Button btStopSlot;
    public Button btReconnectSlot;

    public XOObjectPoolManager xoPool;
    public int gameId;

    public void Init(XOObjectPoolManager xoPool, int gameId)
    {
        this.xoPool = xoPool;
        this.gameId = gameId;
    }

    public void ShowSlotRunBackground()
    {
        gameObject.SetActive(true);
        HideSlotReconnect();
    }

    public void HideSlotRunBackground()
    {
        xoPool.GiveBackObject(gameObject);
    }

    public void ShowSlotReconnect()
    {
        btReconnectSlot.gameObject.SetActive(true);
    }

    public void HideSlotReconnect()
    {
        btReconnectSlot.gameObject.SetActive(false);
    }

    public void ShowSlotWin(string data, Color color)
    {
        // Win text is shown only while the panel is active in the hierarchy; otherwise the call
        // does nothing.
        if (gameObject.activeInHierarchy)
        {
            txtSlotDegree.Init(data, color);
        }
    }

    public void ButtonSlotStopClickListener()
    {
        LPopup.OpenPopup("THÔNG BÁO", "Bạn có muốn dừng quay ẩn?", (isOk) =>
        {
            if (isOk)
            {
                RunSlotBackground.Instance.StopRunBackground(gameId);
            }
        }, true);

    }

    public void ButtonReconnectSlotClickListener()
    {
        HideSlotReconnect();
        RunSlotBackground.Instance.ReconnectSlot(gameId);
    }
}
