/*
 * Represents one answer row with its enabled flag, correct flag and advanced-mode percentage,
 * raising change notifications for the bound UI. Percentages entered as text are parsed with the
 * current culture and range-checked, and the parsed number is kept in doublePercentValue, which
 * the list's validators read.
 */
namespace garviNo.Flow.ViewModels
{
	using System;
	using System.Text;
	using garviNo.FlowUtils.Services;
	using Spinnaker.Core;
	using System.Resources;
	using garviNo.Cornerstone.Configuration;
	using System.Globalization;

	public class EditMAMCAnswerViewModel : Spinnaker.Core.ViewModel
	{
		/// <summary>
		/// Shared by every row and reassigned each time a row is constructed.
		/// </summary>
		public static ResourceManager rm;
		public string InternalId;
		private string _key;
		private string _value;
		private bool _enabled;
		private bool _isCorrect;
		public double doublePercentValue;
		private string _aMPercentValue = "0";
		public bool IsValidated = true;

		public EditMAMCAnswerViewModel(string key, string value)
		{
			_key = key;
			_value = value;
			rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();
		}

		public String Key
		{
			get{ return _key; }
			set{ SetProperty ("Key", ref _key, value); }
		}

		public String Value
		{
			get{ return _value; }
			set{ SetProperty ("Value", ref _value, value);
				RaisePropertyChanged("Value");
			}
		}

		public bool Enabled
		{
			get{ return _enabled; }
			set{ SetProperty ("Enabled", ref _enabled, value); }
		}

		public bool IsCorrect
		{
			get{ return _isCorrect; }
			set{ SetProperty ("IsCorrect", ref _isCorrect, value); }
		}

		public String AMPercentValue
		{
			get{ return _aMPercentValue; }
			set{
				// On bad input validateDoubleValue throws before this assignment, so
				// doublePercentValue and the stored text keep their previous values.
				doublePercentValue = validateDoubleValue(value);
				// Stores the parsed number formatted again, so input such as "050" is kept as
				// "50".
				SetProperty ("AMPercentValue", ref _aMPercentValue, doublePercentValue.ToString(CultureInfo.CurrentCulture)); 
			}
		}

		private double validateDoubleValue(string value)
		{
			double doubleVal;
			try{
				doubleVal = double.Parse(value, CultureInfo.CurrentCulture);
				IsValidated = true;
			}
			catch(Exception){
				IsValidated = false;
				throw new ArgumentException(rm.GetString("tag_qprops_mcam_validation_pvalue_numeric"));
			}
			// Allowed range is -1000 to 100 inclusive, and IsValidated records the outcome for the
			// list's checks.
			if (doubleVal < -1000 || doubleVal > 100) {
				IsValidated = false;
				throw new ArgumentException(rm.GetString ("tag_qprops_mcam_validation_pvalue_range"));
			}
			return doubleVal;
		}


		/// <summary>
		/// Writes the fields directly, so no SetProperty equality check applies and both
		/// notifications are always raised.
		/// </summary>
		public void updateValues(bool isEnabled, string newValue){
			_enabled = isEnabled;
			_value = newValue;

			RaisePropertyChanged("Value");
			RaisePropertyChanged("Enabled");
		}

		public void updateIsCorrect(bool newValue){
			_isCorrect = newValue;
			RaisePropertyChanged("IsCorrect");
		}

		/// <summary>
		/// Sets the percentage text directly, which skips parsing and the range check.
		/// </summary>
		public void resetValues(bool isEnabled){
			_isCorrect = false;
			_enabled = isEnabled;
			_aMPercentValue = "0";
			RaisePropertyChanged("IsCorrect");
			RaisePropertyChanged("Enabled");
			RaisePropertyChanged("AMPercentValue");
		}

		public void nextStep(){
			// Goes through the AMPercentValue setter, so a step outside -1000 to 100 throws
			// ArgumentException.
			AMPercentValue = EnumerationUtils.getNextStep(double.Parse(_aMPercentValue, CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
		}
		public void previousStep(){
			AMPercentValue = EnumerationUtils.getPreviousStep(double.Parse(_aMPercentValue, CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
		}
	}
}
