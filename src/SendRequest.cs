/*
 * Builds one request per web-service operation and hands it to the shared
 * WebServiceController.Instance. Most POST helpers copy their arguments into a typed request
 * object and pass it with a WebServiceCode.Code and a true or false flag. GET helpers pass only
 * the code and the flag, so any parameters are first written into the controller's idGame or
 * dataGame fields. Those fields live on the singleton and nothing here clears them, so each keeps
 * the last value written until another helper overwrites it. Money amounts passed as double are
 * turned into strings with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SendRequest
{
    public static void SendGetAPIConfigRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckAPI, false);
    }

    /// <summary>
    /// Arguments map one to one onto the request fields; nothing is trimmed or checked here, so
    /// empty strings go out as they are.
    /// </summary>
    public static void SendSignInRequest(string username, string pass, string capcha)
    {
        SSignInRequest request = new SSignInRequest {
            UserName = username,
            Password = pass,
            Captcha = capcha
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.SignIn, request, true);
    }

    /// <summary>
    /// rePass goes out as ConfirmPassword without being compared with pass in this method.
    /// </summary>
    public static void SendSignUpRequest(string account, string pass, string rePass)
    {
        SSignUpRequest request = new SSignUpRequest {
            Username = account,
            Password = pass,
            ConfirmPassword = rePass
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.SignUp, request, true);
    }

    /// <summary>
    /// Generic path for callers that build their own BaseRequest: the chosen code and object go
    /// straight through, always with the flag set to true.
    /// </summary>
    public static void SendBaseRequest(WebServiceCode.Code code, BaseRequest request)
    {
        WebServiceController.Instance.SendPostRequest(code, request, true);
    }

    /// <summary>
    /// The body carries only the platform string from Common.GetPlatform.
    /// </summary>
    public static void SendGetUserInfoMobileRequest()
    {
        SGetUserInfoRequest request = new SGetUserInfoRequest {
            platform = Common.GetPlatform()
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.GetUserMobile, request, true);
    }

    /// <summary>
    /// As with sign-up, rePass is not compared with newPass here; the otp travels in the same body
    /// as the three passwords.
    /// </summary>
    public static void SendChangePassRequest(string oldPass, string newPass, string rePass, string otp)
    {
        SChangePassRequest request = new SChangePassRequest {
            OldPassword = oldPass,
            NewPassword = newPass,
            ConfirmPassword = rePass,
            Otp =otp
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ChangePass, request, true);
    }

    /// <summary>
    /// The parameter order (seri, code, card_type) differs from the order the fields are filled in,
    /// so call sites must pass the serial first and the card type last.
    /// </summary>
    public static void SendPurchaseRequest(string seri, string code, string card_type)
    {
        SCardRequest request = new SCardRequest {
            MobileCardTelco = card_type,
            MobileCardPinCode = code,
            MobileCardSeriCode = seri
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.Purchase, request, true);
    }

    /// <summary>
    /// Posts to the same Purchase code as SendPurchaseRequest, but with a different request type
    /// that carries only the agent code.
    /// </summary>
    public static void SendCardXORequest(string agent_code)
    {
        SCardXORequest request = new SCardXORequest {
            agent_code = agent_code
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.Purchase, request, true);
    }

    /// <summary>
    /// Also uses the Purchase code, with the gift code in goldcode_seri; unlike the two card
    /// helpers above, it passes false as the flag.
    /// </summary>
    public static void SendGiftCodeRequest(string code)
    {
        SGiftCodeRequest request = new SGiftCodeRequest {
            goldcode_seri = code
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.Purchase, request, false);
    }

    public static void SendGetListRewardRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetListReward, false);
    }

    public static void SendRewardRequest(int id, string otp)
    {
        STransReward request = new STransReward {
            Otp = otp,
            ProductId = id
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.TransReward, request, true);
    }

    /// <summary>
    /// Email-based overload; the overload further down that takes a user id and an OTP posts to the
    /// same ForgotPass code with a different body.
    /// </summary>
    public static void SendForgotPassRequest(string email)
    {
        SEmailRequest request = new SEmailRequest {
            email = email
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ForgotPass, request, true);
    }

    public static void SendGetNotifyRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetNotify, false);
    }

    public static void SendGetVipInfoRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetVipInfo, false);
    }

    public static void SendLoginFacebookRequest(string token)
    {
        SFacebookLoginRequest request = new SFacebookLoginRequest {
            access_token = token
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.FacebookLogin, request, true);
    }

    /// <summary>
    /// Reuses SMiniPokerRequest with only roomBet set, the same body SendMiniPokerPlayRequest
    /// sends; only the LuckySpin code tells the two apart.
    /// </summary>
    public static void SendLuckySpinRequest(int bet)
    {
        SMiniPokerRequest request = new SMiniPokerRequest {
            roomBet = bet
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.LuckySpin, request, false);
    }

    /// <summary>
    /// line is passed through as a string without parsing, so its format is whatever the caller
    /// builds.
    /// </summary>
    public static void SendDiamonRequest(int bet, string line)
    {
        SDiamonRequest request = new SDiamonRequest {
            roomBet = bet,
            line = line
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.DaQuyGame, request, false);
    }

    /// <summary>
    /// The game id is kept in the controller's idGame field before the GET, because SendGetRequest
    /// itself takes only the code and the flag.
    /// </summary>
    public static void SendGetGameData(int id)
    {
        WebServiceController.Instance.idGame = id;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetGameData, true);
    }

    public static void SendGetDaiLyData()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetDaiLy, false);
    }

    /// <summary>
    /// Same pattern as SendGetGameData, but the id comes from Common.ConvertIdGame and the caller
    /// picks the endpoint through code.
    /// </summary>
    public static void SendGetGameMiniData(WebServiceCode.Code code, ESGameCode gameMiniCode)
    {
        WebServiceController.Instance.idGame = Common.ConvertIdGame(gameMiniCode);
        WebServiceController.Instance.SendGetRequest(code, true);
    }

    /// <summary>
    /// Note the parameter order: roomBet comes first and bet second, while the object initializer
    /// fills them the other way round.
    /// </summary>
    public static void SendGameCaoThapData(int roomBet, int bet)
    {
        SCaoThapRequest request = new SCaoThapRequest {
            bet = bet,
            roomBet = roomBet
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.GameCaoThap, request, false);
    }

    public static void SendChangeAvatarRequest(Texture2D tex)
    {
        SChangeAvt request = new SChangeAvt {
            avatar = tex
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ChangeAvatar, request, true);
    }

    public static void SendMiniPokerPlayRequest(int roomBet)
    {
        SMiniPokerRequest request = new SMiniPokerRequest {
            roomBet = roomBet
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.MiniPokerGame, request, false);
    }

    public static void SendChangeNameRequest(string name)
    {
        SChangeNameRequest request = new SChangeNameRequest {
            displayName = name
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ChangeName, request, true);
    }

    /// <summary>
    /// The query string is built here, leading '?' included, and the int cast sends the enum's
    /// number rather than its name. For example, a type with value 2 and an amount of 1500.5 give
    /// '?Type=2&amp;Amount=1500.5'. The invariant culture keeps the decimal point a dot on devices
    /// whose locale uses a comma.
    /// </summary>
    public static void SendGetOTPRequest(TypeOTP type, double amount)
    {
        WebServiceController.Instance.dataGame = "?Type=" + ((int)type) + "&Amount=" + amount.ToString(CultureInfo.InvariantCulture);
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetOTP, true);
    }

    public static void SendFindAgentRequest(string agent)
    {
        SFindAgentRequest request = new SFindAgentRequest {
            agentName = agent
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.FindAgent, request, false);
    }

    public static void SendFindUserRequest(string userName)
    {
        SFindUserRequest request = new SFindUserRequest {
            userName = userName
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.FindUser, request, false);
    }

    public static void SendReportErrorRequest(Texture2D imgData, string data, string id_van)
    {
    }

    /// <summary>
    /// Unlike SendGetLogSlot and SendGetHistoryPageRequest, this string starts with the bare game
    /// id, with no '?' or key name in front: gameid 5, page 1 and pageSize 10 give
    /// '5&amp;pageNum=1&amp;pageSize=10'.
    /// </summary>
    public static void SendHistoryMiniGame(int page, int gameid, int pageSize, WebServiceCode.Code code)
    {
        WebServiceController.Instance.dataGame = gameid + "&pageNum=" + page + "&pageSize=" + pageSize;
        WebServiceController.Instance.SendGetRequest(code, false);
    }

    /// <summary>
    /// The amount is formatted with the invariant culture, so 1000.5 becomes '1000.5' rather than
    /// '1000,5' under a comma-decimal locale; the recipient is named only by user name here.
    /// </summary>
    public static void SendTransferGoAgentRequest(string name, double money, string otp, string note)
    {
        STransferGoToAgentRequest request = new STransferGoToAgentRequest {
            Amount = money.ToString(CultureInfo.InvariantCulture),
            EffectedUserName = name,
            Otp = otp,
            Note = note
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.TransferGO, request, true);
    }

    /// <summary>
    /// Same as the agent transfer, but the body names the recipient by both id and user name and
    /// goes to TransferGOToUser.
    /// </summary>
    public static void SendTransferGoUserRequest(string id, string name, double money, string otp, string note)
    {
        STransferGoToUserRequest request = new STransferGoToUserRequest {
            Amount = money.ToString(CultureInfo.InvariantCulture),
            EffectedUserID = id,
            Otp = otp,
            EffectedUserName = name,
            Note = note
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.TransferGOToUser, request, true);
    }

    /// <summary>
    /// Sends the number together with its OTP; SendVerifyPhoneRequest below posts the number alone
    /// under a separate code.
    /// </summary>
    public static void SendUpdatePhoneRequest(string phone, string otp)
    {
        SUpdatePhoneRequest request = new SUpdatePhoneRequest {
            securityOtp = otp,
            securityPhoneNumber = phone
        };
        XODebug.LogError("securityPhoneNumber: " + phone);
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.UpdatePhone, request, true);
    }

    public static void SendVerifyPhoneRequest(string phone)
    {
        SVerifyPhoneRequest request = new SVerifyPhoneRequest {
            phoneNumber = phone
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.VerifyPhone, request, true);
    }

    /// <summary>
    /// Posts to the Safe code with only the amount; SendSafeRequest below uses the same code and
    /// adds an OTP in a different request type.
    /// </summary>
    public static void SendSafeMoneyRequest(double money)
    {
        SSafeMoneyRequest request = new SSafeMoneyRequest {
            SafeAmount = money.ToString(CultureInfo.InvariantCulture)
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.Safe, request, true);
    }

    public static void SendSafeRequest(double money, string otp)
    {
        SSafeRequest request = new SSafeRequest {
            SafeAmount = money.ToString(CultureInfo.InvariantCulture),
            Otp = otp
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.Safe, request, true);
    }

    public static void SendRankMiniGame(ESGameCode game, WebServiceCode.Code code)
    {
        // The date is fixed to the device's local day in month/day/year form, with slashes whatever
        // the culture.
        WebServiceController.Instance.dataGame = Common.ConvertIdGame(game) + "&date=" + DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        WebServiceController.Instance.SendGetRequest(code, false);
    }

    /// <summary>
    /// Posts the game id to whichever code the caller passes; the parameterless overload further
    /// down is a plain GET to GetTopJackpot instead.
    /// </summary>
    public static void SendGetTopJackpot(int gameId, WebServiceCode.Code code)
    {
        WSTopJackpotRequest request = new WSTopJackpotRequest
        {
            gameid = gameId
        };
        WebServiceController.Instance.SendPostRequest(code, request, true);
    }

    /// <summary>
    /// The store receipt goes out as the caller gives it, with no encoding or checking here.
    /// </summary>
    public static void SendIAPComplete(string receipt)
    {
        WSIAPRequest request = new WSIAPRequest {
            receiptData = receipt
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.AppPurchase, request, true);
    }

    /// <summary>
    /// Builds a query without a leading '?': gameId 3, pageNum 1 and pageSize 20 give
    /// 'gameId=3&amp;pageNum=1&amp;pageSize=20'. SendGetTopJackpotSlot below builds the identical
    /// string for another code.
    /// </summary>
    public static void SendGetLogSlot(int gameId, int pageNum, int pageSize)
    {
        WebServiceController.Instance.dataGame = "gameId=" + gameId + "&pageNum=" + pageNum + "&pageSize=" + pageSize;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetLogSlot, false);
    }

    public static void SendGetTopJackpotSlot(int gameId, int pageNum, int pageSize)
    {
        WebServiceController.Instance.dataGame = "gameId=" + gameId + "&pageNum=" + pageNum + "&pageSize=" + pageSize;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTopJackpotSlot, false);
    }

    public static void SendGetCurrentMoney()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetCurrentMoney, false);
    }

    /// <summary>
    /// This GET and the neighbouring TaiXiu GETs take no parameters and do not write dataGame, so
    /// it still holds whatever an earlier helper stored.
    /// </summary>
    public static void SendGetTaiXiuCountDown()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuCountDown, false);
    }

    public static void SendGetTaiXiuHistory()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuHistory, false);
    }

    public static void SendGetTaiXiuYourBid()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuYourBid, false);
    }

    /// <summary>
    /// betValue is not used here: the caller puts the amount in dataGame first, and the request
    /// sends it after the code's path.
    /// </summary>
    public static void SendBetTaiXiuTai(double betValue)
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.BetTaiXiuTai, false);
    }

    /// <summary>
    /// betValue is not used here either; the amount comes from dataGame.
    /// </summary>
    public static void SendBetTaiXiuXiu(double betValue)
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.BetTaiXiuXiu, false);
    }

    /// <summary>
    /// The id is stored raw in dataGame, with no key name or separator added.
    /// </summary>
    public static void SendGetTaiXiuResult(string id)
    {
        WebServiceController.Instance.dataGame = id;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuResult, false);
    }

    public static void SendGetTaiXiuStatistic()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuStatistic, false);
    }

    public static void SendGetAllTelCo()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetAllTypeCard, false);
    }

    /// <summary>
    /// id is a string here, unlike the int ids elsewhere; id '77', page 2 and size 10 give
    /// 'gameId=77&amp;pageNum=2&amp;pagesize=10'.
    /// </summary>
    public static void SendGetTaiXiuDetail(string id, int pageNumber, int pageSize)
    {
        WebServiceController.Instance.dataGame = "gameId=" + id + "&pageNum=" + pageNumber + "&pagesize=" + pageSize;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuDetail, false);
    }

    public static void SendGetTopJackpot()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTopJackpot, false);
    }

    /// <summary>
    /// First half of a two-request reset: the user name and phone go to OTPForgotPass, and the
    /// ForgotPass overload taking userId and otp sends the second half.
    /// </summary>
    public static void SendGetOTPForgotPass(string username, string phone)
    {
        SForgotPassStep1Request request = new SForgotPassStep1Request {
            UserName = username,
            PhoneNumber = phone
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.OTPForgotPass, request, true);
    }

    /// <summary>
    /// Second half of the reset; rePass is not compared with pass here.
    /// </summary>
    public static void SendForgotPassRequest(string pass, string rePass, string userId, string otp)
    {
        SForgotPassStep2Request request = new SForgotPassStep2Request {
            ConfirmPassword = rePass,
            NewPassword = pass,
            Otp = otp,
            UserId = userId
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ForgotPass, request, true);
    }

    /// <summary>
    /// Reports the logged-in user's details to a link from the server settings rather than to a
    /// WebServiceCode endpoint.
    /// </summary>
    public static void SendSaveUserInfoMobileRequest(MUserLogin mData)
    {
        // Three conditions gate the post. The server settings must include a userconfig, the local
        // store must not already hold this user (GetUser returns null), and the user must have a
        // phone number. If any of them fails, nothing is sent or saved.
        UserConfig userConfig = Database.Instance.serverSetting.userconfig;
        MSubUserLogin localUser = Database.Instance.dLocal.GetUser(mData);
        if (userConfig != null && localUser == null && !string.IsNullOrEmpty(mData.phone))
        {
            WWWForm form = new WWWForm();
            // The form's field names are not fixed: each comes from userConfig, so the server
            // settings decide what the values are called, while the values themselves come from
            // mData.
            form.AddField(userConfig.id, mData.uid);
            form.AddField(userConfig.username, mData.username);
            form.AddField(userConfig.displayname, mData.displayName);
            form.AddField(userConfig.viplevel, mData.vipLevel);
            // F0 rounds to a whole number, so a vipPoint of 1234.6 is sent as '1235'.
            form.AddField(userConfig.vippoint, mData.vipPoint.ToString("F0"));
            form.AddField(userConfig.phone, mData.phone);
            XODebug.LogError(JsonUtility.ToJson(userConfig));
            XODebug.LogError(JsonUtility.ToJson(mData));
            // This overload takes a URL and a WWWForm instead of a code and a request object.
            WebServiceController.Instance.SendPostRequest(userConfig.link, form);
            // Runs straight after SendPostRequest returns; nothing in this method looks at the
            // result of the post first.
            Database.Instance.SavelLocalUserSended();
        }
    }

    /// <summary>
    /// Unlike the slot-log helpers, this query starts with '?': page 2 and pageSize 15 give
    /// '?pageNum=2&amp;pageSize=15'.
    /// </summary>
    public static void SendGetHistoryPageRequest(int page, int pageSize, WebServiceCode.Code code)
    {
        WebServiceController.Instance.dataGame = "?pageNum=" + page + "&pageSize=" + pageSize;
        WebServiceController.Instance.SendGetRequest(code, false);
    }

    public static void SendMailPageRequest(int page, int pageSize)
    {
        Debug.Log("from Date " + DateTime.Now.AddDays(-30).ToString("MM/dd/yyyy"));
        Debug.Log("to Date " + DateTime.Now.ToString("MM/dd/yyyy"));
        // Only the page number and size are set on the request body before it is posted to
        // GetMail.
        SendGetMailRequest request = new SendGetMailRequest();
        request.pageNum = page;
        request.pageSize = pageSize;
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.GetMail, request, false);
    }

    /// <summary>
    /// Sends the same request type and fields as SendMailPageRequest, but to the GetMailNoti code.
    /// </summary>
    public static void SendMailRequest(int page, int pageSize)
    {
        SendGetMailRequest request = new SendGetMailRequest();
        request.pageNum = page;
        request.pageSize = pageSize;
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.GetMailNoti, request, false);
    }

    public static void SendReadMailRequest(int notificationId)
    {
        SReadMailRequest request = new SReadMailRequest {
            NotificationId = notificationId
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.ReadMail, request, true);
    }

    public static void SendGetUserWalletsRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetUserWalletsNew, true);
    }

    public static void SendGetTaiXiuEventRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetTaiXiuEvent, false);
    }

    /// <summary>
    /// money is already a string and is passed on unchanged, unlike the helpers that take a double
    /// and format it with the invariant culture.
    /// </summary>
    public static void SendFundTransferRequest(int from, int to, string money)
    {
        SFundTransferRequest request = new SFundTransferRequest {
            TransactionTransferAmount = money,
            TransactionTransferFromWalletID = from,
            TransactionTransferToWalletID = to
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.FundTransfer, request, true);
    }

    /// <summary>
    /// cateId 1, gameId 10 and waletId 2 give '?cateId=1&amp;gameId=10&amp;waletId=2'; the game id
    /// travels in dataGame here, not in idGame.
    /// </summary>
    public static void SendGetUrlGame(int cateId, int gameId, int waletId)
    {
        WebServiceController.Instance.dataGame = "?cateId=" + cateId + "&gameId=" + gameId + "&waletId=" + waletId;
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetUrlGameNew, true);
    }

    /// <summary>
    /// Sends the user id with the code under TwoFactorSignIn; SendSecurityOTPRequest below sends
    /// just an otp under SecurityLogin.
    /// </summary>
    public static void SendLoginOTPRequest(string id, string code)
    {
        SLoginOTPRequest request = new SLoginOTPRequest {
            code = code,
            userId = id
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.TwoFactorSignIn, request, true);
    }

    public static void SendSecurityOTPRequest(string code)
    {
        SSecurityLoginRequest request = new SSecurityLoginRequest {
            otp = code
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.SecurityLogin, request, true);
    }

    public static void SendGetGameListRequest()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetGameListNew, false);
    }

    /// <summary>
    /// As in SendGameCaoThapData, roomBet is the first parameter and bet the second.
    /// </summary>
    public static void SendDaoMoRequest(int roomBet, int bet)
    {
        SDaoMoRequest request = new SDaoMoRequest {
            bet = bet,
            roomBet = roomBet
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.DaoMoGame, request, false);
    }

    public static void SendCheckNapCard()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckNapCard, false);
    }

    public static void SendCheckDoiThuong()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckDoiThuong, false);
    }

    public static void SendGetListGameLock()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetListGameLock, false);
    }

    /// <summary>
    /// The list is sent as given, in one request together with the OTP.
    /// </summary>
    public static void SendUpdateListGameLock(List<WSGetListGameLockResponseItem> gameLocks, string otp)
    {
        WSUpdateGameLockRequest request = new WSUpdateGameLockRequest {
            LstLockGame = gameLocks,
            OtpsecurityGame = otp
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.UpdateGameLock, request, true);
    }

    public static void SendGetAllTopJackpot()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.GetAllTopJackpot, false);
    }

    public static void SendCheckEvent()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckEvent, false);
    }

    public static void SendCheckRulesDepositBank()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckRulesDepositBank, false);
    }

    public static void SendListDepositBank()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.ListDepositBank, true);
    }

    /// <summary>
    /// bankId is a string here, while SendDepositBank takes the bank id as an int.
    /// </summary>
    public static void SendGetBankReceiver(string bankId)
    {
        WSGetBankReceiverRequest request = new WSGetBankReceiverRequest {
            bankId = bankId
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.GetBankReceiver, request, false);
    }

    public static void SendDepositBank(string note, string bankAccountNumber, string bankAccountName, int bankId, string bankName)
    {
        WSDepositBankRequest request = new WSDepositBankRequest {
            Note = note,
            BankAccountNumber = bankAccountNumber,
            BankAccountName = bankAccountName,
            BankId = bankId,
            BankName = bankName
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.DepositBank, request, true);
    }

    public static void SendCheckRulesWithdrawalBank()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.CheckRulesWithdrawalBank, false);
    }

    public static void SendListWithdrawalBank()
    {
        WebServiceController.Instance.SendGetRequest(WebServiceCode.Code.ListWithdrawalBank, true);
    }

    /// <summary>
    /// The amount is formatted with the invariant culture, as in the transfer helpers; unlike
    /// SendDepositBank, this request passes false as the flag.
    /// </summary>
    public static void SendWithdrawalProcess(string bankAccountNumber, string bankAccountName, int bankId, double money, string otp)
    {
        WSWithdrawalBankRequest request = new WSWithdrawalBankRequest {
            TransactionWithdrawalAccountNumber = bankAccountNumber,
            TransactionWithdrawalAccountName = bankAccountName,
            TransactionWithdrawalBankID = bankId,
            TransactionWithdrawalAmount = money.ToString(CultureInfo.InvariantCulture),
            StrOTP = otp
        };
        WebServiceController.Instance.SendPostRequest(WebServiceCode.Code.WithdrawalProcess, request, false);
    }
}
