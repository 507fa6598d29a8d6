// The start: registers the two scenes, opens the first (MenuScene, or the scene named on the command
// line), then reads the player's commands from standard input, one a line (README.md).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Open(args.Length > 0 ? args[0] : "MenuScene");
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            Commands.Run(line, Console.Out);
        // The end of the input is the player closing the game.
        if (!EngineHost.QuitRequested) Application.Quit();
    }
}
