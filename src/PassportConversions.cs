using System;
using System.Text;
using System.Globalization;
using Klasses.Properties;

namespace Klasses
{
    /// <summary>
    /// Provides various routines for conversions to passport compatible
    /// field formats.
    /// </summary>
    public static class PassportConversions
    {
        /// <summary>
        /// Gets an integer representing a passport numeric string, given whether the number has a sign attached to the end.
        /// <seealso cref="GetDouble(String, int, bool)"/>
        /// </summary>
        /// <param name="value">The value to get an integer for.</param>
        /// <param name="hasSign">Whether the number has a sign attached.</param>
        /// <returns>An integer based on the passport numeric string.</returns>
        public static int GetInt(string value, bool hasSign)
        {
            if (value == null)
            {
                throw(new ArgumentNullException("value"));
            }

            int retVal = 0;
            // A signed value needs at least one character for the trailing sign; an unsigned empty
            // string passes and returns 0.
            int minLen = hasSign == false ? 0 : 1;

            if (value.Length < minLen)
            {
                throw(new PassportConversionsException(Resources.Klasses.PassportConversionsInvalidStringLength));
            }

            int sign = 1;

            // sign is at the back
            if (hasSign)
            {
                if (value[value.Length - 1] == '+')
                {
                    sign = 1;
                }
                else if (value[value.Length - 1] == '-')
                {
                    sign = -1;
                }
                else
                {
                    throw(new PassportConversionsException(Resources.Klasses.PassportConversionNoSignFound));
                }

                // The trailing sign is stripped before the digit loop, so "123-" gives -123 and
                // "-" alone gives 0.
                value = value.Substring(0, value.Length - 1);
                
            }

            for (int i = 0; i < value.Length; i++)
            {
                if (StringRoutines.IsDigit(value[i]))
                {
                    // The accumulation is checked, so a value beyond int's range throws
                    // OverflowException rather than wrapping.
                    retVal = checked(retVal * 10 + (value[i] - '0'));
                }
                else
                {
                    throw(new PassportConversionsException(Resources.Klasses.PassportConversionInvalidNumber));
                }
            }

            retVal = retVal * sign;
            return retVal;
        }

        /// <summary>
        /// Gets a double representing a passport numeric string, given the position of the decimal and whether the number has a sign.
        /// </summary>
        /// <param name="value">The value to get an double for.</param>
        /// <param name="decimalLength">The length of the decimal portion of the numeric string.</param>
        /// <param name="hasSign">Whether the number has a sign attached.</param>
        /// <returns>A double based on the passport numeric string.</returns>
        public static double GetDouble(string value, int decimalLength, bool hasSign)
        {
            if (value == null)
            {
                throw(new ArgumentNullException("value"));
            }

            double retVal = 0.0;

            double multiplier = 1.0;
            for (int i = 0; i < decimalLength; i++)
            {
                multiplier /= 10;
            }

            // The field must be long enough to hold every implied decimal digit. For example, with
            // decimalLength 2, "12345+" reads as 123.45.
            int minLen = decimalLength + (hasSign == false ? 0 : 1);
            if (value.Length < minLen)
            {
                throw(new PassportConversionsException(Resources.Klasses.PassportConversionsInvalidStringLength));
            }

            double sign = 1.0;

            // sign is at the back
            if (hasSign)
            {
                if (value[value.Length - 1] == '+')
                {
                    sign = 1.0;
                }
                else if (value[value.Length - 1] == '-')
                {
                    sign = -1.0;
                }
                else
                {
                    throw(new PassportConversionsException(Resources.Klasses.PassportConversionNoSignFound));
                }

                value = value.Substring(0, value.Length - 1);
                
            }

            for (int i = 0; i < value.Length; i++)
            {
                if (StringRoutines.IsDigit(value[i]))
                {
                    retVal *= 10;
                    // Each digit is scaled by the multiplier and the running total is multiplied
                    // by 10, so the implied decimal point lands decimalLength digits from the
                    // right: "12345" with 2 decimals gives 123.45, subject to double rounding.
                    retVal += (value[i] - '0') * multiplier;
                }
                else
                {
                    throw(new PassportConversionsException(Resources.Klasses.PassportConversionInvalidNumber));
                }
            }

            retVal = retVal * sign;
            return retVal;
        }

