/*
 * Bindable holder for one answer option: its display text, its numeric value, enabled and correct
 * flags, and percent credit. Each setter passes its own property name to SetProperty, so any
 * property can be bound and updated on its own.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class OptionViewModel : ViewModel
    {
        private string optionText;
        private int optionValue;
        private bool enabled;
        private bool isCorrect;
        private int percentValue;

        public OptionViewModel() : base() { }

        public string OptionText
        {
            get { return this.optionText; }
            set
            {
                SetProperty("OptionText", ref this.optionText, value);
            }
        }

        public int OptionValue
        {
            get { return this.optionValue; }
            set
            {
                SetProperty("OptionValue", ref this.optionValue, value);
            }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                SetProperty("Enabled", ref this.enabled, value);
            }
        }

        public bool IsCorrect
        {
            get { return this.isCorrect; }
            set
            {
                SetProperty("IsCorrect", ref this.isCorrect, value);
            }
        }

        /// <summary>
        /// A whole-number percent, unlike the double PercentValue the question builder gives each
        /// FlowAnswer, so a share such as 33.33 cannot be held exactly here.
        /// </summary>
        public int PercentValue
        {
            get { return this.percentValue; }
            set
            {
                SetProperty("PercentValue", ref this.percentValue, value);
            }
        }
    }
}
