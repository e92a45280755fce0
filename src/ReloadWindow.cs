using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Window offering to restart the game; Restart fades out and loads the Game scene again, which
/// starts a new game at level 1.
/// </summary>
public class ReloadWindow : MonoBehaviour
{
    public void CancelWindow()
    {
        // Presses within 2 seconds of the level load are ignored.
        if (Time.timeSinceLevelLoad < 2f)
            return;

        Helpers.Task(Close(this), this);
    }

    /// <summary>
    /// Reverses the window's tweens, as every window closes.
    /// </summary>
    public static IEnumerator Close(Component window)
    {
        var tweenAlpha = window.GetComponent<TweenAlpha>();
        var tweenScale = window.GetComponent<TweenScale>();
        tweenAlpha.PlayReverse();
        tweenScale.PlayReverse();
        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    public static IEnumerator Restart()
    {
        Game.FadeTweenAlpha.PlayReverse();
        yield return new WaitForSeconds(Game.FadeTweenAlpha.duration + Game.FadeTweenAlpha.delay);
        SceneManager.LoadScene("Game");
    }
}
