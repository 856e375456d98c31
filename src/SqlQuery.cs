using System;

namespace Klasses
{
    /// <summary>
    /// Represents a very simple container for an SQL query.
    /// </summary>
    public class SqlQuery
    {
        #region Class private members
        private string _query = String.Empty;
        private object[] _parameters;
        #endregion

        #region Class public timing properties
        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        public string Query
        {
            get
            {
                return _query;
            }

            set
            {
                _query = value;
            }
        }

        /// <summary>
        /// Sets the parameters of this query.
        /// </summary>
        public void SetParameters(object[] value)
        {
            _parameters = value;
        }

        /// <summary>
        /// Gets the parameters of this query.
        /// </summary>
        public object[] GetParameters()
        {
            return _parameters;
        }
        #endregion

        #region Class timing methods
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public SqlQuery()
        {
        }

        /// <summary>
        /// Initializes an instance configured with the supplied arguments.
        /// </summary>
        public SqlQuery(string query, object[] parameters)
        {
            _query = query;
            _parameters = parameters;
        }

        /// <summary>
        /// Initializes an instance configured with the supplied arguments.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when the sqlQueryBuilder is null.
        /// </exception>
        public SqlQuery(SqlQueryBuilder sqlQueryBuilder)
        {
            if (sqlQueryBuilder == null)
            {
                throw new ArgumentNullException("sqlQueryBuilder");
            }
            _query = sqlQueryBuilder.Query;
            _parameters = sqlQueryBuilder.GetParameters();
        }
        #endregion
    }
}
