/*
 * Checks the database helpers against a live server through ODBC, using RALVAVIK_ODBC or a
 * built-in local connection string. Each test rebuilds its own small people table through People
 * and the asserting Sql helper. It then checks both the SQL text that Cond, ClsSearch and MySQL
 * build and what that text selects or stores once it runs. The other tests cover the
 * AccessODBCTables calls, backup tables with their purge, and CSV export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RALVAVIK.Lib.Database;
using RALVAVIK.Lib.Tools;
using Xunit;

namespace RALVAVIK.Tests
{
    // Runs against the local MariaDB that .ci/mariadb.sh installs, starts and fills with a test database.
    public class LibDatabaseTests
    {
        static readonly string Conn = Environment.GetEnvironmentVariable("RALVAVIK_ODBC")
            ?? "Driver={MariaDB Unicode};Server=localhost;Database=ralvavik_test;User=ralvavik;Password=ralvavik;";

        /// <summary>
        /// Passes the statement as the assertion message, so a failing setup step names the SQL
        /// that failed.
        /// </summary>
        static void Sql(string sql) => Assert.True(AccessODBCTables.ExecuteSQL(Conn, sql, out _).IsOK, sql);

        /// <summary>
        /// Drops and recreates the table on every run so each test starts from the same three rows,
        /// with born and seen left NULL. Each test passes its own table name, so no test sees
        /// another's changes.
        /// </summary>
        static void People(string table)
        {
            Sql("DROP TABLE IF EXISTS " + table);
            Sql("CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(40), age INT, born DATE, seen DATETIME)");
            Sql("INSERT INTO " + table + " (id, name, age) VALUES (1, 'ann', 30), (2, 'O''Neil', 41), (3, 'bob', 52)");
        }

        [Fact]
        public void SearchConditionsSelectTheRightRows()
        {
            People("db_search");
            // FieldCondition trims the value, doubles the apostrophe and adds a trailing % for
            // OptionWildEnding; a value of only spaces gives an empty condition.
            Assert.Equal("(name like 'O''Neil%')", Cond.FieldCondition("name", " O'Neil ", Cond.SearchOptionEnum.OptionWildEnding));
            Assert.Equal("", Cond.FieldCondition("name", "  "));
            // Prepare given false leaves the value unquoted inside spaced brackets, and
            // MakeCondition joins the parts with AND inside one outer pair.
            Assert.Equal("(age > 35 AND ( id < 3 ))", Cond.MakeCondition("age > 35", Cond.Prepare("id", "3", "<", false)));
            var or = new Cond { BracketType = Cond.BracketEnum.Only_multi_item, Delimiter = " OR " };
            Assert.Equal(" ( a OR b ) ", or.ToStr(new List<string> { "a", "b" }));

            var search = new ClsSearch("SELECT name FROM db_search", Cond.Prepare("age", (object)35, ">"), "ORDER BY name")
            {
                CheckedListCondition = or.ToStr(new List<string> { "id = 2", "id = 3" })
            };
            // With XAND, Get_finalSQL ANDs the base condition, the bracketed checked list and the
            // extra condition, then appends the order text; Prepare given an object quotes 35.
            string sql = search.Get_finalSQL(Cond.FieldCondition("name", "o", Cond.SearchOptionEnum.OptionWildBothEnd), Cond.CondEnum.XAND);
            Assert.Equal("SELECT name FROM db_search WHERE (age > '35') AND ( ( id = 2 OR id = 3 ) ) AND ((name like '%o%')) ORDER BY name", sql);
            Assert.True(AccessODBCTables.ExecuteCommand(Conn, sql, out var names).IsOK);
            // Ages above 35 leave ids 2 and 3. '%o%' matches O'Neil only because the server
            // compares without case, and the same collation sorts bob first.
            Assert.Equal(new[] { "bob", "O'Neil" }, names);
            // With no extra condition, checked list or order text, only the base WHERE remains and
            // nothing trails it.
            Assert.Equal("SELECT name FROM db_search WHERE (age > '35')", new ClsSearch("SELECT name FROM db_search", "age > '35'", "").Get_finalSQL("", Cond.CondEnum.XOR));
        }

        [Fact]
        public void LiteralsAndQuotingAreStoredAsGiven()
        {
            People("db_literal");
            var when = new DateTime(2024, 3, 5, 13, 45, 1);
            Assert.Equal("20240305", MySQL.DateLiteral(when));
            Assert.Equal("20240305134501", MySQL.DateTimeLiteral(when));
            DateTime back = default;
            // The round trip keeps only the date part, so it is compared with when.Date; a month
            // of 13 makes FromDateLiteral return false.
            Assert.True(MySQL.FromDateLiteral(MySQL.DateLiteral(when), ref back));
            Assert.Equal(when.Date, back);
            Assert.False(MySQL.FromDateLiteral("20241301", ref back));
            // The text null becomes SQL NULL, while DBNull under type s gives an empty quoted
            // string and an unknown type code gives NULL.
            Assert.Equal("NULL", MySQL.ValueList_null("null", "s"));
            Assert.Equal("''", MySQL.ValueList(DBNull.Value, "s"));
            Assert.Equal("NULL", MySQL.ValueList(5, "x"));
            var culture = CultureInfo.CurrentCulture;
            // Under a comma-decimal culture the decimal still comes out with a point; finally
            // restores the culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal("2.5", MySQL.ValueList(2.5m, "d")); }
            finally { CultureInfo.CurrentCulture = culture; }

            // Row 4 stores an escaped apostrophe, a NULL age, and one DateTime written through t
            // for the DATE column and q for the DATETIME column.
            Sql(string.Format("INSERT INTO db_literal VALUES ({0}, {1}, {2}, {3}, {4})",
                MySQL.ValueList("4", "i"), MySQL.ValueListString("it's"), MySQL.ValueList_null(DBNull.Value, "i"),
                MySQL.ValueList(when, "t"), MySQL.ValueList(when, "q")));
            var t = new DataTable();
            Assert.True(AccessODBCTables.FillDataTable(Conn, "SELECT name, age, born, seen FROM db_literal WHERE id = 4", t, out int n).IsOK);
            Assert.Equal(("it's", DBNull.Value, when.Date, when), (t.Rows[0][0], t.Rows[0][1], (DateTime)t.Rows[0][2], (DateTime)t.Rows[0][3]));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT " + MySQL.ValueList("1", "b") + " = TRUE")));

            Assert.Equal(SQLServerType.MySQL, MySQL.ServerType("Driver={MySQL ODBC 8.0 Unicode Driver};Server=localhost"));
            Assert.Equal(SQLServerType.MsSQL, MySQL.ServerType("Driver={SQL Server};Server=localhost"));
            // The driver named in Conn matches neither recognized driver, so ServerType returns
            // Unknown.
            Assert.Equal(SQLServerType.Unknown, MySQL.ServerType(Conn));
        }

        static object Scalar(string sql)
        {
            Assert.True(AccessODBCTables.ExecuteSQLScalar(Conn, sql, out object v).IsOK, sql);
            return v;
        }

        [Fact]
        public void OdbcHelpersQueryChangeAndBatch()
        {
            People("db_odbc");
            Assert.Equal("O'Neil", Scalar("SELECT name FROM db_odbc WHERE id = 2"));
            Assert.Null(Scalar("SELECT name FROM db_odbc WHERE id = 99"));
            // Ages 41 and 52 exceed 35, so two rows change, to 42 and 53.
            Assert.True(AccessODBCTables.ExecuteSQL(Conn, "UPDATE db_odbc SET age = age + 1 WHERE age > 35", out int changed).IsOK);
            Assert.Equal(2, changed);

            // a batch is one transaction: a failing statement undoes the ones before it
            var bad = AccessODBCTables.ExecuteSQL(Conn, new List<string> { "DELETE FROM db_odbc WHERE id = 1", "", "INSERT INTO db_odbc (id) VALUES (2)" });
            // Key 2 already exists, so the INSERT fails and the message names it.
            Assert.True(bad.IsFail);
            Assert.Contains("INSERT INTO db_odbc (id) VALUES (2)", bad.Msg);
            // A null entry does not stop the batch; this run removes ann and adds zed, leaving ids
            // 2, 3 and 9.
            Assert.True(AccessODBCTables.ExecuteSQL(Conn, new List<string> { "DELETE FROM db_odbc WHERE id = 1", null, "INSERT INTO db_odbc (id, name) VALUES (9, 'zed')" }).IsOK);

            var t = new DataTable();
            AccessODBCTables.FillDataTable(Conn, "SELECT id, age FROM db_odbc", t, out int n);
            // Passing false keeps the rows already in t, so the second fill reads 3 rows into n
            // but t ends with 6, and id 2 appears twice.
            Assert.True(AccessODBCTables.FillDataTable(Conn, "SELECT id, age FROM db_odbc", t, out n, false).IsOK);
            Assert.Equal((3, 6), (n, t.Rows.Count));
            Assert.Equal(42, t.Select("id = 2")[0]["age"]);
            Assert.True(AccessODBCTables.ExecuteCommand(Conn, "SELECT name FROM db_odbc ORDER BY id", out var names).IsOK);
            Assert.Equal(new[] { "O'Neil", "bob", "zed" }, names);
            Assert.True(AccessODBCTables.ExecuteCommand(Conn, "SELECT nope FROM db_odbc", out _).IsFail);

            Assert.True(AccessODBCTables.GetConnection(Conn, out OdbcConnection conn).IsOK);
            Assert.Equal(ConnectionState.Open, conn.State);
            conn.Close();
        }

        [Fact]
        public void BackupTablesAreMadeAndOlderOnesPurged()
        {
            People("db_bk");
            // Leftover db_bk_ tables from earlier runs are dropped so the purge report below is
            // predictable.
            AccessODBCTables.ExecuteCommand(Conn, "SHOW TABLES LIKE 'db_bk_%'", out var before);
            foreach (var old in before) Sql("DROP TABLE " + old);
            Sql("CREATE TABLE db_bk_OC05_134501 (id INT)");   // a backup from 2024-12-05
            Sql("CREATE TABLE db_bk_x (id INT)");
            // Backup_table copies the table into a new db_bk_ table and returns its name; the copy
            // holds all 3 rows, counted as a long.
            Assert.True(MySQL.Backup_table(Conn, "db_bk", out string copy).IsOK);
            Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM " + copy));

            // The purge deletes the older valid backup, keeps the one just made as latest, and
            // leaves the malformed name alone, reporting each table in status.
            Assert.True(MySQL.Purge_older_backup_table(Conn, "db_bk", out string status).IsOK);
            Assert.Contains("[db_bk_OC05_134501] deleted", status);
            Assert.Contains("[db_bk_x] skipped - not a valid backup file", status);
            Assert.Contains("[" + copy + "] skipped - latest backup file", status);
            AccessODBCTables.ExecuteCommand(Conn, "SHOW TABLES LIKE 'db_bk_%'", out var left);
            Assert.Equal(new[] { copy, "db_bk_x" }.OrderBy(x => x), left.OrderBy(x => x));
        }

        [Fact]
        public void TablesExportAsCsv()
        {
            People("db_csv");
            var t = new DataTable();
            AccessODBCTables.FillDataTable(Conn, "SELECT id, name FROM db_csv ORDER BY id", t, out _);
            var file = Path.GetTempFileName();
            Assert.True(DB_SFun.Export_csv(t, file, new ClsArgument("No, Who"), "", ";").IsOK);
            // The given headings come out as No,Who without the space. Each data row ends with
            // ',;', and O'Neil is written as is.
            Assert.Equal(new[] { "No,Who", "1,ann,;", "2,O'Neil,;", "3,bob,;" }, File.ReadAllLines(file));
            // With null headings the column names are used, and tail is added as a last heading.
            Assert.True(DB_SFun.Export_csv(t, file, null, "tail").IsOK);
            Assert.Equal("id,name,tail", File.ReadLines(file).First());
            File.Delete(file);
        }
    }
}
