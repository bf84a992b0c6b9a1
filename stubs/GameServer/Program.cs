// The game server's plain stand-in: the program, which runs until standard input ends or Ctrl-C.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// <c>dotnet run --project stubs/GameServer [-- SETTINGS_FILE]</c> starts it with server.settings (beside the program
    /// unless given) and prints the ports.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string sSettings = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "server.settings");
            GameServer kServer = GameServer.Start(GameServerSettings.Load(sSettings));
            Console.WriteLine("login_port=" + kServer.p_nLoginPort);
            Console.WriteLine("game_port=" + kServer.p_nGamePort);
            Console.WriteLine("chat_port=" + kServer.p_nChatPort);
            Console.WriteLine("http_port=" + kServer.p_nHttpPort);
            Console.WriteLine("GAME_SERVER_ADDRESS=" + kServer.p_sHttpAddress);
            Console.Out.Flush();

            ManualResetEvent kEnd = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                kEnd.Set();
            };
            Thread kInput = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                kEnd.Set();
            });
            kInput.IsBackground = true;
            kInput.Start();
            kEnd.WaitOne();
            kServer.Stop();
            return 0;
        }
    }
}
