using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs the engine stand-in, and reads one command a line from the
/// input until quit or its end.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var player = new Player();
        string line;
        while ((line = Console.ReadLine()) != null && player.Do(line)) { }
        Engine.Quit();
    }
}
