using System;
using System.Text;
using System.Collections;
using System.Globalization;

using Klasses.Resources;

namespace Klasses
{
    /// <summary>
    /// Utility class for building SQL query strings.
    /// </summary>
    /// <example>
    ///     SqlQueryBuilder queryBuilder = new SqlQueryBuilder(
    ///         "SELECT", "Registration", "FullName");
    ///     queryBuilder.Condition = SqlQueryBuilder.ConditionAnd;
    ///     queryBuilder.AddClause("term_id = @1 ", 12);
    ///     queryBuilder.AddClause("start_date > @1 ",
    ///         DateRoutines.ParseIsoDate("2004-09-29"));
    ///     queryBuilder.AddExtra("LEFT JOIN student_term_data ON ",
    ///         "registration.student_id = student_term_data.student_id");
    ///     queryBuilder.Condition = SqlQueryBuilder.ConditionOr;
    ///     
    ///     SqlQueryBuilder queryBuilderOr1 = new SqlQueryBuilder();
    ///     queryBuilderOr1.Condition = SqlQueryBuilder.ConditionAnd;
    ///     queryBuilderOr1.AddClause("registration.a != '@1' ",
    ///         textBox1.Text);
    ///     queryBuilderOr1.AddClause("registration.b >= @2 ",
    ///         Int32.Parse(textBox2.Text));
    ///     queryBuilder.AddClause("{0} {1} ",
    ///         queryBuilder.Query,
    ///         queryBuilderOr1.Query,
    ///         queryBuilderOr1.GetParameters());                
    /// 
    ///     SqlQueryBuilder queryBuilderOr2 = new SqlQueryBuilder();
    ///     queryBuilderOr2.Condition = SqlQueryBuilder.ConditionAnd;
    ///     queryBuilderOr2.AddClause("registration.a == '@1' ",
    ///         textBox3.Text);
    ///     queryBuilderOr2.AddClause("registration.b <= @2 ",
    ///         Int32.Parse(textBox4.Text));
    ///     queryBuilder.AddClause("{0} {1} ",
    ///         queryBuilder.Query,
    ///         queryBuilderOr2.Query,
    ///         queryBuilderOr2.GetParameters());
    /// 
    ///     queryBuilder.Build();
    ///     IDbCommand command = connection.CreateCommand();
    ///     command.CommandText = queryBuilder.Query;
    ///     object[] parms = queryBuilder.GetParameters();
    /// </example>
    public class SqlQueryBuilder
    {
        #region Class constructionDestruction
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public SqlQueryBuilder()
        {
        }
                
        /// <summary>
        /// Initializes an instance configured as follows:
        /// 
        /// <code>{command} {table} WHERE {clauses}
        /// ORDER BY {orderby}</code>.
        /// </summary>
        public SqlQueryBuilder(string command, string table, string orderBy)
        {
            // This form puts FROM before any AddExtra text and WHERE after it; OrderBy is appended
            // last on Build.
            _command = command;
            _table = table;
            _orderBy = orderBy;
        }

        /// <summary>
        /// Initializes an instance configured as follows:
        /// 
        /// <code>{command} ({queryBuilder}) AS {queryBuilderTableName} {clauses}
        /// ORDER BY {orderby}</code>.
        /// </summary>
        public SqlQueryBuilder(string command, SqlQueryBuilder queryBuilderAsTable, string queryBuilderAsTableName, string orderBy)
        {
            // Build rebuilds the inner builder and renumbers its parameters after this builder's
            // command parameters, so the inner builder needs no Build call of its own first.
            _command = command;
            _queryBuilderAsTable = queryBuilderAsTable;
            _queryBuilderAsTableName = queryBuilderAsTableName;
            _orderBy = orderBy;
        }
        #endregion

        #region Class public constants
        /// <summary>
        /// New clauses added on this instance will be appended with logical AND.
        /// </summary>
        public const int ConditionAnd = 1;

        /// <summary>
        /// New clauses added on this instance will be appended with logical OR.
        /// 
        /// <para>Note that logical OR operators are "grouped" (due to the
        /// distributive property), and hence allow for correct query
        /// building.</para>
        /// </summary>
        public const int ConditionOr = 2;
        #endregion

        #region Class public properties
        /// <summary>
        /// Configures the query's parameter prefix, by default "@".
        /// </summary>
        public string ParamPrefixCharacter
        {
            get
            {
                return _paramPrefixCharacter;
            }
            set
            {
                _paramPrefixCharacter = value;
            }
        }

