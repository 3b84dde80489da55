// Stands in for the SmartFoxServer 2X game server: the room extensions. Each game room gets one
// ISfsGame, made by the factory registered for its kind; the kind comes from the zone and group
// names through a small keyword table. A kind with no factory gets SfsGenericGame.
using System;
using System.Collections.Generic;
using System.Globalization;
using Server.Sfs.Data;

namespace Server.Sfs
{
    /// <summary>
    /// The game logic of one room. Calls come under SfsServer.Sync; answer through SfsServer
    /// (SendExtension, SendExtensionToRoom, SetRoomVariable, RefreshUserInfo, Accounts).
    /// </summary>
    public interface ISfsGame
    {
        /// <summary>
        /// After the user got ROOM_JOIN (and left the room he came from).
        /// </summary>
        void OnJoin(SfsRoom room, SfsUser user);

        /// <summary>
        /// After the user left the room (request or disconnect); the others got USER_EXIT_ROOM.
        /// </summary>
        void OnLeave(SfsRoom room, SfsUser user);

        /// <summary>
        /// An extension request of a user in the room.
        /// </summary>
        void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data);
    }

    public static class SfsGames
    {
        /// <summary>
        /// Keyword (looked for in the lower-cased zone and group names) -> kind; first match wins.
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> Keywords = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("slot", "slot"),
            new KeyValuePair<string, string>("xoc", "xocdia"),
            new KeyValuePair<string, string>("bau", "baucua"),
            new KeyValuePair<string, string>("binh", "maubinh"),
            new KeyValuePair<string, string>("sam", "sam"),
            new KeyValuePair<string, string>("tlmn", "tlmn"),
            new KeyValuePair<string, string>("tienlen", "tlmn"),
        };

        private static readonly Dictionary<string, Func<SfsRoom, ISfsGame>> factories = new Dictionary<string, Func<SfsRoom, ISfsGame>>
        {
            { "slot", room => new SfsSlotGame() },
            { "xocdia", room => new SfsXocDiaGame(false) },
            { "baucua", room => new SfsXocDiaGame(true) },
            { "sam", room => new SfsSamGame(false) },
            { "tlmn", room => new SfsSamGame(true) },
            { "maubinh", room => new SfsMauBinhGame() },
        };

        public static void Register(string kind, Func<SfsRoom, ISfsGame> factory)
        {
            lock (factories)
            {
                factories[kind] = factory;
            }
        }

        public static string KindOf(string zoneName, string groupId)
        {
            string text = ((zoneName ?? "") + " " + (groupId ?? "")).ToLowerInvariant();
            foreach (KeyValuePair<string, string> pair in Keywords)
            {
                if (text.Contains(pair.Key))
                {
                    return pair.Value;
                }
            }
            return "generic";
        }

        public static ISfsGame Create(SfsRoom room)
        {
            Func<SfsRoom, ISfsGame> factory;
            lock (factories)
            {
                factories.TryGetValue(room.Kind ?? "generic", out factory);
            }
            return factory != null ? factory(room) : new SfsGenericGame();
        }

        /// <summary>
        /// The bets of the tables made for a group the first time it is searched.
        /// </summary>
        public static long[] DefaultBets(string kind)
        {
            return kind == "slot" ? new long[] { 100 } : new long[] { 1000, 2000, 5000, 10000, 50000, 100000 };
        }

        public static int DefaultMaxUsers(string kind)
        {
            return kind == "slot" ? 100 : 4;
        }

        /// <summary>
        /// roomDetails of a default table: every key any game reads (ESRoomDetail, the slots' listBet),
        /// with the types the client reads them with.
        /// </summary>
        public static SFSObject DefaultRoomDetails(string name, long bet)
        {
            SFSObject details = new SFSObject();
            details.PutUtfString("roomName", name);
            details.PutUtfString("roomPass", "");
            details.PutUtfString("description", "");
            details.PutLong("roomBet", bet);
            details.PutLong("minMoneyJoin", bet * 10);
            details.PutInt("minBet", (int)bet);
            details.PutInt("maxBet", (int)(bet * 100));
            details.PutBool("hiddenCard", false);
            details.PutBool("isDice", false);
            details.PutBool("isSolo", false);
            details.PutBool("hasPass", false);
            details.PutBool("isLock", false);
            details.PutBool("isPersis", true);
            long[] chips = { bet, bet * 5, bet * 10, bet * 50, bet * 100 };
            details.PutUtfString("chipType", "[\"" + string.Join("\",\"", Array.ConvertAll(chips, c => c.ToString(CultureInfo.InvariantCulture))) + "\"]");
            details.PutUtfStringArray("listBet", new[] { "100", "1000", "10000" });
            return details;
        }
    }

    /// <summary>
    /// What every room answers: heartBeat (nothing), getPlayingInfo (the players of the room, the
    /// first one master, state "waiting"), chat (relayed as a public message); anything else is
    /// refused with success false.
    /// </summary>
    public class SfsGenericGame : ISfsGame
    {
        public virtual void OnJoin(SfsRoom room, SfsUser user)
        {
        }

        public virtual void OnLeave(SfsRoom room, SfsUser user)
        {
        }

        public virtual void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            switch (cmd)
            {
                case "heartBeat":
                    break;
                case "getPlayingInfo":
                    SfsServer.SendExtension(user, PlayingInfo(room), room);
                    break;
                case "chat":
                case "publicChat":
                    SFSObject chat = new SFSObject();
                    chat.PutUtfString("command", "chat");
                    chat.PutUtfString("userName", user.Name);
                    chat.PutUtfString("displayName", user.Account != null ? user.Account.DisplayName : user.Name);
                    chat.PutUtfString("content", data.GetUtfString("content") ?? "");
                    SfsServer.SendPublicMessage(room, user, chat.GetUtfString("content"), chat);
                    break;
                default:
                    SFSObject refused = new SFSObject();
                    refused.PutUtfString("command", cmd);
                    refused.PutBool("success", false);
                    refused.PutUtfString("description", "Chức năng chưa được hỗ trợ!");
                    SfsServer.SendExtension(user, refused, room);
                    break;
            }
        }

        /// <summary>
        /// getPlayingInfo as the card games read it: seats by join order, the first user master.
        /// </summary>
        public static SFSObject PlayingInfo(SfsRoom room)
        {
            return PlayingInfo(room, "waiting", room.Users.Count > 0 ? room.Users[0].Name : "", false,
                (player, i) => Seat(player, i, 0, player.Account != null ? player.Account.DisplayName : player.Name, false, false));
        }

        public static SFSObject PlayingInfo(SfsRoom room, string gameState, string master, bool locked, Func<SfsUser, int, SFSObject> seat)
        {
            SFSObject info = new SFSObject();
            info.PutUtfString("command", "getPlayingInfo");
            info.PutUtfString("gameState", gameState);
            info.PutUtfString("jackPot", "0");
            info.PutUtfString("roomMaster", master);
            info.PutUtfString("currentTurn", "");
            info.PutIntArray("currentCardGroup", new int[0]);
            info.PutBool("lockState", locked);
            info.PutInt("winnerIndex", -1);
            SFSArray players = new SFSArray();
            for (int i = 0; i < room.Users.Count; i++)
            {
                players.AddSFSObject(seat(room.Users[i], i));
            }
            info.PutSFSArray("playerList", players);
            return info;
        }

        public static SFSObject Seat(SfsUser player, int position, int numCard, string displayName, bool isViewer, bool ready)
        {
            SFSObject seat = new SFSObject();
            seat.PutInt("numCard", numCard);
            seat.PutUtfString("userName", player.Name);
            seat.PutUtfString("displayName", displayName);
            seat.PutBool("isViewer", isViewer);
            seat.PutBool("isCurrentWinner", false);
            seat.PutInt("position", position);
            seat.PutBool("turnOff", false);
            seat.PutBool("ready", ready);
            return seat;
        }
    }
}
