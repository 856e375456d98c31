using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace Klasses
{
	/// <summary>
	/// Provides a general encapsulation of string manipulation routines.
	/// </summary>
	public static class StringRoutines
	{
		/// <summary>
		/// Escapes certain characters within the specified string.
		/// </summary>
		/// <param name="value">A string that needs certain characters escaped.</param>
		/// <param name="charactersToEscape">An array of characters to escape
		/// within the specified string that need escaping.</param>
		/// <returns>The escaped string.</returns>
		public static string EscapeString(string value, char[] charactersToEscape)
		{
			// A backslash is put in front of each listed character. The list must not be null, and
			// existing backslashes are escaped only when they are in the list.
			StringBuilder escapedString = new StringBuilder();

			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			for (int i = 0; i < value.Length; i++)
			{
				//
				// Escape value appropriately.
				//
				if (CollectionRoutines.ContainsValue(charactersToEscape, value[i]))
				{
					escapedString.Append('\\');
				}

				//
				// Blast char value into output stream.
				//
				escapedString.Append(value[i]);
			}

			return escapedString.ToString();
		}

		/// <summary>
		/// Determines whether or not the specified value is a null or empty string.
		/// </summary>
		/// <param name="value">The value to be tested</param>
		/// <returns>True if the specified string is null or empty; otherwise false.
		/// </returns>
		public static bool IsNullOrEmptyString(object value)
		{
			// By default whitespace is not trimmed, and DBNull counts as empty.
			return IsNullOrEmptyString(value, false, true);
		}

		/// <summary>
		/// Determines whether or not the specified value is a null or empty string.
		/// </summary>
		/// <param name="value">The value to be tested</param>
		/// <param name="trim">True if the value should be trimmed before
		/// determining whether or not the value is an empty string; false otherwise.
		/// </param>
		/// <returns>True if the specified string is null or empty; otherwise false.
		/// </returns>
		public static bool IsNullOrEmptyString(object value, bool trim)
		{
			return IsNullOrEmptyString(value, trim, true);
		}

		/// <summary>
		/// Determines whether or not the specified value is a null or empty string.
		/// </summary>
		/// <param name="value">The value to be tested</param>
		/// <param name="trim">True if the value should be trimmed before
		/// determining whether or not the value is an empty string; false otherwise.
		/// </param>
		/// <param name="dbNullIsNull">True if a SQL DBNull value
		/// should be treated the same as a null reference; false if a SQL DBNull
		/// value should result in the return a false value.</param>
		/// <returns>True if the specified string is null or empty; otherwise false.
		/// </returns>
		public static bool IsNullOrEmptyString(object value, bool trim, bool dbNullIsNull)
		{
			//
			// Determine whether the check indicates whether 
			// true for null or empty.
			//
			bool nullOrEmptyTemp = false;

			if (value != null)
			{
				//
				// Determine whether to treat a DBNull as a null.
				//
				if (Convert.IsDBNull(value))
				{
					//
					// Indicate a null value, or not.
					//
					nullOrEmptyTemp = dbNullIsNull;
				}
				else if (trim)
				{
					//
					// Trim the string before evaluation.
					//
					nullOrEmptyTemp = value.ToString().Trim().Length == 0;
				}
				else
				{
					//
					// Evaluate the string without trimming.
					//
					nullOrEmptyTemp = value.ToString().Length == 0;
				}
			}
			else
			{
				//
				// Since the value is null, then this a null or empty string.
				//
				nullOrEmptyTemp = true;
			}

			return nullOrEmptyTemp;
		}

		/// <summary>
		/// Converts a nullable object into a non-null string.
		/// </summary>
		/// <param name="value">A potentially null object</param>
		/// <returns>Returns the string representation of the specified
		/// value.  If the specified value is a null reference, then
		/// string.Empty is returned.</returns>
		public static string GetNonNullString(object value)
		{
			string nullString = string.Empty;

			// DBNull is treated the same as null, so database values give an empty string.
			if (value != null && !Convert.IsDBNull(value))
			{
				nullString = value.ToString();
			}

			return nullString;
		}

		/// <summary>
		/// Formats a person's name.
		/// </summary>
		public static string FormatName(object first, object middle, object last)
		{
			string name = string.Empty;

			//
			// Build name.
			//
			name += StringRoutines.GetNonNullString(first).Trim();

			if (StringRoutines.GetNonNullString(middle).Trim().Length > 0)
			{
				if (name.Length > 0)
				{
					name += " ";
				}

				name += StringRoutines.GetNonNullString(middle).Trim();
			}

			if (StringRoutines.GetNonNullString(last).Trim().Length > 0)
			{
				// Because parts are trimmed first, name.Length and name.Trim().Length agree here.
				if (name.Trim().Length > 0)
				{
					name += " ";
				}

				name += StringRoutines.GetNonNullString(last).Trim();
			}

			return name;
		}

		/// <summary>
		/// Formats an address.
		/// </summary>
		/// <param name="first">First name of the addressee</param>
		/// <param name="middle">Middle initial of the addressee</param>
		/// <param name="last">Last name of the addressee</param>
		/// <param name="company">Company of the addressee</param>
		/// <param name="street1">First line of street of the addressee</param>
		/// <param name="street2">Second line of street of the addressee</param>
		/// <param name="city">City of the addressee</param>
		/// <param name="state">State of the addressee</param>
		/// <param name="zip">Zip of the addressee</param>
		/// <param name="country">Country of the addressee</param>
		/// <returns>The formatted name given the specified parameters.</returns>
		public static string FormatAddress(object first, object middle,
			object last, object company, object street1, object street2,
			object city, object state, object zip, object country)
		{
			// The person's name is joined into one string, which becomes the attention line.
			return StringRoutines.FormatAddress(
				StringRoutines.FormatName(first, middle, last),
				company, street1, street2, city, state, zip, country);
		}

		/// <summary>
		/// Formats an address.
		/// </summary>
		public static string FormatAddress(object attn, object company,
			object street1, object street2, object city, object state,
			object zip, object country)
		{
			// The lines run in order: attention, company, street1, street2, then city/state/zip
			// and country. Blank parts are skipped with no empty lines left behind.
			string addy = string.Empty;

			//
			// Build attn line.
			//
			if (StringRoutines.GetNonNullString(attn).Trim().Length > 0)
			{
				addy += StringRoutines.GetNonNullString(attn).Trim();
			}

			//
			// Build company line.
			//
			if (StringRoutines.GetNonNullString(company).Trim().Length > 0)
			{
				if (addy.Length > 0) { addy += Environment.NewLine; }
				addy += StringRoutines.GetNonNullString(company).Trim();
			}

			//
			// Build street line.
			//
			if (StringRoutines.GetNonNullString(street1).Trim().Length > 0)
			{
				if (addy.Length > 0) { addy += Environment.NewLine; }
				addy += StringRoutines.GetNonNullString(street1).Trim();
			}

			if (StringRoutines.GetNonNullString(street2).Trim().Length > 0)
			{
				if (addy.Length > 0) { addy += Environment.NewLine; }
				addy += StringRoutines.GetNonNullString(street2).Trim();
			}

			//
			// Build city, state, zip line.
			//
			string citystatezip = string.Empty;
			if (StringRoutines.GetNonNullString(city).Trim().Length > 0)
			{
				citystatezip += StringRoutines.GetNonNullString(city).Trim();
			}

			if (StringRoutines.GetNonNullString(state).Trim().Length > 0)
			{
				if (citystatezip.Length > 0) { citystatezip += ", "; }
				citystatezip += StringRoutines.GetNonNullString(state).Trim();
			}

			if (StringRoutines.GetNonNullString(zip).Trim().Length > 0)
			{
				// Two spaces separate the state from the zip, for example "Springfield, IL
				// 62701".
				if (citystatezip.Length > 0) { citystatezip += "  "; }
				citystatezip += StringRoutines.FormatZipCode(
					StringRoutines.GetNonNullString(zip).Trim());
			}

			if (citystatezip.Length > 0)
			{
				if (addy.Length > 0) { addy += Environment.NewLine; }
				addy += citystatezip;
			}

			//
			// Build country 
			//
			if (StringRoutines.GetNonNullString(country).Trim().Length > 0)
			{
				if (addy.Length > 0) { addy += Environment.NewLine; }
				addy += StringRoutines.GetNonNullString(country).Trim();
			}

			return addy;
		}

		/// <summary>
		/// Formats a phone and fax number
		/// </summary>
		public static string FormatPhone(string phone, string fax)
		{
			string phoney = string.Empty;

			//
			// Build phone portion.
			//
			if (phone != null && phone.Trim().Length > 0)
			{
				// The "Phone: " label appears only when a fax is also present, so a phone number
				// on its own is left unlabelled.
				if (fax != null && fax.Trim().Length > 0)
				{
					phoney += "Phone: ";
				}
				phoney += phone.Trim();
			}

			//
			// Build fax portion.
			//
			if (fax != null && fax.Trim().Length > 0)
			{
				if (phoney.Length > 0) { phoney += Environment.NewLine; }
				phoney += "Fax: " + fax.Trim();
			}
			return phoney;
		}

		/// <summary>
		/// Formats a phone number appropriately for USA/Canada.
		/// </summary>
		public static string FormatPhoneNumber(string phone)
		{
			string phoneString = string.Empty;

			if (phone != null)
			{
				phoneString = phone;

				// Only digit-only input is reformatted; any other value is returned as given.
				if (StringRoutines.IsNumeric(phone))
				{
					// 7 digits give "555-1234", 10 give "(555) 123-4567", and 11 give
					// "1-555-123-4567". Other lengths pass through unchanged.
					if (phone.Length == 7)
					{
						phoneString = phone.Substring(0, 3) + "-" +
							phone.Substring(3, 4);
					}
					else if (phone.Length == 10)
					{
						phoneString = "(" + phone.Substring(0, 3) + ") " +
							phone.Substring(3, 3) + "-" + phone.Substring(6, 4);
					}
					else if (phone.Length == 11)
					{
						phoneString = phone.Substring(0, 1) + "-" +
							phone.Substring(1, 3) + "-" + phone.Substring(4, 3) +
							"-" + phone.Substring(7, 4);
					}
				}
			}

			return phoneString;
		}

		/// <summary>
		/// Formats a social security number.
		/// </summary>
		public static string FormatSocialSecurityNumber(string socialSecurityNumber)
		{
			string ssnString = string.Empty;

			if (socialSecurityNumber != null)
			{
				ssnString = socialSecurityNumber;

				if (StringRoutines.IsNumeric(socialSecurityNumber) &&
					socialSecurityNumber.Length == 9)
				{
					// "123456789" becomes "123-45-6789".
					ssnString = socialSecurityNumber.Substring(0, 3) + "-" +
						socialSecurityNumber.Substring(3, 2) + "-" +
						socialSecurityNumber.Substring(5, 4);
				}
			}

			return ssnString;
		}

		/// <summary>
		/// Formats a zip code.
		/// </summary>
		public static string FormatZipCode(string zipCode)
		{
			string zipCodeString = string.Empty;

			if (zipCode != null)
			{
				zipCodeString = zipCode;

				// Nine digits become ZIP+4: "123456789" becomes "12345-6789". Five-digit codes are
				// returned unchanged.
				if (StringRoutines.IsNumeric(zipCode) && zipCode.Length == 9)
				{
					zipCodeString = zipCode.Substring(0, 5) + "-" +
						zipCode.Substring(5, 4);
				}
			}

			return zipCodeString;
		}

		public static string CaseInsensitiveReplace(string value,
			string oldText, string newText)
		{
			//
			// Validate parameters.
			//
			if (newText == null)
			{
				throw new ArgumentNullException("newText");
			}

			if (oldText == null)
			{
				throw new ArgumentNullException("oldText");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			string retVal = value;
			int idx = 0;
			int afterNewTextIdx = 0;

			//
			// Attempt to find oldText using case-insensitivity.
			//
			do
			{
				// The search starts after the last inserted text, so replacement text that
				// contains oldText is not replaced again.
				idx = retVal.ToUpper(CultureInfo.CurrentCulture).IndexOf(
					oldText.ToUpper(CultureInfo.CurrentCulture),
					afterNewTextIdx);
				if (idx >= 0)
				{
					//
					// Remove the old text.
					//
					retVal = retVal.Remove(idx, oldText.Length);

					//
					// Insert the new text.
					//
					retVal = retVal.Insert(idx, newText);

					//
					// Set the new starting point after the inserted text.
					//
					afterNewTextIdx = idx + newText.Length;
				}
			} while (idx >= 0 && afterNewTextIdx < retVal.Length);

			return retVal;
		}

		/// <summary>
		/// Appends an etc to a string, making sure to not exceed some upper bound
		/// for the returned string.
		/// </summary>
		public static string EtcString(string value, int max)
		{
			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//
			// Evaluate state.
			//
			string result = string.Empty;

			// A value that already fits is returned as is. Otherwise the result is exactly max
			// characters long, with "..." at the end.
			if (max >= value.Length)
			{
				result = value;
			}
			else
			{
				if (max <= 3)
				{
					// When max is 3 or less, only part of the ellipsis is returned. For max 2 that
					// is "..". A negative max makes Substring throw.
					result = "...";
					result = result.Substring(0, max);
				}
				else
				{
					// For "abcdefgh" with max 6, the result is "abc...".
					result = value.Substring(0, max - 3);
					result += "...";
				}
			}

			return result;
		}

		/// <summary>
		/// This method makes a string composed of the specified mask character.
		/// </summary>
		/// <param name="textToMask">A string used as the basis for a length and masking
		/// string to be created.</param>
		/// <param name="maskCharacter">The character used as the masking agent.</param>
		/// <returns>A string of repeating mask characters of exactly the length of
		/// the specified string of text to be masked.</returns>
		public static string Mask(string textToMask, char maskCharacter)
		{
			//
			// Validate parameters.
			//
			if (textToMask == null)
			{
				throw new ArgumentNullException("textToMask");
			}

			//
			// Build result.
			//
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < textToMask.Length; i++)
			{
				result.Append(maskCharacter);
			}

			//
			// Return result.
			//
			return result.ToString();
		}

		/// <summary>
		/// Creates an MD5 hash of the specified value,
		/// </summary>
		/// <param name="value">A string for which an MD5 hash needs to be generated.
		/// </param>
		/// <returns>The MD5 hash of the specified value.</returns>
		public static string MD5(string value)
		{
			//
			// Convert the string into a UTF-8-encoded byte array.
			//
			UTF8Encoding utf8 = new UTF8Encoding();
			byte[] bytes;

			//
			// Process the bytes.
			//
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// The text is hashed as its UTF-8 bytes, so non-ASCII characters give the same hash on
			// every platform.
			bytes = md5.ComputeHash(utf8.GetBytes(value));

			//
			// Convert the bytes into a hex string.
			//
			return NumberSystemRoutines.BytesToHexString(bytes);
		}

		/// <summary>
		/// Encrypt a string.
		/// </summary>
		/// <param name="key">Encryption key</param>
		/// <param name="vector">Encryption vector</param>
		/// <param name="value">String to be encrypted.</param>
		/// <returns>The result of applying the encryption algorithm on
		/// the specified value.</returns>
		public static string Encrypt(string key, string vector, string value)
		{
			// The key and vector are UTF-16 encoded, so each character becomes two bytes. A
			// 12-character key gives the 24 bytes TripleDES needs, and a 4-character vector gives
			// 8 bytes.
			UnicodeEncoding ue = new UnicodeEncoding();
			byte[] input = ue.GetBytes(value);
			byte[] encryptionKey = ue.GetBytes(key);
			byte[] encryptionVector = ue.GetBytes(vector);

			MemoryStream newMemoryStream = new MemoryStream();
			TripleDESCryptoServiceProvider provider =
				new TripleDESCryptoServiceProvider();
			ICryptoTransform cryptoTransform =
				provider.CreateEncryptor(encryptionKey, encryptionVector);
			CryptoStream cryptoStream = new CryptoStream(newMemoryStream,
				cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(input, 0, input.Length);
			// FlushFinalBlock writes the padded last block. Without it, the output would be cut
			// short.
			cryptoStream.FlushFinalBlock();
			// The ciphertext is returned as Base64 so it can be held in text fields. Decrypt
			// reverses this step.
			return NumberSystemRoutines.BytesToBase64String(newMemoryStream.ToArray());
		}

		/// <summary>
		/// Decrypts a string.
		/// </summary>
		/// <param name="key">The key to use in decryption</param>
		/// <param name="vector">The vector to use in decryption.</param>
		/// <param name="value">The string to be decrypted.</param>
		/// <returns>The result of applying the decryption algorithm on the specified
		/// value.</returns>
		public static string Decrypt(string key, string vector, string value)
		{
			UnicodeEncoding ue = new UnicodeEncoding();
			byte[] input = NumberSystemRoutines.Base64StringToBytes(value);
			// The key and vector must be encoded exactly as they were in Encrypt, or decryption
			// fails or returns garbage.
			byte[] encryptionKey = ue.GetBytes(key);
			byte[] encryptionVector = ue.GetBytes(vector);

			MemoryStream newMemoryStream = new MemoryStream();
			TripleDESCryptoServiceProvider provider =
				new TripleDESCryptoServiceProvider();
			ICryptoTransform cryptoTransform =
				provider.CreateDecryptor(encryptionKey, encryptionVector);
			CryptoStream cryptoStream = new CryptoStream(newMemoryStream,
				cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(input, 0, input.Length);
			cryptoStream.FlushFinalBlock();
			byte[] output = newMemoryStream.ToArray();
			// The plaintext is decoded as UTF-16, matching how Encrypt encoded it.
			return ue.GetString(output);
		}

		/// <summary>
		/// Encrypts the specified value using rot13 encryption algorithm.
		/// </summary>
		/// <param name="value">String to encrypt</param>
		/// <returns>Encrypted string</returns>
		public static string Rot13(string value)
		{
			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//
			// Build new output.
			//
			StringBuilder newValue = new StringBuilder();

			//
			// Rotate charactes between a and z around 13 characters.
			//
			for (int idx = 0; idx < value.Length; idx++)
			{
				// Only ASCII letters are rotated; every other character passes through. Applying
				// the method twice restores the input.
				if (value[idx] >= 'a' && value[idx] <= 'm')
				{
					newValue.Append((char)(value[idx] + 13));
				}
				else if (value[idx] >= 'n' && value[idx] <= 'z')
				{
					newValue.Append((char)(value[idx] - 13));
				}
				else if (value[idx] >= 'A' && value[idx] <= 'M')
				{
					newValue.Append((char)(value[idx] + 13));
				}
				else if (value[idx] >= 'N' && value[idx] <= 'Z')
				{
					newValue.Append((char)(value[idx] - 13));
				}
				else
				{
					newValue.Append(value[idx]);
				}
			}

			return newValue.ToString();
		}

		/// <summary>
		/// Doubles every double quote within the specified string.
		/// </summary>
		/// <param name="value">The string to add the quotes.</param>
		/// <returns>The specified string with doubled double quotes.
		/// </returns>
		public static string AddCsvQuotes(string value)
		{
			//
			// Validate state.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//
			// Append double quotes when appropriate.
			//
			StringBuilder newValue = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				// Each double quote is written twice, so a"b becomes a""b, the usual CSV escape
				// inside a quoted field.
				if (value[i] == '\"')
				{
					newValue.Append("\"");
				}
				newValue.Append(value[i]);
			}

			//
			// Return results.
			//
			return newValue.ToString();
		}

		/// <summary>
		/// Generates a csv line from the specified fields.
		/// </summary>
		/// <param name="fields">The fields to use in generating the
		/// csv line.</param>
		/// <returns>The csv line generated from the specified input.
		/// </returns>
		public static string CreateCsvLine(params string[] fields)
		{
			if (fields == null)
			{
				throw new ArgumentNullException("fields");
			}

			//
			// Create the new line.
			//
			StringBuilder newLine = new StringBuilder();
			bool first = true;
			foreach (string field in fields)
			{
				if (!first)
				{
					newLine.Append(",");
				}
				// Every field is quoted whether it needs it or not. A null field throws inside
				// AddCsvQuotes.
				newLine.Append("\"" + StringRoutines.AddCsvQuotes(field) + "\"");
				first = false;
			}

			//
			// Return results.
			//
			return newLine.ToString();
		}

		/// <summary>
		/// Generates a tab delimited line from the specified fields.
		/// </summary>
		/// <param name="fields">The fields to use in generating the
		/// tab delimited line.</param>
		/// <returns>The tab delimited line generated from the specified input.
		/// </returns>
		public static string CreateTabDelimitedLine(params string[] fields)
		{
			return CreateTabDelimitedLine(null, fields);
		}

		/// <summary>
		/// Generates a tab delimited line from the specified fields.
		/// </summary>
		/// <param name="options">Options for altering the format of the output</param>
		/// <param name="fields">The fields to use in generating the
		/// tab delimited line.</param>
		/// <returns>The tab delimited line generated from the specified input.
		/// </returns>
		public static string CreateTabDelimitedLine(
			TabDelimitedFileOptions options, params string[] fields)
		{
			if (fields == null)
			{
				throw new ArgumentNullException("fields");
			}

			//
			// Create the new line.
			//
			StringBuilder newLine = new StringBuilder();
			bool first = true;
			foreach (string field in fields)
			{
				if (!first)
				{
					newLine.Append("\t");
				}

				// Tabs and every kind of line break become spaces, so one record stays on one line
				// with a fixed field count. A null field throws here.
				string workingCopy = field.Replace('\t', ' ');
				workingCopy = workingCopy.Replace("\r\n", " ");
				workingCopy = workingCopy.Replace("\r", " ");
				workingCopy = workingCopy.Replace("\n", " ");

				//
				// Mimick excel's oddness?
				//
				if (options != null && options.MimicExcel)
				{
						// A field with a quote is wrapped and its quotes are doubled. A field with
						// only a comma is just wrapped, so a"b becomes "a""b".
						if (workingCopy.Contains("\""))
						{
							workingCopy = @"""" + workingCopy.Replace(@"""",
								@"""""") + @"""";
						}
						else if (workingCopy.Contains(","))
						{
							workingCopy = @"""" + workingCopy + @"""";
						}
				}

				newLine.Append(workingCopy);
				first = false;
			}

			//
			// Return results.
			//
			return newLine.ToString();
		}

		public static string StringArrayToCsvLine(string[] stringArray)
		{
			//
			// Validate state.
			//
			if (stringArray == null)
			{
				throw new ArgumentNullException("stringArray");
			}

			//
			// Get ready for output.
			//
			StringBuilder daisyChain = new StringBuilder();

			//
			// Iterate each item in string array.
			//
			foreach (string item in stringArray)
			{
				// DaisyChain skips empty links, but every item here is at least "" because of the
				// quotes, so the field count is kept.
				StringRoutines.DaisyChain(daisyChain,
					"\"" + StringRoutines.AddCsvQuotes(item) + "\"", ",");
			}

			return daisyChain.ToString();
		}

		/// <summary>
		/// Pads the left of the specified string with the
		/// specified characters until the specified text length
		/// is met.
		/// </summary>
		/// <param name="value">A string to pad.</param>
		/// <param name="textLength">The final length of padded
		/// text.</param>
		/// <param name="paddingCharacter">The character used
		/// for padding.</param>
		/// <returns>The padded string.</returns>
		public static string PadLeft(string value, int textLength,
			char paddingCharacter)
		{
			return StringRoutines.PadLeft(value, textLength,
				paddingCharacter, false);
		}

		/// <summary>
		/// Pads the left of the specified string with the
		/// specified characters until the specified text length
		/// is met.
		/// </summary>
		/// <param name="value">A string to pad.</param>
		/// <param name="textLength">The final length of padded
		/// text.</param>
		/// <param name="paddingCharacter">The character used
		/// for padding.</param>
		/// <param name="forceLength">True to return a string
		/// exactly the number of characters specified; false
		/// allows text length to be greater than the length
		/// specified by the textLength parameter.</param>
		/// <returns>The padded string.</returns>
		public static string PadLeft(string value, int textLength,
			char paddingCharacter, bool forceLength)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//
			// Chop the number of characters if required.
			//
			if (forceLength && value.Length > textLength)
			{
				// With forceLength set, characters are removed from the left, so the rightmost
				// textLength characters are kept. "12345" with length 3 gives "345".
				value = value.Remove(0, value.Length - textLength);
			}
				
			while (value.Length < textLength)
			{
				value = paddingCharacter + value;
			}

			return value;
		}

		/// <summary>
		/// Pads the right of the specified string with the
		/// specified characters until the specified text length
		/// is met.
		/// </summary>
		/// <param name="value">A string to pad.</param>
		/// <param name="textLength">The final length of padded
		/// text.</param>
		/// <param name="paddingCharacter">The character used
		/// for padding.</param>
		/// <returns>The padded string.</returns>
		public static string PadRight(string value, int textLength,
			char paddingCharacter)
		{
			return StringRoutines.PadRight(value, textLength,
				paddingCharacter, false);
		}

		/// <summary>
		/// Pads the right of the specified string with the
		/// specified characters until the specified text length
		/// is met.
		/// </summary>
		/// <param name="value">A string to pad.</param>
		/// <param name="textLength">The final length of padded
		/// text.</param>
		/// <param name="paddingCharacter">The character used
		/// for padding.</param>
		/// <param name="forceLength">True to return a string
		/// exactly the number of characters specified; false
		/// allows text length to be greater than the length
		/// specified by the textLength parameter.</param>
		/// <returns>The padded string.</returns>
		public static string PadRight(string value, int textLength,
			char paddingCharacter, bool forceLength)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//
			// Chop the number of characters if required.
			//
			if (forceLength && value.Length > textLength)
			{
				// With forceLength set, the string is cut on the right, so the leftmost textLength
				// characters are kept.
				value = value.Substring(0, textLength);
			}
				
			while (value.Length < textLength)
			{
				value = value + paddingCharacter;
			}

			return value;
		}

		/// <summary>
		/// An expensive method that determines if a character is
		/// a digit.
		/// </summary>
		/// <param name="value">The character to evaluate</param>
		/// <returns>True if the specified value is a digit from
		/// 0 to 9; otherwise false.</returns>
		public static bool IsDigit(char value)
		{
			// Only the ASCII digits 0 through 9 are accepted; other Unicode digits are rejected.
			return (value >= '0' && value <= '9');
		}

		/// <summary>
		/// An expensive method that determines if a string is
		/// numeric.
		/// </summary>
		/// <param name="value">The string to evaluate</param>
		/// <returns>True if the specified string is numeric,
		/// false otherwise.</returns>
		public static bool IsNumeric(string value)
		{
			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// An empty string is not numeric. Signs, decimal points and spaces also give false.
			bool validTest = (value.Length > 0);

			//
			// Iterate characters.
			//
			for (int i = 0; i < value.Length && validTest == true; i++)
			{
				if (IsDigit(value[i]) == false)
				{
					validTest = false;
				}
			}

			return validTest;
		}

		/// <summary>
		/// Determines whether a character is a lower-case value.
		/// </summary>
		/// <param name="value">A character to evaluate</param>
		/// <returns>True if the specified value is
		/// a lowercase not accented character (a - z).</returns>
		public static bool IsLowercase(char value)
		{
			return (value >= 'a' && value <= 'z');
		}

		/// <summary>
		/// Determines whether a character is a upper-case value.
		/// </summary>
		/// <param name="value">A character to evaluate</param>
		/// <returns>True if the specified value is
		/// an uppercase not accented character (A - Z).</returns>
		public static bool IsUppercase(char value)
		{
			return (value >= 'A' && value <= 'Z');
		}

		/// <summary>
		/// Determines whether a character is a non-accented
		/// character.
		/// </summary>
		/// <param name="value">The character to evaluate</param>
		/// <returns>True if the specified value is a not
		/// an accented character; false otherwise.</returns>
		public static bool IsAlpha(char value)
		{
			return StringRoutines.IsLowercase(value) ||
				StringRoutines.IsUppercase(value);
		}

		/// <summary>
		/// Determines if a string is exclusively comprised of
		/// alphabetic characters (A - Z and a - z).
		/// </summary>
		/// <param name="value">The string to evaluate</param>
		/// <returns>True if the string is exclusively alpha;
		/// otherwise false.</returns>
		public static bool IsAlpha(string value)
		{
			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			bool validTest = (value.Length > 0);

			//
			// Iterate characters.
			//
			for (int i = 0; i < value.Length && validTest == true; i++)
			{
				if (IsAlpha(value[i]) == false)
				{
					validTest = false;
				}
			}

			return validTest;
		}

		/// <summary>
		/// Determines whether a character is a non-accented
		/// alphanumeric value.
		/// </summary>
		/// <param name="value">The character to evaluate</param>
		/// <returns>True if the specified value is a non-accented
		/// alphanumeric character; false otherwise.</returns>
		public static bool IsAlphanumeric(char value)
		{
			return StringRoutines.IsAlpha(value) ||
				StringRoutines.IsDigit(value);
		}

		/// <summary>
		/// Determines if a string is exclusively comprised of
		/// alphanumeric characters (A - Z, a - z, and 0 - 9).
		/// </summary>
		/// <param name="value">The string to evaluate</param>
		/// <returns>True if the string is exclusively alphanumeric;
		/// otherwise false.</returns>
		public static bool IsAlphanumeric(string value)
		{
			//
			// Validate parameters.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			bool validTest = (value.Length > 0);

			//
			// Iterate characters.
			//
			for (int i = 0; i < value.Length && validTest == true; i++)
			{
				if (IsAlphanumeric(value[i]) == false)
				{
					validTest = false;
				}
			}

			return validTest;
		}

		/// <summary>
		/// Parses a large string of arguments into a pseudo-command line
		/// array of strings.
		/// </summary>
		/// <param name="arguments">The arguments to parse</param>
		/// <returns>An array of strings representing the arguments specified.</returns>
		public static string[] ParseArguments(string arguments)
		{
			List<string> stringCollection = new List<string>();
			int i = 0;
			bool inQuote = false;
			bool inString = false;
			int startString = 0;

			// The arguments string must not be null. Spaces split arguments unless they are inside
			// double quotes, and the quotes are removed from quoted arguments.
			for (; i < arguments.Length; i++)
			{
				if (arguments[i] == ' ')
				{
					if (inString && !inQuote)
					{
						//
						// Found end of this argument.
						//
						inString = false;
						stringCollection.Add(arguments.Substring(startString, i - startString));
					}
				}
				else if (arguments[i] == '\"')
				{
					// A quote inside an unquoted word is ignored and kept, so a"b stays one
					// argument: a"b.
					if (inString && inQuote)
					{
						//
						// Found the close quote of the concatenated string.
						//
						inString = inQuote = false;
						// The opening quote sits at startString, so the text between the two
						// quotes is taken. An empty pair "" gives an empty argument.
						stringCollection.Add(arguments.Substring(startString + 1, i - startString - 1));
					}

					else if (!inString)
					{
						//
						// We reached the start of a concatenated string.
						//
						inQuote = true;
						inString = true;
						startString = i;
					}

				}
				else if (!inString)
				{
					//
					// We are starting a new string.
					//
					inString = true;
					inQuote = false;
					startString = i;
				}
			}

			// An unfinished word is added at the end. For an unclosed quote, the leading quote is
			// kept in the text.
			if (inString)
			{
				//
				// Add the stage string we were processing.
				//
				inString = false;
				stringCollection.Add(arguments.Substring(startString, i - startString));
			}

			return stringCollection.ToArray();
		}

		/// <summary>
		/// Concatenates the specified strings with some delimiter placed between the first
		/// string and the added string.
		/// </summary>
		/// <param name="startedDaisyChain">The daisy chain already started to be added to.</param>
		/// <param name="daisy">A non-empty link in the daisy chain to be added.</param>
		/// <param name="chain">A chain between daisy links.</param>
		public static void DaisyChain(StringBuilder startedDaisyChain,
			string daisy, string chain)
		{
			//
			// Validate parameters.
			//
			if (chain == null)
			{
				throw new ArgumentNullException("chain");
			}

			if (daisy == null)
			{
				throw new ArgumentNullException("daisy");
			}

			if (startedDaisyChain == null)
			{
				throw new ArgumentNullException("startedDaisyChain");
			}

			//
			// Append chain and link to chain.
			//
			if (daisy.Length > 0)
			{
				if (startedDaisyChain.Length > 0)
				{
					startedDaisyChain.Append(chain);
				}
				startedDaisyChain.Append(daisy);
			}
		}

		/// <summary>
		/// Concatenates the specified strings with some delimiter placed between the first
		/// string and the added string.
		/// </summary>
		/// <param name="startedDaisyChain">The daisy chain already started to be added to.</param>
		/// <param name="daisy">A non-empty link in the daisy chain to be added.</param>
		/// <param name="chain">A chain between daisy links.</param>
		/// <returns>An appropriately daisy-chained string.</returns>
		public static string DaisyChain(string startedDaisyChain,
			string daisy, string chain)
		{
			//
			// Validate parameters.
			//
			if (chain == null)
			{
				throw new ArgumentNullException("chain");
			}

			if (daisy == null)
			{
				throw new ArgumentNullException("daisy");
			}

			if (startedDaisyChain == null)
			{
				throw new ArgumentNullException("startedDaisyChain");
			}

			string workingDaisy = startedDaisyChain;
			if (daisy.Length > 0)
			{
				if (workingDaisy.Length > 0)
				{
					workingDaisy += chain;
				}

				//
				// Append chain and link to chain.
				//
				workingDaisy += daisy;
			}
			return workingDaisy;
		}

		/// <summary>
		/// Determines the start of a word within a string of values.
		/// </summary>
		public static int GetWordStartIndex(int wordSkipCount,
			string value, string whiteCharacters)
		{
			// A start of -1 lets the first word begin at index 0.
			return GetWordStartIndex(wordSkipCount, value, -1, whiteCharacters);
		}

		/// <summary>
		/// Determines the start of a word within a string of values.
		/// </summary>
		public static int GetWordStartIndex(int wordSkipCount, string value,
			int start, string whiteCharacters)
		{
			int idx = start;
			// With wordSkipCount 0 the first word start is returned, and with 1 the second. The
			// result is -1 if there are fewer words.
			while (wordSkipCount >= 0)
			{
				idx = StringRoutines.GetWordStartIndex(value, idx,
					whiteCharacters);
				if (idx < 0)
				{
					break;
				}
				wordSkipCount--;
			}
			return idx;
		}

		/// <summary>
		/// Determines the start of a word within a string of values.
		/// </summary>
		public static int GetWordStartIndex(string value,
			string whiteCharacters)
		{
			return GetWordStartIndex(value, -1, whiteCharacters);
		}

		/// <summary>
		/// Determines the start of a word within a string of values.
		/// </summary>
		public static int GetWordStartIndex(string value, int start,
			string whiteCharacters)
		{
			//
			// Validate parameters.
			//
			if (whiteCharacters == null)
			{
				throw new ArgumentNullException("whiteCharacters");
			}

			//
			// Initialize.
			//
			int wordIndex = -1;

			//
			// Determine the start of the word.
			//
			if (value != null && value.Length > 0 &&
				value.Length > start)
			{
				//
				// Find the index of the beginning of the next word.
				//
				int i = start + 1;
				// When start is inside a word, the rest of that word is skipped first, so the
				// search moves on to the following word. When start is -1, a word at index 0 is
				// found.
				bool skippingWhite = (start < 0) ? false : true;
				for (; wordIndex < 0 && i < value.Length; i++)
				{
					// whiteCharacters is a set of single characters; each character of value is
					// checked against it.
					if (whiteCharacters.Contains(value.Substring(i, 1)))
					{
						//
						// Skip the whitespace when applicable.
						//
						if (skippingWhite)
						{
							//
							// The current word has ended; the next word
							// follows this whitespace.
							//
							skippingWhite = false;
						}
					}
					else if (!skippingWhite)
					{
						wordIndex = i;
					}
				}
			}

			return wordIndex;
		}

		/// <summary>
		/// Generates a random letter.
		/// </summary>
		/// <param name="random">Random number generator.</param>
		/// <param name="makeUppercase">True to make the generated character an
		/// uppercase letter.</param>
		/// <returns>A randomly generated character.</returns>
		public static char GenerateRandomLetter(Random random, bool makeUppercase)
		{
			if (random == null)
			{
				throw new ArgumentNullException("random");
			}

			char random_char = '\0';
			if (makeUppercase)
			{
				random_char =
					Convert.ToChar(Convert.ToInt32(
						System.Math.Floor(26 * random.NextDouble() + 65)));
			}
			else
			{
				random_char =
					Convert.ToChar(Convert.ToInt32(
						System.Math.Floor(26 * random.NextDouble() + 97)));
			}
			return random_char;
		}

		/// <summary>
		/// Generates a random digit.
		/// </summary>
		/// <param name="random">Random number generator.</param>
		/// <returns>A randomly generated character.</returns>
		public static char GenerateRandomDigit(Random random)
		{
			if (random == null)
			{
				throw new ArgumentNullException("random");
			}

			char random_char = Convert.ToChar(
				Convert.ToInt32(System.Math.Floor(
					10 * random.NextDouble() + 48)));
			return random_char;
		}

		/// <summary>
		/// Generates a random alphanumerical character.
		/// </summary>
		/// <param name="random">Random number generator.</param>
		/// <returns>A randomly generated character.</returns>
		public static char GenerateRandomAlphanumericCharacter(Random random)
		{
			if (random == null)
			{
				throw new ArgumentNullException("random");
			}

			char random_char = '\0';
			int random_int = Convert.ToInt32(
				System.Math.Floor(62 * random.NextDouble()));
			// Values 0 to 9 map to '0' to '9', 10 to 35 map to 'A' to 'Z' (offset 55), and 36 to
			// 61 map to 'a' to 'z' (offset 61).
			if (random_int < 10)
			{
				random_char = Convert.ToChar(random_int + 48);
			}
			else if (random_int < 36)
			{
				random_char = Convert.ToChar(random_int + 55);
			}
			else
			{
				random_char = Convert.ToChar(random_int + 61);
			}

			return random_char;
		}

		/// <summary>
		/// Creates a random password following the specified format, in which
		/// 'a' stands for a lowercase letter and '0' for a digit.
		/// </summary>
		public static string GenerateRandomPassword(Random random,
			string passwordFormat)
		{
			//
			// Validate parameters.
			//
			if (random == null)
			{
				throw new ArgumentNullException("random");
			}

			if (passwordFormat == null)
			{
				throw new ArgumentNullException("passwordFormat");
			}

			//
			// Create new password.
			//
			StringBuilder newPassword = new StringBuilder();
			for (int i = 0; i < passwordFormat.Length; i++)
			{
				// Characters in the format other than 'a' or '0' are dropped, so "aa-00" gives a
				// four-character password.
				if (passwordFormat[i] == 'a')
				{
					newPassword.Append(GenerateRandomLetter(random, false));
				}
				else if (passwordFormat[i] == '0')
				{
					newPassword.Append(GenerateRandomDigit(random));
				}
			}
			return newPassword.ToString();
		}

		/// <summary>
		/// Removes all the characters that are non- alphanumeric from a string.
		/// </summary>
		/// <param name="value">A string to process.</param>
		/// <returns>An alphanumerical only string.</returns>
		public static string MakeAlphanumeric(string value)
		{
			if (value != null)
			{
				int i = 0;
				while (i < value.Length)
				{
					if (!StringRoutines.IsAlphanumeric(value[i]))
					{
						// Nothing is advanced after a removal, so the next character moves into
						// position i and is checked in turn. A null input is returned as null.
						value = value.Remove(i, 1);
					}
					else
					{
						i++;
					}
				}
			}
			return value;
		}

		public static string InsertPrefixBeforeEveryLine(string value,
			string prefix)
		{
			string result = value;
			if (!string.IsNullOrEmpty(value))
			{
				//
				// Determine the line delimiter.
				//
				string lineDelimiter = string.Empty;
				// CRLF is checked before a lone CR or LF, so a Windows line break is not split
				// into two lines. Only one kind of delimiter is used for the whole string.
				if (value.Contains(Environment.NewLine))
				{
					lineDelimiter = Environment.NewLine;
				}
				else if (value.Contains("\r"))
				{
					lineDelimiter = "\r";
				}
				else if (value.Contains("\n"))
				{
					lineDelimiter = "\n";
				}
				else
				{
					//
					// Simply prefix the string.
					//
					result = prefix + value;
				}

				if (lineDelimiter.Length > 0)
				{
					//
					// Split the lines into an array so that they can be iterated.
					//
					string[] lines = value.Split(
						new string[] { lineDelimiter }, StringSplitOptions.None);

					//
					// Append the prefix to each line, and then append the line
					// as well.
					//
					StringBuilder working = new StringBuilder();
					bool first = true;
					// Empty lines are kept and still get the prefix, so a trailing newline leaves
					// a final line holding only the prefix.
					foreach (string currentLine in lines)
					{
						if (first)
						{
							first = false;
						}
						else
						{
							working.Append(lineDelimiter);
						}
						working.Append(prefix);
						working.Append(currentLine);
						result = working.ToString();
					}
				}
			}

			return result;
		}
	}
}
