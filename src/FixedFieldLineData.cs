/*
 * Holds one line read by FixedFieldReader with its fields, either as an array or as a hashtable
 * keyed by field name.
 */
using System.Collections;

namespace Klasses
{
    public class FixedFieldLineData
    {
        private string _line;
        private string[] _fields;
        private Hashtable _fieldHash = new Hashtable();

        public string Line
        {
            get { return _line; }
            set { _line = value; }
        }

        public string[] GetFieldsArray()
        {
            return _fields;
        }

        public void SetFieldsArray(string[] fields)
        {
            _fields = fields;
        }

        /// <summary>
        /// False until SetFieldsArray has received an array, which lets a caller tell end of stream
        /// apart from an empty line.
        /// </summary>
        public bool HasFields()
        {
            return (_fields != null);
        }

        public Hashtable FieldHash
        {
            get
            {
                return _fieldHash;
            }
        }
    }
}
