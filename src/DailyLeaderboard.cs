/*
 * Shows a popup of today's top public scores from Google Play Games. Opening the window starts a
 * chain of callbacks: the scores load, then the profiles for their distinct user IDs load, then
 * the table is rebuilt, with data passed through the _scores and _userProfiles fields. Each step
 * logs exceptions with Debug.Log instead of throwing them. Buttons close the popup, restart the
 * game, open the platform's leaderboard UI or return to the Intro scene.
 */
using UnityEngine;
using System.Collections;

using System.Linq;


public class DailyLeaderboard : MonoBehaviour
{
    public GameObject LeaderboardItemPrefab;
    public UITable LeaderboardTable;
    public UIScrollView LeaderboardScrollView;
    public TweenAlpha LoadingAlpha;

    private UnityEngine.SocialPlatforms.IScore[] _scores;
    private UnityEngine.SocialPlatforms.IUserProfile[] _userProfiles;

    public void ShowWindow()
    {
        Helpers.Task(Show(), Game.Mono, true);
    }

    /// <summary>
    /// Requests the data first so the async load runs while the window fades and scales in.
    /// </summary>
    IEnumerator Show()
    {
		GetDailyScoreData();
		
		var tweenAlpha = GetComponent<TweenAlpha>();
        var tweenScale = GetComponent<TweenScale>();
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward) { tweenAlpha.ResetToBeginning(); }
        if (tweenScale.direction == AnimationOrTween.Direction.Forward) { tweenScale.ResetToBeginning(); }
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
		
        yield return new WaitForSeconds(tweenAlpha.duration);
	}

    public void CancelWindow()
    {
        // Ignores cancel calls during the first two seconds after the scene loads.
        if (Time.timeSinceLevelLoad < 2) { return; }
		Helpers.Task(Cancel(), this, true);
    }

    IEnumerator Cancel()
    {
		var tweenAlpha = GetComponent<TweenAlpha>();
        var tweenScale = GetComponent<TweenScale>();
        tweenAlpha.PlayReverse();
        tweenScale.PlayReverse();

        yield return new WaitForSeconds(tweenAlpha.duration);
    }

    /// <summary>
    /// Runs from the profile callback, so both fields are filled by the time it reads them.
    /// </summary>
    void PopulateLeaderboard()
    {
        try
        {
            if (LoadingAlpha.direction == AnimationOrTween.Direction.Forward) { LoadingAlpha.ResetToBeginning(); }
            LoadingAlpha.PlayForward();

            NGUITools.DestroyChildren(LeaderboardTable.transform);

            // Ordering by rank adds the rows to the table in rank order.
            _scores = _scores.OrderBy(s => s.rank).ToArray();
            foreach (var score in _scores)
            {
                var item = NGUITools.AddChild(LeaderboardTable.gameObject, this.LeaderboardItemPrefab);
                item.name = score.rank.ToString();
                // A score whose user has no loaded profile shows "Unknown".
                var user = _userProfiles.FirstOrDefault(u => u.id == score.userID);
                item.GetComponent<DailyLeaderboardItem>().Init(score.rank, user != null ? user.userName : "Unknown", score.value);
                if (score.userID == UnityEngine.Social.localUser.id)
                {
                    // Highlights the local player's row only when its value equals this game's
                    // score.
                    if (score.value == Game.Score)
                    {
                        item.GetComponent<UISprite>().color = Color.green;
                        // Rows past the seventh are centered in the scroll view; once centering
                        // finishes, a springStrength of 0 stops it pulling the view back.
                        if (score.rank > 7)
                        {
                            item.AddComponent<UICenterOnChild>();
                            item.GetComponent<UICenterOnChild>().onFinished += () =>
                            {
                                item.GetComponent<UICenterOnChild>().springStrength = 0;
                            };
                        }
                    }
                }

            }

            // Pads the table with blank rows up to seven, named for example "9003" for i=3, so
            // they never share a name with a real rank.
            for (int i = _scores.Length; i < 7; i++)
            {
                var filler = NGUITools.AddChild(LeaderboardTable.gameObject, this.LeaderboardItemPrefab);
                filler.name = (10000 - 1000 + i).ToString();
            }

            LeaderboardTable.repositionNow = true;
        }
        catch (System.Exception ex)
        { Debug.Log(ex); }
    }

    public void GetDailyScoreData()
    {
		var leaderboard = UnityEngine.Social.CreateLeaderboard();
        leaderboard.id = GPGSlds.leaderboard_high_score_leaderboard;
		leaderboard.timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
        try
        {

            // Requests up to 25 top entries for the daily span; the callback stores them and moves
            // on to loading profiles.
            GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(
                GPGSlds.leaderboard_high_score_leaderboard, //Leaderboard ID. Get this from the google Play dev console.
                GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
                25,
                GooglePlayGames.BasicApi.LeaderboardCollection.Public,
                GooglePlayGames.BasicApi.LeaderboardTimeSpan.Daily,
                (data) =>
                {
                    _scores = data.Scores;
                    GetUserProfiles(_scores);
                });
        }
        catch (System.Exception ex)
        { Debug.Log(ex); }
    }

    private void GetUserProfiles(UnityEngine.SocialPlatforms.IScore[] scores)
    {
        UnityEngine.SocialPlatforms.IUserProfile[] userProfiles = new UnityEngine.SocialPlatforms.IUserProfile[0];

        try
        {
            // Distinct IDs load each profile once, even if a user appears twice.
            var userIds = scores.Select(score => score.userID).Distinct().ToArray();
			UnityEngine.Social.LoadUsers(
				userIds, profs => {
					_userProfiles = profs;
					PopulateLeaderboard();
				}
			);
        }
        catch (System.Exception ex)
        { Debug.Log(ex); }
    }
	
    public void NewGameButton()
    {
        this.CancelWindow();
        Helpers.Task(ReloadWindow.Restart(), Game.Mono, true);
    }
	
    public void LeaderBoardButton()
    {
		try 
		{
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
        catch (System.Exception ex)
        { Debug.Log(ex); }
    }

    public void MainMenuButton()
    {
        Helpers.Task(MMB(), Game.Mono, true);
    }

    /// <summary>
    /// Waits for the close animation, hides ads, then loads the Intro scene.
    /// </summary>
    IEnumerator MMB()
    {
		yield return StartCoroutine(Cancel());
		Ads.ShowAds(false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
    }
}
