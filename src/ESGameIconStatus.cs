/// <summary>
/// Trang thai ban game (game icon)
/// </summary>
public enum ESGameIconStatus
{
    /// <summary>
    /// New is 0, so an unset status reads as New.
    /// </summary>
    New = 0,
    /// <summary>
    /// Bảo trì
    /// </summary>
    Maintain = 1,
    /// <summary>
    /// Hot
    /// </summary>
    Hot = 2,
    /// <summary>
    /// Sắp ra mắt
    /// </summary>
    ComingSoon = 3,
    /// <summary>
    /// Bình thường
    /// </summary>
    Normal = 4,
    /// <summary>
    /// Test
    /// </summary>
    Test = 5
}
