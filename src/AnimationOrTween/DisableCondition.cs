namespace AnimationOrTween
{
	/// <summary>
	/// State to be in when the animation has finished playing.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Do not disable after playback finishes.
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable after playback.
		/// </summary>

		DisableAfterForward = 1,

		/// <summary>
		/// Disable the game object when the animation finishes playing in reverse.
		/// </summary>

		DisableAfterReverse = -1,
	}
}
