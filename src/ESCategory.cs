/// <summary>
/// Category of a game tile (MGameInfo.CateId). MiniGames tiles open a SmartFox lobby through
/// GetGameData, Slots tiles a slot layer or a web slot, TableGames tiles a mini game by id + 100
/// (ESTableGame). The numbers are the server's: top jackpots are matched on
/// Common.LinkGameId(CateId, Id), with 3 for slots and 7 for the mini games.
/// </summary>
public enum ESCategory
{
    MiniGames = 1,
    Slots = 3,
    TableGames = 7
}
