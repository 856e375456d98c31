/*
 * Turns raw database values, which may be null or DBNull, into typed values with a fallback. It
 * also pads or trims a DataTable to a set number of rows and wraps a query for SQL Server
 * row-number paging. Every GetDatabase method has a one-argument form that passes a zero, false or
 * empty default to the two-argument form. The paging method checks the sort expression against the
 * table's columns before that text goes into the query.
 */
using System;
using System.Data;
using System.Text;
using System.Globalization;

namespace Klasses
{
    public static class DatabaseRoutines
    {
        public static string GetDatabaseString(object value)
        {
            return GetDatabaseString(value, string.Empty, string.Empty);
        }

        /// <summary>
        /// Null or DBNull gives theDefault. Otherwise a non-empty theFormat is applied with the
        /// current culture, so "{0:N2}" turns 1234.5 into "1,234.50" under an English culture. A
        /// null or empty format falls back to ToString.
        /// </summary>
        public static string GetDatabaseString(object value, string theDefault, string theFormat)
        {
            string result = theDefault;

            if (value != null && !Convert.IsDBNull(value))
            {
                if (theFormat != null && theFormat.Length > 0)
                {
                    result = string.Format(CultureInfo.CurrentCulture, theFormat, value);
                }
                else
                {
                    result = value.ToString();
                }
            }

            return result;
        }

        public static int GetDatabaseInt(object value)
        {
            return GetDatabaseInt(value, 0);
        }

        /// <summary>
        /// Only a boxed int is returned as is; a long, a short or the string "5" all give
        /// theDefault, since no conversion is tried.
        /// </summary>
        public static int GetDatabaseInt(object value, int theDefault)
        {
            int result = theDefault;
            if (value != null && (!Convert.IsDBNull(value)) && value is int)
            {
                result = (int)value;
            }
            return result;
        }

        public static decimal GetDatabaseDecimal(object value)
        {
            return GetDatabaseDecimal(value, 0.0M);
        }


        /// <summary>
        /// Decimal, double, int and float values are converted directly, and anything else is
        /// parsed from its ToString text under the current culture. A double that is NaN, infinite
        /// or outside the decimal range makes the decimal constructor throw OverflowException.
        /// </summary>
        public static decimal GetDatabaseDecimal(object value, decimal theDefault)
        {
            decimal result = theDefault;
            if (value != null && (!Convert.IsDBNull(value)))
            {
                if (value is decimal)
                {
                    result = (decimal)value;
                }
                else if (value is double)
                {
                    result = new decimal((double)value);
                }
                else if (value is int)
                {
                    result = new decimal((int)value);
                }
                else if (value is float)
                {
                    result = new decimal((float)value);
                }
                else if (!decimal.TryParse(value.ToString(), out result))
                {
                    // A failed TryParse leaves result at zero, so the default has to be put back:
                    // for the text "abc" with a default of 5 the answer is 5, not 0.
                    result = theDefault;
                }

            }
            return result;
        }


        public static double GetDatabaseDouble(object value)
        {
            return GetDatabaseDouble(value, 0.0);
        }

        /// <summary>
        /// Only double and decimal are converted; any other type, including int, float or a numeric
        /// string, gives theDefault.
        /// </summary>
        public static double GetDatabaseDouble(object value, double theDefault)
        {
            double result = theDefault;
            if (value != null && (!Convert.IsDBNull(value)))
            {
                if (value is double)
                {
                    result = (double)value;
                }
                else if (value is decimal)
                {
                    result = Decimal.ToDouble((decimal)value);
                }
            }

            return result;
        }




        public static bool GetDatabaseBoolean(object value)
        {
            return GetDatabaseBoolean(value, false);
        }

        /// <summary>
        /// A bool is returned as is, and an int counts as true only when above zero, so -1 is
        /// false. Other values are parsed from their text, which accepts "True" or "false" in any
        /// case but not "1" or "yes".
        /// </summary>
        public static bool GetDatabaseBoolean(object value, bool theDefault)
        {
            bool result = theDefault;
            if (value != null && (!Convert.IsDBNull(value)))
            {
                if (value is bool)
                {
                    result = (bool)value;
                }
                else if (value is int)
                {
                    result = (int)value > 0;
                }
                else if (!bool.TryParse(value.ToString(), out result))
                {
                    // TryParse sets result to false when it fails, so the caller's default is
                    // restored here.
                    result = theDefault;
                }

            }

            return result;
        }




        public static void EnsureDataTableRowCount(DataTable table, int count)
        {
            EnsureDataTableRowCount(table, count, null);
        }