        /// <summary>
        /// Whether or not to number parameters. That is, offset
        /// parameters to prevent name clashes between parameters.
        /// Consider the following query:
        /// 
        /// <code>SELECT * FROM Tbl WHERE (a > @1) OR (a < @1)</code>
        /// 
        /// <para>When a value of <c>true</c> is assigned to this property,
        /// the following change occurs:</para>
        /// 
        /// <code>SELECT * FROM Tbl WHERE (a > @1) OR (a < @2)</code>
        /// </summary>
        public bool NumberParameters
        {
            get
            {
                return _numberParameters;
            }
            set
            {
                _numberParameters = value;
            }
        }
        #endregion

        #region Class private members
        private string _orClause = "";
        /// <summary>
        /// Each entry is the parameter array of one OR clause, kept in the same order as the
        /// clauses in _orClause so they can be flattened into matching positions.
        /// </summary>
        private ArrayList _orClauseParams = new ArrayList();
        private string _command = "";
        /// <summary>
        /// Command parameters always come first in the built parameter array, ahead of the
        /// subquery, extras and clauses.
        /// </summary>
        private object[] _commandParams = new object[] { };
        private ArrayList _clauses = new ArrayList();
        private string _table = "";
        private SqlQueryBuilder _queryBuilderAsTable = null;
        private string _queryBuilderAsTableName = "";
        private string _orderBy = "";
        private ArrayList _extra = new ArrayList();
        /// <summary>
        /// AND is the default, so AddClause on a fresh builder collects separate WHERE terms joined
        /// with AND.
        /// </summary>
        private int _condition = ConditionAnd;
        /// <summary>
        /// Empty until Build runs; Query and GetParameters return stale or empty values if Build is
        /// skipped after changes.
        /// </summary>
        private string query = "";
        private object[] queryParams = new object[] { };
        private string _paramPrefixCharacter = "@";
        private bool _numberParameters = true;
        #endregion
        
        #region Class public methods        
        /// <summary>
        /// Gets or sets the current and/or condition.
        /// </summary>
        public int Condition
        {
            get
            {
                return _condition;
            }
            set
            {
                setCondition(value);
            }
        }
        
        /// <summary>
        /// Gets the query.
        /// </summary>
        public string Query
        {
            get
            {
                return query;
            }
        }

        /// <summary>
        /// Gets or sets the order-by expression.
        /// </summary>
        public string OrderBy
        {
            get
            {
                return _orderBy;
            }
            set
            {
                _orderBy = value;
            }
        }
        
        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public object[] GetParameters()
        {
            return queryParams;
        }
        
        /// <summary>
        /// Gets the amount of parameters currently configured to be used
        /// in the query.
        /// </summary>
        public int ParametersLength
        {
            get
            {
                return queryParams.Length;
            }
        }

        /// <summary>
        /// Adds a clause to the query.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the clause argument is null.
        /// </exception>
        public void AddClause(string clause,
            params object[] parameterList)
        {
            if (clause == null)
            {
                throw new ArgumentNullException("clause");
            }

            // A condition value other than ConditionAnd or ConditionOr makes this method store
            // nothing.
            if (_condition == ConditionAnd)
            {
                object[] clauseInfo = new object[]
                    { clause, parameterList ?? new object[0] };
                _clauses.Add(clauseInfo);
            }
            else if (_condition == ConditionOr)
            {
                // OR clauses build up in one string and become a single parenthesized WHERE term
                // only when committed or at Build.
                if (_orClause.Length > 0)
                {
                    _orClause += " OR ";
                }

                // Shifted by the parameters of earlier OR clauses so far; for example after an OR
                // clause with two parameters, a new clause "b < @1" becomes "b < @3". Build shifts
                // the whole OR string again by what precedes it.
                if (NumberParameters)
                {
                    int orParamCount = 0;
                    foreach (object[] orClauseParm in _orClauseParams)
                    {
                        orParamCount += orClauseParm.Length;
                    }
                    _orClause += "(" +
                        offsetParams(
                        clause, orParamCount,
                        _paramPrefixCharacter)
                        + ")";
                }
                else
                {
                    _orClause += "(" + clause + ")";
                }

                // A null parameter list adds no entry, so a clause passed null ends up with no
                // parameters in the count.
                if (parameterList != null)
                {
                    _orClauseParams.Add(parameterList);
                }
            }
        }

