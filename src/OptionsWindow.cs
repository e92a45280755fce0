/*
 * Drives the options panel. Start copies the stored music, sound and style preferences into the
 * controls, and the handlers write changes back to PlayerPrefs or act on them at once. Opening the
 * panel cancels reload and quit windows and turns block input off, and cancelling turns it back
 * on. ShowWindow, CancelWindow and the setting and button handlers ignore calls during the first
 * two seconds after the scene loads. ResetAllColors reapplies the chosen block style in whichever
 * scene is active, and Intro also calls it at start-up.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class OptionsWindow : MonoBehaviour
{
    public UIToggle Music;
    public UIToggle Sound;
    public UIPopupList Style;
    public UIButton PurchaseBtn;
    public UILabel PurchaseLabel;
    public UILabel PurchasePrice;
    public UISprite PreviewSprite;

    public UILabel LogLabel;
    public TweenAlpha LogTween;

    [UsedImplicitlyAttribute]
    private void Start()
    {
        Music.value = Helpers.GetBool(Intro.MusicKey);
        Sound.value = Helpers.GetBool(Intro.SoundKey);
        Style.value = "style " + PlayerPrefs.GetInt(Intro.StyleKey);
        // Style 1 uses the plain sprite name and other styles append their number, so style 2
        // previews "BlockRed2".
        PreviewSprite.spriteName = PlayerPrefs.GetInt(Intro.StyleKey) == 1 ? "BlockRed" : "BlockRed" + PlayerPrefs.GetInt(Intro.StyleKey);
    }

    public void ShowWindow()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        // An alpha above 0.95 counts as open, so the same call closes an open panel and opens a
        // closed one.
        Helpers.Task(GetComponent<UISprite>().alpha > 0.95f ? Cancel() : Show(), this);
    }

    public IEnumerator Show()
    {
        var reload = GameObject.Find("ReloadWindow");
        var quit = GameObject.Find("QuitWindow");

        // Any ReloadWindow or QuitWindow found in the scene is told to cancel before this panel
        // opens.
        if (reload != null)
            reload.GetComponent<ReloadWindow>().CancelWindow();
        if (quit != null)
            quit.GetComponent<QuitWindow>().CancelWindow();

        // Input stays off until Cancel turns it back on.
        Block.DisableInput = true;
        var tweenAlpha = GetComponent<TweenAlpha>();
        var tweenScale = GetComponent<TweenScale>();

        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward)
            tweenAlpha.ResetToBeginning();
        if (tweenScale.direction == AnimationOrTween.Direction.Forward)
            tweenScale.ResetToBeginning();
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();

        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    public void CancelWindow()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        Helpers.Task(Cancel(), this);
    }

    private IEnumerator Cancel()
    {
        // cancel window
        Block.DisableInput = false;
        var tweenAlpha = GetComponent<TweenAlpha>();
        var tweenScale = GetComponent<TweenScale>();
        // Both tweens play in reverse from their current state, with no rewind.
        tweenAlpha.PlayReverse();
        tweenScale.PlayReverse();
        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    public void SetMusic()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        // The new value is saved immediately, and music starts or stops to match it.
        Helpers.SetBool(Intro.MusicKey, Music.value);
        if (Music.value)
            Audio.Instance.PlayMusic();
        else
            Audio.Instance.StopMusic();

        PlayerPrefs.Save();
    }

    public void SetSound()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        Helpers.SetBool(Intro.SoundKey, Sound.value);
        PlayerPrefs.Save();
    }

    public void LeaderboardButton()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        try
        {
            if (Social.localUser.authenticated)
                GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
            else
                Helpers.Task(WaitForAuth(), this);
        }
        catch (Exception e)
        {
            LogLabel.text = e.InnerException != null ? e.InnerException.Message : e.Message;
            LogTween.PlayForward();
        }
    }

    private IEnumerator WaitForAuth()
    {
        if (Social.localUser.authenticated)
            yield break;

        // Authenticate local user
        try
        {
            Social.localUser.Authenticate(success =>
            {
                // On success LeaderboardButton runs again and, now signed in, opens the
                // leaderboard, unless it is called within the first two seconds after load.
                if (success)
                    LeaderboardButton();
                else
                {
                    LogLabel.text = "Unable to sign in to leaderboard, try again later.";
                    LogTween.PlayForward();
                }
            });
        }
        catch (Exception e)
        {
            LogLabel.text = e.InnerException != null ? e.InnerException.Message : e.Message;
        }
    }

    public void RateGame()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
    }

    public void BlockStyle()
    {
        if (Time.timeSinceLevelLoad < 2f)
            return;

        // Maps the popup text to a number: "style 1" gives 1, "style 2" gives 2, and any other
        // text gives 3.
        PlayerPrefs.SetInt(Intro.StyleKey, Style.value == "style 1" ? 1 :
            Style.value == "style 2" ? 2 :
            3);
        PreviewSprite.spriteName = PlayerPrefs.GetInt(Intro.StyleKey) == 1 ? "BlockRed" : "BlockRed" + PlayerPrefs.GetInt(Intro.StyleKey);
        // Blocks already on screen are updated too.
        ResetAllColors();
    }

    public static void ResetAllColors()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            // The grid is null until Game.LoadResources first creates it.
            if (Game.TileGrid == null)
                return;

            // Each block is given its own current color again through SetColor.
            foreach (var tile in Game.TileGrid)
                if (tile.Block != null)
                    tile.Block.SetColor(tile.Block.Color);
        }

        if (SceneManager.GetActiveScene().name == "Intro")
        {
            var blocks = GameObject.Find("Blocks").transform;

            foreach (Transform child in blocks)
            {
                var c = child.GetComponent<UISprite>();
                // Every digit is stripped from the sprite name, then the style number is appended
                // except for style 1: "BlockRed2" becomes "BlockRed3" under style 3 and "BlockRed"
                // under style 1.
                var color = Regex.Replace(c.spriteName, @"[\d]", string.Empty);
                c.spriteName = color +
                               (PlayerPrefs.GetInt(Intro.StyleKey) == 1
                                   ? string.Empty
                                   : PlayerPrefs.GetInt(Intro.StyleKey).ToString());
            }
        }
    }
}
