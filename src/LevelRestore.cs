/*
 * Stores score and level in the shared Game.LevelRestore instance; RefreshLevel writes them at
 * each level start.
 */
using System.Diagnostics.CodeAnalysis;

public class LevelRestore
{
    public int CurrentLevel = 1;
    public int Score;
    public bool RestoreUsed;

    public static void SetData()
    {
        Game.LevelRestore.Score = Game.Score;
        Game.LevelRestore.CurrentLevel = Game.CurrentLevel;
    }
}
