using System;
using System.Data;
using System.Data.Common;

using System.Data.SqlClient;
using System.Data.OleDb;

using System.Globalization;

using System.Text;
using System.Collections;

namespace Klasses
{
    /// <summary>
    /// DatabaseHelper is used to allow easier database access.
    /// This is the non database specific base class.
    /// </summary>
    public abstract class DatabaseHelper : IDisposable
    {
        /// <summary>
        /// Holds the value of the last inserted row on a table with an IDENTITY field.
        /// This is a bit inefficient in that the DbHelper object, by default, adds this
        /// every time an insert is done, but to not include it would require a change
        /// in the function signatures, which breaks compatability.  HOWEVER, you can 
        /// set RetrieveScopeIdentity to false in order to have these queries not run.
        /// 
        /// Note, however, the value must be stored in the class, not the DbHelper class,
        /// as this allows it to be done without changing the API signatures.
        /// </summary>
        private object _scopeIdentity;

        /// <summary>
        /// The connection for the object to share with all database access.
        /// </summary>
        private DbConnection _connection = null;

        /// <summary>
        /// Creates a blank connection of the connection type for certain databases.
        /// </summary>
        /// <returns>A DbConnection which is actually of a database specific type.</returns>
        protected abstract DbConnection CreateNewConnection();

        /// <summary>
        /// Creates a new DbDataAdapter which is actually a database specific type.
        /// </summary>
        /// <returns>A DbDataAdapter which is actually a database specific type.</returns>
        protected abstract DbDataAdapter CreateNewDataAdapter();

        /// <summary>
        /// Creates a new DbDataAdapter with a given Dbcommand which is actually a database specific
        /// type.
        /// </summary>
        /// <param name="cmd">The command to create the DbDataAdapter with.</param>
        /// <returns>
        /// A DbDataAdapter which is actually a database specific type using the given
        /// DbCommand which is also database specific.
        /// </returns>
        protected abstract DbDataAdapter CreateNewDataAdapter(DbCommand cmd);

        /// <summary>
        /// Creates a new command based on the commandText and connection for a specific database.
        /// </summary>
        /// <param name="commandText">The commmand text to add to the command.</param>
        /// <param name="connection">The connection to add to the command.</param>
        /// <returns>A DbCommand database specific type.</returns>
        protected abstract DbCommand CreateNewCommand(string commandText, DbConnection connection);

        /// <summary>
        /// Creates a new command for a specific database.
        /// </summary>
        /// <returns>A DbCommand for a specific database.</returns>
        protected abstract DbCommand CreateNewCommand();

        /// <summary>
        /// Creates a new parameter for a DbCommand from a database specific type.
        /// </summary>
        /// <remarks>
        /// This will not assign a type to the parameter.
        /// </remarks>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>A DbParameter database specific type.</returns>
        protected abstract DbParameter CreateNewParameter(string name, object value);

        /// <summary>
        /// Creates a new parameter for a DbCommand from a database specific type.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <param name="assignType">Whether to try to assign a type to the parameter.</param>
        /// <returns>A DbParameter database specific type.</returns>
        protected abstract DbParameter CreateNewParameter(string name, object value, bool assignType);

        /// <summary>
        /// Creates a new database specific DbCommandBuilder.
        /// </summary>
        /// <param name="dataAdapter">The DbDataAdapter to pass to the command builder.</param>
        /// <returns>A database specific DbCommandBuilder.</returns>
        protected abstract DbCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter);

        /// <summary>
        /// Retrieves the schema table for a given connection.
        /// </summary>
        /// <param name="connection">The connection that the schema refers to.</param>
        /// <returns>A DataTable containing the schema.</returns>
        protected abstract DataTable GetSchemaTable(DbConnection connection);

        /// <summary>
        /// Whether or not to set the parameters as the parameter name or as a ?/@ depending on
        /// the database.  This can be changed to true if a database will not accept named
        /// parameters, but really should never have to be set.
        /// 
        /// The reason for including this is that ODBC doesn't support named parameters.  Also,
        /// you would not want to use this if you've used duplicate names for different parameters.
        /// </summary>
        public bool AllowParameterNames
        {
            get
            {
                return this._allowParameterNames;
            }
            set
            {
                this._allowParameterNames = value;
            }
        }

        /// <summary>
        /// The prefix that all named parameters should use for the database connection. For example, a
        /// SqlServer or OleDb connection uses "@", while in PHP 4.0, an ODBC connection would require a "?"
        /// prefix.
        /// </summary>
        private string paramPrefix = "@";

        /// <summary>
        /// Whether or not to pass parameters in as named parameters or not.
        /// </summary>
        bool _allowParameterNames = true;

        /// <summary>
        /// The connection string to connect to the database.
        /// </summary>
        private string _connectionString = String.Empty;

        /// <summary>
        /// Whether to retrieve the last inserted row's identity.  The nead for this only occurs
        /// if there's an IDENTITY row on the insert table.
        /// </summary>
        private bool _retrieveScopeIdentity = true;

        /// <summary>
        /// Initialized the class with the given database connection data.
        /// </summary>
        /// <param name="connectionString">The ConnectionString to use.</param>
        protected DatabaseHelper(string connectionString)	
        {
            if (connectionString == null)
            {
                throw(new ArgumentNullException("connectionString"));
            }

            _connectionString = connectionString;
        }

