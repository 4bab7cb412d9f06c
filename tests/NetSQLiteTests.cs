/*
 * Runs the SQLite wrapper against a temporary database file: creation SQL, parameterised and plain
 * inserts, one committed and one rolled-back transaction, and queries into a DataTable. A second
 * open of the same file must still find the rows written by the first.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Net.Core.Database;
using Xunit;

public class NetSQLiteTests
{
    [Fact]
    public void CreatesInsertsQueriesAndCommitsOrRollsBack()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        try
        {
            using (SQLite db = new SQLite(file, "CREATE TABLE item (id INTEGER, name TEXT)"))
            {
                db.Execute("INSERT INTO item VALUES (@id, @name)", new[] { new SQLiteParameter("@id", 1), new SQLiteParameter("@name", "one") });
                // Execute calls made after BeginTransaction run inside it, so Rollback removes row
                // 3, while row 4, inserted afterwards, stays.
                SQLiteTransaction transaction = db.BeginTransaction();
                db.Execute("INSERT INTO item VALUES (2, 'two')");
                transaction.Commit();
                transaction = db.BeginTransaction();
                db.Execute("INSERT INTO item VALUES (3, 'three')");
                transaction.Rollback();
                db.Execute("INSERT INTO item VALUES (4, 'four')");

                // @min = 1 matches every row, so the result is rows 1, 2 and 4 in id order.
                DataTable table = db.GetDataTable("SELECT id, name FROM item WHERE id >= @min ORDER BY id", new[] { new SQLiteParameter("@min", 1) });
                Assert.Equal(new[] { "1 one", "2 two", "4 four" }, table.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]));
            }
            // the creation SQL runs only for a new file
            using (SQLite db = new SQLite(file, "CREATE TABLE item (id INTEGER)"))
            {
                Assert.Equal(3, db.GetDataTable("SELECT * FROM item").Rows.Count);
            }
        }
        finally
        {
            // Runs even after a failed assertion, so the temporary database is removed.
            File.Delete(file);
        }
    }
}
