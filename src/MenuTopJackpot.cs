/*
 * Shows a slide-out panel of top jackpots filtered by bet tier. Show subscribes to web service
 * responses and starts a loop that requests the list every timeReload seconds. Each response
 * replaces top, selects the first tier if none is chosen yet, refreshes the panel when it is open
 * and passes the data to the main game layer. Tabs set the tier, LoadTop fills a pooled list of
 * rows from it, and clicking a row opens that game either through MenuMiniGame or by a game data
 * request. Close stops the loop and removes the subscription.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class MenuTopJackpot : MonoBehaviour
{
    public Animator anim;
    public GameObject menuItem;
    public GameObject gContent;
    public GameObject gTabSelected;
    public GameObject gItemPrefab;
    public GameObject gItemContent;

    public List<UIMenuTopJackpot> uiItems;
    public List<Button> btTabs;

    /// <summary>
    /// Seconds between jackpot requests; the first request is sent immediately when Show starts the
    /// loop.
    /// </summary>
    public float timeReload;

    public bool isOpen;
    private bool isRunning;

    [HideInInspector]
    public WSTopJackpot top;
    /// <summary>
    /// Rows currently displayed, in the order ButtonGameClickListener indexes them.
    /// </summary>
    private List<WSTopJackpotItem> data;
    /// <summary>
    /// Zero until a tab is chosen; the first OK response selects the 100 tier.
    /// </summary>
    private int currentBet;
    private LMainGame lMainGame;

    private static MenuTopJackpot instance;
    public static MenuTopJackpot Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<MenuTopJackpot>();
            }
            return instance;
        }
    }

    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Screens wider than 1.9, for example 2340 by 1080 at about 2.17, make the canvas scale by
        // height instead of width.
        float ratio = (float)Screen.width / Screen.height;
        if (ratio > 1.9f)
        {
            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
            canvasScaler.matchWidthOrHeight = 1f;
        }
    }

    //button mở menu
    public void ButtonOpenMenu() {
        // The panel never opens without jackpot data; this check comes before isRunning, so the
        // popup is shown even during an animation.
        if (top == null || top.data == null || top.data.Count <= 0) {
            LPopup.OpenPopup("Thông báo", "Không có dữ liệu Jackpot.", true);
            return;
        }

        if (isRunning) {
            return;
        }

        isRunning = true;
        anim.SetTrigger(isOpen ? "Close" : "Open");

        // Rows are rebuilt only when opening, using the tier chosen earlier.
        if (!isOpen) {
            LoadTop(currentBet);
        }
    }

    //click game có banghi điểm
    public void ButtonGameClickListener(int index) {
        ESGameCode gameCode = ESGameCode.None;
        // Types 1, 3 and 4 hand off to the mini game menu; 1003, 1006 and 1013 map to card games;
        // any other type does nothing.
        switch (data[index].GameType) {
            case 1:
                MenuMiniGame.Instance.ButtonGameVQMM();
                break;
            case 3:
                MenuMiniGame.Instance.ButtonGame777();
                break;
            case 4:
                MenuMiniGame.Instance.ButtonGamePocker();
                break;

            case 1003:
                gameCode = ESGameCode.TienLenMienNam;
                break;
            case 1006:
                gameCode = ESGameCode.Binh;
                break;
            case 1013:
                gameCode = ESGameCode.XocDiaChuong;
                break;
        }

        // A card game is requested only when no game is current, and it is recorded as current
        // before the request is sent.
        if (Database.Instance.IsCurrentGame(ESGameCode.None) && gameCode != ESGameCode.None) {
            Database.Instance.currentGame = (int)gameCode;
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameData((int)gameCode);
        }
    }

    //click tab mức cược
    public void ButtonTabClickListener(int index) {
        // Moves the highlight under the chosen tab and places it behind the tab's own graphics.
        gTabSelected.transform.SetParent(btTabs[index].transform);
        gTabSelected.transform.localPosition = Vector3.zero;
        gTabSelected.transform.SetAsFirstSibling();
        // Indices 0 to 2 map to 100, 1000 and 10000; any other index keeps the previous bet.
        switch (index) {
            case 0:
                currentBet = 100;
                break;
            case 1:
                currentBet = 1000;
                break;
            case 2:
                currentBet = 10000;
                break;
        }

        if (isOpen) {
            LoadTop(currentBet);
        }
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData) {
        switch (code) {
            case WebServiceCode.Code.GetTopJackpot:
                if (status == WebServiceStatus.Status.OK) {
                    // Null values are replaced with -1 before parsing; text that only contains
                    // "null" is left as it is.
                    top = JsonUtility.FromJson<WSTopJackpot>(Common.ConvertJsonDatas("data", data.Replace(":null", ":-1")));
                    if (currentBet <= 0) {
                        ButtonTabClickListener(0);
                    }

                    if (isOpen) {
                        LoadTop(currentBet);
                    }

                    // The main game layer is looked up once and cached until Hide clears it.
                    if (lMainGame == null) {
                        lMainGame = UILayerController.Instance.GetLayer<LMainGame>();
                    }

                    if (lMainGame != null) {
                        lMainGame.LoadJackPotItemGame(top);
                    }
                }
                break;
        }
    }

    //mở xong chạy animation
    public void OnOpenDone() {
        isRunning = false;
        isOpen = true;
    }

    //đóng xong chạy animation
    public void OnCloseDone() {
        isRunning = false;
        isOpen = false;
    }

    //show menu
    public void Show() {
        menuItem.SetActive(true);
        gContent.SetActive(false);
        isOpen = false;

        // Pairs with the removal in Close.
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse; ;
        StartCoroutine(WaitToGetTopJackpot());
    }

    //hide phần top jackpot và tiền nhận thưởng
    public void Hide() {
        if (isOpen) {
            anim.SetTrigger("Close");
        }
        isOpen = false;
        lMainGame = null;
        menuItem.SetActive(false);
        gContent.SetActive(false);
    }

    //reshow khi tắt app bật lại
    public void ReShow() {
        menuItem.SetActive(true);
        gContent.SetActive(false);
        isOpen = false;
    }

    //disconnect
    public void Close() {
        StopAllCoroutines();

        Hide();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    //lấy về top tương ứng mức cược
    public void LoadTop(int bet) {
        // Rows are pooled: all are hidden, new ones are created only when the data outgrows the
        // list, and none are ever removed; top must already be set.
        uiItems.ForEach(a => a.gameObject.SetActive(false));
        data = top.GetDataByBet(bet);
        for (int i = 0; i < data.Count; i++) {
            if (uiItems.Count <= i) {
                GameObject gObj = Common.CreateGameObject(gItemPrefab, gItemContent);
                gObj.SetActive(false);
                uiItems.Add(gObj.GetComponent<UIMenuTopJackpot>());
            }

            WSTopJackpotItem item = data[i];
            Sprite sprIcon = null;
            if (AssetGameController.Instance != null) {
                // Without an AssetGameController the icon stays null.
                sprIcon = AssetGameController.Instance.GetIconGameById(item.GameType);
            }

            uiItems[i].gameObject.SetActive(true);
            uiItems[i].Init(sprIcon, item);
        }
    }

    private IEnumerator WaitToGetTopJackpot() {
        while (true) {
            SendRequest.SendGetTopJackpot();
            yield return new WaitForSeconds(timeReload);
        }
    }
}
