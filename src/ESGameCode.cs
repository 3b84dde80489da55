/// <summary>
/// Mã game ( gameCode ) dùng trong các lần trao đổi dữ liệu giữa Client và Server
/// </summary>
public enum ESGameCode
{

/// <summary>
    /// 0. None
    /// </summary>
    None = 0,
    /// <summary>
    /// 1. Tất cả (Lobby)
    /// </summary>
    All = 1,

    /// <summary>
    /// 3. Tiến Lên Miền Nam
    /// </summary>
    TienLenMienNam = 3,

    /// <summary>
    /// 6. Binh
    /// </summary>
    Binh = 6,
    /// <summary>
    /// 13. Xóc Đĩa Chương
    /// </summary>
    XocDiaChuong = 13,
    /// <summary>
    /// 15. Tiến lên Rừng Miền Nam
    /// </summary>
    TienLen123 = 15,
    /// <summary>
    /// 16. Xâm Lốc
    /// </summary>
    SamLoc = 16,
    /// <summary>
    /// 18. Bầu Cua Cá
    /// </summary>
    BauCuaCa = 18,
    /// <summary>
    /// Codes are exchanged with the server, so each number must stay as is. Gaps are expected, and
    /// codes from 101 up are listed after the table games.
    /// </summary>
    LuckySpin = 101,
    /// <summary>
    /// 102. Tài Xỉu
    /// </summary>
    TaiXiu = 102,
    UpAndDown = 103,
    /// <summary>
    /// 104. Mini Poker
    /// </summary>
    MiniPoker = 104,
    DaQuy = 105,
    /// <summary>
    /// 106. Dao Mo
    /// </summary>
    DaoMo = 106
}
