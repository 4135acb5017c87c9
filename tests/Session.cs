using System;
using System.IO;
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
    public string DataPath { get; } = Directory.CreateTempSubdirectory("runner-test").FullName;

    /// <summary>The server's data folder; null is the data shipped in stubs/.</summary>
    public Session(string serverFolder = null)
    {
        Engine.DataPath = DataPath;
        Parse.ParseClient.DataFolder = serverFolder;
        Console.SetOut(output);
        Player = new Player();
    }

    public string Output { get { return output.ToString(); } }

    public string Show() { return Player.Show(); }

    public void Do(params string[] commands)
    {
        foreach (var command in commands) { Player.Do(command); }
    }

    /// <summary>Quits and starts the program again on the same device.</summary>
    public void Restart()
    {
        Engine.Quit();
        Player = new Player();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Parse.ParseClient.DataFolder = null;
        Engine.DataPath = null;
    }
}
