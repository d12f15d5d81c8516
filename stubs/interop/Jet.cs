// Stand-in for the Jet OLE DB provider, which Mono does not have ("OleDb is not implemented").
// Compiled into the program in namespace seltaRen, these types take precedence over
// System.Data.OleDb. An Access data source is an SQLite database at the Data Source path
// (Mono.Data.Sqlite); a data source with "Excel 8.0" is an .xls workbook written with NPOI,
// one sheet per table with the column names as header row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace seltaRen
{
    /// <summary>
    /// Reads only Data Source and the words Excel 8.0 from the connection string, where Jet also
    /// honours keys such as HDR in Extended Properties. Sheet statements change an NPOI workbook in
    /// memory that Close writes to the file.
    /// </summary>
    public class OleDbConnection : IDisposable
    {
        private readonly string m_path;
        private readonly bool m_excel;
        internal SqliteConnection m_sqlite;
        internal HSSFWorkbook m_workbook;
        // per sheet: whether each column is a number column
        internal Dictionary<string, List<bool>> m_numberColumns = new Dictionary<string, List<bool>>(StringComparer.OrdinalIgnoreCase);

        public OleDbConnection(string connectionString)
        {
            m_path = DataSource(connectionString);
            m_excel = connectionString.IndexOf("Excel 8.0", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal bool IsExcel
        {
            get { return m_excel; }
        }

        internal static string DataSource(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ArgumentException("No Data Source in the connection string");
            return m.Groups[1].Value;
        }

        /// <summary>
        /// Opening an already open connection does nothing for SQLite. For a sheet source it
        /// rereads the workbook and drops unwritten sheet changes. OleDbConnection throws
        /// InvalidOperationException in both cases.
        /// </summary>
        public void Open()
        {
            if (m_excel)
            {
                // as the provider does, a workbook in a folder that does not exist fails here
                if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(m_path))))
                    throw new DirectoryNotFoundException("Could not find a part of the path '" + m_path + "'.");
                if (File.Exists(m_path))
                    using (FileStream fs = File.OpenRead(m_path))
                        m_workbook = new HSSFWorkbook(fs);
                else
                    m_workbook = new HSSFWorkbook();
            }
            else if (m_sqlite == null)
            {
                if (!File.Exists(m_path))
                    throw new FileNotFoundException("Could not find file '" + m_path + "'.");
                m_sqlite = new SqliteConnection("Data Source=" + m_path + ";Version=3;");
                m_sqlite.Open();
            }
        }

        public void Close()
        {
            if (m_workbook != null)
            {
                using (FileStream fs = new FileStream(m_path, FileMode.Create))
                    m_workbook.Write(fs);
                m_workbook = null;
            }
            if (m_sqlite != null)
            {
                StoreDecimalCommaAsNumber();
                m_sqlite.Close();
                m_sqlite = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Jet stores a price text such as '12,5' written into a number column as a number;
        /// SQLite keeps it as text. The double columns are converted here.
        /// </summary>
        private void StoreDecimalCommaAsNumber()
        {
            List<string> tables = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type='table'", m_sqlite))
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    tables.Add(r.GetString(0));
            foreach (string table in tables)
            {
                List<string> columns = new List<string>();
                using (SqliteCommand cmd = new SqliteCommand("PRAGMA table_info(\"" + table + "\")", m_sqlite))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        if (r.GetString(2).ToUpperInvariant() == "DOUBLE")
                            columns.Add(r.GetString(1));
                foreach (string column in columns)
                {
                    string sql = "UPDATE \"" + table + "\" SET \"" + column + "\" = CAST(REPLACE(\"" + column + "\", ',', '.') AS REAL) WHERE typeof(\"" + column + "\") = 'text'";
                    using (SqliteCommand cmd = new SqliteCommand(sql, m_sqlite))
                        cmd.ExecuteNonQuery();
                }
            }
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> m_values = new List<object>();

        /// <summary>
        /// Returns the value, not the new parameter as OleDb does. The name is dropped, and values
        /// bind by position.
        /// </summary>
        public object AddWithValue(string parameterName, object value)
        {
            m_values.Add(value);
            return value;
        }

        public void Clear()
        {
            m_values.Clear();
        }
    }

    public class OleDbCommand : IDisposable
    {
        public CommandType CommandType { get; set; }
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection();
        }

        public OleDbCommand(string commandText, OleDbConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public int ExecuteNonQuery()
        {
            if (Connection.IsExcel)
                return ExecuteOnSheet();
            using (SqliteCommand cmd = CreateSqliteCommand())
                return cmd.ExecuteNonQuery();
        }

        internal SqliteCommand CreateSqliteCommand()
        {
            SqliteCommand cmd = new SqliteCommand(CommandText, Connection.m_sqlite);
            foreach (object value in Parameters.m_values)
                cmd.Parameters.Add(new SqliteParameter { Value = value });
            return cmd;
        }

        // CREATE TABLE name (column type, ...) and INSERT INTO name (columns) VALUES('v', ...)
        private int ExecuteOnSheet()
        {
            Match create = Regex.Match(CommandText, @"^\s*CREATE\s+TABLE\s+(\w+)\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (create.Success)
            {
                ISheet sheet = Connection.m_workbook.CreateSheet(create.Groups[1].Value);
                IRow header = sheet.CreateRow(0);
                List<bool> numbers = new List<bool>();
                foreach (string definition in create.Groups[2].Value.Split(','))
                {
                    string[] parts = definition.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string type = parts.Length == 2 ? parts[1].ToLowerInvariant() : "";
                    // Only these four type names pass, while Jet accepts more field types.
                    if (type != "string" && type != "number" && type != "text" && type != "double")
                        throw new InvalidOperationException("Syntax error in field definition: " + definition.Trim());
                    header.CreateCell(numbers.Count).SetCellValue(parts[0]);
                    numbers.Add(type == "number" || type == "double");
                }
                Connection.m_numberColumns[create.Groups[1].Value] = numbers;
                return 0;
            }
            Match insert = Regex.Match(CommandText, @"^\s*INSERT\s+INTO\s+(\w+)\s*\([^)]*\)\s*VALUES\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Any statement but CREATE TABLE and INSERT throws here, including ones Jet runs on a
            // sheet, such as SELECT.
            if (!insert.Success)
                throw new InvalidOperationException("Unsupported statement: " + CommandText);
            ISheet target = Connection.m_workbook.GetSheet(insert.Groups[1].Value);
            if (target == null)
                throw new InvalidOperationException("The table '" + insert.Groups[1].Value + "' does not exist.");
            List<bool> isNumber = Connection.m_numberColumns[insert.Groups[1].Value];
            IRow row = target.CreateRow(target.LastRowNum + 1);
            int col = 0;
            // The INSERT column list is skipped: values fill the sheet's columns in order, while
            // Jet places them by the names listed.
            foreach (Match value in Regex.Matches(insert.Groups[2].Value, @"'((?:[^']|'')*)'"))
            {
                string text = value.Groups[1].Value.Replace("''", "'");
                double number;
                if (col < isNumber.Count && isNumber[col] && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                    row.CreateCell(col).SetCellValue(number);
                else if (text.Length > 0)
                    row.CreateCell(col).SetCellValue(text);
                col++;
            }
            return 1;
        }

        public void Dispose()
        {
        }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            using (SqliteCommand cmd = SelectCommand.CreateSqliteCommand())
            using (SqliteDataReader reader = cmd.ExecuteReader())
                table.Load(reader);
            return table.Rows.Count;
        }
    }
}
