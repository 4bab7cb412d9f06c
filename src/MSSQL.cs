/*
 * Wraps one SQL Server connection that each constructor opens at once, so a failed open throws
 * from the constructor itself. Queries run through a SqlDataAdapter that fills a DataSet table
 * named "table", and GetFirstData reads the first cell of that result. BeginTransaction keeps the
 * transaction in a field, and every command built afterwards joins it while its Connection is
 * still set, which ends once it is committed or rolled back. Dispose and Close release the
 * connection and then the transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace Net.Core.Database
{
    public class MSSQL : IDisposable
    {
        readonly string ip;
        readonly string schema;
        readonly string user;
        readonly string password;

        public string IP
        {
            get { return ip; }
        }

        public string Schema
        {
            get { return schema; }
        }

        public string User
        {
            get { return user; }
        }

        public string Password
        {
            get { return password; }
        }

        readonly SqlConnection connection = null;

        SqlTransaction transaction = null;

        /// <summary>
        /// Uses 1433, the SQL Server default port.
        /// </summary>
        public MSSQL(string ip, string schema, string user, string password) : this(ip, 1433, schema, user, password)
        {

        }

        public MSSQL(string ip, ushort port, string schema, string user, string password)
        {
            this.ip = ip;
            this.schema = schema;
            this.user = user;
            this.password = password;

            SqlConnectionStringBuilder _builder = new SqlConnectionStringBuilder();
            // DataSource takes the host,port form, for example the host followed by ",1433".
            _builder.DataSource = string.Format("{0},{1}", ip, port);
            _builder.InitialCatalog = schema;
            // With this true, the password stays readable in the connection's ConnectionString
            // after it opens.
            _builder.PersistSecurityInfo = true;
            _builder.UserID = user;
            _builder.Password = password;
            connection = new SqlConnection(_builder.ConnectionString);
            connection.Open();
        }

        public MSSQL(string ip, ushort port, string schema, string user, string password, uint timeout)
        {
            this.ip = ip;
            this.schema = schema;
            this.user = user;
            this.password = password;

            SqlConnectionStringBuilder _builder = new SqlConnectionStringBuilder();
            _builder.DataSource = string.Format("{0},{1}", ip, port);
            _builder.InitialCatalog = schema;
            _builder.PersistSecurityInfo = true;
            _builder.UserID = user;
            _builder.Password = password;
            // ConnectTimeout counts seconds; a timeout above int.MaxValue turns negative in this
            // cast.
            _builder.ConnectTimeout = (int)timeout;
            connection = new SqlConnection(_builder.ConnectionString);
            connection.Open();
        }

        public MSSQL(string connectionString)
        {
            // The properties come from the parsed string, so IP holds the whole DataSource,
            // including any port part.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            ip = builder.DataSource;
            schema = builder.InitialCatalog;
            user = builder.UserID;
            password = builder.Password;
            connection = new SqlConnection(connectionString);
            connection.Open();
        }

        public SqlTransaction BeginTransaction()
        {
            // Uses Serializable isolation; calling this again replaces the stored transaction, and
            // only the latest one is attached to later commands.
            return transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
            }

            // Closing the connection rolls back a transaction that was neither committed nor
            // rolled back; the transaction object is disposed afterwards.
            if (transaction != null)
            {
                transaction.Dispose();
            }
        }

        public bool CheckConnection()
        {
            // Reports only the connection's own state and sends nothing to the server, so a
            // dropped link can still read as Open.
            return connection.State == ConnectionState.Open;
        }

        public DataTable GetDataTable(string strSql)
        {
            DataSet objDataSet = GetDataSet(strSql);
            // The name matches the one GetDataSet passes to Fill; a query returning several result
            // sets puts the later ones in "table1", "table2" and so on, which are ignored here.
            DataTable objDataTable = objDataSet.Tables["table"];
            return objDataTable;
        }

        public DataTable GetDataTable(string strSql, IEnumerable<SqlParameter> parameters)
        {
            DataSet objDataSet = GetDataSet(strSql, parameters);
            DataTable objDataTable = objDataSet.Tables["table"];
            return objDataTable;
        }

        public int Execute(string strSql)
        {
            SqlCommand myCommand = new SqlCommand(strSql);
            myCommand.CommandType = CommandType.Text;
            myCommand.Connection = connection;
            // A committed or rolled-back SqlTransaction has a null Connection, so after that the
            // command runs outside any transaction.
            if (transaction != null && transaction.Connection != null) myCommand.Transaction = transaction;
            return myCommand.ExecuteNonQuery();
        }

        public int Execute(string strSql, IEnumerable<SqlParameter> parameters)
        {
            SqlCommand myCommand = null;
            try
            {
                myCommand = new SqlCommand(strSql, connection);
                if (transaction != null && transaction.Connection != null) myCommand.Transaction = transaction;
                foreach (SqlParameter parameter in parameters)
                    myCommand.Parameters.Add(parameter);
                return myCommand.ExecuteNonQuery();
            }
            finally
            {
                // Clearing detaches the caller's parameters, because a SqlParameter already in one
                // command's collection cannot be added to another; without it the same objects
                // could not be reused in a later call.
                if (myCommand != null) myCommand.Parameters.Clear();
            }
        }

        public string GetFirstData(string strSql)
        {
            DataTable datatable = GetDataTable(strSql);
            // An empty result gives an empty string; a NULL first cell also gives an empty string,
            // since DBNull converts to "".
            if (datatable.Rows.Count == 0)
                return "";
            else
                return datatable.Rows[0].ItemArray[0].ToString();
        }

        public string GetFirstData(string strSql, IEnumerable<SqlParameter> parameters)
        {
            DataTable datatable = GetDataTable(strSql, parameters);
            if (datatable.Rows.Count == 0)
                return "";
            else
                return datatable.Rows[0].ItemArray[0].ToString();
        }

        private DataSet GetDataSet(string strSql)
        {
            SqlCommand myCommand = new SqlCommand(strSql, connection);
            if (transaction != null && transaction.Connection != null) myCommand.Transaction = transaction;
            SqlDataAdapter adapter = new SqlDataAdapter(myCommand);
            DataSet myDataSet = new DataSet();
            // The connection is already open, so Fill leaves it open after reading.
            adapter.Fill(myDataSet, "table");
            return myDataSet;
        }

        private DataSet GetDataSet(string strSql, IEnumerable<SqlParameter> parameters)
        {
            SqlCommand myCommand = null;
            try
            {
                myCommand = new SqlCommand(strSql, connection);
                if (transaction != null && transaction.Connection != null) myCommand.Transaction = transaction;
                foreach (SqlParameter parameter in parameters)
                    myCommand.Parameters.Add(parameter);
                SqlDataAdapter adapter = new SqlDataAdapter(myCommand);
                DataSet myDataSet = new DataSet();
                adapter.Fill(myDataSet, "table");
                return myDataSet;
            }
            finally
            {
                // Same clearing as in Execute, done even when Fill throws.
                if (myCommand != null) myCommand.Parameters.Clear();
            }
        }

        public void Dispose()
        {
            // Lets the class sit in a using block; it does the same as Close.
            Close();
        }
    }
}
