/*
 * Keeps one scene-persistent Database object. On Awake it loads the per-device local store from a
 * file and the bundled game catalogue from a text asset. It holds the logged-in user's record and
 * coin balance, and writes local preferences back as JSON after each change. Coin changes go
 * through UpdateUserInfo or UpdateUserCoin, which clamp, truncate and raise OnUserUpdateEvent,
 * while lastUpdateMoney lets CanUpdateMoney refuse older updates. Remote configuration arrives
 * through RemoteSettings callbacks that fill serverSetting and set the shared
 * isRequestServerSetting flag, which WaitServerSetting polls with a 30-second timeout. Most user
 * methods dereference mUserLogin, so SetUserInfo must run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.LanvoVel.Common;

public class Database : MonoBehaviour
{
    private static Database instance;

    /// <summary>
    /// Lazily resolves the instance by searching the loaded scenes on first access, or again after
    /// the cached object is destroyed; it stays null if no Database component exists.
    /// </summary>
    public static Database Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Database>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Read through LockSetting() by ButtonBuyClickListener without a null check, so SetLockSetting
    /// or the WaitServerSetting timeout must assign it before any buy click.
    /// </summary>
    private LockSetting lockSetting;

    /// <summary>
    /// Starts with the constructor defaults so every field is usable before remote data arrives.
    /// HandleRemoteUpdate overwrites single fields, and RemoteSettingsUpdateCompleted may replace
    /// the whole object.
    /// </summary>
    public ServerSetting serverSetting = new ServerSetting();
    /// <summary>
    /// Shared completion flag. WaitServerSetting clears it before forcing an update, and either
    /// remote callback sets it to true, which ends the wait loop.
    /// </summary>
    private bool isRequestServerSetting;

    public static string KEY_LOCALDATABASE = "localDatabase.xo";

    /// <summary>
    /// MinValue means no coin change has been recorded yet; CanUpdateMoney treats that as accepting
    /// any timestamp.
    /// </summary>
    private DateTime lastUpdateMoney = DateTime.MinValue;

    public LoginType typeLogin;
    public int currentGame;
    [HideInInspector] public LocalDatabase dLocal;
    [HideInInspector] public GameClientDatas gClientNew;

    public static string KEY_GAMEINFO = "Data/GameClient";

    private MUserLogin mUserLogin;
    private MNotifyData mNotifyData;

    public MMainGame mMainGame;
    public MGameData gameData;
    public int build_Idx;

    public event UserUpdateEvent OnUserUpdateEvent;
    public delegate void UserUpdateEvent(UserPlayingInfo info);

    private ESSlotType1Data _esSlotType1Data;

    /// <summary>
    /// Creates the data object on the first read and returns that same instance on every later
    /// read.
    /// </summary>
    public ESSlotType1Data EsSlotType1Data
    {
        get
        {
            if (_esSlotType1Data == null)
            {
                _esSlotType1Data = new ESSlotType1Data();
            }

            return _esSlotType1Data;
        }
        set { }
    }

    #region SetUp

    /// <summary>
    /// The order matters here: dLocal must exist before SettingHighQuantity runs, because that
    /// method writes into dLocal and saves it. On a first run (no saved text), the quality choice
    /// depends on memory: 1200 MB or less selects low quality. Later runs reuse the saved choice
    /// instead.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        string localDatabase = FileHelper.LoadTextFromFile(KEY_LOCALDATABASE);

        // A missing or blank file yields a fresh LocalDatabase whose constructor has already
        // created every list.
        if (String.IsNullOrEmpty(localDatabase))
        {
            dLocal = new LocalDatabase();
        }
        else
        {
            dLocal = JsonUtility.FromJson<LocalDatabase>(localDatabase);
        }
        TextAsset gameClientAsset = Common.LoadTextAsset("Data/GameClientDatas");
        // The catalogue asset must load, because GetGameClientDataById indexes gClientNew.datas
        // directly.
        gClientNew = JsonUtility.FromJson<GameClientDatas>(gameClientAsset.text);
        
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (String.IsNullOrEmpty(localDatabase))
        {
            // systemMemorySize is reported in megabytes. For example, a 1024 MB device passes true
            // (low quality), and a 2048 MB device passes false.
            if (SystemInfo.systemMemorySize > 1200)
            {
                SettingHighQuantity(false);
            }
            else
            {
                SettingHighQuantity(true);
            }
        }
        else
        {
            SettingHighQuantity(dLocal.dLocalModel.isLowQuantity);
        }
        
        // Handlers are registered last, after local state exists, because HandleRemoteUpdate and
        // the completion callback write into serverSetting and may show popups.
        RemoteSettings.Updated += HandleRemoteUpdate;
        RemoteSettings.Completed += RemoteSettingsUpdateCompleted;
    }

    public void Start()
    {
    }

    public void OnApplicationQuit()
    {
        // Ends the running process immediately when the application quits.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Stores the given object itself rather than a copy, so filling displayName on mUser also
    /// changes the stored record. The coin is truncated toward zero, so 1234.9 becomes 1234.
    /// </summary>
    public void SetUserInfo(MUserLogin mUser)
    {
        mUserLogin = mUser;
        mUserLogin.coin = Math.Truncate(mUser.coin);
        if (String.IsNullOrEmpty(mUser.displayName)) mUser.displayName = mUser.username;
    }

    public MUserLogin UserInfo()
    {
        return mUserLogin;
    }

    public void SetNotifyData(MNotifyData mData)
    {
        mNotifyData = mData;
    }

    public MNotifyData NotifyData()
    {
        return mNotifyData;
    }

    public void SetLockSetting(LockSetting lockSetting) {
        this.lockSetting = lockSetting;
    }

    public LockSetting LockSetting() {
        return lockSetting;
    }

    #endregion

    /// <summary>
    /// Applies a change only when userName matches the stored uid and the balance differs by at
    /// least 1. For example, a stored 1000 with new 1000.6 is ignored, while 1001.2 stores 1001.
    /// Listeners receive newInfo after the negative-to-zero clamp but without truncation.
    /// </summary>
    public void UpdateUserInfo(UserPlayingInfo newInfo)
    {
        if (newInfo.userName.Equals(mUserLogin.uid) && Math.Abs(mUserLogin.coin - newInfo.coin) >= 1)
        {
            if (newInfo.coin < 0) newInfo.coin = 0;
            mUserLogin.coin = Math.Truncate(newInfo.coin);
            lastUpdateMoney = DateTime.Now;
            if (OnUserUpdateEvent != null)
                OnUserUpdateEvent(newInfo);
        }
    }

    public void UpdateUserCoin(double coin)
    {
        UpdateUserCoin(coin, false);
    }

    /// <summary>
    /// Uses the same threshold and clamp as UpdateUserInfo. When skipTracktime is true,
    /// lastUpdateMoney stays unchanged, so older server timestamps still pass CanUpdateMoney. The
    /// event carries the clamped coin before truncation: 999.7 stores 999 but reports 999.7, and -5
    /// stores and reports 0.
    /// </summary>
    public void UpdateUserCoin(double coin, bool skipTracktime)
    {
        if (Math.Abs(mUserLogin.coin - coin) >= 1)
        {
            if (coin < 0) coin = 0;
            mUserLogin.coin = Math.Truncate(coin);
            if (!skipTracktime) lastUpdateMoney = DateTime.Now;
            if (OnUserUpdateEvent != null)
                OnUserUpdateEvent(new UserPlayingInfo
                {
                    coin = coin,
                    userName = mUserLogin.uid,
                    level = mUserLogin.vipLevel,
                    lastTimeUpdate = DateTime.Now
                });
        }
    }

    /// <summary>
    /// Changes only the in-memory user; nothing is written to the local file.
    /// </summary>
    public void UpdateUserInfo(string email, string phone)
    {
        mUserLogin.email = email;
        mUserLogin.phone = phone;
    }

    /// <summary>
    /// Saves the username and always writes an empty string into passWord, then persists the whole
    /// local store.
    /// </summary>
    public void SavelLocalUser(string userName, string pass)
    {
        dLocal.dLocalModel.userName = userName;
        dLocal.dLocalModel.passWord = string.Empty;
        SaveLocalData();
    }

    /// <summary>
    /// Copies the current user's profile into the saved users list, matched by uid, then writes the
    /// file; mUserLogin must be set.
    /// </summary>
    public void SavelLocalUserSended()
    {
        dLocal.AddUser(mUserLogin);
        SaveLocalData();
    }

    /// <summary>
    /// Accepts a timestamp only when it is strictly later than the last recorded coin change. For
    /// example, with last 10:00:05, a time of 10:00:03 returns false.
    /// </summary>
    public bool CanUpdateMoney(DateTime time)
    {
        if (lastUpdateMoney == DateTime.MinValue) return true;
        return lastUpdateMoney < time;
    }

    public void SaveCantInvite(bool isOn)
    {
        dLocal.dLocalModel.cantInvite = isOn;
        SaveLocalData();
    }

    /// <summary>
    /// Picks a quality level and frame cap from memory tiers. Above 2400 MB it uses level 1 or 2 at
    /// 60 fps; above 1200 MB the same levels at 45 fps; above 600 MB level 0 or 2 at 30 fps;
    /// otherwise level 0 or 1 at 30 fps. vSync is turned off so targetFrameRate takes effect. The
    /// choice is then persisted.
    /// </summary>
    public void SettingHighQuantity(bool isLow)
    {
        if (SystemInfo.systemMemorySize > 2400)
        {
            QualitySettings.SetQualityLevel(isLow ? 1 : 2);
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }
        else if (SystemInfo.systemMemorySize > 1200)
        {
            QualitySettings.SetQualityLevel(isLow ? 1 : 2);
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 45;
        }
        else if (SystemInfo.systemMemorySize > 600)
        {
            QualitySettings.SetQualityLevel(isLow ? 0 : 2);
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }
        else
        {
            QualitySettings.SetQualityLevel(isLow ? 0 : 1);
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }

        dLocal.dLocalModel.isLowQuantity = isLow;
        SaveLocalData();
    }

    /// <summary>
    /// The argument is stored directly as isOffSound and saved at once.
    /// </summary>
    public void SaveMusic(bool isSound)
    {
        dLocal.dLocalModel.isOffSound = isSound;
        SaveLocalData();
    }

    /// <summary>
    /// Resets only the session state. dLocal is untouched, so saved preferences and the remembered
    /// users survive a logout.
    /// </summary>
    public void ClearData()
    {
        typeLogin = LoginType.None;
        mUserLogin = null;
        mMainGame = null;
        WebServiceController.Instance.token = String.Empty;
    }

    public void SetCurrentGame(ESGameCode code)
    {
        currentGame = (int) code;
    }
    
    /// <summary>
    /// Returns an empty string when the stake fits the balance, including an exact match; otherwise
    /// it returns a non-empty message for the caller to show.
    /// </summary>
    public string CanBet(double money)
    {
        string message = String.Empty;
        if (money > mUserLogin.coin)
        {
            message = "Không đủ tiền";
        }

        return message;
    }

    public bool IsCurrentGame(ESGameCode code)
    {
        return currentGame == (int) code;
    }

    /// <summary>
    /// Caps a requested stake at the current balance. For example, 5000 against a balance of 3000
    /// returns 3000.
    /// </summary>
    public double GetMoneyBetInput(double money)
    {
        if (money > mUserLogin.coin)
        {
            return mUserLogin.coin;
        }

        return money;
    }


    #region LocalPlayerOption

    /// <summary>
    /// Inserts or updates the entry by name, so a name is never stored twice, then writes the file.
    /// </summary>
    public void AddSettingAssetBundle(string name, int version)
    {
        AssetBundleSettingItem item = dLocal.GetAssetItemByName(name);
        if (item == null)
        {
            dLocal.assetItems.Add(new AssetBundleSettingItem() {name = name, version = version});
        }
        else
        {
            item.version = version;
        }

        SaveLocalData();
    }

    /// <summary>
    /// Serializes the whole dLocal with JsonUtility, so only fields that JsonUtility can serialize
    /// survive. Awake reads this same file back on the next launch.
    /// </summary>
    public void SaveLocalData()
    {
        string localDatabase = JsonUtility.ToJson(dLocal);
        FileHelper.WriteTextToFile(KEY_LOCALDATABASE, localDatabase);
    }

    #endregion

    #region GameData

    /// <summary>
    /// Falls back to the first catalogue entry when no id matches; an empty list would throw here.
    /// </summary>
    public GameClientData GetGameClientDataById(int gameCode)
    {
        GameClientData data = gClientNew.datas.FirstOrDefault(a => a.id == gameCode);
        if (data == null)
        {
            return gClientNew.datas[0];
        }

        return data;
    }

    #endregion

    #region BUTTONCLICK

    /// <summary>
    /// Either the global lock or lock_doi stops the purchase layer from opening.
    /// </summary>
    public void ButtonBuyClickListener()
    {
        if (LockSetting().lock_all) return;
        if (LockSetting().lock_doi) return;

        LPurchaseInfo lPurchaseInfo =
            (LPurchaseInfo) UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        lPurchaseInfo.Init(LPurchaseInfo.Tab.Purchase, 0);
    }

    #endregion

    #region Check Time Out Client

    /// <summary>
    /// True only when this build's index equals the build_index reported on the logged-in user.
    /// </summary>
    public bool CheckUpdate()
    {
        return build_Idx == mUserLogin.build_index;
    }

    #endregion

    #region Remote Content

    /// <summary>
    /// Each key is read only if present, so absent keys keep their previous values. If an exception
    /// occurs, such as malformed JSON, the remaining keys and the flag update are skipped, fields
    /// assigned before the failure stay, and a popup offers a retry through ReconnectInterNet.
    /// </summary>
    private void HandleRemoteUpdate()
    {
        try
        {
            if (RemoteSettings.HasKey("url_api"))
            {
                serverSetting.url_api =
                    RemoteSettings.GetString("url_api", WebServiceController.urlApi);
            }

            if (RemoteSettings.HasKey("all_link"))
            {
                string all_link = RemoteSettings.GetString("all_link", string.Empty);
                if (!string.IsNullOrEmpty(all_link))
                {
                    serverSetting.all_link =
                        JsonUtility.FromJson<AllLinkSetting>(all_link);
                }
            }
            
            if (RemoteSettings.HasKey("version_android"))
            {
                string version_android = RemoteSettings.GetString("version_android", string.Empty);
                if (!string.IsNullOrEmpty(version_android))
                {
                    serverSetting.version_android =
                        JsonUtility.FromJson<VersionSetting>(version_android);
                }
            }

            if (RemoteSettings.HasKey("version_ios"))
            {
                string version_ios = RemoteSettings.GetString("version_ios", string.Empty);
                if (!string.IsNullOrEmpty(version_ios))
                {
                    serverSetting.version_ios =
                        JsonUtility.FromJson<VersionSetting>(version_ios);
                }
            }

            if (RemoteSettings.HasKey("version_win"))
            {
                string version_win = RemoteSettings.GetString("version_win", string.Empty);
                if (!string.IsNullOrEmpty(version_win))
                {
                    serverSetting.version_win =
                        JsonUtility.FromJson<VersionSetting>(version_win);
                }
            }


            if (RemoteSettings.HasKey("version_macos"))
            {
                string version_macos = RemoteSettings.GetString("version_macos", string.Empty);
                if (!string.IsNullOrEmpty(version_macos))
                {
                    serverSetting.version_macos =
                        JsonUtility.FromJson<VersionSetting>(version_macos);
                }
            }


            // Fallback for the lock reads: a one-element list for the running version with every
            // lock turned on.
            string default_lock = "[{\"version\":\"" + Common.VersionGame() +
                "\",\"lock_all\":true,\"lock_nap\":true,\"lock_doi\":true}]";
            if (RemoteSettings.HasKey("lock_android"))
            {
                string lock_android = RemoteSettings.GetString("lock_android", default_lock);
                if (!string.IsNullOrEmpty(lock_android))
                {
                    serverSetting.lock_android =
                        LitJson.JsonMapper.ToObject<List<LockSetting>>(lock_android);
                }
            }

            if (RemoteSettings.HasKey("lock_android_web"))
            {
                string lock_android_web = RemoteSettings.GetString("lock_android_web", default_lock);
                if (!string.IsNullOrEmpty(lock_android_web))
                {
                    serverSetting.lock_android_web =
                        LitJson.JsonMapper.ToObject<List<LockSetting>>(lock_android_web);
                }
            }


            if (RemoteSettings.HasKey("lock_ios"))
            {
                string lock_ios = RemoteSettings.GetString("lock_ios", default_lock);
                if (!string.IsNullOrEmpty(lock_ios))
                {
                    serverSetting.lock_ios =
                        LitJson.JsonMapper.ToObject<List<LockSetting>>(lock_ios);
                }
            }


            if (RemoteSettings.HasKey("lock_win"))
            {
                string lock_win = RemoteSettings.GetString("lock_win", default_lock);
                if (!string.IsNullOrEmpty(lock_win))
                {
                    serverSetting.lock_win =
                        LitJson.JsonMapper.ToObject<List<LockSetting>>(lock_win);
                }
            }

            if (RemoteSettings.HasKey("lock_macos"))
            {
                string lock_macos = RemoteSettings.GetString("lock_macos", default_lock);
                if (!string.IsNullOrEmpty(lock_macos))
                {
                    serverSetting.lock_macos =
                        LitJson.JsonMapper.ToObject<List<LockSetting>>(lock_macos);
                }
            }


            // Both slot lists are parsed with LitJson, and the "[]" fallback yields an empty list
            // rather than null.
            if (RemoteSettings.HasKey("game_slot_type_1"))
            {
                serverSetting.game_slot_type_1 =
                    LitJson.JsonMapper.ToObject<List<int>>(RemoteSettings.GetString("game_slot_type_1", "[]"));
            }

            if (RemoteSettings.HasKey("game_slot_type_2"))
            {
                serverSetting.game_slot_type_2 =
                    LitJson.JsonMapper.ToObject<List<int>>(RemoteSettings.GetString("game_slot_type_2", "[]"));
            }

            // This is a two-step lookup. The config value holds a link plus a list of other
            // RemoteSettings keys, and each present key holds a JSON array of items that is
            // appended in order. For example, with data ["a","b"] and only "a" present, only a's
            // items are loaded.
            if (RemoteSettings.HasKey("assetbundle_config"))
            {
                AssetBundleLoadSetting loadSetting =
                    JsonUtility.FromJson<AssetBundleLoadSetting>(RemoteSettings.GetString("assetbundle_config"));
                // A new object is built on every update, so repeated updates do not duplicate
                // items.
                serverSetting.asset_bundle = new AssetBundleSetting()
                {
                    link = loadSetting.link,
                    data = new List<AssetBundleSettingItem>()
                };
                foreach (var key in loadSetting.data)
                {
                    if (RemoteSettings.HasKey(key))
                    {
                        serverSetting.asset_bundle.data.AddRange(
                            LitJson.JsonMapper.ToObject<List<AssetBundleSettingItem>>(RemoteSettings.GetString(key)));
                    }
                }
            }

            if (RemoteSettings.HasKey("user_config"))
            {
                serverSetting.userconfig =
                    LitJson.JsonMapper.ToObject<UserConfig>(RemoteSettings.GetString("user_config"));
            }

            

            if (RemoteSettings.HasKey("maintain"))
            {
                serverSetting.maintain =
                    JsonUtility.FromJson<MaintenanceSetting>(RemoteSettings.GetString("maintain"));
            }

            XODebug.LogWarning("serverSetting " + JsonUtility.ToJson(serverSetting));
            // Set only after every key parsed without error.
            isRequestServerSetting = true;
        }
        catch (Exception exception)
        {
            LPopup.OpenPopup("THÔNG BÁO",
                "Có lỗi khi cập nhật dữ liệu! Xin vui lòng thử lại!", ReconnectInterNet, false);
        }
    }

    /// <summary>
    /// Any response code other than 200 or -1 discards what was received and rebuilds serverSetting
    /// from constructor defaults, plus built-in slot lists and an asset bundle list. Either way,
    /// the flag is set and OnCheckRemoteCompleteEvent fires, so waiters never stall on a failed
    /// fetch.
    /// </summary>
    public void RemoteSettingsUpdateCompleted(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        XODebug.LogWarning("wasUpdatedFromServer " + wasUpdatedFromServer);
        XODebug.LogWarning("settingsChanged " + settingsChanged);
        XODebug.LogWarning("serverResponse " + serverResponse);
        if (serverResponse != 200 && serverResponse != -1)
        {
            serverSetting = new ServerSetting();
            serverSetting.game_slot_type_1 = new List<int>() {20, 21, 22, 25};
            serverSetting.game_slot_type_2 = new List<int>() {23, 24};
            serverSetting.asset_bundle = new AssetBundleSetting()
            {
                link = "http://download.portal.example/Unity",
                data = JsonMapper.ToObject<List<AssetBundleSettingItem>>(
                    "[{\"gid\":[20],\"name\":\"slotvolam\",\"version\":10},{\"gid\":[21],\"name\":\"slothoaqua\",\"version\":7},{\"gid\":[22],\"name\":\"slotstarwar\",\"version\":2},{\"gid\":[23],\"name\":\"slotchuanhan\",\"version\":3},{\"gid\":[24],\"name\":\"slotthuyhu\",\"version\":1},{\"gid\":[25],\"name\":\"slotcamap\",\"version\":0},{\"gid\":[-1],\"name\":\"assetgame\",\"version\":2}]")
            };
        }

        isRequestServerSetting = true;
        if (OnCheckRemoteCompleteEvent != null) OnCheckRemoteCompleteEvent();
    }

    public delegate void CheckRemoteCompleteEvent();

    public event CheckRemoteCompleteEvent OnCheckRemoteCompleteEvent;

    /// <summary>
    /// The flag is cleared before ForceUpdate so a true left from an earlier fetch cannot end this
    /// wait early. The loop checks once per frame and subtracts deltaTime. After 30 seconds it
    /// installs a LockSetting with every flag false, so LockSetting() is non-null, and then stops
    /// waiting.
    /// </summary>
    public IEnumerator WaitServerSetting()
    {
        UILayerController.Instance.ShowLoading(false);
        isRequestServerSetting = false;
        RemoteSettings.ForceUpdate();
        float timeOut = 30f;
        while (!isRequestServerSetting)
        {
            timeOut -= Time.deltaTime;
            if (timeOut < 0)
            {
                SetLockSetting(new LockSetting());
                XODebug.LogError("Load Remote Setting Timeout");
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Callback for the error popup; only a confirming answer restarts the remote fetch.
    /// </summary>
    public void ReconnectInterNet(bool isOK)
    {
        if (isOK)
        {
            StartCoroutine(WaitServerSetting());
        }
    }

    #endregion

    /// <summary>
    /// ClearData resets the login type to None.
    /// </summary>
    public enum LoginType
    {
        None,
        Account,
        Guest,
        Facebook
    }
}

//////////////////////
/// DATA
//////////////////////
#region DATA

[System.Serializable]
public class DLocalModel
{
    //log in
    public string userName;
    /// <summary>
    /// SavelLocalUser always stores an empty string here.
    /// </summary>
    public string passWord;

    // message
    public bool cantInvite;

    public bool isOffSound;

    /// <summary>
    /// Read by Awake on later launches to restore the quality choice.
    /// </summary>
    public bool isLowQuantity;

    public DLocalModel()
    {
    }
}

/// <summary>
/// Per-game lobby filter. GetLobbyFillter creates one with these constructor defaults the first
/// time a game id is requested.
/// </summary>
[System.Serializable]
public class DLobbyFillter
{
    public int idGame;
    public int roomBet;
    public int full;
    public int solo;
    public int hide;
    public int dice;
    public int pass;
    public int roomLock;

    /// <summary>
    /// roomBet starts at 0 and the other filter fields start at 2.
    /// </summary>
    public DLobbyFillter()
    {
        roomBet = 0;
        full = 2;
        solo = 2;
        hide = 2;
        dice = 2;
        pass = 2;
        roomLock = 2;
    }
}

/// <summary>
/// Per-game slot options, created by GetSlotConfig with every flag false and moneyStop 0.
/// </summary>
[System.Serializable]
public class DLocalSlotConfig
{
    public int idGame;
    public bool isSieuToc;

    public bool isJackpotStop;

    public double moneyStop;

    public DLocalSlotConfig()
    {
    }
}

/// <summary>
/// Root object of the saved local file. The constructor creates every list, so a fresh install
/// never holds null collections.
/// </summary>
[System.Serializable]
public class LocalDatabase
{
    public DLocalModel dLocalModel;
    public List<AssetBundleSettingItem> assetItems;
    public List<DLobbyFillter> lobbyFillters;
    public List<DLocalSlotConfig> slotConfigs;

    public List<MSubUserLogin> users;

    public bool isClearCache;

    public LocalDatabase()
    {
        dLocalModel = new DLocalModel();
        assetItems = new List<AssetBundleSettingItem>();
        lobbyFillters = new List<DLobbyFillter>();
        slotConfigs = new List<DLocalSlotConfig>();
        users = new List<MSubUserLogin>();
        isClearCache = false;
    }

    /// <summary>
    /// Returns the first entry whose name matches exactly using a case-sensitive comparison, or
    /// null when none matches.
    /// </summary>
    public AssetBundleSettingItem GetAssetItemByName(string name)
    {
        return assetItems.FirstOrDefault(a => a.name.Equals(name));
    }

    /// <summary>
    /// Get-or-create: a new filter is added to the list but not written to disk until SaveLocalData
    /// runs.
    /// </summary>
    public DLobbyFillter GetLobbyFillter(int idGame)
    {
        DLobbyFillter fillter = lobbyFillters.FirstOrDefault(a => a.idGame == idGame);
        if (fillter == null)
        {
            fillter = new DLobbyFillter();
            fillter.idGame = idGame;
            lobbyFillters.Add(fillter);
        }

        return fillter;
    }

    /// <summary>
    /// Same get-or-create pattern as GetLobbyFillter; persisting the new config is left to the
    /// caller.
    /// </summary>
    public DLocalSlotConfig GetSlotConfig(int idGame)
    {
        DLocalSlotConfig config = slotConfigs.FirstOrDefault(a => a.idGame == idGame);
        if (config == null)
        {
            config = new DLocalSlotConfig();
            config.idGame = idGame;
            config.isSieuToc = false;
            config.isJackpotStop = false;
            config.moneyStop = 0;
            slotConfigs.Add(config);
        }

        return config;
    }

    /// <summary>
    /// Returns the remembered record only if the phone still matches and vipPoint has not grown by
    /// more than 1,000,000; otherwise, and for an unknown uid, it returns null. For example, saved
    /// 200,000 and current 1,500,000 differ by 1,300,000, so the result is null.
    /// </summary>
    public MSubUserLogin GetUser(MUserLogin user)
    {
        MSubUserLogin saved = users.FirstOrDefault(a => a.uid.Equals(user.uid));
        if (saved != null)
        {
            if (!saved.phone.Equals(user.phone))
            {
                return null;
            }

            if (user.vipPoint - saved.vipPoint > 1000000)
            {
                return null;
            }
        }

        return saved;
    }

    /// <summary>
    /// Upserts by uid, overwriting profile fields on a match. It does not save;
    /// SavelLocalUserSended writes the file afterwards.
    /// </summary>
    public void AddUser(MUserLogin user)
    {
        MSubUserLogin saved = users.FirstOrDefault(a => a.uid.Equals(user.uid));
        if (saved != null)
        {
            saved.uid = user.uid;
            saved.username = user.username;
            saved.displayName = user.displayName;
            saved.vipPoint = user.vipPoint;
            saved.vipLevel = user.vipLevel;
            saved.phone = user.phone;
        }
        else
        {
            users.Add(new MSubUserLogin()
            {
                uid = user.uid,
                username = user.username,
                displayName = user.displayName,
                vipPoint = user.vipPoint,
                vipLevel = user.vipLevel,
                phone = user.phone
            });
        }
    }
}

/// <summary>
/// Remote configuration with built-in defaults. HandleRemoteUpdate replaces fields one key at a
/// time.
/// </summary>
[System.Serializable]
public class ServerSetting
{
    public string url_api;
    public VersionSetting version_android;
    public VersionSetting version_ios;
    public VersionSetting version_win;
    public VersionSetting version_macos;
    public List<LockSetting> lock_android;
    public List<LockSetting> lock_android_web;
    public List<LockSetting> lock_ios;
    public List<LockSetting> lock_win;
    public List<LockSetting> lock_macos;
    public List<int> game_slot_type_1;
    public List<int> game_slot_type_2;
    public AssetBundleSetting asset_bundle;
    public AllLinkSetting all_link;
    public MaintenanceSetting maintain;
    public UserConfig userconfig;

    /// <summary>
    /// asset_bundle, maintain and userconfig start as null, and the lookup methods below check for
    /// that before use.
    /// </summary>
    public ServerSetting()
    {
        url_api = WebServiceController.urlApi;
        all_link = new AllLinkSetting
        {
            chattaixiu = "ws://chat2.portal.example:2086/socket.io/?EIO=4&transport=websocket",
            levent = "https://news.portal.example/topics/su-kien",
            news = "https://news.portal.example/topics/su-kien",
            server = "https://portal.example/",
            support =
                "https://v2.zopim.com/widget/livechat.html?api_calls=%5B%5D&hostname=portal.example&key=YOUR_ZOPIM_KEY&lang=vi&",
            slclose = "https://mcasino.portal.example/GameLoaderPP.aspx?gid=1487083475&gamePlay=1",
            slopen = "https://mcasino.portal.example/GameLoaderPP.aspx?gid=1496240977&gamePlay=1",
            domainot = "https.Portal.Example",
            domainslot = "mcasino.portal.example"
        };
        version_android = new VersionSetting
        {
            version = Common.versionAndroid, link = "http://download.portal.example/android/portal.apk"
        };
        version_ios = new VersionSetting
        {
            version = Common.versionIOS,
            link = "itms-services://?action=download-manifest&url=https://download.portal.example/iOS/manifest.plist"
        };
        version_win = new VersionSetting
        {
            version = Common.versionPC, link = "https://setup.example/PORTAL%20Setup.zip"
        };
        version_macos = new VersionSetting
        {
            version = Common.versionMacOs, link = "https://google.com/"
        };
        lock_android = new List<LockSetting>();
        lock_android_web = new List<LockSetting>();
        lock_ios = new List<LockSetting>();
        lock_win = new List<LockSetting>();
        lock_macos = new List<LockSetting>();
        asset_bundle = null;
        maintain = null;
        userconfig = null;
    }

    public AssetBundleSettingItem GetAssetItemByName(string name)
    {
        if (asset_bundle == null || asset_bundle.data == null) return null;
        return asset_bundle.data.FirstOrDefault(a => a.name.Equals(name));
    }

    /// <summary>
    /// An item may list several game ids; the first item whose gid contains the id is returned.
    /// </summary>
    public AssetBundleSettingItem GetAssetItemByGameId(int gameId)
    {
        if (asset_bundle == null || asset_bundle.data == null) return null;
        return asset_bundle.data.FirstOrDefault(a => a.gid != null && a.gid.Contains(gameId));
    }

    public bool IsHaveGameSlotType1(int id)
    {
        return game_slot_type_1 != null && game_slot_type_1.Contains(id);
    }

    public bool IsHaveGameSlotType2(int id)
    {
        return game_slot_type_2 != null && game_slot_type_2.Contains(id);
    }

    /// <summary>
    /// Both conditions are substring checks on the stored strings. The version must contain "all"
    /// or the running version, and the platform must be non-empty and contain "all" or the current
    /// platform. A null or empty maintain.version means no maintenance.
    /// </summary>
    public bool IsHaveMaintenance()
    {
        if (maintain != null && !string.IsNullOrEmpty(maintain.version))
        {
            if (maintain.version.Contains("all") || maintain.version.Contains(Common.VersionGame()))
            {
                if (!string.IsNullOrEmpty(maintain.platform))
                {
                    if (maintain.platform.Contains("all") || maintain.platform.Contains(Common.GetPlatform()))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns version_android; the other platform entries are not consulted here.
    /// </summary>
    public VersionSetting GetVersionSetting()
    {
        return version_android;
    }

    /// <summary>
    /// Returns lock_android; the other platform lists are not consulted here.
    /// </summary>
    public List<LockSetting> GetLockSetting()
    {
        return lock_android;
    }
}

/// <summary>
/// Every field is a string, filled by LitJson from the "user_config" key.
/// </summary>
[System.Serializable]
public class UserConfig
{
    public string link;
    public string id;
    public string username;
    public string displayname;
    public string viplevel;
    public string vippoint;
    public string phone;
}

[Serializable]
public class VersionSetting
{
    public string version;
    public string link;
}

/// <summary>
/// data lists RemoteSettings key names, not items; HandleRemoteUpdate resolves each name into
/// AssetBundleSettingItem entries.
/// </summary>
[Serializable]
public class AssetBundleLoadSetting
{
    public string link;
    public List<string> data;
}

[Serializable]
public class AssetBundleSetting
{
    public string link;
    public List<AssetBundleSettingItem> data;
}

/// <summary>
/// gid is searched by GetAssetItemByGameId and may be null; name is matched exactly by both
/// GetAssetItemByName methods.
/// </summary>
[Serializable]
public class AssetBundleSettingItem
{
    public List<int> gid;
    public int version;
    public string name;
}

/// <summary>
/// A default instance has every lock false, which is what the WaitServerSetting timeout installs.
/// </summary>
[Serializable]
public class LockSetting
{
    public string version;
    public bool lock_all;
    public bool lock_nap;
    public bool lock_doi;
}

/// <summary>
/// version and platform are searched as substrings by IsHaveMaintenance, so one string can list
/// several values or "all".
/// </summary>
[Serializable]
public class MaintenanceSetting
{
    public string version;
    public string platform;
    public string msg;
    public string link;
}

/// <summary>
/// The defaults come from the ServerSetting constructor; the "all_link" key replaces the whole
/// object at once.
/// </summary>
[Serializable]
public class AllLinkSetting
{
    public string support;
    public string chattaixiu;
    public string levent;
    public string news;
    public string server;
    public string slclose;
    public string slopen;
    public string domainot;
    public string domainslot;
}

#endregion
