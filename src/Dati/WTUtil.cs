/*
 * Gives the rest of the program one set of data-access classes that run against either SQL Server
 * or an OLE DB source, plus a pair of static helpers that turn strings into Base64 ciphertext and
 * back. WTConnection picks the provider once, and WTCommand and WTDataAdapter copy that choice by
 * checking which connection object it holds. Each wrapper keeps one field per provider and
 * branches on whether the SQL Server one is null, so it falls through to the OLE DB one otherwise.
 * Transactions come from WTConnection.BeginTrans and are attached either when a WTCommand is built
 * or through WTDataAdapter.SetTransaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Text;

namespace Updater.Dati
{
	/// <summary>
	/// Summary description for WTTransaction.
	/// </summary>
    public class WTTransaction
	{

        /// <summary>
        /// Each constructor sets just one of these, and Commit and Rollback test _sqlTrans first,
        /// so the other stays null for the life of the object.
        /// </summary>
        private SqlTransaction _sqlTrans;
        private OleDbTransaction _oleDbTrans;

        /// <summary>
        /// Normally reached through WTConnection.BeginTrans, which passes the transaction it has
        /// just opened on the SQL Server connection.
        /// </summary>
        public WTTransaction(SqlTransaction sql)
        {
            _sqlTrans = sql;
        }

        public WTTransaction(OleDbTransaction oledb)
        {
            _oleDbTrans = oledb;
        }

        /// <summary>
        /// If _sqlTrans is null the OLE DB transaction is used, so a WTTransaction built with a
        /// null argument throws NullReferenceException here.
        /// </summary>
        public void Commit()
        {
            if (_sqlTrans != null)
            {
                _sqlTrans.Commit();
            }
            else
            {
                _oleDbTrans.Commit();
            }
        }

        public void Rollback()
        {
            if (_sqlTrans != null)
            {
                _sqlTrans.Rollback();
            }
            else
            {
                _oleDbTrans.Rollback();
            }
        }

        /// <summary>
        /// Read by WTCommand's transaction constructor and by WTDataAdapter.SetTransaction to reach
        /// the provider-specific object; the property for the other provider returns null.
        /// </summary>
        public SqlTransaction sql { get { return _sqlTrans; } }
        public OleDbTransaction oleDb { get { return _oleDbTrans; } }
	}

    public class WTConnection
    {

        /// <summary>
        /// The constructor creates exactly one of these two, and every method tests _sqlConn first
        /// to tell which one exists.
        /// </summary>
        private SqlConnection _sqlConn;
        private OleDbConnection _oleDbConn;
        /// <summary>
        /// Kept unchanged so the connectionString property returns exactly what the caller passed
        /// in.
        /// </summary>
        private string _cnn;

        /// <summary>
        /// The provider is chosen by a case-sensitive search for "Provider" anywhere in the string,
        /// e.g. "Provider=X;Data Source=file" goes to OLE DB, while "Data Source=.;Integrated
        /// Security=true" goes to SqlConnection; a null string throws at IndexOf.
        /// </summary>
        public WTConnection(string connString)
        {
            _cnn = connString;
            if (connString.IndexOf("Provider") >= 0)
            {
                _oleDbConn = new OleDbConnection(_cnn);
            }
            else
            {
                _sqlConn = new SqlConnection(connString);
            }
        }

        /// <summary>
        /// True only when the constructor found "Provider" in the string and built an
        /// OleDbConnection.
        /// </summary>
        public bool isOleDb()
        {
            return (_oleDbConn != null);
        }

        public string connectionString { get { return _cnn; } }

        public SqlConnection sql { get { return _sqlConn; } }

        public OleDbConnection oleDb{ get { return _oleDbConn; } }


        /// <summary>
        /// Because the constructor always builds one of the two connections, one of these branches
        /// always has an object to close.
        /// </summary>
        public void Close()
        {
            if (_sqlConn != null)
            {
                _sqlConn.Close();
            }
            else
            {
                _oleDbConn.Close();
            }
        }

        /// <summary>
        /// The class does not implement IDisposable, so it cannot go in a using block and callers
        /// have to call this themselves.
        /// </summary>
        public void Dispose()
        {
            if (_sqlConn != null)
            {
                _sqlConn.Dispose();
            }
            else
            {
                _oleDbConn.Dispose();
            }
        }

        /// <summary>
        /// The connection must already be open, because the provider's BeginTransaction throws
        /// InvalidOperationException on a closed connection; exceptions reach the caller unchanged.
        /// </summary>
        public WTTransaction BeginTrans()
        {
            SqlTransaction sTrans;
            OleDbTransaction oleTrans;
            if (_sqlConn != null)
            {
                try
                {
                    sTrans = _sqlConn.BeginTransaction();
                    return new WTTransaction(sTrans);
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                oleTrans = _oleDbConn.BeginTransaction();
                return new WTTransaction(oleTrans);
            }
        }

        /// <summary>
        /// Reports the underlying connection's state, and Closed only when there is no connection
        /// object.
        /// </summary>
        public System.Data.ConnectionState State
        {
            get
            {
                if (_sqlConn!= null)
                {
                    return _sqlConn.State;
                }
                else
                {
                    if (oleDb!= null)
                    {
                        return _oleDbConn.State;
                    }
                    else
                    {
                        return  ConnectionState.Closed;
                    }
                }
            }
        }

        /// <summary>
        /// Opens only from Closed, so calling it on an already open connection does nothing, and a
        /// connection in any other state, such as Broken, is left as it is.
        /// </summary>
        public void Open()
        {
            if (_sqlConn != null)
            {
                if (_sqlConn.State == ConnectionState.Closed)
                {
                    _sqlConn.Open();
                }
            }
            else
            {
                if ( _oleDbConn != null)
                {
                    if (_oleDbConn.State == ConnectionState.Closed)
                    {
                        _oleDbConn.Open();
                    }
                }
            }
        }

    }

    /// <summary>
    /// These fields hold the builder so that it stays attached to the adapter; once attached, it
    /// generates insert, update and delete statements from the adapter's select command when Update
    /// runs.
    /// </summary>
    public class WTCommandBuilder
    {
        private SqlCommandBuilder _cmd;
        private OleDbCommandBuilder _cmdOleDb;

        /// <summary>
        /// The adapter needs a select command that returns a primary key or unique column,
        /// otherwise the generated commands fail when WTDataAdapter.update is called.
        /// </summary>
        public WTCommandBuilder(WTDataAdapter da)
        {


            if (da.sqlAdapter != null)
            {
                _cmd = new SqlCommandBuilder(da.sqlAdapter);
            }
            else
            {
                _cmdOleDb = new OleDbCommandBuilder(da.oleDbDataAdapter);
            }
        }

        /// <summary>
        /// This overload creates no builder and leaves both fields null; it puts the three given
        /// commands straight on the adapter, so they must have been built on a connection of the
        /// same provider or null is assigned.
        /// </summary>
        public WTCommandBuilder(WTDataAdapter da, WTCommand sqlInsertCommand, WTCommand sqlDeleteCommand, WTCommand sqlUpdateCommand)
        {
            if (da.sqlAdapter != null)
            {
                da.sqlAdapter.InsertCommand = sqlInsertCommand.sqlCommand;
                da.sqlAdapter.DeleteCommand = sqlDeleteCommand.sqlCommand;
                da.sqlAdapter.UpdateCommand = sqlUpdateCommand.sqlCommand;
            }
            else
            {
                da.oleDbDataAdapter.InsertCommand = sqlInsertCommand.oledbCommand;
                da.oleDbDataAdapter.DeleteCommand = sqlDeleteCommand.oledbCommand;
                da.oleDbDataAdapter.UpdateCommand = sqlUpdateCommand.oledbCommand;
            }

        }
    }

    public class WTDataAdapter
    {
        private SqlDataAdapter _da;
        private OleDbDataAdapter _daOleDb;

        /// <summary>
        /// The query string becomes the adapter's SelectCommand text, bound to whichever connection
        /// object xConn holds.
        /// </summary>
        public WTDataAdapter(string queryString, WTConnection xConn)
        {

            if (xConn.sql != null)
            {
                _da = new SqlDataAdapter(queryString, xConn.sql);
            }
            else
            {
                _daOleDb = new OleDbDataAdapter(queryString, xConn.oleDb);
            }
        }

        public SqlDataAdapter sqlAdapter
        {
            get
            {
                return _da;
            }
        }

        public OleDbDataAdapter oleDbDataAdapter
        {
            get
            {
                return _daOleDb;
            }
        }

        /// <summary>
        /// Takes the provider-specific command out of the WTCommand; a WTCommand built for the
        /// other provider gives null here, which clears the adapter's insert command.
        /// </summary>
        public void SetInsertCommand(WTCommand comm)
        {
            if (_da != null)
            {
                _da.InsertCommand = comm.sqlCommand;
            }
            else
            {
                if (_daOleDb != null)
                {
                    _daOleDb.InsertCommand = comm.oledbCommand;
                }
            }
        }

        public void SetDeleteCommand(WTCommand comm)
        {
            if (_da != null)
            {
                _da.DeleteCommand = comm.sqlCommand;
            }
            else
            {
                if (_daOleDb != null)
                {
                    _daOleDb.DeleteCommand = comm.oledbCommand;
                }
            }
        }

        public void SetUpdateCommand(WTCommand comm)
        {
            if (_da != null)
            {
                _da.UpdateCommand = comm.sqlCommand;
            }
            else
            {
                if (_daOleDb != null)
                {
                    _daOleDb.UpdateCommand = comm.oledbCommand;
                }
            }
        }
        /// <summary>
        /// Replaces the command built from the constructor's query, so anything set earlier through
        /// SetCommandText or AddSelectParameter is dropped along with it.
        /// </summary>
        public void SetSelectCommand(WTCommand comm)
        {
            if (_da != null)
            {
                _da.SelectCommand = comm.sqlCommand;
            }
            else
            {
                if (_daOleDb != null)
                {
                    _daOleDb.SelectCommand = comm.oledbCommand;
                }
            }
        }

        /// <summary>
        /// The adapter opens a closed connection for the fill and closes it again afterwards, but
        /// leaves an already open one open; the catch rethrows unchanged.
        /// </summary>
        public void Fill(DataTable dt)
        {
            try
            {
                if (_da != null)
                {
                    _da.Fill(dt);
                }
                else
                {
                    _daOleDb.Fill(dt);

                }
            }
            catch
            {
                throw;
            }
        }

        public void Fill(DataSet ds)
        {
            if (_da != null)
            {
                _da.Fill(ds);
            }
            else
            {
                _daOleDb.Fill(ds);

            }
        }

        /// <summary>
        /// Rows go into the table with the given name in the DataSet, and that table is created if
        /// it does not exist.
        /// </summary>
        public void Fill(DataSet ds, string sNameDataTable)
        {
            if (_da != null)
            {
                _da.Fill(ds, sNameDataTable);
            }
            else
            {
                _daOleDb.Fill(ds, sNameDataTable);

            }
        }

        /// <summary>
        /// Disposes only the adapter; the connection and commands passed to it stay with their
        /// owners.
        /// </summary>
        public void Dispose()
        {
            if (_da != null)
            {
                _da.Dispose();

            }
            else
            {
                _daOleDb.Dispose();

            }

        }

        /// <summary>
        /// Returns the number of rows saved; a row that is added, changed or deleted needs the
        /// matching command, set through WTCommandBuilder or the Set*Command methods, or the
        /// provider throws.
        /// </summary>
        public int update(DataSet ds)
        {
            if (_da != null)
            {
                return _da.Update(ds);
            }
            else
            {
                return _daOleDb.Update(ds);
            }
        }

        public int update(DataTable dt)
        {
            if (_da != null)
            {
                return _da.Update(dt);
            }
            else
            {
                return _daOleDb.Update(dt);
            }
        }

        /// <summary>
        /// Only the text changes; parameters already added to the select command stay in place for
        /// the new text.
        /// </summary>
        public void SetCommandText(String cmd)
        {
            if (_da != null)
            {
                _da.SelectCommand.CommandText = cmd;
            }
            else
            {
                _daOleDb.SelectCommand.CommandText = cmd;
            }

        }

        /// <summary>
        /// On OLE DB, types not listed below fall back to VarChar, so for example SqlDbType.Bit is
        /// sent as VarChar here, while WTCommand.AddParameter maps it to Boolean; OLE DB also binds
        /// parameters by position, so they must be added in the order of the query's placeholders.
        /// </summary>
        public void AddSelectParameter(String name, SqlDbType type, Object v)
        {
            if (_da != null)
            {
                _da.SelectCommand.Parameters.Add(name, type);
                _da.SelectCommand.Parameters[name].Value = v;
            }
            else
            {
                OleDbType xtype = OleDbType.VarChar;
                switch (type)
                {
                    case SqlDbType.DateTime:
                        xtype = OleDbType.Date;
                        break;
                    case SqlDbType.Decimal:
                        xtype = OleDbType.Decimal;
                        break;
                    case SqlDbType.Float:
                        xtype = OleDbType.Double;
                        break;
                    case SqlDbType.Image:
                        xtype = OleDbType.Binary;
                        break;
                    case SqlDbType.Int:
                        xtype = OleDbType.Integer;
                        break;
                    case SqlDbType.UniqueIdentifier:
                        xtype = OleDbType.Guid;
                        break;

                }
                _daOleDb.SelectCommand.Parameters.Add(name, xtype);
                _daOleDb.SelectCommand.Parameters[name].Value = v;

            }

        }

        /// <summary>
        /// Updates only the insert, update and delete commands that already exist, so it has to
        /// come after the Set*Command calls; the SQL Server provider refuses to run a command whose
        /// Transaction differs from the connection's pending one.
        /// </summary>
        public void SetTransaction(WTTransaction t)
        {
            if (_da != null)
            {
                _da.SelectCommand.Transaction = t.sql;
                if (_da.InsertCommand != null)
                {
                    _da.InsertCommand.Transaction = t.sql;
                }
                if (_da.UpdateCommand != null)
                {
                    _da.UpdateCommand.Transaction = t.sql;
                }
                if (_da.DeleteCommand != null)
                {
                    _da.DeleteCommand.Transaction = t.sql;
                }

            }
            else
            {
                _daOleDb.SelectCommand.Transaction = t.oleDb;
                if (_daOleDb.InsertCommand != null)
                {
                    _daOleDb.InsertCommand.Transaction = t.oleDb;
                }
                if (_daOleDb.UpdateCommand != null)
                {
                    _daOleDb.UpdateCommand.Transaction = t.oleDb;
                }
                if (_daOleDb.DeleteCommand != null)
                {
                    _daOleDb.DeleteCommand.Transaction = t.oleDb;
                }

            }
        }
    }

    /// <summary>
    /// Wraps a reader opened by WTCommand.ExecuteReader; only the constructor's provider field is
    /// set, and the Get methods take zero-based column ordinals.
    /// </summary>
    public class WTDataReader
    {
        private SqlDataReader _sqlDr;
        private OleDbDataReader _oledbDr;

        public WTDataReader(SqlDataReader dr)
        {
            _sqlDr = dr;
        }

        public WTDataReader(OleDbDataReader dr)
        {
            _oledbDr = dr;
        }

        /// <summary>
        /// Moves to the next row and returns false once the rows run out; the Get methods read only
        /// the current row.
        /// </summary>
        public bool Read()
        {
            if (_sqlDr != null)
            {
                return _sqlDr.Read();
            }
            else
            {
                return _oledbDr.Read();
            }
        }

        /// <summary>
        /// Closing the reader frees the connection for other commands, since by default a SQL
        /// Server connection allows only one open reader at a time.
        /// </summary>
        public void Close()
        {
            if (_sqlDr != null)
            {
                _sqlDr.Close();
            }
            else
            {
                _oledbDr.Close();
            }
        }

        /// <summary>
        /// The column must hold text; no conversion is done, and a NULL value makes the provider
        /// throw.
        /// </summary>
        public String GetString(int i)
        {
            if (_sqlDr != null)
            {
                return _sqlDr.GetString(i);
            }
            else
            {
                return _oledbDr.GetString(i);
            }
        }

        public Guid GetGuid(int i)
        {
            if (_sqlDr != null)
            {
                return _sqlDr.GetGuid(i);
            }
            else
            {
                return _oledbDr.GetGuid(i);
            }
        }

        /// <summary>
        /// The column must really be a 32-bit integer, since GetInt32 does not convert other
        /// numeric types.
        /// </summary>
        public int GetInt(int i)
        {
            if (_sqlDr != null)
            {
                return _sqlDr.GetInt32(i);
            }
            else
            {
                return _oledbDr.GetInt32(i);
            }
        }

        /// <summary>
        /// Needs a double-precision column, such as SQL Server float; a decimal or integer column
        /// makes the provider throw.
        /// </summary>
        public double GetDouble(int i)
        {
            if (_sqlDr != null)
            {
                return _sqlDr.GetDouble(i);
            }
            else
            {
                return _oledbDr.GetDouble(i);
            }

        }

        public Decimal GetDecimal(int i)
        {
            if (_sqlDr != null)
            {
                return _sqlDr.GetDecimal(i);
            }
            else
            {
                return _oledbDr.GetDecimal(i);
            }
        }
    }

    /// <summary>
    /// Holds one provider command chosen from the WTConnection passed to the constructor; the
    /// parameter methods take SQL Server types and translate them for OLE DB.
    /// </summary>
    public class WTCommand
    {
        SqlCommand _sqlCmd;
        OleDbCommand _oleDbCmd;

        public SqlCommand sqlCommand { get { return _sqlCmd; } }
        public OleDbCommand oledbCommand { get { return _oleDbCmd; } }


        /// <summary>
        /// Setting StoredProcedure, for example, makes the provider treat the query string as a
        /// procedure name.
        /// </summary>
        public System.Data.CommandType CommandType
        {
            get
            {
                if (_sqlCmd != null)
                {
                    return _sqlCmd.CommandType;
                }
                else
                {
                    return _oleDbCmd.CommandType;
                }
            }
            set
            {
                if (_sqlCmd != null)
                {
                    _sqlCmd.CommandType = value;
                }
                else
                {
                    _oleDbCmd.CommandType = value;
                }
            }
        }

        /// <summary>
        /// The sourceColumn links the parameter to a DataTable column, so when a WTDataAdapter runs
        /// this command each row supplies its own value; on OLE DB, types not listed fall back to
        /// Char, e.g. NVarChar becomes Char.
        /// </summary>
        public void AddParameter(string parameterName, SqlDbType sqlDbType, int size, string sourceColumn)
        {
            if (_sqlCmd != null)
            {
                _sqlCmd.Parameters.Add(parameterName, sqlDbType, size, sourceColumn);
            }
            else
            {
                OleDbType xOleDbType = OleDbType.Char;
                switch (sqlDbType)
                {
                    case SqlDbType.Char:
                        xOleDbType = OleDbType.Char;
                        break;
                    case SqlDbType.DateTime:
                        xOleDbType = OleDbType.Date;
                        break;
                    case SqlDbType.Decimal:
                        xOleDbType = OleDbType.Decimal;
                        break;
                    case SqlDbType.Float:
                        xOleDbType = OleDbType.Double;
                        break;
                    case SqlDbType.Bit:
                        xOleDbType = OleDbType.Boolean;
                        break;
                    case SqlDbType.Int:
                        xOleDbType = OleDbType.Integer;
                        break;
                    case SqlDbType.UniqueIdentifier:
                        xOleDbType = OleDbType.Guid;
                        break;
                    case SqlDbType.VarChar:
                        xOleDbType = OleDbType.VarChar;
                        break;

                }
                _oleDbCmd.Parameters.Add(parameterName, xOleDbType, size, sourceColumn);
            }
        }

        /// <summary>
        /// Adds the parameter and sets its value at once, using the same OLE DB type mapping as the
        /// other overloads.
        /// </summary>
        public void AddParameter(string parameterName, SqlDbType sqlDbType, int size, object valore)
        {
            if (_sqlCmd != null)
            {
                _sqlCmd.Parameters.Add(parameterName, sqlDbType, size);
                _sqlCmd.Parameters[parameterName].Value = valore;
            }
            else
            {
                OleDbType xOleDbType = OleDbType.Char;
                switch (sqlDbType)
                {
                    case SqlDbType.Char:
                        xOleDbType = OleDbType.Char;
                        break;
                    case SqlDbType.DateTime:
                        xOleDbType = OleDbType.Date;
                        break;
                    case SqlDbType.Decimal:
                        xOleDbType = OleDbType.Decimal;
                        break;
                    case SqlDbType.Float:
                        xOleDbType = OleDbType.Double;
                        break;
                    case SqlDbType.Bit:
                        xOleDbType = OleDbType.Boolean;
                        break;
                    case SqlDbType.Int:
                        xOleDbType = OleDbType.Integer;
                        break;
                    case SqlDbType.UniqueIdentifier:
                        xOleDbType = OleDbType.Guid;
                        break;
                    case SqlDbType.VarChar:
                        xOleDbType = OleDbType.VarChar; ;
                        break;

                }
                _oleDbCmd.Parameters.Add(parameterName, xOleDbType, size);
                _oleDbCmd.Parameters[parameterName].Value = valore;

               
                    
            }
        }

        /// <summary>
        /// Leaves the value unset, so SetParameter has to supply it before the command runs.
        /// </summary>
        public void AddParameter(string parameterName, SqlDbType sqlDbType, int size)
        {
            if (_sqlCmd != null)
            {
                _sqlCmd.Parameters.Add(parameterName, sqlDbType, size);
            }
            else
            {

                OleDbType xOleDbType = OleDbType.Char;
                switch (sqlDbType)
                {
                    case SqlDbType.Char:
                        xOleDbType = OleDbType.Char;
                        break;
                    case SqlDbType.DateTime:
                        xOleDbType = OleDbType.Date;
                        break;
                    case SqlDbType.Decimal:
                        xOleDbType = OleDbType.Decimal;
                        break;
                    case SqlDbType.Float:
                        xOleDbType = OleDbType.Double;
                        break;
                    case SqlDbType.Bit:
                        xOleDbType = OleDbType.Boolean;
                        break;
                    case SqlDbType.Int:
                        xOleDbType = OleDbType.Integer;
                        break;
                    case SqlDbType.UniqueIdentifier:
                        xOleDbType = OleDbType.Guid;
                        break;
                    case SqlDbType.VarChar:
                        xOleDbType = OleDbType.VarChar; ;
                        break;

                }
                _oleDbCmd.Parameters.Add(parameterName, xOleDbType, size);
            }
        }

        /// <summary>
        /// The name must match a parameter added earlier; if none matches, the collection's indexer
        /// throws instead of adding one.
        /// </summary>
        public void SetParameter(string parameterName, object valore)
        {
            if (_sqlCmd != null)
            {
                _sqlCmd.Parameters[parameterName].Value = valore;
            }
            else
            {
                _oleDbCmd.Parameters[parameterName].Value = valore;
            }
        }

        /// <summary>
        /// Binds the command to whichever provider connection xConn holds, so it always matches
        /// that connection's provider.
        /// </summary>
        public WTCommand(string queryString, WTConnection xConn)
        {
            if (xConn.sql != null)
            {
                _sqlCmd = new SqlCommand(queryString, xConn.sql);
            }
            else
            {

                _oleDbCmd = new OleDbCommand(queryString, xConn.oleDb);

            }
        }

        /// <summary>
        /// The transaction must come from BeginTrans on the same connection; a WTTransaction for
        /// the other provider passes null.
        /// </summary>
        public WTCommand(string queryString, WTConnection xConn, WTTransaction xTrans)
        {
            if (xConn.sql != null)
            {
                _sqlCmd = new SqlCommand(queryString, xConn.sql, xTrans.sql);
            }
            else
            {
                _oleDbCmd = new OleDbCommand(queryString, xConn.oleDb, xTrans.oleDb);
            }
        }

        /// <summary>
        /// A closed connection is opened here and left open, so the caller must close both the
        /// reader and the connection; null comes back when the connection is in neither the Closed
        /// nor the Open state, e.g. Broken.
        /// </summary>
        public WTDataReader ExecuteReader()
        {
            if (_sqlCmd != null)
            {

                if (_sqlCmd.Connection.State == ConnectionState.Closed)
                {
                    _sqlCmd.Connection.Open();
                }
                if (_sqlCmd.Connection.State == ConnectionState.Open)
                {
                    SqlDataReader dr = _sqlCmd.ExecuteReader();
                    WTDataReader xDr = new WTDataReader(dr);
                    return xDr;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (_oleDbCmd.Connection.State == ConnectionState.Closed)
                {
                    _oleDbCmd.Connection.Open();
                }
                if (_oleDbCmd.Connection.State == ConnectionState.Open)
                {
                    OleDbDataReader dr = _oleDbCmd.ExecuteReader();
                    WTDataReader xDr = new WTDataReader(dr);
                    return xDr;

                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike ExecuteReader and ExecuteScalar this does not open the connection, so Open must
        /// be called first; it returns the rows affected, or -1 for statements that change no rows.
        /// </summary>
        public int ExecuteNonQuery()
        {
            if (_sqlCmd != null)
            {
                return _sqlCmd.ExecuteNonQuery();
            }
            else
            {
                return _oleDbCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens a closed connection the same way ExecuteReader does and leaves it open; the result
        /// is the first column of the first row, null when there are no rows or the connection
        /// cannot be used, and DBNull for a NULL value.
        /// </summary>
        public object ExecuteScalar()
        {
            if (_sqlCmd != null)
            {
                if (_sqlCmd.Connection.State == ConnectionState.Closed)
                {
                    _sqlCmd.Connection.Open();
                }
                if (_sqlCmd.Connection.State == ConnectionState.Open)
                {
                    return _sqlCmd.ExecuteScalar();
                }
            }
            else
            {
                if (_oleDbCmd.Connection.State == ConnectionState.Closed)
                {
                    _oleDbCmd.Connection.Open();
                }
                if (_oleDbCmd.Connection.State == ConnectionState.Open)
                {
                    return _oleDbCmd.ExecuteScalar();
                }
            }
            // Reached only when the connection is neither Closed nor Open after the check above,
            // so callers must handle null here.
            return null;

        }

    }

    /// <summary>
    /// Turns strings into Base64 ciphertext and back with one fixed key; encrypt and decript have
    /// to build the key in the same way, or decryption fails.
    /// </summary>
    public class cryptSupport
    {
        /// <summary>
        /// An empty string maps to an empty string; a null string is not equal to "", so it reaches
        /// GetBytes and throws ArgumentNullException.
        /// </summary>
        public static string encrypt(String readableValue)
        {
            if (readableValue == "")
            {
                return "";
            }
            else
            {
                // The key text is put together one letter at a time; decript repeats the same
                // steps so both methods hash the same bytes.
                string chiaveSegreta = "S";
                chiaveSegreta += "E";
                chiaveSegreta += "C";
                chiaveSegreta += "R";
                chiaveSegreta += "E";
                chiaveSegreta += "T";
                chiaveSegreta += "K";
                chiaveSegreta += "E";
                chiaveSegreta += "Y";

                // The MD5 hash gives 16 bytes, a two-key TripleDES key; in ECB mode no IV is used,
                // and identical 8-byte plaintext blocks give identical ciphertext blocks.
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                //compute hash from the key 
                des.Key = hashmd5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(chiaveSegreta));
                //comp. mode ecb 
                des.Mode = CipherMode.ECB;
                //create the encryptor 
                ICryptoTransform desdencrypt = des.CreateEncryptor();
                //transform to byte array the string 
                byte[] buff = ASCIIEncoding.ASCII.GetBytes(readableValue);
                // With the default PKCS7 padding the output grows to the next 8-byte block, e.g. 5
                // characters become 8 bytes and 12 Base64 characters, while 8 characters become 16
                // bytes and 24 characters; only ASCII text survives a round trip.
                return Convert.ToBase64String(desdencrypt.TransformFinalBlock(buff, 0, buff.Length));
            }

        }

        /// <summary>
        /// Reverses encrypt: an empty string gives an empty string, a string that is not Base64
        /// throws FormatException, and ciphertext made with a different key usually fails the
        /// padding check with CryptographicException.
        /// </summary>
        public static string decript(String cryptedValue)
        {
            if (cryptedValue == "")
            {
                return "";
            }
            else
            {
                string chiaveSegreta = "S";
                chiaveSegreta += "E";
                chiaveSegreta += "C";
                chiaveSegreta += "R";
                chiaveSegreta += "E";
                chiaveSegreta += "T";
                chiaveSegreta += "K";
                chiaveSegreta += "E";
                chiaveSegreta += "Y";

                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                //compute hash from the key 
                des.Key = hashmd5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(chiaveSegreta));
                //comp. mode ecb 
                des.Mode = CipherMode.ECB;
                // The decryptor uses the same key and ECB mode as encrypt, because any difference
                // breaks the padding check.
                ICryptoTransform desdecrypt = des.CreateDecryptor();
                byte[] buff = Convert.FromBase64String(cryptedValue);
                // The bytes are read back as ASCII, which matches the encoding encrypt used before
                // encrypting.
                return ASCIIEncoding.ASCII.GetString(desdecrypt.TransformFinalBlock(buff, 0, buff.Length));
            }


        }

    }
}
