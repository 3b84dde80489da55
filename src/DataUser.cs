/*
 * Account-side response models: mail and notice lists, server and sign-in records, reward items
 * and the logged-in user's profile. Most are [Serializable] public-field classes, while the server
 * and sign-in types use auto-properties instead. Each helper works only on its own data. The
 * helpers count unread mail, join active notices into one display string, find the last-used
 * server by id, mask the email and complete the avatar URL, and map the VIP index to a label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class MMailData
{
    public List<MMailItem> Entities;
    public int Count;


    /// <summary>
    /// Counts the entries whose ReadStatus is false. The separate Count field is not used here.
    /// </summary>
    public int GetMail()
    {
        return Entities.Count(a => !a.ReadStatus);
    }
}
[Serializable]
public class MMailItem
{
    public int NotificationID;
    public string SenderName;
    public string SentDate;
    public string ReceiverName;
    public string Subject;
    public string Body;
    public bool ReadStatus;

    public DateTime GetDateTime()
    {
        var dateStr = SentDate.Replace("/Date(", string.Empty).Replace(")/", string.Empty);
        return Common.ConvertLongToDateTime(long.Parse(dateStr));
    }

    public string GetTitle()
    {
        // Joins the sender with the DateTime's default ToString, so the date text follows the
        // current culture.
        return SenderName + " (" + GetDateTime() + ")";
    }
}
[Serializable]
public class MNotifyData
{
    public List<MNotifyItem> Entities;
    public int Count;

    public MNotifyData()
    {
        Entities = new List<MNotifyItem>();
    }

    /// <summary>
    /// Concatenates the Detail of each active notice, each followed by two spaces, and wraps it
    /// with Common.FillColorString when a Color is set. Two active uncoloured notices "A" and "B"
    /// give "A  B  ". Null Entities returns null, and no active notices returns an empty string.
    /// </summary>
    public string GetStringNotify()
    {
        if (Entities == null)
            return null;
        var str = string.Empty;
        for (int i = 0; i < Entities.Count; i++)
        {
            if (Entities[i].IsActive)
                str += (string.IsNullOrEmpty(Entities[i].Color) ? Entities[i].Detail : Common.FillColorString(Entities[i].Detail, Entities[i].Color)) + "  ";
        }
        return str;
    }
}
[Serializable]
public class MNotifyItem
{
    public int ID;
    public string Title;
    public string Detail;
    public string Color;
    public bool IsActive;
}
[Serializable]
public class MContentTopRewardItem
{
    public string money;
    public string type;
}
[Serializable]
public class MContentTopRewardData
{
    public List<MContentTopRewardItem> datas;
}
[Serializable]
public class MReponseData
{
    public int success;
    public string message;
}
[Serializable]
public class MReponseDataError
{
    public int error;
    public string message;
}
public class MServerItem
{
    public enum StatusServerCode
    {
        Good = 1,
        Full = 2,
        Maintain = 3,
        New = 4
    }

    public string _id { get; set; }
    public string Name { get; set; }
    public string Url { get; set; }
    public string Port { get; set; }
    public string AppName { get; set; }
    public int Status { get; set; }
}
public class MSigninData
{
    public string LastServerLogin { get; set; }
    public string Token { get; set; }
    public List<MServerItem> AllServers { get; set; }

    /// <summary>
    /// Returns the server whose _id equals LastServerLogin, or null when none matches.
    /// </summary>
    public MServerItem GetLastServerItem()
    {
        return AllServers.FirstOrDefault(a => a._id.Equals(LastServerLogin));
    }

    public bool IsServerLogined(string serverId)
    {
        // LastServerLogin must be set, because calling Equals on a null reference throws.
        return LastServerLogin.Equals(serverId);
    }
}
[Serializable]
public class MTransRewarData
{
    public List<MTransRewardItem> datas;
    public MTransRewarData()
    {
        datas = new List<MTransRewardItem>();
    }
}
[Serializable]
public class MTransRewardItem
{
    public int id;
    public string name;
    public string image;
    public string price;
    public string to_gold;
    public string to_vip;
    public string status;
}
[Serializable]
public class MUserInfoData : WSBaseResponse
{
    public string uid;
    public string name;
    public string ciao;
    public string cash;
    public string avatar;
    public string profile;
    public int isciao;
    public string sex;
    public int point;
    public string email;
    public string phone;
    public int siteid;
    public string logo;
    public string level;
    public int vip;
    public string hash;
    public bool isShowAds;
}
[Serializable]
public class MUserLogin
{
    public string uid;
    public string displayName;
    public string username;
    public int xu;
    public double vip_point;
    public double coin;
    public double safeAmout;
    public string avatar_url;
    public string vipLevel;
    public string latest_game;
    public string session_id;
    public string email;
    public string phone;
    public int currentVersion;
    public int build_index;
    public int vipIndex;
    public int new_mess;
    public double vipPoint;
    public string gameToken;
    public bool twoFactor;

    /// <summary>
    /// Masks the email through Common.ConvertStringStar with 4 and 5. It then prefixes the fixed
    /// host to avatar_url unless the URL already contains that host or is 40 or more characters
    /// long. avatar_url must not be null.
    /// </summary>
    public void EmailCheck()
    {
        if (!string.IsNullOrEmpty(email))
            email = Common.ConvertStringStar(email, 4, 5);
        if (!avatar_url.Contains("st.cdnhost.example") && avatar_url.Length < 40)
            avatar_url = "http://st.cdnhost.example" + avatar_url;
    }

    public string GetVip()
    {
        // vipIndex 0 to 6 map to fixed tier labels. Any other value falls back to the same label
        // as 0.
        switch (vipIndex)
        {
            case 0: return "Đá";
            case 1: return "Đồng";
            case 2: return "Bạc";
            case 3: return "Vàng";
            case 4: return "Bạch kim";
            case 5: return "Kim cương";
            case 6: return "Ngọc bảo";
            default: return "Đá";
        }
    }
}
[Serializable]
public class MSubUserLogin
{
    public string uid;
    public string displayName;
    public string username;
    public string vipLevel;
    public double vipPoint;
    public string phone;
}
