/*
 * Holds countdown timer values (enabled and sync flags plus minutes and seconds) and formats them
 * as text, padding each time part to two digits, for example 05:07.
 */
namespace garviNo.Desktop.SRS
{
	public class CountDownTimer : ICountDownTimer
	{
		public CountDownTimer()
		{
		}

        public bool Enabled { get; set; }

        public bool ShouldSync { get; set; }

        public int MinutesRemaining { get; set; }

        public int SecondsRemaining { get; set; }


        public override string ToString()
        {
            return "Enabled [" + Enabled + "] ShouldSync [" + ShouldSync + "] Timer [" + string.Format("{0:00}:{1:00}", MinutesRemaining, SecondsRemaining) + "]";
        }
	}
}
