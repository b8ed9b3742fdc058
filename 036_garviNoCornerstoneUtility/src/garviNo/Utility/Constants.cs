namespace garviNo.Utility
{
	/// <summary>
	/// Angle constants used by the graph drawing code, and the text pieces the Flow views join.
	/// </summary>
	public static class Constants
	{
		public const double PI = System.Math.PI;
		public const double PIdiv2 = System.Math.PI / 2.0;
		public const int ZERO_INT = 0;
		public const string PERCENT_SYMBOL = "%";
		public const string LEFT_PAR = "(";
		public const string RIGHT_PAR = ")";
		public const string COMA = ",";
		public const string SPACE = " ";
	}
}
