using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The program's start: builds the scene, then reads one command a line until the input ends or
/// the game quits. The first argument is the folder for the saved data.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ColouringGame");
        Game game = new Game(folder);
        string line;
        while (Engine.Running && (line = Console.ReadLine()) != null)
        {
            game.Run(line);
        }
    }
}
