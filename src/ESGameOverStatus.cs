/// <summary>
/// Trạng thái khi ván chơi kết thúc
/// </summary>
public enum ESGameOverStatus
{
    /// <summary>
    /// Thắng thường
    /// </summary>
    NORMAL = 0,

    /// <summary>
    /// Thắng đặc biệt
    /// </summary>
    SPECIAL = 1,

    /// <summary>
    /// Thắng trắng
    /// </summary>
    WHITE_WIN = 2
}
