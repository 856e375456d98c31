/*
 * Runs SqlHelper, SqlQueryBuilder paging, and the exception and type mappings against a database
 * server process that is started once per test class. SqlServerStandIn finds the server assembly
 * from the solution root and launches it with dotnet, giving it a free loopback port and a new
 * temporary database file. It then waits until the port accepts TCP connections. xUnit passes this
 * one fixture instance to every test in SqlServerTests and disposes it after the last one, so all
 * tests share one database. Each test therefore creates its own table through Helper.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Klasses.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in of stubs/SqlServer on a free loopback port with a fresh
    /// database file.
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        private readonly Process _server;
        /// <summary>
        /// The file name is unique per fixture, so no run reuses an old database. Dispose deletes
        /// the file.
        /// </summary>
        private readonly string _database = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N") + ".db");

        public SqlServerStandIn()
        {
            // The tests run from tests/Klasses.Tests/bin/<configuration>/net48.
            DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            DirectoryInfo root = output;
            // Climbs parent directories until it reaches the one holding Klasses.sln, the solution
            // root.
            while (!File.Exists(Path.Combine(root.FullName, "Klasses.sln")))
            {
                root = root.Parent;
            }
            // output is the net48 folder, so its parent's name is the build configuration. The
            // server is taken from the build with that same configuration.
            string server = Path.Combine(root.FullName, "stubs", "SqlServer", "bin", output.Parent.Name, "net10.0", "SqlServer.dll");

            // Port must be set before the process starts because it is passed on the command line,
            // together with the quoted database path.
            Port = TcpTests.FreePort();
            _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" " + Port + " \"" + _database + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Stopwatch clock = Stopwatch.StartNew();
            // Polls every 100 ms until a TCP connection is accepted. If 20 seconds pass first, the
            // assertion fails the fixture, and with it every test in the class.
            while (!CanConnect())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "the stand-in did not start");
                Thread.Sleep(100);
            }
        }

        public int Port { get; private set; }

        public string ConnectionString
        {
            get { return "Server=127.0.0.1," + Port + ";User Id=tester;Password=secret"; }
        }

        public void Dispose()
        {
            // Pooled connections are released before the process is killed. WaitForExit runs
            // before File.Delete so that the exited server no longer holds the database file.
            SqlConnection.ClearAllPools();
            _server.Kill();
            _server.WaitForExit();
            File.Delete(_database);
        }

        /// <summary>
        /// Only checks that something accepts connections on the port. A SocketException means the
        /// server is not ready yet.
        /// </summary>
        private bool CanConnect()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    public class SqlServerTests : IClassFixture<SqlServerStandIn>
    {
        private readonly SqlServerStandIn _server;

        public SqlServerTests(SqlServerStandIn server)
        {
            _server = server;
        }

        /// <summary>
        /// Creates the named table and inserts seven rows. Counting i from 0, row i has age 30 + i,
        /// score 1.25 × i, birth year 1900 + i, and is active when i is even; ids run from 1 to 7.
        /// Table names must differ between tests because the class shares one database. The caller
        /// owns and disposes the returned helper.
        /// </summary>
        private SqlHelper Helper(string table)
        {
            SqlHelper helper = new SqlHelper(_server.ConnectionString);
            helper.ExecuteNonQuery("CREATE TABLE " + table + " (id INTEGER PRIMARY KEY AUTOINCREMENT, name NVARCHAR(50) UNIQUE, " +
                "age INT, score DECIMAL(10,2), born DATETIME, active BIT)");
            string[] names = { "Ada", "Alan", "Barbara", "Edsger", "Grace", "John", "Ken" };
            for (int i = 0; i < names.Length; i++)
            {
                // Values bind by position to @0 through @4, and each insert must report exactly
                // one affected row.
                Assert.Equal(1, helper.ExecuteNonQuery("INSERT INTO " + table + " (name, age, score, born, active) VALUES (@0, @1, @2, @3, @4)",
                    names[i], 30 + i, 1.25m * i, new DateTime(1900 + i, 1, 2, 3, 4, 5), i % 2 == 0));
            }
            return helper;
        }

        [Fact]
        public void QueriesThroughOneConnection()
        {
            using (SqlHelper helper = Helper("people"))
            {
                // The helper opens its connection itself and keeps it: the same object is still
                // returned after all the calls below.
                System.Data.Common.DbConnection connection = helper.Connection;
                Assert.Equal(ConnectionState.Open, connection.State);
                // Age 32 is row 2, which is active because 2 is even, so its name is returned.
                Assert.Equal("Barbara", helper.ExecuteScalar("SELECT name FROM people WHERE age = @0 AND active = @1", 32, true));
                // Ages 34 to 36 are rows 4 to 6. The first of these has score 1.25 × 4 = 5 and
                // birth year 1904, and the id column comes back typed as int.
                DataTable table = helper.ExecuteDataTable("SELECT id, name, score, born, active FROM people WHERE age >= @0 ORDER BY id", 34);
                Assert.Equal(new[] { "Grace", "John", "Ken" }, new[] { table.Rows[0]["name"], table.Rows[1]["name"], table.Rows[2]["name"] });
                Assert.Equal(5m, table.Rows[0]["score"]);
                Assert.Equal(new DateTime(1904, 1, 2, 3, 4, 5), table.Rows[0]["born"]);
                Assert.Equal(true, table.Rows[0]["active"]);
                Assert.Equal(typeof(int), table.Columns["id"].DataType);
                Hashtable row = helper.ExecuteRow("SELECT name, age FROM people WHERE name = @0", "Alan");
                Assert.Equal(31, row["age"]);
                // ExecuteRow returns null, not an empty row, when nothing matches.
                Assert.Null(helper.ExecuteRow("SELECT name FROM people WHERE name = @0", "nobody"));
                // Seven inserts leave 7 as the last id.
                Assert.Equal(7, helper.GetLastId("people", "id"));
                Assert.Same(connection, helper.Connection);

                DataTable filled = new DataTable();
                // Ages under 33 are rows 0 to 2. Excluding row 0 by its name leaves two rows.
                helper.GetDataAdapter("SELECT name FROM people WHERE age < @0 AND name <> @1", 33, "Ada").Fill(filled);
                Assert.Equal(2, filled.Rows.Count);
                filled = new DataTable();
                // Parameter values of type long and short both bind, matching ids 5 and 6.
                helper.GetDataAdapter("SELECT name FROM people WHERE id = @0 OR id = @1", 5L, (short)6).Fill(filled);
                Assert.Equal(2, filled.Rows.Count);
                filled = new DataTable();
                // A null value binds as SQL NULL, so @0 IS NULL holds, and only row 6 has age 36.
                helper.GetDataAdapter("SELECT name FROM people WHERE @0 IS NULL AND age = @1", null, (byte)36).Fill(filled);
                Assert.Equal("Ken", Assert.Single(filled.Select())["name"]);
                Assert.Contains("people", helper.GetTableList());
            }
        }

        [Fact]
        public void InsertReturnsTheNewIdentity()
        {
            using (SqlHelper helper = Helper("members"))
            {
                // Setting the third DBHelperParameter argument to true passes the value as SQL
                // text, so age is stored as 42. A null value for score is accepted.
                Assert.True(helper.ExecuteInsert("members",
                    new DBHelperParameter("name", "Frances", false),
                    new DBHelperParameter("age", "20 + 22", true),
                    new DBHelperParameter("score", null, false)));
                // The table already held ids 1 to 7, so this insert gets 8, which is read back
                // through ScopeIdentity.
                Assert.Equal(8, Convert.ToInt32(helper.ScopeIdentity));
                Assert.Equal(42, helper.ExecuteInteger(0, "SELECT age FROM members WHERE id = @0", 8));

                // name is UNIQUE, so inserting the same name again raises error 2627, and
                // GetSqlExceptionMessage maps that number to its text.
                SqlException duplicate = Assert.Throws<SqlException>(() => helper.ExecuteInsert("members", new DBHelperParameter("name", "Frances", false)));
                Assert.Equal(2627, duplicate.Number);
                Assert.Equal("Unique Index or Constraint Violation", SqlHelper.GetSqlExceptionMessage(duplicate));

                helper.ExecuteNonQuery("CREATE TABLE cards (id INTEGER PRIMARY KEY, member INT REFERENCES members(id))");
                // A table with no rows gives 0 as its last id.
                Assert.Equal(0, helper.GetLastId("cards", "id"));
                // No member has id 99, so the reference fails with error 547.
                Assert.Equal(547, Assert.Throws<SqlException>(() => helper.ExecuteNonQuery("INSERT INTO cards (member) VALUES (@0)", 99)).Number);
            }
        }

        [Fact]
        public void PagingReturnsExactlyThePage()
        {
            using (SqlHelper helper = Helper("paged"))
            {
                DataTable columns = new DataTable();
                columns.Columns.Add("id");
                columns.Columns.Add("name");
                SqlQueryBuilder query = new SqlQueryBuilder("SELECT id, name", "paged", "name");
                // Ages 31 and over match rows 1 to 6.
                query.AddClause("age >= @0", 31);
                // Sorted by name descending, those six rows run from row 6 down to row 1. The page
                // asked for here must be the second through fourth of them, which are rows 5, 4
                // and 3.
                SqlQueryBuilder page = DatabaseRoutines.ApplyMsSql2005PagingToQueryBuilder(query, columns.Columns, "name DESC", 2, 3);
                page.Build();
                DataTable rows = helper.ExecuteDataTable(page.Query, page.GetParameters());
                Assert.Equal(new object[] { "John", "Grace", "Edsger" }, new[] { rows.Rows[0]["name"], rows.Rows[1]["name"], rows.Rows[2]["name"] });
                Assert.Equal(3, rows.Rows.Count);
            }
        }

        [Theory]
        [InlineData(4060, "Invalid Database")]
        [InlineData(18456, "Failed to login into database")]
        [InlineData(547, "Foreign Key Violation")]
        [InlineData(2627, "Unique Index or Constraint Violation")]
        [InlineData(2601, "Unique Index or Constraint Violation")]
        [InlineData(0, "An database exception has occurred")]
        public void SqlExceptionMessages(int number, string message)
        {
            // A number with no mapping, such as 0, gives the generic message, and so does a null
            // exception.
            Assert.Equal(message, SqlHelper.GetSqlExceptionMessage(number));
            Assert.Equal("An database exception has occurred", SqlHelper.GetSqlExceptionMessage(null));
        }

        [Theory]
        [InlineData("text", SqlDbType.VarChar)]
        [InlineData(1, SqlDbType.Int)]
        [InlineData(true, SqlDbType.Bit)]
        [InlineData('c', SqlDbType.Char)]
        [InlineData(1.5, SqlDbType.Float)]
        [InlineData(1.5f, SqlDbType.Real)]
        [InlineData((byte)1, SqlDbType.TinyInt)]
        [InlineData(1L, SqlDbType.Variant)]
        public void SqlDbTypes(object value, SqlDbType type)
        {
            // long has no mapping of its own and comes back as Variant.
            Assert.Equal(type, SqlHelper.GetSqlDBType(value));
            Assert.Equal(SqlDbType.DateTime, SqlHelper.GetSqlDBType(DateTime.Now));
            Assert.Equal(SqlDbType.Decimal, SqlHelper.GetSqlDBType(1m));
        }
    }
}
