/*
 * Adapts the generic DatabaseHelper to SQL Server by overriding its factory methods, so the base
 * class works with SqlClient connections, commands, adapters, parameters, command builders and
 * schema lookups. The overrides that take a connection, command or adapter cast it to the
 * SqlClient type, so those objects must come from these same factories. Static helpers also map
 * CLR values to SqlDbType and SQL Server error numbers to readable messages.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Klasses
{
	public sealed class SqlHelper : DatabaseHelper
	{
		public SqlHelper(string connectionString) : base(connectionString)
		{
			// An empty connection string leaves the helper unconnected, so Connect must run later
			// before use.
			if (ConnectionString.Length > 0) Connect();
		}
		
		protected override DbConnection CreateNewConnection()
		{
			return new SqlConnection(ConnectionString);
		}
		
		protected override DbDataAdapter CreateNewDataAdapter()
		{
			return new SqlDataAdapter();
		}
		
		protected override DbDataAdapter CreateNewDataAdapter(DbCommand cmd)
		{
			// The cast requires a SqlCommand, such as one made by CreateNewCommand; any other
			// DbCommand throws InvalidCastException.
			return new SqlDataAdapter((SqlCommand)cmd);
		}
		
		protected override DbCommand CreateNewCommand(string commandText, DbConnection connection)
		{
			return new SqlCommand(commandText, (SqlConnection)connection);
		}
		
		protected override DbCommand CreateNewCommand()
		{
			return new SqlCommand();
		}
		
		protected override DbParameter CreateNewParameter(string name, object value)
		{
			return CreateNewParameter(name, value, false);
		}
		
		protected override DbParameter CreateNewParameter(string name, object value, bool assignType)
		{
			SqlParameter param = new SqlParameter(name, value);
			// Without assignType, SqlParameter infers the type from the value itself; with it, the
			// type comes from the mapping in GetSqlDBType.
			if (assignType) param.SqlDbType = GetSqlDBType(value);
			
			return param;
		}

		protected override DbCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter)
		{
			return new SqlCommandBuilder((SqlDataAdapter)dataAdapter);
		}

		/// <summary>
		/// Looks at the type of object passed and returns the associated SqlDbType
		/// </summary>
		/// <param name="value">Value to check type of</param>
		public static SqlDbType GetSqlDBType(object value)
		{
			var type = SqlDbType.Variant;

			// The first matching test wins; null and unlisted types such as Int64 or Guid stay
			// Variant, e.g. 5L maps to Variant while 5 maps to Int.
			if (value is String)
				type = SqlDbType.VarChar;
			else if (value is Int32)
				type = SqlDbType.Int;
			else if (value is Boolean)
				type = SqlDbType.Bit;
			else if (value is DateTime)
				type = SqlDbType.DateTime;
			else if (value is Char)
				type = SqlDbType.Char;
			else if (value is Decimal)
				type = SqlDbType.Decimal;
			else if (value is Double)
				type = SqlDbType.Float;
			else if (value is Single)
				type = SqlDbType.Real;
			else if (value is Byte)
				type = SqlDbType.TinyInt;

			return type;
		}

		protected override DataTable GetSchemaTable(DbConnection connection)
		{
			return ((SqlConnection)connection).GetSchema("Tables");
		}
		
		public static string GetSqlExceptionMessage(SqlException ex)
		{
			string strRet = "";
				
			// A null exception is treated as number 0, which falls to the default message.
			if (ex != null)
				strRet = GetSqlExceptionMessage(ex.Number);
			else
				strRet = GetSqlExceptionMessage(0);
			
			return strRet;
		}
		
		public static string GetSqlExceptionMessage(Int32 number)
		{
		    var strRet = "An database exception has occurred";
			
			switch (number)
			{
				case 4060:
					strRet = "Invalid Database";
					break;

				case 18456:
					strRet = "Failed to login into database";
					break;

                // Reference constraints (part of key)
				case 547:
					strRet = "Foreign Key Violation";
					break;
					
				// Unique Index/constraint
				// Found a duplicate
                case 2627:
					strRet = "Unique Index or Constraint Violation";					
					break;
                // Unique Index/constraint
                // Found a duplicate
                case 2601:
			        strRet = "Unique Index or Constraint Violation";
			        break;

                default:
					strRet = "An database exception has occurred";
					break;
			}
			
			return strRet;
		}
	}
}
