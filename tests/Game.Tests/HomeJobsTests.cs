/*
 * Drives the home screen and profile of the game client through UI commands typed as a player
 * would, and checks both what the screen shows and what the server stores. Home boots and signs
 * in, then waits for the home game list. After that, tests issue Do commands whose paths name a
 * layer, a child and a handler, and use RunUntil to wait on frames for server answers. Tile turns
 * a game's name into the index used in those paths. Profile reads the server's record for the
 * client's token, and Popup and WebView read what the client put in front of the player. Tests
 * that rename, bank, verify, lock or buy start from a fresh NewAccount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home and profile jobs (B1-B9, C1-C9), typed as a player types them.</summary>
    public class HomeJobsTests : GameWorld
    {
        /// <summary>
        /// Gives the server's view of the signed-in account: the data object of GetUserMobile,
        /// called with the client's current token. Tests use it to check that a change reached the
        /// server and not only the local Database.
        /// </summary>
        static JsonElement Profile()
        {
            return Api("GetUserMobile", WebServiceController.Instance.token).GetProperty("data");
        }

        /// <summary>
        /// True only when an LPopup layer is open and its message matches exactly. With no popup it
        /// returns false instead of failing, so it can sit inside RunUntil predicates.
        /// </summary>
        static bool Popup(string message)
        {
            LPopup p = Layer<LPopup>();
            return p != null && p.txtMessage.text == message;
        }

        /// <summary>
        /// Waits until an active tile carries the name, then returns its position in the full Tiles
        /// list, inactive tiles counted. That position is spliced into LMainGame.uiGameItems.N
        /// command paths.
        /// </summary>
        static int Tile(string name)
        {
            RunUntil(() => Tiles().Any(t => t.gameObject.activeSelf && t.mGameInfo.Name == name), what: "the tile " + name);
            return Tiles().FindIndex(t => t.gameObject.activeSelf && t.mGameInfo.Name == name);
        }

        /// <summary>
        /// The Tài Xỉu tile is the signal that the home game list has arrived, so callers can click
        /// tiles without racing it.
        /// </summary>
        static void Home(string user)
        {
            Boot();
            SignIn(user);
            Tile("Tài Xỉu");
        }

        [Fact]
        public void B1_B9_TabsTilesBadgesAndNoticesMarquee()
        {
            // On the default tab, Tài Xỉu shows status sprite game_status_2. The slot jackpot
            // overlay fills in later, hence the wait instead of a plain assertion.
            Home("demo");
            string screen = Screen();
            Assert.Contains("txtName: GAME BÀI", screen);
            Assert.Contains("Chào mừng bạn đến với cổng game!", screen);
            Assert.Equal("game_status_2", Tiles()[Tile("Tài Xỉu")].imgStatus.sprite.name);
            RunUntil(() => Screen().Contains("txtValue: 5.000.000"), what: "the slot's jackpot overlay");

            // Tab 1 swaps the tile set: Tài Xỉu leaves, exactly six tiles stay active, and Phỏm
            // shows no status image.
            Do("click LMainGame.gObjTabs.1.UILMainGameTab.ButtonTabClickListener");
            RunUntil(() => Screen().Contains("txtName: Mậu Binh"), what: "the card games tab");
            Assert.DoesNotContain("txtName: Tài Xỉu", Screen());
            Assert.Equal(6, Tiles().Count(t => t.gameObject.activeSelf));
            Assert.False(Tiles()[Tile("Phỏm")].imgStatus.gameObject.activeSelf);
            // Tab 2 is read without an extra wait beyond the one inside Tile, expecting sprite
            // game_status_3 on Vòng Quay May Mắn.
            Do("click LMainGame.gObjTabs.2.UILMainGameTab.ButtonTabClickListener");
            Assert.Equal("game_status_3", Tiles()[Tile("Vòng Quay May Mắn")].imgStatus.sprite.name);
        }

        [Fact]
        public void B6_ReadMailOnceLowersUnreadCountAndTellsServer()
        {
            // A fresh account starts with one unread mail addressed to its own name, which the
            // list and detail texts check.
            string user = NewAccount().Name;
            Home(user);
            Assert.Equal(1, Database.Instance.UserInfo().new_mess);
            Do("click LMainGame.ButtonMailClickListener");
            RunUntil(() => Layer<LMail>() != null && Screen().Contains("Chào mừng " + user), what: "the mail list");

            // Opening the detail lowers the local count at once, while the server's count changes
            // later, so only the server check polls.
            Do("click LMail.scroll.content.0.UILMail.ButtonViewInfoClickListener");
            Assert.Contains("detail: Chào mừng " + user + " đến với trò chơi!", Screen());
            Assert.Equal(0, Database.Instance.UserInfo().new_mess);
            RunUntil(() => Profile().GetProperty("new_mess").GetInt32() == 0, what: "ReadMail on the server");
            // Opening the same mail a second time must leave the count at zero, not lower it
            // again.
            Do("click LMail.scroll.content.0.UILMail.ButtonViewInfoClickListener");
            Assert.Equal(0, Database.Instance.UserInfo().new_mess);
            Do("click LMail.Close");
            // With nothing unread, the mail badge on the home layer must be hidden after the mail
            // layer is gone.
            RunUntil(() => Layer<LMail>() == null, what: "the mail layer to close");
            Assert.False(Layer<LMainGame>().gNotiMail.activeSelf);

            // Opened again, the mailbox shows its list, and the mail reads again.
            Do("click LMainGame.ButtonMailClickListener");
            RunUntil(() => Layer<LMail>() != null && Layer<LMail>().scroll.gameObject.activeSelf, what: "the mail list again");
            // The detail view from the previous visit must not reappear over the list.
            Assert.False(Layer<LMail>().scrollDetail.activeSelf);
            Do("click LMail.scroll.content.0.UILMail.ButtonViewInfoClickListener");
            Assert.Contains("detail: Chào mừng " + user + " đến với trò chơi!", Screen());
        }

        [Fact]
        public void C1_SettingsAreSavedLocallyAndKeptAcrossRestart()
        {
            Home(NewAccount().Name);
            // Music starts on for a new account. Each toggle command sets the control's value and
            // the click after it runs the matching handler. The checks after the restart show what
            // those handlers stored.
            Do("click LMainGame.ButtonShowInfoClickListener");
            Assert.Contains("txtLevel: Cấp độ:", Screen());
            Assert.True(Layer<LUserInfo>().tabInfo.toggleMusic.isOn);
            Do("toggle LUserInfo.tabInfo.toggleMusic off");
            Do("click LUserInfo.tabInfo.ToggleSound");
            Do("toggle LUserInfo.tabInfo.toggleQuantity off");
            Do("click LUserInfo.tabInfo.ToggleHighQuantity");
            Do("toggle LUserInfo.tabInfo.toggleInvite on");
            Do("click LUserInfo.tabInfo.ToggleCantInvite");
            // Clearing the cache asks for confirmation first; the second OK dismisses the success
            // popup.
            Do("click LUserInfo.tabInfo.ButtonClearCacheClickListener");
            Do("click LPopup.ButtonOkClickListener");
            Assert.True(Popup("Xóa Cache thành công!"));
            Do("click LPopup.ButtonOkClickListener");

            // Opened again, the profile shows its info tab.
            Do("click LUserInfo.Close");
            // One frame runs between closing and reopening the profile.
            EngineLoop.Run(1);
            Do("click LMainGame.ButtonShowInfoClickListener");
            RunUntil(() => Screen().Contains("txtLevel: Cấp độ:"), what: "the profile again");

            // Reset followed by Boot plays the part of an app restart. The flags can then only
            // come from local storage: music off gives isOffSound, quality off gives
            // isLowQuantity, and invite on gives cantInvite.
            EngineLoop.Reset();
            Boot();
            DLocalModel saved = Database.Instance.dLocal.dLocalModel;
            Assert.True(saved.isOffSound && saved.isLowQuantity && saved.cantInvite);
        }

        [Fact]
        public void C3_RenameRefusesSameNameThenChangesIt()
        {
            string user = NewAccount().Name;
            Home(user);
            Do("click LMainGame.ButtonShowInfoClickListener");
            // Button 1 on the info tab leads to the form whose name input is inpMail. The account
            // name itself and an empty field are each refused with a popup before a valid name is
            // tried.
            Do("click LUserInfo.tabInfo.ButtonUpdateListener 1");
            Do("type LUserInfo.tabSecurity.inpMail " + user);
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            Assert.True(Popup("Tên nhân vật không được trùng với tên tài khoản."));
            Do("click LPopup.ButtonOkClickListener");
            Do("type LUserInfo.tabSecurity.inpMail");
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            Assert.True(Popup("Không được bỏ trống thông tin."));
            Do("click LPopup.ButtonOkClickListener");

            Do("type LUserInfo.tabSecurity.inpMail Rong Vang");
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            // The new name must reach the home header, the profile text and the server's
            // displayName.
            RunUntil(() => Layer<LMainGame>().txtName.text == "Rong Vang", what: "the new name");
            Assert.Contains("txtUserName: Rong Vang", Screen());
            Assert.Equal("Rong Vang", Profile().GetProperty("displayName").GetString());
        }

        [Fact]
        public void C7_SafeDepositThenWithdrawWithOtp()
        {
            // NewAccount(true) yields an account with coins; the numbers below imply a balance of
            // 100,000.
            string user = NewAccount(true).Name;
            Home(user);
            Do("click LMainGame.ButtonSaveMoneyClickListener");
            // Transferring with an empty amount is refused before any request.
            Do("click LUserInfo.TabSaveMoney.ButtonChuyenClickListener");
            Assert.True(Popup("Không được bỏ trống thông tin."));
            Do("click LPopup.ButtonOkClickListener");
            // The value-change handler cuts an amount above the balance down to it: 500,000
            // becomes 100.000.
            Do("type LUserInfo.TabSaveMoney.inputMoney 500000");
            Do("click LUserInfo.TabSaveMoney.InputFieldValueChange");
            Assert.Equal("100.000", Layer<LUserInfo>().TabSaveMoney.inputMoney.text);
            Do("type LUserInfo.TabSaveMoney.inputMoney 60000");
            // The deposit needs no OTP. 60,000 moves to the safe, leaving 40,000 coin, and both
            // safe texts show 60.000.
            Do("click LUserInfo.TabSaveMoney.ButtonChuyenClickListener");
            RunUntil(() => Screen().Contains("txtGoldSave: 60.000"), what: "the deposit");
            Assert.Contains("txtKetSat: 60.000", Screen());
            Do("click LPopup.ButtonOkClickListener");

            Do("click LUserInfo.TabSaveMoney.ButtonSelectTab 1");
            Do("type LUserInfo.TabSaveMoney.inputMoney 70000");
            // A 70,000 withdrawal is cut to 59.000, which leaves 1,000 in the safe, as the final
            // checks show.
            Do("click LUserInfo.TabSaveMoney.InputFieldValueChange");
            Assert.Equal("59.000", Layer<LUserInfo>().TabSaveMoney.inputMoney.text);
            // The withdrawal is refused until an OTP is typed. The OTP button asks for
            // confirmation, and the code is read with Otp once it exists.
            Do("click LUserInfo.TabSaveMoney.ButtonChuyenClickListener");
            Assert.True(Popup("Chưa nhập mã OTP."));
            Do("click LPopup.ButtonOkClickListener");
            Do("click LUserInfo.TabSaveMoney.ButtonOTPClickListener");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => Otp(user, "1") != null, what: "the safe OTP");
            Do("type LUserInfo.TabSaveMoney.inputOTP " + Otp(user, "1"));
            Do("click LUserInfo.TabSaveMoney.ButtonChuyenClickListener");
            RunUntil(() => Screen().Contains("txtGoldSave: 1.000"), what: "the withdrawal");
            // End state on the server: 1,000 in the safe and 40,000 + 59,000 = 99,000 coin.
            JsonElement p = Profile();
            Assert.Equal(1000, p.GetProperty("safeAmout").GetDouble());
            Assert.Equal(99000, p.GetProperty("coin").GetDouble());
        }

        static string WebView()
        {
            // URL of the most recently shown web view, or null when none has been shown.
            return UniWebView.Shown.Select(v => v.Url).LastOrDefault();
        }

        [Fact]
        public void B2_TilesLaunchLobbyAndMiniGameRefuseMaintenanceIgnoreComingSoon()
        {
            Home("demo");
            // Đào Mỏ on the default tab opens its own game layer directly.
            Do("click LMainGame.uiGameItems." + Tile("Đào Mỏ") + ".ButtonChooseClickListener");
            RunUntil(() => UILayerController.Instance.IsLayerExisted(UILayerKey.LGameDaoMo), what: "the Dao Mo layer");

            Do("click LMainGame.gObjTabs.2.UILMainGameTab.ButtonTabClickListener");
            // Vòng Quay May Mắn, the tile with game_status_3 in the tab test, does nothing on
            // click: no loading and no popup.
            Do("click LMainGame.uiGameItems." + Tile("Vòng Quay May Mắn") + ".ButtonChooseClickListener");
            Assert.False(UILayerController.Instance.IsLoading);
            Assert.Null(Layer<LPopup>());
            Do("click LMainGame.gObjTabs.1.UILMainGameTab.ButtonTabClickListener");
            // Phỏm gets the maintenance popup and starts no loading.
            Do("click LMainGame.uiGameItems." + Tile("Phỏm") + ".ButtonChooseClickListener");
            Assert.True(Popup("Game đang được bảo trì! Xin vui lòng quay lại sau!"));
            Assert.False(UILayerController.Instance.IsLoading);
            Do("click LPopup.ButtonOkClickListener");
            // Sâm Lốc opens the card game lobby and records 16 as the current game.
            Do("click LMainGame.uiGameItems." + Tile("Sâm Lốc") + ".ButtonChooseClickListener");
            RunUntil(() => Layer<LLobby>() != null, what: "the card game lobby");
            Assert.Equal(16, Database.Instance.currentGame);
        }

        [Fact]
        public void B2_SlotTileRequestsItsSlotLayer()
        {
            Home("demo");
            Do("click LMainGame.gObjTabs.3.UILMainGameTab.ButtonTabClickListener");
            // Tab 3's Võ Lâm tile opens the 20-line slot layer and records 20 as the current game.
            Do("click LMainGame.uiGameItems." + Tile("Võ Lâm") + ".ButtonChooseClickListener");
            RunUntil(() => UILayerController.Instance.IsLayerExisted(UILayerKey.LGameSlot20LineType1), what: "the slot layer");
            Assert.Equal(20, Database.Instance.currentGame);
        }

        [Fact]
        public void B3_WebGamesWithEmptyWalletOfferTransferTrialOrPlay()
        {
            Home(NewAccount().Name);
            Do("click LMainGame.gObjTabs.3.UILMainGameTab.ButtonTabClickListener");
            // With an empty wallet the tile offers a transfer. The cancel button, labelled as a
            // trial, opens the web game instead, with gameplay=0 at the end of the URL.
            Do("click LMainGame.uiGameItems." + Tile("Slot Web") + ".ButtonChooseClickListener");
            RunUntil(() => Popup("Bạn chưa có tiền trong ví Slot. Hãy chuyển quỹ để chơi game!"), what: "the slot wallet popup");
            Assert.Contains("txtButtonCancel: CHƠI THỬ", Screen());
            Do("click LPopup.ButtonCancelClickListener");
            RunUntil(() => WebView() != null, what: "the trial web view");
            Assert.EndsWith("&gameplay=0", WebView());
            Assert.Contains("txtTitle: Slot Web", Screen());
            Do("click LWebView.Close");

            Do("click LMainGame.gObjTabs.4.UILMainGameTab.ButtonTabClickListener");
            // The sport tile on tab 4 takes the same route. Its URL carries cateid=4 and ends with
            // the gameToken from the local profile.
            Do("click LMainGame.uiGameItems." + Tile("Thể Thao") + ".ButtonChooseClickListener");
            RunUntil(() => Popup("Bạn chưa có tiền trong ví Thể Thao. Hãy chuyển quỹ để chơi game!"), what: "the sport wallet popup");
            Do("click LPopup.ButtonCancelClickListener");
            RunUntil(() => WebView() != null && WebView().Contains("cateid=4"), what: "the sport web view");
            Assert.EndsWith(Database.Instance.UserInfo().gameToken, WebView());
        }

        [Fact]
        public void B4_B5_SupportNewsAndEventPagesInTheWebView()
        {
            Home("demo");
            // Waits for the first event banner effect before clicking. Each button then opens the
            // web view on its own page, checked by URL suffix and, for two of them, by title.
            RunUntil(() => Layer<LMainGame>().gEfectEvent[0].activeSelf, what: "CheckEvent's banner");
            Do("click LMainGame.ButtonFullVersionClickListener");
            Assert.EndsWith("/page/support", WebView());
            Assert.Contains("txtTitle: Hỗ trợ khách hàng", Screen());
            Do("click LWebView.Close");
            Do("click LMainGame.ButtonEventClickListener");
            Assert.EndsWith("/page/news", WebView());
            Do("click LWebView.Close");
            Do("click LMainGame.ButtonGiftCodeClickListener");
            Assert.EndsWith("/event/news", WebView());
            Assert.Contains("txtTitle: Sự kiện", Screen());
        }

        [Fact]
        public void B7_TopJackpotsOfAllGamesListTheSlotJackpotJustWon()
        {
            // Opens slot 21 through SlotJobsTests and spins with test spin 3 until the last result
            // holds a jackpot. result is assigned inside the predicate, so the winning result
            // stays available for the row check.
            var slot = SlotJobsTests.OpenSlot<LGameSlot20LineType1>(21);
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 3");
            ESSlotType1Result result = null;
            RunUntil(() => (result = Field<ESSlotType1Result>(slot, "lastResult")) != null && result.jackpot > 0, what: "the jackpot");
            Do("click LGameSlot20LineType1.ButtonBackClickListener");
            // Leaving the slot asks for confirmation before the home layer returns.
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LMainGame), what: "the home layer");

            Do("click MenuTableTopJackpot.ButtonOpenTopJackpot");
            RunUntil(() => Layer<LTopJackpot>() != null, what: "the top jackpot layer");
            // The first row must hold the slot player's name, the won amount formatted by
            // ConvertStringMoney and the game name Hoa Quả, in the indented layout Screen prints.
            Assert.Contains("txtStt: 1\n  txtName: " + SlotJobsTests.me + "\n  txtMoney: " + Common.ConvertStringMoney(result.jackpot) + "\n  txtGameName: Hoa Quả", Screen());
        }

        [Fact]
        public void B7_AnEmptyJackpotListShowsTheNoDataPopupInstead()
        {
            Home("demo");
            // Calls the web service callback directly with an OK status and an empty data array,
            // as if GetAllTopJackpot had answered that way. The no-data popup must show and the
            // layer must not open.
            var answer = Field<WebServiceController.WebServiceResponseDelegate>(WebServiceController.Instance, "OnWebServiceResponse");
            answer(WebServiceCode.Code.GetAllTopJackpot, WebServiceStatus.Status.OK, "[]", "{\"error\":0,\"data\":[]}");
            Assert.True(Popup("KHÔNG CÓ DỮ LIỆU"));
            Assert.Null(Layer<LTopJackpot>());
        }

        [Fact]
        public void B8_JackpotTickerByBetLevelJumpsToAGame()
        {
            Home("demo");
            // The ticker needs its first GetTopJackpot data before it is opened. It then shows the
            // 100 level first, with 500.000 among its amounts.
            RunUntil(() => MenuTopJackpot.Instance.top.data.Count > 0, what: "the first GetTopJackpot");
            Do("click MenuTopJackpot.ButtonOpenMenu");
            RunUntil(() => MenuTopJackpot.Instance.isOpen, what: "the ticker's open animation");
            RunUntil(() => Screen().Contains("txtValue: 500.000"), what: "the 100 level amounts");
            // Tab 2 selects the 10,000 level. The expected amounts come from the model's own data
            // for that bet, and more than three are needed for the order check to compare real
            // rows.
            Do("click MenuTopJackpot.ButtonTabClickListener 2");
            var expected = MenuTopJackpot.Instance.top.GetDataByBet(10000).Select(j => Common.ConvertStringMoney(j.GetAmount())).ToList();
            Assert.True(expected.Count > 3);
            List<UIMenuTopJackpot> rows = null;
            // rows is captured inside the predicate, so after the wait it holds the active rows in
            // the order that matched.
            RunUntil(() => (rows = MenuTopJackpot.Instance.uiItems.Where(u => u.gameObject.activeSelf).ToList())
                .Select(u => u.txtMoney.txtValue.text).SequenceEqual(expected), what: "the 10,000 level amounts");
            // The row index of Mini Poker becomes the argument of ButtonGameClickListener, which
            // must open that game's layer.
            int poker = rows.FindIndex(u => u.txtName.text == "Mini Poker");
            Do("click MenuTopJackpot.ButtonGameClickListener " + poker);
            RunUntil(() => UILayerController.Instance.IsLayerExisted(UILayerKey.LGameMiniPoker), what: "the Mini Poker layer");
        }

        [Fact]
        public void C2_ChangeAvatarFromThePickedImage()
        {
            // A blank 4x4 PNG is written to the data directory and its path put in GAME_PICK_IMAGE
            // for the avatar change. The finally clears the variable, so later tests in the
            // process do not see it.
            string image = System.IO.Path.Combine(dataDir, "me.png");
            Texture2D tex = new Texture2D(4, 4);
            System.IO.File.WriteAllBytes(image, tex.EncodeToPNG());
            Environment.SetEnvironmentVariable("GAME_PICK_IMAGE", image);
            try
            {
                Home(NewAccount().Name);
                string before = Profile().GetProperty("avatar_url").GetString();
                Do("click LMainGame.ButtonShowInfoClickListener");
                Do("click LUserInfo.tabInfo.ButtonChangeAvtClickListener");
                // The same sprite object, Common.avatar, must appear on the home header and the
                // profile tab, and the server's avatar_url must differ from before.
                RunUntil(() => Common.avatar != null && Layer<LMainGame>().imgAvatar.sprite == Common.avatar, what: "the new avatar");
                Assert.Same(Common.avatar, Layer<LUserInfo>().tabInfo.imgAvt.sprite);
                Assert.NotEqual(before, Profile().GetProperty("avatar_url").GetString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PICK_IMAGE", null);
            }
        }

        [Fact]
        public void C4_RegisterAndVerifyPhone()
        {
            string user = NewAccount().Name;
            Home(user);
            Do("click LMainGame.ButtonShowInfoClickListener");
            Assert.Contains("txtSDT: CHỜ CẬP NHẬT", Screen());
            // Button 0 leads to the phone form. Asking for a code with no number is refused, and
            // so is updating without an OTP.
            Do("click LUserInfo.tabInfo.ButtonUpdateListener 0");
            Do("click LUserInfo.tabSecurity.ButtonChangeCapchaListener");
            Assert.True(Popup("Cần nhập số điện thoại."));
            Do("click LPopup.ButtonOkClickListener");
            // Builds a random ten-digit number starting with 03. The popup masks its first six
            // characters, so 0312345678 shows as ******5678.
            string phone = "03" + new System.Random().Next(10000000, 99999999);
            Do("type LUserInfo.tabSecurity.inpPhone " + phone);
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            Assert.True(Popup("Vui lòng nhập mã OTP."));
            Do("click LPopup.ButtonOkClickListener");
            Do("click LUserInfo.tabSecurity.ButtonChangeCapchaListener");
            RunUntil(() => Popup("Mã OTP đã được gửi tới số điện thoại " + new string('*', 6) + phone.Substring(6) + "."), what: "VerifyPhone");
            Do("click LPopup.ButtonOkClickListener");
            // The code read with key "0" completes the update, which must reach the local profile
            // and the server.
            Do("type LUserInfo.tabSecurity.inpOTP " + Otp(user, "0"));
            Do("click LUserInfo.tabSecurity.ButtonUpdateSDTListener");
            RunUntil(() => Popup("Cập nhật số điện thoại thành công."), what: "UpdatePhone");
            Assert.Equal(phone, Database.Instance.UserInfo().phone);
            Assert.Equal(phone, Profile().GetProperty("phone").GetString());
        }

        [Fact]
        public void C5_OtpSignInOnThenOff()
        {
            string user = NewAccount(true).Name;
            Home(user);
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.tabInfo.ButtonUpdateListener 2");
            Assert.Contains("btNameOTPLogin: ĐĂNG KÝ", Screen());
            // The same OTP round runs twice: the first pass turns twoFactor on and the second
            // turns it off. Each time the server, the local profile and the button label must
            // agree.
            for (int i = 0; i < 2; i++)
            {
                Do("click LUserInfo.tabSecurity.ButtonGetOTP");
                Do("click LPopup.ButtonOkClickListener");
                RunUntil(() => Otp(user, "11") != null, what: "the security OTP");
                Do("type LUserInfo.tabSecurity.inpOTPLogin " + Otp(user, "11"));
                Do("click LUserInfo.tabSecurity.ButtonUpdateLoginOTP");
                RunUntil(() => Profile().GetProperty("twoFactor").GetBoolean() == (i == 0) && Database.Instance.UserInfo().twoFactor == (i == 0), what: "SecurityLogin");
                Assert.Contains(i == 0 ? "btNameOTPLogin: HỦY ĐĂNG KÝ" : "btNameOTPLogin: ĐĂNG KÝ", Screen());
                Do("click LPopup.ButtonOkClickListener");
            }
        }

        [Fact]
        public void C6_LockedGameTileRefusesToOpen()
        {
            string user = NewAccount(true).Name;
            Home(user);
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.tabInfo.ButtonUpdateListener 3");
            RunUntil(() => Screen().Contains("txtGameName: Đào Mỏ"), what: "the game lock list");
            TabSecurity security = Layer<LUserInfo>().tabSecurity;
            // Finds which game list, and which item inside it, hold Đào Mỏ, since both positions
            // form the toggle's command path.
            int list = security.uiListGames.FindIndex(l => l.uiGameItems.Any(g => g.txtGameName.text == "Đào Mỏ"));
            int game = security.uiListGames[list].uiGameItems.FindIndex(g => g.txtGameName.text == "Đào Mỏ");
            Do("toggle LUserInfo.tabSecurity.uiListGames." + list + ".uiGameItems." + game + ".toggle off");
            // Unticking the game and confirming with a security OTP locks it. Afterwards its tile
            // shows the locked popup and starts no loading.
            Do("click LUserInfo.tabSecurity.ButtonGetOTP");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => Otp(user, "11") != null, what: "the security OTP");
            Do("type LUserInfo.tabSecurity.inpOTPLockGame " + Otp(user, "11"));
            Do("click LUserInfo.tabSecurity.ButtonUpdateLockGameListener");
            RunUntil(() => Popup("Cập nhật khóa game thành công."), what: "UpdateGameLock");
            Do("click LPopup.ButtonOkClickListener");
            Do("click LUserInfo.Close");

            Do("click LMainGame.gObjTabs.2.UILMainGameTab.ButtonTabClickListener");
            Do("click LMainGame.uiGameItems." + Tile("Đào Mỏ") + ".ButtonChooseClickListener");
            Assert.True(Popup("Bạn đã khóa Trò chơi này!"));
            Assert.False(UILayerController.Instance.IsLoading);
        }

        [Fact]
        public void C8_HistoryPagesOfTopUps()
        {
            string user = NewAccount().Name;
            // Twelve top-ups are made through the API before the client signs in, so the history
            // already holds them. The random seed keeps serial and pin codes distinct per run, and
            // i.ToString("00") appends 00 through 11.
            string token = Api("SignIn", null, ("UserName", user), ("Password", "123456")).GetProperty("data").GetString();
            string seed = new System.Random().Next(100000, 999999).ToString();
            for (int i = 0; i < 12; i++)
                Api("Purchase", token, ("MobileCardTelco", "Viettel"), ("MobileCardSeriCode", seed + "1000" + i.ToString("00")), ("MobileCardPinCode", seed + "2000000" + i.ToString("00")));
            Home(user);
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.ButtonChangeTabClickListener 4");
            // Tab 4 first loads the game history; waiting for loading to end keeps the switch to
            // the top-up tab from overlapping it.
            RunUntil(() => !UILayerController.Instance.IsLoading, what: "the game history");
            Do("click LUserInfo.tabHistory.ButtonChangeTabClickListener 1");
            RunUntil(() => Screen().Contains("txtPage: 1/2"), what: "the top-up history");
            // Ten Viettel rows on page one and two on page two give 1/2 and then 2/2 for twelve
            // entries.
            Assert.Equal(10, Screen().Split('\n').Count(l => l.Contains(": Viettel")));
            Do("click LUserInfo.tabHistory.xoPageController.ButtonNextClickListener");
            RunUntil(() => Screen().Contains("txtPage: 2/2") && Screen().Split('\n').Count(l => l.Contains(": Viettel")) == 2, what: "page 2");
        }

        [Fact]
        public void C9_VipInfo()
        {
            // demo is expected at level Bạc with the VIP slider past 2/7. demovip, signed in after
            // signing out, is expected at level Ngọc bảo.
            Home("demo");
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.ButtonChangeTabClickListener 1");
            RunUntil(() => Layer<LUserInfo>().tabVip.isLoad, what: "GetVipInfo");
            Assert.Contains("txtContent: Cấp độ hiện tại: Bạc", Screen());
            Assert.True(Layer<LUserInfo>().tabVip.slider.value > 2f / 7);

            // At the top level there is no next level to measure against.
            Do("click LUserInfo.Close");
            Do("click LMainGame.ButtonSignOutClickListener");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin), what: "the login layer");
            SignIn("demovip");
            Do("click LMainGame.ButtonShowInfoClickListener");
            Do("click LUserInfo.ButtonChangeTabClickListener 1");
            RunUntil(() => Layer<LUserInfo>().tabVip.isLoad, what: "GetVipInfo");
            Assert.Contains("txtContent: Cấp độ hiện tại: Ngọc bảo", Screen());
        }
    }
}
