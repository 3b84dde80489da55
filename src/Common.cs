using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: money, date and text formatting, colours, JSON wrapping, card rules, image
/// loading, web views and the build's version and platform.
/// Card ids (table games): 0-51, rank = id / 4 from 3 (0) up to A (11) and 2 (12), suit = id % 4
/// (bích, chuồn, rô, cơ); 52 is the back. Cao Thap / mini poker faces: 1-52, rank = (id - 1) / 4
/// from 2 up to A, suit = (id - 1) % 4.
/// </summary>
public static class Common
{
    #region Constants

    public static string HEX_WHITE = "#FFFFFF";
    public static string HEX_GRAY = "#9E9E9E";
    public static string HEX_GRAY_LIGHT = "#C8C8C8";
    public static string HEX_GRAY_CARD = "#7F7F7F";
    public static string HEX_YELLOW = "#FFE400";
    public static string HEX_YELLOW_DARK = "#FFB400";
    public static string HEX_ORANGE = "#FF8A00";
    public static string HEX_RED = "#FF0000";
    public static string HEX_RED_LIGHT = "#FF5A5A";
    public static string HEX_RED_LIGHT_2 = "#FF8C8C";
    public static string HEX_RED_DICE = "#E4252C";
    public static string HEX_GREEN_LIGHT = "#42FF8C";
    public static string HEX_BLUE = "#00A8FF";
    public static string HEX_BLUE_LIGHT = "#7FD4FF";
    public static string HEX_VIOLET = "#C86BFF";

    public static string versionAndroid = "1.0.5";
    public static string versionIOS = "1.0.5";
    public static string versionPC = "1.0.5";
    public static string versionMacOs = "1.0.5";

    /// <summary>
    /// The OTP help shown beside the OTP field of the safe and the card exchange.
    /// </summary>
    public static string otp = "Nhấn \"LẤY MÃ OTP\" để nhận mã xác thực qua tin nhắn SMS gửi về số điện thoại đã đăng ký.";

    /// <summary>
    /// Message templates from the CheckAPI answer, by key.
    /// </summary>
    public static Dictionary<int, string> dictMessage = new Dictionary<int, string>();

    /// <summary>
    /// The signed-in user's avatar, shared by the layers that show it.
    /// </summary>
    public static Sprite avatar;

    private static Dictionary<int, Sprite> iconGames = new Dictionary<int, Sprite>();

    private static readonly string[] roomNames = { "Vào là thắng", "Chơi cho vui", "Cao thủ đây", "Giao lưu", "Đánh nhanh thắng nhanh", "Bàn may mắn" };

    private static readonly string[] cardRankNames = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    private static readonly string[] cardSuitNames = { "♠", "♣", "♦", "♥" };

    #endregion

    #region Version and platform

    /// <summary>
    /// The build's version; the remote version and lock settings read are the android ones.
    /// </summary>
    public static string VersionGame()
    {
        return versionAndroid;
    }

    public static string GetVersionGame()
    {
        return "Phiên bản " + VersionGame();
    }

    public static string GetPlatform()
    {
        return "android";
    }

    public static string GetPIDGame()
    {
        return "1";
    }

