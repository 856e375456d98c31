/*
 * Exercises the static helpers of the Klasses library with xUnit: string formatting and parsing,
 * character classes, CSV and tab lines, hashing and ciphers, hex, nullable parsing, number and
 * collection helpers, object null rules, business dates, validation, dumping and exception
 * messages. Each test calls a helper directly with literal inputs and compares the result with an
 * expected output, so the expected values record the edge-case rules. Examples are blank parts
 * being skipped and out-of-range input coming back unchanged or as a sentinel. The only shared
 * state is the NL field, and the random test seeds its generator so its draws repeat.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Xunit;

namespace Klasses.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Expected multi-line results are built with the platform newline, so the helpers are
        /// expected to join lines with Environment.NewLine rather than a fixed "\n".
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void FormatsNamesAndAddresses()
        {
            // The first name is trimmed, and a DBNull middle name is dropped without leaving a
            // double space.
            Assert.Equal("Ada Lovelace", StringRoutines.FormatName(" Ada ", DBNull.Value, "Lovelace"));
            // The null line is skipped, the nine zip digits become the 5-4 form, and two spaces
            // separate state and zip.
            Assert.Equal("Ada B. Lovelace" + NL + "Engines" + NL + "12 Square" + NL + "London, LN  12345-6789" + NL + "UK",
                StringRoutines.FormatAddress("Ada", "B.", "Lovelace", "Engines", "12 Square", null, "London", "LN", "123456789", "UK"));
            // Empty and whitespace-only parts produce no blank lines; only the four non-blank
            // values appear, each on its own line.
            Assert.Equal("Engines" + NL + "Main St" + NL + "Suite 2" + NL + "12345",
                StringRoutines.FormatAddress(null, "Engines", "Main St", "Suite 2", "", " ", "12345", ""));
            // When both numbers are present, each gets its label and they are joined by a newline.
            Assert.Equal("Phone: 555-1234" + NL + "Fax: 555-9999", StringRoutines.FormatPhone("555-1234", "555-9999"));
        }

        [Theory]
        [InlineData("phone", "5551234", "555-1234")]
        [InlineData("phone", "5551234567", "(555) 123-4567")]
        [InlineData("phone", "15551234567", "1-555-123-4567")]
        [InlineData("phone", "12345", "12345")]
        [InlineData("phone", "555-1234", "555-1234")]
        [InlineData("phone", null, "")]
        [InlineData("ssn", "123456789", "123-45-6789")]
        [InlineData("ssn", "12345678", "12345678")]
        [InlineData("zip", "123456789", "12345-6789")]
        [InlineData("zip", "12345", "12345")]
        [InlineData("phoneonly", "555-1234", "555-1234")]
        [InlineData("faxonly", "555-9999", "Fax: 555-9999")]
        public void FormatRules(string kind, string input, string expected)
        {
            // The kind column picks the helper so one table covers several formatters. The rows
            // show that phones are formatted only at exactly 7, 10 or 11 digits, and SSN and zip
            // only at 9 digits. Any other input, including an already dashed number, comes back
            // unchanged, and a null phone gives an empty string.
            switch (kind)
            {
                case "phone": Assert.Equal(expected, StringRoutines.FormatPhoneNumber(input)); break;
                case "ssn": Assert.Equal(expected, StringRoutines.FormatSocialSecurityNumber(input)); break;
                case "zip": Assert.Equal(expected, StringRoutines.FormatZipCode(input)); break;
                // A whitespace-only fax is dropped, and the phone then comes back without the
                // "Phone:" label, unlike the two-number case.
                case "phoneonly": Assert.Equal(expected, StringRoutines.FormatPhone(input, " ")); break;
                // With no phone, the fax keeps its "Fax:" label.
                default: Assert.Equal(expected, StringRoutines.FormatPhone(null, input)); break;
            }
        }

        [Fact]
        public void TextHelpers()
        {
            // A backslash is inserted before every character listed in the array.
            Assert.Equal("a\\'b\\\"c", StringRoutines.EscapeString("a'b\"c", new[] { '\'', '"' }));
            Assert.True(StringRoutines.IsNullOrEmptyString(null));
            Assert.True(StringRoutines.IsNullOrEmptyString(DBNull.Value));
            Assert.False(StringRoutines.IsNullOrEmptyString(" "));
            // The second argument trims first, so a lone space then counts as empty.
            Assert.True(StringRoutines.IsNullOrEmptyString(" ", true));
            // The third argument decides whether DBNull counts as empty; the one-argument call
            // treats it as empty.
            Assert.False(StringRoutines.IsNullOrEmptyString(DBNull.Value, false, false));
            Assert.True(StringRoutines.IsNullOrEmptyString(DBNull.Value, false, true));
            Assert.Equal("", StringRoutines.GetNonNullString(DBNull.Value));
            Assert.Equal("12", StringRoutines.GetNonNullString(12));
            Assert.Equal("a CAT and a CAT", StringRoutines.CaseInsensitiveReplace("a dog and a DOG", "dog", "CAT"));
            // Text produced by a replacement is not searched again, so a replacement that contains
            // the search term does not loop: "dog Dog" becomes two copies of "dogdog".
            Assert.Equal("dogdog dogdog", StringRoutines.CaseInsensitiveReplace("dog Dog", "dog", "dogdog"));
            Assert.Equal("****", StringRoutines.Mask("abcd", '*'));
            Assert.Equal("00012", StringRoutines.PadLeft("12", 5, '0'));
            // Input longer than the width is returned whole unless the truncate flag is set;
            // PadLeft then keeps the rightmost characters ("345") and PadRight the leftmost
            // ("123").
            Assert.Equal("12345", StringRoutines.PadLeft("12345", 3, '0'));
            Assert.Equal("345", StringRoutines.PadLeft("12345", 3, '0', true));
            Assert.Equal("12...", StringRoutines.PadRight("12", 5, '.'));
            Assert.Equal("123", StringRoutines.PadRight("12345", 3, '.', true));
            // Punctuation, space, underscore and the accented letter are all removed, leaving only
            // ASCII letters and digits.
            Assert.Equal("abc123", StringRoutines.MakeAlphanumeric("a-b c!1_2é3"));
            Assert.Null(StringRoutines.MakeAlphanumeric(null));
            Assert.Equal("a, b", StringRoutines.DaisyChain("a", "b", ", "));
            // An empty item adds neither itself nor a separator.
            Assert.Equal("a", StringRoutines.DaisyChain("a", "", ", "));
            // The StringBuilder overload appends in place, and the empty middle call leaves no
            // doubled separator.
            StringBuilder chain = new StringBuilder();
            StringRoutines.DaisyChain(chain, "x", "|");
            StringRoutines.DaisyChain(chain, "", "|");
            StringRoutines.DaisyChain(chain, "y", "|");
            Assert.Equal("x|y", chain.ToString());
            // A prefix goes at the start and after every line break, including a trailing one,
            // which leaves a dangling prefix. A lone "\r" counts as a break, and empty input stays
            // empty rather than becoming just the prefix.
            Assert.Equal("> a\n> b\n> ", StringRoutines.InsertPrefixBeforeEveryLine("a\nb\n", "> "));
            Assert.Equal("> a\r> b", StringRoutines.InsertPrefixBeforeEveryLine("a\rb", "> "));
            Assert.Equal("> a", StringRoutines.InsertPrefixBeforeEveryLine("a", "> "));
            Assert.Equal("", StringRoutines.InsertPrefixBeforeEveryLine("", "> "));
        }

        [Theory]
        [InlineData("abcdefgh", 6, "abc...")]
        [InlineData("abcdefgh", 8, "abcdefgh")]
        [InlineData("abcdefgh", 2, "..")]
        public void EtcStringCutsToMax(string value, int max, string expected)
        {
            // The result never exceeds max: "abcdefgh" at 6 keeps 3 letters plus "...", a string
            // that fits is unchanged, and at 2 even the dots are cut to "..".
            Assert.Equal(expected, StringRoutines.EtcString(value, max));
        }

        [Theory]
        [InlineData("123", true, false, true)]
        [InlineData("abcXYZ", false, true, true)]
        [InlineData("aB3", false, false, true)]
        [InlineData("", false, false, false)]
        [InlineData("-12", false, false, false)]
        public void StringCharacterClasses(string value, bool numeric, bool alpha, bool alphanumeric)
        {
            // An empty string fails every class, and a leading minus sign makes a string
            // non-numeric.
            Assert.Equal(numeric, StringRoutines.IsNumeric(value));
            Assert.Equal(alpha, StringRoutines.IsAlpha(value));
            Assert.Equal(alphanumeric, StringRoutines.IsAlphanumeric(value));
        }

        [Theory]
        [InlineData('7', true, false, false)]
        [InlineData('q', false, true, false)]
        [InlineData('Q', false, false, true)]
        [InlineData('-', false, false, false)]
        public void CharCharacterClasses(char value, bool digit, bool lower, bool upper)
        {
            Assert.Equal(digit, StringRoutines.IsDigit(value));
            Assert.Equal(lower, StringRoutines.IsLowercase(value));
            Assert.Equal(upper, StringRoutines.IsUppercase(value));
            // The char overloads of IsAlpha and IsAlphanumeric are expected to equal the union of
            // the digit, lower and upper tests.
            Assert.Equal(lower || upper, StringRoutines.IsAlpha(value));
            Assert.Equal(digit || lower || upper, StringRoutines.IsAlphanumeric(value));
        }

        [Theory]
        [InlineData("copy a.txt b.txt", new[] { "copy", "a.txt", "b.txt" })]
        [InlineData("  run  \"my file\" \"\" x ", new[] { "run", "my file", "", "x" })]
        [InlineData("a\"b c", new[] { "a\"b", "c" })]
        [InlineData("say \"open end", new[] { "say", "\"open end" })]
        public void ParseArgumentsSplitsOnBlanksOutsideQuotes(string arguments, string[] expected)
        {
            // Blanks outside quotes split arguments, and runs of blanks are collapsed. A quoted
            // span yields one argument and "" yields an empty one. A quote inside a word stays
            // literal, and an unclosed quote keeps its quote mark and the rest of the text.
            Assert.Equal(expected, StringRoutines.ParseArguments(arguments));
        }

        [Theory]
        [InlineData(0, -1, 0)]
        [InlineData(1, -1, 4)]
        [InlineData(3, -1, -1)]
        [InlineData(0, 1, 4)]
        public void GetWordStartIndexFindsWords(int skip, int start, int expected)
        {
            // The three words are separated by a space and a tab. With start -1, skip 0 gives 0,
            // skip 1 gives 4 where "two" begins, and skip 3 gives -1 because there is no fourth
            // word.
            const string text = "one two\tsix";
            const string white = " \t";
            Assert.Equal(expected, StringRoutines.GetWordStartIndex(skip, text, start, white));
            // The shorter overloads must match the full one, so each is checked only on rows where
            // its implied default holds: start -1 for the first, skip 0 for the second.
            if (start == -1)
            {
                Assert.Equal(expected, StringRoutines.GetWordStartIndex(skip, text, white));
            }
            if (skip == 0)
            {
                // For start 1, which lies inside "one", the result is 4, so a search from mid-word
                // passes over the rest of that word.
                Assert.Equal(expected, StringRoutines.GetWordStartIndex(text, start, white));
            }
            // Leading whitespace is skipped, so the first word of " x" starts at index 1.
            Assert.Equal(1, StringRoutines.GetWordStartIndex(" x", white));
        }

        [Fact]
        public void CsvAndTabLines()
        {
            // AddCsvQuotes only doubles embedded quotes; it does not wrap the value in quotes.
            Assert.Equal("a\"\"b", StringRoutines.AddCsvQuotes("a\"b"));
            // Every field is wrapped in quotes, including an empty one, and a comma inside a field
            // needs no other escaping.
            Assert.Equal("\"a\",\"b,c\",\"d\"\"e\",\"\"", StringRoutines.CreateCsvLine("a", "b,c", "d\"e", ""));
            Assert.Equal("\"a\",\"\",\"c\"", StringRoutines.StringArrayToCsvLine(new[] { "a", "", "c" }));
            // Tabs become spaces, and each "\r\n" or lone "\r" becomes one space, so "c\r\nd\re"
            // turns into "c d e". Commas and quotes pass through unchanged by default.
            Assert.Equal("a b\tc d e\tf,g\t\"h\"", StringRoutines.CreateTabDelimitedLine("a\tb", "c\r\nd\re", "f,g", "\"h\""));
            TabDelimitedFileOptions excel = new TabDelimitedFileOptions();
            // With MimicExcel, a field holding a comma or a quote is quoted with its inner quotes
            // doubled, while a plain field stays bare.
            excel.MimicExcel = true;
            Assert.Equal("plain\t\"f,g\"\t\"a\"\"b\"", StringRoutines.CreateTabDelimitedLine(excel, "plain", "f,g", "a\"b"));
        }

        [Fact]
        public void HashesAndCiphers()
        {
            // Digests come back as 32-character lowercase hex strings.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", StringRoutines.MD5(""));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", StringRoutines.MD5("abc"));
            // Only letters are rotated; punctuation and digits pass through, and applying the
            // rotation twice restores the input.
            Assert.Equal("Uryyb, Jbeyq! 123", StringRoutines.Rot13("Hello, World! 123"));
            Assert.Equal("Hello", StringRoutines.Rot13(StringRoutines.Rot13("Hello")));
            byte[] data = { 0, 1, 2, 250, 255 };
            byte[] secret = ByteRoutines.Encrypt("twelve chars", "four", data);
            // Five input bytes give eight output bytes, so the ciphertext is longer than the
            // input. Decrypt with the same two strings must still return exactly the original five
            // bytes.
            Assert.Equal(8, secret.Length);
            Assert.Equal(data, ByteRoutines.Decrypt("twelve chars", "four", secret));
        }

        [Fact]
        public void RandomCharactersAndPasswords()
        {
            // The fixed seed makes the 200 rounds of draws and the password the same on every run.
            Random random = new Random(7);
            for (int i = 0; i < 200; i++)
            {
                Assert.True(StringRoutines.IsLowercase(StringRoutines.GenerateRandomLetter(random, false)));
                Assert.True(StringRoutines.IsUppercase(StringRoutines.GenerateRandomLetter(random, true)));
                Assert.True(StringRoutines.IsDigit(StringRoutines.GenerateRandomDigit(random)));
                Assert.True(StringRoutines.IsAlphanumeric(StringRoutines.GenerateRandomAlphanumericCharacter(random)));
            }
            // In the template "aa-00", each 'a' yields a letter, each '0' a digit and '-' yields
            // nothing, so five template characters give a four-character password.
            string password = StringRoutines.GenerateRandomPassword(random, "aa-00");
            Assert.Equal(4, password.Length);
            Assert.True(StringRoutines.IsAlpha(password.Substring(0, 2)));
            Assert.True(StringRoutines.IsNumeric(password.Substring(2)));
        }

        [Fact]
        public void HexConversions()
        {
            // Digits come out lowercase, and a value outside 0-15 gives the '\0' sentinel instead
            // of throwing.
            Assert.Equal('b', NumberSystemRoutines.GetHexDigit(11));
            Assert.Equal('\0', NumberSystemRoutines.GetHexDigit(16));
            Assert.True(NumberSystemRoutines.IsHexDigit('F'));
            Assert.False(NumberSystemRoutines.IsHexDigit('g'));
            Assert.Equal(15, NumberSystemRoutines.GetHexValue('F'));
            // An invalid character maps to 0, and GetHexAsByte returns 0 if either of its digits
            // is invalid.
            Assert.Equal(0, NumberSystemRoutines.GetHexValue('x'));
            Assert.Equal(0xa5, NumberSystemRoutines.GetHexAsByte('A', '5'));
            Assert.Equal(0, NumberSystemRoutines.GetHexAsByte('A', 'z'));
            Assert.Equal("00a5ff", NumberSystemRoutines.BytesToHexString(new byte[] { 0, 0xa5, 0xff }));
            // Formatting writes two lowercase digits per byte, and parsing accepts either case. An
            // odd-length string returns null.
            Assert.Equal(new byte[] { 0, 0xa5, 0xff }, NumberSystemRoutines.HexStringToBytes("00A5ff"));
            Assert.Null(NumberSystemRoutines.HexStringToBytes("abc"));
        }

        [Theory]
        [InlineData("12", 12, "12", null, "2020-02-29")]
        [InlineData("", null, "", null, "")]
        [InlineData("x", null, "x", null, "not a date")]
        [InlineData("yes", null, "1.5", true, null)]
        [InlineData("N", null, "-2", false, null)]
        [InlineData("-1", -1, "-1", true, null)]
        [InlineData("0", 0, "0", false, null)]
        [InlineData("False", null, null, false, null)]
        public void ParseNullables(string text, int? number, string decimalText, bool? flag, string dateText)
        {
            // Boolean parsing accepts words and single letters in any case as well as numbers,
            // with "-1" true and "0" false; text like "12" gives null. The decimal expectation
            // comes from decimal.TryParse itself, so ParseNullableDecimal must agree with it,
            // including null for null input.
            Assert.Equal(number, ParsingRoutines.ParseNullableInt(text));
            Assert.Equal(flag, ParsingRoutines.ParseNullableBoolean(text));
            decimal parsed;
            Assert.Equal(decimal.TryParse(decimalText, out parsed) ? parsed : (decimal?)null,
                ParsingRoutines.ParseNullableDecimal(decimalText));
            // Only the leap-day row holds a valid date; empty, unparsable and null text all give
            // null.
            Assert.Equal(dateText == "2020-02-29" ? new DateTime(2020, 2, 29) : (DateTime?)null,
                ParsingRoutines.ParseNullableDateTime(dateText));
        }

        [Fact]
        public void NumberRoutines()
        {
            Assert.Equal(7, Klasses.NumberRoutines.Max(3, 7, -2));
            // An empty array yields int.MinValue rather than throwing.
            Assert.Equal(int.MinValue, Klasses.NumberRoutines.Max(new int[0]));
            Assert.Equal(2.5f, Klasses.NumberRoutines.Max(1f, 2.5f));
            Assert.Equal(-1.5, Klasses.NumberRoutines.Max(-3.0, -1.5));
            // Percent truncates: 1 of 3 is 33, and 999 of 1000 is 99, not 100. A zero total gives
            // 0 instead of a division error.
            Assert.Equal(33, Klasses.NumberRoutines.Percent(1, 3));
            Assert.Equal(0, Klasses.NumberRoutines.Percent(1, 0));
            Assert.Equal(99, Klasses.NumberRoutines.Percent(999L, 1000L));
            Assert.Equal(0, Klasses.NumberRoutines.Percent(5L, 0L));
            Assert.Equal(42, Klasses.NumberRoutines.ParseInt("42", 7));
            // The fallback is returned both for unparsable text and for null.
            Assert.Equal(7, Klasses.NumberRoutines.ParseInt("4x", 7));
            Assert.Equal(7, Klasses.NumberRoutines.ParseInt(null, 7));
            // The arguments 25 and 10 give 2, matching integer division. A zero second argument or
            // a negative first argument throws ArgumentOutOfRangeException.
            Assert.Equal(2, Klasses.NumberRoutines.CalculateCurrentPage(25, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => Klasses.NumberRoutines.CalculateCurrentPage(1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => Klasses.NumberRoutines.CalculateCurrentPage(-1, 10));
        }

        [Fact]
        public void CollectionRoutines()
        {
            Assert.Equal(9, Klasses.CollectionRoutines.GetHighestInt(7, 3, 9));
            Assert.Equal(-5, Klasses.CollectionRoutines.GetHighestInt(-5, -8));
            // Unlike NumberRoutines.Max, an empty argument list gives 0 here, while all-negative
            // input still returns its true maximum of -5.
            Assert.Equal(0, Klasses.CollectionRoutines.GetHighestInt());
            Assert.Equal(3, Klasses.CollectionRoutines.GetLowestInt(7, 3, 9));
            Assert.Equal(0, Klasses.CollectionRoutines.GetLowestInt());

            DataTable table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1, DBNull.Value);
            // Each column name becomes a key, and a DBNull value is stored as DBNull. A null row
            // yields an empty table.
            Hashtable row = Klasses.CollectionRoutines.DataRowToHashtable(table.Rows[0]);
            Assert.Equal(1, row["id"]);
            Assert.Equal(DBNull.Value, row["name"]);
            Assert.Empty(Klasses.CollectionRoutines.DataRowToHashtable(null));

            string[] list = { "a", " b ", "a" };
            // With the trim flag set, " b " matches "b " at index 1. Without it, "b" finds
            // nothing. A duplicate returns the first matching index.
            Assert.Equal(1, Klasses.CollectionRoutines.GetIndexOfValue(list, "b ", true));
            Assert.Equal(-1, Klasses.CollectionRoutines.GetIndexOfValue(list, "b", false));
            Assert.Equal(0, Klasses.CollectionRoutines.GetIndexOfValue(list, "a", false));
            Assert.True(Klasses.CollectionRoutines.ContainsValue(list, "a"));
            // A null search value is reported as absent.
            Assert.False(Klasses.CollectionRoutines.ContainsValue(list, null));
            Assert.True(Klasses.CollectionRoutines.ContainsValue(new[] { 'x', 'y' }, 'y'));
            Assert.False(Klasses.CollectionRoutines.ContainsValue(new char[0], 'y'));

            Hashtable hashtable = new Hashtable();
            hashtable["k1"] = "v1";
            hashtable["k2"] = "v2";
            // Hashtable order is unspecified, so the test checks only that keys and values come
            // back as aligned arrays, with each value at its key's index.
            KeysAndValues pairs = Klasses.CollectionRoutines.HashtableToObjectArrays(hashtable);
            Assert.Equal(2, pairs.GetKeys().Length);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(hashtable[pairs.GetKeys()[i]], pairs.GetValues()[i]);
            }

            // DBNull does not count as null here, only a real null does.
            Assert.True(Klasses.CollectionRoutines.AreAnyNull(1, null));
            Assert.False(Klasses.CollectionRoutines.AreAnyNull(1, DBNull.Value));
            // The result is true when at least one value is neither null nor empty.
            Assert.True(Klasses.CollectionRoutines.AreAnyNotEmptyOrNotNull(null, "", "x"));
            Assert.False(Klasses.CollectionRoutines.AreAnyNotEmptyOrNotNull(null, ""));
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData(true, true)]
        [InlineData("  ", false)]
        [InlineData(3, true)]
        [InlineData(2.5, false)]
        public void HasValueRules(object value, bool expected)
        {
            // The rows expect null, whitespace-only text and the double 2.5 to have no value,
            // while a bool and an int do. DoAnyHaveValue, given an extra empty string, follows the
            // single value.
            Assert.Equal(expected, ObjectRoutines.HasValue(value));
            Assert.Equal(expected, ObjectRoutines.DoAnyHaveValue(false, value, ""));
        }

        [Fact]
        public void ObjectRoutinesNullsAndEquality()
        {
            // DBNull counts as null by default; passing false counts only a real null.
            Assert.True(ObjectRoutines.IsNull(DBNull.Value));
            Assert.False(ObjectRoutines.IsNull(DBNull.Value, false));
            Assert.True(ObjectRoutines.IsNull(null, false));
            // Two nulls are equal, and null never equals a value in either order.
            Assert.True(ObjectRoutines.EqualsPossibleNull(null, null));
            Assert.False(ObjectRoutines.EqualsPossibleNull(null, 1));
            Assert.False(ObjectRoutines.EqualsPossibleNull(1, null));
            Assert.True(ObjectRoutines.EqualsPossibleNull("a", "a"));
            Assert.True(ObjectRoutines.HasValue(12.5m));
            Assert.False(ObjectRoutines.HasValue(DBNull.Value));
        }

        [Theory]
        [InlineData("2026-12-11", 1, "2026-12-14")]
        [InlineData("2026-12-14", 0, "2026-12-14")]
        public void AddBusinessDaysSkipsWeekends(string start, int days, string expected)
        {
            // The first row starts on a Friday, so one business day lands on the following Monday;
            // zero days returns the start unchanged.
            Assert.Equal(DateTime.Parse(expected), DateRoutines.AddBusinessDays(DateTime.Parse(start), days));
            Assert.True(DateRoutines.IsWeekDay(DateTime.Parse(expected).DayOfWeek));
            Assert.False(DateRoutines.IsWeekDay(DayOfWeek.Sunday));
        }

        [Theory]
        [InlineData("john.doe@example.com", true)]
        [InlineData("user@[192.168.0.1]", true)]
        [InlineData("no-at-sign.example.com", false)]
        [InlineData("user@example.museum", false)]
        [InlineData(null, false)]
        public void ValidateEmailRules(string address, bool valid)
        {
            // A bracketed IP literal is accepted. A missing @, the ".museum" address and null are
            // all rejected.
            Assert.Equal(valid, ValidationRoutines.ValidateEmail(address));
        }

        [Fact]
        public void ValidateMod10Rules()
        {
            // These are Luhn checks: valid numbers pass, and a changed check digit fails. Null
            // throws ArgumentNullException, while empty or non-digit input throws
            // ArgumentException.
            Assert.True(ValidationRoutines.ValidateMod10("79927398713"));
            Assert.True(ValidationRoutines.ValidateMod10("4111111111111111"));
            Assert.False(ValidationRoutines.ValidateMod10("79927398710"));
            Assert.Throws<ArgumentNullException>(() => ValidationRoutines.ValidateMod10(null));
            Assert.Throws<ArgumentException>(() => ValidationRoutines.ValidateMod10(""));
            Assert.Throws<ArgumentException>(() => ValidationRoutines.ValidateMod10("7992-7398"));
        }

        [Fact]
        public void DumpAndExceptionMessages()
        {
            // Dump writes one "Name: value\n" line per property. The IsEmpty line that Point also
            // exposes is removed, so only X and Y are compared.
            Assert.Equal("X: 3\nY: 4\n", DebuggingRoutines.Dump(new System.Drawing.Point(3, 4)).Replace("IsEmpty: False\n", ""));
            Exception error = new InvalidOperationException("outer", new ArgumentException("inner"));
            // Each message in the inner-exception chain is followed by two newlines, outermost
            // first; null gives an empty string.
            Assert.Equal("outer" + NL + NL + "inner" + NL + NL, ExceptionRoutines.GetEntireExceptionMessage(error));
            Assert.Equal("", ExceptionRoutines.GetEntireExceptionMessage(null));
        }
    }
}
