/*
 * Runs OdbcHelper against a throwaway SQLite file reached through an ODBC driver named SQLite3.
 * Each test instance gets its own temporary database path, and Dispose deletes that file.
 * CreatePeople makes a people table with two rows, and the tests query it, insert, update and
 * delete through the helper, and write changes back through a data adapter. Helper switches to
 * positional question-mark parameters before any command runs. A closing theory checks how CLR
 * values map to OdbcType and OleDbType.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using Xunit;

namespace Klasses.Tests
{
    public class OdbcTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a distinct file; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _database = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so a test that never created the
            // database still disposes cleanly.
            File.Delete(_database);
        }

        private string ConnectionString
        {
            get { return "Driver=SQLite3;Database=" + _database; }
        }

        private OdbcHelper Helper(string connectionString)
        {
            OdbcHelper helper = new OdbcHelper(connectionString);
            // ODBC binds ? markers by position, so values must be passed in the same order as the
            // markers appear in the SQL.
            helper.UseQuestionMarkForParameters();
            helper.AllowParameterNames = false;
            return helper;
        }

        private OdbcHelper CreatePeople()
        {
            OdbcHelper helper = Helper(ConnectionString);
            // AUTOINCREMENT gives Ada id 1 and Alan id 2; later assertions rely on these ids and
            // on the ages 36 and 41.
            helper.ExecuteNonQuery("CREATE TABLE people (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(50), age INT, note VARCHAR(50))");
            Assert.Equal(1, helper.ExecuteNonQuery("INSERT INTO people (name, age) VALUES (?, ?)", "Ada", 36));
            Assert.Equal(1, helper.ExecuteNonQuery("INSERT INTO people (name, age) VALUES (?, ?)", "Alan", 41));
            return helper;
        }

        [Fact]
        public void QueriesThroughOneSharedConnection()
        {
            using (OdbcHelper helper = CreatePeople())
            {
                // The helper keeps one open connection across calls; the Assert.Same after the
                // queries confirms that none of them replaced it.
                System.Data.Common.DbConnection shared = helper.Connection;
                Assert.Equal(ConnectionState.Open, helper.Connection.State);
                Assert.Equal("Alan", helper.ExecuteScalar("SELECT name FROM people WHERE age > ?", 40));
                Assert.Equal("Ada", helper.ExecuteString("SELECT name FROM people WHERE id = ?", 1));
                // A query with no row gives an empty string; SUM(36, 41) = 77, and the non-numeric
                // name 'Ada' falls back to the default -1.
                Assert.Equal("", helper.ExecuteString("SELECT name FROM people WHERE id = ?", 9));
                Assert.Equal(77, helper.ExecuteInteger(-1, "SELECT SUM(age) FROM people"));
                Assert.Equal(-1, helper.ExecuteInteger(-1, "SELECT name FROM people WHERE id = ?", 1));
                Assert.Same(shared, helper.Connection);

                DataSet set = helper.ExecuteDataSet("SELECT name FROM people ORDER BY name");
                Assert.Equal(2, set.Tables[0].Rows.Count);
                DataTable table = helper.ExecuteDataTable("SELECT name, age FROM people WHERE age < ?", 40);
                Assert.Equal("Ada", Assert.Single(table.Select())["name"]);
                DataTable filled = new DataTable();
                helper.FillDataTable(filled, "SELECT id FROM people WHERE name LIKE ?", "A%");
                Assert.Equal(2, filled.Rows.Count);
                Hashtable row = helper.ExecuteRow("SELECT name, age FROM people WHERE id = ?", 2);
                Assert.Equal("Alan", row["name"]);
                // A missing row gives null rather than an empty Hashtable.
                Assert.Null(helper.ExecuteRow("SELECT name FROM people WHERE id = ?", 9));
                Assert.True(helper.HasData("SELECT 1 FROM people WHERE name = ?", "Ada"));
                Assert.False(helper.HasData("SELECT 1 FROM people WHERE name = ?", "Bob"));

                // Reconnect swaps in a new connection and leaves the old one closed.
                helper.Reconnect();
                Assert.NotSame(shared, helper.Connection);
                Assert.Equal(ConnectionState.Closed, shared.State);
                Assert.Equal(2L, Convert.ToInt64(helper.ExecuteScalar("SELECT COUNT(*) FROM people")));
                helper.Disconnect();
                Assert.Null(helper.Connection);
            }

            // With an empty connection string no connection is opened; once the string is set,
            // each query runs without keeping a connection, until Connect is called. The rows
            // still exist because the database file persists between helpers.
            using (OdbcHelper perCall = Helper(""))
            {
                Assert.Null(perCall.Connection);
                perCall.ConnectionString = ConnectionString;
                Assert.Equal("Ada", perCall.ExecuteString("SELECT name FROM people WHERE id = ?", 1));
                Assert.Null(perCall.Connection);
                perCall.Connect();
                Assert.NotNull(perCall.Connection);
            }
        }

        [Fact]
        public void InsertsUpdatesAndDeletes()
        {
            using (OdbcHelper helper = CreatePeople())
            {
                Hashtable values = new Hashtable();
                values["name"] = "Grace";
                values["note"] = null;
                // Grace becomes id 3, and the null note is accepted. Literal values are placed
                // into the SQL text, so "40 + 5" is evaluated by the database: id 4 gets age 45.
                // The overload that names the id column returns the new id, 5.
                Assert.True(helper.ExecuteInsert("people", values));
                Hashtable literals = new Hashtable();
                literals["age"] = "40 + 5";
                Assert.True(helper.ExecuteInsert("people", values, literals));
                Assert.Equal(45, helper.ExecuteInteger(0, "SELECT age FROM people WHERE id = 4"));
                values["name"] = "Edsger";
                Assert.Equal(5, helper.ExecuteInsert("people", "id", values));

                // With identity retrieval off, ScopeIdentity stays null. The true flag marks "20 *
                // 3" as literal SQL, giving 60, and a null value is stored as DBNull.
                helper.RetrieveScopeIdentity = false;
                Assert.True(helper.ExecuteInsert("people",
                    new DBHelperParameter("name", "Barbara", false),
                    new DBHelperParameter("age", "20 * 3", true),
                    new DBHelperParameter("note", null, false)));
                Assert.Null(helper.ScopeIdentity);
                Hashtable barbara = helper.ExecuteRow("SELECT age, note FROM people WHERE name = ?", "Barbara");
                Assert.Equal(60, Convert.ToInt32(barbara["age"]));
                Assert.Equal(DBNull.Value, barbara["note"]);

                Hashtable changes = new Hashtable();
                changes["note"] = "pioneer";
                Hashtable changeLiterals = new Hashtable();
                changeLiterals["age"] = "age + 1";
                // Row 1 gets the note "pioneer", and the literal "age + 1" turns 36 into 37.
                Assert.True(helper.ExecuteUpdate("people", "id", 1, changes, changeLiterals));
                Assert.Equal("pioneer", helper.ExecuteString("SELECT note FROM people WHERE id = 1"));
                Assert.Equal(37, helper.ExecuteInteger(0, "SELECT age FROM people WHERE id = 1"));
                // Row 2's age doubles from 41 to 82; SQLite's || concatenation packs name and age
                // into one string for a single check.
                Assert.True(helper.ExecuteUpdate("people", "id", 2,
                    new DBHelperParameter("name", "Alan T.", false),
                    new DBHelperParameter("note", null, false),
                    new DBHelperParameter("age", "age * 2", true)));
                Assert.Equal("Alan T.|82", helper.ExecuteString("SELECT name || '|' || age FROM people WHERE id = 2"));
                // An update that matches no row returns false.
                Assert.False(helper.ExecuteUpdate("people", "id", 99, new DBHelperParameter("name", "nobody", false)));

                // ExecuteDelete returns the number of rows removed: 1 the first time, 0 once the
                // row is gone.
                Assert.Equal(1, helper.ExecuteDelete("people", "id", 3));
                Assert.Equal(0, helper.ExecuteDelete("people", "id", 3));
                Assert.False(helper.HasData("SELECT 1 FROM people WHERE id = ?", 3));
            }
        }

        [Fact]
        public void DataAdapterWritesChangesBack()
        {
            using (OdbcHelper helper = CreatePeople())
            {
                // The byte parameter 30 selects both people (ages 36 and 41); after one age is
                // edited, Update is expected to write back exactly that one row.
                System.Data.Common.DbDataAdapter adapter = helper.GetDataAdapter("SELECT id, name, age FROM people WHERE age > ?", (byte)30);
                DataTable table = new DataTable();
                adapter.Fill(table);
                Assert.Equal(2, table.Rows.Count);
                table.Rows[0]["age"] = 99;
                Assert.Equal(1, adapter.Update(table));
                Assert.Equal(99, helper.ExecuteInteger(0, "SELECT age FROM people WHERE id = ?", table.Rows[0]["id"]));
            }
        }

        /// <summary>
        /// A null OdbcType marks a value with no ODBC mapping: a long maps to Variant for OLE DB
        /// but makes GetOdbcType throw. The DateTime and decimal checks run again on each row.
        /// </summary>
        [Theory]
        [InlineData("text", OdbcType.VarChar, OleDbType.VarChar)]
        [InlineData(1, OdbcType.Int, OleDbType.Integer)]
        [InlineData(true, OdbcType.Bit, OleDbType.Boolean)]
        [InlineData('c', OdbcType.Char, OleDbType.Char)]
        [InlineData(1.5, OdbcType.Double, OleDbType.Double)]
        [InlineData(1.5f, OdbcType.Real, OleDbType.Single)]
        [InlineData((byte)1, OdbcType.TinyInt, OleDbType.UnsignedTinyInt)]
        [InlineData(1L, null, OleDbType.Variant)]
        public void ProviderTypes(object value, OdbcType? odbcType, OleDbType oleDbType)
        {
            Assert.Equal(oleDbType, OleDBHelper.GetOleDBType(value));
            if (odbcType.HasValue)
            {
                Assert.Equal(odbcType.Value, OdbcHelper.GetOdbcType(value));
            }
            else
            {
                // The expected message is the literal template, with {0} and {1} left unformatted.
                Assert.Equal("Skipping OdbcType {0} on field {1}.",
                    Assert.Throws<DatabaseHelperException>(() => OdbcHelper.GetOdbcType(value)).Message);
            }
            Assert.Equal(OdbcType.DateTime, OdbcHelper.GetOdbcType(DateTime.Now));
            Assert.Equal(OleDbType.Date, OleDBHelper.GetOleDBType(DateTime.Now));
            Assert.Equal(OdbcType.Decimal, OdbcHelper.GetOdbcType(1m));
            Assert.Equal(OleDbType.Decimal, OleDBHelper.GetOleDBType(1m));
        }
    }
}
