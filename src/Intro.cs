/*
 * Runs the intro scene. Awake fills in any missing preferences with defaults. Start then activates
 * the Google Play Games platform, collects UI references, requests sign-in, starts the music,
 * applies the stored block style and fades the scene in. StartGame fades out and loads the Game
 * scene, and LeaderboardButton either opens the leaderboard or tries sign-in again, with results
 * shown in the leaderboard and log labels.
 */
using System;
using System.Collections;
using GooglePlayGames;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class Intro : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys, also used by OptionsWindow.
    /// </summary>
    public const string AdFreeKey = "AdFree";
    public const string HighScoreKey = "HighScore";
    public const string MusicKey = "Music";
    public const string SoundKey = "Sound";
    public const string StyleKey = "Style";

    private UILabel _leaderLabel;
    private TweenAlpha _fadeTweenAlpha; // single alpha for both scenes
    private UILabel _logLabel;
    private TweenAlpha _logTween;

    [UsedImplicitlyAttribute]
    private void Awake()
    {
        // Defaults are written in Awake so that any Start reading these keys, such as
        // OptionsWindow's, finds them.
        InitKeys();
    }

    [UsedImplicitlyAttribute]
    private IEnumerator Start()
    {
        PlayGamesPlatform.Activate();
        LoadResources();
        yield return StartCoroutine(WaitForAuth());

        Audio.Instance.PlayMusic();
        OptionsWindow.ResetAllColors();

        _fadeTweenAlpha.PlayForward();
    }

    private void LoadResources()
    {
        _leaderLabel = GameObject.Find("Leaderboard Label").GetComponent<UILabel>();
        _fadeTweenAlpha = GameObject.Find("Fade").GetComponent<TweenAlpha>();
        _logLabel = GameObject.Find("Log").GetComponent<UILabel>();
        _logTween = GameObject.Find("Log").GetComponent<TweenAlpha>();
    }

    /// <summary>
    /// Only missing keys are written: high score 0, ad-free off, music and sound on, style 1;
    /// existing values are kept.
    /// </summary>
    private static void InitKeys()
    {
        if (!PlayerPrefs.HasKey(HighScoreKey))
            PlayerPrefs.SetInt(HighScoreKey, 0);
        if (!PlayerPrefs.HasKey(AdFreeKey))
            Helpers.SetBool(AdFreeKey, false);
        if (!PlayerPrefs.HasKey(MusicKey))
            Helpers.SetBool(MusicKey, true);
        if (!PlayerPrefs.HasKey(SoundKey))
            Helpers.SetBool(SoundKey, true);
        if (!PlayerPrefs.HasKey(StyleKey))
            PlayerPrefs.SetInt(StyleKey, 1);
    }

    private IEnumerator WaitForAuth()
    {
        if (Social.localUser.authenticated)
            yield break;

        // Authenticate local user
        _leaderLabel.text = "Authenticating...";
        try
        {
            // The callback sets the label to "leaderboard" on success, or shows a log message on
            // failure; the coroutine itself ends as soon as the request is made.
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    _leaderLabel.text = "leaderboard";
                }
                else
                {
                    _leaderLabel.text = "sign in";
                    _logLabel.text = "Unable to sign in to leaderboard, try again later.";
                    _logTween.PlayForward();
                }
            });
        }
        catch (Exception e)
        {
            // A thrown exception shows its inner message when there is one, otherwise its own.
            _logLabel.text = e.InnerException != null ? e.InnerException.Message : e.Message;
            _leaderLabel.text = "sign in";
        }
    }

    public void StartGame()
    {
        Helpers.Task(SGame(), this);
    }

    private IEnumerator SGame()
    {
        Audio.Instance.PlaySound(0, 1f);
        Audio.Instance.FadeMusic();
        _fadeTweenAlpha.PlayReverse();
        // Waits for the fade-out, including its delay, before switching scenes.
        yield return new WaitForSeconds(_fadeTweenAlpha.duration + _fadeTweenAlpha.delay);
        SceneManager.LoadScene("Game");
    }

    public void LeaderboardButton()
    {
        try
        {
            // Opens the leaderboard when signed in; otherwise starts sign-in again.
            if (Social.localUser.authenticated)
                PlayGamesPlatform.Instance.ShowLeaderboardUI();
            else
                Helpers.Task(WaitForAuth(), this);
        }
        catch (Exception e)
        {
            _logLabel.text = e.InnerException != null ? e.InnerException.Message : e.Message;
            _logTween.PlayForward();
        }
    }
}
