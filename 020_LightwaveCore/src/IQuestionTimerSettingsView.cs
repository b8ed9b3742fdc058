namespace Lightwave.Core
{
    /// <summary>
    /// Represents an interface for a question timer settings view
    /// </summary>
    public interface IQuestionTimerSettingsView
    {
        /// <summary>
        /// Each call sets one control; the caller decides the values from the timer settings, e.g.
        /// CanIncrement and TimerValue.
        /// </summary>
        void SetIncrementEnabled(bool isEnabled);
        void SetDecrementEnabled(bool isEnabled);
        void SetDisplay(string valueToDisplay);
        void SetEnabled(bool isEnabled);
        /// <summary>
        /// Hides or shows the running countdown separately from the limit display.
        /// </summary>
        void SetHiddenRunningTime(bool isHidden);
    }
}
