// Test helper: starts the game server stand-in on free loopback ports and the client host in a fresh load context
// (the game keeps its state in statics, as Unity's scripts do), then drives the client with the host's commands.
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using GameServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : System.IDisposable
{
    private static readonly string[] GAME = { "UnityPlayer", "Assembly-CSharp", "UnityEngine", "NGUI", "NetLib", "Sdk" };

    // from the start: log in as a new account, take the random name the create-role screen offers, enter the town
    public const string TOWN = "wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
        + "click Button_Sezi\nclick Button_Chuagjian\nwait 10\nclick Image Button_X\nwait 2\n";

    public GameServer Server { get; private set; }

    // the client's persistent-data folder (PlayerPrefs), fresh for each test and kept across its Play calls
    public string PersistentData { get; private set; }

    public GameRun()
    {
        Server = GameServer.Start(new GameServerSettings());
        // process-wide settings, so only one run may use them at a time, which the assembly's
        // disabled test parallelization ensures
        System.Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", Server.p_sHttpAddress);
        PersistentData = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", PersistentData);
    }

    // runs the client from its start through these commands (one a line) and returns what it printed
    public string Play(string sCommands)
    {
        // a new collectible context for each Play, so the game's statics start from nothing every
        // time while PersistentData carries over
        GameContext kContext = new GameContext();
        Assembly kHost = kContext.LoadFromAssemblyName(new AssemblyName("UnityPlayer"));
        StringWriter kOutput = new StringWriter();
        kHost.GetType("UnityPlayer").GetMethod("Run").Invoke(null, new object[] { new StringReader(sCommands), kOutput });
        // unloaded after the run so the next Play gets fresh statics
        kContext.Unload();
        return kOutput.ToString();
    }

    public void Dispose()
    {
        Server.Stop();
        // the client may also write a sibling folder with the "_Data" suffix; both go
        foreach (string sFolder in new[] { PersistentData, PersistentData + "_Data" })
        {
            if (Directory.Exists(sFolder))
            {
                Directory.Delete(sFolder, true);
            }
        }
    }

    private sealed class GameContext : AssemblyLoadContext
    {
        public GameContext() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName kName)
        {
            string sPath = Path.Combine(System.AppContext.BaseDirectory, kName.Name + ".dll");
            // null hands the name back to the default context
            return System.Array.IndexOf(GAME, kName.Name) >= 0 && File.Exists(sPath) ? LoadFromAssemblyPath(sPath) : null;
        }
    }
}
