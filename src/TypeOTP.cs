/// <summary>
/// Mục đích sử dụng mã OTP
/// </summary>
public enum TypeOTP
{
    VerifyPhoneNumber = 0,
    Safe = 1,
    Widthdrawl = 2,
    VerifyEmail = 3,
    Agent = 4,
    ChangePassword = 5,
    TransferGo = 6,
    ChangePass = 7,
    ForgotPass = 8,
    TransferGoToUser = 9,
    /// <summary>
    /// 10 is skipped here, so RegisterSecurity is 11.
    /// </summary>
    RegisterSecurity = 11
}
