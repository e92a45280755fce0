// Stand-in for the Google Play Games API's leaderboard request types (service not to be had here).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardTimeSpan
    {
        Daily
    }

    public class LeaderboardScoreData
    {
        public IScore[] Scores;
    }
}
