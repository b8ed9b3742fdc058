/*
 * Edits the grading scale. The maximum, minimum and decimal-places values are kept as strings,
 * checked as numbers in their setters, and loaded from FlowDomain.DomainConfig on construction, in
 * SetValues and on cancel. ClickSaveButton turns them into integers, writes them to both
 * DomainConfig and Settings.Default, closes the window and broadcasts UpdateGradinOptionsMessage.
 * Close broadcasts the same message. UpDecimal and DownDecimal step the decimal places through
 * EnumerationUtils, and ChangeStringsLocalization fills the labels from the resource manager rm.
 */
using System;
using System.Globalization;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.Flow.Properties;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using Spin = Spinnaker.Core;
using System.Collections.Generic;
using System.Linq;

namespace garviNo.Flow.ViewModels
{
    public class GradingOptionsViewModel : FlowViewModel
    {
        public GradingOptionsViewModel()
        {
            // Seeds the editable strings from the domain config through the same validating
            // setters the view uses.
            this.MaxGradingValue = FlowDomain.DomainConfig.Grading_max.ToString();
            this.MinGradingValue = FlowDomain.DomainConfig.Grading_min.ToString();

            this.DecimalPlacesValue = FlowDomain.DomainConfig.Grading_Decimal_Places.ToString();
        }

        private string maxTimeSelectedSpinner;
        public string MaxTimeSelectedSpinner
        {
            get
            {
                return this.maxTimeSelectedSpinner;
            }
            set
            {
                this.SetProperty(ref this.maxTimeSelectedSpinner, value, "MaxTimeSelectedSpinner");
            }
        }
        /// <summary>
        /// Exposes the decimal-place choices from EnumerationUtils as integer key/value pairs for
        /// binding.
        /// </summary>
        public IEnumerable<KeyValuePair<int, int>> NumOfDecimalsPlaces
        {
            get
            {
                return EnumerationUtils.NumOfDecimals;
            }
           
        }

        private string windowTitle;
        public string WindowTitle
        {
            get
            {
                return this.windowTitle;
            }
            set
            {
                this.SetProperty(ref this.windowTitle, value, "WindowTitle");
            }
        }

        private bool _Open;
        public bool Open
        {
            get
            {
                return this._Open;
            }
            set
            {
                this.SetProperty(ref this._Open, value, "Open");
            }
        }

        private string maxGrading;
        public string MaxGrading
        {
            get
            {
                return this.maxGrading;
            }
            set
            {
                this.SetProperty(ref this.maxGrading, value, "MaxGrading");
            }
        }

        private string minGrading;
        public string MinGrading
        {
            get
            {
                return this.minGrading;
            }
            set
            {
                this.SetProperty(ref this.minGrading, value, "MinGrading");
            }
        }

        private string decimalPlaces;
        public string DecimalPlaces
        {
            get
            {
                return this.decimalPlaces;
            }
            set
            {
                this.SetProperty(ref this.decimalPlaces, value, "DecimalPlaces");
            }
        }

        private string saveButtonText;
        public string SaveButtonText
        {
            get
            {
                return this.saveButtonText;
            }
            set
            {
                this.SetProperty(ref this.saveButtonText, value, "SaveButtonText");
            }
        }

        private string closeButtonText;
        public string CloseButtonText
        {
            get
            {
                return this.closeButtonText;
            }
            set
            {
                this.SetProperty(ref this.closeButtonText, value, "CloseButtonText");
            }
        }

        private string _CancelText;
        public string CancelText
        {
            get
            {
                return this._CancelText;
            }
            set
            {
                this.SetProperty(ref this._CancelText, value, "CancelText");
            }
        }

        private string maxGradingValue;
        public string MaxGradingValue
        {
            get
            {
                return this.maxGradingValue;
            }
            set
            {
                double number = 0;

                // Empty text, or text that does not parse as a number in the current culture, is
                // still stored and announced. It is then rejected with an ArgumentException
                // carrying the localized go_gradin_error_val message, so "abc" and "" both end
                // here. NumberStyles.Any also admits group separators, currency symbols and
                // exponents, so "1e2" passes as 100.
                if (string.IsNullOrEmpty(value) || (!Double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number)))
                {
                    this.SetProperty(ref this.maxGradingValue, value, "MaxGradingValue");
                    throw new ArgumentException(rm.GetString("go_gradin_error_val"));
                }

                this.maxGradingValue = Math.Round(number,3).ToString();

                this.SetProperty(ref this.maxGradingValue, value, "MaxGradingValue");
            }
        }

