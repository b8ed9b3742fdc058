namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Cursor kinds a platform host must be able to show through SetSystemCursor.
	/// </summary>
	public enum SystemCursor
	{
		None,
		/// <summary> normal pointer </summary>
		Normal, 
		/// <summary> move </summary>
		Move,
		ScaleNw,
		HotZone,
		Wait
	}
}
