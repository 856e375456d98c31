/*
 * Tests the DatabaseRoutines conversion helpers, EnsureDataTableRowCount and SqlQueryBuilder. In
 * the builder, each clause numbers its own parameters from @0, and Build renumbers them into one
 * sequence across the command, extras and clauses; GetParameters returns the values in that same
 * order. Builders can nest as a derived table or be combined by a union. MS SQL 2005 paging wraps
 * a builder in a ROW_NUMBER query after checking the sort expression against the table's columns.
 */
using System;
using System.Data;
using Xunit;

namespace Klasses.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// Each row records which types a getter converts. GetDatabaseInt converts only the int 12,
        /// GetDatabaseDouble only the double 4.25, and GetDatabaseDecimal converts the int, long
        /// and double; other numeric cases return the passed default 7, 1.5 or 2.5. Only the string
        /// "false" yields false.
        /// </summary>
        [Theory]
        [InlineData(null, "-", 7, 1.5, 2.5, true)]
        [InlineData("x", "x", 7, 1.5, 2.5, true)]
        [InlineData(12, "12", 12, 12.0, 2.5, true)]
        [InlineData(3L, "3", 7, 3.0, 2.5, true)]
        [InlineData(4.25, "4.25", 7, 4.25, 4.25, true)]
        [InlineData("false", "false", 7, 1.5, 2.5, false)]
        public void DatabaseValueConversions(object value, string text, int number, double decimalValue, double doubleValue, bool flag)
        {
            Assert.Equal(text, DatabaseRoutines.GetDatabaseString(value, "-", null));
            Assert.Equal(number, DatabaseRoutines.GetDatabaseInt(value, 7));
            Assert.Equal((decimal)decimalValue, DatabaseRoutines.GetDatabaseDecimal(value, 1.5m));
            Assert.Equal(doubleValue, DatabaseRoutines.GetDatabaseDouble(value, 2.5));
            Assert.Equal(flag, DatabaseRoutines.GetDatabaseBoolean(value, true));
        }

        [Fact]
        public void DatabaseValueDefaultsAndFormats()
        {
            Assert.Equal("", DatabaseRoutines.GetDatabaseString(DBNull.Value));
            // The format string pads 42 to four digits.
            Assert.Equal("0042", DatabaseRoutines.GetDatabaseString(42, "", "{0:0000}"));
            Assert.Equal(0, DatabaseRoutines.GetDatabaseInt(DBNull.Value));
            Assert.Equal(0m, DatabaseRoutines.GetDatabaseDecimal(DBNull.Value));
            // A float and a decimal convert across to decimal and double without loss for these
            // values.
            Assert.Equal(2.5m, DatabaseRoutines.GetDatabaseDecimal(2.5f));
            Assert.Equal(3.25m, DatabaseRoutines.GetDatabaseDecimal(3.25m));
            Assert.Equal(1.5, DatabaseRoutines.GetDatabaseDouble(1.5m));
            Assert.Equal(0.0, DatabaseRoutines.GetDatabaseDouble(DBNull.Value));
            Assert.False(DatabaseRoutines.GetDatabaseBoolean(DBNull.Value));
            Assert.Equal("", DatabaseRoutines.GetDefaultValueForType(typeof(string)));
            Assert.Equal(0, DatabaseRoutines.GetDefaultValueForType(typeof(int)));
            Assert.Equal(0m, DatabaseRoutines.GetDefaultValueForType(typeof(decimal)));
            Assert.Equal(0.0, DatabaseRoutines.GetDefaultValueForType(typeof(double)));
            Assert.Equal(false, DatabaseRoutines.GetDefaultValueForType(typeof(bool)));
            // DateTime has no default here and gives null, while a null type throws.
            Assert.Null(DatabaseRoutines.GetDefaultValueForType(typeof(DateTime)));
            Assert.Throws<ArgumentNullException>(() => DatabaseRoutines.GetDefaultValueForType(null));
        }

        [Fact]
        public void EnsureDataTableRowCountTrimsAndFills()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id", typeof(int)).AutoIncrement = true;
            // The name column forbids DBNull and note allows it; the two columns show the two ways
            // added rows are filled.
            table.Columns.Add("name", typeof(string)).AllowDBNull = false;
            table.Columns.Add("note", typeof(string));
            for (int i = 0; i < 5; i++)
            {
                table.Rows.Add(null, "n" + i, null);
            }

            // Trimming keeps the first rows, n0 and n1.
            DatabaseRoutines.EnsureDataTableRowCount(table, 2);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(new[] { "n0", "n1" }, new[] { table.Rows[0]["name"], table.Rows[1]["name"] });

            // New rows get an empty string in the non-nullable name column and DBNull in the
            // nullable note column; the id column fills itself by auto-increment.
            DatabaseRoutines.EnsureDataTableRowCount(table, 4);
            Assert.Equal(4, table.Rows.Count);
            Assert.Equal("", table.Rows[3]["name"]);
            Assert.Equal(DBNull.Value, table.Rows[3]["note"]);

            // Once changes are accepted, trimmed rows may remain in the Deleted state, so the
            // count is taken through Select(), which skips deleted rows.
            table.AcceptChanges();
            DatabaseRoutines.EnsureDataTableRowCount(table, 1);
            Assert.Equal(1, table.Select().Length);

            DataTable schema = table.Clone();
            schema.Columns["note"].AllowDBNull = false;
            DataTable other = table.Clone();
            // The null rules come from the schema table, so note, non-nullable only there, is
            // filled with an empty string.
            DatabaseRoutines.EnsureDataTableRowCount(other, 1, schema);
            Assert.Equal("", other.Rows[0]["note"]);
        }

        [Fact]
        public void BuildsAndAndOrClausesWithNumberedParameters()
        {
            // The extra text lands after FROM and keeps @0. The clause's @0 and @1 become @1 and
            // @2. Clauses added after SetOrCondition form one parenthesised OR group until
            // SetAndCondition: Paris @3, Lyon @4, Nice @5, and active @6.
            SqlQueryBuilder builder = new SqlQueryBuilder("SELECT *", "people", "name");
            builder.AddExtra("JOIN towns t ON t.id = town AND t.size > @0", 1000);
            builder.AddClause("age > @0 AND age < @1", 18, 65);
            builder.SetOrCondition();
            builder.AddClause("city = @0", "Paris");
            builder.AddClause("city = @0 OR city = @1", "Lyon", "Nice");
            builder.SetAndCondition();
            builder.AddClause("active = @0", true);
            builder.Build();

            Assert.Equal("SELECT *  FROM people  JOIN towns t ON t.id = town AND t.size > @0  WHERE  (age > @1 AND age < @2)  AND  ((city = @3) OR (city = @4 OR city = @5))  AND  (active = @6)  ORDER BY name",
                builder.Query);
            Assert.Equal(new object[] { 1000, 18, 65, "Paris", "Lyon", "Nice", true }, builder.GetParameters());
            Assert.Equal(7, builder.ParametersLength);
        }

        [Fact]
        public void CommandsPrefixesAndPendingOrGroups()
        {
            SqlQueryBuilder builder = new SqlQueryBuilder();
            // The command's parameters come first, so AppendToCommand's @0 becomes @1. Setting
            // Condition directly opens an OR group, and Build closes the group still open at the
            // end; with no ORDER BY, the query ends in a space.
            builder.SetCommand("SELECT a, @0 AS b", "x");
            builder.AppendToCommand(", @0 AS c FROM t", "y");
            builder.Condition = SqlQueryBuilder.ConditionOr;
            builder.AddClause("a = @0", 1);
            builder.AddClause("a = @0", 2);
            builder.Build();
            Assert.Equal("SELECT a, @0 AS b, @1 AS c FROM t  WHERE  ((a = @2) OR (a = @3)) ", builder.Query);
            Assert.Equal(new object[] { "x", "y", 1, 2 }, builder.GetParameters());

            SqlQueryBuilder plain = new SqlQueryBuilder("SELECT *", "t", "");
            // Renumbering follows the chosen prefix: :0 in the second clause becomes :1.
            plain.ParamPrefixCharacter = ":";
            plain.AddClause("a = :0", 1);
            plain.AddClause("b = :0", 2);
            plain.Build();
            Assert.Equal("SELECT *  FROM t  WHERE  (a = :0)  AND  (b = :1) ", plain.Query);

            SqlQueryBuilder unnumbered = new SqlQueryBuilder("SELECT *", "t", "");
            // With numbering off, the clause text is kept as written, but the values are still
            // collected in order.
            unnumbered.NumberParameters = false;
            unnumbered.AddClause("a = ?", 1);
            unnumbered.AddClause("b = ?", 2);
            unnumbered.Build();
            Assert.Equal("SELECT *  FROM t  WHERE  (a = ?)  AND  (b = ?) ", unnumbered.Query);
            Assert.Equal(new object[] { 1, 2 }, unnumbered.GetParameters());

            SqlQueryBuilder empty = new SqlQueryBuilder();
            // A builder with no table or clauses emits only its command.
            empty.AppendToCommand("SELECT @0", 5);
            empty.Build();
            Assert.Equal("SELECT @0 ", empty.Query);
        }

        [Fact]
        public void BuilderAsTableAndUnion()
        {
            SqlQueryBuilder inner = new SqlQueryBuilder("SELECT id, name", "people", "");
            inner.AddClause("age > @0", 18);
            // The inner builder becomes a derived table aliased as adults. SetCommand supplies "t"
            // for the command's @0, the inner 18 becomes @1, and the outer clause's value becomes
            // @2.
            SqlQueryBuilder outer = new SqlQueryBuilder("SELECT name, @0 AS tag", inner, "adults", "name");
            outer.SetCommand("SELECT name, @0 AS tag", "t");
            outer.AddClause("name LIKE @0", "A%");
            outer.Build();
            Assert.Equal("SELECT name, @0 AS tag  FROM (SELECT id, name  FROM people  WHERE  (age > @1) ) AS adults  WHERE  (name LIKE @2)  ORDER BY name",
                outer.Query);
            Assert.Equal(new object[] { "t", 18, "A%" }, outer.GetParameters());

            SqlQueryBuilder a = new SqlQueryBuilder("SELECT id", "a", "");
            a.AddClause("x = @0", 1);
            SqlQueryBuilder b = new SqlQueryBuilder("SELECT id", "b", "");
            b.AddClause("y = @0 OR z = @1", 2, 3);
            // UnionWith joins with UNION ALL, continues numbering into the second builder, wraps
            // the whole in parentheses and orders by id. With no other builder, only the ORDER BY
            // is appended.
            SqlQuery union = a.UnionWith("id", b);
            Assert.Equal("(SELECT id  FROM a  WHERE  (x = @0)  UNION ALL SELECT id  FROM b  WHERE  (y = @1 OR z = @2) ) ORDER BY id", union.Query);
            Assert.Equal(new object[] { 1, 2, 3 }, union.GetParameters());
            Assert.Equal("SELECT id  FROM a  WHERE  (x = @0)  ORDER BY id", a.UnionWith("id").Query);
            Assert.Equal(a.Query, new SqlQuery(a).Query);
        }

        [Fact]
        public void MsSql2005PagingWrapsTheQuery()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id");
            table.Columns.Add("name");
            SqlQueryBuilder query = new SqlQueryBuilder("SELECT id, name", "people", "name");
            query.AddClause("age > @0", 18);

            // The select list is rebuilt from the table columns as "id,name". The values 11 and 10
            // become @1 and @2, so BETWEEN @1 AND (@1 + @2) - 1 covers rows 11 to 20. The sort
            // expression appears both in OVER and in the outer ORDER BY.
            SqlQueryBuilder paged = DatabaseRoutines.ApplyMsSql2005PagingToQueryBuilder(query, table.Columns, "name DESC, [id]", 11, 10);
            paged.Build();
            Assert.Equal("SELECT id,name  FROM (SELECT id, name, ROW_NUMBER() OVER(ORDER BY name DESC, [id]) as RowNum  FROM people  WHERE  (age > @0) ) AS PagingTable  WHERE  (RowNum BETWEEN @1 AND (@1 + @2) - 1)  ORDER BY name DESC, [id]",
                paged.Query);
            Assert.Equal(new object[] { 18, 11, 10 }, paged.GetParameters());
        }

        /// <summary>
        /// Each row breaks the sort expression in a different way: an unknown column, a trailing
        /// statement, an unknown direction word, a stray closing bracket inside a bracketed name,
        /// and empty text.
        /// </summary>
        [Theory]
        [InlineData("missing")]
        [InlineData("name; DROP TABLE people")]
        [InlineData("name UP")]
        [InlineData("[na]me]")]
        [InlineData("")]
        public void PagingRejectsBadSortExpressions(string sortExpression)
        {
            DataTable table = new DataTable();
            table.Columns.Add("name");
            Assert.Throws<ArgumentException>(() => DatabaseRoutines.ApplyMsSql2005PagingToQueryBuilder(
                new SqlQueryBuilder("SELECT name", "t", ""), table.Columns, sortExpression, 1, 10));
        }
    }
}
