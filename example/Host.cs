/*
 * Plays the game from text commands and answers each with a text dump of the screen. Start has to
 * run first: it registers the two scene builders that Engine.Load looks up by name, gives Play
 * Games a fresh instance and loads the title. Execute passes each command to Press, Click, Pick or
 * Engine.Run. It then runs a fixed stretch of frames and calls Screen, which reports only what the
 * alpha product from Alpha leaves visible.
 */
using System.Linq;
using System.Text;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part for the game: loads the scenes, passes on touches and clicks, runs the
/// frames and reads the screen out.
/// </summary>
public static class Host
{
    /// <summary>
    /// At Engine.FrameTime of 1/30 s, this is 240 frames after each command.
    /// </summary>
    public const float SecondsPerCommand = 8f;

    /// <summary>Starts as a new run of the program does: a fresh service and the title, then 8 seconds.</summary>
    public static void Start()
    {
        Engine.Scenes["Intro"] = Scenes.Intro;
        Engine.Scenes["Game"] = Scenes.Game;
        // A new instance drops the scores and achievements the previous one kept in memory.
        PlayGamesPlatform.Instance = new PlayGamesPlatform();
        Engine.Load("Intro");
        Engine.Run(SecondsPerCommand);
    }

    /// <summary>Runs one command, then 8 simulated seconds (none for show), and returns the screen.</summary>
    public static string Execute(string command)
    {
        // The split gives at most two parts, so the argument keeps its inner spaces, as in "pick
        // Style = A B". An empty command yields one empty word and the help text.
        var words = command.Split(' ', 2);
        var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        string said = null;
        switch (words[0])
        {
            case "press":
                var xy = argument.Split(' ');
                // "press 3" gives the usage text, yet the 8 seconds still run, as they do after
                // every message here.
                said = xy.Length == 2 && int.TryParse(xy[0], out var x) && int.TryParse(xy[1], out var y)
                    ? Press(x, y) : "usage: press X Y";
                break;
            case "click":
                said = Click(argument);
                break;
            case "pick":
                var pick = argument.Split('=', 2);
                said = pick.Length == 2 ? Pick(pick[0].Trim(), pick[1].Trim()) : "usage: pick NAME = VALUE";
                break;
            case "wait":
                // "wait 2" runs 60 frames, and then the usual 240 follow.
                if (float.TryParse(argument, out var seconds))
                    Engine.Run(seconds);
                else
                    said = "usage: wait SECONDS";
                break;
            case "show":
                return Screen();
            default:
                return "commands: press X Y, click NAME, pick NAME = VALUE, wait SECONDS, show, quit";
        }

        Engine.Run(SecondsPerCommand);
        return (said == null ? string.Empty : said + "\n") + Screen();
    }

    /// <summary>A touch, press and release, on the block at column x, row y, or on the empty tile there.</summary>
    public static string Press(int x, int y)
    {
        // Columns 0 to Width - 1 and rows 0 to Height - 1 are valid, and only in the Game scene.
        if (SceneManager.GetActiveScene().name != "Game" || x < 0 || x >= Game.Width || y < 0 || y >= Game.Height)
            return "no block there";
        var tile = Game.TileGrid[x, y];
        var block = tile.Block;
        if (block != null)
        {
            // Press and release come in one call with no frame between them, and a block takes the
            // touch ahead of its tile.
            block.OnPress(true);
            block.OnPress(false);
        }
        else
        {
            tile.OnPress(true);
            tile.OnPress(false);
        }

        return null;
    }

    /// <summary>A toggle flips; a button runs its onClick unless it is disabled.</summary>
    public static string Click(string name)
    {
        var target = GameObject.Find(name);
        var toggle = target?.GetComponent<UIToggle>();
        var button = target?.GetComponent<UIButton>();
        // A toggle takes precedence over a button on the same object, and it flips without an
        // enabled check.
        if (toggle != null)
            toggle.value = !toggle.value;
        else if (button == null)
            return $"nothing to click called \"{name}\"";
        else if (!button.isEnabled)
            return $"\"{name}\" is disabled";
        else
            button.onClick();
        return null;
    }

