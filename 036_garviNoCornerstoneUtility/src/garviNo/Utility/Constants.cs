namespace garviNo.Utility
{
	/// <summary>
	/// Angle constants used by the graph drawing code.
	/// </summary>
	public static class Constants
	{
		public const double PI = System.Math.PI;
		public const double PIdiv2 = System.Math.PI / 2.0;
	}
}
