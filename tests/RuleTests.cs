/*
 * Checks single rules on boards painted to order. EasingTests calls the easing curves directly.
 * RuleTests drives the same host as the job tests and covers how groups form, how mixers swing and
 * land, when a round ends, how the bonus and high score are judged, how unknown styles and colours
 * are handled, and when input is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EasingTests
{
    [Fact]
    public void CurvesRunFromZeroToOneThroughTheirMiddle()
    {
        // Quadratic ease-out at 0.25 is 1 − 0.75² = 0.4375, and ease-in-out at 0.25 is 2 × 0.25² =
        // 0.125.
        Assert.Equal(0.4375f, Easing.EaseOut(0.25f, EasingType.Quadratic), 5);
        foreach (var ease in new Func<float, EasingType, float>[] { Easing.EaseInOut, Easing.EaseOutIn })
            Assert.Equal(new[] { 0f, 0.5f, 1f }, new[] { 0f, 0.5f, 1f }.Select(t => ease(t, EasingType.Quadratic)));
        Assert.Equal(0.125f, Easing.EaseInOut(0.25f, EasingType.Quadratic), 5);
        // EaseOutIn eases out over the first half, 0.5 × (1 − 0.5²) = 0.375, then eases in over
        // the second half, 0.5 + 0.5 × 0.5² = 0.625.
        Assert.Equal(0.375f, Easing.EaseOutIn(0.25f, EasingType.Quadratic), 5);
        Assert.Equal(0.625f, Easing.EaseOutIn(0.75f, EasingType.Quadratic), 5);
    }
}

/// <summary>The rules that the jobs rest on, on known boards.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GroupsFollowSameColourOrthogonalNeighboursOnly()
    {
        StartGame();
        // (0,0), (0,1) and (1,1) touch side by side, but (2,2) touches (1,1) only at a corner.
        Paint((x, y) => (x, y) is (0, 0) or (0, 1) or (1, 1) or (2, 2) ? "Red" : Checkered(x, y));
        // As a mixer, (1,0) joins no group even though it borders two red cells.
        At(1, 0).SetColor("Mix");
        Host.Execute("press 0 0");
        Assert.Equal(new[] { At(0, 0), At(0, 1), At(1, 1) }.OrderBy(b => b.X + b.Y), Game.SelectedBlocks.OrderBy(b => b.X + b.Y));
        Assert.True(At(1, 1).CheckForCombo());
        Assert.False(At(2, 2).CheckForCombo());
        Assert.False(At(5, 5).CheckForCombo());
    }

    [Fact]
    public void MixersLandOnAnyCellAndSwingBothWays()
    {
        StartGame();
        var angles = new List<float>();
        for (var frame = 0; frame < 11 / Engine.FrameTime; frame++)
        {
            Engine.Frame();
            angles.AddRange(Game.MixBlocks.Select(m => m.transform.localEulerAngles.z));
        }

        // Over 11 seconds the tilt passes 2.5 degrees both ways but never goes beyond 5.
        Assert.InRange(angles.Min(), -5f, -2.5f);
        Assert.InRange(angles.Max(), 2.5f, 5f);

        var edge = false;
        // Up to 40 fresh games are loaded until a mixer lands in the last column or row, which
        // shows that edge cells can be chosen.
        for (var game = 0; game < 40 && !edge; game++)
        {
            Engine.Load("Game");
            Engine.Run(1.6f);
            Assert.Equal(Game.NumOfMixers, Game.MixBlocks.Count);
            edge = Game.MixBlocks.Any(m => m.X == Game.Width - 1 || m.Y == Game.Height - 1);
        }

        Assert.True(edge);
    }

    [Fact]
    public void RoundDoesNotEndWhileAMixerIsLeft()
    {
        StartGame();
        var mixer = Game.MixBlocks[0];
        Paint(Pair);
        // Paint overwrote the mixer, so restoring it leaves a mixer on the board after the only
        // pair is gone, and the round goes on at 20 points.
        mixer.SetColor("Mix");
        var screen = Host.Execute("press 13 8") + Host.Execute("press 13 8");
        Assert.Contains("Score: Score: 20", screen);
        Assert.DoesNotContain("SummeryWindow", screen);
    }

    [Fact]
    public void BonusIsPaidOver85PercentAndScoresOverTheCapAreNotStored()
    {
        StartGame();
        // 12 red columns of 9 rows make 108 blocks, 86% and so over 85%: 5 × 108² = 58,320, plus
        // the 25 bonus, gives 58,345.
        var screen = EndRound((x, y) => x < 12 ? "Red" : Checkered(x, y), 0, 0);
        Assert.Contains("Percent Label: 86% cleared", screen);
        Assert.Contains("Bonus Label: +25 cleared bonus", screen);
        Assert.Contains("Score: Score: 58,345", screen);
        Assert.Contains("New High Score Label: [u][sup]score summery", screen);
        // Above the cap this score is neither stored nor reported.
        Assert.Equal(0, PlayerPrefs.GetInt("HighScore"));
        Assert.DoesNotContain("LEADERBOARD_HIGH_SCORE_ID", Log.ToString());
    }

    [Fact]
    public void OnlyAStrictlyHigherScoreIsANewHighScore()
    {
        PlayerPrefs.SetInt("HighScore", 20);
        StartGame();
        // Matching the stored 20 is not a new high score, yet the score is still reported.
        var screen = EndRound(Pair, 13, 8);
        Assert.Contains("New High Score Label: [u][sup]score summery", screen);
        Assert.Contains("score 20 reported to LEADERBOARD_HIGH_SCORE_ID", Log.ToString());
    }

    [Fact]
    public void AnyOtherStyleIsStyleThreeAndAnUnknownColourChangesNothing()
    {
        Host.Execute("click Options Button");
        Host.Execute("pick Style = fancy");
        Assert.Equal(3, PlayerPrefs.GetInt("Style"));
        Assert.Equal("BlockRed3", GameObject.Find("Preview").GetComponent<UISprite>().spriteName);

        StartGame();
        var block = At(0, 0);
        var (color, sprite) = (block.Color, block.GetComponent<UISprite>().spriteName);
        // Orange is not a known colour, so the colour and the sprite stay as they were.
        block.SetColor("Orange");
        Assert.Equal((color, sprite), (block.Color, block.GetComponent<UISprite>().spriteName));
    }

    [Fact]
    public void NoSoundIsPlayedWithSoundOff()
    {
        Host.Execute("click Options Button");
        Host.Execute("click Sound");
        Assert.Contains("sounds played: 0;", StartGame());
    }

    [Fact]
    public void PressesAreIgnoredWhileInputIsDisabled()
    {
        StartGame();
        Paint((x, y) => x < 2 && y == 0 || x == 5 && y < 2 ? "Red" : Checkered(x, y));
        // The second press comes straight after the first, while the first lift still holds input
        // off, so only the row-0 pair is lifted a second later.
        Host.Press(0, 0);
        Host.Press(5, 0);
        Engine.Run(1f);
        Assert.Equal(new[] { At(0, 0), At(1, 0) }, Game.SelectedBlocks.OrderBy(b => b.X));
    }

    [Fact]
    public void ClicksInTheFirstTwoSecondsOfASceneAreIgnored()
    {
        Host.Click("Start Button");
        while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game")
            Engine.Frame();
        // This click lands as the game scene becomes active, inside its first two seconds, so
        // nothing opens.
        Host.Click("Options Button");
        Assert.Contains("open windows: \n", Host.Execute("wait 0"));
        Assert.Contains("open windows: OptionsWindow\n", Host.Execute("click Options Button"));
    }
}