        /// <summary>
        /// Formats the given field to the specified length hopefully compatible with the
        /// passport format.  This will left-pad the contained field to the specific length.
        /// </summary>
        /// <param name="field">The field to create a string based off of.</param>
        /// <param name="paddingCharacter">The character to pad the string with.</param>
        /// <param name="fieldLength">The field length to constrict the string to.</param>
        /// <returns>A passport compatible field string.</returns>
        public static string FormatPassportField(object field, 
            char paddingCharacter, int fieldLength)
        {
            return FormatPassportField(field, paddingCharacter, fieldLength, false);
        }

        /// <summary>
        /// Formats the given field to the specified length hopefully compatible with the
        /// passport format.  This will pad the contained field to the specific length.
        /// </summary>
        /// <param name="field">The field to create a string based off of.</param>
        /// <param name="paddingCharacter">The character to pad the string with.</param>
        /// <param name="fieldLength">The field length to constrict the string to.</param>
        /// <param name="leftAlign">Whether to align the string to the left or the right.</param>
        /// <returns>A passport compatible field string.</returns>
        public static string FormatPassportField(object field, 
            char paddingCharacter, int fieldLength, bool leftAlign)
        {
            if (field == null)
            {
                throw(new ArgumentNullException("field"));
            }

            string value = field.ToString();

            // An over-long value is cut from the right, keeping its leading characters, so a long
            // number loses its low-order digits rather than its high-order ones.
            if (value.Length > fieldLength)
            {
                value = value.Substring(0, fieldLength);
            }

            if (leftAlign)
            {
                value = value.PadRight(fieldLength, paddingCharacter);
            }
            else
            {
                value = value.PadLeft(fieldLength, paddingCharacter);
            }

            return value;
        }


        /// <summary>
        /// Formats the given field to the specified number of decimals for passport format.
        /// </summary>
        /// <remarks>
        /// This function is as convert to passport format, and will execute a ToString()
        /// function if not given a floating point.  Normal rounding does apply to the
        /// conversion.
        /// </remarks>
        /// <param name="value">The value to convert.</param>
        /// <param name="totalLength">The length of the entire field for the output.</param>
        /// <param name="decimals">The number of decimal places to represent the field in.</param>
        /// <param name="showSign">Whether to show the sign at the end of the field or not.</param>
        /// <returns>A passport compatible string representation of the field.</returns>
        public static string FormatDecimalForPassport(
            object value, int totalLength, int decimals, bool showSign)
        {
            string retVal = "";

            if (showSign)
            {
                StringBuilder sb = new StringBuilder();

                // The trailing sign takes one of totalLength's characters, so with totalLength 5
                // and decimals 2 the format is "00.00" and the section format gives "12.50+" for
                // 12.5.
                for (int i = 0; i < (totalLength - decimals - 1); i++)
                {
                    sb.Append("0");
                }
                
                if (decimals > 0)
                {
                    sb.Append(".");
                    for (int i = 0; i < decimals; i++)
                    {
                        sb.Append("0");
                    }
                }

                string format = sb.ToString();
                // The dot is removed to leave an implied decimal, so "12.50+" becomes "1250+".
                retVal = PassportConversions.FormatPassportField(
                    string.Format(
                    CultureInfo.InvariantCulture.NumberFormat, 
                    "{0:" + format + "+;" + format + "-;" + format + "+}", 
                    value).Replace(".", ""), '0', totalLength);
            }
            else
            {
                retVal = PassportConversions.FormatPassportField(
                    string.Format(
                    CultureInfo.InvariantCulture.NumberFormat, 
                    "{0:F" + decimals.ToString(CultureInfo.InvariantCulture.NumberFormat) + "}", 
                    value).Replace(".", ""), '0', totalLength);
            }

            return retVal;
        }
    }
}