        /// <summary>
        /// Creates a UNION query from this instance and one or more query
        /// builders.
        /// </summary>
        /// <param name="theOrderBy">The ORDER BY clause. Can be an empty
        /// string.</param>
        /// <param name="queryBuilders">One or more query
        /// builders.</param>
        /// <returns>A new <see cref="SqlQuery"/> instance union-composed of
        /// this instance and the given query builders.</returns>
        public SqlQuery UnionWith(string theOrderBy,
            params SqlQueryBuilder[] queryBuilders)
        {
            if (queryBuilders == null)
            {
                throw new ArgumentNullException("queryBuilders");
            }

            if (theOrderBy == null)
            {
                throw new ArgumentNullException("theOrderBy");
            }
            
            // ensure that all are built
            // (queryParams of each query will be initialized)
            Build();
            
            StringBuilder querySb = new StringBuilder();
            
            object[] arr1 = GetParameters();
            int queriesArrayLength = arr1.Length;
            foreach (SqlQueryBuilder sqb in queryBuilders)
            {
                sqb.Build();
                queriesArrayLength += sqb.ParametersLength;
            }
            object[] queriesArray = new object[queriesArrayLength];

            int count = 0;

            querySb.Append(Query);
            // This builder's parameters keep their positions at the start of the combined array.
            for (; count < arr1.Length; count++) /* previous queries */
            {
                queriesArray[count] = arr1[count];
            }

            object[] arr;
            int startIndex;

            // for each query builder...
            foreach (SqlQueryBuilder sqb in queryBuilders)
            {
                // get the parameters of the current query builder
                arr = sqb.GetParameters();                
                startIndex = count;
                
                // append the query as a UNION ALL part
                if (NumberParameters)
                {
                    querySb.Append(" UNION ALL " +
                        offsetParams(sqb.Query, count,
                        _paramPrefixCharacter));
                }
                else
                {
                    querySb.Append(" UNION ALL " + sqb.Query);
                }

                // for each next query builder parameter...
                for ( ;
                    count - startIndex < arr.Length;
                    count++)
                {
                    // add to the new query parameters array
                    queriesArray[count] = arr[count - startIndex];
                }
            }

            string theQuery = querySb.ToString();

            // An empty order-by leaves the union without ORDER BY; any ORDER BY set on the
            // individual builders stays inside their own text.
            if (!string.IsNullOrEmpty(theOrderBy))
            {
                // encompass the whole query if other
                // queries are being unioned
                if (queryBuilders.Length > 0)
                {
                    theQuery =
                        "(" + querySb.ToString() + ") ORDER BY "
                        + theOrderBy;
                }
                else
                {
                    theQuery =
                        querySb.ToString() + " ORDER BY " + theOrderBy;
                }
            }

            return new SqlQuery(
                theQuery,
                queriesArray);
        }
        
        /// <summary>
        /// Adds an unconstrained DML expression to the SQL (such as adding a
        /// JOIN clause).
        /// 
        /// <para>To retrieve the stitched-together, complete column names that
        /// are qualified by the table name, use:</para>
        /// 
        /// <code>this.Query</code>
        /// </summary>
        /// <param name="extra">The DML expression.</param>
        /// <param name="parameterList">The parameters of the SQL - must
        /// correspond exactly to the number of parameters found in the
        /// expression.</param>
        public void AddExtra(string extra,
            params object[] parameterList)
        {
            object[] extraInfo = new object[]
                { extra, parameterList ?? new object[0] };
            _extra.Add(extraInfo);
        }

        /// <summary>
        /// Sets the command (such as "SELECT" or other appropriate verbs) of
        /// the SQL.
        /// </summary>
        public void SetCommand(string command,
            params object[] parameterList)
        {
            _command = command;
            _commandParams = parameterList;
        }
        
        /// <summary>
        /// Appends an expression to the command (such as "SELECT" or other
        /// appropriate verbs) of the SQL.
        /// </summary>
        public void AppendToCommand(string appendedCommand,
            params object[] parameterList)
        {
            // An empty command is replaced outright, taking this parameter list as the whole
            // command parameter list.
            if (string.IsNullOrEmpty(_command))
            {
                _command = appendedCommand;
                _commandParams = parameterList;
                return;
            }

            // Like a clause, the appended text numbers its own parameters from 0, so they are
            // shifted past the command's existing ones.
            _command += NumberParameters
                ? offsetParams(appendedCommand, _commandParams.Length, _paramPrefixCharacter)
                : appendedCommand;

            // Could use an array list, but running time is less important than
            // writing this query anyway
            object[] arr = _commandParams;
            // A null parameterList throws here; passing no arguments gives an empty array instead.
            _commandParams = new object[
                arr.Length + parameterList.Length];            
            int i;
            for (i = 0; i < arr.Length; i++)
            {
                _commandParams[i] = arr[i];            
            }
            int startIndex = arr.Length;
            for (int j = 0; j < parameterList.Length; j++)
            {
                _commandParams[j + startIndex] = parameterList[j];
            }
        }
        
