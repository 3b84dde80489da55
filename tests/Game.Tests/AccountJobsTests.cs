using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The account jobs A0-A9: boot checks, sign in, OTP, register, Facebook, forgot and change
    /// password, log out, session expiry and the user_config upload.</summary>
    public class AccountJobsTests : GameWorld
    {
        static int SignInError(string user, string password)
        {
            return Api("SignIn", null, ("UserName", user), ("Password", password), ("Captcha", "")).GetProperty("error").GetInt32();
        }

        static void SignOut()
        {
            Do("click LMainGame.ButtonSignOutClickListener");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin), what: "the login layer");
        }

        static void WaitNotice(string text)
        {
            See("txtNotify: " + text);
        }

        /// <summary>Boots with a changed copy of the remote-settings file.</summary>
        static void BootWithRemote(Func<string, string> change, Func<bool> ready)
        {
            StartServer();
            string normal = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
            string path = normal + ".variant.json";
            File.WriteAllText(path, change(File.ReadAllText(normal)));
            // The variable is swapped after the copy is written and restored in the finally block,
            // even when the boot fails or times out, so later boots read the normal file. The copy
            // sits beside it, e.g. "remote.json" gives "remote.json.variant.json", and it is
            // overwritten by each call.
            Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", path);
            try
            {
                Player.Program.Boot();
                // The boot counts as finished only when the Database exists and the caller's own
                // check holds.
                RunUntil(() => Database.Instance != null && ready(), what: "the boot");
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", normal);
            }
        }

        // ---- A0 boot checks ----

        [Fact]
        public void A0_BootFillsApiMapAndPicksTheLockOfThisVersion()
        {
            BootWithRemote(s => s.Replace("\"lock_android\": [{ \"version\": \"all_version\", \"lock_all\": false",
                    "\"lock_android\": [{ \"version\": \"0.9.0\", \"lock_all\": false, \"lock_nap\": false, \"lock_doi\": false }, { \"version\": \"" + Common.VersionGame() + "\", \"lock_all\": true"),
                () => WebServiceController.Instance?.apiLinkConfig?.Count > 0);

            Assert.Equal("SignIn", WebServiceController.Instance.apiLinkConfig[(int)WebServiceCode.Code.SignIn]);
            Assert.Equal("GetGameData?gameId=", WebServiceController.Instance.apiLinkConfig[(int)WebServiceCode.Code.GetGameData]);
            Assert.False(string.IsNullOrEmpty(Common.dictMessage[1]));
            Assert.True(Database.Instance.LockSetting().lock_all);
            Assert.StartsWith("== LLogin", Screen());
        }

        [Fact]
        public void A0_MaintenanceAndNewerVersionBlockTheLogin()
        {
            BootWithRemote(s => s.Replace("\"maintain\": { \"version\": \"\", \"platform\": \"\", \"msg\": \"\"",
                    "\"maintain\": { \"version\": \"all\", \"platform\": \"android\", \"msg\": \"Bảo trì đến 10h\""),
                () => Screen().Contains("txtMessage: Bảo trì đến 10h"));
            Assert.StartsWith("== LPopup", Screen());
            // A blocked boot never loads the API links. The ?? 0 treats a list that was never
            // built the same as an empty one.
            Assert.Equal(0, WebServiceController.Instance.apiLinkConfig?.Count ?? 0);

            // The first boot in this test has to be cleared before a second boot can start.
            EngineLoop.Reset();
            // 9.9.9 is higher than the game version, so the newer-version popup shows. Its OK
            // button only leads to a second message, and the login stays blocked.
            BootWithRemote(s => s.Replace("\"version_android\": { \"version\": \"1.0.0\"", "\"version_android\": { \"version\": \"9.9.9\""),
                () => Screen().Contains("Đã có phiên bản mới"));
            Do("click LPopup.ButtonOkClickListener");
            Assert.Contains("Hiện đã có phiên bản mới", Screen());
            Assert.StartsWith("== LPopup", Screen());
            Assert.Equal(0, WebServiceController.Instance.apiLinkConfig?.Count ?? 0);
        }

        // ---- A1 sign in ----

        [Fact]
        public void A1_SignInRunsTheChainToTheHomeLayer()
        {
            Boot();
            SignIn("demo");

            string screen = Screen();
            Assert.StartsWith("== LMainGame", screen);
            Assert.Contains("txtName: demo", screen);
            Assert.Contains("Chào mừng bạn đến với cổng game!", screen);
            var user = Api("GetUserMobile", WebServiceController.Instance.token, ("platform", "android")).GetProperty("data");
            Assert.Equal("demo", user.GetProperty("username").GetString());
            Assert.Equal("demo", Database.Instance.dLocal.dLocalModel.userName);
            // The account name is saved but the password is not.
            Assert.Equal("", Database.Instance.dLocal.dLocalModel.passWord);
        }

        [Fact]
        public void A1_WrongPasswordsLeadToACaptchaThatTheIssuedCodePasses()
        {
            string name = NewAccount().Name;
            Boot();
            var signIns = Count(WebServiceCode.Code.SignIn);
            LLogin login = Layer<LLogin>();

            Do("click LLogin.LoginButton");
            WaitNotice("'Tên đăng nhập' không được để trống!");
            Do("type LLogin.inpName " + name);
            Do("click LLogin.LoginButton");
            WaitNotice("'Mật khẩu' không được để trống!");
            // No SignIn request was sent, so both empty-field checks run on the client.
            Assert.Equal(0, signIns());

            Do("type LLogin.inpPass wrong1");
            for (int i = 1; i <= 3; i++)
            {
                Do("click LLogin.LoginButton");
                // Each answer is awaited before the next click, so every wrong password counts as
                // its own attempt. After the third attempt the captcha panel shows.
                RunUntil(() => signIns() == i, what: "sign-in answer " + i);
            }
            WaitNotice("Tên đăng nhập hoặc mật khẩu không đúng!");
            Assert.True(login.gCapcha.activeSelf);
            Assert.NotNull(login.imgCapcha.sprite);

            Do("type LLogin.inpPass 123456");
            Do("click LLogin.LoginButton");
            WaitNotice("Vui lòng nhập mã xác nhận!");
            Assert.True(UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin));

            // The captcha the server issued to this user is read back through the test-only
            // _captcha call.
            Do("type LLogin.inputCapcha " + Api("_captcha?user=" + name).GetProperty("data").GetString());
            Do("click LLogin.LoginButton");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");
            Assert.False(login.gCapcha.activeSelf);
        }

        // ---- A1 error 999 and A6 forced change ----

        [Fact]
        public void A6_Error999ForcesAPasswordChangeThenANewSignIn()
        {
            Boot();
            Do("type LLogin.inpName demoforce");
            Do("type LLogin.inpPass 123456");
            Do("click LLogin.LoginButton");
            RunUntil(() => Screen().Contains("txtButtonOk: CẬP NHẬT"), what: "the forced-change popup");
            Assert.Contains("Bạn cần đổi mật khẩu để tiếp tục chơi.", Screen());

            Do("click LPopup.ButtonOkClickListener");
            Assert.True(Layer<LChangePass>().isForceChangePass);
            Do("type LChangePass.inputPass 123456");
            Do("type LChangePass.inputPassNew forced12");
            Do("type LChangePass.inputPassRe forced12");
            Do("click LChangePass.ButtonConfirmClickListener");
            RunUntil(() => Screen().Contains("Đổi mật khẩu thành công! Xin vui lòng đăng nhập lại!"), what: "the success popup");
            // The forced change clears the token, so the new password only works through a fresh
            // sign-in.
            Assert.Equal("", WebServiceController.Instance.token);

            Do("click LPopup.ButtonOkClickListener");
            SignIn("demoforce", "forced12");
            Assert.Contains("txtName: demoforce", Screen());
        }

        // ---- A2 OTP sign-in ----

        [Fact]
        public void A2_TwoFactorAccountSignsInWithTheSentCode()
        {
            Boot();
            LLogin login = Layer<LLogin>();
            Do("type LLogin.inpName demo2fa");
            Do("type LLogin.inpPass 123456");
            Do("click LLogin.LoginButton");
            RunUntil(() => login.gLoginOTP.activeSelf, what: "the OTP panel");
            Assert.False(login.gLogin.activeSelf);

            // 000000 is taken not to be the code that was sent.
            Do("type LLogin.inputOTP 000000");
            Do("click LLogin.ButtonLoginOTPClickListener");
            WaitNotice("Mã OTP không đúng!");

            Do("type LLogin.inputOTP " + Otp("demo2fa", "login"));
            Do("click LLogin.ButtonLoginOTPClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");
            Assert.Contains("txtName: demo2fa", Screen());
            // After the OTP sign-in, the normal login panel is back and the OTP panel is hidden.
            Assert.True(login.gLogin.activeSelf);
            Assert.False(login.gLoginOTP.activeSelf);
        }

        // ---- A3 register ----

        [Fact]
        public void A3_RegisterChecksItsFieldsThenSignsTheNewAccountIn()
        {
            Boot();
            var signUps = Count(WebServiceCode.Code.SignUp);
            Do("click LLogin.gRegister.SetActive true");
            Do("click LLogin.ButtonRegisterMainClickListener");
            WaitNotice("'Tên đăng nhập' không được để trống!");
            // "new" plus 7 hex digits makes a 10-character name that differs on each run.
            string name = "new" + Guid.NewGuid().ToString("N").Substring(0, 7);
            Do("type LLogin.inputName " + name);
            Do("type LLogin.inputPass " + name);
            Do("click LLogin.ButtonRegisterMainClickListener");
            // The checks fire in this order: empty name, name equal to the password, length of 5
            // below 6, empty repeat, and repeat that does not match. Each step fixes one field so
            // the next check shows.
            WaitNotice("'Tên đăng nhập' và 'Mật khẩu' không được trùng nhau!");
            Do("type LLogin.inputPass 12345");
            Do("click LLogin.ButtonRegisterMainClickListener");
            WaitNotice("Độ dài 'Mật khẩu' phải từ 6 đến 20 kí tự!");
            Do("type LLogin.inputPass 123456");
            Do("click LLogin.ButtonRegisterMainClickListener");
            WaitNotice("'Nhập lại mật khẩu' không được để trống!");
            Do("type LLogin.inputPass2 1234567");
            Do("click LLogin.ButtonRegisterMainClickListener");
            WaitNotice("'Nhập lại mật khẩu' không đúng!");
            // None of the failed attempts reached the server.
            Assert.Equal(0, signUps());

            Do("type LLogin.inputPass2 123456");
            Do("click LLogin.ButtonRegisterMainClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");
            Assert.Contains("txtName: " + name, Screen());
            Assert.Equal(1, signUps());
            // Error 0 from a direct SignIn shows the account exists with this password.
            Assert.Equal(0, SignInError(name, "123456"));
        }

        // ---- A4 Facebook ----

        [Fact]
        public void A4_FacebookSignInOpensTheHomeLayerOfThatAccount()
        {
            string name = "fb" + Guid.NewGuid().ToString("N").Substring(0, 7);
            // This variable chooses the account that the Facebook sign-in returns. It is cleared
            // in the finally block so other tests sign in normally.
            Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", name);
            try
            {
                Boot();
                // Out of reach of the server, the answer has no body: the loading view goes and the
                // notice shows.
                WithTheApiOutOfReach(() =>
                {
                    Do("click LLogin.ButtonLoginFBClickListener");
                    WaitNotice("Kết nối không ổn định! Hãy kiểm tra lại kết nối mạng.");
                    Assert.False(UILayerController.Instance.IsLoading);
                });

                Do("click LLogin.ButtonLoginFBClickListener");
                RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");
                Assert.Contains("txtName: " + name, Screen());
                Assert.Equal(Database.LoginType.Facebook, Database.Instance.typeLogin);
                SignOut();

                // A Facebook account with two-factor sign-in stays a Facebook login after the OTP
                // and saves no name typed in the login form.
                Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", "demo2fa");
                Do("type LLogin.inpName " + name);
                Do("click LLogin.ButtonLoginFBClickListener");
                RunUntil(() => Layer<LLogin>().gLoginOTP.activeSelf, what: "the OTP panel");
                Do("type LLogin.inputOTP " + Otp("demo2fa", "login"));
                Do("click LLogin.ButtonLoginOTPClickListener");
                RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", null);
            }
            // These checks come after the variable is cleared. The state they read was already set
            // by the sign-in.
            Assert.Contains("txtName: demo2fa", Screen());
            Assert.Equal(Database.LoginType.Facebook, Database.Instance.typeLogin);
            Assert.Equal("", Database.Instance.dLocal.dLocalModel.userName);
        }

        // ---- A5 forgot password ----

        [Fact]
        public void A5_ForgotPasswordInTwoStepsSetsTheNewPassword()
        {
            var (name, phone) = NewAccount(true);
            Boot();
            Do("click LLogin.ButtonFogotPasswordClickListener");
            Assert.Contains("txtButton: TIẾP TỤC", Screen());
            Do("type LForgotPassword.inputAccount " + name);
            // 0900000000 is taken not to be the phone of the new account.
            Do("type LForgotPassword.inputPhone 0900000000");
            Do("click LForgotPassword.ButtonAcceptClickListener");
            WaitNotice("Tên đăng nhập hoặc số điện thoại không đúng!");
            Assert.Contains("txtButton: TIẾP TỤC", Screen());

            Do("type LForgotPassword.inputPhone " + phone);
            Do("click LForgotPassword.ButtonAcceptClickListener");
            RunUntil(() => Screen().Contains("txtButton: ĐỒNG Ý"), what: "step 2");
            Do("type LForgotPassword.inputPass reset123");
            Do("type LForgotPassword.inputRePass reset124");
            // The OTP field is filled so the only error left is the password mismatch.
            Do("type LForgotPassword.inputOTP 1");
            Do("click LForgotPassword.ButtonAcceptClickListener");
            WaitNotice("'Nhập lại mật khẩu' không đúng!");
            Do("type LForgotPassword.inputRePass reset123");
            Do("type LForgotPassword.inputOTP " + Otp(name, "8"));
            Do("click LForgotPassword.ButtonAcceptClickListener");
            RunUntil(() => Screen().Contains("Lấy lại mật khẩu thành công."), what: "the success popup");
            Assert.DoesNotContain("== LForgotPassword", Screen());
            Assert.Equal(0, SignInError(name, "reset123"));
        }

        // ---- A6 voluntary change ----

        [Fact]
        public void A6_ChangePasswordWithTheOtpFromTheProfile()
        {
            string name = NewAccount(true).Name;
            Boot();
            SignIn(name);
            Do("click LMainGame.ButtonShowInfoClickListener");
            // A new display name first: the login form keeps the account name.
            Do("click LUserInfo.tabInfo.ButtonUpdateListener 1");
            Do("type LUserInfo.tabSecurity.inpMail Ten " + name);
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            RunUntil(() => Database.Instance.UserInfo().displayName == "Ten " + name, what: "the new name");
            Do("click LUserInfo.tabInfo.ButtonChangePasswordListener");
            Do("click LChangePass.ButtonGetOTPClickListener");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => Screen().Contains("Mã OTP đã được gửi tới số điện thoại"), what: "the OTP popup");
            // The home layer below answers GetOTP with the same popup, so two are open.
            while (UILayerController.Instance.ShowingLayers.Any(l => l is LPopup)) Do("click LPopup.ButtonOkClickListener");

            Do("type LChangePass.inputPass 123456");
            Do("type LChangePass.inputPassNew changed1");
            Do("type LChangePass.inputPassRe changed1");
            Do("type LChangePass.inputOTP " + Otp(name, "7"));
            Do("click LChangePass.ButtonConfirmClickListener");
            RunUntil(() => Screen().Contains("txtMessage: Đổi mật khẩu thành công."), what: "the success popup");
            Assert.DoesNotContain("== LChangePass", Screen());
            Assert.Equal(0, SignInError(name, "changed1"));
            // The saved login name stays the account name and does not change to the new display
            // name.
            Assert.Equal(name, Database.Instance.dLocal.dLocalModel.userName);
        }

        [Fact]
        public void PasswordFormsCheckTheirFieldsAndSendNothing()
        {
            Boot();
            SignIn("demo");
            var changes = Count(WebServiceCode.Code.ChangePass);
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.tabInfo.ButtonChangePasswordListener");
            Do("click LChangePass.ButtonConfirmClickListener");
            WaitNotice("Chưa nhập đủ thông tin!");
            Do("type LChangePass.inputPass 123456");
            // The same text goes in both fields, so the whitespace check is what fails. The next
            // two steps fail only on length, then only on the mismatch.
            Do("type LChangePass.inputPassNew abc 123");
            Do("type LChangePass.inputPassRe abc 123");
            Do("click LChangePass.ButtonConfirmClickListener");
            WaitNotice("'Mật khẩu' không được chứa khoảng trắng.");
            Do("type LChangePass.inputPassNew abc12");
            Do("click LChangePass.ButtonConfirmClickListener");
            WaitNotice("Độ dài 'Mật khẩu' phải từ 6 đến 20 kí tự.");
            Do("type LChangePass.inputPassNew abc123");
            Do("click LChangePass.ButtonConfirmClickListener");
            WaitNotice("'Nhập lại mật khẩu' không đúng.");
            Do("click LChangePass.Close");
            Do("click LUserInfo.Close");

            // This counter starts before the forgot-password attempt, so it counts only that
            // attempt's requests.
            var steps = Count(WebServiceCode.Code.OTPForgotPass);
            SignOut();
            Do("click LLogin.ButtonFogotPasswordClickListener");
            Do("type LForgotPassword.inputAccount demo");
            // The phone field is left empty, so the form stops at the first step.
            Do("click LForgotPassword.ButtonAcceptClickListener");
            WaitNotice("Chưa nhập đủ thông tin!");
            Assert.Contains("txtButton: TIẾP TỤC", Screen());
            Assert.Equal(0, changes());
            Assert.Equal(0, steps());
            // No loading view is left behind by checks that sent nothing.
            Assert.False(UILayerController.Instance.IsLoading);
        }

        // ---- A7 log out ----

        [Fact]
        public void A7_LogOutReturnsToTheLoginLayer()
        {
            Boot();
            SignIn("demo");
            Do("click LMainGame.ButtonSignOutClickListener");
            Assert.Contains("Bạn có muốn đăng xuất không?", Screen());
            Do("click LPopup.ButtonOkClickListener");

            // The test also waits for the loading view to close, because the login layer can
            // appear before the sign-out finishes.
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin) && !UILayerController.Instance.IsLoading, what: "the login layer");
            Assert.StartsWith("== LLogin", Screen());
            Assert.Equal("", WebServiceController.Instance.token);
            Assert.Equal("", Database.Instance.dLocal.dLocalModel.userName);
        }

        // ---- A8 session expiry ----

        [Fact]
        public void A8_SignInElsewhereSendsThisClientBackToLogin()
        {
            string name = NewAccount().Name;
            Boot();
            SignIn(name);
            // The mail poll that finds it goes on after the app was paused and resumed,
            EngineLoop.Pause(true);
            EngineLoop.Pause(false);
            Func<int> mailPolls = Count(WebServiceCode.Code.GetMailNoti);
            // The timeout is 30 s, because the poll does not start right away.
            RunUntil(() => mailPolls() > 0, 30, "the mail poll after the resume");
            // and after Tai Xiu opened.
            RunUntil(() => Field<ESTaiXiu>(MenuMiniGame.Instance, "esTaiXiu").isLogin, what: "the first Tai Xiu poll");
            Do("click MenuMiniGame.ButtonGameTaiXiu");
            RunUntil(() => Layer<LGameTaiXiu>() != null, what: "the Tai Xiu layer");
            // A second sign-in through the API replaces this client's session. The next poll from
            // the client gets the expiry answer.
            Assert.Equal(0, SignInError(name, "123456"));

            RunUntil(() => Screen().Contains("Phiên đăng nhập của bạn đã hết hạn"), 30, "the expiry popup");
            // After the expiry, every other layer is closed and only the login layer and the popup
            // remain.
            Assert.True(UILayerController.Instance.ShowingLayers.All(l => l is LLogin || l is LPopup));
        }

        // ---- A9 user_config upload ----

        [Fact]
        public void A9_ProfileGoesOnceToTheUserConfigLink()
        {
            string name = NewAccount(true).Name, nophone = NewAccount().Name;
            // Counts the rows that the test server recorded for this user on the user_config link.
            Func<string, int> records = user => Api("_userconfig").EnumerateArray().Count(r => r.GetProperty("username").GetString() == user);
            Boot();
            SignIn(name);
            RunUntil(() => records(name) == 1, what: "the upload");
            JsonElement record = Api("_userconfig").EnumerateArray().First(r => r.GetProperty("username").GetString() == name);
            Assert.Equal(Database.Instance.UserInfo().uid, record.GetProperty("id").GetString());
            Assert.Equal(Database.Instance.UserInfo().phone, record.GetProperty("phone").GetString());
            // The record holds vippoint as the string "0", not as a number.
            Assert.Equal("0", record.GetProperty("vippoint").GetString());

            SignOut();
            SignIn(name);
            SignOut();
            var mailPolls = Count(WebServiceCode.Code.GetMailNoti);
            SignIn(nophone);
            // The first mail poll comes 10 s after the home layer shows, long after the uploads.
            RunUntil(() => mailPolls() > 0, 30, "the mail poll");
            Assert.Equal(1, records(name));
            Assert.Equal(0, records(nophone));
        }
    }
}
