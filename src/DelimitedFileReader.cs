using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.Serialization;

using Klasses.Resources;

namespace Klasses
{
    /// <summary>
    /// Class for reading one line at a time of a delimited file.
    /// </summary>
    public class DelimitedFileReader : IDisposable
    {
        /// <summary>
        /// The default delimiting character. Tab character.
        /// </summary>
        public const char DefaultDelimiter = '\t';

        #region Class private variables
        private StreamReader _reader;
        private char _delimiter;
        #endregion

        #region Class public properties
        /// <summary>
        /// Gets or sets the delimiter character.
        /// </summary>
        public char Delimiter
        {
            get
            {
                return _delimiter;
            }

            set
            {
                _delimiter = value;
            }
        }
        #endregion

        #region Class construction and destruction        
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="stream">The stream to read.</param>
        /// <param name="delimiter">The delimiter character.</param>
        /// <exception cref="System.ArgumentNullException">Stream is
        /// null.</exception>
        /// <exception cref="Klasses.DelimitedFileReaderException">Unable to
        /// read the stream.</exception>
        public DelimitedFileReader(Stream stream,
            char delimiter)
            : this(stream, null, delimiter)
        {
        }


        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="stream">The stream to read.</param>
        /// <param name="enc">The encoding of the stream.</param>
        /// <param name="delimiter">The delimiter character.</param>
        /// <exception cref="System.ArgumentNullException">Stream is
        /// null.</exception>
        /// <exception cref="Klasses.DelimitedFileReaderException">Unable to
        /// read the stream.</exception>
        public DelimitedFileReader(Stream stream, Encoding enc,
            char delimiter)
        {
            _delimiter = delimiter;

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (!stream.CanRead)
            {
                throw new DelimitedFileReaderException(
                    Klasses.Resources.Klasses.DelimitedFileReaderCantReadStream);
            }

            // Without an explicit encoding the StreamReader uses its default of UTF-8 with byte
            // order mark detection.
            _reader = (enc == null) ?
                new StreamReader(stream) :
                new StreamReader(stream, enc);
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="fileName">The file to read.</param>
        /// <param name="delimiter">The delimiter character.</param>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The specified file could not be found.</exception>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <c>fileName</c> is null or an empty string.</exception>
        public DelimitedFileReader(string fileName, char delimiter)
            : this(fileName, (Encoding)null, delimiter)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="fileName">The file to read.</param>
        /// <param name="enc">The encoding of the file.</param>
        /// <param name="delimiter">The delimiter character.</param>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The specified file could not be found.</exception>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <c>fileName</c> is null or an empty string.</exception>
        public DelimitedFileReader(string fileName, Encoding enc,
            char delimiter)
            : this(new FileStream(fileName, FileMode.Open, FileAccess.Read), enc, delimiter)
        {
        }
        #endregion
        
        #region Class public methods
        /// <summary>
        /// Retrieves a delimited line from the stream, and splits the line into
        /// an array of strings.
        /// </summary>
        /// <returns>Separated strings of the line.</returns>
        public string[] GetDelimitedLine()
        {
            // Returns null at end of stream and an empty array for an empty line, so callers can
            // tell the two apart.
            string data = _reader.ReadLine();
            
            if (data == null)
            {
                return null;
            }
            if (data.Length == 0)
            {
                return new string[] { };
            }
            
            ArrayList arrayList = new ArrayList();
            ParseDelimitedFields(arrayList, data, _delimiter);

            return (string[])arrayList.ToArray(typeof(string));
        }
        
        /// <summary>
        /// Splits a delimited string into an array of strings.
        /// </summary>
        /// <param name="data">The data to split.</param>
        /// <param name="delimiter">The character denoting the field delimiter.</param>
        /// <returns>Separated strings.</returns>
        public static string[] GetDelimitedLine(string data, char delimiter)
        {
            if (data == null)
            {
                return null;
            }
            if (data.Length == 0)
            {
                return new string[] { };
            }

            ArrayList arrayList = new ArrayList();
            ParseDelimitedFields(arrayList, data, delimiter);

            return (string[])arrayList.ToArray(typeof(string));
        }
        
        private static void ParseDelimitedFields(ArrayList result,
            String data, char delimiter)
        {
            // The position starts at -1 so the first field begins at index 0.
            int startSeparatorPosition = -1;
            // A trailing delimiter yields a final empty field; for example "a\tb\t" gives "a",
            // "b", "".
            while (startSeparatorPosition < data.Length)
            {
                result.Add(ParseDelimitedField(data,
                    ref startSeparatorPosition, delimiter));
            }            
        }
        
        private static string ParseDelimitedField(string data,
            ref int startSeparatorPosition,
            char delimiter)
        {
            // Being on the last character means the line ends with a delimiter, so an empty field
            // is returned and parsing stops.
            if (startSeparatorPosition == data.Length - 1)
            {
                startSeparatorPosition++;
                return String.Empty;
            }

            int fieldBegin = startSeparatorPosition + 1;
            // No quoting is handled; every delimiter character splits a field.
            int fieldEnd = data.IndexOf(delimiter, fieldBegin);

            if (fieldEnd == -1)
            {
                startSeparatorPosition = data.Length;
                return data.Substring(fieldBegin);
            }
            else
            {
                startSeparatorPosition = fieldEnd;
                return data.Substring(fieldBegin, fieldEnd - fieldBegin);
            }
        }
        #endregion
        
        #region Class Dispose methods
        /// <summary>
        /// Disposes instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {                
                if (_reader != null)
                {
                    _reader.Dispose();
                    _reader = null;
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Represents an exception that occurs while using a <see
    /// cref="Klasses.DelimitedFileReader"/> instance.
    /// </summary>
    [Serializable]
    public class DelimitedFileReaderException : Exception
    {
        #region Class construction and destruction
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public DelimitedFileReaderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public DelimitedFileReaderException()
            : base()
        {
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public DelimitedFileReaderException(string message,
            Exception innerException)
            : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        protected DelimitedFileReaderException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
