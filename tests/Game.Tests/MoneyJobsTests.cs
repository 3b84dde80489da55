/*
 * Drives each money screen of the game client end to end and checks every result against the
 * server. Start boots a fresh account, opens one screen from the main lobby and waits for it. Each
 * test then types and clicks through Do, waits with RunUntil and See, and compares the balance
 * read back through Api with the one the client shows. The account name sits in the static me,
 * which Start overwrites for each test, so Coin(me) and SameBalance mean something only after
 * Start. The D tests cover jobs that succeed; the Mistakes tests check that the client's own
 * messages appear, that no request goes out and that the balance stays put.
 */
using System;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The money jobs D1-D10 through the typed commands, checked on the screen and on the server.</summary>
    public class MoneyJobsTests : GameWorld
    {
        /// <summary>The test's own fresh account (with a phone), signed in by Start.</summary>
        static string me;

        /// <summary>
        /// Reads a user's balance from the server, not from the client. For the signed-in account
        /// it reuses the session token; for any other user it signs that user in first to get a
        /// token. The double is cast to long, so a fractional balance is truncated: 1234.9 becomes
        /// 1234.
        /// </summary>
        static long Coin(string user)
        {
            string token = user == me ? WebServiceController.Instance.token
                : Api("SignIn", null, ("UserName", user), ("Password", "123456")).GetProperty("data").GetString();
            return (long)Api("GetUserMobile", token).GetProperty("data").GetProperty("coin").GetDouble();
        }

        static LPurchaseInfo Store()
        {
            // Callers use ?. on the result while the screen may still be opening.
            return Layer<LPurchaseInfo>();
        }

        static void Top(UILayerKey key)
        {
            // Both conditions are needed: a layer can already be on top while a load it started is
            // still running.
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(key) && !UILayerController.Instance.IsLoading, what: key + " on top");
        }

        /// <summary>The screen's balance is the server's.</summary>
        static void SameBalance()
        {
            // The server's value comes first as the expected one, and the client's value must
            // match it after every successful job.
            Assert.Equal(Coin(me), (long)Database.Instance.UserInfo().coin);
        }

        static void Start(string open, Func<bool> ready)
        {
            // A new account for each test means every test starts from its own balance and
            // history.
            me = BootNewAccount(true);
            Do("click LMainGame." + open);
            // The ready check differs per screen, because each screen opens a different tab or
            // layer.
            RunUntil(() => ready() && !UILayerController.Instance.IsLoading, what: "the money screen");
        }

        /// <summary>OK on the OTP question, then OK on the "sent" answer.</summary>
        static void AskOtp(string click)
        {
            Do("click " + click);
            Top(UILayerKey.LPopup);
            Do("click LPopup.ButtonOkClickListener");
            // Waiting for the sent text makes sure the first OK was handled before the second OK
            // is clicked.
            See("Mã OTP đã được gửi");
            Do("click LPopup.ButtonOkClickListener");
        }

        [Fact]
        public void D1_PhoneCardTopUpCreditsTheFaceValue()
        {
            Start("ButtonPurchaseListener", () => Store()?.tabPurchase.gPurchaseCard.activeSelf == true);
            // The balance is read only after the screen is ready, so only the top-up below can
            // change it.
            long before = Coin(me);
            Do("select LPurchaseInfo.tabPurchase.dMenuTypeCard 1");
            Do("type LPurchaseInfo.tabPurchase.inputSeri 10000000001");
            Do("type LPurchaseInfo.tabPurchase.inputCode 100000000003");
            Do("click LPurchaseInfo.tabPurchase.ButtonNapCardListener");

            See("Nạp thẻ VMS mệnh giá 100,000 thành công.");
            // The card's face value of 100,000 is credited in full.
            Assert.Equal(before + 100000, Coin(me));
            SameBalance();
            // A successful top-up clears the code field.
            Assert.Equal("", Store().tabPurchase.inputCode.text);
        }

        [Fact]
        public void D2_GiftCodeCreditsOnce()
        {
            Start("ButtonPurchaseListener", () => Store()?.tabPurchase.gPurchaseCard.activeSelf == true);
            // Index 5 switches to the gift code form, whose input the next lines fill.
            Do("click LPurchaseInfo.tabPurchase.ButtonSelectListener 5");
            long before = Coin(me);
            Do("type LPurchaseInfo.tabPurchase.inputGiftCode GIFT10K");
            Do("click LPurchaseInfo.tabPurchase.ButtonNapGiftCodeListener");
            See("bạn nhận được 10,000 GO");
            Assert.Equal(before + 10000, Coin(me));
            SameBalance();

            // Dismisses the success popup so the second attempt starts from the form.
            Do("click LPopup.ButtonOkClickListener");
            Do("type LPurchaseInfo.tabPurchase.inputGiftCode GIFT10K");
            Do("click LPurchaseInfo.tabPurchase.ButtonNapGiftCodeListener");
            See("txtNotify: GiftCode không hợp lệ hoặc đã được sử dụng!");
            // The refused second use leaves the balance at the single credit of 10,000.
            Assert.Equal(before + 10000, Coin(me));
        }

        [Fact]
        public void D3_BankDepositShowsAndCopiesTheReceiverPerBank()
        {
            Start("ButtonPurchaseListener", () => Store()?.tabPurchase.gPurchaseCard.activeSelf == true);
            // Index 1 switches to the bank form, which the next line waits for.
            Do("click LPurchaseInfo.tabPurchase.ButtonSelectListener 1");
            RunUntil(() => Store().tabPurchase.gPurchaseBank.activeSelf && !UILayerController.Instance.IsLoading);
            Do("select LPurchaseInfo.tabPurchase.dMenuBank 3");
            // The change handler is invoked by its own click after the selection.
            Do("click LPurchaseInfo.tabPurchase.OnBankDropDownChange");
            // The help text carries the receiver's account number and a transfer note built from
            // this account's name.
            See("txtBankHelp: Chuyển khoản tới số tài khoản 001100000003 với nội dung: NAP " + me);

            // The copy button takes the text field as its argument, and the clipboard must then
            // hold exactly the account number.
            Do("click LPurchaseInfo.tabPurchase.ButtonCopyBankListener LPurchaseInfo.tabPurchase.txtBankSeri");
            Assert.Equal("001100000003", GUIUtility.systemCopyBuffer);
            Do("click LPurchaseInfo.tabPurchase.ButtonSummitBankListener");
            See("Yêu cầu nạp tiền qua ngân hàng đã được ghi nhận.");
            // Entry [0] of the purchase history is the newest one, which must show the request as
            // pending.
            var history = Api("HistoryPurchase", WebServiceController.Instance.token).GetProperty("data").GetProperty("Entities")[0];
            Assert.Equal("Chuyển khoản BIDV (chờ duyệt)", history.GetProperty("MobileCardPartnerName").GetString());
        }

        [Fact]
        public void D4_CardCashOutWithOtpShowsAndCopiesTheCard()
        {
            Start("ButtonRewardClickListener", () => Store()?.tabReward.gCard.activeSelf == true);
            long before = Coin(me);
            Do("select LPurchaseInfo.tabReward.dMenuMobi 1");
            Do("click LPurchaseInfo.tabReward.ButtonRewardMobiClickListener");
            // Asking for the card opens a separate cash-out dialog that holds the OTP and reward
            // buttons.
            Top(UILayerKey.LPopUpDoiThuong);
            AskOtp("LPopUpDoiThuong.BtOTPClickListener");
            // Types the OTP that Otp returns for this account.
            Do("type LPopUpDoiThuong.inputOTP " + Otp(me, "2"));
            Do("click LPopUpDoiThuong.BtRewardClickListener");

            See("Bạn đã đổi thành công MobiPhone 20,000");
            // A 20,000 card costs 24,000 coins: before minus 24,000.
            Assert.Equal(before - 24000, Coin(me));
            SameBalance();
            // The card's pin is taken from the newest reward history entry.
            string reward = Api("HistoryReward", WebServiceController.Instance.token).GetProperty("data").GetProperty("Entities")[0].GetProperty("UserProductPriceProductPinCode").GetString();
            Do("click LPopup.ButtonOkClickListener");
            // OK on the success popup copies the pin wrapped as "*100*" + pin + "#".
            Assert.Equal("*100*" + reward + "#", GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void D5_BankCashOutAfterConfirmAndOtp()
        {
            Start("ButtonRewardClickListener", () => Store()?.tabReward.gCard.activeSelf == true);
            Do("click LPurchaseInfo.tabReward.ButtonSelectListener 1");
            RunUntil(() => Store().tabReward.gBank.activeSelf && !UILayerController.Instance.IsLoading);
            long before = Coin(me);
            Do("select LPurchaseInfo.tabReward.dMenuBank 2");
            Do("type LPurchaseInfo.tabReward.inputCardNumber 0123456789");
            Do("type LPurchaseInfo.tabReward.inputCardName NGUYEN VAN A");
            Do("type LPurchaseInfo.tabReward.inputMoney 100000");
            // A wrong OTP is typed on purpose to check the server's refusal first.
            Do("type LPurchaseInfo.tabReward.inputOTP 000000");
            Do("click LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess");
            See("Bạn có chắc chắn muốn rút");
            Do("click LPopup.ButtonOkClickListener");
            // After the confirm popup the server rejects the OTP and sends a new one, and no money
            // moves.
            See("Mã OTP không đúng! Mã OTP mới đã được gửi");
            Assert.Equal(before, Coin(me));

            Do("click LPopup.ButtonOkClickListener");
            // The second attempt uses the real OTP, then confirms the same popup.
            Do("type LPurchaseInfo.tabReward.inputOTP " + Otp(me, "2"));
            Do("click LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess");
            Do("click LPopup.ButtonOkClickListener");
            // The amount field resetting to "0" is the sign that the withdrawal finished.
            RunUntil(() => Store().tabReward.inputMoney.text == "0" && !UILayerController.Instance.IsLoading, what: "the form reset");
            // 100,000 is taken from the balance.
            Assert.Equal(before - 100000, Coin(me));
            SameBalance();
        }

        [Fact]
        public void D6_TransferToAnAgentMovesTheAmount()
        {
            Start("ButtonPurchaseListener", () => Store()?.tabPurchase.gPurchaseCard.activeSelf == true);
            Do("click LPurchaseInfo.ButtonChangeTabClickListener 2");
            RunUntil(() => Store().tabSell.gameObject.activeSelf && !UILayerController.Instance.IsLoading);
            // Both balances are read first, so the transfer can be checked on each side.
            long mine = Coin(me), agent = Coin("daily1");
            Do("type LPurchaseInfo.tabSell.inputNameAgent daily1");
            // Ending the input looks the name up; the level label shows the agent was found.
            Do("click LPurchaseInfo.tabSell.EndInput");
            See("levelAgent: Đ.L cấp 1");
            Do("type LPurchaseInfo.tabSell.inputMoney 50000");
            Do("type LPurchaseInfo.tabSell.inputContent mua the");
            AskOtp("LPurchaseInfo.tabSell.ButtonGetOTPClickListener");
            Do("type LPurchaseInfo.tabSell.inputOTP " + Otp(me, "6"));
            Do("click LPurchaseInfo.tabSell.ButtonChuyenClickListener");

            See("Chuyển 50,000 GO cho Đại lý Một thành công.");
            Assert.Equal(mine - 50000, Coin(me));
            // The same 50,000 moves from this account to the agent.
            Assert.Equal(agent + 50000, Coin("daily1"));
            SameBalance();
        }

        [Fact]
        public void D7_AgentListRowsOpenTheLinkAndPickForTransfer()
        {
            Start("ButtonAgentClickListner", () => Store()?.tabAgent.gameObject.activeSelf == true);
            // The first row of the agent list shows this agent's name and phone.
            See("txtName: daily1");
            See("txtPhone: 0901111111");

            Do("click LPurchaseInfo.tabAgent.scroll.content.0.UIItemDaiLySmall.ButtonOpenLink");
            // EngineLoop records the last URL the client opened, which must end with the agent's
            // page path.
            Assert.EndsWith("/game/agent/daily1", EngineLoop.LastOpenedUrl);
            // Picking the row for a transfer switches to the sell tab and fills in the agent's
            // name.
            Do("click LPurchaseInfo.tabAgent.scroll.content.0.UIItemDaiLySmall.ButtonGotoTabSell");
            RunUntil(() => Store().tabSell.gameObject.activeSelf);
            Assert.Equal("daily1", Store().tabSell.inputNameAgent.text);
            // The check mark shows the name is accepted, and the agent tab is hidden.
            Assert.True(Store().tabSell.gCheck.activeSelf);
            Assert.False(Store().tabAgent.gameObject.activeSelf);
        }

        [Fact]
        public void D8_TransferToAPlayerMovesTheAmount()
        {
            Start("ButtonUpdateClickListener", () => UILayerController.Instance.IsCurrentLayer(UILayerKey.LTransferGO));
            // A fresh recipient account gives a known balance to compare with.
            string other = NewAccount().Name;
            long mine = Coin(me), theirs = Coin(other);
            Do("type LTransferGO.inputNameAgent " + other);
            Do("click LTransferGO.EndInput");
            // The check mark appears once the lookup has found the player.
            RunUntil(() => Layer<LTransferGO>().gCheck.activeSelf, what: "the player found");
            Do("type LTransferGO.inputMoney 20000");
            Do("type LTransferGO.inputContent qua tang");
            AskOtp("LTransferGO.ButtonGetOTPClickListener");
            Do("type LTransferGO.inputOTP " + Otp(me, "6"));
            Do("click LTransferGO.ButtonChuyenClickListener");

            // 20,000 leaves this account and the same amount reaches the recipient.
            See("Chuyển 20,000 GO cho " + other + " thành công.");
            Assert.Equal(mine - 20000, Coin(me));
            Assert.Equal(theirs + 20000, Coin(other));
            SameBalance();
        }

        [Fact]
        public void D9_WalletTransferAtTheExchangeRate()
        {
            Start("ButtonChuyenQuyListener", () => Store()?.tabTransfer.gameObject.activeSelf == true);
            long before = Coin(me);
            // Target wallet 1 is chosen and its change handler is invoked by its own click, which
            // shows the rate.
            Do("select LPurchaseInfo.tabTransfer.dMenuto 1");
            Do("click LPurchaseInfo.tabTransfer.DropDownValueToChange 1");
            // At 1,000 GO to 1, the 20,000 typed below becomes 20 in the target wallet.
            See("txtRate1: Tỷ lệ chuyển vào: 1.000 GO = 1");
            Do("type LPurchaseInfo.tabTransfer.inputAmount 20000");
            Do("click LPurchaseInfo.tabTransfer.ButtonTransferClickListener");

            See("Chuyển quỹ thành công: 20,000 GO → 20 THỂ THAO.");
            // The purchase screen closes after a successful transfer.
            Assert.False(UILayerController.Instance.IsLayerExisted(UILayerKey.LPurchaseInfo));
            Assert.Equal(before - 20000, Coin(me));
            SameBalance();
            // Only the wallet of type 4 is checked, and it must now hold 20.
            foreach (JsonElement wallet in Api("GetUserWalletsNew", WebServiceController.Instance.token).GetProperty("data").EnumerateArray())
            {
                if (wallet.GetProperty("UserMoneyWalletTypeID").GetInt32() == 4) Assert.Equal(20, wallet.GetProperty("UserMoneyCurrentMoney").GetDouble());
            }
        }

        [Fact]
        public void D10_InAppPurchaseCreditsOnlyWhenPaid()
        {
            Start("ButtonPurchaseIAPListener", () => UILayerController.Instance.IsCurrentLayer(UILayerKey.LInAppPurchase));
            // The store is ready once its private controller field, read by reflection, is set.
            RunUntil(() => Field<object>(Layer<LInAppPurchase>(), "controller") != null, what: "the store ready");
            long before = Coin(me);
            Do("click LInAppPurchase.OnPurchaseClicked purchase_package_1");
            // After one loop tick an unpaid purchase leaves the store on top and credits nothing.
            EngineLoop.Run(1);
            Assert.True(UILayerController.Instance.IsCurrentLayer(UILayerKey.LInAppPurchase));
            Assert.Equal(before, Coin(me));

            // Marks the next purchase as paid, so the same click now succeeds.
            UnityEngine.Purchasing.UnityPurchasing.TestPayNextPurchase();
            Do("click LInAppPurchase.OnPurchaseClicked purchase_package_1");
            See("Mua thành công 20,000 GO.");
            // The package credits 20,000.
            Assert.Equal(before + 20000, Coin(me));
            SameBalance();
        }

        /// <summary>A mistake the code checks: its own message shows and nothing is sent.</summary>
        static void Refused(string click, string message)
        {
            Do("click " + click);
            // A click that sent a request would leave the loading flag set, so a cleared flag
            // right after the click means nothing was sent.
            Assert.False(UILayerController.Instance.IsLoading, click + " sent a request");
            See(message);
        }

        [Fact]
        public void TopUpMistakesShowTheCodesMessagesAndCreditNothing()
        {
            Start("ButtonPurchaseListener", () => Store()?.tabPurchase.gPurchaseCard.activeSelf == true);
            long before = Coin(me);
            // A serial without a code is refused by the client as missing information.
            Do("type LPurchaseInfo.tabPurchase.inputSeri 10000000002");
            Refused("LPurchaseInfo.tabPurchase.ButtonNapCardListener", "txtNotify: Nhập thiếu thông tin. Xin kiểm tra lại!");
            // A code that is too short passes the client check, so it goes to the server, which
            // rejects the card.
            Do("type LPurchaseInfo.tabPurchase.inputCode 12345");
            Do("click LPurchaseInfo.tabPurchase.ButtonNapCardListener");
            See("txtNotify: Thẻ không hợp lệ, vui lòng kiểm tra lại số seri và mã thẻ!");

            // The gift code form with an empty code is refused without a request.
            Do("click LPurchaseInfo.tabPurchase.ButtonSelectListener 5");
            Refused("LPurchaseInfo.tabPurchase.ButtonNapGiftCodeListener", "txtNotify: Bạn chưa nhập GiftCode!");

            Do("click LPurchaseInfo.tabPurchase.ButtonSelectListener 1");
            RunUntil(() => Store().tabPurchase.gPurchaseBank.activeSelf && !UILayerController.Instance.IsLoading);
            // The placeholder caption means no bank is chosen yet.
            Assert.Equal("Chọn ngân hàng", Store().tabPurchase.dMenuBank.captionText.text);
            Refused("LPurchaseInfo.tabPurchase.ButtonSummitBankListener", "txtNotify: Bạn chưa chọn loại Ngân Hàng");
            // None of these attempts credited anything.
            Assert.Equal(before, Coin(me));
        }

        [Fact]
        public void CashOutMistakesShowTheCodesMessagesAndTakeNothing()
        {
            Start("ButtonRewardClickListener", () => Store()?.tabReward.gCard.activeSelf == true);
            long before = Coin(me);
            Do("click LPurchaseInfo.tabReward.ButtonRewardVinaClickListener");
            Top(UILayerKey.LPopUpDoiThuong);
            // The reward button with no OTP typed is refused inside the cash-out dialog.
            Refused("LPopUpDoiThuong.BtRewardClickListener", "Chưa nhập mã OTP");
            Do("click LPopup.ButtonOkClickListener");
            // Closes the message, then the dialog, to return to the reward tab.
            Do("click LPopUpDoiThuong.Close");

            Do("click LPurchaseInfo.tabReward.ButtonSelectListener 1");
            RunUntil(() => Store().tabReward.gBank.activeSelf && !UILayerController.Instance.IsLoading);
            // The bank form checks its fields in a fixed order: bank, account number, account
            // name, OTP, amount, each refused until filled.
            Refused("LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess", "txtNotify: Bạn chưa chọn 'NGÂN HÀNG NHẬN TIỀN'");
            Do("select LPurchaseInfo.tabReward.dMenuBank 1");
            Refused("LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess", "txtNotify: Bạn chưa nhập 'SỐ TÀI KHOẢN'");
            Do("type LPurchaseInfo.tabReward.inputCardNumber 0123456789");
            Refused("LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess", "txtNotify: Bạn chưa nhập 'TÊN CHỦ TÀI KHOẢN'");
            Do("type LPurchaseInfo.tabReward.inputCardName NGUYEN VAN A");
            Refused("LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess", "txtNotify: Bạn chưa nhập 'OTP'");
            Do("type LPurchaseInfo.tabReward.inputOTP 123456");
            Refused("LPurchaseInfo.tabReward.ButtonSendWithdrawalProcess", "txtNotify: Bạn chưa nhập số tiền muốn rút");

            // An amount above the balance is cut down to the balance, formatted the way
            // Common.ConvertStringMoney formats it, and no popup opens.
            Do("type LPurchaseInfo.tabReward.inputMoney 999999999999");
            Do("click LPurchaseInfo.tabReward.InputFieldBankMoneyValueChange");
            Assert.Equal(Common.ConvertStringMoney(before), Store().tabReward.inputMoney.text);
            Assert.False(UILayerController.Instance.IsCurrentLayer(UILayerKey.LPopup));
            Assert.Equal(before, Coin(me));
        }

        [Fact]
        public void TransferMistakesShowTheCodesMessagesAndMoveNothing()
        {
            Start("ButtonUpdateClickListener", () => UILayerController.Instance.IsCurrentLayer(UILayerKey.LTransferGO));
            long before = Coin(me);
            Do("type LTransferGO.inputMoney 9000");
            // The 10,000 minimum is checked already when asking for an OTP.
            Refused("LTransferGO.ButtonGetOTPClickListener", "txtNotify: Cần chuyển tối thiểu là 10,000");
            Do("type LTransferGO.inputNameAgent daily1");
            Do("click LTransferGO.EndInput");
            // An agent's name is refused as a player, shown by the cancel mark.
            RunUntil(() => Layer<LTransferGO>().gCancel.activeSelf, what: "an agent refused as a player");
            // Sending to that refused name is blocked on the client.
            Refused("LTransferGO.ButtonChuyenClickListener", "txtNotify: Tên người chơi không hợp lệ.");

            Do("type LTransferGO.inputNameAgent demo2");
            Do("click LTransferGO.EndInput");
            RunUntil(() => Layer<LTransferGO>().gCheck.activeSelf, what: "the player found");
            // With a valid player, the checks go in order: OTP, then content, then the minimum
            // amount.
            Refused("LTransferGO.ButtonChuyenClickListener", "txtNotify: Chưa nhập OTP!");
            Do("type LTransferGO.inputOTP 000000");
            Refused("LTransferGO.ButtonChuyenClickListener", "txtNotify: Chưa nhập nội dung chuyển khoản!");
            Do("type LTransferGO.inputContent qua");
            Refused("LTransferGO.ButtonChuyenClickListener", "txtNotify: Cần chuyển tối thiểu là 10,000");
            Do("type LTransferGO.inputMoney 10000");
            // 10,000 passes every client check, so the wrong OTP is rejected by the server.
            Do("click LTransferGO.ButtonChuyenClickListener");
            See("txtNotify: Mã OTP không đúng!");
            Assert.Equal(before, Coin(me));
        }

        [Fact]
        public void WalletMistakesShowTheCodesMessagesAndMoveNothing()
        {
            Start("ButtonChuyenQuyListener", () => Store()?.tabTransfer.gameObject.activeSelf == true);
            long before = Coin(me);
            // An empty amount is refused as not above zero.
            Refused("LPurchaseInfo.tabTransfer.ButtonTransferClickListener", "txtNotify: 'Số tiền chuyển' phải lớn hơn 0.");
            Do("select LPurchaseInfo.tabTransfer.dMenuto 1");
            Do("click LPurchaseInfo.tabTransfer.DropDownValueToChange 1");
            Do("type LPurchaseInfo.tabTransfer.inputAmount 1500");
            // 1,500 is refused because amounts must be whole multiples of 1,000.
            Refused("LPurchaseInfo.tabTransfer.ButtonTransferClickListener", "txtNotify: Số tiền cần chuyển phải chia hết cho 1.000.");

            // An amount above the balance is cut down to the balance, formatted the way
            // Common.ConvertStringMoney formats it.
            Do("type LPurchaseInfo.tabTransfer.inputAmount 999999999999");
            Do("click LPurchaseInfo.tabTransfer.InputFieldValueChange");
            Assert.Equal(Common.ConvertStringMoney(before), Store().tabTransfer.inputAmount.text);
            Assert.Equal(before, Coin(me));
        }
    }
}
