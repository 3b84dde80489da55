// Stand-in for the game's servers: the account side of the web API. CheckAPI (path and message
// tables), sign-in with captcha after 3 failures, two-factor sign-in, sign-up, Facebook sign-in
// (token "fb-token:<accountName>"), the user record, notices, events, mail, OTPs, password, name,
// avatar, phone, two-factor switch, safe, game locks, VIP table, histories, the home screen's game
// list, game data (SmartFox endpoint) and partner-game URLs, and the test hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Server
{
    /// <summary>
    /// Binds each account route name to a handler on the WebApi in the constructor. Every handler
    /// reads and changes the shared State taken from that WebApi. Only the sign-in failure counts
    /// and captcha codes live here, in memory. Handlers answer with WebApi.Ok/Err envelopes,
    /// sometimes with extra top-level members added through With, or with bare lists. Handlers
    /// registered with true read r.User without a null check. GetGameListNew is registered with
    /// false and passes r.User to GameItem, which accepts null.
    /// </summary>
    public class AccountApi
    {
        // Every WebServiceCode.Code name, in the client's enum order (the index is the key).
        public static readonly string[] Codes = (
            "Error CheckAPI SignIn SignUp GetMail GetMailNoti ChangePass Purchase GetListReward TransReward " +
            "GetUserMobile ForgotPass OTPForgotPass GetNotify ReadMail FacebookLogin GetGameData LuckySpin GetDaiLy " +
            "ChangeAvatar MiniPokerGame DaQuyGame DaoMoGame GameCaoThap GetAllTypeCard GetOTP FindAgent FindUser " +
            "TransferGO TransferGOToUser UpdatePhone VerifyPhone Safe HistoryPurchase HistoryReward HistoryTransferGo " +
            "HistoryGame HistoryTransferMoney GetVipInfo ChangeName AppPurchase GetUserWallets FundTransfer " +
            "TwoFactorSignIn SecurityLogin GetInfoGameMiniPoker GetInfoGameCaoThap GetInfoGameLuckySpin " +
            "GetInfoGameDaQuy GetInfoGameDaoMo GetHistoryMiniPoker GetHistoryCaoThap GetHistoryDaQuy GetHistoryVQMM " +
            "GetHistorySlotVoLam GetHistoryDaoMo GetRankMiniPoker GetRankCaoThap GetRankVQMM GetRankTaiXiu " +
            "GetRankDaQuy GetRankDaoMo GetTopJackpotSlot GetLogSlot GetCurrentMoney GetTaiXiuCountDown " +
            "GetTaiXiuYourBid GetTaiXiuHistory BetTaiXiuTai BetTaiXiuXiu GetTaiXiuResult GetTaiXiuStatistic " +
            "GetTaiXiuDetail GetTaiXiuMyHistory GetTaiXiuEvent GetTopJackpot GetUrlGame GetGameList CheckNapCard " +
            "CheckDoiThuong GetListGameLock UpdateGameLock GetAllTopJackpot CheckEvent GetUserWalletsNew " +
            "GetGameListNew GetUrlGameNew ListDepositBank ListWithdrawalBank GetBankReceiver CheckRulesDepositBank " +
            "CheckRulesWithdrawalBank DepositBank WithdrawalProcess").Split(' ');

        /// <summary>
        /// Shared with the other API classes built on the same WebApi: accounts, sessions, OTPs,
        /// games, jackpot wins and settings.
        /// </summary>
        readonly State st;
        /// <summary>
        /// Counts consecutive failed sign-ins per typed name, including names that have no account.
        /// The comparer is case-insensitive, so "Alice" and "alice" share one count. A successful
        /// sign-in removes the entry.
        /// </summary>
        readonly Dictionary<string, int> signInFails = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds the single captcha code currently due for each name. A new CaptchaError replaces
        /// it, and a sign-in that passes the captcha check removes it.
        /// </summary>
        readonly Dictionary<string, string> captchas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public AccountApi(WebApi web)
        {
            st = web.State;
            // The routes registered with false here (CheckAPI, the sign-in routes, SignUp,
            // GetNotify, CheckEvent, forgot-password, game list and game data) are the ones
            // reached before a session exists.
            web.Route("CheckAPI", false, CheckApi);
            web.Route("SignIn", false, SignIn);
            web.Route("TwoFactorSignIn", false, TwoFactorSignIn);
            web.Route("SignUp", false, SignUp);
            web.Route("FacebookLogin", false, FacebookLogin);
            web.Route("GetUserMobile", true, r => WebApi.Ok(UserRecord(r.User)));
            web.Route("GetNotify", false, GetNotify);
            // Always reports an event, with a page under the configured BaseUrl; nothing in State
            // decides this.
            web.Route("CheckEvent", false, r => With(WebApi.Ok(), "HasEvent", true, "UrlEvent", st.Settings.BaseUrl + "event/news"));
            // Pages default to page 1 of 10 mails when the client leaves pageNum or pageSize out.
            web.Route("GetMail", true, r => WebApi.Ok(MailPage(r.User, r.Int("pageNum", 1), r.Int("pageSize", 10))));
            // Returns only the first page of 30 mails, with "Ok" as the message.
            web.Route("GetMailNoti", true, r => WebApi.Ok(MailPage(r.User, 1, 30), "Ok"));
            web.Route("ReadMail", true, ReadMail);
            web.Route("GetOTP", true, GetOtp);
            web.Route("ChangePass", true, ChangePass);
            web.Route("OTPForgotPass", false, OtpForgotPass);
            web.Route("ForgotPass", false, ForgotPass);
            web.Route("ChangeName", true, ChangeName);
            web.Route("ChangeAvatar", true, ChangeAvatar);
            web.Route("VerifyPhone", true, VerifyPhone);
            web.Route("UpdatePhone", true, UpdatePhone);
            web.Route("SecurityLogin", true, SecurityLogin);
            web.Route("Safe", true, Safe);
            web.Route("GetListGameLock", true, GetListGameLock);
            web.Route("UpdateGameLock", true, UpdateGameLock);
            web.Route("GetVipInfo", true, GetVipInfo);
            // One handler serves all five history routes. It reads the route from r.Name rather
            // than from the loop variable, so each route gets its own history list from the
            // account.
            foreach (var h in new[] { "HistoryPurchase", "HistoryReward", "HistoryTransferGo", "HistoryGame", "HistoryTransferMoney" })
                web.Route(h, true, r => WebApi.Ok(WebApi.Page(r.User.History(r.Name), r.Int("pageNum", 1), r.Int("pageSize", 10))));
            web.Route("GetGameListNew", false, GetGameListNew);
            web.Route("GetGameData", false, GetGameData);
            web.Route("GetUrlGameNew", true, GetUrlGameNew);
            web.Route("userconfig", false, r =>
            {
                // Keeps every posted form field as one dictionary per request. Null keys are
                // dropped because ToDictionary throws on a null key.
                st.UserConfigs.Add(r.Form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => r.Form[k]));
                return WebApi.Ok();
            });
            // Returns the stored list as it is, without an envelope.
            web.Route("_userconfig", false, r => st.UserConfigs);
            web.Route("_otp", false, r =>
            {
                var a = st.FindByName(r.Get("user"));
                // Hands back a copy of the named account's OTP map, so the caller cannot change
                // the account's codes through it.
                return a == null ? WebApi.Err(1, "no such user") : WebApi.Ok(new Dictionary<string, string>(a.Otps));
            });
            // Reveals the captcha code currently due for a name, or error 1 when none is pending.
            web.Route("_captcha", false, r => captchas.TryGetValue(r.Get("user"), out var c) ? WebApi.Ok(c) : WebApi.Err(1, "no captcha"));
        }

        /// <summary>Adds top-level members beside the envelope, for answers the client reads whole.</summary>
        public static Dictionary<string, object> With(Dictionary<string, object> d, params object[] kv)
        {
            // Reads kv as name/value pairs. A trailing unpaired element is ignored, a repeated
            // name overwrites the earlier value, and a non-string name throws
            // InvalidCastException. The same dictionary is changed and returned.
            for (int i = 0; i + 1 < kv.Length; i += 2)
                d[(string)kv[i]] = kv[i + 1];
            return d;
        }

        /// <summary>
        /// The key of each entry is the index into Codes, and its value is the route path with any
        /// query-string stem the client appends to. For example, index 16 is GetGameData and gets
        /// "GetGameData?gameId=". BetTaiXiuTai gets "BetTaiXiuTai?amount=". GetLogSlot gets a bare
        /// "GetLogSlot?".
        /// </summary>
        object CheckApi(Req r)
        {
            // These three take a game id but match none of the prefix rules below.
            var idSuffix = new HashSet<string> { "GetGameData", "GetTaiXiuResult", "GetTaiXiuMyHistory" };
            var api = new List<object>();
            for (int i = 0; i < Codes.Length; i++)
            {
                string n = Codes[i], path = n;
                // Covers the prefix families. For example, GetHistoryMiniPoker becomes
                // "GetHistoryMiniPoker?gameId=".
                if (idSuffix.Contains(n) || n.StartsWith("GetInfoGame") || n.StartsWith("GetHistory") || n.StartsWith("GetRank"))
                    path += "?gameId=";
                else if (n == "BetTaiXiuTai" || n == "BetTaiXiuXiu")
                    path += "?amount=";
                else if (n == "GetTopJackpotSlot" || n == "GetLogSlot" || n == "GetTaiXiuDetail")
                    path += "?";
                api.Add(new { key = i, value = path });
            }
            // The message table is keyed from 1. Entry 1 holds two format placeholders, {0} and
            // {1}, for the client to fill.
            var message = new List<object>
            {
                new { key = 1, value = "Chuyển khoản tới số tài khoản {0} với nội dung: {1}" },
                new { key = 2, value = "Nhập đúng số tài khoản, tên chủ tài khoản và ngân hàng nhận tiền. Tiền sẽ về tài khoản trong 24 giờ." },
            };
            return With(WebApi.Ok(), "api", api, "message", message);
        }

        /// <summary>
        /// Draws a fresh four-digit code, replacing any earlier one for the name, and prints it to
        /// the console. It answers error 111 with the captcha PNG as base64 in the data and an
        /// empty userId.
        /// </summary>
        object CaptchaError(string name, string message)
        {
            string code = Util.Digits(4);
            captchas[name] = code;
            Console.WriteLine("CAPTCHA " + name + " " + code);
            return With(WebApi.Err(111, message, Convert.ToBase64String(Png.Captcha(code))), "userId", "");
        }

        object SignIn(Req r)
        {
            string name = r.Get("UserName").Trim(), pass = r.Get("Password");
            // A name with no entry counts as 0 failures.
            signInFails.TryGetValue(name, out int fails);
            // From the third failure on, a matching captcha is needed before the password is even
            // looked at. A missing or wrong captcha issues a new code without adding a failure, so
            // every wrong attempt rotates the code.
            if (fails >= 3)
            {
                if (!captchas.TryGetValue(name, out var code) || r.Get("Captcha").Trim() != code)
                    return CaptchaError(name, string.IsNullOrEmpty(r.Get("Captcha")) ? "Vui lòng nhập mã xác nhận!" : "Mã xác nhận không đúng!");
                // A passed captcha is used up, so the next attempt needs a new one if the password
                // is also wrong.
                captchas.Remove(name);
            }
            var a = st.FindByName(name);
            if (a == null || a.Password != pass)
            {
                // Worked count: failures 1 and 2 give error 1, and failure 3 at once answers with
                // captcha 111. A fourth attempt with the right captcha but a wrong password raises
                // the count to 4 and issues yet another captcha.
                signInFails[name] = ++fails;
                if (fails >= 3)
                    return CaptchaError(name, "Tên đăng nhập hoặc mật khẩu không đúng!");
                return With(WebApi.Err(1, "Tên đăng nhập hoặc mật khẩu không đúng!"), "userId", "");
            }
            // Only a correct password resets the count.
            signInFails.Remove(name);
            return LoginAnswer(a);
        }

        /// <summary>Token in data; empty data with userId when a second factor is due; 999 forces a new password.</summary>
        object LoginAnswer(Account a)
        {
            // With two-factor on, no session is made yet. An OTP with purpose "login" is issued
            // and the data stays empty; TwoFactorSignIn then needs this userId and that code.
            if (a.TwoFactor)
            {
                st.IssueOtp(a, "login");
                return With(WebApi.Ok("", "Vui lòng nhập mã OTP đã gửi về điện thoại."), "userId", a.Id.ToString());
            }
            // The session is created before the forced-change check, so the 999 error still
            // carries a working token for ChangePass.
            string token = st.NewSession(a);
            if (a.ForceChangePass)
                return With(WebApi.Err(999, "Bạn cần đổi mật khẩu để tiếp tục chơi.", token), "userId", a.Id.ToString());
            return With(WebApi.Ok(token, "Đăng nhập thành công."), "userId", a.Id.ToString());
        }

        object TwoFactorSignIn(Req r)
        {
            // Looks the account up by the userId that LoginAnswer returned. A wrong id and a wrong
            // code give the same message. Unlike LoginAnswer, this path makes no ForceChangePass
            // check.
            var a = st.FindById(r.Get("userid"));
            if (a == null || !st.CheckOtp(a, r.Get("code"), "login"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            return With(WebApi.Ok(st.NewSession(a), "Đăng nhập thành công."), "userId", a.Id.ToString());
        }

        object SignUp(Req r)
        {
            string name = r.Get("Username").Trim(), pass = r.Get("Password");
            // Rules run in this order, and the first one broken decides the message.
            // char.IsLetterOrDigit also accepts non-Latin letters and digits.
            if (name.Length < 6 || name.Length > 20 || !name.All(c => char.IsLetterOrDigit(c) || c == '_'))
                return WebApi.Err(1, "Tên đăng nhập phải từ 6 đến 20 ký tự chữ hoặc số!");
            // Unlike PasswordRule, this check does not reject whitespace.
            if (pass.Length < 6 || pass.Length > 20)
                return WebApi.Err(1, "Mật khẩu phải từ 6 đến 20 ký tự!");
            if (pass != r.Get("ConfirmPassword"))
                return WebApi.Err(1, "'Nhập lại mật khẩu' không đúng!");
            // A password equal to the user name, ignoring case, is rejected (for example "Player1"
            // against "player1").
            if (name.Equals(pass, StringComparison.OrdinalIgnoreCase))
                return WebApi.Err(1, "Mật khẩu không được trùng tên đăng nhập!");
            if (st.FindByName(name) != null)
                return WebApi.Err(1, "Tên đăng nhập đã tồn tại!");
            // New accounts start with 100000 coin, and the answer carries a new session token
            // directly.
            var a = st.AddAccount(name, pass, 100000);
            return With(WebApi.Ok(st.NewSession(a), "Đăng ký thành công."), "userId", a.Id.ToString());
        }

        object FacebookLogin(Req r)
        {
            string token = r.Get("Token");
            const string prefix = "fb-token:";
            // The token must start with the prefix and have something after it. For example,
            // "fb-token:alice" signs in as "alice", while a bare "fb-token:" fails.
            if (!token.StartsWith(prefix) || token.Length == prefix.Length)
                return With(WebApi.Err(1, "Đăng nhập Facebook không thành công!"), "userId", "");
            string name = token.Substring(prefix.Length).Trim();
            // An unknown name gets an account with a random 32-hex-character password, without
            // SignUp's name rules. An existing account of that name is signed into as it is,
            // two-factor included.
            var a = st.FindByName(name) ?? st.AddAccount(name, Guid.NewGuid().ToString("N"), 100000);
            return LoginAnswer(a);
        }

        /// <summary>
        /// Builds the user object under the key names it sends. xu, currentVersion and build_index
        /// are fixed, and vipLevel indexes State.VipNames by VipIndex, so VipIndex must be in
        /// range. new_mess counts unread mails.
        /// </summary>
        public object UserRecord(Account a) => new
        {
            uid = a.Id.ToString(),
            displayName = a.DisplayName,
            username = a.UserName,
            xu = 0,
            vip_point = a.VipPoint,
            coin = a.Coin,
            safeAmout = a.Safe,
            avatar_url = a.AvatarUrl,
            vipLevel = State.VipNames[a.VipIndex],
            latest_game = a.LatestGame,
            session_id = a.SessionId,
            email = a.Email,
            phone = a.Phone,
            currentVersion = 1,
            build_index = 1,
            vipIndex = a.VipIndex,
            new_mess = a.Mails.Count(m => !m.Read),
            vipPoint = a.VipPoint,
            gameToken = a.GameToken,
            twoFactor = a.TwoFactor,
        };

        object GetNotify(Req r)
        {
            // Two fixed notices, the second quoting the configured Tai Xiu betting seconds.
            var list = new List<object>
            {
                new { ID = 1, Title = "Chào mừng", Detail = "Chào mừng bạn đến với cổng game!", Color = "", IsActive = true },
                new { ID = 2, Title = "Tài Xỉu", Detail = "Tài Xỉu mở phiên liên tục, mỗi phiên " + st.Settings.taixiu_bet_seconds + " giây đặt cửa.", Color = "#FFD800", IsActive = true },
            };
            int id = 3;
            // Adds up to three jackpot wins in the order State keeps them, with IDs continuing
            // from 3. N0 groups digits by the current culture: 1234567 gives "1,234,567" under an
            // English culture.
            foreach (var w in st.JackpotWins.Take(3))
                list.Add(new { ID = id++, Title = "Nổ hũ", Detail = "Chúc mừng " + w.UserName + " nổ hũ " + w.GameName + " " + w.Amount.ToString("N0") + " GO", Color = "#00FF00", IsActive = true });
            return WebApi.Ok(new { Entities = list, Count = list.Count });
        }

        /// <summary>
        /// Maps each mail to the client's field names in stored order, then hands paging to
        /// WebApi.Page.
        /// </summary>
        static object MailPage(Account a, int pageNum, int pageSize) => WebApi.Page(a.Mails.Select(m => (object)new
        {
            NotificationID = m.Id,
            SenderName = m.Sender,
            SentDate = Util.JsonDate(m.Time),
            ReceiverName = a.UserName,
            Subject = m.Subject,
            Body = m.Body,
            ReadStatus = m.Read,
        }), pageNum, pageSize);

        object ReadMail(Req r)
        {
            // Compares the mail id as text with the trimmed NotificationId. Reading an
            // already-read mail succeeds again.
            var m = r.User.Mails.FirstOrDefault(x => x.Id.ToString() == r.Get("NotificationId").Trim());
            if (m == null)
                return WebApi.Err(1, "Thư không tồn tại!");
            m.Read = true;
            return WebApi.Ok();
        }

        /// <summary>
        /// Keeps the last four characters and stars the rest. For example, "0912345678" gives
        /// "******5678". Four characters or fewer come back unmasked.
        /// </summary>
        static string MaskPhone(string p) => p.Length > 4 ? new string('*', p.Length - 4) + p.Substring(p.Length - 4) : p;

        object GetOtp(Req r)
        {
            var a = r.User;
            // Reads "Type", and falls back to a field named "Type " with a trailing space. -1
            // means neither field gave a type.
            int type = r.Int("Type", r.Int("Type ", -1));
            if (type < 0)
                return WebApi.Err(1, "Loại OTP không hợp lệ!");
            // Type 0 sends to the number awaiting verification when there is one; every other type
            // sends to the confirmed phone.
            string phone = type == 0 && !string.IsNullOrEmpty(a.PendingPhone) ? a.PendingPhone : a.Phone;
            if (string.IsNullOrEmpty(phone))
                return WebApi.Err(1, "Bạn cần cập nhật số điện thoại để nhận mã OTP!");
            long amount = r.Money("Amount");
            // Amount is checked only for type 1, against the safe, and for types 2 and 6, against
            // coin.
            if (type == 1 && amount > a.Safe)
                return WebApi.Err(1, "Số tiền trong két không đủ!");
            if ((type == 2 || type == 6) && amount > a.Coin)
                return WebApi.Err(1, "Số dư không đủ!");
            // The OTP purpose is the type number as text. This matches the purposes the handlers
            // below check: "0" for phone, "1" for the safe, "5"/"7" for changing the password and
            // "11" for the security switch and game locks.
            st.IssueOtp(a, type.ToString());
            return WebApi.Ok("", "Mã OTP đã được gửi tới số điện thoại " + MaskPhone(phone) + ".");
        }

        /// <summary>
        /// Returns null when the password is acceptable, or else the message to show. It is shared
        /// by ChangePass and ForgotPass.
        /// </summary>
        static string PasswordRule(string pass, string confirm)
        {
            if (string.IsNullOrEmpty(pass) || pass.Any(char.IsWhiteSpace) || pass.Length < 6 || pass.Length > 20)
                return "Mật khẩu phải từ 6 đến 20 ký tự, không có khoảng trắng!";
            if (pass != confirm)
                return "'Nhập lại mật khẩu' không đúng!";
            return null;
        }

        object ChangePass(Req r)
        {
            var a = r.User;
            // The old password is checked first, then the new password's rules, then the OTP.
            if (a.Password != r.Get("OldPassword"))
                return WebApi.Err(1, "Mật khẩu cũ không đúng!");
            string rule = PasswordRule(r.Get("NewPassword"), r.Get("ConfirmPassword"));
            if (rule != null)
                return WebApi.Err(1, rule);
            // An OTP is due when the account has a phone to receive it, except for a forced change.
            if (!a.ForceChangePass && !string.IsNullOrEmpty(a.Phone) && !st.CheckOtp(a, r.Get("Otp"), "7", "5"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            // The current session stays valid, unlike ForgotPass, which clears the token.
            a.Password = r.Get("NewPassword");
            a.ForceChangePass = false;
            return WebApi.Ok("", "Đổi mật khẩu thành công.");
        }

        object OtpForgotPass(Req r)
        {
            var a = st.FindByName(r.Get("UserName"));
            // The typed phone is trimmed and must equal the stored phone exactly. An account
            // without a phone can never reset its password this way.
            if (a == null || string.IsNullOrEmpty(a.Phone) || a.Phone != r.Get("PhoneNumber").Trim())
                return WebApi.Err(1, "Tên đăng nhập hoặc số điện thoại không đúng!");
            st.IssueOtp(a, "8");
            // The UserId in the data is what ForgotPass expects, together with the purpose "8" OTP
            // issued here.
            return WebApi.Ok(new { UserId = a.Id.ToString() }, "Mã OTP đã được gửi tới số điện thoại " + MaskPhone(a.Phone) + ".");
        }

        object ForgotPass(Req r)
        {
            var a = st.FindById(r.Get("UserId"));
            if (a == null)
                return WebApi.Err(1, "Tài khoản không tồn tại!");
            string rule = PasswordRule(r.Get("NewPassword"), r.Get("ConfirmPassword"));
            if (rule != null)
                return WebApi.Err(1, rule);
            // The password rules are checked before the OTP, so a rule error does not reveal
            // whether the code was right.
            if (!st.CheckOtp(a, r.Get("Otp"), "8"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            a.Password = r.Get("NewPassword");
            a.ForceChangePass = false;
            // Clearing the token ends the account's session. The account then no longer counts as
            // online in GetGameData.
            a.Token = null;
            return WebApi.Ok("", "Lấy lại mật khẩu thành công. Vui lòng đăng nhập lại.");
        }

        object ChangeName(Req r)
        {
            var a = r.User;
            string name = r.Get("displayName").Trim();
            // The change is allowed only while the display name still equals the user name,
            // compared case-sensitively. Choosing one's own user name again passes the uniqueness
            // check below and leaves the change available.
            if (a.DisplayName != a.UserName)
                return WebApi.Err(1, "Bạn chỉ được đổi tên hiển thị một lần!");
            if (name.Length < 4 || name.Length > 20)
                return WebApi.Err(1, "Tên hiển thị phải từ 4 đến 20 ký tự!");
            // The name must not equal, ignoring case, any other account's display name or user
            // name.
            if (st.Accounts.Any(x => x != a && (x.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase) || x.UserName.Equals(name, StringComparison.OrdinalIgnoreCase))))
                return WebApi.Err(1, "Tên hiển thị đã tồn tại!");
            a.DisplayName = name;
            return WebApi.Ok("", "Đổi tên hiển thị thành công.");
        }

        object ChangeAvatar(Req r)
        {
            try
            {
                // Only checks that the upload is non-empty base64; the image itself is not kept.
                // Spaces go back to '+', which form-url-encoding turns into spaces.
                if (Convert.FromBase64String(r.Get("base64").Replace(' ', '+')).Length == 0)
                    return WebApi.Err(1, "Ảnh không hợp lệ!");
            }
            catch (FormatException)
            {
                return WebApi.Err(1, "Ảnh không hợp lệ!");
            }
            var a = r.User;
            // The ?v= millisecond stamp gives each change a distinct URL for the same file name.
            a.AvatarUrl = st.Settings.BaseUrl + "avatars/user/" + a.Id + ".png?v=" + Util.NowMs();
            return WebApi.Ok("", "Đổi ảnh đại diện thành công.");
        }

        object VerifyPhone(Req r)
        {
            string phone = r.Get("phoneNumber").Trim();
            // Needs 10 or 11 digits with a leading 0. For example, "0912345678" passes and
            // "912345678" fails.
            if (!Util.AllDigits(phone) || phone.Length < 10 || phone.Length > 11 || phone[0] != '0')
                return WebApi.Err(1, "Số điện thoại không hợp lệ!");
            // Only other accounts' confirmed phones count as taken, not their pending numbers.
            if (st.Accounts.Any(x => x != r.User && x.Phone == phone))
                return WebApi.Err(1, "Số điện thoại đã được sử dụng!");
            r.User.PendingPhone = phone;
            st.IssueOtp(r.User, "0");
            return WebApi.Ok("", "Mã OTP đã được gửi tới số điện thoại " + MaskPhone(phone) + ".");
        }

        object UpdatePhone(Req r)
        {
            var a = r.User;
            string phone = r.Get("securityPhoneNumber").Trim();
            // When a number is pending, the submitted one must be it. Without a pending number,
            // any digit string is accepted given a purpose "0" OTP, which GetOtp type 0 then sends
            // to the current phone.
            if (!string.IsNullOrEmpty(a.PendingPhone) && phone != a.PendingPhone)
                return WebApi.Err(1, "Số điện thoại không khớp với số đã gửi OTP!");
            if (!Util.AllDigits(phone))
                return WebApi.Err(1, "Số điện thoại không hợp lệ!");
            if (!st.CheckOtp(a, r.Get("securityOtp"), "0"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            a.Phone = phone;
            a.PendingPhone = null;
            return WebApi.Ok("", "Cập nhật số điện thoại thành công.");
        }

        object SecurityLogin(Req r)
        {
            if (!st.CheckOtp(r.User, r.Get("otp"), "11"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            // Each successful call flips the setting, so the same route both turns two-factor on
            // and turns it off.
            r.User.TwoFactor = !r.User.TwoFactor;
            return WebApi.Ok("", r.User.TwoFactor ? "Đã bật đăng nhập bằng OTP." : "Đã tắt đăng nhập bằng OTP.");
        }

        object Safe(Req r)
        {
            var a = r.User;
            // Zero or negative amounts are refused before the direction is read.
            long amount = r.Money("SafeAmount");
            if (amount <= 0)
                return WebApi.Err(1, "Số tiền không hợp lệ!");
            // TypeSafe 0 moves coin into the safe with no OTP. Any other value withdraws and needs
            // a purpose "1" OTP. Coin 5000 and safe 0, depositing 2000, gives coin 3000 and safe
            // 2000, and the sum is unchanged.
            if (r.Int("TypeSafe") == 0)
            {
                if (amount > a.Coin)
                    return WebApi.Err(1, "Số dư không đủ!");
                a.Coin -= amount;
                a.Safe += amount;
            }
            else
            {
                if (amount > a.Safe)
                    return WebApi.Err(1, "Số tiền trong két không đủ!");
                if (!st.CheckOtp(a, r.Get("Otp"), "1"))
                    return WebApi.Err(1, "Mã OTP không đúng!");
                a.Safe -= amount;
                a.Coin += amount;
            }
            return WebApi.Ok(new { safeAmount = a.Safe, userMoney = a.Coin }, r.Int("TypeSafe") == 0 ? "Cất tiền vào két thành công." : "Rút tiền từ két thành công.");
        }

        /// <summary>
        /// GetListGameLock looks up every game's Cate here, so a game whose category is missing
        /// from this table makes that route throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<int, string> CateNames = new Dictionary<int, string>
        {
            { State.CateCardGames, "Game bài" }, { State.CateSlots, "Slot" }, { State.CateSport, "Thể thao" },
            { State.CateCockFight, "Đá gà" }, { State.CateMiniGames, "Mini game" },
        };

        object GetListGameLock(Req r)
        {
            var a = r.User;
            // Answers a bare list, not an envelope. Groups follow the order in which each category
            // first appears in st.Games. Id packs category and game, so category 2 and game 13
            // give 2013. The lock key for that game is "2:13".
            return st.Games.GroupBy(g => g.Cate).Select(grp => new
            {
                CateName = CateNames[grp.Key],
                ListGame = grp.Select(g => new
                {
                    Id = g.Cate * 1000 + g.Id,
                    UserId = a.Id,
                    GameCateId = g.Cate,
                    GameId = g.Id,
                    GameName = g.Name,
                    IsPlay = !a.LockedGames.Contains(g.Cate + ":" + g.Id),
                }).ToList(),
            }).ToList();
        }

        object UpdateGameLock(Req r)
        {
            var a = r.User;
            // The OTP is checked before the list is parsed.
            if (!st.CheckOtp(a, r.Get("OtpsecurityGame"), "11"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            try
            {
                // Expects a JSON array of objects with integer GameCateId and GameId and a boolean
                // IsPlay. A missing or mistyped property gives the error below. Changes made for
                // earlier items in the array stay applied.
                using var doc = JsonDocument.Parse(r.Get("LstLockGame"));
                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    string key = item.GetProperty("GameCateId").GetInt32() + ":" + item.GetProperty("GameId").GetInt32();
                    if (item.GetProperty("IsPlay").GetBoolean())
                        a.LockedGames.Remove(key);
                    else
                        a.LockedGames.Add(key);
                }
            }
            catch (Exception)
            {
                return WebApi.Err(1, "Dữ liệu không hợp lệ!");
            }
            return WebApi.Ok("", "Cập nhật khóa game thành công.");
        }

        object GetVipInfo(Req r)
        {
            // One entry per VIP name, so State.VipThresholds needs at least as many entries. Id
            // counts from 1 and Levels from 0.
            var list = State.VipNames.Select((n, i) => (object)new
            {
                Id = i + 1,
                Levels = i,
                Point = State.VipThresholds[i],
                ImageVip = st.Settings.BaseUrl + "icons/vip_" + i + ".png",
                Name = n,
            }).ToList();
            return WebApi.Ok(new { Entities = list, Count = list.Count });
        }

        /// <summary>
        /// A null account, as from an unsigned GetGameListNew, shows no game as locked. The icon
        /// URL follows the same cate_id pattern as the lock key, for example "icons/2_13.png".
        /// </summary>
        object GameItem(GameDef g, Account a) => new
        {
            Id = g.Id,
            IdImage = g.Id,
            CateId = g.Cate,
            WalletId = g.WalletId,
            Status = g.Status,
            Name = g.Name,
            UrlGame = "",
            UrlImage = st.Settings.BaseUrl + "icons/" + g.Cate + "_" + g.Id + ".png",
            Lock = a != null && a.LockedGames.Contains(g.Cate + ":" + g.Id),
        };

        /// <summary>Bare array of tabs; tab 0 holds the hot and new games.</summary>
        object GetGameListNew(Req r) => State.Tabs.Select(t => new
        {
            Id = t.Id,
            Name = t.Name,
            ListGame = st.Games.Where(g => t.Id == 0 ? g.Status == 2 || g.Status == 0 : g.Tab == t.Id).Select(g => GameItem(g, r.User)).ToList(),
        }).ToList();

        object GetGameData(Req r)
        {
            int id = r.Int("gameId", -1);
            // Only card games and slots have room data. A missing gameId becomes -1.
            var g = st.Games.FirstOrDefault(x => x.Id == id && (x.Cate == State.CateCardGames || x.Cate == State.CateSlots));
            if (g == null)
                return WebApi.Err(1, "Game không tồn tại!");
            bool slot = g.Cate == State.CateSlots;
            // Slots get three bet levels and other games six. min_ciao is ten times the lowest
            // bet, which is 1000 for both.
            var bets = slot ? new List<int> { 100, 1000, 10000 } : new List<int> { 100, 500, 1000, 5000, 10000, 50000 };
            return WebApi.Ok(new List<object>
            {
                new
                {
                    tt = 1,
                    gid = g.Id,
                    grid = 1,
                    name = g.Name,
                    host = st.Settings.host,
                    port = st.Settings.sfs_port,
                    desc = g.Name,
                    type = g.Cate,
                    strees = "",
                    max_player = g.Id == 13 || g.Id == 18 ? 20 : 4,
                    min_ciao = bets[0] * 10,
                    bet = bets,
                    online = st.Accounts.Count(x => x.Token != null),
                    betArray = bets,
                    chipArray = new List<int> { 100, 500, 1000, 5000, 10000 },
                },
            });
        }

        object GetUrlGameNew(Req r)
        {
            // The wallet comes from the waletId field and defaults to the GO wallet.
            int cate = r.Int("cateId"), id = r.Int("gameId"), wallet = r.Int("waletId", State.WalletGo);
            // An unknown category/game pair still answers Ok, with an empty Url and a message
            // instead of an error.
            if (!st.Games.Any(g => g.Cate == cate && g.Id == id))
                return WebApi.Ok(new { Url = "", Money = 0 }, "Game đang bảo trì!");
            var a = r.User;
            // LatestGame is recorded before the wallet is read, and only as the game id.
            a.LatestGame = id.ToString();
            // The GO wallet reports coin. Other wallets report their stored balance, or 0 when the
            // account has none.
            long money = wallet == State.WalletGo ? a.Coin : a.Wallets.TryGetValue(wallet, out long m) ? m : 0;
            // For example, BaseUrl + "game/13?cateId=1&user=alice&gameplay=1&t=". The user name is
            // put in as it is.
            string url = st.Settings.BaseUrl + "game/" + id + "?cateId=" + cate + "&user=" + a.UserName + "&gameplay=1&t=";
            return WebApi.Ok(new { Url = url, Money = money });
        }
    }
}
