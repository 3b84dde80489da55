/// <summary>
/// Định nghĩa tên các Canvas dùng trong game
/// </summary>
public enum UILayerKey
{
    /// <summary>
    /// The values are implicit, so adding or reordering names shifts every later number. Unity
    /// stores serialized enum fields by number. None stays first so that 0 means no layer.
    /// </summary>
    None,
    LPopup,
    LLogin,
    LMainGame,
    LChangePass,
    LUserInfo,

    LUserPlayingInfo,

    LChat,

    LSamTest,

    LInviteGame,

    LGameOver,

    LWebView,

    LWebViewPC,

    LInviteLobby,

    LMail,

    LLobby,
    LFillterLobby,

    LPopupTop,
    LEvent,

    /// <summary>
    /// Mua thẻ Cà, mua gold
    /// </summary>
    LPurchaseInfo,
    
    /// <summary>
    /// Lịch sử đổi thưởng quà
    /// </summary>
    LPopUpDoiThuong,
    
    LTransferGO,
    LForgotPassword,
    LGameSam,
    LGameTLMN,
    LGameMauBinh,
    LGameXocDia,
    LGameBauCua,
    LGameTaiXiu,
    LGameLuckySpin,
    LGameCaoThap,
    LGameDaQuy,
    LGameMiniPoker,
    LGameDaoMo,
    LWhiteWin,
    LCreateLobby,
    LPlayerInGame,
    LHistoryLuckySpin,
    LTaiXiuStatistic,

    LTaiXiuGameInfo,
    
    LTaiXiuBetInfo,
    
    LJackPot,

    LInAppPurchase,
    LLoginFacebookPC,
    LGameSlot20LineType1,
    LSlotDaoVangType1,
    LSlotInfoType1,
    LSlotSelectLineType1,
    LSlotWinType1,
    LSlotPopupType1,
    LTopJackpot,
    LGameSlot25LineType2,
    LSlotDaoVangType2,
    LSlotInfoType2,
    LSlotPopupType2,
    LSlotRunBackground
}
