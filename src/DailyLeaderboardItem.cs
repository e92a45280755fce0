/*
 * Fills one leaderboard row's three labels with the rank, player name and score as text.
 */
using UnityEngine;

public class DailyLeaderboardItem : MonoBehaviour {

    public UILabel Rank;
    public UILabel PlayerName;
    public UILabel Score;

    public void Init(int rank, string playerName, long score)
    {
        Rank.text = rank.ToString();
        PlayerName.text = playerName;
        Score.text = score.ToString();         
    }
}
