/// <summary>
/// Loại các chi bài khi xếp bài
/// </summary>
public enum TypeCards
{
    /// <summary>
    /// None is 0, the default of an unassigned field, and means no hand type.
    /// </summary>
    None = 0,
    /// <summary>
    /// Mậu thầu
    /// </summary>
    Coc = 1,
    /// <summary>
    /// Đôi
    /// </summary>
    Doi = 2,
    /// <summary>
    /// Sám cô
    /// </summary>
    SamCo = 3,
    /// <summary>
    /// Tứ quý
    /// </summary>
    TuQuy = 4,
    /// <summary>
    /// Ba đôi thông
    /// </summary>
    BaDoiThong = 5,
    /// <summary>
    /// Bốn đôi thông
    /// </summary>
    BonDoiThong = 6,
    /// <summary>
    /// Sảnh rồng
    /// </summary>
    Sanh = 7
}
