/*
 * Reads a text stream line by line and cuts each line into fields of given character widths. The
 * fields come back as a string array, as a hashtable keyed by field name, or as a
 * FixedFieldLineData that also keeps the raw line. Each Read method consumes one line from the
 * single StreamReader the instance owns, while the Get methods cut a line the caller supplies.
 * Array results go through ParseFixedFields, which honours ForceNumberOfFields; hashtable results
 * go through the static parseFixedFields, which does not.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace Klasses
{
    public class FixedFieldReader : IDisposable
    {
        private StreamReader _reader;
        /// <summary>
        /// When true, array results hold one entry per field length: a last field cut short keeps
        /// the characters that are left, and missing fields become empty strings.
        /// </summary>
        private bool _forceNumberOfFields;

        #region Properties

        public bool ForceNumberOfFields
        {
            get { return _forceNumberOfFields; }
            set { _forceNumberOfFields = value; }
        }

        #endregion

        public FixedFieldReader(System.IO.Stream stream)
            : this(stream, null)
        {
            // empty body
        }



        /// <summary>
        /// Without an encoding, the StreamReader detects a byte order mark and otherwise reads
        /// UTF-8. The reader takes the stream over, so disposing this object closes it.
        /// </summary>
        public FixedFieldReader(Stream stream, Encoding enc)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (!stream.CanRead)
            {
                throw new FixedFieldReaderException(Resources.Klasses.FixedFieldReaderCouldNotReadStream);
            }

            if (enc != null)
            {
                _reader = new StreamReader(stream, enc);
            }
            else
            {
                _reader = new StreamReader(stream);
            }
        }


        public FixedFieldReader(string fileName)
            : this(fileName, null)
        {
            // empty body
        }

        /// <summary>
        /// Opens the file for reading only; an error opening it is thrown by FileStream before any
        /// check in the stream constructor runs.
        /// </summary>
        public FixedFieldReader(string fileName, Encoding enc)
            : this(new FileStream(fileName, FileMode.Open, FileAccess.Read), enc)
        {
            // empty body
        }




        /// <summary>
        /// At end of stream the result has a null Line and no fields array, so HasFields is false;
        /// an empty line gives an empty array.
        /// </summary>
        public FixedFieldLineData ReadFixedFieldLineData(int[] fieldLengths)
        {
            FixedFieldLineData result = new FixedFieldLineData();
            string readLine = _reader.ReadLine();
            if (readLine != null)
            {
                result.Line = readLine;
                if (readLine.Length == 0)
                {
                    result.SetFieldsArray(new string[0]);
                }
                else
                {
                    ArrayList fields = new ArrayList();
                    ParseFixedFields(fields, readLine, fieldLengths);
                    result.SetFieldsArray((string[])fields.ToArray(typeof(string)));
                }
            }
            return result;
        }

        /// <summary>
        /// Fills only FieldHash and never the fields array, so HasFields stays false for this
        /// result even when fields were read.
        /// </summary>
        public FixedFieldLineData ReadFixedFieldLineData(int[] fieldLengths, string[] fieldNames)
        {
            FixedFieldLineData result = new FixedFieldLineData();
            string readLine = _reader.ReadLine();
            if (readLine != null)
            {
                result.Line = readLine;
                if (readLine.Length != 0)
                {
                    parseFixedFields(result.FieldHash, readLine, fieldLengths, fieldNames);
                }
            }
            return result;
        }

        public string[] ReadFixedFieldLine(int[] fieldLengths)
        {
            string readLine = _reader.ReadLine();

            if (readLine == null)
            {
                return null;
            }

            if (readLine.Length == 0)
            {
                return new string[0];
            }

            ArrayList fields = new ArrayList();
            ParseFixedFields(fields, readLine, fieldLengths);

            return (string[])fields.ToArray(typeof(string));
        }

        /// <summary>
        /// Reads a line of text and parses the fields
        /// </summary>
        /// <param name="fields">
        /// Length of each field to read
        /// </param>
        /// <param name="fieldNames">
        /// Field names for each field, length must match the number of fields
        /// </param>
        /// <returns></returns>
        public Hashtable ReadFixedFieldLineHash(int[] fields, string[] fieldNames)
        {
            string readLine = _reader.ReadLine();
            if (readLine == null)
            {
                return null;
            }

            if (readLine.Length == 0)
            {
                return new Hashtable();
            }

            Hashtable columns = new Hashtable();
            parseFixedFields(columns, readLine, fields, fieldNames);
            return columns;
        }

        /// <summary>
        /// Uses the ForceNumberOfFields setting but does not touch the stream.
        /// </summary>
        public string[] GetFixedFields(string line, int[] fieldLengths)
        {
            // If line is null return null.
            if (line == null)
            {
                return null;
            }

            if (line.Length == 0)
            {
                return new string[0];
            }

            ArrayList fields = new ArrayList();
            ParseFixedFields(fields, line, fieldLengths);
            return (string[])fields.ToArray(typeof(string));
        }



        public static Hashtable GetFixedFieldsHash(string line, int[] fieldLengths, string[] fieldNames)
        {
            // If line is null return null.
            if (line == null)
            {
                return null;
            }

            if (line.Length == 0)
            {
                return new Hashtable();
            }

            Hashtable result = new Hashtable();
            parseFixedFields(result, line, fieldLengths, fieldNames);
            return result;
        }




        /// <summary>
        /// Cuts successive fields from data, one per entry of fieldLengths, and stops at the end of
        /// data. For lengths {3, 2, 4} and the line "ABCDEFG", it adds "ABC" and "DE". The third
        /// field needs 4 characters where 2 remain, so it is dropped, or becomes "FG" with
        /// ForceNumberOfFields. Characters beyond the total of the lengths are ignored.
        /// </summary>
        private void ParseFixedFields(ArrayList result, string data, int[] fieldLengths)
        {
            // Init the pos
            for (int strPos = 0, fieldLenPos = 0; fieldLenPos < fieldLengths.Length && strPos < data.Length; fieldLenPos++)
            {
                int fieldLen = fieldLengths[fieldLenPos];
                // Check that the last field would not cause an Index Out Of Range Exception
                if (strPos + fieldLen <= data.Length)
                {
                    result.Add(data.Substring(strPos, fieldLen));
                    strPos += fieldLen;
                }
                else
                {
                    // ForceNumberOfFields feature.
                    // If it's set to true the last field we add has only the
                    // characters left
                    if (_forceNumberOfFields)
                    {
                        result.Add(data.Substring(strPos));
                        strPos = data.Length;
                    }
                    else
                    {
                        strPos = data.Length;
                    }
                }
            }

            // Pads the result to one entry per length: with lengths {3, 2, 4} and the line "AB",
            // the forced result is {"AB", "", ""}.
            if (_forceNumberOfFields)
            {
                while (result.Count > fieldLengths.Length)
                {
                    result.RemoveAt(result.Count - 1);
                }
                while (result.Count < fieldLengths.Length)
                {
                    result.Add("");
                }
            }
        }


        /// <summary>
        /// Stores each whole field under the name at the same index, so fieldNames needs at least
        /// as many entries as the fields read. A field cut short is always dropped, and a repeated
        /// name keeps the later value.
        /// </summary>
        private static void parseFixedFields(Hashtable result, string data, int[] fieldLengths, string[] fieldNames)
        {
            // Init the pos
            for (int strPos = 0, fieldLenPos = 0; fieldLenPos < fieldLengths.Length && strPos < data.Length; fieldLenPos++)
            {
                int fieldLen = fieldLengths[fieldLenPos];
                // Check that the last field would not cause an Index Out Of Range Exception
                if (strPos + fieldLen <= data.Length)
                {
                    result[fieldNames[fieldLenPos]] = data.Substring(strPos, fieldLen);
                    strPos += fieldLen;
                }
                else
                {
                    strPos = data.Length;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the StreamReader and clears the field, so a second call finds it null and does
        /// nothing.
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
}
