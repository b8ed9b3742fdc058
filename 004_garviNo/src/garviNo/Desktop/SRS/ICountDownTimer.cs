/*
 * Declares a timer with settable enabled and sync flags and settable remaining minutes and
 * seconds.
 */
namespace garviNo.Desktop.SRS
{
    public interface ICountDownTimer
    {
        bool Enabled { get; set; }
        bool ShouldSync { get; set; }
        int MinutesRemaining { get; set; }
        int SecondsRemaining { get; set; }
    }
}