    public static string Pick(string name, string value)
    {
        var list = GameObject.Find(name)?.GetComponent<UIPopupList>();
        if (list == null)
            return $"no list called \"{name}\"";
        list.value = value;
        return null;
    }

    /// <summary>The alpha of the object's widget times that of every widget above it.</summary>
    public static float Alpha(Transform t) =>
        (t.GetComponent<UIWidget>()?.alpha ?? 1f) * (t.parent == null ? 1f : Alpha(t.parent));

    public static string Screen()
    {
        var screen = new StringBuilder($"== {SceneManager.GetActiveScene().name} ==\n");
        var objects = Engine.Objects().ToList();
        // Skips labels whose grandparent has a UITable: these are the Rank, Name and Points of
        // leaderboard rows, which are printed further down as one line per row.
        foreach (var label in objects.Select(o => o.GetComponent<UILabel>()))
            if (label != null && Alpha(label.transform) > 0f && label.transform.parent?.parent?.GetComponent<UITable>() == null)
                screen.AppendLine($"{label.name}: {label.text.Replace("\n", " ")}");
        // A window is listed while its alpha product is above 0, so a window at alpha 1 under a
        // Fade still at 0 counts as closed.
        screen.AppendLine("open windows: " + string.Join(", ", objects.Where(o => Alpha(o.transform) > 0f
            && (o.GetComponent<OptionsWindow>() != null || o.GetComponent<SummeryWindow>() != null || o.GetComponent<DailyLeaderboard>() != null
                || o.GetComponent<ReloadWindow>() != null || o.GetComponent<QuitWindow>() != null)).Select(o => o.name)));
        if (SceneManager.GetActiveScene().name == "Game" && Game.TileGrid != null)
            for (var y = 0; y < Game.Height; y++)
                screen.AppendLine(new string(Enumerable.Range(0, Game.Width).Select(x => Letter(Game.TileGrid[x, y].Block)).ToArray()));
        // TrimEnd drops the spaces left by empty texts, and the mark needs a sprite colour exactly
        // equal to Color.green.
        foreach (var row in objects.Select(o => o.GetComponent<DailyLeaderboardItem>()).Where(r => r != null && Alpha(r.transform) > 0f))
            screen.AppendLine(($"row {row.name}: {row.Rank.text} {row.PlayerName.text} {row.Score.text}"
                + (row.GetComponent<UISprite>().color == Color.green ? " (green)" : string.Empty)).TrimEnd());
        var audio = Audio.Instance;
        screen.AppendLine($"music: {(audio.MusicSource.isPlaying ? "on" : "off")}, volume {audio.MusicSource.volume:0.00}; "
            + $"sounds played: {audio.SoundSource.oneShotCount}; banner: {(Ads.BannerView?.Shown == true ? "shown" : "hidden")}");
        // Resetting here makes each count cover only the sounds since the previous screen,
        // including one shown by show.
        audio.SoundSource.oneShotCount = 0;
        var viewport = objects.Select(o => o.GetComponent<UIViewport>()).FirstOrDefault(v => v != null);
        if (viewport != null)
            screen.AppendLine($"viewport camera rect: {viewport.GetComponent<Camera>().rect}");
        return screen.ToString();
    }

    /// <summary>
    /// Gives '.' for no block, 'M' for "Mix", and otherwise the colour's first character, lower
    /// case while the block is selected: a selected block whose colour begins with B prints 'b'.
    /// </summary>
    private static char Letter(Block block)
    {
        if (block == null)
            return '.';
        var letter = block.Color == "Mix" ? 'M' : block.Color[0];
        return Game.SelectedBlocks.Contains(block) ? char.ToLower(letter) : letter;
    }
}
