/*
 * Plays the game end to end through the text host: Host.Execute and Host.Click send a command and
 * return the rendered screen, Log gathers outward calls such as Play Games, ads and opened URLs,
 * and PlayerPrefs hold the stored settings. Boards are set up with the GameTest helpers; in
 * BoardLines, upper-case letters are blocks, lower-case ones are lifted blocks, dots are empty
 * cells and M marks a mixer. Environment variables that shape Play Games are set before
 * Host.Start, which loads the title again.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job, driven through the host as a player would.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void TitleWritesDefaultsSignsInAndFadesIn()
    {
        var screen = Host.Screen();
        Assert.Contains("Leaderboard Label: leaderboard", screen);
        Assert.Contains("music: on", screen);
        // On a first run the title writes defaults: no high score, ads on, and music, sound and
        // style 1 all set.
        Assert.Equal(new[] { 0, 0, 1, 1, 1 }, new[] { "HighScore", "AdFree", "Music", "Sound", "Style" }.Select(PlayerPrefs.GetInt));
        // Style 1 uses the bare sprite names, while other styles add their number, as BlockRed2
        // shows further down.
        Assert.Equal("BlockRed", GameObject.Find("BlockRed").GetComponent<UISprite>().spriteName);

        // The player is signed in by default, so the label opens the leaderboards at once.
        Host.Execute("click Leaderboard Label");
        Assert.Contains("Play Games: leaderboards", Log.ToString());

        // This is set before Host.Start so the new title run sees it; offline, sign-in fails, the
        // label falls back to "sign in" and the log line appears.
        Environment.SetEnvironmentVariable("PLAYGAMES_OFFLINE", "1");
        Host.Start();
        screen = Host.Execute("click Leaderboard Label");
        Assert.Contains("Leaderboard Label: sign in", screen);
        Assert.Contains("Log: Unable to sign in to leaderboard, try again later.", screen);
    }

    [Fact]
    public void StartButtonFadesOutAndLoadsTheGame()
    {
        Host.Click("Start Button");
        // Half a second into the fade, the music is partway down, so its volume lies inside the
        // range rather than at 0 or 1.
        Engine.Run(0.5f);
        Assert.InRange(Audio.Instance.MusicSource.volume, 0.1f, 0.9f);
        // wait 0 returns the screen after the pending load has run, and its first line names the
        // active scene.
        Assert.StartsWith("== Game ==", Host.Execute("wait 0"));
    }

    [Fact]
    public void GameStartsWithTheBoardLabelsMusicAndBanner()
    {
        var screen = StartGame();
        // Each label line is the label's name and then its text, hence the doubled "Score:"; level
        // 1 has a goal of 3,000.
        Assert.Contains("Score: Score: 0\nLevel: Level: 1\nGoal: Goal: 3,000", screen);
        Assert.Equal(Game.TotalBlocks, string.Concat(BoardLines()).Count(char.IsUpper));
        Assert.Equal(Game.NumOfMixers, Count('M'));
        Assert.Contains("music: on, volume 1.00; sounds played: 126; banner: shown", screen);
        // Tiles sit 80 units apart and y grows downward, so column 13, row 8 is at (1040, -640).
        Assert.Equal(new Vector3(13 * 80f, -8 * 80f), Game.TileGrid[13, 8].transform.localPosition);
        Assert.Equal(Game.TileGrid[13, 8].transform.localPosition, At(13, 8).transform.localPosition);
    }

    [Fact]
    public void PressingAGroupLiftsItAndAnotherPressDropsIt()
    {
        StartGame();
        // Only (0,0), (1,0) and (0,1) are red, and Checkered paints the rest.
        Paint((x, y) => x + y < 2 ? "Red" : Checkered(x, y));
        // One press lifts the whole group, shown as a lower-case r in rows 0 and 1.
        Host.Execute("press 0 0");
        Assert.Equal("rr", BoardLines()[0].Substring(0, 2));
        Assert.Equal('r', BoardLines()[1][0]);

        // A press outside the lifted group drops it, so the selection is empty and no lifted block
        // is left.
        Host.Execute("press 5 5");
        Assert.Empty(Game.SelectedBlocks);
        Assert.Equal(0, Count('r'));
    }

    [Fact]
    public void RemovingAGroupScoresFallsAndClosesColumns()
    {
        StartGame();
        // Columns 12 and 13 (18 blocks) are red, plus the pair at (3,4) and (3,5).
        Paint((x, y) => x >= 12 || x == 3 && y is 4 or 5 ? "Red" : Checkered(x, y));
        var above = At(3, 3);
        // The first press lifts the pair, and a second press on the same cell removes it.
        Host.Execute("press 3 4");
        var screen = Host.Execute("press 3 4");
        // Removing n blocks scores 5 × n², so the pair gives 5 × 4 = 20, which shows both as the
        // score and as the floating +20.
        Assert.Contains("Score: Score: 20", screen);
        Assert.Contains("Floating Score: +20", screen);
        // The block above falls by the two removed cells, from row 3 to row 5, which leaves rows 0
        // and 1 of column 3 empty.
        Assert.Same(above, At(3, 5));
        Assert.Equal("..", BoardLines()[0].Substring(3, 1) + BoardLines()[1].Substring(3, 1));

        var left = At(0, 8);
        Host.Execute("press 12 0");
        screen = Host.Execute("press 12 0");
        // The 18 blocks add 5 × 18² = 1,620, so the score becomes 20 + 1,620 = 1,640.
        Assert.Contains("Score: Score: 1,640", screen);
        // Emptied columns close toward the right: both right columns go, everything shifts two
        // columns over, and every row starts with two dots.
        Assert.Same(left, At(2, 8));
        Assert.All(BoardLines(), line => Assert.StartsWith("..", line));
        Assert.Equal(Game.TileGrid[2, 8].transform.localPosition, left.transform.localPosition);
        // 18 blocks reach the 15-block achievement but not the 20-block one, and 18 is reported as
        // the biggest combo.
        Assert.Contains("achievement ACHIEVEMENT_CLEAR_A_15_BLOCK_ID", Log.ToString());
        Assert.DoesNotContain("ACHIEVEMENT_CLEAR_A_20_BLOCK_ID", Log.ToString());
        Assert.Contains("score 18 reported to LEADERBOARD_BIGGEST_COMBO_ID", Log.ToString());
    }

    [Fact]
    public void PressingAMixerShufflesItsNeighboursAndTakesTheirCommonestColour()
    {
        StartGame();
        var mixer = Game.MixBlocks[0];
        // Within two cells of the mixer, cells where x + y is a multiple of 3 turn cyan and the
        // rest turn purple, so purple is the commonest colour; the mixer's own cell and everything
        // farther away get Checkered.
        Paint((x, y) => x == mixer.X && y == mixer.Y || Math.Abs(x - mixer.X) > 2 || Math.Abs(y - mixer.Y) > 2
            ? Checkered(x, y) : (x + y) % 3 == 0 ? "Cyan" : "Purple");
        mixer.SetColor("Mix");
        // These are the up to 24 cells of the 5 × 5 square around the mixer, clipped at the
        // board's edges and without the mixer's own cell.
        var around = Enumerable.Range(-2, 5).SelectMany(dx => Enumerable.Range(-2, 5).Select(dy => (x: mixer.X + dx, y: mixer.Y + dy)))
            .Where(p => p.x >= 0 && p.x < Game.Width && p.y >= 0 && p.y < Game.Height && (p.x, p.y) != (mixer.X, mixer.Y)).ToList();
        var before = around.Select(p => At(p.x, p.y)).ToList();

        Host.Execute($"press {mixer.X} {mixer.Y}");
        Assert.Equal("Purple", mixer.Color);
        Assert.Equal(Game.NumOfMixers - 1, Game.MixBlocksLeft);
        // Sorting both lists by hash code compares them as the same block objects, so the press
        // only moved blocks within the square and created or removed none.
        Assert.Equal(before.OrderBy(b => b.GetHashCode()), around.Select(p => At(p.x, p.y)).OrderBy(b => b.GetHashCode()));
        // Each moved block's own X and Y must match the cell it now sits in.
        Assert.All(around, p => Assert.Equal((p.x, p.y), (At(p.x, p.y).X, At(p.x, p.y).Y)));
    }

    [Fact]
    public void RoundEndShowsTheSummaryAndStoresANewHighScore()
    {
        StartGame();
        var screen = EndRound(Pair, 13, 8);
        // Only 2 blocks are cleared, well under the 85% the bonus needs, and 20 is below the goal
        // of 3,000, so there is no bonus and the level is not cleared.
        Assert.Contains("Percent Label: 2% cleared", screen);
        Assert.Contains("Bonus Label: +0 cleared bonus", screen);
        Assert.Contains("New High Score Label: NEW HIGH SCORE", screen);
        Assert.Contains("Cleared Label: not cleared", screen);
        Assert.Contains("Replay Label: replay", screen);
        Assert.Contains("GameOver Label: gameover", screen);
        Assert.DoesNotContain("Continue Label", screen);
        Assert.Contains("open windows: SummeryWindow", screen);
        // 20 beats the stored 0, so it is saved and reported to both boards.
        Assert.Equal(20, PlayerPrefs.GetInt("HighScore"));
        Assert.Contains("score 20 reported to LEADERBOARD_HIGH_SCORE_ID", Log.ToString());
        Assert.Contains("score 20 reported to LEADERBOARD_BEST_1ROUND_SCORE_ID", Log.ToString());
    }

    [Fact]
    public void ContinueAfterAClearedLevelStartsTheNextLevel()
    {
        StartGame();
        var screen = EndRound(LeftColumns, 0, 0);
        Assert.Contains("Cleared Label: level cleared!", screen);
        Assert.Contains("Continue Label: continue", screen);
        Assert.Contains("ACHIEVEMENT_CLEAR_LEVEL_1_ID", Log.ToString());

        screen = Host.Execute("click Continue Label");
        // The score carries into level 2: 10,125 matches 5 × 45² for one 45-block group with no
        // bonus, and the goal grows to 6,750.
        Assert.Contains("Score: Score: 10,125\nLevel: Level: 2\nGoal: Goal: 6,750", screen);
        Assert.Equal(Game.TotalBlocks, string.Concat(BoardLines()).Count(char.IsUpper));
        Assert.Equal(Game.NumOfMixers, Count('M'));
        Assert.Contains("open windows: \n", screen);
    }

    [Fact]
    public void ReplayAfterAVideoRestoresLevelAndScoreOnce()
    {
        StartGame();
        EndRound(Pair, 13, 8);
        // With ads on, Replay first plays a rewarded video and then starts level 1 again from 0 on
        // a new full board.
        var screen = Host.Execute("click Replay Label");
        Assert.Contains("Mobile Ads: rewarded video played", Log.ToString());
        Assert.Contains("Score: Score: 0\nLevel: Level: 1", screen);
        Assert.Equal(Game.TotalBlocks, string.Concat(BoardLines()).Count(char.IsUpper));

        EndRound(Pair, 13, 8);
        // After a second failed round Replay is disabled, so the offer holds only once; the host
        // answers a click on a disabled button with a message.
        Assert.False(GameObject.Find("Replay Label").GetComponent<UIButton>().isEnabled);
        Assert.Equal("\"Replay Label\" is disabled", Host.Click("Replay Label"));

        PlayerPrefs.SetInt("AdFree", 1);
        Host.Start();
        StartGame();
        EndRound(Pair, 13, 8);
        Assert.Contains("Score: Score: 0\nLevel: Level: 1", Host.Execute("click Replay Label"));
    }

    [Fact]
    public void GameOverShowsTheDailyLeaderboardWithTheOwnRowInGreen()
    {
        var seed = Path.GetTempFileName();
        // Each seed line is board;name;score, and only the LEADERBOARD_HIGH_SCORE_ID lines are
        // listed, so Cy's entry is left out.
        File.WriteAllLines(seed, new[] { "LEADERBOARD_HIGH_SCORE_ID;Ann;5000", "LEADERBOARD_HIGH_SCORE_ID;Bob;7", "OTHER;Cy;1" });
        Environment.SetEnvironmentVariable("PLAYGAMES_SCORES", seed);
        Host.Start();
        StartGame();
        EndRound(Pair, 13, 8);
        var screen = Host.Execute("click GameOver Label");
        Assert.Contains("open windows: DailyLeaderboard", screen);
        // The player's 20 ranks between Ann's 5000 and Bob's 7 and is the row marked green.
        Assert.Contains("row 1: 1 Ann 5000\nrow 2: 2 Player 20 (green)\nrow 3: 3 Bob 7\nrow 9003:\n", screen);
        Assert.Contains("row 9006:", screen);

        Host.Execute("click Leaderboards");
        Assert.Contains("LEADERBOARD_HIGH_SCORE_ID: 1. Ann 5000, 2. Player 20, 3. Bob 7", Log.ToString());

        screen = Host.Execute("click New Game");
        Assert.Contains("Score: Score: 0\nLevel: Level: 1", screen);
        Assert.Equal(Game.NumOfMixers, Count('M'));

        EndRound(Pair, 13, 8);
        Host.Execute("click GameOver Label");
        // Main Menu goes back to the title and hides the banner; the ad-free run below reaches the
        // title the same way without a banner.
        screen = Host.Execute("click Main Menu");
        Assert.StartsWith("== Intro ==", screen);
        Assert.Contains("banner: hidden", screen);

        PlayerPrefs.SetInt("AdFree", 1);
        Ads.BannerView = null; // as in a new run of the program: no banner is made ad-free
        Host.Start();
        StartGame();
        EndRound(Pair, 13, 8);
        Host.Execute("click GameOver Label");
        Assert.StartsWith("== Intro ==", Host.Execute("click Main Menu"));
    }

    [Fact]
    public void OptionsOpenCloseAndChangeMusicSoundStyleRateAndLeaderboard()
    {
        // The same button toggles the window: this click opens it and the last click of this block
        // closes it.
        Assert.Contains("open windows: OptionsWindow", Host.Execute("click Options Button"));
        Assert.Contains("music: off", Host.Execute("click Music"));
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Host.Execute("click Sound");
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        // Picking style 2 stores 2 and switches the preview and the title's blocks to their "2"
        // sprites.
        Host.Execute("pick Style = style 2");
        Assert.Equal(2, PlayerPrefs.GetInt("Style"));
        Assert.Equal("BlockRed2", GameObject.Find("Preview").GetComponent<UISprite>().spriteName);
        Assert.Equal("BlockBlue2", GameObject.Find("BlockBlue").GetComponent<UISprite>().spriteName);
        Host.Execute("click Rate");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.puzzlegame", Log.ToString());
        Host.Execute("click Options Leaderboard");
        Assert.Contains("Play Games: leaderboards", Log.ToString());
        Assert.Contains("open windows: \n", Host.Execute("click Options Button"));

        StartGame();
        Host.Execute("click Options Button");
        Host.Execute("pick Style = style 1");
        // Switching back to style 1 during a game removes the number from every tile's block
        // sprite.
        Assert.All(Game.TileGrid.Cast<Tile>(), t => Assert.DoesNotMatch("[0-9]", t.Block.GetComponent<UISprite>().spriteName));
        Assert.Contains("open windows: \n", Host.Execute("click Options Close"));
    }

    [Fact]
    public void SettingsAreKeptWhenTheTitleLoadsAgain()
    {
        // Values stored before the restart survive, because the title keeps existing keys and
        // gives only the others their defaults.
        PlayerPrefs.SetInt("Music", 0);
        PlayerPrefs.SetInt("Style", 3);
        PlayerPrefs.SetInt("HighScore", 500);
        Host.Start();
        Assert.Contains("music: off", Host.Screen());
        Assert.Equal(new[] { 500, 0, 0, 1, 3 }, new[] { "HighScore", "AdFree", "Music", "Sound", "Style" }.Select(PlayerPrefs.GetInt));
        Assert.Equal("BlockGreen3", GameObject.Find("BlockGreen").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void ViewportCameraFollowsItsCorners()
    {
        // At first the viewport spans 40 to 1240 by 30 to 690 on a 1280 × 720 screen: 40/1280 =
        // 0.03125 and 1200/1280 = 0.9375.
        Assert.Contains("viewport camera rect: Rect { x = 0.03125, y = 0.041666668, width = 0.9375, height = 0.9166667 }", StartGame());
        GameObject.Find("GameBorder").transform.localPosition = new Vector3(128f, 0f);
        GameObject.Find("GameBorder").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        // The camera rect follows the border only when a frame runs.
        Engine.Frame();
        var rect = GameObject.Find("Viewport Camera").GetComponent<Camera>().rect;
        // Half scale shrinks 1200 × 660 to 600 × 330, and the 128 shift puts the centre at 640 +
        // 128 = 768, so x = 768 − 300 = 468 and y = 360 − 165 = 195.
        Assert.Equal(new Rect(468f / 1280f, 195f / 720f, 600f / 1280f, 330f / 720f), rect);
        Assert.Equal(rect.height, GameObject.Find("Viewport Camera").GetComponent<Camera>().orthographicSize);
    }

    [Fact]
    public void OpeningTheOptionsClosesTheReloadAndQuitWindows()
    {
        StartGame();
        foreach (var name in new[] { "ReloadWindow", "QuitWindow" })
            GameObject.Find(name).GetComponent<TweenAlpha>().PlayForward();
        Assert.Contains("open windows: ReloadWindow, QuitWindow\n", Host.Execute("wait 0"));
        // Opening the options closes both windows, while Quit's own close button below closes only
        // the quit window.
        Assert.Contains("open windows: OptionsWindow\n", Host.Execute("click Options Button"));

        GameObject.Find("QuitWindow").GetComponent<TweenAlpha>().PlayForward();
        Assert.Contains("open windows: QuitWindow, OptionsWindow\n", Host.Execute("wait 0"));
        Assert.Contains("open windows: OptionsWindow\n", Host.Execute("click Quit Close"));
    }
}
