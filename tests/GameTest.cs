using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the host does, at the title, with no saved settings.
/// </summary>
public abstract class GameTest
{
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYGAMES_OFFLINE", null);
        Environment.SetEnvironmentVariable("PLAYGAMES_SCORES", null);
        Console.SetOut(Log);
        PlayerPrefs.DeleteAll();
        Host.Start();
    }

    protected static string StartGame() => Host.Execute("click Start Button");

    protected static Block At(int x, int y) => Game.TileGrid[x, y].Block;

    protected static string[] BoardLines() =>
        Host.Screen().Split('\n').Where(l => l.Length == Game.Width && l.All(c => c == '.' || char.IsLetter(c))).ToArray();

    protected static int Count(char letter) => string.Concat(BoardLines()).Count(c => c == letter);

    /// <summary>Recolours every block on the board.</summary>
    protected static void Paint(Func<int, int, string> color)
    {
        foreach (var tile in Game.TileGrid)
            tile.Block?.SetColor(color(tile.X, tile.Y));
    }

    protected static string Checkered(int x, int y) => (x + y) % 2 == 0 ? "Blue" : "Green";

    protected static void UseMixers()
    {
        foreach (var mixer in Game.MixBlocks.ToList())
        {
            Host.Press(mixer.X, mixer.Y);
            Engine.Run(1f);
        }
    }

    /// <summary>Uses the mixers, paints the board, removes the red group at (x, y): the round ends.</summary>
    protected static string EndRound(Func<int, int, string> color, int x, int y)
    {
        UseMixers();
        Paint(color);
        Host.Execute($"press {x} {y}");
        return Host.Execute($"press {x} {y}");
    }

    /// <summary>Only the red pair at the bottom right can go: 20 points, level not cleared.</summary>
    protected static string Pair(int x, int y) => x == 13 && y >= 7 ? "Red" : Checkered(x, y);

    /// <summary>The five left columns are red: 45 blocks, 10,125 points, level cleared.</summary>
    protected static string LeftColumns(int x, int y) => x < 5 ? "Red" : Checkered(x, y);
}
