// Stand-in for the Google Play Games service (sign-in, leaderboards, achievements), which can't be
// had here: the local user "Player" signs in unless PLAYGAMES_OFFLINE is set; scores and
// achievements are kept in memory; other players' scores come from the file named by
// PLAYGAMES_SCORES, lines "leaderboardId;name;score".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private readonly LocalUser _user = new LocalUser();
        private readonly Dictionary<string, Dictionary<string, long>> _boards = new Dictionary<string, Dictionary<string, long>>();
        private readonly Dictionary<string, double> _achievements = new Dictionary<string, double>();

        public PlayGamesPlatform()
        {
            var seed = Environment.GetEnvironmentVariable("PLAYGAMES_SCORES");
            if (string.IsNullOrEmpty(seed))
                return;
            foreach (var entry in File.ReadAllLines(seed).Select(l => l.Split(';')).Where(e => e.Length == 3))
                Keep(entry[0], entry[1], long.Parse(entry[2]));
        }

        /// <summary>Settable so that the host can start with a fresh service, as a new run of the program does.</summary>
        public static PlayGamesPlatform Instance { get; set; } = new PlayGamesPlatform();

        public ILocalUser localUser => _user;

        public static void Activate() => Social.Active = Instance;

        private void Keep(string board, string user, long score)
        {
            if (!_boards.TryGetValue(board, out var scores))
                _boards[board] = scores = new Dictionary<string, long>();
            if (!scores.TryGetValue(user, out var best) || score > best)
                scores[user] = score;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                Keep(board, _user.id, score);
                Debug.Log($"Play Games: score {score} reported to {board}");
            }

            callback(_user.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                _achievements[achievementID] = Math.Max(progress, _achievements.GetValueOrDefault(achievementID));
                Debug.Log($"Play Games: achievement {achievementID} at {progress}%");
            }

            callback(_user.authenticated);
        }

        public ILeaderboard CreateLeaderboard() => new Leaderboard();

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) =>
            callback(userIDs.Where(id => id == _user.id || _boards.Values.Any(b => b.ContainsKey(id)))
                .Select(id => id == _user.id ? _user : (IUserProfile)new Profile(id, id)).ToArray());

        /// <summary>Rank 1 is the highest value; the top rowCount entries are returned.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount,
            LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) =>
            callback(new LeaderboardScoreData { Scores = Ranked(leaderboardId).Take(rowCount).ToArray() });

        /// <summary>
        /// LoadScores never uses start, collection or timeSpan, so ranks always cover every kept
        /// score. The real plugin uses these to pick the page, the player set and the period.
        /// </summary>
        private IEnumerable<IScore> Ranked(string board) =>
            (_boards.TryGetValue(board, out var scores) ? scores : new Dictionary<string, long>())
            .OrderByDescending(s => s.Value).Select((s, i) => (IScore)new Score(s.Key, s.Value, i + 1));

        /// <summary>
        /// Only logs the rankings here, whereas the real plugin opens the Play Games leaderboard
        /// screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games: leaderboards");
            foreach (var board in _boards.Keys)
                Debug.Log($"  {board}: " + string.Join(", ", Ranked(board).Select(s => $"{s.rank}. {s.userID} {s.value}")));
        }

        private class LocalUser : ILocalUser
        {
            public string userName => "Player";
            public string id => "Player";
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // Signs in at once, based on an environment variable, without the sign-in flow the
                // real plugin runs.
                authenticated = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAYGAMES_OFFLINE"));
                Debug.Log(authenticated ? "Play Games: Player signed in" : "Play Games: sign-in failed (offline)");
                callback(authenticated);
            }
        }

        private record Profile(string userName, string id) : IUserProfile;

        private record Score(string userID, long value, int rank) : IScore;

        private class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
        }
    }
}
