/// <summary>
/// Constant identifiers for leaderboards and achievements. SummeryWindow passes them to
/// Social.ReportScore and Social.ReportProgress when it reports the round score, a 100 percent
/// clear and each level clear from 1 to 9. Each constant is a compile-time string. Renaming a
/// constant only changes the C# side, while changing a value changes which entry the social
/// platform receives.
/// </summary>
public static class GPGSlds {
    public const string leaderboard_best_1round_score = "LEADERBOARD_BEST_1ROUND_SCORE_ID";
    public const string achievement_100_clear = "ACHIEVEMENT_100_CLEAR_ID";
    public const string leaderboard_biggest_combo = "LEADERBOARD_BIGGEST_COMBO_ID";
    public const string achievement_clear_a_30_block = "ACHIEVEMENT_CLEAR_A_30_BLOCK_ID";
    public const string achievement_clear_a_20_block = "ACHIEVEMENT_CLEAR_A_20_BLOCK_ID";
    public const string achievement_clear_level_1 = "ACHIEVEMENT_CLEAR_LEVEL_1_ID";
    public const string achievement_clear_level_2 = "ACHIEVEMENT_CLEAR_LEVEL_2_ID";
    public const string achievement_clear_level_3 = "ACHIEVEMENT_CLEAR_LEVEL_3_ID";
    public const string achievement_clear_level_4 = "ACHIEVEMENT_CLEAR_LEVEL_4_ID";
    public const string achievement_clear_level_5 = "ACHIEVEMENT_CLEAR_LEVEL_5_ID";
    public const string achievement_clear_level_6 = "ACHIEVEMENT_CLEAR_LEVEL_6_ID";
    public const string achievement_clear_level_7 = "ACHIEVEMENT_CLEAR_LEVEL_7_ID";
    public const string achievement_clear_level_8 = "ACHIEVEMENT_CLEAR_LEVEL_8_ID";
    public const string achievement_clear_level_9 = "ACHIEVEMENT_CLEAR_LEVEL_9_ID";
    public const string achievement_clear_a_15_block = "ACHIEVEMENT_CLEAR_A_15_BLOCK_ID";
    public const string achievement_clear_a_25_block = "ACHIEVEMENT_CLEAR_A_25_BLOCK_ID";
    public const string leaderboard_high_score_leaderboard = "LEADERBOARD_HIGH_SCORE_ID";
}
