/*
 * Holds one answer entry: a key, a display value, enabled and correct flags, and a percent value
 * kept as text in the current culture. The percent setter runs validateDoubleValue, which parses
 * the text, checks its range, records the result in IsValidated and throws an ArgumentException
 * with a localized message from the shared ResourceManager when the value is rejected. nextStep
 * and previousStep get the neighbouring value from EnumerationUtils and pass it back through that
 * same setter. The update and reset methods write the fields directly and raise the change
 * notifications themselves.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils;
using System;
using System.Globalization;
using System.Text;

namespace garviNo.Flow.ViewModels
{
    public class TagMAMCAnswerViewModel : Spinnaker.Core.ViewModel
    {
        /// <summary>
        /// Shared by every instance and reassigned from the application container by each
        /// constructor; the validation messages are read from it.
        /// </summary>
        public static System.Resources.ResourceManager rm;
        /// <summary>
        /// ID String to identify the answer object.
        /// </summary>
        #region Properties & Methodss

        public string InternalId;
        private string _key;
        private string _value;
        private bool _enabled;
        private bool _isCorrect;
        /// <summary>
        /// Holds only text that passed validateDoubleValue or the reset value "0".
        /// </summary>
        private string _aMPercentValue = "0";
        /// <summary>
        /// Numeric form of the last accepted percent value, written only by the AMPercentValue
        /// setter.
        /// </summary>
        public double doublePercentValue;
        /// <summary>
        /// Set by validateDoubleValue: false after a parse or range failure, and true again after
        /// the next successful parse.
        /// </summary>
        public bool IsValidated = true;

        public TagMAMCAnswerViewModel(string key, string value)
        {
            _key = key;
            _value = value;

            ApplicationContainer appContainer = ApplicationContainer.Instance;
            rm = appContainer.ResolveConcrete<System.Resources.ResourceManager>();
        }

        public string Key
        {
            get
            {
                return _key;
            }

            set
            {
                SetProperty(ref _key, value);
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                SetProperty(ref _value, value);
                RaisePropertyChanged("Value");
            }
        }


        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                SetProperty(ref _enabled, value);
            }
        }

        public bool IsCorrect
        {
            get
            {
                return _isCorrect;
            }

            set
            {
                SetProperty(ref _isCorrect, value);
            }
        }

        public string AMPercentValue
        {
            get
            {
                return _aMPercentValue;
            }

            set
            {

                // Validation runs first, so a rejected value throws before SetProperty and the
                // stored text stays unchanged. The accepted number is stored re-formatted, so
                // input such as "05" is kept as "5".
                doublePercentValue = validateDoubleValue(value);
                SetProperty(ref _aMPercentValue, doublePercentValue.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
        }

        private double validateDoubleValue(string value)
        {
            double doubleValue;
            try
            {
                doubleValue = Double.Parse(value, CultureInfo.CurrentCulture);

                IsValidated = true;
            }
            catch (Exception)
            {
                IsValidated = false;
                throw new ArgumentException(rm.GetString("tag_qprops_mcam_validation_pvalue_numeric"));
            }
            // The accepted range is -1000 to 100 inclusive; for example 100 passes and 100.5
            // throws the range message.
            if (doubleValue < -1000 || doubleValue > 100)
            {
                IsValidated = false;
                throw new ArgumentException(rm.GetString("tag_qprops_mcam_validation_pvalue_range"));
            }
            return doubleValue;
        }

        /// <summary>
        /// Writes the fields directly instead of through the setters, then raises both
        /// notifications itself.
        /// </summary>
        public void updateValues(bool isEnabled, string newValue)
        {
            _enabled = isEnabled;
            _value = newValue;
            RaisePropertyChanged("Value");
            RaisePropertyChanged("Enabled");
        }

        public void updateIsCorrect(bool newValue)
        {
            _isCorrect = newValue;
            RaisePropertyChanged("IsCorrect");
        }

        /// <summary>
        /// Clears the correct flag and sets the percent text back to "0" without passing through
        /// validation.
        /// </summary>
        public void resetValues(bool isEnabled)
        {
            _isCorrect = false;
            _enabled = isEnabled;
            _aMPercentValue = "0";
            RaisePropertyChanged("IsCorrect");
            RaisePropertyChanged("Enabled");
            RaisePropertyChanged("AMPercentValue");
        }

        public void nextStep()
        {
            // Steps from the stored text and assigns the result through AMPercentValue, so the new
            // value is validated again and an out-of-range step throws.
            double parsedValue = Double.Parse(_aMPercentValue, CultureInfo.CurrentCulture);
            AMPercentValue = EnumerationUtils.getNextStep(parsedValue).ToString(CultureInfo.CurrentCulture);
        }
        public void previousStep()
        {
            double parsedValue = Double.Parse(_aMPercentValue, CultureInfo.CurrentCulture);
            AMPercentValue = EnumerationUtils.getPreviousStep(parsedValue).ToString(CultureInfo.CurrentCulture);
        }
        #endregion
    }
}
