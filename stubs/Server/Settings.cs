// Stand-in for the game's servers: the settings of this stand-in (address, ports, Tai Xiu round
// lengths, the table games' phase lengths, a stacked next deal and dig), read from settings.json beside the program or from the file named by the environment
// variable GAME_SERVER_SETTINGS.
using System;
using System.IO;
using System.Text.Json;

namespace Server
{
    public class Settings
    {
        public string host { get; set; } = "127.0.0.1";
        public int http_port { get; set; } = 18080;
        public int sfs_port { get; set; } = 19933;
        public int chat_port { get; set; } = 18081;
        public int taixiu_bet_seconds { get; set; } = 50;
        public int taixiu_refund_seconds { get; set; } = 5;
        public int taixiu_result_seconds { get; set; } = 20;
        // Xoc Dia / Bau Cua: betting, refund, and the pause after the result before the next round.
        public double xocdia_bet_seconds { get; set; } = 15;
        public double xocdia_refund_seconds { get; set; } = 3;
        public double xocdia_next_round_seconds { get; set; } = 6;
        // Sam / Tien Len: a bot's turn and a human's turn before the server moves for him;
        // Mau Binh: the time to arrange the hand after the deal.
        public double card_bot_turn_seconds { get; set; } = 1.2;
        public double card_turn_seconds { get; set; } = 20;
        public double maubinh_arrange_seconds { get; set; } = 65;
        // Off (null) by default: the card ids (0-51) that the next Sam / Mau Binh deal puts on top
        // of the deck (the first seat's hand first); cleared once used.
        public int[] stack_next_deal { get; set; }
        // Off (null) by default: the next slot dig's draw, cleared once used: type 1 its picks
        // (-1 a key, 0..4 a prize, 5..8 a chest); type 2 one bag per value, of that many pieces.
        public int[] stack_next_dig { get; set; }

        public string BaseUrl => "http://" + host + ":" + http_port + "/";

        public static Settings Load()
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_SETTINGS");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            if (!File.Exists(path))
                return new Settings();
            return JsonSerializer.Deserialize<Settings>(File.ReadAllText(path)) ?? new Settings();
        }
    }
}
