/*
 * Shows one row of the lobby room list. Load stores the item and looks up the current game's
 * config, then LoadData formats the row according to the game code. A tap passes this row to the
 * lobby's SelectRoom, which reads data, so the row must have been loaded first. Card games and
 * dice-style games differ in how a full room is detected and in which fields are shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILLobby : MonoBehaviour
{
    public Text txtId;
    public Text txtRule;
    public Text txtPrice;
    public Text txtPlayer;
    public Text txtName;
    public Button btLobby;
    public GameObject gLock;
    public GameObject gGD;//gameGD

    public ESRoom data;
    public GameClientData game;
    object obj;
    #region FUNCTION
    void Load(object obj)
    {
        this.obj = obj;
        game = Database.Instance.GetGameClientDataById(Database.Instance.currentGame);
        LoadData(obj);
    }

    public void ButtonJoinRoomClickListener()
    {
        // SelectRoom reads data.room and data.esRoomDetail from this row.
        UILayerController.Instance.GetLayer<LLobby>().SelectRoom(this);
    }

    void LoadData(object obj)
    {
        // A game code outside both lists leaves the row as it was.
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.SamLoc:
            case (int)ESGameCode.TienLenMienNam:
            case (int)ESGameCode.TienLen123:
            case (int)ESGameCode.Binh:
                LoadUILobbyGameCard(obj);
                break;
            case (int)ESGameCode.XocDiaChuong:
            case (int)ESGameCode.BauCuaCa:
                LoadUILobbyGameXocDia(obj);
                break;
        }
    }

    void LoadUILobbyGameCard(object obj)
    {
        data = (ESRoom)obj;
        bool isActiveMaxUser = true;
        // The row is enabled only when the room is below its player limit and not locked; 3/4
        // unlocked is white and tappable, while 4/4, or 3/4 locked, is gray and disabled.
        if (data.room.UserCount < data.GetMaxPlayer())
        {
            if (data.esRoomDetail.isLock)
            {
                isActiveMaxUser = false;
            }
        }
        else
        {
            isActiveMaxUser = false;
        }
        btLobby.enabled = isActiveMaxUser;
        txtId.text = Common.FillColorString("p." + data.room.Id, isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtRule.text = Common.FillColorString(data.esRoomDetail.GetRule(), isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        // The price is the room bet, abbreviated with 3 as the second argument.
        txtPrice.text = Common.FillColorString(Common.ConvertSubMoneyString(data.esRoomDetail.roomBet, 3), isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtName.text = Common.FillColorString(data.esRoomDetail.roomName, isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtPlayer.text = Common.FillColorString(data.room.UserCount + "/" + data.GetMaxPlayer(), isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        // The lock icon shows if either the server room or its detail reports a password.
        gLock.SetActive(data.room.IsPasswordProtected || data.esRoomDetail.hassPass);
        gGD.SetActive(data.esRoomDetail.isGiaiDau);
    }

    void LoadUILobbyGameXocDia(object obj)
    {
        data = (ESRoom)obj;
        bool isActiveMaxUser = true;
        // Dice-style rows use the room's MaxUsers and ignore the lock flag; a room at 8/8 is
        // grayed out and disabled.
        if (data.room.UserCount >= data.room.MaxUsers)
        {
            isActiveMaxUser = false;
        }
        btLobby.enabled = isActiveMaxUser;
        txtId.text = Common.FillColorString("p." + data.room.Id, isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtRule.text = Common.FillColorString(Database.Instance.IsCurrentGame(ESGameCode.BauCuaCa) ? "Bầu cua" : "Xóc đĩa", isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        // The price is shown as a range from the minimum to the maximum bet.
        txtPrice.text = Common.FillColorString(Common.ConvertSubMoneyString(data.esRoomDetail.minBet, 3) + " - " + Common.ConvertSubMoneyString(data.esRoomDetail.maxBet, 3), isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtName.text = Common.FillColorString(data.esRoomDetail.roomName, isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        txtPlayer.text = Common.FillColorString(data.room.UserCount + "/" + data.room.MaxUsers, isActiveMaxUser ? Common.HEX_WHITE : Common.HEX_GRAY);
        // Both icons are always hidden for these games.
        gLock.SetActive(false);
        gGD.SetActive(false);
    }
    #endregion
}
