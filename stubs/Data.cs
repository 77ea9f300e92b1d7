// Stand-in for the suite's TORLATIX.Data library: connection infos, connectors and readers. Every
// database type opens a SQLite file through Mono.Data.Sqlite (see ConnectionInfo.FilePath).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace TORLATIX.Data
{
    public enum DatabaseType { None = 0, MsAccess = 1, MSAccess = MsAccess, MsSql = 2, SqlCe = 3, SQLite = 4 }

    public enum CheckStateType { ConnectionValid, ConnectionFailed }

    [Serializable]
    public class ConnectionInfo
    {
        public DatabaseType DatabaseType { get; set; }
        public string DataSource { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IntegratedSecurity { get; set; }

        /// <summary>
        /// The SQLite file: the data source itself when no database is named; for Access the database
        /// name is the file (".mdb" when it has no extension); a server's database is the file of that
        /// name in the data source folder.
        /// </summary>
        public string FilePath
        {
            get
            {
                string path = string.IsNullOrEmpty(DatabaseName) ? DataSource
                    : DatabaseType == DatabaseType.MsAccess ? (Path.HasExtension(DatabaseName) ? DatabaseName : DatabaseName + ".mdb")
                    : Path.Combine(DataSource ?? "", DatabaseName);
                return path?.Replace('\\', '/');
            }
        }

        /// <summary>A connection info is valid when it names a file in an existing folder.</summary>
        public static bool IsValid(ConnectionInfo info)
        {
            string path = info?.FilePath;
            return !string.IsNullOrEmpty(path) && Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        public override string ToString() { return $"{DatabaseType}: {FilePath}"; }
    }

    public class DataConnector : IDisposable
    {
        public static string MetaResourcePath { get; set; }
        public static string SchemaResourcePath { get; set; }

        private readonly DataConnector m_inner;
        private readonly ConnectionInfo m_info;
        private SqliteConnection m_connection;

        public DataConnector(ConnectionInfo info) { m_info = info; }
        public DataConnector(DatabaseType type, string dataSource, string databaseName, string userName, string password, bool integratedSecurity, bool readOnly, string provider)
            : this(new ConnectionInfo { DatabaseType = type, DataSource = dataSource, DatabaseName = databaseName, UserName = userName, Password = password, IntegratedSecurity = integratedSecurity }) { }
        /// <summary>A named view on another connector; it shares that connector's connection.</summary>
        public DataConnector(DataConnector inner, string name, bool shared) { m_inner = inner; Name = name; }

        public string Name { get; }
        /// <summary>The connector that owns the connection.</summary>
        public DataConnector Connector { get { return m_inner?.Connector ?? this; } }
        public ConnectionInfo InformationEx { get { return Connector.m_info; } }

        public DbConnection Connection
        {
            get
            {
                DataConnector owner = Connector;
                return owner.m_connection ?? (owner.m_connection = new SqliteConnection($"Data Source={owner.m_info.FilePath};Version=3;BinaryGUID=False"));
            }
        }
        public ConnectionState State { get { return Connection.State; } }

        public void Open() { if (Connection.State != ConnectionState.Open) Connection.Open(); }
        public DatabaseType GetDatabaseType() { return InformationEx.DatabaseType; }

        public CheckStateType TryConnect(bool showError, int timeout)
        {
            try
            {
                Open();
                ExecuteCommand("SELECT 1").ExecuteScalar();
                return CheckStateType.ConnectionValid;
            }
            catch { return CheckStateType.ConnectionFailed; }
        }

        internal DbCommand ExecuteCommand(string sql)
        {
            Open();
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        public BaseReader CreateReader() { Open(); return new BaseReader(this); }

        public long CountRecords(string table, string criteria)
        {
            return Convert.ToInt64(ExecuteCommand($"SELECT COUNT(*) FROM {table}" + (string.IsNullOrEmpty(criteria) ? "" : " WHERE " + criteria)).ExecuteScalar());
        }

        public object ExecuteScalar(string sql, out Exception exception)
        {
            exception = null;
            try
            {
                object value = ExecuteCommand(sql).ExecuteScalar();
                return value is DBNull ? null : value;
            }
            catch (Exception e) { exception = e; return null; }
        }

        public void Dispose() { if (m_inner == null) { m_connection?.Dispose(); m_connection = null; } }
    }

    public class BaseReader : IDisposable
    {
        public class FieldProperty
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public int Length { get; set; }
        }

        private readonly DataConnector m_connector;
        private DbDataReader m_reader;
        private Dictionary<string, FieldProperty> m_columns;
        private readonly Dictionary<string, int> m_ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        internal BaseReader(DataConnector connector) { m_connector = connector; }

        /// <summary>Runs the query; "{0}" in the SQL stands for the table.</summary>
        public bool Prepare(string table, string sql, out Exception exception) { return PrepareMapping(table, sql, null, out exception); }

        /// <summary>As Prepare; GetSpecial reads the columns typed GUID in the mapping as GUIDs.</summary>
        public bool PrepareMapping(string table, string sql, Dictionary<string, FieldProperty> columns, out Exception exception)
        {
            exception = null;
            try
            {
                m_reader?.Dispose();
                m_reader = m_connector.ExecuteCommand(string.Format(sql, table)).ExecuteReader();
                m_columns = columns;
                m_ordinals.Clear();
                for (int i = 0; i < m_reader.FieldCount; i++) m_ordinals[m_reader.GetName(i)] = i;
                return true;
            }
            catch (Exception e) { exception = e; return false; }
        }

        public bool Read() { return m_reader.Read(); }

        /// <summary>The column's value; null for NULL and for a column the query does not have.</summary>
        public object GetValue(string name)
        {
            if (!m_ordinals.TryGetValue(name, out int i) || m_reader.IsDBNull(i)) return null;
            return m_reader.GetValue(i);
        }

        public T GetValue<T>(string name)
        {
            object value = GetValue(name);
            if (value == null) return default(T);
            return value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        /// <summary>As GetValue, with a key stored as text returned as a GUID.</summary>
        public object GetSpecial(string name)
        {
            object value = GetValue(name);
            bool guidColumn = name.EndsWith("PK") || name.EndsWith("_FK") || name.EndsWith("_REF")
                || (m_columns != null && m_columns.TryGetValue(name.ToUpperInvariant(), out FieldProperty field) && field.Type == "GUID");
            return guidColumn && value is string text && Guid.TryParse(text, out Guid guid) ? guid : value;
        }

        public object this[string name] { get { return GetValue(name); } }

        public void Dispose() { m_reader?.Dispose(); m_reader = null; }
    }

    /// <summary>Fragments of the suite's Entity SQL criteria (alias T0).</summary>
    public static class ESQL
    {
        public static string EqualGUID(string column) { return $"T0.{column} = GUID"; }
    }
}
