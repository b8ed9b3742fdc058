/*
 * Checks user input such as phone numbers, email addresses, string lengths, character sets, ZIP
 * codes and numeric answers, mostly with regular expressions. Most IsValid methods return false on
 * null input and swallow exceptions as false. Each Check method wraps one of them and throws
 * ArgumentException on failure. ValidationResult gathers messages per field name and renders them
 * as an HTML list or as newline-separated text. ValidationException carries such a result and uses
 * that text as its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using System.Resources;
using System.Globalization;

namespace garviNo.Cornerstone.Utility
{
    public class Validator : IValidator
    {

        public Validator()
        {
        }
        public bool IsValidPhoneNumber(string phone)
        {
            bool valid = false;
            // Accepts ten digits written as "(123) 456-7890", "(123)4567890", "123-456-7890", "123
            // 456 7890" or "1234567890". A null phone stays false.
            try
            {
                // ^\(\d{3}\) ?\d{3}( |-)?\d{4}|^\d{3}( |-)?\d{3}( |-)?\d{4}
                Regex regPhone = new System.Text.RegularExpressions.Regex(@"^\(\d{3}\) ?\d{3}( |-)?\d{4}|^\d{3}( |-)?\d{3}( |-)?\d{4}");
                if (phone != null)
                {
                    valid = regPhone.IsMatch(phone);
                }
            }
            catch (Exception) { }
            return valid;
        }

        public bool IsValidEmail(string email)
        {
            if (email != null && email.Trim() != string.Empty)
            {
                email = email.Trim();
            }

            bool valid = false;
            try
            {
                //email \188\185 ^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$
                Regex regEmail = new System.Text.RegularExpressions.Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
                if (email != null)
                {
                    valid = regEmail.IsMatch(email);
                }
            }
            catch (Exception) { }
            return valid;
        }

        public bool IsValidString(string input, int minLength, int maxLength)
        {
            bool valid = false;

            try
            {
                // Lengths are measured after trimming, and null or empty input fails even when
                // minLength is 0: "  ab  " with bounds 2 and 3 passes.
                if (!string.IsNullOrEmpty(input) &&
                    input.Trim().Length >= minLength &&
                    input.Trim().Length <= maxLength)
                {
                    valid = true;
                }
            }
            catch (Exception) { }

            return valid;
        }
        public bool IsValidString(string input, int maxLength)
        {
            bool valid = false;
            try
            {
                // Unlike the range overload, this one lets an empty string pass. Only null, or a
                // trimmed length above maxLength, fails.
                if (input != null &&
                    input.Trim().Length <= maxLength)
                {
                    valid = true;
                }
            }
            catch (Exception) { }
            return valid;
        }
        public bool IsValidAlphanumeric(string input)
        {
            bool valid = false;
            // The pattern matches any character outside A-Z, a-z and 0-9, so a single such
            // character fails the input. An empty string passes, and non-ASCII letters such as 'é'
            // fail.
            Regex regAlphanum = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z0-9]");

            try
            {
                if (input != null)
                {
                    valid = !regAlphanum.IsMatch(input);
                }
            }
            catch (Exception) { }

            return valid;
        }
        public bool IsValidAlphanumericWithSpacing(string input)
        {
            bool valid = false;
            // Inside the brackets the quotes and the space are literal, so apostrophes and spaces
            // are allowed too: "O'Neil 2" passes, but "O-Neil" fails.
            Regex regAlphanum = new System.Text.RegularExpressions.Regex(@"[^0-9a-zA-Z' ']");

            try
            {
                if (input != null)
                {
                    valid = !regAlphanum.IsMatch(input);
                }
            }
            catch (Exception) { }

            return valid;
        }
        public bool IsValidNumericOnly(string input)
        {
            bool valid = false;
            // Matches an optional leading plus followed by any number of digits: "+42" passes and
            // "-42" and "4.2" fail, while "" and "+" both pass.
            Regex regNumericOnly = new Regex(@"^[+]?\d*$");

            try
            {
                if (input != null)
                {
                    valid = regNumericOnly.IsMatch(input);
                }
            }
            catch (Exception) { }

            return valid;
        }

        /// <summary>
        /// Returns either {Valid} alone or one or both of TooLong and Invalid. A 13-character
        /// answer made only of allowed characters gives {TooLong}, and "12a" gives {Invalid}.
        /// </summary>
        public static ISet<NumericAnswerValidationResult> ValidateNumericAnswer(string answer, bool gradeFormat)
        {
            ISet<NumericAnswerValidationResult> result = new HashSet<NumericAnswerValidationResult>();
            bool containsValidChars = false;
            if (string.IsNullOrEmpty(answer))
            {
                // blank is valid... useful for when an item is initially created
                result.Add(NumericAnswerValidationResult.Valid);
            }
            else
            {
                if (answer.Length > 12)
                {
                    result.Add(NumericAnswerValidationResult.TooLong);
                }

                if (gradeFormat)
                {
                    // Grade format also allows a space and skips the numeric parse, so "1 1/2"
                    // counts as valid characters here.
                    containsValidChars = answer.All(c => "1234567890-,.'/ ".Contains(c)) ;
                }
                else
                {
                    // Outside grade format the answer must also parse as a number in the current
                    // UI culture, so "1/2" has only allowed characters but is still Invalid.
                    containsValidChars = answer.All(c => "1234567890-,.'/".Contains(c)) && Validator.ValidNumericEntry(answer);
                }
                
                // Valid replaces the set only when the length is at most 12, so a too-long answer
                // made of allowed characters keeps TooLong alone.
                if (containsValidChars)
                {
                    if (answer.Length <= 12)
                    {
                        result.Clear();
                        result.Add(NumericAnswerValidationResult.Valid);
                    }
                }
                else
                {
                    result.Add(NumericAnswerValidationResult.Invalid);
                }
            }
            Console.WriteLine("valid: " + containsValidChars);
            return result;
        }

        public static Boolean ValidNumericEntry(string entry)
        {
            Boolean isValid = true;
            try
            {
                // Double.Equals treats two NaN values as equal, unlike ==, so this comparison does
                // detect the NaN that ConvertStringToDouble returns for unparsable input.
                if (ConvertStringToDouble(entry).Equals(Double.NaN))
                {
                    isValid = false;
                }
            }
            catch (Exception)
            {
                isValid = false;
            }
            return isValid;
        }

        public static Double ConvertStringToDouble(string stringValue)
        {
            Double result = double.NaN;
            if (stringValue != null)
            {
                // All spaces are removed first, so "1 234" reads as 1234. Parsing follows
                // CurrentUICulture: under en-US, "1,234.5" gives 1234.5. Null or blank input, or
                // any parse failure, leaves NaN.
                stringValue = stringValue.Replace(" ", "");
                CultureInfo culture = CultureInfo.CurrentUICulture;

                if (!stringValue.Trim().Equals(string.Empty))
                {
                    try
                    {
                        result = Double.Parse(stringValue, culture);
                    }
                    catch (Exception)
                    { }
                }
            }
            return result;
        }

        public bool IsValidUploadFileType(string ext)
        {
            bool valid = false;
            List<string> invalidExtentions = new List<string> { ".exe", ".dll", ".bat",
                ".cmd", ".com", ".scr", ".pif", ".msi", ".msp", ".cpl", ".hta", ".jar",
                ".vbs", ".vbe", ".jse", ".wsf", ".wsh", ".ps1", ".psm1", ".sh" };
            // Only the extensions in this list are rejected, compared case-insensitively. The value
            // must include the dot, so "exe" passes.
            valid = !invalidExtentions.Contains(ext, StringComparer.OrdinalIgnoreCase);
            return valid;
        }

        /// <summary>
        /// Validates a US Zip Code in the form of ##### or #####-####
        /// </summary>
        public bool IsValidUSZipCode(string zip)
        {
            bool valid = false;
            // Requires five digits, optionally followed by a hyphen and four more: "12345" and
            // "12345-6789" pass, but "12345 6789" fails.
            Regex regUSZip = new Regex(@"^\d{5}(-\d{4})?$");

            try
            {
                if (zip != null)
                {
                    valid = regUSZip.IsMatch(zip);
                }
            }
            catch (Exception) { }

            return valid;
        }

        /// <summary>
        /// Each Check method below turns a false result from the matching IsValid method into an
        /// ArgumentException.
        /// </summary>
        public void CheckEmail(string propertyName, string email)
        {
            if (!IsValidEmail(email))
            {
                throw new ArgumentException("Invalid email address");
            }
        }

        public void CheckString(string propertyName, string input, int minLength, int maxLength)
        {
            if (!IsValidString(input, minLength, maxLength))
            {
                throw new ArgumentException("Must be between " + minLength + " and " + maxLength + " characters", propertyName);
            }
        }

        public void CheckString(string propertyName, string input, int maxLength)
        {
            if (!IsValidString(input, maxLength))
            {
                throw new ArgumentException("Must be at most " + maxLength + " characters", propertyName);
            }
        }

        public void CheckAlphanumeric(string propertyName, string input)
        {
            if (!IsValidAlphanumeric(input))
            {
                throw new ArgumentException("Must be letters and numbers only.", propertyName);
            }
        }

        public void CheckAlphanumericWithSpacing(string propertyName, string input)
        {
            if (!IsValidAlphanumericWithSpacing(input))
            {
                throw new ArgumentException("Must be letters and numbers only.", propertyName);
            }
        }
        public void CheckNumericOnly(string propertyName, string input)
        {
            if (!IsValidNumericOnly(input))
            {
                throw new ArgumentException("Must be numbers only.", propertyName);
            }
        }
        public void CheckPhoneNumber(string propertyName, string input)
        {
            if (!IsValidPhoneNumber(input))
            {
                throw new ArgumentException("Invalid phone number.", propertyName);
            }
        }

        public void CheckUSZipCode(string propertyName, string input)
        {
            if (!IsValidUSZipCode(input))
            {
                throw new ArgumentException("Invalid US zip code.", propertyName);
            }
        }

        /// <summary>
        /// The underlying values are 0, 1 and 2, in declared order.
        /// </summary>
        public enum NumericAnswerValidationResult : int
        {
            TooLong,
            Invalid,
            Valid,
        }
    }

    public class ValidationException : Exception
    {
        private ValidationResult result;
        /// <summary>
        /// The exception message is the result's newline-separated text, one line per error.
        /// </summary>
        public ValidationException(ValidationResult result) : base(result.NewLineSeparatedString) { this.result = result; }
        public ValidationException(string message) : base(message) {
            // A plain message is stored as a single error under the empty field name, so
            // NewLineSeparatedString returns it with no heading.
            result = new ValidationResult();
            result.AddError(string.Empty, message);
        }
        public ValidationException(ValidationResult result, Exception innerEx) : base(result.NewLineSeparatedString, innerEx) { this.result = result; }
        public ValidationResult ValidationResult { get { return result; } }
    }

    public class ValidationResult
    {
        /// <summary>
        /// Maps each field name to its messages, kept in the order they were added.
        /// </summary>
        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        public ValidationResult()
        {
        }

        public Dictionary<string, List<string>> Errors { get { return errors; } }

        /// <summary>
        /// Appends this result's errors to targetResult through AddError, so messages for a field
        /// that target already holds go after its existing ones.
        /// </summary>
        public void CopyInto(ValidationResult targetResult)
        {
            foreach (string fieldName in Errors.Keys)
            {
                foreach (string errorMesage in Errors[fieldName])
                {
                    targetResult.AddError(fieldName, errorMesage);
                }
            }

        }

        public void AddError(string fieldName, string errorMessage)
        {
            List<string> errorList = null;
            // Repeated calls for one field append to the same list. The assignment below stores a
            // new list the first time a field is seen.
            if (errors.ContainsKey(fieldName))
            {
                errorList = errors[fieldName];
            }
            else
            {
                errorList = new List<string>();
            }
            errorList.Add(errorMessage);
            errors[fieldName] = errorList;
        }

        public string SuccessMessage { get; set; }
        public string ErrorMessageHeader { get; set; }
        public string FormattedHtmlString
        {
            get
            {
                string formattedString;
                if (errors.Count > 0)
                {
                    // The HTML lists only the messages, not the field names: header "Fix:" with
                    // the single error "is required" gives "Fix:<ul><li>is required</li></ul>".
                    // With no errors the success message is returned instead, which may be null.
                    formattedString = ErrorMessageHeader + "<ul>";
                    foreach (string fieldName in Errors.Keys)
                    {
                        foreach (string errorMesage in Errors[fieldName])
                        {
                            formattedString += "<li>" + errorMesage + "</li>";
                        }
                    }
                    formattedString += "</ul>";
                }
                else
                {
                    formattedString = SuccessMessage;
                }
                return formattedString;
            }
        }

        public string NewLineSeparatedString
        {
            get
            {
                string formattedString = string.Empty;
                if (errors.Count > 0)
                {
                    foreach (string fieldName in Errors.Keys)
                    {
                        foreach (string errorMesage in Errors[fieldName])
                        {
                            string heading = fieldName;
                            if (heading.Length > 0) {
                                heading += " ";
                            }
                            // A non-empty field name becomes a heading followed by a space. Field
                            // "Name" with "is required" adds "Name is required" and a newline,
                            // while the empty field name adds the message alone.
                            formattedString += heading + errorMesage + Environment.NewLine;
                        }
                    }
                }
                return formattedString;
            }
        }

        public bool HasErrors
        {
            get
            {
                return errors.Count > 0;
            }
        }
    }
}
