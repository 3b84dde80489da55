/*
 * A mini-game layer in which the player picks a stake, presses play to enter the hole, and then
 * opens cells one at a time. Each press and each cell click sends a request, and the reply comes
 * back through OnWebServiceResponse into GameController. GameController switches gameState between
 * OUT_HOLE and IN_HOLE and updates the board. The layer and its ButtonGameDaoMo cells share
 * currentButton and isDigging, so that only one dig is pending at a time and the reply lands on
 * the right cell. LoadEvent merges the shared top-jackpot data into the stake list and shows the
 * current stake's jackpot times any bonus multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LGameDaoMo : UILayer
{
    /// <summary>
    /// Indexed by result - 1 in ButtonGameDaoMo.LoadItem, so results 1 to 9 use sprites 0 to 8.
    /// </summary>
    public Sprite[] sprImg;
    MGameMiniData mData;
    /// <summary>
    /// Matched by index with resultOpen in ReloadLevel, so resultOpen needs an entry for each
    /// unopened cell.
    /// </summary>
    public List<ButtonGameDaoMo> btItems;
    public Button btPlay;
    public Toggle toggleAuto;
    public Transform transJackpot;
    public Text txtCount, txtCode, txtMoneyBet, txtMoneyAdd;
    public XOTextValueChange txtHu;
    public Text txtBonus;
    public GameObject gBonus;
    public Text txtStatus;
    public GameObject gStatus;
    public List<Button> imgButtonBet;
    public List<Text> txtButtonBet;
    /// <summary>
    /// Index 0 is an unselected stake, 1 the selected stake, 2 the play button outside the hole and
    /// 3 the play button inside it.
    /// </summary>
    public Sprite[] sprButton;
    /// <summary>
    /// Shared index into bet, imgButtonBet, txtButtonBet and mData.datas.
    /// </summary>
    int idxBet = 0;
    MGameDaoMoItem mGameData;
    /// <summary>
    /// Cell whose dig request is pending; the reply handlers fill or reset it and then set this
    /// back to null.
    /// </summary>
    public ButtonGameDaoMo currentButton;
    public GameState gameState;
    /// <summary>
    /// Filled only on the first Init, because later calls find the list non-empty and keep it.
    /// </summary>
    List<int> bet = new List<int>();
    /// <summary>
    /// True from a cell click until its reply arrives, and while true every other cell click only
    /// shows a status message.
    /// </summary>
    public bool isDigging;
    Jackpot jackPot;

    /// <summary>
    /// Jackpot display multiplier, 1 when no bonus is active.
    /// </summary>
    int multiXHu;

    /// <summary>
    /// Subscribes while shown and HideLayer unsubscribes, so replies are handled only while the
    /// layer is visible.
    /// </summary>
    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    public void ButtonDaoMoClickListener()
    {
        // The second argument is the cast game state, 1 outside the hole and 2 inside it. Play
        // stays disabled until a reply re-enables it.
        SendRequest.SendDaoMoRequest(bet[idxBet], (int)gameState);
        btPlay.interactable = false;
    }

    public void ButtonDaoMoBetClickListener()
    {
        isDigging = true;
        // A second argument of 0 marks a cell dig rather than a play-button press.
        SendRequest.SendDaoMoRequest(bet[idxBet], 0);
    }

    public void ButtonBetClickListener(int idx)
    {
        idxBet = idx;
        SelectButton();
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        ((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(ESGameCode.DaoMo);
    }

    public void ButtonRankClickListener()
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendRankMiniGame(ESGameCode.DaoMo, WebServiceCode.Code.GetRankDaoMo);
    }

    public void ButtonTutClickListener()
    {
        Common.ShowWebView("http://play.example/vi/Home/GuideGame/6", "TRUY TÌM KHO BÁU");
    }

    public void ButtonCloseClickListener()
    {
        // Closing is refused while inside the hole.
        if (gameState == GameState.IN_HOLE)
        {
            LPopup.OpenPopupTop("THÔNG BÁO", "Vui lòng ra hang trước khi đóng!");
            return;
        }
        Close();
    }

    public void ToggleClickListner()
    {
        NotifyController.Instance.Init("Tính năng này đang cập nhập", NotifyController.TypeNotify.Normal);
        // The toggle is always switched back off.
        toggleAuto.isOn = false;
    }

    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.DaoMoGame:
                if (status == WebServiceStatus.Status.OK)
                {
                    mGameData = JsonUtility.FromJson<MGameDaoMoItem>(data);
                    GameController();
                }
                else
                {
                    // On a failed request in the hole, the pending cell and the play button are
                    // made clickable again so they can be retried. Outside the hole, the whole
                    // board resets.
                    if (gameState == GameState.IN_HOLE)
                    {
                        isDigging = false;
                        btPlay.interactable = true;
                        if (currentButton != null)
                        {
                            currentButton.ReLoad(true);
                            currentButton = null;
                        }
                    }
                    else
                    {
                        ReloadGame();
                    }
                }
                break;
            case WebServiceCode.Code.GetTopJackpot:
                // A refreshed top-jackpot list updates the displayed jackpot.
                if (status == WebServiceStatus.Status.OK)
                {
                    LoadEvent();

                }
                break;
        }
    }

    /// <summary>
    /// ReloadGame runs first, so every Init starts outside the hole with cells locked. The starting
    /// stake is the middle one: 5 stakes give idxBet 2, and 4 stakes also give 2. Slots past the
    /// stake count are hidden. The loop indexes imgButtonBet up to txtButtonBet.Count, so both
    /// lists need the same length.
    /// </summary>
    public void Init(MGameMiniData mData)
    {
        this.mData = mData;
        ReloadGame();
        if (bet == null || bet.Count <= 0)
        {
            for (int i = 0; i < mData.datas.Count; i++)
            {
                bet.Add(mData.datas[i].money_bet);
            }
            int count = bet.Count;

            for (int i = 0; i < txtButtonBet.Count; i++)
            {
                if (i < count)
                {
                    imgButtonBet[i].gameObject.SetActive(true);
                    txtButtonBet[i].text = Common.ConvertSubMoneyString(double.Parse(bet[i].ToString()), 3);
                }
                else
                {
                    imgButtonBet[i].gameObject.SetActive(false);
                }
            }
            idxBet = (int)(Math.Floor((double)count / 2));
        }
        SelectButton();
        LoadEvent();
    }

    /// <summary>
    /// Highlights the chosen stake and reruns LoadEvent so the jackpot and bonus follow the new
    /// stake.
    /// </summary>
    void SelectButton()
    {
        imgButtonBet.ForEach(a => { a.image.sprite = sprButton[0]; });
        imgButtonBet[idxBet].image.sprite = sprButton[1];
        txtButtonBet.ForEach(a => { a.color = Color.black; });
        txtButtonBet[idxBet].color = Color.white;
        LoadEvent();
    }

    /// <summary>
    /// Result 0 means a state change, 1 to 9 means a cell revealed an item, and anything else is an
    /// error message. A result of 0 received while already in the hole ends the level through
    /// ReloadLevel.
    /// </summary>
    void GameController()
    {
        switch (mGameData.result)
        {
            case 0:
                if (gameState == GameState.OUT_HOLE)
                {
                    gameState = GameState.IN_HOLE;
                    // Entering the hole switches the play button to sprite 3, unlocks every cell
                    // and locks the stake buttons.
                    btPlay.image.sprite = sprButton[3];
                    btPlay.interactable = true;
                    ShowStatus(mGameData.msg);
                    txtCount.text = "Số lượt còn:\n" + Common.SetSizeString(mGameData.soLuotCon.ToString(), 50);
                    txtCode.text = "#" + mGameData.gameId;
                    txtMoneyAdd.text = "Tiền thắng: " + mGameData.totalMoneyAdd;
                    txtMoneyBet.text = "Tiền đặt: " + mGameData.totalMoneyBet;
                    btItems.ForEach(a => { a.ReLoad(true); });
                    imgButtonBet.ForEach(a => { a.enabled = false; });
                }
                else
                {
                    ReloadLevel();
                }


                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:

                // The item is shown on the cell stored by ButtonGameDaoMo.ButtonClickListener, so
                // that cell must be set before the reply.
                currentButton.LoadItem(mGameData.result);
                currentButton = null;
                Database.Instance.UpdateUserCoin(mGameData.GetUserMoney());
                ShowStatus(mGameData.msg);
                txtCount.text = "Số lượt còn:\n" + Common.SetSizeString(mGameData.soLuotCon.ToString(), 50);
                txtMoneyAdd.text = "Tiền thắng: " + mGameData.totalMoneyAdd;
                txtMoneyBet.text = "Tiền đặt: " + mGameData.totalMoneyBet;

                // A non-empty resultOpen ends the level and reveals the remaining cells.
                if (mGameData.resultOpen != null && mGameData.resultOpen.Count > 0)
                {
                    ReloadLevel();
                }
                // Jackpot and big win each create their own effect, and jackPot keeps the last one
                // created.
                if (mGameData.is_jackpot)
                {
                    jackPot = Jackpot.Create(transJackpot);
                    jackPot.InitJackPot(mGameData.moneyAdd, canvas.sortingOrder);
                }
                if (mGameData.is_bigwin)
                {
                    jackPot = Jackpot.Create(transJackpot);
                    jackPot.InitBigWin(mGameData.moneyAdd, canvas.sortingOrder);
                }
                isDigging = false;
                break;
            // Any other result shows the message and makes the pending cell and the play button
            // clickable again.
            default:
                ShowStatus(mGameData.msg);
                isDigging = false;
                btPlay.interactable = true;
                if (currentButton != null)
                {
                    currentButton.ReLoad(true);
                    currentButton = null;
                }
                break;
        }
    }

    /// <summary>
    /// Each cell's Init calls ReLoad(false), so cells stay unclickable until a result 0 enters the
    /// hole. gameState is set to OUT_HOLE just before, so the play button takes sprButton[2].
    /// </summary>
    void ReloadGame()
    {
        isDigging = false;
        gameState = GameState.OUT_HOLE;
        btItems.ForEach(a => { a.Init(this); });
        txtCount.text = "Số lượt còn:\n" + Common.SetSizeString("0", 50);
        txtCode.text = "#000000000";
        txtMoneyAdd.text = "Tiền thắng: 0";
        txtMoneyBet.text = "Tiền đặt: 0";
        btPlay.image.sprite = sprButton[(gameState == GameState.OUT_HOLE) ? 2 : 3];
        btPlay.interactable = true;
        currentButton = null;
        imgButtonBet.ForEach(a => { a.enabled = true; });
    }

    /// <summary>
    /// Leaves the hole after a level ends and locks every cell. Cells the player did not open show
    /// their resultOpen item with colour index 1, while dug cells keep colour 0. The stake buttons
    /// unlock again.
    /// </summary>
    void ReloadLevel()
    {
        isDigging = false;
        gameState = GameState.OUT_HOLE;
        btPlay.image.sprite = sprButton[2];
        btPlay.interactable = true;
        ShowStatus(mGameData.msg);
        for (int i = 0; i < btItems.Count; i++)
        {
            btItems[i].btItem.interactable = false;
            if (!btItems[i].isOpen)
            {
                btItems[i].LoadItem(mGameData.resultOpen[i], 1);
            }
        }
        imgButtonBet.ForEach(a => { a.enabled = true; });
        currentButton = null;
    }

    public void ShowStatus(string msg)
    {
        txtStatus.text = msg;
        gStatus.SetActive(true);
    }

    /// <summary>
    /// Reads the shared top-jackpot list for game id 6 and matches each entry to a stake index by
    /// RoomBet, writing its Amount into mData.datas. Only the entry for the current stake sets the
    /// multiplier. For example, an entry with Multiple 2 shows "X2", and the display becomes Amount
    /// × 2.
    /// </summary>
    public void LoadEvent()
    {
        WSTopJackpot dataTop = MenuTopJackpot.Instance.top;
        if (dataTop != null && dataTop.data != null)
        {
            List<WSTopJackpotItem> data = dataTop.GetDataByIdGame((int)ESCategory.TableGames, 6);
            WSTopJackpotItem itemMultip = null;
            foreach (var itemData in data)
            {
                int idx = bet.IndexOf(itemData.RoomBet);
                if (idx >= 0)
                {
                    mData.datas[idx].jackpot = itemData.Amount;
                    if (idx == idxBet)
                    {
                        itemMultip = itemData;
                    }
                }
            }
            if (itemMultip != null && itemMultip.Multiple > 1)
            {
                // Labels are rewritten only when the bonus is hidden or the multiplier changed.
                if (!gBonus.activeSelf || multiXHu != itemMultip.Multiple)
                {
                    multiXHu = itemMultip.Multiple;
                    gBonus.SetActive(true);
                    txtBonus.gameObject.SetActive(true);
                    txtBonus.text = "X" + itemMultip.Multiple;
                }
                UpdateJackpot();
                return;
            }
        }

        // No data, no matching entry or a multiple of 1 all clear the bonus and return the
        // multiplier to 1.
        multiXHu = 1;
        gBonus.SetActive(false);
        txtBonus.gameObject.SetActive(false);
        UpdateJackpot();
    }
    public void UpdateJackpot()
    {
        txtHu.UpdateNumber(mData.datas[idxBet].jackpot * multiXHu);
    }

    /// <summary>
    /// The numeric values are sent to the server by ButtonDaoMoClickListener.
    /// </summary>
    public enum GameState
    {
        OUT_HOLE = 1,
        IN_HOLE = 2
    }
}

/// <summary>
/// One diggable cell that reports its clicks to the owning LGameDaoMo.
/// </summary>
public class ButtonGameDaoMo : MonoBehaviour
{
    private LGameDaoMo layer;
    public Animator anim;
    public Image imgIcon;
    public Button btItem;
    public int id;
    /// <summary>
    /// Set once an item is shown, and repeated clicks on an open cell do nothing.
    /// </summary>
    public bool isOpen;
    /// <summary>
    /// Index 0 tints items the player dug and index 1 tints items revealed when a level ends.
    /// </summary>
    public Color[] color;

    public void Init(LGameDaoMo layer)
    {
        this.layer = layer;
        ReLoad(false);
    }

    /// <summary>
    /// Starts the digging animation by clearing "isDone" and locks the cell while the request is
    /// pending.
    /// </summary>
    public void Load()
    {
        btItem.interactable = false;
        anim.SetBool("isDone", false);
    }

    /// <summary>
    /// id is the 1-based result, for example 3 shows sprImg[2].
    /// </summary>
    public void LoadItem(int id, int idxColor = 0)
    {
        isOpen = true;
        anim.SetBool("isDone", true);
        imgIcon.color = color[idxColor];
        imgIcon.sprite = layer.sprImg[id - 1];
        imgIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the cell back to closed, hides its icon and sets whether it can be clicked.
    /// </summary>
    public void ReLoad(bool interactable)
    {
        btItem.interactable = interactable;
        isOpen = false;
        anim.SetBool("isDone", true);
        imgIcon.gameObject.SetActive(false);
    }

    public void ButtonClickListener()
    {
        if (isOpen)
        {
            return;
        }
        if (layer.isDigging)
        {
            layer.ShowStatus("Vui lòng đợi đào xong ô đất");
            return;
        }
        // The cell is locked and stored as currentButton before the request goes out, so the reply
        // handler finds it.
        Load();
        layer.currentButton = this;
        layer.ButtonDaoMoBetClickListener();
    }
}