        /// <summary>
        /// IDisposable.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose logic.
        /// </summary>
        /// <remarks>
        /// This ensures the connection is closed in the disposal sequence.
        /// </remarks>
        /// <param name="disposing">IDisposable Dispose parameter.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path disconnects, because from a finalizer the connection
            // object may already have been finalized and must not be touched.
            if (disposing)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// The connection string to be used throughout the life of the class.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return this._connectionString;
            }
            set
            {
                this._connectionString = value;
            }
        }

        /// <summary>
        /// The identity (identity) field of the last inserted row on a table with an IDENTITY row.
        /// This may be null or equal to DBNull.Value, so it should be checked before casting.
        /// </summary>
        /// <remarks>
        /// This is used by ExecuteInsert() at the moment.
        /// </remarks>
        public object ScopeIdentity
        {
            get
            {
                return this._scopeIdentity;
            }
            set
            {
                this._scopeIdentity = value;
            }
        }

        /// <summary>
        /// Whether to retrieve the identity value of an inserted row on a table that has 
        /// an IDENTITY (MSSQL) column.  This will fail if a table which does not have an IDENTITY
        /// column has an attempt made to retrieve an identity, so this allows the control of
        /// what tables should not have their identities queried.
        /// 
        /// Setting this to false will reduce overhead of string addition as well as the queries
        /// to the database and should be used if you do not care about your inserted row's IDENTITY
        /// column or need that information at all.
        /// </summary>
        public bool RetrieveScopeIdentity
        {
            get
            {
                return this._retrieveScopeIdentity;
            }
            set
            {
                this._retrieveScopeIdentity = value;
            }
        }

        /// <summary>
        /// The connection, if it exists.
        /// </summary>
        /// <remarks>
        /// Wrapping this in a property prevents accidental modifference from outside the class.
        /// </remarks>
        public DbConnection Connection
        {
            get
            {
                return this._connection;
            }
        }

        /// <summary>
        /// Creates the shared connection in such a way that the connection remains until Disconnect()
        /// is called.
        /// </summary>
        /// <remarks>
        /// This will not reconnect if a connection already exists, as to prevent accidental
        /// orphanning of a connection.
        /// </remarks>
        public void Connect()
        {
            // A second Connect while a connection is held is a no-op, so the earlier connection is
            // never replaced and left open without an owner.
            if (this._connection == null)
            {
                this._connection = CreateNewConnection();
            }
        }

        /// <summary>
        /// Connects to the database again in such a way that the connection remains until Disconnect()
        /// is called.
        /// </summary>
        public void Reconnect()
        {
            // Disconnect closes and disposes the old connection before a new one is created, so
            // Reconnect never holds two shared connections at once.
            if (this._connection != null)
            {
                Disconnect();
            }

            // The new connection is only created here, not opened; each Execute method opens it on
            // first use and it then stays open until Disconnect.
            this._connection = CreateNewConnection();
        }

        /// <summary>
        /// Disconnects from the database in such a way that Connect() is needed to continue
        /// to interact with the database as opposed to any other function.
        /// </summary>
        public void Disconnect()
        {
            if (this._connection != null)
            {
                // Close is only called on an open connection; Dispose then runs in every case, and
                // the field is cleared so the helper falls back to creating one connection per
                // call.
                if (this._connection.State == ConnectionState.Open)
                {
                    this._connection.Close();
                }

                this._connection.Dispose();
                this._connection = null;
            }
        }

        /// <summary>
        /// Sets the paramPrefix variable to use @ for named parameters with a DatabaseHelper
        /// connection.
        /// </summary>
        public void UseAtSignForParameters()
        {
            this.paramPrefix = "@";
        }

        /// <summary>
        /// Sets the paramPrefix variable to use ? for named parameters with a DatabaseHelper
        /// connection.
        /// </summary>
        public void UseQuestionMarkForParameters()
        {
            this.paramPrefix = "?";
        }

        /// <summary>
        /// Returns a DataAdapter based on the command and parameters
        /// given.  This can be used when the data adapter must
        /// be used for things like populating a DataGrid.
        /// There are many parameters to this function so that it
        /// can be overloaded to support all possible combinations.
        /// </summary>
        /// <param name="commandText">
        /// The SQL statement to execute.  This may be to a 
        /// stored procedure or in plain-text.
        /// </param>
        /// <param name="values">
        /// The parameter values to the SQL query statement or
        /// stored procedure.
        /// </param>
        /// <returns>The data adapter for easier database access.</returns>
        public DbDataAdapter GetDataAdapter(string commandText, params object[] values)
        {
            if (commandText == null)
            {
                throw(new ArgumentNullException("commandText"));
            }

            DbConnection conn;
            DbDataAdapter adapter = null;
			
            // The adapter keeps a reference to this connection; when no shared connection exists,
            // the new one is neither opened nor disposed here, and Fill opens and closes it
            // itself.
            if(this._connection != null)
            {
                conn = this._connection;
            }
            else
            {
                conn = CreateNewConnection();
            }

            DbCommand cmd = CreateNewCommand(commandText, conn);


            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Positional values are named prefix plus their index, so with "@" the SQL
                    // must refer to them as @0, @1, @2 in the order they are passed.
                    DbParameter parameter = CreateNewParameter(paramPrefix + i.ToString(CultureInfo.InvariantCulture.NumberFormat),
                        values[i], true);

                    cmd.Parameters.Add(parameter);
                }
            }

            adapter = CreateNewDataAdapter(cmd);

            // The command builder attaches itself to the adapter so that Update can generate
            // INSERT, UPDATE and DELETE statements from the select; its return value is
            // deliberately not kept.
            CreateCommandBuilder(adapter);

            return adapter;
        }

        /// <summary>
        /// Returns the last ID of a table as it does not work in ODBC.  It's cleaner to
        /// write out a function that does it for all databases that way.
        /// </summary>
        /// <param name="table">
        /// The table to query on.
        /// </param>
        /// <param name="idField">
        /// The field that is the ID of the table.
        /// </param>
        /// <returns>
        /// The Maximum ID value in the table as an integer.
        /// </returns>
        public int GetLastId(string table, string idField)
        {
            // Table and column names are concatenated straight into the SQL. An empty table gives
            // DBNull and so 0; a long or decimal id is converted, and throws if it exceeds int.
            object lastId = ExecuteScalar("SELECT MAX(" + idField + ") FROM " + table);
            return Convert.IsDBNull(lastId) ? 0 : Convert.ToInt32(lastId, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Checks if there is any data in the dataset after executing. 
        /// This will, by no means, require any more data access than simply executing
        /// ExecuteDataSet and checking Tables[0].Rows[0], but this offers a much more
        /// readable format.
        /// </summary>
        /// <param name="commandText">
        /// The SQL command to execute.  This may be plain-text or a stored
        /// procedure.
        /// </param>
        /// <param name="parameterList">
        /// The parameters to the command to execute.
        /// </param>
        /// <returns>
        /// Whether or not data exists from the query.
        /// </returns>
        public bool HasData(string commandText, params object[] parameterList)
        {
            bool retVal = false;
            DataSet ds = ExecuteDataSet(commandText, parameterList);

            // The Tables.Count check comes first because a statement that returns no result set
            // fills no table, and Tables[0] would then throw.
            if(ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                retVal = true;
            }

            return retVal;
        }


        /// <summary>
        /// Inserts the given hashtable's values into the specified table.  This
        /// table should contain columns corresponding to the keys in the 
        /// hashtable.
        /// </summary>
        /// <param name="table">
        /// The table to insert the values into.
        /// </param>
        /// <param name="idField">
        /// The identity field of the table to return the last inserted row id from.
        /// </param>
        /// <param name="hash">
        /// The values to insert into the table.  The hashtable keys correspond
        /// to the column names in the table to insert the values into.
        /// </param>
        /// <returns>
        /// Returns the number of rows affected by the insert or zero if none
        /// were affected.
        /// </returns>
        public int ExecuteInsert(string table, string idField, Hashtable hash)
        {
            return ExecuteInsert(table, idField, hash, null);
        }

        /// <summary>
        /// Inserts the given hashtable's values into the specified table.  This
        /// table should contain columns corresponding to the keys in the 
        /// hashtable.
        /// </summary>
        /// <param name="table">
        /// The table to insert the values into.
        /// </param>
        /// <param name="idField">
        /// The identity field of the table to return the last inserted row id from.
        /// </param>
        /// <param name="hash">
        /// The values to insert into the table.  The hashtable keys correspond
        /// to the column names in the table to insert the values into.
        /// </param>
        /// <param name="literalHash">
        /// A table of literal columns and the values to assign to them.  This will
        /// not insert the values as parameters, but instead as literals, such as
        /// for functions or other SQL expressions.  This is not secure and should
        /// not be used for user-inputted data, but rather used for safe, internal
        /// data.
        /// </param>
        /// <returns>
        /// Returns the number of rows affected by the insert or zero if none
        /// were affected.
        /// </returns>
        public int ExecuteInsert(string table, string idField, Hashtable hash, Hashtable literalHash)
        {
            int retVal = 0;

            // The value returned is MAX(idField) read in a separate query after a successful
            // insert, not a count of affected rows, and it is 0 when nothing was inserted.
            if(ExecuteInsert(table, hash, literalHash))
            {
                return GetLastId(table, idField);
            }

            return retVal;
        }


        /// <summary>
        /// Inserts the given hashtable's values into the specified table.  This
        /// table should contain columns corresponding to the keys in the 
        /// hashtable.
        /// </summary>
        /// <param name="table">
        /// The table to insert the values into.
        /// </param>
        /// <param name="hash">
        /// The values to insert into the table.  The hashtable keys correspond
        /// to the column names in the table to insert the values into.
        /// </param>
        /// <returns>Whether or not the insert was successful.</returns>
        public bool ExecuteInsert(string table, Hashtable hash)
        {
            return ExecuteInsert(table, hash, null);
        }

        /// <summary>
        /// Inserts the given hashtable's values into the specified table.  This
        /// table should contain columns corresponding to the keys in the 
        /// hashtable.
        /// </summary>
        /// <param name="table">
        /// The table to insert the values into.
        /// </param>
        /// <param name="hash">
        /// The values to insert into the table.  The hashtable keys correspond
        /// to the column names in the table to insert the values into.
        /// </param>
        /// <param name="literalHash">
        /// A table of literal columns and the values to assign to them.  This will
        /// not insert the values as parameters, but instead as literals, such as
        /// for functions or other SQL expressions.  This is not secure and should
        /// not be used for user-inputted data, but rather used for safe, internal
        /// data.
        /// </param>
        /// <returns>Whether or not the insert was successful.</returns>
        public bool ExecuteInsert(string table, Hashtable hash, Hashtable literalHash)
        {
            if (table == null)
            {
                throw(new ArgumentNullException("table"));
            }

            bool retVal = false;

            if (table.Length > 0)
            {
                DbCommand cmd = CreateNewCommand();

                // Commands run on the shared connection when one exists; otherwise they get a
                // private connection that the finally block disposes.
                if (this._connection != null)
                {
                    cmd.Connection = this._connection;
                }
                else
                {
                    cmd.Connection = CreateNewConnection();
                }

                DbParameter parameter;
                StringBuilder columns = new StringBuilder();
                StringBuilder values = new StringBuilder();
                int paramCount = 0;
			
                if (hash != null)
                {
                    IDictionaryEnumerator hashTableEnum = hash.GetEnumerator();

                    while(hashTableEnum.MoveNext())
                    {
                        if (paramCount > 0)
                        {
                            columns.Append(",");
                            values.Append(",");
                        }

                        columns.Append(hashTableEnum.Key);

                        // A null value is written into the SQL as the literal NULL and gets no
                        // parameter, so the parameter list only holds non-null values.
                        if (hashTableEnum.Value == null)
                        {
                            values.Append("NULL");
                        }
                        else
                        {
                            if (this._allowParameterNames)
                            {
                                // The parameter name is prefix plus column name, so two keys that
                                // differ only in case or characters a provider rejects produce
                                // clashing or invalid parameter names.
                                values.Append(this.paramPrefix + hashTableEnum.Key);
                            }
                            else
                            {
                                // Without names each value becomes a bare placeholder, so the
                                // parameters are bound by position in Hashtable enumeration order,
                                // the same order used for the column list.
                                values.Append(this.paramPrefix);
                            }

                            parameter = CreateNewParameter(this.paramPrefix + hashTableEnum.Key,
                                hashTableEnum.Value);

                            cmd.Parameters.Add(parameter);
                        }

                        paramCount++;
                    }
                }

                if (literalHash != null)
                {
                    IDictionaryEnumerator hashTableEnum = literalHash.GetEnumerator();

                    while(hashTableEnum.MoveNext())
                    {
                        if (paramCount > 0)
                        {
                            columns.Append(",");
                            values.Append(",");
                        }

                        columns.Append(hashTableEnum.Key);
                        // Literal values go into the SQL text unchanged and add no parameter, so
                        // they must already be valid SQL expressions.
                        values.Append(hashTableEnum.Value);

                        paramCount++;
                    }
                }


                string cString;

                // With no columns at all, DEFAULT VALUES inserts a row filled entirely with
                // defaults.
                if (paramCount > 0)
                {
                    cString = "INSERT INTO " + table + " (" + columns.ToString() + ") VALUES (" + 
                        values.ToString() + ")";
                }
                else
                {
                    // insert a blank row
                    cString = "INSERT INTO " + table + " DEFAULT VALUES";
                }
			
                cmd.CommandText = cString;

                try 
                {
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        retVal = true;
                    }
                }
                finally
                {
                    // The private connection is disposed only when this call created it; the
                    // shared connection is left open for the next call.
                    if (this._connection == null)
                    {
                        cmd.Connection.Dispose();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Inserts the specified DBHelperParamter list into the specified table.  This
        /// table should contain columns corresponding to the parameter's column values.
        /// </summary>
        /// <param name="table">
        /// The table to insert the values into.
        /// </param>
        /// <param name="dbParameters">
        /// A list of parameters to insert into the table.
        /// </param>
        /// <returns>Whether or not the insert was successful.</returns>
        public bool ExecuteInsert(string table, params DBHelperParameter[] dbParameters)
        {
            if (table == null)
            {
                throw(new ArgumentNullException("table"));
            }

            bool retVal = false;

            if (table.Length > 0)
            {
                DbCommand cmd = CreateNewCommand();

                if (this._connection != null)
                {
                    cmd.Connection = this._connection;
                }
                else
                {
                    cmd.Connection = CreateNewConnection();
                }

                DbParameter parameter;
                StringBuilder columns = new StringBuilder();
                StringBuilder values = new StringBuilder();
                int paramCount = 0;
			
                if (dbParameters != null)
                {
                    foreach(DBHelperParameter dbParam in dbParameters)
                    {
                        if (paramCount > 0)
                        {
                            columns.Append(",");
                            values.Append(",");
                        }

                        columns.Append(dbParam.Column);

                        // A literal parameter is appended as raw SQL even when its value is null,
                        // so the null check below only applies to non-literal parameters.
                        if (dbParam.IsLiteral)
                        {
                            values.Append(dbParam.Value);
                        }
                        else if (dbParam.Value == null)
                        {
                            values.Append("NULL");
                        }
                        else
                        {
                            if (this._allowParameterNames)
                            {
                                values.Append(this.paramPrefix + dbParam.Column);
                            }
                            else
                            {
                                values.Append(this.paramPrefix);
                            }

                            parameter = CreateNewParameter(this.paramPrefix + dbParam.Column,
                                dbParam.Value);

                            cmd.Parameters.Add(parameter);
                        }

                        paramCount++;
                    }
                }

                string cString;

                if (paramCount > 0)
                {
                    cString = "INSERT INTO " + table + " (" + columns.ToString() + ") VALUES (" + 
                        values.ToString() + ")";
                }
                else
                {
                    // insert a blank row
                    cString = "INSERT INTO " + table + " DEFAULT VALUES";
                }

                // SCOPE_IDENTITY is a SQL Server function and the statement is appended after a
                // semicolon, so the provider must accept a batch of two statements.
                if (_retrieveScopeIdentity)
                {
                    cString = cString + "; SELECT SCOPE_IDENTITY()";
                }
			
                cmd.CommandText = cString;

                object returnValue;

                try 
                {
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    if (_retrieveScopeIdentity)
                    {
                        // ExecuteScalar returns the first column of the first row, which here is
                        // the identity from the appended SELECT rather than an affected-row count.
                        returnValue = cmd.ExecuteScalar();
                    }
                    else
                    {
                        // Without the appended SELECT, an affected row means success.
                        returnValue = null;
                        retVal = cmd.ExecuteNonQuery() > 0;
                    }

                    // With RetrieveScopeIdentity on, success is judged by a non-null identity.
                    if (_retrieveScopeIdentity
                        && returnValue != null
                        && !Convert.IsDBNull(returnValue))
                    {
                        retVal = true;
                        this._scopeIdentity = returnValue;
                    }
                    else
                    {
                        // ScopeIdentity is reset on every failed or identity-less attempt, so a
                        // stale value from an earlier insert never survives.
                        this._scopeIdentity = null;
                    }
                }
                finally
                {
                    if (this._connection == null)
                    {
                        cmd.Connection.Dispose();
                    }
                }

            }

            return retVal;

        }

        /// <summary>
        /// Deletes the specified row in the supplied table as matched by
        /// the given fields.
        /// </summary>
        /// <param name="table">
        /// The table to delete the row from.
        /// </param>
        /// <param name="idField">
        /// The recordID field for the row to delete.
        /// </param>
        /// <param name="id">
        /// The recordID value of the row to delete.
        /// </param>
        /// <returns>
        /// Returns the number of rows affected by the delete or zero if none
        /// were affected.
        /// </returns>
        public int ExecuteDelete(string table, string idField, object id)
        {
            if (table == null)
            {
                throw(new ArgumentNullException("table"));
            }

            if (idField == null)
            {
                throw(new ArgumentNullException("idField"));
            }

            int retVal = 0;

            if ((table.Length > 0) &&
                (idField.Length > 0))
            {
                string cString = "DELETE FROM " + table + " WHERE " + idField +
                    " = " + this.paramPrefix;

                // With names on, the placeholder becomes for example @0, matching the name
                // ExecuteNonQuery gives the first positional value; without names it stays a bare
                // prefix.
                if (this._allowParameterNames)
                {
                    cString = cString + "0";
                }

                retVal = ExecuteNonQuery(cString,
                    id);
            }

            return retVal;
        }

		
        /// <summary>
        /// Updates the specified row in the supplied table as matched by
        /// the given fields.  All values must not be null, but can be empty strings
        /// or the value 0 of the type you are trying to insert.
        /// </summary>
        /// <param name="table">
        /// The table to update the supplied row in.
        /// </param>
        /// <param name="idField">
        /// The field name to identity the row by.
        /// </param>
        /// <param name="id">
        /// The field value of the row to update.
        /// </param>
        /// <param name="hash">
        /// The column-value data structure to update the row with.  The keys
        /// in the hashtable identify the column name to update and the data value
        /// of the hash the value to insert into the column.
        /// </param>
        /// <returns>Whether or not the update was successful.</returns>
        public bool ExecuteUpdate(string table, string idField, object id, Hashtable hash)
        {
            return ExecuteUpdate(table, idField, id, hash, null);
        }

        /// <summary>
        /// Updates the specified row in the supplied table as matched by
        /// the given fields.  All values must not be null, but can be empty strings
        /// or the value 0 of the type you are trying to insert.
        /// </summary>
        /// <remarks>
        /// This does not have to include the complete list of columns in the table, as
        /// this will only try to insert the included columns and leave the non-included
        /// fields alone.
        /// </remarks>
        /// <param name="table">
        /// The table to update the supplied row in.
        /// </param>
        /// <param name="idField">
        /// The field name to identity the row by.
        /// </param>
        /// <param name="id">
        /// The field value of the row to update.
        /// </param>
        /// <param name="hash">
        /// The column-value data structure to update the row with.  The keys
        /// in the hashtable identify the column name to update and the data value
        /// of the hash the value to insert into the column.
        /// </param>
        /// <param name="literalHash">
        /// A table of literal columns and the values to assign to them.  This will
        /// not insert the values as parameters, but instead as literals, such as
        /// for functions or other SQL expressions.  This is not secure and should
        /// not be used for user-inputted data, but rather used for safe, internal
        /// data.
        /// </param>
        /// <returns>Whether or not the update was successful.</returns>
        public bool ExecuteUpdate(string table, string idField, object id, 
            Hashtable hash, Hashtable literalHash)
        {
            if (table == null)
            {
                throw(new ArgumentNullException("table"));
            }

            if (idField == null)
            {
                throw(new ArgumentNullException("idField"));
            }

            bool retVal = false;
            bool doUpdate = false;

            // still only execute the update if we have a row or two to add
            if (hash != null && hash.Count > 0)
            {
                doUpdate = true;
            }

            // still only execute the update if we have a row or two to add
            if (literalHash != null && literalHash.Count > 0)
            {
                doUpdate = true;
            }

            // perform update
            if (table.Length > 0 && idField.Length > 0)
            {
                if (doUpdate)
                {
                    DbCommand cmd = CreateNewCommand();

                    if (this._connection != null)
                    {
                        cmd.Connection = this._connection;
                    }
                    else
                    {
                        cmd.Connection = CreateNewConnection();
                    }

                    StringBuilder sCommand = new StringBuilder("UPDATE " + table + " SET ");
                    int cCount = 0;

                    if (hash != null)
                    {
                        DbParameter parameter;
                        IDictionaryEnumerator hashTableEnum = hash.GetEnumerator();

                        while(hashTableEnum.MoveNext())
                        {
                            if (cCount > 0)
                            {
                                sCommand.Append(",");
                            }

                            // A null value is written as "col=NULL" and gets no parameter, so
                            // named and positional parameters stay aligned with the placeholders
                            // that do appear.
                            if (hashTableEnum.Value != null)
                            {
                                if (this._allowParameterNames)
                                {
                                    sCommand.Append(hashTableEnum.Key + "=" + paramPrefix + hashTableEnum.Key);
                                }
                                else
                                {
                                    sCommand.Append(hashTableEnum.Key + "=" + paramPrefix);
                                }

                                parameter = CreateNewParameter(paramPrefix + hashTableEnum.Key,
                                    hashTableEnum.Value);

                                cmd.Parameters.Add(parameter);
                            }
                            else
                            {
                                sCommand.Append(hashTableEnum.Key + "=NULL");
                            }

                            cCount++;
                        }
                    }

                    if (literalHash != null)
                    {
                        // db helper literal only data
                        IDictionaryEnumerator literalHashEnum = literalHash.GetEnumerator();

                        while(literalHashEnum.MoveNext())
                        {
                            if (cCount > 0)
                            {
                                sCommand.Append(",");
                            }

                            // The literal value is written into the SQL text as is; for example,
                            // the key Modified with the value GETDATE() becomes
                            // "Modified=GETDATE()".
                            sCommand.Append(literalHashEnum.Key + "=" + literalHashEnum.Value);

                            cCount++;
                        }
                    }

                    if (this._allowParameterNames)
                    {
                        // The id parameter is named "__id_" plus the field name so that it cannot
                        // collide with a SET parameter for the same column, for example @__id_Id
                        // as opposed to @Id.
                        sCommand.Append(" WHERE " + idField + "=" + paramPrefix + "__id_" + idField);
                    }
                    else
                    {
                        sCommand.Append(" WHERE " + idField + "=" + paramPrefix);
                    }

                    DbParameter idParameter;

                    // The id parameter is added last, after every SET parameter, so positional
                    // binding matches the WHERE placeholder, which comes last in the text.
                    idParameter = CreateNewParameter(paramPrefix + "__id_" + idField, id);
                    cmd.Parameters.Add(idParameter);

                    cmd.CommandText = sCommand.ToString();

                    try 
                    {
                        if (cmd.Connection.State != ConnectionState.Open)
                        {
                            cmd.Connection.Open();
                        }

                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            retVal = true;
                        }
                    }
                    finally
                    {
                        if (this._connection == null)
                        {
                            cmd.Connection.Dispose();
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Updates the specified row in the supplied table as matched by
        /// the given fields.  All values must not be null, but can be empty strings
        /// or the value 0 of the type you are trying to insert.
        /// </summary>
        /// <remarks>
        /// This does not have to include the complete list of columns in the table, as
        /// this will only try to insert the included columns and leave the non-included
        /// fields alone.
        /// </remarks>
        /// <param name="table">
        /// The table to update the supplied row in.
        /// </param>
        /// <param name="idField">
        /// The field name to identity the row by.
        /// </param>
        /// <param name="id">
        /// The field value of the row to update.
        /// </param> 
        /// <param name="dbParameters">
        /// A list of parameters to insert as columns with the specified values.
        /// </param>
        /// <returns>Whether or not the update was successful.</returns>
        public bool ExecuteUpdate(string table, string idField, object id, 
            params DBHelperParameter[] dbParameters)
        {
            if (table == null)
            {
                throw(new ArgumentNullException("table"));
            }

            if (idField == null)
            {
                throw(new ArgumentNullException("idField"));
            }

            bool retVal = false;
            bool doUpdate = false;

            // still only execute the update if we have a row or two to add
            if (dbParameters != null && dbParameters.Length > 0)
            {
                doUpdate = true;
            }

            // perform update
            if ((table.Length > 0) &&
                (idField.Length > 0))
            {
                if (doUpdate)
                {
                    DbCommand cmd = CreateNewCommand();

                    if (this._connection != null)
                    {
                        cmd.Connection = this._connection;
                    }
                    else
                    {
                        cmd.Connection = CreateNewConnection();
                    }

                    StringBuilder sCommand = new StringBuilder("UPDATE " + table + " SET ");
                    int cCount = 0;

                    if (dbParameters != null)
                    {
                        DbParameter parameter;

                        foreach(DBHelperParameter dbParam in dbParameters)
                        {
                            if (cCount > 0)
                            {
                                sCommand.Append(",");
                            }


                            // Literal entries are inlined before the null check, so a literal with
                            // a null value appends "col=" with nothing after it.
                            if (dbParam.IsLiteral)
                            {
                                sCommand.Append(dbParam.Column + "=" + dbParam.Value);
                            }
                            else if (dbParam.Value != null)
                            {
                                if (this._allowParameterNames)
                                {
                                    sCommand.Append(dbParam.Column + "=" + 
                                        paramPrefix + dbParam.Column);
                                }
                                else
                                {
                                    sCommand.Append(dbParam.Column + "=" + paramPrefix);
                                }

                                parameter = CreateNewParameter(paramPrefix + dbParam.Column,
                                    dbParam.Value);

                                cmd.Parameters.Add(parameter);
                            }
                            else
                            {
                                sCommand.Append(dbParam.Column + "=NULL");
                            }

                            cCount++;
                        }
                    }

                    if (this._allowParameterNames)
                    {
                        sCommand.Append(" WHERE " + idField + "=" + paramPrefix + "__id_" + idField);
                    }
                    else
                    {
                        sCommand.Append(" WHERE " + idField + "=" + paramPrefix);
                    }

                    DbParameter idParameter;

                    idParameter = CreateNewParameter(paramPrefix + "__id_" + idField, id);
                    cmd.Parameters.Add(idParameter);

                    cmd.CommandText = sCommand.ToString();

                    try 
                    {
                        if (cmd.Connection.State != ConnectionState.Open)
                        {
                            cmd.Connection.Open();
                        }

                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            retVal = true;
                        }
                    }
                    finally
                    {
                        if (this._connection == null)
                        {
                            cmd.Connection.Dispose();
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Executes a command with no return value.  This normally
        /// consists of an INSERT, UPDATE, DELETE, or other unretrievable 
        /// DML statement.
        /// </summary>
        /// <param name="commandText">
        /// The command to execute.  This may be plain-text or a 
        /// parameterized stored procedure.
        /// </param>
        /// <param name="values">
        /// The values to the sql statement.
        /// </param>
        /// <returns>
        /// The number of rows affected by the statement.
        /// </returns>
        public int ExecuteNonQuery(string commandText, params object[] values)
        {
            if (commandText == null)
            {
                throw(new ArgumentNullException("commandText"));
            }

            int retVal = 0;
            DbConnection conn = null;
			
            if (this._connection != null)
            {
                conn = this._connection;
            }
            else
            {
                conn = CreateNewConnection();
            }

            try
            {
                // The connection is opened only when it is not already open, so a shared
                // connection is reused across calls without being reopened.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DbCommand cmd = CreateNewCommand(commandText, conn);

                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = CreateNewParameter(paramPrefix + i.ToString(CultureInfo.InvariantCulture.NumberFormat),
                            values[i]);

                        cmd.Parameters.Add(parameter);
                    }
                }

                retVal = cmd.ExecuteNonQuery();
            }
            finally
            {
                if (this._connection == null)
                {
                    conn.Dispose();
                }
            }

            return retVal;
		
        }

		 
        /// <summary>
        /// Executes a scalar command returning a string.
        /// <seealso cref="ExecuteScalar"/>
        /// </summary>
        /// <param name="commandText">
        /// The command to execute.  This may be plain-text or a 
        /// parameterized stored procedure.
        /// </param>
        /// <param name="values">
        /// The values to the sql statement.
        /// </param>
        /// <returns>
        /// The result of the supplied statement.
        /// </returns>
        public string ExecuteString(string commandText, params object[] values)
        {
            string retVal = String.Empty;
            object scalar = ExecuteScalar(commandText, values);

            // A DBNull result is not null, so it comes back as DBNull's ToString(), which is an
            // empty string, and a missing row also gives an empty string.
            if (scalar != null)
            {
                retVal = scalar.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Executes a scalar command returning an integer.
        /// <seealso cref="ExecuteScalar"/>
        /// </summary>
        /// <param name="defaultValue">
        /// The default value if no database value exists.
        /// </param>
        /// <param name="commandText">
        /// The command to execute.  This may be plain-text or a 
        /// parameterized stored procedure.
        /// </param>
        /// <param name="values">
        /// The values to the sql statement.
        /// </param>
        /// <returns>
        /// The result of the supplied statement.
        /// </returns>
        public int ExecuteInteger(int defaultValue, string commandText, params object[] values)
        {
            int retVal = defaultValue;
            object scalar = ExecuteScalar(commandText, values);

            // Only int and long results are accepted; any other type, DBNull or null returns
            // defaultValue. A long beyond int's range throws OverflowException rather than
            // wrapping.
            if (scalar is int)
            {
                retVal = (int)scalar;
            }
            else if (scalar is long)
            {
                retVal = checked((int)((long)scalar));
            }

            return retVal;
        }

        /// <summary>
        /// Executes a scalar command with a supplied command.
        /// </summary>
        /// <param name="commandText">
        /// The SQL statement to execute as either plain-text or
        /// a parameterized stored procedure.
        /// </param>
        /// <param name="values">
        /// The parameters to the SQL query statement or
        /// stored procedure.
        /// </param>
        /// <returns>
        /// The value as an object of the first column from the first row of the result
        /// of the supplied statement, or null if there is no return data.
        /// </returns>
        public object ExecuteScalar(string commandText, params object[] values)
        {
            if (commandText == null)
            {
                throw(new ArgumentNullException("commandText"));
            }

            object result = null;
            DbConnection conn = null;
			
            if (this._connection != null)
            {
                conn = this._connection;
            }
            else
            {
                conn = CreateNewConnection();
            }

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DbCommand cmd = CreateNewCommand(commandText, conn);

                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = CreateNewParameter(paramPrefix + i.ToString(CultureInfo.InvariantCulture.NumberFormat),
                            values[i]);

                        cmd.Parameters.Add(parameter);
                    }
                }

                result = cmd.ExecuteScalar();
            }
            finally
            {
                if (this._connection == null)
                {
                    conn.Dispose();
                }
            }

            return result;

        }


        /// <summary>
        /// Executes a command and returns the first table if the command
        /// does return a table.
        /// </summary>
        /// <param name="commandText">
        /// The command to execute as plain text or a stored procedure.  The first
        /// table from the command's dataset is returned.
        /// </param>
        /// <param name="values">
        /// The values to use for the specified command.
        /// </param>
        /// <returns>
        /// The first table from the executed command or null if no tables are returned.
        /// </returns>
        public DataTable ExecuteDataTable(string commandText, params object[] values)
        {
            DataTable dt = null;

            DataSet ds = ExecuteDataSet(commandText, values);
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// Executes a command and fills the supplied table with its results.
        /// </summary>
        /// <param name="dataTable">
        /// The DataTable to fill with the results.
        /// </param>
        /// <param name="commandText">
        /// The command to execute as plain text or a stored procedure.
        /// </param>
        /// <param name="values">
        /// The values to use for the specified command.
        /// </param>
        public void FillDataTable(DataTable dataTable, string commandText, params object[] values)
        {
            if (dataTable == null)
            {
                throw(new ArgumentNullException("dataTable"));
            }

            if (commandText == null)
            {
                throw(new ArgumentNullException("commandText"));
            }

            DbConnection conn;
            if (this._connection == null)
            {
                conn = CreateNewConnection();
            }
            else
            {
                conn = this._connection;
            }

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DbCommand cmd = CreateNewCommand(commandText, conn);

                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = CreateNewParameter(paramPrefix + i.ToString(
                            CultureInfo.InvariantCulture.NumberFormat),
                            values[i]);

                        cmd.Parameters.Add(parameter);
                    }
                }

                DbDataAdapter myadapter = CreateNewDataAdapter(cmd);
                myadapter.Fill(dataTable);
            }
            finally
            {
                if (this._connection == null)
                {
                    conn.Dispose();
                }
            }
        }


        /// <summary>
        /// Returns a DataSet based on the command and parameters
        /// given.  This can be used when the complete DataSet must
        /// be filled with a command and the dataset can be a collection
        /// of many different tables.
        /// There are many parameters to this function so that it
        /// can be overloaded to support all possible combinations.
        /// </summary>
        /// <returns>
        /// Collection of data in a easy, display and work with data structure.
        /// </returns>
        /// <param name="commandText">
        /// The SQL statement to execute.  This may be to a 
        /// stored procedure or in plain-text.
        /// </param>
        /// <param name="values">
        /// The parameter values to the SQL query statement or
        /// stored procedure.
        /// </param>
        public DataSet ExecuteDataSet(string commandText, params object[] values)
        {
            if (commandText == null)
            {
                throw(new ArgumentNullException("commandText"));
            }

            DataSet ds = new DataSet();

            // use the invariant culture because everything is done in that format anyways
            // this should only affect user parameters
            ds.Locale = CultureInfo.InvariantCulture;


            DbConnection conn;
            if (this._connection == null)
            {
                conn = CreateNewConnection();
            }
            else
            {
                conn = this._connection;
            }

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DbCommand cmd = CreateNewCommand(commandText, conn);

                if (values != null)
                {
                    for(int i = 0; i < values.Length; i++)
                    {
                        DbParameter parameter = CreateNewParameter(paramPrefix + i.ToString(
                            CultureInfo.InvariantCulture.NumberFormat),
                            values[i]);

                        cmd.Parameters.Add(parameter);
                    }
                }

                DbDataAdapter adapter = CreateNewDataAdapter(cmd);
                adapter.Fill(ds);
            }
            finally
            {
                if (this._connection == null)
                {
                    conn.Dispose();
                }
            }

            return ds;

        }

        /// <summary>
        /// Returns the first result of the query as a Hashtable using the column
        /// names as keys.
        /// </summary>
        /// <param name="commandText">
        /// The SQL statement to execute as either plain-text or a parameterized
        /// stored procedure.
        /// </param>
        /// <param name="values">
        /// The parameters to include with the statement.
        /// </param>
        /// <returns>
        /// The first row from the resulting command executiion or null if no rows
        /// are returned.
        /// </returns>
        public Hashtable ExecuteRow(string commandText, params object[] values)
        {
            Hashtable retVal = null;
            DataSet ds = ExecuteDataSet(commandText, values);
            // Only the first row of the first table is copied; duplicate column names would make
            // Hashtable.Add throw.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                retVal = new Hashtable();

                foreach (DataColumn col in ds.Tables[0].Columns)
                {
                    retVal.Add(col.ColumnName, ds.Tables[0].Rows[0][col]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets a list of all tables from the database from the current connection.
        /// </summary>
        /// <returns>A string list of all the tables in the database.</returns>
        public string[] GetTableList()
        {
            string[] retVal = null;

            DbConnection conn = null;

            if (this._connection == null)
            {
                conn = CreateNewConnection();
            }
            else
            {
                conn = this._connection;
            }

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataTable schemaTable = GetSchemaTable(conn);

                if (schemaTable != null)
                {
                    // The array holds one entry per schema row; a missing or null TABLE_NAME
                    // becomes an empty string, so the array length always equals the row count.
                    // The method returns null when the provider returns no schema table.
                    retVal = new string[schemaTable.Rows.Count];

                    for(int x = 0; x < schemaTable.Rows.Count; x++)
                    {
                        DataRow curRow = schemaTable.Rows[x];

                        if (curRow["TABLE_NAME"] != null
                            && !Convert.IsDBNull(curRow["TABLE_NAME"]))
                        {
                            retVal[x] = curRow["TABLE_NAME"].ToString();
                        }
                        else
                        {
                            retVal[x] = string.Empty;
                        }
                    }
                }
            }
            finally
            {
                if (this._connection == null)
                {
                    conn.Dispose();
                }
            }

            return retVal;
        }
    }
}