        /// <summary>
        /// Deletes rows past count and appends new rows until Rows.Count reaches count. In each new
        /// row, columns that are neither auto-increment nor nullable get the type default from
        /// GetDefaultValueForType. When correctSchemaTable is given, those two flags are read from
        /// its column of the same name, so it must hold a column for every column of table.
        /// </summary>
        public static void EnsureDataTableRowCount(DataTable table, int count, DataTable correctSchemaTable)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            // Walks down from the last row so that a row removed by Delete does not shift the rows
            // still to visit. Delete removes rows that were only added; other rows stay in the
            // collection, marked as deleted, and still count toward Rows.Count until changes are
            // accepted.
            for (int idx = table.Rows.Count - 1; idx >= count; idx--)
            {
                table.Rows[idx].Delete();
            }

            while (table.Rows.Count < count)
            {
                DataRow row = table.NewRow();
                if (correctSchemaTable == null)
                {
                    foreach (DataColumn col in table.Columns)
                    {
                        if (!col.AutoIncrement && !col.AllowDBNull)
                        {
                            row[col] = DatabaseRoutines.GetDefaultValueForType(col.DataType);
                        }
                    }
                }
                else
                {
                    foreach (DataColumn col in table.Columns)
                    {
                        if (!correctSchemaTable.Columns[col.ColumnName].AutoIncrement && !correctSchemaTable.Columns[col.ColumnName].AllowDBNull)
                        {
                            row[col] = DatabaseRoutines.GetDefaultValueForType(col.DataType);
                        }
                    }
                }
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Gives an empty string, 0, 0M, 0.0 or false for the five types it knows, and null for any
        /// other type.
        /// </summary>
        public static object GetDefaultValueForType(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            object result = null;
            if (type.Equals(typeof(string)))
            {
                result = "";
            }
            else if (type.Equals(typeof(int)))
            {
                result = 0;
            }
            else if (type.Equals(typeof(decimal)))
            {
                result = 0.0M;
            }
            else if (type.Equals(typeof(double)))
            {
                result = 0.0;
            }
            else if (type.Equals(typeof(bool)))
            {
                result = false;
            }

            return result;
        }




        /// <summary>
        /// Clears qb's ordering and adds a ROW_NUMBER column called RowNum, ordered by
        /// sortExpression. It then creates a new SqlQueryBuilder from a SELECT of every name in
        /// columns, qb, the name PagingTable and the sort expression, and adds the RowNum window as
        /// its clause.
        /// </summary>
        public static SqlQueryBuilder ApplyMsSql2005PagingToQueryBuilder(SqlQueryBuilder qb, DataColumnCollection columns, string sortExpression, int startRow, int maxRows)
        {
            ValidateSortExpression(sortExpression, columns);

            // The row order now comes from the ROW_NUMBER window, so qb's own ORDER BY is emptied.
            qb.OrderBy = string.Empty;
            qb.AppendToCommand(", ROW_NUMBER() OVER(ORDER BY " + sortExpression + ") as RowNum");


            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            foreach (DataColumn col in columns)
            {
                StringRoutines.DaisyChain(buf, col.ColumnName, ",");
            }

            SqlQueryBuilder result = new SqlQueryBuilder("SELECT " + buf.ToString(), qb, "PagingTable", sortExpression);
            // ROW_NUMBER counts from 1, so startRow is 1-based: startRow 11 with maxRows 10 keeps
            // RowNum 11 through 20.
            result.AddClause("RowNum BETWEEN @0 AND (@0 + @1) - 1", startRow, maxRows);


            return result;
        }

        /// <summary>
        /// Accepts a comma-separated list in which each term is a column name found in columns,
        /// optionally in square brackets, optionally followed by ASC or DESC in any case. Anything
        /// else throws ArgumentException, including an empty string or a trailing comma, since
        /// either leaves an empty term. "[Name] desc, Id" passes when both columns exist, while
        /// "Name DESC X" fails for having three words.
        /// </summary>
        private static void ValidateSortExpression(string sortExpression, DataColumnCollection columns)
        {
            if (sortExpression == null)
            {
                throw new ArgumentNullException("sortExpression");
            }
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            foreach (string term in sortExpression.Split(','))
            {
                string[] parts = term.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Length > 2)
                {
                    throw new ArgumentException("Invalid sort expression.", "sortExpression");
                }

                string name = parts[0];
                // Brackets are stripped only around a name at least one character long, and a name
                // that still holds "]" is refused.
                if (name.Length > 2 && name.StartsWith("[") && name.EndsWith("]"))
                {
                    name = name.Substring(1, name.Length - 2);
                }
                if (name.IndexOf(']') >= 0 || !columns.Contains(name))
                {
                    throw new ArgumentException("Invalid sort expression.", "sortExpression");
                }

                if (parts.Length == 2
                    && !string.Equals(parts[1], "ASC", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(parts[1], "DESC", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid sort expression.", "sortExpression");
                }
            }
        }
    }
}
