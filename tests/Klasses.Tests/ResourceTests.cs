/*
 * Checks the fixed-width field helpers of PassportConversions in both directions, the exact text
 * of their conversion errors, and that DelimitedFileReader and FixedFieldReader refuse a stream
 * opened only for writing. Each test calls static methods or constructors directly and compares
 * results or exception messages character for character.
 */
using System;
using System.IO;
using Xunit;

namespace Klasses.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void PassportConversionsReadAndWriteFields()
        {
            // With the second argument true, the last character is read as the sign, so "123-"
            // gives -123.
            Assert.Equal(-123, PassportConversions.GetInt("123-", true));
            Assert.Equal(42, PassportConversions.GetInt("0042", false));
            // The middle argument is the count of implied decimals: the digits 12345 with two
            // decimals give 123.45. The final 6 is the precision of the comparison.
            Assert.Equal(123.45, PassportConversions.GetDouble("12345+", 2, true), 6);
            Assert.Equal("00042", PassportConversions.FormatPassportField(42, '0', 5));
            Assert.Equal("ab   ", PassportConversions.FormatPassportField("ab", ' ', 5, true));
            // A value longer than the width is cut to its first characters instead of being
            // padded.
            Assert.Equal("12", PassportConversions.FormatPassportField("12345", ' ', 2));
            Assert.Equal("01250", PassportConversions.FormatDecimalForPassport(12.5, 5, 2, false));

            // With a sign, the sign takes one of the five places. 12.5 scaled by 100 is 1250,
            // which leaves four digits plus '+'. The next lines read this back and handle a
            // negative value the same way.
            string signed = PassportConversions.FormatDecimalForPassport(12.5, 5, 2, true);
            Assert.Equal("1250+", signed);
            Assert.Equal(12.5, PassportConversions.GetDouble(signed, 2, true), 6);
            Assert.Equal("0125-", PassportConversions.FormatDecimalForPassport(-1.25, 5, 2, true));
        }

        [Theory]
        [InlineData("", 0, true, "Fixed length string {0} isn't long enough to convert.")]
        [InlineData("123", 0, true, "No valid sign couldn't be found at the end of the string.")]
        [InlineData("12a4+", 2, true, "Invalid cash value {0}.")]
        public void PassportConversionErrorsCarryTheResourceMessages(string value, int decimals, bool hasSign, string message)
        {
            PassportConversionsException error = Assert.Throws<PassportConversionsException>(
                () => PassportConversions.GetDouble(value, decimals, hasSign));
            Assert.Equal(message, error.Message);
            // GetInt takes no decimals, so it is only tried on the rows with zero decimals, and it
            // must fail with the same message.
            if (decimals == 0)
            {
                Assert.Equal(message, Assert.Throws<PassportConversionsException>(
                    () => PassportConversions.GetInt(value, hasSign)).Message);
            }
        }

        [Fact]
        public void ReadersRefuseAStreamThatCannotBeRead()
        {
            // GetTempFileName creates the file, so FileMode.Open succeeds. Opening it write-only
            // gives a stream that can't be read, which both constructors must reject.
            string fileName = Path.GetTempFileName();
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Write))
                {
                    Assert.Equal("An error occured reading from the stream.",
                        Assert.Throws<DelimitedFileReaderException>(() => new DelimitedFileReader(stream, ',')).Message);
                    Assert.Equal("An error occurred reading from the stream.",
                        Assert.Throws<FixedFieldReaderException>(() => new FixedFieldReader(stream)).Message);
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
