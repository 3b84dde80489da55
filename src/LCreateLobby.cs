/*
 * Room dialog with two panels chosen by Init: one creates a room with a bet level, a password and
 * game option toggles, the other finds a room by number. Both buttons close the dialog and hand
 * the work to the LLobby layer. Create first checks that the user's coins cover ten times the
 * chosen bet.
 */
using UnityEngine;
using UnityEngine.UI;

public class LCreateLobby : UILayer
{
    [Space(20)]
    public GameObject gCreate;
    public InputField inputPassCreate;
    public Toggle toggleSolo;
    public Toggle toggleDice;
    public Toggle toggleHide;
    public Dropdown dMenu;

    [Space(20)]
    public GameObject gFind;
    public InputField inputRoomFind;
    public InputField inputPassFind;

    /// <summary>
    /// Configuration of the current game, read by Init to decide which option toggles appear.
    /// </summary>
    private GameClientData gameClientData;
    /// <summary>
    /// Room id given to Init. When not empty, the find panel is locked to that room.
    /// </summary>
    private string idPhong;

    #region ---------------**** BASE CLASS ****---------------
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }
    #endregion

    #region ---------------**** BUTTON LISTENER - TỔNG HỢP ****---------------
    public void ButtonFindClickListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LCreateLobby))
        {
            return;
        }

        // With a preset id the field holds "Phòng: " + id, so it is never empty here.
        if (string.IsNullOrEmpty(inputRoomFind.text))
        {
            NotifyController.Instance.Init("Vui lòng không được để trống 'Số phòng'!", NotifyController.TypeNotify.Error);
            return;
        }

        Close();
        // When the dialog was opened with an id, that id is used and the text field, which shows
        // "Phòng: " + id, is ignored. A field that is not a room number finds no room.
        int roomNumber;
        if (!int.TryParse(string.IsNullOrEmpty(idPhong) ? inputRoomFind.text : idPhong, out roomNumber))
        {
            LPopup.OpenPopup("THÔNG BÁO", "Không tìm được phòng " + inputRoomFind.text + ".", true);
            return;
        }
        UILayerController.Instance.GetLayer<LLobby>().FindAndJoinRoom(roomNumber, inputPassFind.text);
    }

    public void ButtonCreateClickListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LCreateLobby))
        {
            return;
        }

        // The bet is parsed back from the dropdown caption that Init filled with formatted bet
        // values.
        long betBig = Common.ConvertStringMoneyToNumber(dMenu.captionText.text);
        // A room needs at least ten times the bet. For example, a bet of 1000 requires 1000 * 10 =
        // 10000 coins, and the popup is told that amount.
        if (Database.Instance.UserInfo().coin < (betBig * 10))
        {
            LPopup.OpenPopupKhongDuTienToCreateRoom(betBig * 10);
            return;
        }

        Close();
        UILayerController.Instance.GetLayer<LLobby>().CreateAndJoinRoom(betBig, inputPassCreate.text, toggleSolo.isOn, toggleDice.isOn, toggleHide.isOn);
    }
    #endregion

    #region ---------------**** ACTION ****---------------
    public void Init(bool isCreate, string id)
    {
        // Init runs the current game's data before any toggle is configured, so it must be called
        // after the current game is set.
        gameClientData = Database.Instance.GetGameClientDataById(Database.Instance.currentGame);
        idPhong = id;

        if (isCreate)
        {
            gFind.SetActive(false);
            inputPassCreate.text = string.Empty;
            toggleSolo.gameObject.SetActive(gameClientData.roomSolo);
            toggleSolo.isOn = false;
            toggleDice.gameObject.SetActive(gameClientData.haveDice);
            // Dice defaults to on only for the three listed game codes, and to off elsewhere.
            toggleDice.isOn = Database.Instance.IsCurrentGame(ESGameCode.TienLenMienNam) || Database.Instance.IsCurrentGame(ESGameCode.TienLen123) || Database.Instance.IsCurrentGame(ESGameCode.Binh);
            toggleHide.gameObject.SetActive(gameClientData.haveHideCard);
            toggleHide.isOn = false;
            gCreate.SetActive(true);

            MGameData gameData = Database.Instance.gameData;
            dMenu.options.Clear();
            // Bet levels come only from the first entry of gameData.datas. An empty bet list makes
            // options[0] below throw.
            foreach (int bet in gameData.datas[0].bet)
            {
                dMenu.options.Add(new Dropdown.OptionData(Common.ConvertStringMoney((double)bet)));
            }
            // The caption is set directly, so the first bet level is what shows and what
            // ButtonCreateClickListener parses.
            dMenu.captionText.text = dMenu.options[0].text;
        }
        else
        {
            toggleSolo.isOn = false;
            toggleDice.isOn = false;
            toggleHide.isOn = false;
            gCreate.SetActive(false);
            // The field is locked when an id is given, so the preset room cannot be edited.
            inputRoomFind.enabled = string.IsNullOrEmpty(id);
            // With no id, the field is set to id itself, which is empty or null.
            inputRoomFind.text = !string.IsNullOrEmpty(id) ? "Phòng: " + id : id;
            inputPassFind.text = string.Empty;
            gFind.SetActive(true);
        }
    }
    #endregion

    public enum CreateLobbyType
    {
        Create,
        Find
    }
}
