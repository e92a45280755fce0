/*
 * Runs the end-of-round summary window. The window shows the cleared percentage, counts up the
 * bonus into the score, checks for a high score, reports to the social platform, decides whether
 * the level was cleared and reveals the matching buttons. The UI references are static and are
 * filled by Start, so Start must run before ShowWindow or any static step. The _cleared flag is
 * written by ShowCleared and read by ShowButtons and ContinueButton. Every animated element has a
 * TweenAlpha and a TweenScale that are played forward to show it and in reverse to hide it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;

public class SummeryWindow : MonoBehaviour {

    public static GameObject SumWindowGo;
    public static UILabel PercentLbl;
    public static UILabel BonusLbl;
    public static UILabel NewHsLbl;
    public static UILabel ClearedLbl;
    public static GameObject ContineButtonGo;
    public static UILabel ContinueButtonLabel;
    public static GameObject ReplayButtonGo;
    public static UILabel ReplayButtonLabel;
    public static GameObject GameOverButtonGo;
    public static UILabel GameOverButtonLabel;

    /// <summary>
    /// Set to true only when ShowCleared finds the score has reached the next level's threshold. It
    /// is reset to false at the start of each Show.
    /// </summary>
    private static bool _cleared;

    [UsedImplicitly]
    private void Start() {
        LoadResources();
    }

    /// <summary>
    /// Looks up each element by its exact scene object name. Renaming any object in the scene
    /// breaks the lookup.
    /// </summary>
    private static void LoadResources() {
        SumWindowGo = GameObject.Find("SummeryWindow");
        PercentLbl = GameObject.Find("Percent Label").GetComponent<UILabel>();
        BonusLbl = GameObject.Find("Bonus Label").GetComponent<UILabel>();
        NewHsLbl = GameObject.Find("New High Score Label").GetComponent<UILabel>();
        ClearedLbl = GameObject.Find("Cleared Label").GetComponent<UILabel>();
        ContineButtonGo = GameObject.Find("Continue Button");
        ContinueButtonLabel = GameObject.Find("Continue Label").GetComponent<UILabel>();
        ReplayButtonGo = GameObject.Find("Replay Button");
        ReplayButtonLabel = GameObject.Find("Replay Label").GetComponent<UILabel>();
        GameOverButtonGo = GameObject.Find("GameOver Button");
        GameOverButtonLabel = GameObject.Find("GameOver Label").GetComponent<UILabel>();
    }

    public static void ShowWindow() {
        Helpers.Task(Show(), Game.Mono, true);
    }

    private static IEnumerator Show() {
        // Resets the labels from any earlier round before the window fades in.
        PercentLbl.text = "0% cleared";
        BonusLbl.text = "+0 cleared bonus";
        NewHsLbl.text = "[u][sup]score summery";
        _cleared = false;
        var tweenAlpha = SumWindowGo.GetComponent<TweenAlpha>();
        var tweenScale = SumWindowGo.GetComponent<TweenScale>();
        // A tween that last played forward is rewound to its start so it plays again from the
        // beginning. A tween last played in reverse is not reset. This same pattern is repeated
        // for every element below.
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
            tweenAlpha.ResetToBeginning();
        }
        if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
            tweenScale.ResetToBeginning();
        }
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
        Audio.Instance.PlaySound(3, 0.75f);
        // Percent and bonus run one after the other. The bonus step needs Game.PercentCleared,
        // which ShowPercent sets.
        yield return Game.Mono.StartCoroutine(ShowPercent());
        yield return Game.Mono.StartCoroutine(ShowBonus());
        ShowHighScore();
        // Reports the score gained this round, measured after the bonus was added. It is the
        // difference from the score saved in LevelRestore. The result callback is ignored.
        Social.ReportScore(Game.Score - Game.LevelRestore.Score,GPGSlds.leaderboard_best_1round_score, (bool success) => {});
        // Both coroutines start in the same frame. ShowCleared sets _cleared before its first
        // yield, so ShowButtons already reads the final value. ShowHighScore runs before this
        // point, so it sees CurrentLevel before ShowCleared increments it.
        Game.Mono.StartCoroutine(ShowCleared());
        Game.Mono.StartCoroutine(ShowButtons());
    }

    public void CancelWindow() {
        // Calls made within the first 2 seconds after the level loads are ignored.
        if(Time.timeSinceLevelLoad < 2) return;
        Helpers.Task(Cancel(), this, true);
    }

    private IEnumerator Cancel() {
        var tweenAlpha = GetComponent<TweenAlpha>();
        var tweenScale = GetComponent<TweenScale>();
        tweenAlpha.PlayReverse();
        tweenScale.PlayReverse();
        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    private static IEnumerator ShowPercent() {
        // Treats the board as 126 blocks. With 20 blocks remaining, 106 / 126 * 100 = 84.13, which
        // rounds to 84. decimal.Round rounds an exact half to the even neighbour.
        Game.PercentCleared = (int) decimal.Round(((126 - Game.BlocksRemaining) / 126m) * 100);
        if (Game.PercentCleared == 100) {
            Social.ReportProgress(GPGSlds.achievement_100_clear, 100.0f, (bool success) => {});
        }
        var tweenAlpha = PercentLbl.transform.GetComponent<TweenAlpha>();
        var tweenScale = PercentLbl.transform.GetComponent<TweenScale>();
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
            tweenAlpha.ResetToBeginning();
        }
        if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
            tweenScale.ResetToBeginning();
        }
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
        yield return new WaitForSeconds(tweenAlpha.duration);
        yield return Game.Mono.StartCoroutine(AddPercent());
    }

    private static IEnumerator ShowBonus() {
        // A bonus is only looked up above 85 percent, so the index ranges from 0 to 14. At 90
        // percent it reads BonusPoints[10]. At 85 percent or below, BonusEarned is left unchanged
        // here.
        if (Game.PercentCleared > 85) {
            Game.BonusEarned = Game.BonusPoints[100 - Game.PercentCleared];
        }
        var tweenAlpha = BonusLbl.transform.GetComponent<TweenAlpha>();
        var tweenScale = BonusLbl.transform.GetComponent<TweenScale>();
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
            tweenAlpha.ResetToBeginning();
        }
        if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
            tweenScale.ResetToBeginning();
        }
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
        yield return new WaitForSeconds(tweenAlpha.duration);
        yield return Game.Mono.StartCoroutine(AddBonus());
    }

    private static void ShowHighScore() {
        if (!VerifyHighScore()) return;
        NewHsLbl.text = "NEW HIGH SCORE";
    }

    private static IEnumerator ShowCleared() {
        // The score is compared with the threshold stored for the next level. Reaching a level
        // with no case in the switch still advances CurrentLevel, but it reports no achievement.
        if (Game.Score >= Game.LevelAdvance[Game.CurrentLevel + 1]) {
            switch (Game.CurrentLevel)
            {
                case 1:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_1, 100, (bool success) => {});
                    break;
                case 2:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_2, 100, (bool success) => { });
                    break;
                case 3:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_3, 100, (bool success) => { });
                    break;
                case 4:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_4, 100, (bool success) => { });
                    break;
                case 5:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_5, 100, (bool success) => { });
                    break;
                case 6:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_6, 100, (bool success) => { });
                    break;
                case 7:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_7, 100, (bool success) => { });
                    break;
                case 8:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_8, 100, (bool success) => { });
                    break;
                case 9:
                    Social.ReportProgress(GPGSlds.achievement_clear_level_9, 100, (bool success) => { });
                    break;
            }
            Game.CurrentLevel++;
            _cleared = true;
        }
        else {
            _cleared = false; 
        }
        ClearedLbl.text = _cleared ? "level cleared!" : "not cleared";
        var tweenAlpha = ClearedLbl.transform.GetComponent<TweenAlpha>();
        var tweenScale = ClearedLbl.transform.GetComponent<TweenScale>();
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
            tweenAlpha.ResetToBeginning();
        }
        if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
            tweenScale.ResetToBeginning();
        }
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    private static IEnumerator ShowButtons() {
        // A cleared level shows only the continue button. Otherwise the replay and game-over
        // buttons are shown together.
        if (_cleared) {
            var tweenAlpha = ContineButtonGo.transform.GetComponent<TweenAlpha>();
            var tweenScale = ContineButtonGo.transform.GetComponent<TweenScale>();
            if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
                tweenAlpha.ResetToBeginning();
            }
            if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
                tweenScale.ResetToBeginning();
            }
            tweenAlpha.PlayForward();
            tweenScale.PlayForward();
            yield return new WaitForSeconds(tweenAlpha.duration);
        }
        else {     
            // Replay is enabled only while the level restore has not been used.
            ReplayButtonLabel.GetComponent<UIButton>().isEnabled = !Game.LevelRestore.RestoreUsed;
            var tweenAlpha = ReplayButtonGo.transform.GetComponent<TweenAlpha>();
            var tweenScale = ReplayButtonGo.transform.GetComponent<TweenScale>();
            
            if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) {
                tweenAlpha.ResetToBeginning();
            }
            if (tweenScale.direction == AnimationOrTween.Direction.Forward) {
                tweenScale.ResetToBeginning();
            }
            tweenAlpha.PlayForward();
            tweenScale.PlayForward();
            var tweenAlpha2 = GameOverButtonGo.transform.GetComponent<TweenAlpha>();
            var tweenScale2 = GameOverButtonGo.transform.GetComponent<TweenScale>();
            if (tweenAlpha2.direction == AnimationOrTween.Direction.Forward) {
                tweenAlpha2.ResetToBeginning();
            }
            if (tweenScale2.direction == AnimationOrTween.Direction.Forward) {
                tweenScale2.ResetToBeginning();
            }
            tweenAlpha2.PlayForward();
            tweenScale2.PlayForward();
            // Waits on the replay button's alpha duration, and assumes the game-over tween has the
            // same length.
            yield return new WaitForSeconds(tweenAlpha.duration);
        }
    }

    public void ContinueButton() {
       // Continuing after a clear refreshes the level, and otherwise restarts it. The window then
       // hides in parallel with that task.
       Helpers.Task(_cleared ? Game.RefreshLevel() : ReloadWindow.Restart(), Game.Mono, true);
        HideWindow();
    }

    public void GameOverButton() {
        Helpers.Task(GOB(), Game.Mono, true);
    }
    private IEnumerator GOB() {
        // The leaderboard window opens only after the summary window's reverse tween has finished.
        yield return StartCoroutine(Cancel());
        GameObject.Find("DailyLeaderboard").GetComponent<DailyLeaderboard>().ShowWindow();
    }
    

    public void RetryButton() {
        Ads.ShowRewardedAd();
    }

    /// <summary>
    /// Counts the label up over 2 seconds of real time, so Time.timeScale does not affect it. At t
    /// = 0.5 with a target of 84, EaseOut Quadratic gives 0.75, so the label shows 63.
    /// </summary>
    private static IEnumerator AddPercent() {
        float time = 2f;
        float t = 0f;
        float lastTime = Time.realtimeSinceStartup;
        int percentFrom = 0;
        int percentTo = Game.PercentCleared;
        while (t < 1) {
            PercentLbl.text = $"{Mathf.Lerp(percentFrom, percentTo, Easing.EaseOut(t, EasingType.Quadratic)).ToString("N0", Game.Ci)}% cleared";
            Game.UpdateScoreLabels();
            t += (Time.realtimeSinceStartup - lastTime) / time;
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
        // The loop ends with t at 1 or above without drawing that frame, so the exact target is
        // written here.
        PercentLbl.text = $"{percentTo}% cleared";
    }

    private static IEnumerator AddBonus() {
        float time = 2f;
        float t = 0f;
        float lastTime = Time.realtimeSinceStartup;
        int from = Game.Score;
        int to = Game.Score + Game.BonusEarned;
        int bonusFrom = 0;
        int bonusTo = Game.BonusEarned;
        while (t < 1) {
            // Also writes Game.Score on every frame, so the score labels climb along with the
            // bonus. The int cast truncates the value.
            Game.Score = (int) Mathf.Lerp(from, to, Easing.EaseOut(t, EasingType.Quadratic));
            BonusLbl.text = $"+{Mathf.Lerp(bonusFrom, bonusTo, Easing.EaseOut(t, EasingType.Quadratic)).ToString("N0", Game.Ci)} cleared bonus";
            Game.UpdateScoreLabels();
            t += (Time.realtimeSinceStartup - lastTime) / time;
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
        // Sets the exact final score, because the last frame in the loop may stop short of it.
        Game.Score = to;
        Game.UpdateScoreLabels();
        BonusLbl.text = $"+{bonusTo} cleared bonus"; 
    }

    private static bool VerifyHighScore() {
        // A score above CurrentLevel * 19981 is rejected without posting. At level 2, any score
        // over 39962 is rejected.
        if (Game.Score > Game.CurrentLevel * 19981) return false;
        Game.PostHighScore(Game.Score);
        // A missing "HighScore" key reads as 0. Only a strictly higher score is saved and counts
        // as a new high score.
        if (PlayerPrefs.GetInt("HighScore") >= Game.Score) {
            return false;
        }
        PlayerPrefs.SetInt("HighScore", Game.Score);
        return true;
    }

    public static void HideWindow() {
        Helpers.Task(Hide(), Game.Mono, true);
    }

    private static IEnumerator Hide() {
        var tweenAlpha = SumWindowGo.GetComponent<TweenAlpha>();
        var tweenScale = SumWindowGo.GetComponent<TweenScale>();
        tweenAlpha.PlayReverse();
        tweenScale.PlayReverse();
        PercentLbl.transform.GetComponent<TweenAlpha>().PlayReverse();
        PercentLbl.transform.GetComponent<TweenScale>().PlayReverse();
        BonusLbl.transform.GetComponent<TweenAlpha>().PlayReverse();
        BonusLbl.transform.GetComponent<TweenScale>().PlayReverse();
        ClearedLbl.transform.GetComponent<TweenAlpha>().PlayReverse();
        ClearedLbl.transform.GetComponent<TweenScale>().PlayReverse();
        // Only buttons whose alpha is above 0, meaning the ones shown this round, are reversed.
        if (ContineButtonGo.transform.GetComponent<TweenAlpha>().value > 0) {
            ContineButtonGo.transform.GetComponent<TweenAlpha>().PlayReverse();
            ContineButtonGo.transform.GetComponent<TweenScale>().PlayReverse();
        }
        if (ReplayButtonGo.transform.GetComponent<TweenAlpha>().value > 0) {
            ReplayButtonGo.transform.GetComponent<TweenAlpha>().PlayReverse();
            ReplayButtonGo.transform.GetComponent<TweenScale>().PlayReverse();
        }
        if (GameOverButtonGo.transform.GetComponent<TweenAlpha>().value > 0) {
            GameOverButtonGo.transform.GetComponent<TweenAlpha>().PlayReverse();
            GameOverButtonGo.transform.GetComponent<TweenScale>().PlayReverse();
        }
        // Waits only for the window's own alpha duration.
        yield return new WaitForSeconds(tweenAlpha.duration);
    }
}
