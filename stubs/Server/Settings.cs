// Stand-in for the game's servers: the settings of this stand-in (address, ports, Tai Xiu round
// lengths), read from settings.json beside the program or from the file named by the environment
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
