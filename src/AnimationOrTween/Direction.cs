namespace AnimationOrTween
{
	/// <summary>
	/// Direction tells the tween whether it should play forward, backwards, or toggle.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Play in reverse.
		/// </summary>

		Reverse = -1,

		/// <summary>
		/// Toggle -- if playing forward, go in reverse, and vice versa.
		/// </summary>

		Toggle = 0,

		/// <summary>
		/// Play forward.
		/// </summary>

		Forward = 1,
	}
}
