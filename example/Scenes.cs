/*
 * Builds each scene as Engine.Load calls it: a tree of named objects with their components, bound
 * fields and buttons wired to handlers. Almost everything visible hangs under a Fade widget at
 * alpha 0, and windows and many labels also start at 0, so Host.Screen shows them only once tweens
 * raise the alpha product. Tweens are added disabled and move only when the scripts play them. The
 * Tile, Block and Leaderboard Row templates are registered with Resources for the scripts to copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The two scenes as the engine would load them: every object the scripts find by name, the
/// components they get from it, the public fields bound and the buttons wired to their handlers.
/// Windows and summary parts start hidden (alpha 0).
/// </summary>
public static class Scenes
{
    public static void Intro()
    {
        // Made first, so Intro comes first in hierarchy order and gets Start and Update ahead of
        // the other behaviours in every frame.
        var intro = Make("Intro").AddComponent<Intro>();
        AddAudio();
        var fade = AddFade();
        // Host.Click finds buttons by these object names, as in "click Start Button".
        Button("Start Button", fade, "start", intro.StartGame);
        Button("Leaderboard Label", fade, "leaderboard", intro.LeaderboardButton);
        Tweened(Label("Log", fade, string.Empty, 0f).gameObject);
        var blocks = Make("Blocks", fade).transform;
        // global:: is needed because inside Scenes the name Game means the method below, not the
        // class.
        foreach (var color in global::Game.BlockColors)
            Make("Block" + color, blocks).AddComponent<UISprite>().spriteName = "Block" + color;
        AddOptions(fade);
    }

    public static void Game()
    {
        Make("Main Camera").AddComponent<Camera>();
        var game = Make("Game");
        game.AddComponent<Game>();
        game.AddComponent<Ads>();
        AddAudio();
        var fade = AddFade();
        var border = Make("GameBorder", fade).transform;
        // The two corners are 1200 by 660 units apart around the border's centre, and the viewport
        // camera at the end takes them as its corners.
        var topLeft = Make("Top Left", border, -600f, 330f).transform;
        var bottomRight = Make("Bottom Right", border, 600f, -330f).transform;
        // The cells are 80 units square, with Width cells per line, starting at (-520, 320) inside
        // the border.
        var grid = Make("Tile Grid", border, -520f, 320f).AddComponent<UIGrid>();
        grid.enabled = false;
        grid.cellWidth = grid.cellHeight = 80f;
        grid.maxPerLine = global::Game.Width;
        Tween<TweenScale>(Make("Current Selection", border), 0.2f).to = new Vector3(1.1f, 1.1f, 1f);
        Make("Glow Sprite", fade).AddComponent<UISprite>();
        foreach (var name in new[] { "Score", "Level", "Goal" })
            Label(name, fade, string.Empty);
        var floating = Label("Floating Score", fade, string.Empty, 0f).gameObject;
        Tweened(floating);
        Tween<TweenPosition>(floating);
        // Unlike the other labels, this one fades from 1 to 0 when played, though it starts at
        // alpha 0.
        Tweened(Label("Start", fade, "start!", 0f).gameObject, 1f, 0f);
        AddSummary(fade);
        AddLeaderboard(fade);
        var reload = Window("ReloadWindow", fade).AddComponent<ReloadWindow>();
        Button("Reload Close", reload.transform, "close", reload.CancelWindow);
        var quit = Window("QuitWindow", fade).AddComponent<QuitWindow>();
        Button("Quit Close", quit.transform, "close", quit.CancelWindow);
        AddOptions(fade);
        var viewport = Make("Viewport Camera");
        viewport.AddComponent<Camera>();
        var corners = viewport.AddComponent<UIViewport>();
        corners.topLeft = topLeft;
        corners.bottomRight = bottomRight;

        // Tile and Block are templates, registered with Resources under their names.
        var tile = Make("Tile");
        tile.AddComponent<Tile>();
        tile.AddComponent<UISprite>();
        Resources.Register("Tile", tile);
        var block = Make("Block");
        block.AddComponent<Block>();
        // Depth 1 puts the block's sprite above the tile's, whose depth is left at its default.
        block.AddComponent<UISprite>().depth = 1;
        Tween<TweenPosition>(block, 0.3f);
        Tween<TweenScale>(block, 0.3f);
        Tween<TweenRotation>(block);
        Resources.Register("Block", block);
    }

    private static void AddSummary(Transform parent)
    {
        var summary = Window("SummeryWindow", parent).AddComponent<SummeryWindow>();
        var window = summary.transform;
        foreach (var name in new[] { "Percent Label", "Bonus Label", "Cleared Label" })
            Tweened(Label(name, window, string.Empty, 0f).gameObject);
        Label("New High Score Label", window, string.Empty);
        var buttons = new Dictionary<string, Action>
        {
            { "Continue", summary.ContinueButton }, { "Replay", summary.RetryButton }, { "GameOver", summary.GameOverButton }
        };
        // Each entry makes a hidden container "X Button" holding the clickable "X Label", so the
        // click goes to "Continue Label". The label text is the key in lower case.
        foreach (var button in buttons)
            Button(button.Key + " Label", Window(button.Key + " Button", window).transform, button.Key.ToLower(), button.Value);
        Button("Summary Close", window, "close", summary.CancelWindow);
    }

    private static void AddLeaderboard(Transform parent)
    {
        var board = Window("DailyLeaderboard", parent).AddComponent<DailyLeaderboard>();
        var window = board.transform;
        // The Loading label starts visible, and its 1-to-0 fade is kept as LoadingAlpha.
        board.LoadingAlpha = Tweened(Label("Loading", window, "loading...").gameObject, 1f, 0f);
        board.LeaderboardScrollView = Make("Scroll View", window).AddComponent<UIScrollView>();
        // Rows placed under this table have it as their labels' grandparent, which is how
        // Host.Screen tells row labels apart.
        board.LeaderboardTable = Make("Leaderboard Table", board.LeaderboardScrollView.transform).AddComponent<UITable>();
        // The row template is made without a parent, outside Fade, and serves as both the
        // Resources entry and the board's prefab field.
        var row = Make("Leaderboard Row");
        row.AddComponent<UISprite>();
        var item = row.AddComponent<DailyLeaderboardItem>();
        item.Rank = Label("Rank", row.transform, string.Empty);
        item.PlayerName = Label("Name", row.transform, string.Empty);
        item.Score = Label("Points", row.transform, string.Empty);
        Resources.Register("Leaderboard Row", row);
        board.LeaderboardItemPrefab = row;
        Button("New Game", window, "new game", board.NewGameButton);
        Button("Leaderboards", window, "leaderboards", board.LeaderBoardButton);
        Button("Main Menu", window, "main menu", board.MainMenuButton);
        Button("Leaderboard Close", window, "close", board.CancelWindow);
    }

    private static void AddOptions(Transform parent)
    {
        var options = Window("OptionsWindow", parent).AddComponent<OptionsWindow>();
        var window = options.transform;
        // Sits under the given parent beside the window, not inside it, so the window's alpha 0
        // doesn't hide it.
        Button("Options Button", parent, "options", options.ShowWindow);
        // Music and Sound are labels that also carry a toggle, so Host.Click flips them by name.
        options.Music = Label("Music", window, "music").gameObject.AddComponent<UIToggle>();
        options.Music.onChange = options.SetMusic;
        options.Sound = Label("Sound", window, "sound").gameObject.AddComponent<UIToggle>();
        options.Sound.onChange = options.SetSound;
        options.Style = Make("Style", window).AddComponent<UIPopupList>();
        options.Style.onChange = options.BlockStyle;
        options.PreviewSprite = Make("Preview", window).AddComponent<UISprite>();
        Button("Rate", window, "rate", options.RateGame);
        Button("Options Leaderboard", window, "leaderboard", options.LeaderboardButton);
        Button("Options Close", window, "close", options.CancelWindow);
        // The log label starts hidden, and its tween is kept for the window to play.
        options.LogLabel = Label("Options Log", window, string.Empty, 0f);
        options.LogTween = Tweened(options.LogLabel.gameObject);
    }

    private static void AddAudio()
    {
        var audio = Make("Audio").AddComponent<Audio>();
        audio.SoundSource = Make("SoundSource", audio.transform).AddComponent<AudioSource>();
        audio.MusicSource = Make("MusicSource", audio.transform).AddComponent<AudioSource>();
        // Set as Unity's serializer sets a private [SerializeField] list: four blank clips.
        typeof(Audio).GetField("_audioClips", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(audio, Enumerable.Range(0, 4).Select(i => new AudioClip { name = "Clip " + i }).ToList());
    }

    /// <summary>The whole screen fades in and out through this one widget.</summary>
    private static Transform AddFade()
    {
        var fade = Make("Fade");
        // At alpha 0 the product in Host.Alpha is 0 for every child, so the scene shows nothing
        // until this fade plays.
        fade.AddComponent<UIWidget>().alpha = 0f;
        // The fade goes from 0 to TweenAlpha's default of 1 over 1 second.
        Tween<TweenAlpha>(fade, 1f).from = 0f;
        return fade.transform;
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    private static UILabel Label(string name, Transform parent, string text, float alpha = 1f)
    {
        var label = Make(name, parent).AddComponent<UILabel>();
        label.text = text;
        label.alpha = alpha;
        return label;
    }

    private static void Button(string name, Transform parent, string text, Action onClick) =>
        Label(name, parent, text).gameObject.AddComponent<UIButton>().onClick = onClick;

    /// <summary>
    /// A sprite at alpha 0 with the fade-and-grow tweens, so it and all its children start hidden.
    /// </summary>
    private static GameObject Window(string name, Transform parent)
    {
        var window = Make(name, parent);
        window.AddComponent<UISprite>().alpha = 0f;
        Tweened(window);
        return window;
    }

    /// <summary>Fades from one alpha to another and grows from 80 % to full size.</summary>
    private static TweenAlpha Tweened(GameObject go, float from = 0f, float to = 1f)
    {
        var alpha = Tween<TweenAlpha>(go);
        alpha.from = from;
        alpha.to = to;
        Tween<TweenScale>(go).from = new Vector3(0.8f, 0.8f, 1f);
        return alpha;
    }

    private static T Tween<T>(GameObject go, float duration = 0.5f) where T : UITweener, new()
    {
        var tween = go.AddComponent<T>();
        tween.duration = duration;
        // Engine sends Update only to enabled behaviours, so a disabled tween holds still until
        // PlayForward or PlayReverse enables it.
        tween.enabled = false;
        return tween;
    }
}
