using UnityEngine;

/// <summary>
/// Player activity reports, named by XOAnalyticsCode. No analytics service is wired here, so each
/// event is written to the log with its parameters.
/// </summary>
public class XOAnalyticsManager : MonoBehaviour
{
    public static XOAnalyticsManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public void TrackVersionRunning()
    {
        TrackEvent(XOAnalyticsCode.VERSION, XOAnalyticsCode.VERSION, Common.VersionGame(), XOAnalyticsCode.PLATFORM, Common.GetPlatform());
    }

    public void TrackSignUp()
    {
        TrackEvent(XOAnalyticsCode.SIGNUP);
    }

    public void TrackLogIn(string uid)
    {
        TrackEvent(XOAnalyticsCode.SIGNIN, XOAnalyticsCode.USER_ID, uid);
    }

    public void TrackLobbyGame(int gameId)
    {
        TrackEvent(XOAnalyticsCode.LOBBY_GAME, XOAnalyticsCode.ID, gameId.ToString());
    }

    public void TrackPlayGame(int gameId)
    {
        TrackEvent(XOAnalyticsCode.PLAY_GAME, XOAnalyticsCode.ID, gameId.ToString());
    }

    public void TrackPurchase(int money)
    {
        TrackEvent(XOAnalyticsCode.PURCHASE, XOAnalyticsCode.VALUE, money.ToString());
    }

    public void TrackGiftcode(int money)
    {
        TrackEvent(XOAnalyticsCode.GIFTCODE, XOAnalyticsCode.VALUE, money.ToString());
    }

    public void TrackTranReward(string cardName)
    {
        TrackEvent(XOAnalyticsCode.TRANS_REWARD, XOAnalyticsCode.CARD_NAME, cardName);
    }

    public void TrackTransferGoAgent(int money, string agentId, string agentName)
    {
        TrackEvent(XOAnalyticsCode.TRANS_GO_AGENT, XOAnalyticsCode.VALUE, money.ToString(), XOAnalyticsCode.RECEIVER_ID, agentId, XOAnalyticsCode.RECEIVER_NAME, agentName);
    }

    public void TrackTransferGoUser(int money, string userId, string userName)
    {
        TrackEvent(XOAnalyticsCode.TRANS_GO_USER, XOAnalyticsCode.VALUE, money.ToString(), XOAnalyticsCode.RECEIVER_ID, userId, XOAnalyticsCode.RECEIVER_NAME, userName);
    }

    public void TrackNoParam(string eventName)
    {
        TrackEvent(eventName);
    }

    /// <summary>
    /// keyValues holds pairs: name, value, name, value ...
    /// </summary>
    private void TrackEvent(string eventName, params string[] keyValues)
    {
        string log = "[Analytics] " + eventName;
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            log += " " + keyValues[i] + "=" + keyValues[i + 1];
        }
        Debug.Log(log);
    }
}
