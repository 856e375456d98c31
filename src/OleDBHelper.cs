using System;
using Klasses;

using System.Data.OleDb;
using System.Data.Common;
using System.Data;

namespace Klasses
{
    /// <summary>
    /// Encapsulates all Data Access using an OLEDB connection.
    /// </summary>
    public sealed class OleDBHelper : DatabaseHelper
    {
        /// <summary>
        /// Initialized the class with the given database connection data.
        /// </summary>
        /// <param name="connectionString">The ConnectionString to use.</param>
        public OleDBHelper(String connectionString)
            : base(connectionString)
        {
            // An empty connection string skips Connect, so no shared connection exists and every
            // call then creates its own connection from the ConnectionString set later.
            if (ConnectionString.Length > 0)
            {
                Connect();
            }
        }

        /// <summary>
        /// Creates a new Oledb connection.
        /// </summary>
        /// <returns>A new Oledb connection.</returns>
        protected override DbConnection CreateNewConnection()
        {
            return new OleDbConnection(ConnectionString);
        }

        /// <summary>
        /// Creates a new Oledb data adapter.
        /// </summary>
        /// <returns>A new Oledb data adapter.</returns>
        protected override DbDataAdapter CreateNewDataAdapter()
        {
            return new OleDbDataAdapter();
        }

        /// <summary>
        /// Creates a new Oledb data adapter from the given command.
        /// </summary>
        /// <param name="cmd">The command to use when creating the new data adapter.</param>
        /// <returns>A new Oledb data adapter.</returns>
        protected override DbDataAdapter CreateNewDataAdapter(DbCommand cmd)
        {
            // These casts throw InvalidCastException if they are given non-OleDb objects, so this
            // helper only works with commands and connections it created itself.
            return new OleDbDataAdapter((OleDbCommand)cmd);
        }

        /// <summary>
        /// Creates a new Oledb command with the given SQL text and Oledb connection.
        /// </summary>
        /// <param name="commandText">The command text to include (SQL).</param>
        /// <param name="connection">The Oledb connection to use with the command.</param>
        /// <returns>An Oledb command.</returns>
        protected override DbCommand CreateNewCommand(String commandText, DbConnection connection)
        {
            return new OleDbCommand(commandText, (OleDbConnection)connection);
        }

        /// <summary>
        /// Creates a new Oledb command.
        /// </summary>
        /// <returns>An Oledb command.</returns>
        protected override DbCommand CreateNewCommand()
        {
            return new OleDbCommand();
        }

        /// <summary>
        /// Creates a new Oledb parameter object without a Oledb type inferring.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>A new DbParameter parameter object.</returns>
        protected override DbParameter CreateNewParameter(String name, object value)
        {
            // Untyped parameters let OleDb infer the type from the value; only GetDataAdapter asks
            // for an explicit type.
            return CreateNewParameter(name, value, false);
        }

        /// <summary>
        /// Creates a new Oledb parameter object.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <param name="assignType">Whether or not to assign a type to the parameter.</param>
        /// <returns>A new Oledb parameter.</returns>
        protected override DbParameter CreateNewParameter(String name, object value, bool assignType)
        {
            OleDbParameter retVal = new OleDbParameter(name, value);

            if (assignType)
            {
                retVal.OleDbType = GetOleDBType(value);
            }

            return retVal;
        }


        /// <summary>
        /// Create a new Oledb command builder.
        /// </summary>
        /// <param name="dataAdapter">The data adapter to initialize the command builder with.</param>
        /// <returns>A new command builder.</returns>
        protected override DbCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter)
        {
            return new OleDbCommandBuilder((OleDbDataAdapter)dataAdapter);
        }

        /// <summary>
        /// Retrieves the Oledb type of the given value type.
        /// </summary>
        /// <param name="value">The value type to retrieve the corresponding OleDb type for.</param>
        /// <returns>The value type's corresponding OleDb type.</returns>
        public static OleDbType GetOleDBType(object value)
        {
            // The checks are independent ifs, but each value matches at most one type, so the
            // order does not matter. Types that are not listed, such as long and byte[], fall back
            // to Variant.
            OleDbType retVal = OleDbType.Variant;

            if (value is String)
            {
                retVal = OleDbType.VarChar;
            }
            if (value is int)
            {
                retVal = OleDbType.Integer;
            }
            if (value is bool)
            {
                retVal = OleDbType.Boolean;
            }
            if (value is DateTime)
            {
                retVal = OleDbType.Date;
            }
            if (value is char)
            {
                retVal = OleDbType.Char;
            }
            if (value is decimal)
            {
                retVal = OleDbType.Decimal;
            }
            if (value is double)
            {
                retVal = OleDbType.Double;
            }
            if (value is Single)
            {
                retVal = OleDbType.Single;
            }
            if (value is byte)
            {
                retVal = OleDbType.UnsignedTinyInt;
            }
            if (value is Guid)
            {
                retVal = OleDbType.Guid;
            }

            return retVal;
        }

        /// <summary>
        /// Retrieves the schema table for a given connection.
        /// </summary>
        /// <param name="connection">The connection that the schema refers to.</param>
        /// <returns>A DataTable containing the schema.</returns>
        protected override DataTable GetSchemaTable(DbConnection connection)
        {
            OleDbConnection conn = (OleDbConnection)connection;
            // The restriction array follows the catalog, schema, table name, table type order of
            // OleDbSchemaGuid.Tables, so only base tables are listed and views are filtered out.
            Object[] restrict = new Object[] { null, null, null, "TABLE" };

            return conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrict);
        }
    }
}
