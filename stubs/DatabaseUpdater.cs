// Stand-in for the suite's TORLATIX.ValvaRia.DatabaseUpdater: brings a user or meta database up to
// the schema of the entity classes (missing tables and columns are created).
using System;
using System.IO;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Database;

namespace TORLATIX.ValvaRia.DatabaseUpdater
{
    public static class DatabaseUpdater
    {
        public static string MasterPath { get; set; }
        public static string ProtocolPath { get; set; }
        public static string SchemaPath { get; set; }
        public static string ScriptPath { get; set; }
        public static string UpdatePath { get; set; }
        public static SystemDatabase SystemDatabase { get; set; }

        /// <summary>
        /// Updates the database; returns null when it is up to date, else the reason it is not. What
        /// was changed is given back and, with a ProtocolPath, appended to "&lt;database&gt;_Update.log" there.
        /// </summary>
        public static string Update(ConnectionInfo info, WCSchemaType schema, out bool changed, out string protocol)
        {
            changed = false;
            protocol = null;
            if (!ConnectionInfo.IsValid(info)) return "Connection info not valid: " + info;
            try
            {
                using (var database = new Database.Database(new DataConnector(info), false))
                {
                    protocol = string.Join(Environment.NewLine, database.CreateMissingTables(schema));
                    changed = protocol.Length > 0;
                    if (changed && !string.IsNullOrEmpty(ProtocolPath))
                    {
                        Directory.CreateDirectory(ProtocolPath);
                        File.AppendAllText(Path.Combine(ProtocolPath, database.UnderlayingName + "_Update.log"), protocol + Environment.NewLine);
                    }
                }
                return null;
            }
            catch (Exception e) { return e.Message; }
        }
    }
}

namespace TORLATIX.ValvaRia.Database
{
    public class ValvaRiaDatabaseLib
    {
        /// <summary>
        /// Reads a connection string of ';'-separated positional fields, after a leading ';': provider,
        /// data source, database type, database name, password, user, integrated security, schema type.
        /// A "Key=" in front of a field is dropped. An unknown type is a server's (MsSql).
        /// </summary>
        public ConnectionInfo StringConnection(string connection, out WCSchemaType schemaType)
        {
            string[] fields = (connection ?? "").Split(';');
            string Field(int index)
            {
                string field = index + 1 < fields.Length ? fields[index + 1].Trim() : "";
                int equals = field.IndexOf('=');
                return equals >= 0 ? field.Substring(equals + 1) : field;
            }
            if (!Enum.TryParse(Field(7), true, out schemaType)) schemaType = WCSchemaType.User;
            return new ConnectionInfo
            {
                DataSource = Field(1),
                DatabaseType = Enum.TryParse(Field(2), true, out DatabaseType type) ? type : DatabaseType.MsSql,
                DatabaseName = Field(3),
                Password = Field(4),
                UserName = Field(5),
                IntegratedSecurity = bool.TryParse(Field(6), out bool integrated) && integrated
            };
        }
    }
}
