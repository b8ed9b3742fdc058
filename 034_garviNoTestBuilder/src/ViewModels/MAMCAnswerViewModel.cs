/*
 * Backs one answer row of a multiple-answer question in the editor, holding its key, text, enabled
 * and correct flags and a percent value. The percent value is kept as a culture-formatted string
 * for binding and mirrored in doublePercentValue. Every write through AMPercentValue is parsed and
 * range-checked, throwing a localized ArgumentException on bad input, while updateValues,
 * updateIsCorrect and resetValues write fields directly and raise the notifications themselves.
 * nextStep and previousStep move the percent to the neighbouring step given by EnumerationUtils
 * and go back through the validating setter.
 */
using System;
using System.Text;
using garviNo.FlowUtils.Services;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace garviNo.TestBuilder.ViewModels
{
    public class MAMCAnswerViewModel : Spinnaker.Core.ViewModel
    {
        /// <summary>
        /// Shared by all instances; supplies the localized validation messages thrown from
        /// validateDoubleValue.
        /// </summary>
        public static ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", Assembly.Load(new AssemblyName("TestBuilderBase")));

        public String InternalId;

        private String _key;
        private String _value;
        private Boolean _enabled;
        private Boolean _isCorrect;
        /// <summary>
        /// Cleared whenever a percent value fails parsing or the range check, and set again after a
        /// successful parse, so it reflects the most recent AMPercentValue write.
        /// </summary>
        public Boolean IsValidated = true;
        /// <summary>
        /// Numeric form of AMPercentValue, updated through the setter and resetValues.
        /// </summary>
        public double doublePercentValue;
        private String _aMPercentValue = "0";

        public MAMCAnswerViewModel(String key, String value)
        {
            _key = key;
            _value = value;
        }

        public String Key
        {
            get
            {
                return _key;
            }
            set
            {
                this.SetProperty(() => this.Key, ref _key, value);
            }
        }

        public String Value
        {
            get
            {
                return _value;
            }
            set
            {
                this.SetProperty(() => this.Value, ref _value, value);
                this.RaisePropertyChanged(() => this.Value);
            }
        }

        public Boolean Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                this.SetProperty(() => this.Enabled, ref _enabled, value);
            }
        }

        public Boolean IsCorrect
        {
            get
            {
                return _isCorrect;
            }
            set
            {
                this.SetProperty(() => this.IsCorrect, ref _isCorrect, value);
            }
        }

        public String AMPercentValue
        {
            get
            {
                return _aMPercentValue;
            }
            set
            {
                // If validation throws, neither doublePercentValue nor the stored string changes;
                // on success the string is re-formatted from the parsed number, so for example
                // "050" is stored as "50".
                doublePercentValue = validateDoubleValue(value);
                this.SetProperty(() => this.AMPercentValue, ref _aMPercentValue, doublePercentValue.ToString(CultureInfo.CurrentCulture));
            }
        }

        private double validateDoubleValue(string value)
        {
            double newValue;
            try
            {
                newValue = Double.Parse(value, CultureInfo.CurrentCulture);
                IsValidated = true;
            }
            catch (Exception)
            {
                IsValidated = false;
                throw new ArgumentException(rm.GetString("main_qprops_mcam_validation_pvalue_numeric"));
            }
            // The accepted range is -1000 to 100 inclusive: "-1000" and "100" pass, while "100.5"
            // fails with the range message.
            if (newValue < -1000 || newValue > 100)
            {
                IsValidated = false;
                throw new ArgumentException(rm.GetString("main_qprops_mcam_validation_pvalue_range"));
            }

            return newValue;
        }

        public void updateValues(Boolean isEnabled, String newValue)
        {
            // Bypasses the property setters, so no change check is made, and both notifications
            // are raised unconditionally.
            _enabled = isEnabled;
            _value = newValue;
            this.RaisePropertyChanged(() => this.Value);
            this.RaisePropertyChanged(() => this.Enabled);
        }

        public void updateIsCorrect(Boolean newValue)
        {
            _isCorrect = newValue;
            this.RaisePropertyChanged(() => this.IsCorrect);
        }

        /// <summary>
        /// Writes the fields directly and bypasses validation; doublePercentValue is reset
        /// to 0.
        /// </summary>
        public void resetValues(Boolean isEnabled)
        {
            _isCorrect = false;
            _enabled = isEnabled;
            _aMPercentValue = "0";
            doublePercentValue = 0;
            this.RaisePropertyChanged(() => this.IsCorrect);
            this.RaisePropertyChanged(() => this.Enabled);
            this.RaisePropertyChanged(() => this.AMPercentValue);
        }

        public void nextStep()
        {
            // Parses the stored string back with the same culture it was formatted in, then
            // assigns through the setter, so a step outside -1000..100 throws like any other
            // invalid entry.
            this.AMPercentValue = EnumerationUtils.getNextStep(Double.Parse(_aMPercentValue, CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
        }

        public void previousStep()
        {
            this.AMPercentValue = EnumerationUtils.getPreviousStep(Double.Parse(_aMPercentValue, CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
        }
    }
}