        private string minGradingValue;
        public string MinGradingValue
        {
            get
            {
                return this.minGradingValue;
            }
            set
            {
                double number = 0;

                // Same check as MaxGradingValue: empty or non-numeric text is stored and
                // announced, then an ArgumentException with the localized message is thrown.
                if (string.IsNullOrEmpty(value) || (!Double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number)))
                {
                    this.SetProperty(ref this.minGradingValue, value, "MinGradingValue");
                    throw new ArgumentException(rm.GetString("go_gradin_error_val"));
                }

                this.minGradingValue = Math.Round(number,3).ToString();

                this.SetProperty(ref this.minGradingValue, value, "MinGradingValue");
            }
        }

        private string decimalPlacesValue;
        public string DecimalPlacesValue
        {
            get
            {
                return this.decimalPlacesValue;
            }
            set
            {
                double number = 0;

                // Checked like the grading bounds but not rounded, so any numeric text such as
                // "2.5" is accepted here, even though saving later requires an integer.
                if (string.IsNullOrEmpty(value) || (!Double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number)))
                {
                    this.SetProperty(ref this.decimalPlacesValue, value, "DecimalPlacesValue");
                    throw new ArgumentException(rm.GetString("go_gradin_error_val"));
                }

                this.decimalPlacesValue = number.ToString();

                this.SetProperty(ref this.decimalPlacesValue, value, "DecimalPlacesValue");
            }
        }

        /// <summary>
        /// Reloads max and min from the domain config and notifies the view. The decimal places are
        /// looked up in EnumerationUtils.NumOfDecimals, with the configured count as the key,
        /// rather than taken directly as in ClickCancelButton.
        /// </summary>
        public void SetValues()
        {
            this.MaxGradingValue = FlowDomain.DomainConfig.Grading_max.ToString();
            this.MinGradingValue = FlowDomain.DomainConfig.Grading_min.ToString();
            this.RaisePropertyChanged("MaxGradingValue");
            this.RaisePropertyChanged("MinGradingValue");
            this.RaisePropertyChanged("DecimalPlacesValue");

            this.DecimalPlacesValue = EnumerationUtils.NumOfDecimals[FlowDomain.DomainConfig.Grading_Decimal_Places].ToString();
        }

        public void ClickSaveButton()
        {
            // Saves only when all three backing strings parse with int.TryParse. A value such as
            // "7.5" or "1,000" fails, and the method then returns with nothing written, the window
            // left open and no message sent.
            int maxValueToSave = 0;
            int minValueToSave = 0;
            int decimalplacesValuetoSave = 0;

            if (!int.TryParse(this.maxGradingValue, out maxValueToSave)|| !int.TryParse(this.minGradingValue, out minValueToSave) || !int.TryParse(this.decimalPlacesValue, out decimalplacesValuetoSave))
            {
                return;
            }

            // The in-memory domain config and the application settings receive the same three
            // values.
            FlowDomain.DomainConfig.Grading_max = maxValueToSave;
            FlowDomain.DomainConfig.Grading_min = minValueToSave;
            FlowDomain.DomainConfig.Grading_Decimal_Places = decimalplacesValuetoSave;
            Settings.Default.grading_max = maxValueToSave;
            Settings.Default.grading_min = minValueToSave;
            Settings.Default.grading_decimal_places = decimalplacesValuetoSave;
            // The window is closed, and the update message goes out only after DomainConfig
            // already holds the new values.
            this.Open = false;

            messageRouter.HandleMessage(new UpdateGradinOptionsMessage());
        }

        public void ClickCloseButton()
        {
            
        }

        /// <summary>
        /// Discards edits by reloading all three values from the domain config through the
        /// validating setters, then notifying the view for each one.
        /// </summary>
        public void ClickCancelButton()
        {
            this.MaxGradingValue = FlowDomain.DomainConfig.Grading_max.ToString();
            this.MinGradingValue = FlowDomain.DomainConfig.Grading_min.ToString();
            this.DecimalPlacesValue = FlowDomain.DomainConfig.Grading_Decimal_Places.ToString();

            this.RaisePropertyChanged("MaxGradingValue");
            this.RaisePropertyChanged("MinGradingValue");
            this.RaisePropertyChanged("DecimalPlacesValue");
        }
        

        /// <summary>
        /// Refreshes every label in the current language when a ChangeLanguageMessage arrives.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();

        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Each label text is read from the resource manager rm by key.
            this.windowTitle = rm.GetString("go_win_title");
            this.MaxGrading = rm.GetString("go_l_max");
            this.MinGrading = rm.GetString("go_l_min");
            this.DecimalPlaces = rm.GetString("go_decimal_l_places");
            this.SaveButtonText = rm.GetString("go_b_save");
            this.CloseButtonText = rm.GetString("go_b_close");
            this.CancelText = rm.GetString("go_b_cancel");
        }
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
           
        }

        /// <summary>
        /// Closing sends the same UpdateGradinOptionsMessage as a save, so listeners are notified
        /// even when nothing was changed.
        /// </summary>
        public override void Close()
        {
            messageRouter.HandleMessage(new UpdateGradinOptionsMessage());
        }

        public void UpDecimal()
        {
            // The current decimal count is parsed as an integer. If parsing fails, for example on
            // "2.5" or an empty string, the exception is logged and 0 is used, so
            // EnumerationUtils.addDecimals receives 0.
            int number = 0;
            try
            {
                number = int.Parse(this.DecimalPlacesValue);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            // The next value comes entirely from EnumerationUtils.addDecimals; the result is
            // stored through the validating setter and announced.
            this.DecimalPlacesValue = EnumerationUtils.addDecimals(number).ToString();
            this.RaisePropertyChanged("DecimalPlacesValue");
        }

        public void DownDecimal()
        {
            // Mirror of UpDecimal that asks EnumerationUtils.takeDecimals for the new count, with
            // the same fallback to 0 on text that does not parse.
            int number = 0;
            try
            {
                number = int.Parse(this.DecimalPlacesValue);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            this.DecimalPlacesValue = EnumerationUtils.takeDecimals(number).ToString();
            this.RaisePropertyChanged("DecimalPlacesValue");
        }

    }
}
