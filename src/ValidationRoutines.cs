using System;
using System.Text.RegularExpressions;

using System.Net.Mail;

namespace Klasses
{
    /// <summary>
    /// Provides the validation routines needed when asking for data
    /// from users.
    /// </summary>
    public static class ValidationRoutines
    {
        /// <summary>
        /// The regular expression that email will be validated against.
        /// </summary>
        public const String EmailRegularExpression =
            @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
            @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
            @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

        /// <summary>
        /// Validates an email address using a regular expression.
        /// </summary>
        /// <param name="value">The email address to validate.</param>
        /// <returns>Whether or not the email address is valid.</returns>
        public static bool ValidateEmail(String value)
        {
            bool retVal = false;

            if (value != null)
            {
                // The pattern allows only a 2 to 4 letter top-level domain or a bracketed numeric
                // address, so longer TLDs fail; a null address returns false instead of throwing.
                Regex rx = new Regex(EmailRegularExpression);
                retVal = rx.IsMatch(value);
            }

            return retVal;
        }

        /// <summary>
        /// Checks the supplied numeric string against the mod10 algorithm.  This was developed with the use
        /// of credit card numbers in mind, but could be used for any validation of the mod10 number algorithm.
        /// </summary>
        /// <param name="value">The value to validate with the mod10 algorithm.</param>
        /// <returns>Whether or not the value passed in validates agains the mod10 algorithm.</returns>
        public static bool ValidateMod10(String value)
        {
            if (value == null)
            {
                throw(new ArgumentNullException("value"));
            }

            if (value.Length == 0)
            {
                throw(new ArgumentException("value parameter is empty.", "value"));
            }

            // The numeric check runs before the loop because decimal.Parse would throw
            // FormatException on any non-digit.
            if (!StringRoutines.IsNumeric(value))
            {
                throw(new ArgumentException("value parameter must be numeric.", "value"));
            }

            decimal sum = 0;
            bool even = false;

            // Digits are walked from the right, doubling every second one. For example, in
            // "79927398713" the doubled 7 becomes 14 and then 14-9=5, and the total of 70 is
            // divisible by 10, so it passes.
            for (int i = value.Length - 1; i >= 0; i--)
            {
                if (even)
                {
                    decimal temp = decimal.Parse(value.Substring(i, 1)) * 2;
                    
                    if (temp > 9)
                    {
                        temp = temp - 9;
                    }

                    sum += temp;
                }
                else
                {
                    sum += decimal.Parse(value.Substring(i, 1));
                }

                even = !even;
            }

            return ((sum % 10) == 0);
        }
    }
} 
