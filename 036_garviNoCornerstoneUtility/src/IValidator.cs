/*
 * Offers two kinds of string checks: Check methods return nothing and take a property name with
 * the input, while IsValid methods take only the input and return a bool.
 */
namespace garviNo.Cornerstone.Utility
{
    public interface IValidator
	{
		void CheckEmail(string propertyName, string email);

		/// <summary>
		/// CheckString has a max-only overload and a min-and-max overload, while IsValidString
		/// always takes both bounds.
		/// </summary>
		void CheckString(string propertyName, string input, int maxLength);

		void CheckString(string propertyName, string input, int minLength, int maxLength);

		void CheckAlphanumeric(string propertyName, string input);

		void CheckAlphanumericWithSpacing(string propertyName, string input);

		void CheckNumericOnly(string propertyName, string input);

		void CheckPhoneNumber(string propertyName, string input);

		void CheckUSZipCode(string propertyName, string input);

		bool IsValidEmail(string email);

		bool IsValidString(string input, int minLength, int maxLength);

		bool IsValidAlphanumeric(string input);

		bool IsValidAlphanumericWithSpacing(string input);

		bool IsValidNumericOnly(string input);

		/// <summary>
		/// IsValidUploadFileType takes a file extension and has no Check counterpart.
		/// </summary>
		bool IsValidUploadFileType(string ext);

        bool IsValidPhoneNumber(string phone);

        bool IsValidUSZipCode(string zip);
	}
}