    /// <summary>
    /// The Android API level (web views need 21); a system that names no API level counts as 21.
    /// </summary>
    public static double GetSystemVersion()
    {
        Match match = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, "API-(\\d+)");
        return match.Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 21.0;
    }

    #endregion

    #region Money

    /// <summary>
    /// 1234567 gives "1.234.567".
    /// </summary>
    public static string ConvertStringMoney(double money)
    {
        return ((long)Math.Round(money)).ToString("#,##0", CultureInfo.InvariantCulture).Replace(',', '.');
    }

    /// <summary>
    /// Reformats a money string ("1234567" or "1.234.567"); text that holds no number is returned as
    /// it is.
    /// </summary>
    public static string ConvertStringMoney(string money)
    {
        double value;
        if (double.TryParse(ConvertStringMoneyToNormalString(money), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
            && !string.IsNullOrEmpty(money) && money.Any(char.IsDigit))
        {
            return ConvertStringMoney(value);
        }
        return money;
    }

    /// <summary>
    /// Short form with K / M / B: showRange digits at most, cut (never rounded up), e.g.
    /// 1234567 with 3 gives "1.23M", with 5 "1.2345M"; 500 stays "500". isDecimal false drops the
    /// decimals ("1M").
    /// </summary>
    public static string ConvertSubMoneyString(double money, int showRange = 3, bool isDecimal = true)
    {
        string[] units = { string.Empty, "K", "M", "B" };
        double value = Math.Abs(money);
        int unit = 0;
        while (value >= 1000 && unit < units.Length - 1)
        {
            value /= 1000;
            unit++;
        }
        if (unit == 0)
        {
            return ConvertStringMoney(money);
        }
        int intDigits = ((long)Math.Floor(value)).ToString(CultureInfo.InvariantCulture).Length;
        int decimals = isDecimal ? Math.Max(0, showRange - intDigits) : 0;
        double factor = Math.Pow(10, decimals);
        value = Math.Floor(value * factor + 1e-6) / factor;
        string format = decimals > 0 ? "0." + new string('#', decimals) : "0";
        return (money < 0 ? "-" : string.Empty) + value.ToString(format, CultureInfo.InvariantCulture) + units[unit];
    }

    /// <summary>
    /// Keeps the digits (and a leading minus) of a money string: "1.234.567" gives "1234567"; no
    /// digit gives "0".
    /// </summary>
    public static string ConvertStringMoneyToNormalString(string money)
    {
        if (string.IsNullOrEmpty(money))
        {
            return "0";
        }
        StringBuilder sb = new StringBuilder();
        string trimmed = money.Trim();
        if (trimmed.StartsWith("-"))
        {
            sb.Append('-');
        }
        foreach (char c in trimmed)
        {
            if (c >= '0' && c <= '9')
            {
                sb.Append(c);
            }
        }
        if (sb.Length == 0 || sb.ToString() == "-")
        {
            return "0";
        }
        return sb.ToString();
    }

    /// <summary>
    /// Money or version text as a number: "1.000" gives 1000, "1.0.5" gives 105.
    /// </summary>
    public static int ConvertStringMoneyToNumber(string money)
    {
        long value;
        if (!long.TryParse(ConvertStringMoneyToNormalString(money), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return 0;
        }
        return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, value));
    }

    public static double ConvertStringMoneyToDouble(string money)
    {
        return double.Parse(ConvertStringMoneyToNormalString(money), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The amount typed in a money field, which shows it formatted ("1.000.000").
    /// </summary>
    public static double GetInputFieldNumber(string text)
    {
        return ConvertStringMoneyToDouble(text);
    }

    #endregion

    #region Date

    /// <summary>
    /// Milliseconds since 1970 (UTC), as in "/Date(ms)/", to local time.
    /// </summary>
    public static DateTime ConvertLongToDateTime(long milliseconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
    }

    /// <summary>
    /// Seconds since 1970 (UTC).
    /// </summary>
    public static long UnixTimeNow()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    #endregion

    #region Text

    public static string FillColorString(string text, string color)
    {
        return "<color=" + color + ">" + text + "</color>";
    }

    public static string SetSizeString(string text, int size)
    {
        return "<size=" + size + ">" + text + "</size>";
    }

    /// <summary>
    /// Hides count characters from index start: ("0912345678", 4, 4) gives "0912****78".
    /// </summary>
    public static string ConvertStringStar(string text, int start, int count)
    {
        if (string.IsNullOrEmpty(text) || start >= text.Length)
        {
            return text;
        }
        int length = Math.Min(count, text.Length - start);
        return text.Substring(0, start) + new string('*', length) + text.Substring(start + length);
    }

    /// <summary>
    /// Cuts text longer than maxLength and ends it with "...".
    /// </summary>
    public static string ConvertEllipseText(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        return text.Length > maxLength ? text.Substring(0, maxLength) + "..." : text;
    }

    /// <summary>
    /// A mail body in HTML as rich text: line breaks and paragraphs become new lines, bold and
    /// italic stay, other tags go and entities are decoded.
    /// </summary>
    public static string ConvertStringHTML(string html)
    {
        if (string.IsNullOrEmpty(html))
        {
            return string.Empty;
        }
        string text = Regex.Replace(html, "<\\s*br\\s*/?\\s*>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "<\\s*/\\s*(p|div)\\s*>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "<(?!/?[bi]>)[^>]*>", string.Empty, RegexOptions.IgnoreCase);
        return WebUtility.HtmlDecode(text).Trim();
    }

    /// <summary>
    /// The server's end-of-game description of a player, shown as it is (empty when missing).
    /// </summary>
    public static string ConvertEndGameDes(string description, bool isGameSam)
    {
        return string.IsNullOrEmpty(description) ? string.Empty : description.Trim();
    }

    public static string GetRandomRoomName(bool isSolo)
    {
        string name = roomNames[UnityEngine.Random.Range(0, roomNames.Length)];
        return isSolo ? "Solo - " + name : name;
    }

    /// <summary>
    /// Name of a Sam white win (whiteWinType of the server).
    /// </summary>
    public static string GetTypeWhiteWinSamLoc(int type)
    {
        switch (type)
        {
            case 1:
                return "Tứ quý heo";
            case 2:
                return "Sảnh rồng";
            case 3:
                return "Đồng màu";
            case 4:
                return "Ba sám cô";
            case 5:
                return "Năm đôi";
            default:
                return "Tới trắng";
        }
    }

    #endregion

    #region Colour

    /// <summary>
    /// "#RRGGBB" or "#RRGGBBAA" (the # may be left out); anything else gives white.
    /// </summary>
    public static Color ParseColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return Color.white;
        }
        string digits = hex.TrimStart('#');
        uint value;
        if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return Color.white;
        }
        if (digits.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }

    #endregion

    #region JSON

    /// <summary>
    /// Wraps a bare JSON array for JsonUtility: "[...]" gives {"datas":[...]}.
    /// </summary>
    public static string ConvertJsonDatas(string json)
    {
        return ConvertJsonDatas("datas", json);
    }

    /// <summary>
    /// Wraps json under key: ("Tabs", "[...]") gives {"Tabs":[...]}.
    /// </summary>
    public static string ConvertJsonDatas(string key, string json)
    {
        return "{\"" + key + "\":" + (string.IsNullOrEmpty(json) ? "null" : json) + "}";
    }

    /// <summary>
    /// Mail data for MMailData: an object {"Entities":[...],"Count":n} is kept, a bare array of
    /// mails is wrapped into one, and no data gives an empty list.
    /// </summary>
    public static string ConvertDataJson(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return "{\"Entities\":[],\"Count\":0}";
        }
        if (data.TrimStart().StartsWith("["))
        {
            return "{\"Entities\":" + data + ",\"Count\":" + JsonMapper.ToObject(data).Count + "}";
        }
        return data;
    }

    #endregion

    #region Games and hosts

    /// <summary>
    /// The server's id of a mini game: ESGameCode minus 100 (LuckySpin 1, TaiXiu 2, Cao Thap 3,
    /// MiniPoker 4, DaQuy 5, DaoMo 6); other codes are their own number.
    /// </summary>
    public static int ConvertIdGame(ESGameCode code)
    {
        int id = (int)code;
        return id > 100 ? id - 100 : id;
    }

    /// <summary>
    /// GameType of a top jackpot for a game of a category: the mini games (TableGames, 7) use their
    /// own id, other categories category * 1000 + id (card game 3 gives 1003).
    /// </summary>
    public static int LinkGameId(int typeGame, int idGame)
    {
        return typeGame == (int)ESCategory.TableGames ? idGame : typeGame * 1000 + idGame;
    }

    /// <summary>
    /// The bare host name of a game server address ("http://host:port/x" gives "host").
    /// </summary>
    public static string ConvertHostString(string host)
    {
        if (string.IsNullOrEmpty(host))
        {
            return host;
        }
        string address = host.Trim();
        int scheme = address.IndexOf("://");
        if (scheme >= 0)
        {
            address = address.Substring(scheme + 3);
        }
        int slash = address.IndexOf('/');
        if (slash >= 0)
        {
            address = address.Substring(0, slash);
        }
        int colon = address.IndexOf(':');
        if (colon >= 0 && colon == address.LastIndexOf(':'))
        {
            address = address.Substring(0, colon);
        }
        return address;
    }

    public static List<UserPlayingInfo> GetUserInCurrentRoom(Room room)
    {
        List<UserPlayingInfo> users = new List<UserPlayingInfo>();
        foreach (User user in room.UserList)
        {
            if (user.ContainsVariable("userInfo"))
            {
                users.Add(new UserPlayingInfo((SFSUser)user));
            }
        }
        return users;
    }

    /// <summary>
    /// The shown seat of the user named userName, or null.
    /// </summary>
    public static T GetPlayerInGame<T>(List<T> players, string userName) where T : IPlayerInGame
    {
        return players.FirstOrDefault(a => a != null && a.gameObject.activeSelf && a.userInfo != null && a.userInfo.userName == userName);
    }

    /// <summary>
    /// The first free (inactive) object of the list, or null.
    /// </summary>
    public static T FindObjectInActive<T>(List<T> list) where T : Component
    {
        return list.FirstOrDefault(a => a != null && !a.gameObject.activeSelf);
    }

    /// <summary>
    /// A random active object of the list, or null when none is active.
    /// </summary>
    public static T FindRandomObjectActive<T>(List<T> list) where T : Component
    {
        List<T> actives = list.Where(a => a != null && a.gameObject.activeSelf).ToList();
        if (actives.Count == 0)
        {
            return null;
        }
        return actives[UnityEngine.Random.Range(0, actives.Count)];
    }

    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static GameObject CreateGameObject(GameObject prefab, GameObject parent)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab, parent.transform);
        go.transform.localScale = Vector3.one;
        return go;
    }

    #endregion

    #region Cards

    public static void ConvertIdCard(int id, out int idSprite, out int idSortValue, out int idSortType)
    {
        idSprite = id;
        idSortValue = id / 4;
        idSortType = id % 4;
    }

    /// <summary>
    /// A mini poker card (table-game id) as a Cao Thap face id.
    /// </summary>
    public static int ConvertCardMiniToCaoThap(int id)
    {
        return ((id / 4 + 1) % 13) * 4 + id % 4 + 1;
    }

    /// <summary>
    /// The Cao Thap cards drawn so far as text, newest first: "A♥ 10♠ 2♣".
    /// </summary>
    public static string GetStringCardIdCaoThap(List<int> ids)
    {
        List<string> names = new List<string>();
        foreach (int id in ids)
        {
            if (id >= 1 && id <= 52)
            {
                names.Add(cardRankNames[(id - 1) / 4] + cardSuitNames[(id - 1) % 4]);
            }
        }
        return string.Join(" ", names);
    }

    /// <summary>
    /// Kind of a Sam play: one card, a pair, three or four of a rank, a straight of 3 or more (a 2
    /// only at the bottom: A-2-3, 2-3-4), or three / four consecutive pairs; None otherwise.
    /// </summary>
    public static TypeCards GetTypeCardsLogic(List<int> ids)
    {
        if (ids == null || ids.Count == 0)
        {
            return TypeCards.None;
        }
        List<int> ranks = ids.Select(a => a / 4).OrderBy(a => a).ToList();
        int count = ranks.Count;
        if (count == 1)
        {
            return TypeCards.Coc;
        }
        if (ranks.All(a => a == ranks[0]))
        {
            switch (count)
            {
                case 2:
                    return TypeCards.Doi;
                case 3:
                    return TypeCards.SamCo;
                case 4:
                    return TypeCards.TuQuy;
                default:
                    return TypeCards.None;
            }
        }
        if (count >= 3 && GetStraightRanks(ranks) != null)
        {
            return TypeCards.Sanh;
        }
        if ((count == 6 || count == 8) && ranks[count - 1] < 12)
        {
            bool isPairs = true;
            for (int i = 0; i < count; i += 2)
            {
                if (ranks[i] != ranks[i + 1] || (i > 0 && ranks[i] != ranks[i - 2] + 1))
                {
                    isPairs = false;
                    break;
                }
            }
            if (isPairs)
            {
                return count == 6 ? TypeCards.BaDoiThong : TypeCards.BonDoiThong;
            }
        }
        return TypeCards.None;
    }

    /// <summary>
    /// The ranks of a straight in order, with a 2 (and an A below it) counted under the 3 when the
    /// straight starts low; null when the ranks are no straight.
    /// </summary>
    private static List<int> GetStraightRanks(List<int> ranks)
    {
        List<int> sorted = ranks.OrderBy(a => a).ToList();
        if (IsConsecutive(sorted) && sorted[sorted.Count - 1] < 12)
        {
            return sorted;
        }
        if (sorted.Contains(12))
        {
            List<int> low = sorted.Select(a => a == 12 ? -1 : a).OrderBy(a => a).ToList();
            if (IsConsecutive(low))
            {
                return low;
            }
            low = sorted.Select(a => a == 12 ? -1 : a == 11 ? -2 : a).OrderBy(a => a).ToList();
            if (IsConsecutive(low))
            {
                return low;
            }
        }
        return null;
    }

    private static bool IsConsecutive(List<int> sorted)
    {
        for (int i = 1; i < sorted.Count; i++)
        {
            if (sorted[i] != sorted[i - 1] + 1)
            {
                return false;
            }
        }
        return true;
    }

    private static int GetTopRank(List<int> ids, TypeCards type)
    {
        List<int> ranks = ids.Select(a => a / 4).ToList();
        if (type == TypeCards.Sanh)
        {
            ranks = GetStraightRanks(ranks);
        }
        return ranks.Max();
    }

    /// <summary>
    /// Whether the chosen cards may be played: any valid play leads a new round; otherwise the play
    /// must be of the table's kind and size with a higher top rank, or four of a kind on a single 2.
    /// </summary>
    public static bool CheckSamLogic(List<int> idCardsInTable, List<CardItem> cardsHit, TypeCards typeCardsInTable, bool isNewTurn)
    {
        if (cardsHit == null || cardsHit.Count == 0)
        {
            return false;
        }
        List<int> ids = cardsHit.Select(a => a.id).ToList();
        TypeCards type = GetTypeCardsLogic(ids);
        if (type == TypeCards.None)
        {
            return false;
        }
        if (isNewTurn || idCardsInTable == null || idCardsInTable.Count == 0)
        {
            return true;
        }
        if (type == typeCardsInTable && ids.Count == idCardsInTable.Count)
        {
            return GetTopRank(ids, type) > GetTopRank(idCardsInTable, typeCardsInTable);
        }
        return type == TypeCards.TuQuy && typeCardsInTable == TypeCards.Coc && idCardsInTable[0] / 4 == 12;
    }

    /// <summary>
    /// Lays a hand out on its deal slots in list order.
    /// </summary>
    public static void ReSortCard(List<CardItem> cards, List<Transform> tranDealCards)
    {
        for (int i = 0; i < cards.Count && i < tranDealCards.Count; i++)
        {
            cards[i].MoveSort(tranDealCards[i]);
        }
    }

    /// <summary>
    /// Deals one card per id from transAppear to the seat's slots, one every 0.05 s: the user's own
    /// cards (isPlayer) turn face up when they land, other seats get face-down cards.
    /// </summary>
    public static IEnumerator ShuffleCard(List<int> cardIds, List<Transform> tranDealCards, List<CardItem> cards, Transform transAppear, bool isPlayer = true)
    {
        for (int i = 0; i < cardIds.Count && i < tranDealCards.Count; i++)
        {
            CardItem card = CardPooling.Instance.LoadCardItem(transAppear.position, tranDealCards[i]);
            card.Init(isPlayer ? cardIds[i] : 52, isPlayer);
            card.SetupDealCard();
            card.DealCard(0.3f);
            cards.Add(card);
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Shows a play on the table: the previous table cards go back to the pool, the played cards
    /// come from the player's hand (the user's own cards by id; another seat's face-down cards,
    /// unless its hand is hidden) or from the pool, and are laid in a row at transTable.
    /// </summary>
    public static void SetCurrentTurn(bool isMe, bool hideCard, PlayerInGameBai player, List<CardItem> cardsInTable, List<int> ids, Transform transTable)
    {
        cardsInTable.ForEach(a => a.HideCard());
        cardsInTable.Clear();
        const float space = 40f;
        for (int i = 0; i < ids.Count; i++)
        {
            CardItem card = null;
            if (isMe)
            {
                card = player.cards.FirstOrDefault(a => a.id == ids[i]);
            }
            else if (!hideCard && player.cards.Count > 0)
            {
                card = player.cards[player.cards.Count - 1];
            }

            if (card != null)
            {
                player.cards.Remove(card);
                card.CancelAnim();
            }
            else
            {
                card = CardPooling.Instance.LoadCardItem(player.transform.position, transTable);
            }
            card.Init(ids[i], false);
            card.Move(new Vector3((i - (ids.Count - 1) / 2f) * space, 0f, 0f), transTable);
            cardsInTable.Add(card);
        }
    }

    /// <summary>
    /// Gives the other seats, in list order, the positions after the user's (userPosition + 1 ...,
    /// wrapping over seats.Count + 1 places).
    /// </summary>
    public static void CalculatorPosPlayer(int userPosition, List<PlayerInGameBai> players)
    {
        int total = players.Count + 1;
        for (int i = 0; i < players.Count; i++)
        {
            players[i].position = (userPosition + i + 1) % total;
        }
    }

    /// <summary>
    /// Position of the first empty seat, or -1 when all are taken.
    /// </summary>
    public static int GetIndexNewPlayer(List<PlayerInGameBai> players)
    {
        PlayerInGameBai seat = players.FirstOrDefault(a => !a.gameObject.activeSelf);
        return seat == null ? -1 : seat.position;
    }

    #endregion

    #region UI

    /// <summary>
    /// Shows the sound button on or off as the saved setting says.
    /// </summary>
    public static void SetButtonSoundStatus(XOButton btSound)
    {
        btSound.SetupAll(!Database.Instance.dLocal.dLocalModel.isOffSound);
    }

    public static void LoadDropDownMenu(List<string> options, Dropdown dropdown)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
        dropdown.value = 0;
        dropdown.RefreshShownValue();
    }

    /// <summary>
    /// An avatar that is not a URL is one of the built-in ones, shown without a download.
    /// </summary>
    public static bool IsAvatarDefault(string avatarUrl)
    {
        return string.IsNullOrEmpty(avatarUrl) || !avatarUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase);
    }

    public static Sprite ConvertTexture2Sprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static TextAsset LoadTextAsset(string path)
    {
        return Resources.Load<TextAsset>(path);
    }

    public static void CopyToClipboard(string text)
    {
        GUIUtility.systemCopyBuffer = text;
    }

    public static void OpenLink(string url)
    {
        Application.OpenURL(url);
    }

    public static void ShowWebView(string url, string title)
    {
        LWebView.ShowWebView(url, title, false);
    }

    /// <summary>
    /// Opens a web slot (isFree: trial play) after a short loading view.
    /// </summary>
    public static IEnumerator WaitingToOpenSlot(string url, string title, bool isFree)
    {
        UILayerController.Instance.ShowLoading();
        yield return new WaitForSeconds(0.5f);
        UILayerController.Instance.HideLoading();
        LWebView.ShowGameSlot(url, title, isFree);
    }

    /// <summary>
    /// Opens a partner game page after a short loading view, turned to landscape unless isRotate
    /// is false.
    /// </summary>
    public static IEnumerator WaitingToOpenOther(string url, string title, bool isRotate = true)
    {
        UILayerController.Instance.ShowLoading();
        yield return new WaitForSeconds(0.5f);
        UILayerController.Instance.HideLoading();
        LWebView.ShowWebView(url, title, isRotate);
    }

    #endregion

    #region Images

    /// <summary>
    /// After delay seconds, downloads the picture at url into image; a failed download leaves the
    /// image as it was.
    /// </summary>
    public static IEnumerator LoadImageFromURL(Image image, string url, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        yield return DownloadSprite(url, sprite =>
        {
            if (sprite != null && image != null)
            {
                image.sprite = sprite;
            }
        });
    }

    /// <summary>
    /// Downloads the picture at url into image (made fully visible), then calls done; nothing
    /// happens when the download fails.
    /// </summary>
    public static IEnumerator LoadImageFromURL(Image image, string url, Action done)
    {
        yield return DownloadSprite(url, sprite =>
        {
            if (sprite != null && image != null)
            {
                image.sprite = sprite;
                image.color = Color.white;
                if (done != null)
                {
                    done();
                }
            }
        });
    }

    /// <summary>
    /// Loads a game icon into the cache of icons (by idImage) and then calls done, also when the
    /// download fails.
    /// </summary>
    public static IEnumerator LoadFirstIconGameFromURL(int idImage, string url, Action done)
    {
        if (!iconGames.ContainsKey(idImage))
        {
            yield return DownloadSprite(url, sprite =>
            {
                if (sprite != null)
                {
                    iconGames[idImage] = sprite;
                }
            });
        }
        if (done != null)
        {
            done();
        }
    }

    /// <summary>
    /// Shows a game tile's icon (from the cache, else downloaded) after delay seconds, fading the
    /// tile in; a game in maintenance is greyed.
    /// </summary>
    public static IEnumerator LoadIconGameFromURL(Image image, int idImage, string url, CanvasGroup alphaGroup, float delay, ESGameIconStatus status)
    {
        if (alphaGroup != null)
        {
            alphaGroup.alpha = 0;
        }
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        Sprite icon = null;
        if (!iconGames.TryGetValue(idImage, out icon))
        {
            yield return DownloadSprite(url, sprite =>
            {
                icon = sprite;
                if (sprite != null)
                {
                    iconGames[idImage] = sprite;
                }
            });
        }
        if (image != null)
        {
            if (icon != null)
            {
                image.sprite = icon;
            }
            image.color = status == ESGameIconStatus.Maintain ? ParseColor(HEX_GRAY) : Color.white;
        }
        if (alphaGroup != null)
        {
            alphaGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Shows a base64 picture (e.g. the captcha; a "data:image/...;base64," head is allowed).
    /// </summary>
    public static IEnumerator LoadImageFromBase64(Image image, string base64)
    {
        if (!string.IsNullOrEmpty(base64) && image != null)
        {
            string data = base64.Substring(base64.IndexOf(',') + 1);
            try
            {
                Texture2D texture = new Texture2D(2, 2);
                if (texture.LoadImage(Convert.FromBase64String(data)))
                {
                    image.sprite = ConvertTexture2Sprite(texture);
                }
            }
            catch (FormatException)
            {
                XODebug.LogWarning("Ảnh base64 không hợp lệ");
            }
        }
        yield break;
    }

    private static IEnumerator DownloadSprite(string url, Action<Sprite> done)
    {
        if (string.IsNullOrEmpty(url))
        {
            done(null);
            yield break;
        }
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        Sprite sprite = null;
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(request.downloadHandler.data))
            {
                sprite = ConvertTexture2Sprite(texture);
            }
        }
        else
        {
            XODebug.LogWarning("Tải ảnh lỗi " + url + ": " + request.error);
        }
        request.Dispose();
        done(sprite);
    }

    #endregion
}
