/*
 * Wraps one System.Data.SQLite connection to a database file, creating the file and running
 * optional schema SQL on first use. The constructor opens the connection once. Execute runs
 * non-query statements and GetDataTable returns query results. Both enlist in the transaction last
 * returned by BeginTransaction while that transaction still reports a connection. Close or Dispose
 * closes and disposes the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace Net.Core.Database
{
    public class SQLite : IDisposable
    {
        private SQLiteConnection sqliteConnection;
        private SQLiteTransaction sqliteTransaction;

        public SQLite(string dataFileSource)
        {
            SQLiteBase(dataFileSource, null, null);
        }

        public SQLite(string dataFileSource, string creationSql)
        {
            SQLiteBase(dataFileSource, null, creationSql);
        }

        public SQLite(string dataFileSource, string connectionString, string creationSql)
        {
            SQLiteBase(dataFileSource, connectionString, creationSql);
        }

        private void SQLiteBase(string dataFileSource, string connectionString, string creationSql)
        {
            // Without a supplied connection string, the default one sets FailIfMissing, so opening
            // relies on the file created just below. The existence check uses dataFileSource even
            // when a custom string is given.
            string cnnStr = string.IsNullOrEmpty(connectionString) ? "Data Source=" + dataFileSource + ";FailIfMissing=True;Pooling=True;" : connectionString;
            bool needCreate = !File.Exists(dataFileSource);
            if (needCreate)
            {
                SQLiteConnection.CreateFile(dataFileSource);
            }

            sqliteConnection = new SQLiteConnection(cnnStr);
            sqliteConnection.Open();

            // Creation SQL runs only for a file this constructor created, so an existing database
            // is not re-initialised.
            if (needCreate)
                if (!string.IsNullOrEmpty(creationSql))
                    Execute(creationSql);
        }

        public SQLiteTransaction BeginTransaction()
        {
            // The transaction is stored so that later commands on this object join it; the caller
            // commits or rolls it back.
            return sqliteTransaction = sqliteConnection.BeginTransaction(IsolationLevel.Serializable);
        }

        public void Close()
        {
            if (sqliteConnection != null)
            {
                sqliteConnection.Close();
                sqliteConnection.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }

        public void Create()
        {
        }

        public int Execute(string strSql)
        {
            SQLiteCommand myCommand = new SQLiteCommand(strSql);
            myCommand.CommandType = CommandType.Text;
            myCommand.Connection = sqliteConnection;

            // Attaches the stored transaction only while its Connection is non-null; otherwise the
            // command runs without one.
            if (sqliteTransaction != null && sqliteTransaction.Connection != null)
            {
                myCommand.Transaction = sqliteTransaction;
            }

            return myCommand.ExecuteNonQuery();
        }

        public int Execute(string strSql, IEnumerable<SQLiteParameter> parameters)
        {
            SQLiteCommand myCommand = null;
            try
            {
                myCommand = new SQLiteCommand(strSql, sqliteConnection);
                if (sqliteTransaction != null && sqliteTransaction.Connection != null)
                {
                    myCommand.Transaction = sqliteTransaction;
                }

                // Parameters are added in enumeration order; a null parameters argument throws
                // before the command runs.
                foreach (SQLiteParameter parameter in parameters)
                {
                    myCommand.Parameters.Add(parameter);
                }

                return myCommand.ExecuteNonQuery();
            }
            finally
            {
                // Clears the collection whether execution succeeded or threw, detaching the
                // caller's parameter objects from this command.
                if (myCommand != null)
                {
                    myCommand.Parameters.Clear();
                }
            }
        }

        public DataTable GetDataTable(string strSql)
        {
            DataSet objDataSet = GetDataSet(strSql);
            // Fill names the first result table "table"; looking it up by that name returns null
            // if no such table was filled.
            DataTable objDataTable = objDataSet.Tables["table"];
            return objDataTable;
        }

        public DataTable GetDataTable(string strSql, IEnumerable<SQLiteParameter> parameters)
        {
            DataSet objDataSet = GetDataSet(strSql, parameters);
            DataTable objDataTable = objDataSet.Tables["table"];
            return objDataTable;
        }

        private DataSet GetDataSet(string strSql)
        {
            SQLiteCommand myCommand = new SQLiteCommand(strSql, sqliteConnection);
            if (sqliteTransaction != null && sqliteTransaction.Connection != null) myCommand.Transaction = sqliteTransaction;
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(myCommand);
            DataSet myDataSet = new DataSet();
            adapter.Fill(myDataSet, "table");
            return myDataSet;
        }

        private DataSet GetDataSet(string strSql, IEnumerable<SQLiteParameter> parameters)
        {
            SQLiteCommand myCommand = null;
            try
            {
                myCommand = new SQLiteCommand(strSql, sqliteConnection);
                if (sqliteTransaction != null && sqliteTransaction.Connection != null)
                {
                    myCommand.Transaction = sqliteTransaction;
                }

                foreach (SQLiteParameter parameter in parameters)
                {
                    myCommand.Parameters.Add(parameter);
                }

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(myCommand);
                DataSet myDataSet = new DataSet();
                adapter.Fill(myDataSet, "table");
                return myDataSet;
            }
            finally
            {
                if (myCommand != null) myCommand.Parameters.Clear();
            }
        }
    }
}
