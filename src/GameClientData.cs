using System;

/// <summary>
/// Client-side settings of one SmartFox game (Resources Data/GameClientDatas), found by id =
/// ESGameCode / slot id. The zone is prefixGameName + the grid of GetGameData, and created rooms
/// are named from the same prefix; groupId is the SmartFox room group the lobby lists, and
/// extensionId / extensionClassName the room extension a created room runs. The flags say which
/// room options the lobby and the create / filter popups offer.
/// </summary>
[Serializable]
public class GameClientData
{
    public int id;
    public string prefixGameName;
    public string groupId;
    public string extensionId;
    public string extensionClassName;
    public bool haveCreateRoom;
    public bool haveDice;
    public bool roomSolo;
    public bool haveHideCard;
}
