namespace Klasses
{
    /// <summary>
    /// A column and its value, for DatabaseHelper's ExecuteInsert and ExecuteUpdate.
    /// </summary>
    public class DBHelperParameter
    {
        private string _column;
        private object _value;
        private bool _isLiteral;

        /// <summary>
        /// Initializes a parameter.
        /// </summary>
        /// <param name="column">The column name.</param>
        /// <param name="value">The value of the column.</param>
        /// <param name="isLiteral">Whether the value is written into the SQL as it is, such
        /// as GETDATE(), instead of being sent as a command parameter.</param>
        public DBHelperParameter(string column, object value, bool isLiteral)
        {
            _column = column;
            _value = value;
            _isLiteral = isLiteral;
        }

        /// <summary>
        /// Gets the column name.
        /// </summary>
        public string Column
        {
            get { return _column; }
        }

        /// <summary>
        /// Gets the value of the column.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets whether the value is written into the SQL as it is.
        /// </summary>
        public bool IsLiteral
        {
            get { return _isLiteral; }
        }
    }
}
