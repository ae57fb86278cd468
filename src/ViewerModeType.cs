namespace FindIt
{
	/// <summary>
	/// Viewer control types
	/// </summary>
	public enum ViewerModeType {
		/// <summary>
		/// Full is value 0, the default for this enum.
		/// </summary>
		Full,
		Thumbnail,
	}
}
