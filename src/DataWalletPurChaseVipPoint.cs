/*
 * Models for wallet, card purchase, agent, bank and transaction-history responses, plus VIP and
 * ranking lists. Lookup helpers scan their own datas or data list with LINQ by a display name, so
 * a UI can pass back the text a user picked and get the matching record, id or value. Several of
 * these read a member straight from the match and so require the name to exist. History types
 * unwrap the JSON "/Date(n)/" form into a DateTime through Common.ConvertLongToDateTime. Money
 * amounts are formatted or coloured through other Common helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MPurchase
{
    public int moneyAdd;
    public int moneyDeduct;
    public double userMoney;
}
[Serializable]
public class MAllTypeCardPurchases
{
    public List<MTypeCardPurchaseItem> datas;
}
[Serializable]
public class MTypeCardPurchaseItem
{
    public string Value;
    public string Text;
}
[Serializable]
public class MCardProduct
{
    public int ProductID;
    public string ProductName;
    public int ProductPrice;

    public int ProductOriginalPrice;
    public string ProductVendor;
    public string ProductVendorFullName;
    public int Type;
    public bool IsActive;
}
[Serializable]
public class MCardProducts
{
    public List<MCardProduct> datas;

    /// <summary>
    /// Keeps active products whose ProductVendorFullName equals name, sorted by ascending
    /// ProductPrice.
    /// </summary>
    public List<MCardProduct> GetListItemByName(string name)
    {
        return datas.Where(a => a.IsActive && a.ProductVendorFullName.Equals(name)).OrderBy(a => a.ProductPrice).ToList();
    }

    /// <summary>
    /// Formats each price in the same order as GetListItemByName, so index i of both lists refers
    /// to the same product.
    /// </summary>
    public List<string> GetListProductItemByName(string name)
    {
        var prices = new List<string>();
        foreach (var item in GetListItemByName(name))
        {
            prices.Add(Common.ConvertStringMoney(item.ProductPrice));
        }
        return prices;
    }

    /// <summary>
    /// Turns the formatted price text back into an integer and returns the first product with that
    /// vendor name and price, or null. Unlike GetListItemByName, this lookup does not filter on
    /// IsActive. A value that is not numeric after unformatting makes int.Parse throw.
    /// </summary>
    public MCardProduct GetProduct(string name, string value)
    {
        var price = int.Parse(Common.ConvertStringMoneyToNormalString(value));
        return datas.FirstOrDefault(a => a.ProductVendorFullName.Equals(name) && a.ProductPrice == price);
    }
}
[Serializable]
public class MPurchaseSuccess
{
    public string name;
    public string serial;
    public string pin;
}
[Serializable]
public class MAgentData
{
    public List<MAgentItem> datas;

    /// <summary>
    /// True when any agent's userName equals name exactly, using the ordinal, case-sensitive
    /// comparison of string.Equals.
    /// </summary>
    public bool CheckContain(string name)
    {
        return datas.FirstOrDefault(a => a.userName.Equals(name)) == null ? false : true;
    }

    /// <summary>
    /// Returns null when no agent matches, so callers need CheckContain or a null check first.
    /// </summary>
    public MAgentItem GetAgentByName(string name)
    {
        return datas.FirstOrDefault(a => a.userName.Equals(name));
    }

}
[Serializable]
public class MAgentItem
{
    public int tenantId;
    public string name;
    public string userName;
    public string emailAddress;
    public string phoneNumber;
    public string facebookLink;
    public string address;
    public int Level;
}
[Serializable]
public class MCheckAgent
{
    public int error;
    public string message;
    public MCheckAgentLevel data;
}
[Serializable]
public class MCheckAgentLevel
{
    public int level;
    public string userId;
}
[Serializable]
public class MSafeMoney
{
    public double safeAmount;
    public double userMoney;
}
[Serializable]
public class MGetOTPForgotPass
{
    public string UserId;
}
[Serializable]
public class MHistoryPurchaseGW
{
    public string MobileCardPartnerName;
    public string CreatedDate;
    public string MobileCardAmount;
    public string MobileCardOriginalAmount;

    public DateTime GetDateTime()
    {
        // Same wrapper stripping as the other history types; only digits may remain inside
        // "/Date(...)/".
        var dateStr = CreatedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }
}
[Serializable]
public class MHistoryRewardGWData
{
    public List<MHistoryRewardGW> Entities;
    public int Count;
}
[Serializable]
public class MHistoryTransfer
{
    public string CreatedDate;
    public int TransactionTransferFromWalletID;
    public string TransactionTransferFromWalletName;
    public int TransactionTransferToWalletID;
    public string TransactionTransferToWalletName;
    public double TransactionTransferAmount;
    public DateTime GetDateTime()
    {
        var dateStr = CreatedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }
}
[Serializable]
public class MHistoryTransferData
{
    public List<MHistoryTransfer> Entities;
    public int Count;
}
[Serializable]
public class MHistoryRewardGW
{
    public string UserProductPriceProductName;
    public string CreatedDate;
    public string UserProductPriceProductSeriCode;
    public string UserProductPriceProductPinCode;
    public string UserProductPriceProductOriginalAmount;

    public DateTime GetDateTime()
    {
        var dateStr = CreatedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }
}
[Serializable]
public class MHistoryPurchaseGWData
{
    public List<MHistoryPurchaseGW> Entities;
    public int Count;
}
[Serializable]
public class MHistoryTransferGoGW
{
    public string CreadedDate;
    public string TransGuid;
    public string Amount;
    public string OriginalAmount;
    public string EffectedUserName;
    public int Type;
    public DateTime GetDateTime()
    {
        var dateStr = CreadedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }
    public string GetNote()
    {
        // Prefixes EffectedUserName with one label for Type 14 or 16 and another for Type 15 or
        // 17. Other types keep the bare name. The result is then passed through
        // Common.ConvertEllipseText with 20.
        var str = EffectedUserName;
        switch (Type)
        {
            case 14:
                str = "Ng.chơi: " + str;
                break;
            case 15:
                str = "Đ.lý: " + str;
                break;
            case 16:
                str = "Ng.chơi: " + str;
                break;
            case 17:
                str = "Đ.lý: " + str;
                break;
        }
        str = Common.ConvertEllipseText(str, 20);
        return str;
    }
}
[Serializable]
public class MHistoryTransferGoGWData
{
    public List<MHistoryTransferGoGW> Entities;
    public int Count;
}
[Serializable]
public class MHistoryPlayGameGW
{
    public string TransactionNote;
    public string CreatedDate;
    public double TransactionExchangeAmount;
    public string TransactionNewAmount;

    public DateTime GetDateTime()
    {
        var dateStr = CreatedDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }

    public string GetIDVan()
    {
        // Returns the text after the first colon and before any second one, so "Game:12345" gives
        // "12345". A note without a colon makes parts[1] throw IndexOutOfRangeException.
        var parts = TransactionNote.Split(':');
        return parts[1];
    }

    public string GetMoney()
    {
        // Positive amounts get the light-green constant and all others get the light-red one, so
        // zero shows red.
        return Common.FillColorString(Common.ConvertStringMoney(TransactionExchangeAmount), TransactionExchangeAmount > 0 ? Common.HEX_GREEN_LIGHT : Common.HEX_RED_LIGHT);
    }
}
[Serializable]
public class MHistoryPlayGameGWData
{
    public List<MHistoryPlayGameGW> Entities;
    public int Count;
}
[Serializable]
public class MVipInfos
{
    public List<MVipInfo> Entities;
    public int Count;
}
[Serializable]
public class MVipInfo
{
    public int Id;
    public int Levels;
    public double Point;
    public string ImageVip;
    public string Name;
}
[Serializable]
public class MTestRequest
{
    public string server_url;
    public string android_version;
    public string ios_version;
    public string pc_version;
    public string android_url;
    public string ios_url;
    public string pc_url;
}
[Serializable]
public class MTransferMoneyItem
{
    public double UserMoneyCurrentMoney;
    public int UserMoneyWalletTypeID;
    public string UserMoneyWalletTypeName;
    public string UserMoneyCurrency;
    public int ExchangeRate;
    public string LableHint;

    public bool IsTransferGO()
    {
        // Wallet type id 2 is the wallet that MTransferMoneyData treats specially when choosing
        // transfer destinations.
        return UserMoneyWalletTypeID == 2;
    }
}
[Serializable]
public class MTransferMoneyData
{
    public List<MTransferMoneyItem> datas;

    public List<string> GetFromNameMoney()
    {
        var list = new List<string>();
        for (int i = 0; i < datas.Count; i++)
        {
            list.Add(datas[i].UserMoneyWalletTypeName);
        }
        return list;
    }

    /// <summary>
    /// Lists the destinations for a transfer from wallet name. If a type-2 wallet exists and is not
    /// the source, it is the only destination. Otherwise every wallet except the source is offered.
    /// With wallets A (1), G (2) and B (3), choosing A gives [G] and choosing G gives [A, B].
    /// </summary>
    public List<string> GetToNameMoney(string name)
    {
        var goWallet = datas.FirstOrDefault(a => a.UserMoneyWalletTypeID == 2);
        var list = new List<string>();
        if (goWallet != null && !goWallet.UserMoneyWalletTypeName.Equals(name))
        {
            list.Add(goWallet.UserMoneyWalletTypeName);
        }
        else
        {
            for (int i = 0; i < datas.Count; i++)
            {
                if (!datas[i].UserMoneyWalletTypeName.Equals(name))
                {
                    list.Add(datas[i].UserMoneyWalletTypeName);
                }
            }
        }
        return list;
    }

    public int GetIDWalletByName(string name)
    {
        // A wallet with this name must exist, because the id is read straight from FirstOrDefault
        // and a miss throws NullReferenceException.
        return datas.FirstOrDefault(a => a.UserMoneyWalletTypeName.Equals(name)).UserMoneyWalletTypeID;
    }

    public MTransferMoneyItem GetItemWalletByName(string name)
    {
        return datas.FirstOrDefault(a => a.UserMoneyWalletTypeName.Equals(name));
    }

    public MTransferMoneyItem GetItemWalletById(int id)
    {
        return datas.FirstOrDefault(a => a.UserMoneyWalletTypeID == id);
    }

    public double GetMoneyByName(string name)
    {
        // Truncates toward zero, so 1234.9 becomes 1234. As with GetIDWalletByName, the name must
        // exist.
        return Math.Truncate(datas.FirstOrDefault(a => a.UserMoneyWalletTypeName.Equals(name)).UserMoneyCurrentMoney);
    }

    public bool IsTransferGO(string name)
    {
        // True only when the named wallet has type id 2.
        return datas.FirstOrDefault(a => a.UserMoneyWalletTypeID == 2 && a.UserMoneyWalletTypeName.Equals(name)) == null ? false : true;
    }
}
public class MLogin
{
    public int error;
    public string message;
    public string data;
    public string userId;
}
[Serializable]
public class MPurchaseListBank
{
    public int error;
    public List<MPurchaseListBankItem> data;

    public List<string> GetListBank()
    {
        // Returns the bank display texts in list order; GetValueByBankName maps each text back to
        // its Value.
        return data.Select(a => a.Text).ToList();
    }

    public string GetValueByBankName(string name)
    {
        // The name must match a Text exactly, because otherwise reading .Value throws
        // NullReferenceException.
        return data.FirstOrDefault(a => a.Text.Equals(name)).Value;
    }
}
[Serializable]
public class MPurchaseListBankItem
{
    public string Text;
    public string Value;
    public bool Selected;
}
[Serializable]
public class MPurchaseBankReceiverResponse
{
    public int error;
    public MPurchaseBankReceiver data;
}
[Serializable]
public class MPurchaseBankReceiver
{
    public string Note;
    public string BankAccountName;
    public string BankAccountNumber;
    public int BankId;
    public string BankName;
}
[Serializable]
public class MWithdrawalBankResponse
{
    public int error;
    public string message;
    public double userMoney;
}
[Serializable]
public class MRankHighLevelIteam
{
    public int id;
    public string userid;
    public string username;
    public int tien_thang;
    public string avatar;
}
[Serializable]
public class MRankPlayItem
{
    public int id;
    public string userid;
    public string username;
    public int vanchoi;
    public string avatar;
}
[Serializable]
public class MRankWinItem
{
    public int id;
    public string userid;
    public string username;
    public int vanthang;
    public string avatar;
}
[Serializable]
public class MRankData
{
    public List<MRankPlayItem> topchoi;
    public List<MRankHighLevelIteam> topcaothu;
    public List<MRankWinItem> topthang;
    public string start_date;
    public string end_date;

    /// <summary>
    /// Starts all three ranking lists empty rather than null.
    /// </summary>
    public MRankData()
    {
        topchoi = new List<MRankPlayItem>();
        topcaothu = new List<MRankHighLevelIteam>();
        topthang = new List<MRankWinItem>(); ;
    }
}
