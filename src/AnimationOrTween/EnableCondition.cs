namespace AnimationOrTween
{
	/// <summary>
	/// Whether to enable a disabled game object before playing.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Enable the game object, then play the animation.
		/// </summary>

		EnableThenPlay = 1,

		/// <summary>
		/// Ignore the disabled state of the game object.
		/// </summary>

		IgnoreDisabledState = 2,
	}
}