        /// <summary>
        /// Sets the and condition.
        /// </summary>
        public void SetAndCondition()
        {
            setCondition(ConditionAnd);
        }

        /// <summary>
        /// Sets the or condition.
        /// </summary>
        public void SetOrCondition()
        {
            setCondition(ConditionOr);
        }
        #endregion

        #region Class private methods

        /// <summary>
        /// The total must match exactly what Build copies into queryParams, or the array index
        /// would run past the end.
        /// </summary>
        private int countParams()
        {
            int parameterCount = _commandParams.Length;
            
            foreach (object[] clauseInfo in _clauses)
            {
                parameterCount += ((object[])clauseInfo[1]).Length;
            }

            foreach (object[] orClauseInfo in _orClauseParams)
            {
                // OR entries are stored as bare parameter arrays, unlike AND and extra entries
                // which are {text, parameters} pairs.
                parameterCount += orClauseInfo.Length;
            }

            foreach (object[] extraInfo in _extra)
            {
                parameterCount += ((object[])extraInfo[1]).Length;
            }
            
            return parameterCount;
        }
        
        /// <summary>
        /// Persists the or clause. Used primarily for internal purposes.
        /// </summary>
        public void CommitOrClause()
        {
            // The condition is switched to AND temporarily so AddClause stores the joined OR text
            // as one AND term, and the caller's condition is then restored.
            int prevCondition = Condition;

            if (_orClause.Length > 0)
            {
                // count params
                int orCount = 0;
                foreach (object[] orClauseParm in _orClauseParams)
                {
                    orCount += orClauseParm.Length;
                }
                // All OR parameters are flattened into one array in clause order so they line up
                // with the already shifted @N numbers in _orClause.
                object[] arrTemp = new object[orCount];
                int j = 0;
                int i;
                foreach (object[] orClauseParm in _orClauseParams)
                {
                    for (i = 0; i < orClauseParm.Length; i++)
                    {
                        arrTemp[j++] = orClauseParm[i];
                    }
                }
                _condition = ConditionAnd;
                AddClause(_orClause, arrTemp);
                _condition = prevCondition;
                // Cleared after moving into _clauses so the same OR terms are not emitted twice.
                _orClause = "";
                _orClauseParams.Clear();
            }
        }

        private void setCondition(int cond)
        {
            _condition = cond;

            // make sure that, when the first 'and' follows an or clause,
            // it is appended to the query
            if (_condition == ConditionAnd && _orClause.Length > 0)
            {
                CommitOrClause();
            }
        }
        
        private static int getParam(string s, int index,
            ref int length, char paramPrefixCharacter)
        {
            int ret = -1;

            // A prefix at the very last character, or one not followed by a digit, is not a
            // parameter.
            if (index < s.Length - 1 &&
                s[index] == paramPrefixCharacter &&
                StringRoutines.IsDigit(s[index + 1]))
            {
                ret = s[index + 1] - '0';
                length = 2;

                for (
                    ;
                    index + length < s.Length &&
                        StringRoutines.IsDigit(s[index + length]);
                    length++)
                {
                    ret *= 10;
                    ret += s[index + length] - '0';
                }
            }

            return ret;            
        }

        /// <summary>
        /// Only the first character of the prefix string is matched, but the whole string is
        /// written back in the replacement.
        /// </summary>
        private static string offsetParams(string s, int offset, string paramPrefixCharacter)
        {
            int index = 0;
            int len = 0;
            int value;
            while (index < s.Length)
            {
                value = getParam(s, index, ref len, paramPrefixCharacter[0]);
                if (value >= 0)
                {
                    value += offset;
                    string replacement = paramPrefixCharacter + value.ToString(
                        CultureInfo.InvariantCulture);
                    s = s.Remove(index, len);
                    s = s.Insert(index, replacement);
                    // Skipping past the replacement keeps the new number from being read and
                    // shifted a second time.
                    index += replacement.Length;
                }
                else
                {
                    index++;
                }
            }

            return s;
        }

