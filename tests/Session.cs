using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started from the start program's scene on a fresh device (its own data folder), with
/// what it prints kept for the test to read. The engine is one per process, so tests run one at a
/// time.
/// </summary>
public sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Player Player { get; private set; }
    public Game Game { get { return Player.Game; } }
    public string DataPath { get; } = Directory.CreateTempSubdirectory("runner-device").FullName;

    /// <summary>The server's data folder; null is the data shipped in stubs/.</summary>
    public Session(string serverFolder = null)
    {
        Engine.DataPath = DataPath;
        Parse.ParseClient.DataFolder = serverFolder;
        Console.SetOut(output);
        Start();
    }

    /// <summary>A new process starts with the game's static callbacks unset and the offerwall not connected.</summary>
    void Start()
    {
        StoreManager.CurrencyBalanceChanged = null;
        StoreManager.GoodBalanceChanged = null;
        typeof(TapjoyUnity.Tapjoy).GetProperty("IsConnected").SetValue(null, false);
        Player = new Player();
    }

    public string Output { get { return output.ToString(); } }
    public string Show() { return Player.Show(); }

    public void Do(params string[] commands)
    {
        foreach (var command in commands) { Player.Do(command); }
    }

    /// <summary>Plays frames until the condition holds, at most the given seconds; tells whether it held.</summary>
    public bool Until(Func<bool> condition, float seconds = 120)
    {
        for (var i = 0; i < seconds * 60 && !condition(); i++) { Engine.Frame(); }
        return condition();
    }

    /// <summary>Starts a round and runs into what ends it.</summary>
    public void PlayToContinue()
    {
        Do("tap");
        Until(() => Game.gameState == Game.GameState.Continue || Game.gameState == Game.GameState.FadingToGameOver);
    }

    /// <summary>Starts a round, runs into what ends it, and declines to continue.</summary>
    public void PlayToGameOver()
    {
        PlayToContinue();
        if (Game.gameState == Game.GameState.Continue) { Do("click continueNoThanksBtn"); }
        Until(() => Game.gameState == Game.GameState.GameOver, 2);
    }

    /// <summary>A round on zones that each hold a girl, played to game over, then the store opened.</summary>
    public static Session InStore(int coins = 0, int gems = 0, int rags = 0)
    {
        var session = new Session(Server("{}", GirlZones));
        StoreManager.IncrementCoins(coins);
        StoreManager.IncrementGems(gems);
        for (var i = 0; i < rags; i++) { StoreManager.GiveRag(); }
        session.PlayToGameOver();
        session.Do("click gameOverStoreBtn");
        return session;
    }

    /// <summary>Quits and starts the program again on the same device.</summary>
    public void Restart()
    {
        Engine.Quit();
        Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Parse.ParseClient.DataFolder = null;
        Engine.DataPath = null;
    }

    /// <summary>
    /// A server folder with the shipped config changed by the given keys, and the given zones (or
    /// the shipped ones).
    /// </summary>
    public static string Server(string configChanges = "{}", string zones = null)
    {
        var folder = Directory.CreateTempSubdirectory("runner-server").FullName;
        var shipped = Path.Combine(AppContext.BaseDirectory, "ParseData");
        var config = JsonNode.Parse(File.ReadAllText(Path.Combine(shipped, "config.json"))).AsObject();
        foreach (var change in JsonNode.Parse(configChanges).AsObject().ToList()) { config[change.Key] = change.Value?.DeepClone(); }
        File.WriteAllText(Path.Combine(folder, "config.json"), config.ToJsonString());
        File.WriteAllText(Path.Combine(folder, "Zone.json"), zones ?? File.ReadAllText(Path.Combine(shipped, "Zone.json")));
        return folder;
    }

    /// <summary>Zones that each hold a girl on the ground near their start, so that a run soon ends.</summary>
    public static readonly string GirlZones = Zones(15, 2, 1000);

    /// <summary>
    /// One zone of each type, 16 rows of 60, each with the tiles given as row, column, tile. The
    /// zones are wide, so that an enemy reaches the character, and a rag has flown to its counter,
    /// before the next zone moves it.
    /// </summary>
    public static string Zones(params int[] tiles)
    {
        var zones = new[] { 1, 2, 10, 11, 12 }.Select(type =>
        {
            var layout = Enumerable.Range(0, 16).Select(_ => new int[60]).ToArray();
            for (var i = 0; i < tiles.Length; i += 3) { layout[tiles[i]][tiles[i + 1]] = tiles[i + 2]; }
            return "{\"objectId\":\"z" + type + "\",\"zoneType\":" + type + ",\"layout\":[" + string.Join(",", layout.Select(r => "[" + string.Join(",", r) + "]")) + "]}";
        });
        return "[" + string.Join(",", zones) + "]";
    }
}
