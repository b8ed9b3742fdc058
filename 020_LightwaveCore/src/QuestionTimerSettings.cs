namespace Lightwave.Core
{
    using System;
    
    /// <summary>
    /// Encapsulates the logic of a question timer settings operations
    /// </summary>
    public class QuestionTimerSettings
    {
        #region Variables

        /// <summary>
        /// Both the running value and the limit start at initialValue (1:30) and move in steps of
        /// adjustValue (15 s), capped at maxValue.
        /// </summary>
        private bool enabled;
        private TimeSpan initialValue = new TimeSpan(0, 1, 30);
        private TimeSpan adjustValue = new TimeSpan(0, 0, 15);
        /// Timer stopped at 10 mins:mins in clicker mode but
        /// timer stopped at 9mins 59 seconds in poll mode.
        /// For consistency, lets same max timer in both modes
        /// and use below value of 9:45.
        private TimeSpan maxValue = new TimeSpan(0, 9, 45);

        #endregion

        #region Lifecycle

        /// <summary>
        /// Creates a question timer settings instance
        /// </summary>
        public QuestionTimerSettings()
        {
            // Current and limit values are set before Enabled, because the Enabled setter only
            // resets them when going from disabled to enabled.
            this.CurrentValue = this.initialValue;
            this.CurrentLimitValue = this.initialValue;

            this.Enabled = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets whether or not increment / decrement functionality si enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                // Only a disabled-to-enabled change resets both values to 1:30; disabling, or
                // enabling while already enabled, keeps the current values.
                if (!this.enabled && value)
                {
                    this.CurrentValue = this.initialValue;
                    this.CurrentLimitValue = this.initialValue;
                }

                this.enabled = value;
            }
        }


        /// <summary>
        /// Indicate whether or not timer is currently running or not
        /// </summary>
        public bool IsTimerRunning { get; set;}

        
        /// <summary>
        /// If timer is running, determines whether or not the current value of
        /// the timer can be incremented (by checking if max-value is reached. 
        /// if timer is not running, specifies whether the limit value can be
        /// incremented or not (by checking max value is reached)
        /// </summary>
        public bool CanIncrement
        {
            get
            {
                // While running, the buttons act on the countdown value; when stopped they act on
                // the limit that the next run will start from.
                TimeSpan tmpCurrValue = (this.IsTimerRunning == true) ? this.CurrentValue : this.CurrentLimitValue;

                // The check is strict, so a value of exactly 9:45 can no longer be raised.
                return this.Enabled &&
                       (tmpCurrValue.TotalSeconds < this.maxValue.TotalSeconds);
            }
        }


        /// <summary>
        /// Determines whether the current value of the timer can be decremented
        /// </summary>
        public bool CanDecrement
        {
            get
            {
                TimeSpan tmpCurrValue = (this.IsTimerRunning == true) ? this.CurrentValue : this.CurrentLimitValue;

                // Zero is the floor; a value of 0:00 disables decrement.
                return this.Enabled &&
                       (tmpCurrValue.TotalSeconds > 0);
            }
        }


        public TimeSpan CurrentLimitValue { get; private set; }
        public TimeSpan CurrentValue { get; private set; }

        /// <summary>
        /// Gets the question timer running 'CURRENT' time value. This is used in the central instructor view
        /// to show the time that should currently be the amount of time shown on Response Device in 'poll' mode
        /// </summary>
        public string RunningTimeValue
        {
            get
            {
                string returnValue = "";

                if (this.Enabled == true)
                {
                    // Only Minutes and Seconds are formatted, so any hours in the value are
                    // dropped from the text.
                    returnValue = this.CurrentValue.Minutes.ToString("00") + ":" + this.CurrentValue.Seconds.ToString("00");
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the question timer limit string
        /// </summary>
        public string TimerValue
        {
            get
            {
                string returnValue = "";

                // An empty string is returned while disabled, so the view shows no time.
                if (this.Enabled == true)
                {
                    returnValue = this.CurrentLimitValue.Minutes.ToString("00") + ":" +
                                  this.CurrentLimitValue.Seconds.ToString("00");
                }

                return returnValue;
            }
        }


        /// <summary>
        /// If timer is running, increases current time by adjusted value upto max-value
        /// If timer is not running, increases the limit time by adjusted value upto max-value
        /// Irrespective of whether timer is running or not, make sure you are not incrementing
        /// time value by 'adjusted value' if invoking this will exceed max-value
        /// </summary>
        public void Increment()
        {
            if (this.CanIncrement == true)
            {
                TimeSpan newValue;

                if (this.IsTimerRunning == true)
                {
                    newValue = this.CurrentValue.Add(this.adjustValue);
                    
                    // The step is clamped to the maximum, e.g. 9:40 + 0:15 gives 9:55, which
                    // becomes 9:45.
                    if (newValue.TotalSeconds > this.maxValue.TotalSeconds)
                    {
                        newValue = this.maxValue;
                    }

                    this.CurrentValue = newValue;
                }
                else
                {
                    newValue = this.CurrentLimitValue.Add(this.adjustValue);

                    if (newValue.TotalSeconds > this.maxValue.TotalSeconds)
                    {
                        newValue = this.maxValue;
                    }

                    this.CurrentLimitValue = newValue;
                }
            }
        }

        /// <summary>
        /// If timer is running, decreases the current time by adjusted value but not less than 00:00.
        ///  If the current value of the timer cannot be incremented by adjusted value (ie, makes it go less than 00:00),
        ///  just make current value 00:00
        /// If timer is not running, decreases the limit time by adjusted value but not less than 00:00
        /// If the limit value of the timer cannot be incremented by adjusted value (ie, makes it go less than 00:00),
        ///  just make Limit value 00:00
        /// </summary>
        public void Decrement()
        {
            if (this.CanDecrement == true)
            {
                // if timer is running, then decrement timer value by adj value (if you're allowed to).
                // Otherwise decrement limit value (if you're allowed to)

                if (this.IsTimerRunning == true)
                {
                    // Values at or below one step go straight to zero, e.g. 0:10 - 0:15 gives
                    // 0:00, never a negative span.
                    if (this.CurrentValue.TotalSeconds > this.adjustValue.TotalSeconds)
                    {
                        this.CurrentValue = this.CurrentValue.Subtract(this.adjustValue);
                    }
                    else
                    {
                        this.CurrentValue = new TimeSpan(0, 0, 0);
                    }
                }
                else
                {
                    if (this.CurrentLimitValue.TotalSeconds > this.adjustValue.TotalSeconds)
                    {
                        this.CurrentLimitValue = this.CurrentLimitValue.Subtract(this.adjustValue);
                    }
                    else
                    {
                        this.CurrentLimitValue = new TimeSpan(0, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the current timer value with timer limit value
        /// </summary>
        public void ResetTimer()
        {
            // The countdown restarts from the limit, e.g. a 2:00 limit sets the running value back
            // to 2:00.
            this.SetCurrentValue(this.CurrentLimitValue);
        }

        /// <summary>
        /// Sets the current timer value to the specified offset
        /// </summary>
        /// <param name="offSet">Offset to set value</param>
        public void SetCurrentValue(int offSet)
        {
            // The offset counts steps of adjustValue.Seconds (15), e.g. an offset of 6 gives 90 s
            // = 1:30. No maximum clamp is applied here, unlike Increment.
            this.CurrentValue = new TimeSpan(0, 0, (this.adjustValue.Seconds * offSet));
        }

        /// <summary>
        /// Sets the current time value
        /// </summary>
        /// <param name="value">Value to set</param>
        public void SetCurrentValue(TimeSpan value)
        {
            this.CurrentValue = value;
        }

        /// <summary>
        /// Sets the question timer limits
        /// </summary>
        /// <param name="value">The new limit value</param>
        public void SetCurrentLimitValue(TimeSpan value)
        {
            // Both overloads set the limit directly and skip the maxValue and zero checks that
            // Increment and Decrement apply.
            this.CurrentLimitValue = value;
        }

        /// <summary>
        /// Sets the question timer limits
        /// </summary>
        /// <param name="offSet">New limit to set</param>
        public void SetCurrentLimitValue(int offSet)
        {
            // The limit is set in whole steps, e.g. an offset of 4 gives 60 s = 1:00.
            this.CurrentLimitValue = new TimeSpan(0, 0, (this.adjustValue.Seconds * offSet));
        }

        #endregion
    }
}
