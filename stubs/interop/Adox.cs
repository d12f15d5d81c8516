// Stand-in for the ADOX and ADODB COM libraries, with only the members the program calls.
// Catalog.Create makes the database that the Jet stand-in (Jet.cs) reads: an SQLite file at
// the Data Source path.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace ADOX
{
    public enum DataTypeEnum
    {
        adDouble = 5,
        adVarWChar = 202
    }

    public interface _Table
    {
        string Name { get; set; }
    }

    public class Catalog : IDisposable
    {
        public object ActiveConnection { get; set; }
        public Tables Tables { get; private set; }

        public Catalog()
        {
            Tables = new Tables(this);
        }

        public object Create(string ConnectString)
        {
            string path = seltaRen.OleDbConnection.DataSource(ConnectString);
            // This creates an SQLite file at the Data Source path, whereas ADOX creates a Jet or
            // Access database through the provider named in the connection string.
            SqliteConnection.CreateFile(path);
            ADODB.Connection connection = new ADODB.Connection();
            connection.Open("Data Source=" + path + ";Version=3;");
            ActiveConnection = connection;
            return connection;
        }

        public void Dispose()
        {
            ADODB.Connection connection = ActiveConnection as ADODB.Connection;
            if (connection != null)
                connection.Close();
        }
    }

    public class Tables
    {
        private readonly Catalog m_catalog;

        internal Tables(Catalog catalog)
        {
            m_catalog = catalog;
        }

        public void Append(object Item)
        {
            Table table = (Table)Item;
            List<string> columns = new List<string>();
            foreach (KeyValuePair<string, DataTypeEnum> column in table.Columns.m_columns)
                columns.Add("\"" + column.Key + "\" " + (column.Value == DataTypeEnum.adDouble ? "DOUBLE" : "TEXT"));
            ((ADODB.Connection)m_catalog.ActiveConnection).Execute("CREATE TABLE \"" + table.Name + "\" (" + string.Join(", ", columns) + ")");
        }
    }

    public class Table : _Table
    {
        public string Name { get; set; }
        public Catalog ParentCatalog { get; set; }
        public Columns Columns { get; private set; }

        public Table()
        {
            Columns = new Columns();
        }
    }

    public class Columns
    {
        internal readonly List<KeyValuePair<string, DataTypeEnum>> m_columns = new List<KeyValuePair<string, DataTypeEnum>>();

        /// <summary>
        /// DefinedSize is ignored here, whereas ADOX uses it as the column's size.
        /// </summary>
        public void Append(object Item, DataTypeEnum Type, int DefinedSize)
        {
            m_columns.Add(new KeyValuePair<string, DataTypeEnum>((string)Item, Type));
        }
    }
}

namespace ADODB
{
    public class Connection
    {
        private SqliteConnection m_connection;

        internal void Open(string connectionString)
        {
            m_connection = new SqliteConnection(connectionString);
            m_connection.Open();
        }

        internal void Execute(string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, m_connection))
                cmd.ExecuteNonQuery();
        }

        public void Close()
        {
            if (m_connection != null)
                m_connection.Close();
            m_connection = null;
        }
    }
}
