/// <summary>
/// Mini games opened from a TableGames tile: tile id + 100, the same numbers as ESGameCode
/// (VQMM = LuckySpin, Slot = the 777 Cao Thap, Bong = Dao Mo).
/// </summary>
public enum ESTableGame
{
    VQMM = 101,
    TaiXiu = 102,
    Slot = 103,
    Poker = 104,
    DaQuy = 105,
    Bong = 106
}
