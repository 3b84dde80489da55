// Stand-in for the game's servers: the money side of the web API. Card top-up (a card is valid when
// its serial is 10-15 digits and its pin 12-15 digits, each card once; the face value is picked by
// the pin's last digit), single-use gift codes, bank deposit and withdrawal, card cash-out, agents,
// GO transfers to agents and players, partner wallets with an exchange rate, and in-app purchase
// (credited only when the receipt payload says it was paid: "paid:<productId>:<orderId>").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public class MoneyApi
    {
        static readonly (string Value, string Text)[] Telcos = { ("VTT", "Viettel"), ("VMS", "MobiPhone"), ("VNP", "VinaPhone") };
        static readonly long[] CardValues = { 10000, 20000, 50000, 100000, 200000 };
        static readonly (int Id, string Name)[] Banks = { (1, "Vietcombank"), (2, "Techcombank"), (3, "BIDV"), (4, "Vietinbank") };
        static readonly Dictionary<string, long> Packages = new Dictionary<string, long>
        {
            { "purchase_package_1", 20000 }, { "purchase_package_2", 50000 }, { "purchase_package_3", 100000 },
        };

        readonly State st;
        readonly HashSet<string> usedOrders = new HashSet<string>();

        public MoneyApi(WebApi web)
        {
            st = web.State;
            web.Route("GetAllTypeCard", true, r => WebApi.Ok(Telcos.Select(t => new { Value = t.Value, Text = t.Text }).ToList()));
            web.Route("Purchase", true, Purchase);
            foreach (var rule in new[] { "CheckNapCard", "CheckDoiThuong", "CheckRulesDepositBank", "CheckRulesWithdrawalBank" })
                web.Route(rule, true, CheckRule);
            web.Route("ListDepositBank", true, r => WebApi.Ok(BankList()));
            web.Route("ListWithdrawalBank", true, r => WebApi.Ok(BankList()));
            web.Route("GetBankReceiver", true, GetBankReceiver);
            web.Route("DepositBank", true, DepositBank);
            web.Route("WithdrawalProcess", true, WithdrawalProcess);
            web.Route("GetListReward", true, r => WebApi.Ok(Products().ToList()));
            web.Route("TransReward", true, TransReward);
            web.Route("GetDaiLy", true, r => WebApi.Ok(st.Accounts.Where(a => a.IsAgent).Select(a => new
            {
                tenantId = a.Id,
                name = a.DisplayName,
                userName = a.UserName,
                emailAddress = a.Email,
                phoneNumber = a.Phone,
                facebookLink = st.Settings.BaseUrl + "game/agent/" + a.UserName,
                address = "Hà Nội",
                Level = a.AgentLevel,
            }).ToList()));
            web.Route("FindAgent", true, r => Check(r.User, st.FindByName(r.Get("agentName")), true));
            web.Route("FindUser", true, r => Check(r.User, st.FindByName(r.Get("userName")), false));
            web.Route("TransferGO", true, r => Transfer(r, st.FindByName(r.Get("EffectedUserName")), true));
            web.Route("TransferGOToUser", true, r => Transfer(r, st.FindById(r.Get("EffectedUserID")) ?? st.FindByName(r.Get("EffectedUserName")), false));
            web.Route("GetUserWalletsNew", true, GetUserWallets);
            web.Route("FundTransfer", true, FundTransfer);
            web.Route("AppPurchase", true, AppPurchase);
            web.Route("GetCurrentMoney", true, r => WebApi.Ok(new { moneyAdd = 0, moneyDeduct = 0, userMoney = r.User.Coin }));
        }

        static object Money(Account a, long add, long deduct) => new { moneyAdd = add, moneyDeduct = deduct, userMoney = a.Coin };

        /// <summary>Rules pass for an account with a verified phone, as cash-outs need OTPs.</summary>
        object CheckRule(Req r)
        {
            bool cashOut = r.Name == "CheckDoiThuong" || r.Name == "CheckRulesWithdrawalBank";
            if (cashOut && string.IsNullOrEmpty(r.User.Phone))
                return WebApi.Err(1, "Bạn cần xác thực số điện thoại để đổi thưởng!");
            return WebApi.Ok();
        }

        object Purchase(Req r)
        {
            var a = r.User;
            string telco = r.Get("MobileCardTelco").Trim(), serial = r.Get("MobileCardSeriCode").Trim(), pin = r.Get("MobileCardPinCode").Trim();
            if (telco.Equals("Gift", StringComparison.OrdinalIgnoreCase))
            {
                if (!st.GiftCodes.TryGetValue(pin, out long gift))
                    return WebApi.Err(1, "GiftCode không hợp lệ hoặc đã được sử dụng!");
                st.GiftCodes.Remove(pin);
                a.Coin += gift;
                a.History("HistoryPurchase").Insert(0, PurchaseRow("GiftCode " + pin.ToUpperInvariant(), gift, gift));
                return WebApi.Ok(Money(a, gift, 0), "Nhập GiftCode thành công, bạn nhận được " + gift.ToString("N0") + " GO.");
            }
            if (!Telcos.Any(t => t.Text.Equals(telco, StringComparison.OrdinalIgnoreCase) || t.Value.Equals(telco, StringComparison.OrdinalIgnoreCase)))
                return WebApi.Err(1, "Nhà mạng không hợp lệ!");
            if (!Util.AllDigits(serial) || serial.Length < 10 || serial.Length > 15 || !Util.AllDigits(pin) || pin.Length < 12 || pin.Length > 15)
                return WebApi.Err(1, "Thẻ không hợp lệ, vui lòng kiểm tra lại số seri và mã thẻ!");
            if (!st.UsedCards.Add(telco.ToLowerInvariant() + ":" + serial + ":" + pin))
                return WebApi.Err(1, "Thẻ đã được sử dụng!");
            long value = CardValues[(pin[pin.Length - 1] - '0') % CardValues.Length];
            a.Coin += value;
            a.VipPoint += value / 10;
            a.History("HistoryPurchase").Insert(0, PurchaseRow(telco, value, value));
            return WebApi.Ok(Money(a, value, 0), "Nạp thẻ " + telco + " mệnh giá " + value.ToString("N0") + " thành công.");
        }

        static Dictionary<string, object> PurchaseRow(string partner, long amount, long original) => new Dictionary<string, object>
        {
            { "MobileCardPartnerName", partner },
            { "CreatedDate", Util.JsonDate(Util.NowMs()) },
            { "MobileCardAmount", amount.ToString() },
            { "MobileCardOriginalAmount", original.ToString() },
        };

        /// <summary>The banks after a first "choose" entry with no value, shown until the player picks one.</summary>
        static List<object> BankList() => new[] { (object)new { Text = "Chọn ngân hàng", Value = "", Selected = true } }
            .Concat(Banks.Select(b => (object)new { Text = b.Name, Value = b.Id.ToString(), Selected = false })).ToList();

        object GetBankReceiver(Req r)
        {
            var bank = Banks.FirstOrDefault(b => b.Id == r.Int("bankId"));
            if (bank.Name == null)
                return WebApi.Err(1, "Ngân hàng không tồn tại!");
            return WebApi.Ok(new
            {
                Note = "NAP " + r.User.UserName,
                BankAccountName = "CONG TY GO",
                BankAccountNumber = "00110000" + bank.Id.ToString("D4"),
                BankId = bank.Id,
                BankName = bank.Name,
            });
        }

        object DepositBank(Req r)
        {
            if (!Banks.Any(b => b.Id.ToString() == r.Get("BankId").Trim()))
                return WebApi.Err(1, "Ngân hàng không tồn tại!");
            r.User.History("HistoryPurchase").Insert(0, PurchaseRow("Chuyển khoản " + r.Get("BankName") + " (chờ duyệt)", 0, 0));
            return WebApi.Ok("", "Yêu cầu nạp tiền qua ngân hàng đã được ghi nhận. Tiền sẽ được cộng khi nhận được chuyển khoản.");
        }

        object WithdrawalProcess(Req r)
        {
            var a = r.User;
            long amount = r.Money("TransactionWithdrawalAmount");
            object Fail(string m) => AccountApi.With(WebApi.Err(1, m), "userMoney", a.Coin);
            if (!Banks.Any(b => b.Id.ToString() == r.Get("TransactionWithdrawalBankID").Trim()))
                return Fail("Ngân hàng không tồn tại!");
            if (string.IsNullOrWhiteSpace(r.Get("TransactionWithdrawalAccountNumber")) || string.IsNullOrWhiteSpace(r.Get("TransactionWithdrawalAccountName")))
                return Fail("Thiếu thông tin tài khoản nhận!");
            if (amount < 50000)
                return Fail("Số tiền rút tối thiểu là 50.000!");
            if (amount > a.Coin)
                return Fail("Số dư không đủ!");
            // The bank form has no OTP button: a wrong OTP sends a new one by SMS (printed).
            if (!st.CheckOtp(a, r.Get("StrOTP"), "2"))
            {
                st.IssueOtp(a, "2");
                return Fail("Mã OTP không đúng! Mã OTP mới đã được gửi tới số điện thoại của bạn.");
            }
            a.Coin -= amount;
            a.History("HistoryReward").Insert(0, RewardRow("Rút về " + r.Get("TransactionWithdrawalAccountNumber"), "", "", amount));
            return AccountApi.With(WebApi.Ok("", "Yêu cầu rút tiền thành công."), "userMoney", a.Coin);
        }

        static Dictionary<string, object> RewardRow(string name, string serial, string pin, long amount) => new Dictionary<string, object>
        {
            { "UserProductPriceProductName", name },
            { "CreatedDate", Util.JsonDate(Util.NowMs()) },
            { "UserProductPriceProductSeriCode", serial },
            { "UserProductPriceProductPinCode", pin },
            { "UserProductPriceProductOriginalAmount", amount.ToString() },
        };

        /// <summary>Cards to cash out: each telco at 4 face values; the GO cost is 120 % of the face value.</summary>
        static IEnumerable<(int ProductID, string Name, int Price, int Cost, string Vendor)> ProductTable()
        {
            int id = 1;
            foreach (var t in Telcos)
                foreach (int price in new[] { 10000, 20000, 50000, 100000 })
                    yield return (id++, t.Text + " " + price.ToString("N0"), price, price * 12 / 10, t.Text);
        }

        static IEnumerable<object> Products() => ProductTable().Select(p => (object)new
        {
            ProductID = p.ProductID,
            ProductName = p.Name,
            ProductPrice = p.Price,
            ProductOriginalPrice = p.Cost,
            ProductVendor = p.Vendor.ToUpperInvariant(),
            ProductVendorFullName = p.Vendor,
            Type = 1,
            IsActive = true,
        });

        object TransReward(Req r)
        {
            var a = r.User;
            var p = ProductTable().FirstOrDefault(x => x.ProductID == r.Int("ProductId"));
            if (p.Name == null)
                return WebApi.Err(1, "Sản phẩm không tồn tại!");
            if (p.Cost > a.Coin)
                return WebApi.Err(1, "Số dư không đủ!");
            if (!st.CheckOtp(a, r.Get("Otp"), "2"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            a.Coin -= p.Cost;
            string serial = Util.Digits(14), pin = Util.Digits(15);
            a.History("HistoryReward").Insert(0, RewardRow(p.Name, serial, pin, p.Cost));
            return WebApi.Ok(new { moneyAdd = 0, moneyDeduct = p.Cost, userMoney = a.Coin, name = p.Name, serial, pin }, "Đổi thẻ thành công.");
        }

        object Check(Account me, Account other, bool agent)
        {
            bool ok = other != null && other != me && other.IsAgent == agent;
            string message = ok ? "Hợp lệ" : agent ? "Đại lý không tồn tại!" : "Người chơi không tồn tại!";
            return WebApi.Ok(new { error = ok ? 0 : 1, message, data = new { level = ok ? other.AgentLevel : 0, userId = ok ? other.Id.ToString() : "" } }, message);
        }

        object Transfer(Req r, Account to, bool agent)
        {
            var a = r.User;
            long amount = r.Money("Amount");
            if (to == null || to == a || (agent && !to.IsAgent))
                return WebApi.Err(1, agent ? "Đại lý không tồn tại!" : "Người chơi không tồn tại!");
            if (amount < 10000)
                return WebApi.Err(1, "Số tiền chuyển tối thiểu là 10.000!");
            if (amount > a.Coin)
                return WebApi.Err(1, "Số dư không đủ!");
            if (!st.CheckOtp(a, r.Get("Otp"), "6", "9"))
                return WebApi.Err(1, "Mã OTP không đúng!");
            a.Coin -= amount;
            to.Coin += amount;
            string guid = Guid.NewGuid().ToString("N").Substring(0, 12);
            a.History("HistoryTransferGo").Insert(0, TransferRow(guid, -amount, to.UserName, agent ? 15 : 14));
            to.History("HistoryTransferGo").Insert(0, TransferRow(guid, amount, a.UserName, a.IsAgent ? 17 : 16));
            st.SendMail(to, "Hệ thống", "Nhận GO", "Bạn nhận được " + amount.ToString("N0") + " GO từ " + a.DisplayName + ". Lời nhắn: " + r.Get("Note"));
            return WebApi.Ok(Money(a, 0, amount), "Chuyển " + amount.ToString("N0") + " GO cho " + to.DisplayName + " thành công.");
        }

        static Dictionary<string, object> TransferRow(string guid, long amount, string other, int type) => new Dictionary<string, object>
        {
            { "CreadedDate", Util.JsonDate(Util.NowMs()) },
            { "TransGuid", guid },
            { "Amount", amount.ToString() },
            { "OriginalAmount", Math.Abs(amount).ToString() },
            { "EffectedUserName", other },
            { "Type", type },
        };

        object GetUserWallets(Req r)
        {
            var a = r.User;
            return WebApi.Ok(State.WalletTypes.Select(w => (object)new
            {
                UserMoneyCurrentMoney = w.Key == State.WalletGo ? a.Coin : a.Wallets[w.Key],
                UserMoneyWalletTypeID = w.Key,
                UserMoneyWalletTypeName = w.Value.Name,
                UserMoneyCurrency = w.Key == State.WalletGo ? "GO" : w.Value.Name,
                ExchangeRate = w.Value.Rate,
                LableHint = w.Value.Hint,
            }).ToList());
        }

        /// <summary>GO to a wallet: amount GO gives amount / rate (amount divisible by rate); back: amount x rate GO.</summary>
        object FundTransfer(Req r)
        {
            var a = r.User;
            int from = r.Int("TransactionTransferFromWalletID"), to = r.Int("TransactionTransferToWalletID");
            long amount = r.Money("TransactionTransferAmount");
            if (!State.WalletTypes.ContainsKey(from) || !State.WalletTypes.ContainsKey(to) || from == to || (from != State.WalletGo && to != State.WalletGo))
                return WebApi.Err(1, "Ví không hợp lệ!");
            if (amount <= 0)
                return WebApi.Err(1, "Số tiền không hợp lệ!");
            long got;
            if (from == State.WalletGo)
            {
                int rate = State.WalletTypes[to].Rate;
                if (amount % rate != 0)
                    return WebApi.Err(1, "Số tiền cần chuyển phải chia hết cho " + rate.ToString("N0") + ".");
                if (amount > a.Coin)
                    return WebApi.Err(1, "Số dư không đủ!");
                a.Coin -= amount;
                a.Wallets[to] += got = amount / rate;
            }
            else
            {
                if (amount > a.Wallets[from])
                    return WebApi.Err(1, "Số dư ví không đủ!");
                a.Wallets[from] -= amount;
                a.Coin += got = amount * State.WalletTypes[from].Rate;
            }
            a.History("HistoryTransferMoney").Insert(0, new Dictionary<string, object>
            {
                { "CreatedDate", Util.JsonDate(Util.NowMs()) },
                { "TransactionTransferFromWalletID", from },
                { "TransactionTransferFromWalletName", State.WalletTypes[from].Name },
                { "TransactionTransferToWalletID", to },
                { "TransactionTransferToWalletName", State.WalletTypes[to].Name },
                { "TransactionTransferAmount", amount },
            });
            return WebApi.Ok(Money(a, from == State.WalletGo ? 0 : got, from == State.WalletGo ? amount : 0),
                "Chuyển quỹ thành công: " + amount.ToString("N0") + " " + State.WalletTypes[from].Name + " → " + got.ToString("N0") + " " + State.WalletTypes[to].Name + ".");
        }

        /// <summary>receiptData is the store receipt's Payload as the client forwards it:
        /// "paid:&lt;productId&gt;:&lt;orderId&gt;" for a paid purchase; anything else is unpaid.</summary>
        object AppPurchase(Req r)
        {
            var a = r.User;
            string[] parts = r.Get("receiptData").Split(':');
            bool paid = parts.Length == 3 && parts[0] == "paid";
            string productId = paid ? parts[1] : null, orderId = paid ? parts[2] : null;
            if (!paid || !Packages.TryGetValue(productId, out long value))
                return WebApi.Err(1, "Giao dịch chưa được thanh toán!");
            if (string.IsNullOrEmpty(orderId) || !usedOrders.Add(orderId))
                return WebApi.Err(1, "Giao dịch đã được xử lý!");
            a.Coin += value;
            a.History("HistoryPurchase").Insert(0, PurchaseRow("In-app " + productId, value, value));
            return WebApi.Ok(Money(a, value, 0), "Mua thành công " + value.ToString("N0") + " GO.");
        }
    }
}
