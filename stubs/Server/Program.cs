// Stand-in for the game's servers, one program on 127.0.0.1 (ports from settings.json, or the file
// named by GAME_SERVER_SETTINGS):
//   - the HTTP web API at http://<host>:<http_port>/api/<name> (accounts, money, mini games, Tai Xiu,
//     jackpots), plus icons, avatars, asset bundles and partner-game pages;
//   - the SmartFox-style game server on TCP <sfs_port> (Server.Sfs);
//   - the Tai Xiu chat WebSocket at ws://<host>:<chat_port>/chat.
// Every answer is computed from the request and the in-memory state (seeded accounts: demo, demo2,
// daily1 (agent), demo2fa (two-factor), demoforce (must change password), demovip (top VIP level);
// password 123456).
// OTPs and captcha codes are printed as "OTP <user> <type> <code>" and "CAPTCHA <user> <code>" and
// readable at /api/_otp?user=<name> and /api/_captcha?user=<name>. Prints "server ready" once
// listening; runs until standard input closes, Ctrl-C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Action stopServers = Start(Settings.Load());

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null) { }
                stop.Set();
            }) { IsBackground = true }.Start();

            Console.WriteLine("server ready");
            stop.Wait();
            stopServers();
            return 0;
        }

        /// <summary>Starts every server on the settings' ports; returns what stops them.</summary>
        public static Action Start(Settings settings)
        {
            var state = new State(settings);
            var web = new WebApi(state);
            new AccountApi(web);
            new MoneyApi(web);
            new MiniGameApi(web);
            var taiXiu = new TaiXiu(web);
            var chat = new Chat();

            web.Start();
            taiXiu.Start();
            chat.Start(settings);
            Server.Sfs.SfsServer.Start(settings, new SfsAccounts(state));
            return () =>
            {
                Server.Sfs.SfsServer.Stop();
                chat.Stop();
                web.Stop();
            };
        }
    }
}
