/*
 * Declares the shape of the API configuration reply, which is two lists of integer-keyed strings,
 * and the enum of operation codes that the request helpers pass to WebServiceController.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WebServiceApiConfig
{
    public List<WebServiceApiConfigItem> api;
    public List<WebServiceApiConfigItem> message;
}

[Serializable]
public class WebServiceApiConfigItem
{
    /// <summary>
    /// The api and message lists both use this same key and value pair.
    /// </summary>
    public int key;
    public string value;
}

public class WebServiceCode
{
    /// <summary>
    /// Members count up from Error = 0 in declaration order, so CheckAPI is 1 and SignIn is 2.
    /// Inserting or moving a member renumbers every later one, which matters wherever these numbers
    /// are stored or compared.
    /// </summary>
    public enum Code
    {
        Error = 0,
        CheckAPI,
        SignIn,
        SignUp,
        GetMail,
        GetMailNoti,
        ChangePass,
        Purchase,
        GetListReward,
        TransReward,
        GetUserMobile,
        ForgotPass,
        OTPForgotPass,
        GetNotify,
        ReadMail,
        FacebookLogin,
        GetGameData,
        LuckySpin,
        GetDaiLy,
        ChangeAvatar,
        MiniPokerGame,
        DaQuyGame,
        DaoMoGame,
        GameCaoThap,
        GetAllTypeCard,
        GetOTP,
        FindAgent,
        FindUser,
        TransferGO,
        TransferGOToUser,
        UpdatePhone,
        VerifyPhone,
        Safe,
        HistoryPurchase,
        HistoryReward,
        HistoryTransferGo,
        HistoryGame,
        HistoryTransferMoney,
        GetVipInfo,
        ChangeName,
        AppPurchase,
		GetUserWallets,
		FundTransfer,
		TwoFactorSignIn,
		SecurityLogin,
		GetInfoGameMiniPoker,
		GetInfoGameCaoThap,
		GetInfoGameLuckySpin,
		GetInfoGameDaQuy,
		GetInfoGameDaoMo,
		GetHistoryMiniPoker,
		GetHistoryCaoThap,
		GetHistoryDaQuy,
		GetHistoryVQMM,
		GetHistorySlotVoLam,
		GetHistoryDaoMo,
		GetRankMiniPoker,
		GetRankCaoThap,
		GetRankVQMM,
		GetRankTaiXiu,
		GetRankDaQuy,
		GetRankDaoMo,
		GetTopJackpotSlot,
		GetLogSlot,
		GetCurrentMoney,
		GetTaiXiuCountDown,
		GetTaiXiuYourBid,
		GetTaiXiuHistory,
		BetTaiXiuTai,
		BetTaiXiuXiu,
		GetTaiXiuResult,
		GetTaiXiuStatistic,
		GetTaiXiuDetail,
		GetTaiXiuMyHistory,
        GetTaiXiuEvent,
        GetTopJackpot,
		GetUrlGame,
		GetGameList,

        CheckNapCard,
        CheckDoiThuong,
        GetListGameLock,
        UpdateGameLock,
        GetAllTopJackpot,
        CheckEvent,

        /// <summary>
        /// SendRequest uses these New variants for wallets, the game list and game URLs rather than
        /// the older members above.
        /// </summary>
        GetUserWalletsNew,
        GetGameListNew,
        GetUrlGameNew,

        /// <summary>
        /// In SendRequest, the two CheckRules codes and the two List codes go out as GETs, while
        /// GetBankReceiver, DepositBank and WithdrawalProcess are posted with a request body.
        /// </summary>
        ListDepositBank,
        ListWithdrawalBank,
        GetBankReceiver,
        CheckRulesDepositBank,
        CheckRulesWithdrawalBank,
        DepositBank,
        WithdrawalProcess
    }
}
