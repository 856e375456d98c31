using System;
using System.Linq;
using System.Data.Odbc;
using System.Data.Common;
using System.Data;

namespace Klasses
{
    /// <summary>
    /// Implements DatabaseHelper for the ODBC provider.
    /// </summary>
    public sealed class OdbcHelper : DatabaseHelper
    {
        /// <summary>
        /// Constructs an OdbcHelper object with the given connection string.
        /// </summary>
        /// <param name="connectionString">The connection string to use.</param>
        public OdbcHelper(string connectionString) :
            base(connectionString)
        {
            // ConnectionString comes from the base constructor. Connect is called only for a
            // non-empty string, so an empty one leaves the helper unconnected.
            if (ConnectionString.Length > 0)
            {
                Connect();
            }
        }

        /// <summary>
        /// Factory method for new connections from the given provider.
        /// </summary>
        /// <returns>A new connection for this provider.</returns>
        protected override DbConnection CreateNewConnection()
        {
            return new OdbcConnection(ConnectionString);
        }

        /// <summary>
		/// Factory method for new data adapters from the given provider.
		/// </summary>
        /// <returns>A new data adapter for the given provider.</returns>
		protected override DbDataAdapter CreateNewDataAdapter()
        {
            return new OdbcDataAdapter();
        }

        /// <summary>
        /// Factory method for new data adapters from the given provider
        /// and with a given command.
        /// </summary>
        /// <param name="cmd">The command to use.</param>
        /// <returns>A new data adapter for the given provider.</returns>
        protected override DbDataAdapter CreateNewDataAdapter(DbCommand cmd)
        {
            // cmd must be an OdbcCommand, as those from CreateNewCommand are. Other DbCommand
            // types throw InvalidCastException.
            return new OdbcDataAdapter((OdbcCommand)cmd);
        }

        /// <summary>
        /// Factory method for a new command for the given DB vendor.
        /// </summary>
        /// <param name="commandText">The command text for the command.</param>
        /// <param name="connection">The connection to use for the command.</param>
        /// <returns>The new command object.</returns>
        protected override DbCommand CreateNewCommand(string commandText, DbConnection connection)
        {
            // connection must be an OdbcConnection, or the cast throws InvalidCastException.
            return new OdbcCommand(commandText, (OdbcConnection)connection);
        }

        /// <summary>
        /// Factory method for a new command for the given DB vendor.
        /// </summary>
        /// <returns>The new command object.</returns>
        protected override DbCommand CreateNewCommand()
        {
            return new OdbcCommand();
        }

        /// <overloads>Factory method for new parameters from the given provider.</overloads>
        /// <summary>
        /// Factory method for new parameters from the given provider.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value for the parameter.</param>
        /// <returns>A new command parameter.</returns>
        protected override DbParameter CreateNewParameter(string name, object value)
        {
            // Without assignType, OdbcParameter infers the parameter type from the value.
            return CreateNewParameter(name, value, false);
        }

        /// <summary>
        /// Factory method for new parameters from the given provider.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value for the parameter.</param>
        /// <param name="assignType">Whether to assign the type of the parameter based on the given value.</param>
        /// <returns>A new command parameter.</returns>
        protected override DbParameter CreateNewParameter(string name, object value, bool assignType)
        {
            // ODBC binds parameters by position to ? markers, so the order in which parameters are
            // added matters more than their names.
            OdbcParameter ret = new OdbcParameter(name, value);
            if (assignType)
            {
                ret.OdbcType = GetOdbcType(value);
            }
            return ret;
        }

        /// <summary>
        /// Factory method for new command builders.
        /// </summary>
        /// <param name="dataAdapter">The data adapter to create the
        /// command builder for.</param>
        /// <returns>The new command builder.</returns>
        protected override DbCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter)
        {
            // dataAdapter must be an OdbcDataAdapter. The builder generates its commands from that
            // adapter's SelectCommand.
            return new OdbcCommandBuilder((OdbcDataAdapter)dataAdapter);
        }

        /// <summary>
        /// Gets the Odbc data type equivalent of the given .NET object.
        /// </summary>
        /// <param name="value">The value to use.</param>
        /// <returns>The Odbc data type.</returns>
        public static OdbcType GetOdbcType(object value)
        {
            // These are exact type tests. Null, long, short, Guid and byte[] match none of them
            // and throw DatabaseHelperException, while a single byte maps to TinyInt.
            OdbcType type = OdbcType.Binary;
            if (value is string)
            {
                type = OdbcType.VarChar;
            }
            else if (value is int)
            {
                type = OdbcType.Int;
            }
            else if (value is bool)
            {
                type = OdbcType.Bit;
            }
            else if (value is DateTime)
            {
                type = OdbcType.DateTime;
            }
            else if (value is char)
            {
                type = OdbcType.Char;
            }
            else if (value is decimal)
            {
                type = OdbcType.Decimal;
            }
            else if (value is double)
            {
                type = OdbcType.Double;
            }
            else if (value is float)
            {
                type = OdbcType.Real;
            }
            else if (value is byte)
            {
                type = OdbcType.TinyInt;
            }
            else
            {
                throw new DatabaseHelperException(Resources.Klasses.OdbcHelperInvalidOdbcType);
            }
            return type;
        }

        /// <summary>
        /// Returns a schema table based on the connection.
        /// </summary>
        /// <param name="connection">The connection with the schema information.</param>
        /// <returns>The schema table.</returns>
        protected override DataTable GetSchemaTable(System.Data.Common.DbConnection connection)
        {
            // Returns the provider's "Tables" metadata collection, one row per table the driver
            // reports.
            return ((OdbcConnection)connection).GetSchema("Tables");
        }
    }
}
