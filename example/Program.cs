using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene and runs the player's commands from standard input until the game
/// quits or the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameScene.Build(Array.IndexOf(args, "--labels") >= 0);

        string line;
        while (!Application.IsQuitRequested && (line = Console.ReadLine()) != null)
        {
            GameScene.Run(line, Console.Out);
        }
    }
}
