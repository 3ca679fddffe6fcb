// Stand-in for System.Data.OleDb with the Microsoft Jet provider, which works on Windows only.
// It holds only what LyricsDatabase calls and hands on to Microsoft.Data.Sqlite, so the database
// named by the connection string's Data Source is a SQLite file.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection connection;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
            oleDb.ConnectionString = connectionString;

            // ReadWrite, not ReadWriteCreate: as with Jet, a missing file fails to open.
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (string)oleDb["Data Source"];
            sqlite.Mode = SqliteOpenMode.ReadWrite;
            connection = new SqliteConnection(sqlite.ToString());
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }
    }

    public class OleDbCommand
    {
        SqliteCommand command;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            // Jet's "DELETE * FROM t" is "DELETE FROM t" in SQLite.
            command = new SqliteCommand(commandText.Replace("DELETE * FROM", "DELETE FROM"), connection.connection);
        }

        public SqliteParameterCollection Parameters
        {
            get
            {
                return command.Parameters;
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }
    }

    public class OleDbDataReader
    {
        SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader sqliteReader)
        {
            reader = sqliteReader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        public object this[string name]
        {
            get
            {
                return reader[name];
            }
        }
    }
}