        /// <summary>
        /// Builds the query.
        /// </summary>
        public void Build()
        {
            // Build query string and query parameter list
            StringBuilder stb = new StringBuilder();
            // Parameters are copied into queryParams in the same order their fragments are
            // appended to the text: command, subquery, extras, AND clauses, then the OR group.
            int parameterCount = countParams();

            object[] qbParams = null;

            if (_queryBuilderAsTable != null)
            {
                _queryBuilderAsTable.Build();
                qbParams = _queryBuilderAsTable.GetParameters();
                parameterCount += qbParams.Length;
            }
            queryParams = new object[parameterCount];
            
            int paramCount = 0;
            int i;

            if (!string.IsNullOrEmpty(_command))
            {
                stb.Append(_command + " ");
            }
            for (i = 0; i < _commandParams.Length; i++)
            {
                queryParams[paramCount++] = _commandParams[i];
            }
            
            if (_queryBuilderAsTable != null)
            {
                string qu = _queryBuilderAsTable.Query;
                // The subquery's own NumberParameters and prefix decide its renumbering, not this
                // builder's settings.
                if (_queryBuilderAsTable.NumberParameters)
                {
                    qu = offsetParams(qu, paramCount,
                        _queryBuilderAsTable.ParamPrefixCharacter);
                }
                if (qbParams != null)
                {
                    for (i = 0; i < qbParams.Length; i++)
                    {
                        queryParams[paramCount++] = qbParams[i];
                    }
                }
                stb.Append(" FROM (" + qu + ") ");

                if (!string.IsNullOrEmpty(_queryBuilderAsTableName))
                {
                    stb.Append("AS " + _queryBuilderAsTableName + " ");
                }
            }
            else if (!string.IsNullOrEmpty(_table))
            {
                stb.Append(" FROM " + _table + " ");
            }
            
            string offsettedExtra;
            foreach (object[] extraInfo in _extra)
            {
                offsettedExtra = null;
                if (NumberParameters)
                {
                    offsettedExtra = offsetParams(
                        (string)extraInfo[0],
                        paramCount,
                        _paramPrefixCharacter);
                }
                else
                {
                    offsettedExtra = (string)extraInfo[0];
                }
                for (i = 0; i < ((object[])extraInfo[1]).Length; i++)
                {
                    queryParams[paramCount++] = ((object[])extraInfo[1])[i];
                }

                stb.Append(" " + offsettedExtra + " ");
            }

            // A pending OR group that was never committed is still emitted here, as the last AND
            // term.
            if (_clauses.Count > 0 || !string.IsNullOrEmpty(_orClause))
            {
                stb.Append(" WHERE ");

                int j = 0;                
                string offsettedClause;
                int k;
                foreach (object[] clauseInfo in _clauses)
                {
                    if (j != 0)
                    {
                        stb.Append(" AND ");
                    }                    

                    offsettedClause = null;
                    if (NumberParameters)
                    {
                        offsettedClause = offsetParams(
                            clauseInfo[0].ToString(),
                            paramCount,
                            _paramPrefixCharacter);
                    }
                    else
                    {
                        offsettedClause = clauseInfo[0].ToString();
                    }
                    for (k = 0;
                        k < ((object[])clauseInfo[1]).Length;
                        k++)
                    {
                        queryParams[paramCount++] =
                            ((object[])clauseInfo[1])[k];
                    }

                    stb.Append(" (" + offsettedClause + ") ");

                    j++;
                }

                if (!string.IsNullOrEmpty(_orClause))
                {
                    if (j != 0)
                    {
                        stb.Append(" AND ");                        
                    }

                    string offsettedOrClause = null;
                    if (NumberParameters)
                    {                        
                        offsettedOrClause = offsetParams(
                            _orClause,
                            paramCount,
                            _paramPrefixCharacter);
                    }
                    else
                    {
                        offsettedOrClause = _orClause;
                    }
                    foreach (object[] orClauseInfo in _orClauseParams)
                    {
                        for (int l = 0; l < orClauseInfo.Length; l++)
                        {
                            queryParams[paramCount++] = orClauseInfo[l];
                        }
                    }
                    stb.Append(" (" + offsettedOrClause + ") ");
                }
            }

            if (!string.IsNullOrEmpty(_orderBy))
            {
                stb.Append(" ORDER BY " + _orderBy);
            }

            query = stb.ToString();
        }
        #endregion
    }
}
