// Stand-in for the suite's TORLATIX.ValvaRia.Database / .Data libraries: the user, meta and system
// databases over a SQLite connection. Reads see the open transaction; writes go into one
// transaction per database that Commit ends.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Data.EF;

namespace TORLATIX.ValvaRia.Data
{
    public enum WCSchemaType { User, Meta, System }

    /// <summary>The outcome of a database's last operation.</summary>
    public class ObjectState
    {
        public ObjectState(bool executed, Exception exception = null) { Executed = executed; Exception = exception; }
        public bool Executed { get; }
        public Exception Exception { get; }
        public override string ToString() { return Executed ? "Executed" : "Failed: " + Exception?.Message; }
    }
}

namespace TORLATIX.ValvaRia.Database
{
    public class Database : IDisposable
    {
        private DbTransaction m_transaction;
        private bool m_changeTracking;

        public Database(DataConnector connector, bool readOnly) { Connector = connector; }

        public DataConnector Connector { get; }
        public ObjectState CurrentState { get; private set; } = new ObjectState(true);
        public string UnderlayingName { get { return Path.GetFileNameWithoutExtension(Connector.InformationEx.FilePath); } }

        #region schema
        private static readonly string[] s_metaTables = { "TOFP", "PARTICIPANT", "PARTHIST", "OPERATOR", "EQUIPMENT", "EQOPX", "DIRECTORY", "METACOL", "METAIDX", "METAOBJ", "WORKGROUP", "WORKPROC", "WGWPX" };

        /// <summary>The entity classes of a schema: the system database holds VXCOLUMN, the meta database the meta tables, the user database the rest.</summary>
        public static IEnumerable<Type> SchemaTables(WCSchemaType schema)
        {
            return typeof(VXCOLUMN).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(VXCOLUMN).Namespace && t.IsClass && t.IsPublic)
                .Where(t => schema == WCSchemaType.System ? t == typeof(VXCOLUMN)
                          : t != typeof(VXCOLUMN) && s_metaTables.Contains(t.Name) == (schema == WCSchemaType.Meta))
                .OrderBy(t => t.Name);
        }

        public static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(Guid) ? "GUID" : type == typeof(int) ? "INT" : type == typeof(bool) ? "BIT" : type == typeof(long) ? "BIGINT"
                 : type == typeof(DateTime) ? "DATETIME" : type == typeof(decimal) ? "DECIMAL" : "NVARCHAR";
        }

        /// <summary>Creates the schema's missing tables and columns; returns what it did, one line each.</summary>
        public List<string> CreateMissingTables(WCSchemaType schema)
        {
            var done = new List<string>();
            foreach (Type type in SchemaTables(schema))
            {
                EntityMeta meta = EntityMeta.Of(type);
                var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (DbDataReader reader = Command($"PRAGMA table_info({meta.Table})").ExecuteReader())
                    while (reader.Read()) existing.Add(reader.GetString(1));
                if (existing.Count == 0)
                {
                    Execute($"CREATE TABLE {meta.Table} (" + string.Join(", ", meta.Columns.Select(c => $"{c.Name} {SqlType(c.PropertyType)}" + (c.Name == meta.Prefix + "PK" ? " NOT NULL PRIMARY KEY" : ""))) + ")");
                    done.Add("Created table " + meta.Table);
                }
                else
                {
                    foreach (PropertyInfo column in meta.Columns.Where(c => !existing.Contains(c.Name)))
                    {
                        Execute($"ALTER TABLE {meta.Table} ADD COLUMN {column.Name} {SqlType(column.PropertyType)}");
                        done.Add($"Added column {meta.Table}.{column.Name}");
                    }
                }
            }
            Commit();
            return done;
        }
        #endregion

        #region commands
        private DbCommand Command(string sql, IList<object> values = null)
        {
            Connector.Open();
            DbCommand command = Connector.Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = m_transaction;
            for (int i = 0; values != null && i < values.Count; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] == null || (values[i] is Guid guid && guid == Guid.Empty) ? DBNull.Value : values[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>Runs a write in the open transaction (begun on the first write).</summary>
        private void Execute(string sql, IList<object> values = null)
        {
            try
            {
                Connector.Open();
                if (m_transaction == null) m_transaction = Connector.Connection.BeginTransaction();
                Command(sql, values).ExecuteNonQuery();
                CurrentState = new ObjectState(true);
            }
            catch (Exception e)
            {
                CurrentState = new ObjectState(false, e);
                throw;
            }
        }

        /// <summary>Entity SQL criteria on alias T0 as SQL: GUID'…' literals are plain texts here.</summary>
        private static string Where(string criteria)
        {
            return string.IsNullOrEmpty(criteria) ? "" : " WHERE " + Regex.Replace(criteria, @"\bGUID\s*'", "'");
        }

        private List<object> Query(EntityMeta meta, string sql, IList<object> values = null)
        {
            var rows = new List<object>();
            using (DbDataReader reader = Command(sql, values).ExecuteReader())
                while (reader.Read())
                {
                    object entity = Activator.CreateInstance(meta.Type);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo column = meta.Column(reader.GetName(i));
                        column?.SetValue(entity, EntityMeta.ConvertTo(reader.IsDBNull(i) ? null : reader.GetValue(i), column.PropertyType));
                    }
                    rows.Add(entity);
                }
            return rows;
        }
        #endregion

        #region generic table access
        protected TEntity[] Select<TEntity>(string criteria, string order, int skip, int take) where TEntity : new()
        {
            string sql = $"SELECT T0.* FROM {typeof(TEntity).Name} T0" + Where(criteria) + (string.IsNullOrEmpty(order) ? "" : " ORDER BY " + order);
            if (take > 0 || skip > 0) sql += $" LIMIT {(take > 0 ? take : -1)} OFFSET {skip}";
            return Query(EntityMeta.Of(typeof(TEntity)), sql).Cast<TEntity>().ToArray();
        }

        protected T FindByPK<T>(Guid key) where T : BaseObjects, new()
        {
            return FindBy<T>(new T().Meta.Prefix + "PK", key);
        }

        /// <summary>The first row whose columns equal the values (column, value, column, value…; null matches NULL), live rows first.</summary>
        protected T FindBy<T>(params object[] columnsAndValues) where T : BaseObjects, new()
        {
            var item = new T();
            EntityMeta meta = item.Meta;
            var values = new List<object>();
            var conditions = new List<string>();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                object value = columnsAndValues[i + 1];
                if (value == null) conditions.Add($"T0.{columnsAndValues[i]} IS NULL");
                else { conditions.Add($"T0.{columnsAndValues[i]} = @p{values.Count}"); values.Add(value); }
            }
            string sql = $"SELECT T0.* FROM {meta.Table} T0 WHERE " + string.Join(" AND ", conditions) + $" ORDER BY T0.{meta.Prefix}Deleted IS NOT NULL LIMIT 1";
            foreach (object entity in Query(meta, sql, values))
            {
                item.DataObject = entity;
                item.SetState(true, true);
            }
            return item;
        }

        /// <summary>A new valid object with a new key, not in the database yet; sets the given columns.</summary>
        protected T New<T>(params object[] columnsAndValues) where T : BaseObjects, new()
        {
            var item = new T();
            item.SetState(true, false);
            item.PrimaryKey = Guid.NewGuid();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                string column = (string)columnsAndValues[i];
                object value = columnsAndValues[i + 1];
                if (column == item.Meta.Prefix + "PK" && (value == null || (Guid)value == Guid.Empty)) continue;
                item[column] = value;
            }
            return item;
        }

        private static object Entity(object item) { return item is BaseObjects business ? business.DataObject : item; }

        private void Stamp(EntityMeta meta, object entity)
        {
            if (m_changeTracking) meta.Column(meta.Prefix + "TimeStamp")?.SetValue(entity, DateTime.Now);
        }

        public void Insert(object item, int option = 0)
        {
            object entity = Entity(item);
            EntityMeta meta = EntityMeta.Of(entity.GetType());
            if (item is BaseObjects business && !business.BypassSortOrder && meta.Column(meta.Prefix + "SortOrder") != null)
                business.SortOrder = MaxSortOrder(meta) + 1;
            Stamp(meta, entity);
            Execute($"INSERT INTO {meta.Table} (" + string.Join(", ", meta.Columns.Select(c => c.Name)) + ") VALUES ("
                    + string.Join(", ", meta.Columns.Select((c, i) => "@p" + i)) + ")", meta.Columns.Select(c => c.GetValue(entity)).ToList());
            (item as BaseObjects)?.SetState(true, true);
        }

        public void Update(object item)
        {
            object entity = Entity(item);
            EntityMeta meta = EntityMeta.Of(entity.GetType());
            Stamp(meta, entity);
            List<object> values = meta.Columns.Select(c => c.GetValue(entity)).ToList();
            values.Add(meta.Column(meta.Prefix + "PK").GetValue(entity));
            Execute($"UPDATE {meta.Table} SET " + string.Join(", ", meta.Columns.Select((c, i) => $"{c.Name} = @p{i}")) + $" WHERE {meta.Prefix}PK = @p{values.Count - 1}", values);
        }

        /// <summary>Marks the row deleted; mode 2 removes it.</summary>
        public void Delete(object item, int mode = 1, object options = null)
        {
            object entity = Entity(item);
            EntityMeta meta = EntityMeta.Of(entity.GetType());
            object key = meta.Column(meta.Prefix + "PK").GetValue(entity);
            if (mode == 2)
            {
                Execute($"DELETE FROM {meta.Table} WHERE {meta.Prefix}PK = @p0", new[] { key });
                (item as BaseObjects)?.SetState(true, false);
                return;
            }
            meta.Column(meta.Prefix + "Deleted").SetValue(entity, DateTime.Now);
            Update(item);
        }

        public void UndoDelete(object item)
        {
            object entity = Entity(item);
            EntityMeta meta = EntityMeta.Of(entity.GetType());
            meta.Column(meta.Prefix + "Deleted").SetValue(entity, null);
            Update(item);
        }

        public void Commit(bool refresh = false, bool wait = false)
        {
            try
            {
                m_transaction?.Commit();
                CurrentState = new ObjectState(true);
            }
            catch (Exception e)
            {
                CurrentState = new ObjectState(false, e);
                try { m_transaction?.Rollback(); } catch { }
            }
            m_transaction = null;
        }

        public void Rollback(object options = null)
        {
            try
            {
                m_transaction?.Rollback();
                CurrentState = new ObjectState(true);
            }
            catch (Exception e) { CurrentState = new ObjectState(false, e); }
            m_transaction = null;
        }

        private static EntityMeta MetaOf(Type businessType) { return ((BaseObjects)Activator.CreateInstance(businessType)).Meta; }

        public int Count(Type businessType, string criteria)
        {
            return Convert.ToInt32(Command($"SELECT COUNT(*) FROM {MetaOf(businessType).Table} T0" + Where(criteria)).ExecuteScalar());
        }

        public int MaxSortOrder(Type businessType) { return MaxSortOrder(MetaOf(businessType)); }
        private int MaxSortOrder(EntityMeta meta)
        {
            object max = Command($"SELECT MAX({meta.Prefix}SortOrder) FROM {meta.Table}").ExecuteScalar();
            return max == null || max is DBNull ? 0 : Convert.ToInt32(max);
        }

        /// <summary>With change tracking on, every write stamps the row's time stamp.</summary>
        public void ChangeTracking(bool enabled) { m_changeTracking = enabled; }

        /// <summary>SQLite's integrity check of the whole file.</summary>
        public bool CheckDbIntegrity(out string errorText, bool repair, bool silent)
        {
            errorText = null;
            try
            {
                var lines = new List<string>();
                using (DbDataReader reader = Command("PRAGMA integrity_check").ExecuteReader())
                    while (reader.Read()) lines.Add(reader.GetString(0));
                if (lines.Count == 1 && lines[0] == "ok") return true;
                errorText = "Database integrity check failed: " + string.Join("; ", lines);
            }
            catch (Exception e) { errorText = "Database integrity check failed: " + e.Message; }
            return false;
        }

        public void Dispose() { Rollback(); Connector.Dispose(); }
        #endregion
    }

    public partial class UserDatabase : Database
    {
        public UserDatabase(DataConnector connector, bool readOnly) : base(connector, readOnly) { }

        /// <summary>Whether this database may open its project's meta database.</summary>
        public bool MetaAllowed { get; set; } = true;

        /// <summary>The sets that LINQ queries read, each read whole from this database.</summary>
        public UserEntities Entity { get { return new UserEntities(this); } }

        public PROJECT[] PROJECTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<PROJECT>(criteria, order, skip, take); }

        /// <summary>The first live project by sort order; an object that is not valid when there is none.</summary>
        public Project FirstProject()
        {
            PROJECT data = PROJECTS("T0.PRJ_Deleted IS NULL", "T0.PRJ_SortOrder", 0, 1).FirstOrDefault();
            return data == null ? new Project() : new Project(data);
        }

        public Project CurrentProject() { return FirstProject(); }

        /// <summary>A new project holding a copy of the given project's data.</summary>
        public Project NewProject(PROJECT data)
        {
            var project = new Project((PROJECT)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(data, null));
            project.SetState(true, false);
            return project;
        }
    }

    public class UserEntities
    {
        private readonly UserDatabase m_database;
        public UserEntities(UserDatabase database) { m_database = database; }

        public IEnumerable<SECTION> SECTION { get { return m_database.SECTIONS(); } }
        public IEnumerable<SECINSP> SECINSP { get { return m_database.SECINSPS(); } }
        public IEnumerable<NODINSP> NODINSP { get { return m_database.NODINSPS(); } }
    }

    public partial class MetaDatabase : Database
    {
        public MetaDatabase(DataConnector connector, bool readOnly) : base(connector, readOnly) { }
    }

    /// <summary>The system database: it holds the column dictionary VXCOLUMN, written on first open from the entity classes.</summary>
    public class SystemDatabase : Database
    {
        public SystemDatabase(DataConnector connector, bool readOnly) : base(connector, readOnly)
        {
            if (CreateMissingTables(WCSchemaType.System).Count == 0) return;
            foreach (Type type in SchemaTables(WCSchemaType.User).Concat(SchemaTables(WCSchemaType.Meta)))
            {
                EntityMeta meta = EntityMeta.Of(type);
                for (int i = 0; i < meta.Columns.Length; i++)
                {
                    string sqlType = SqlType(meta.Columns[i].PropertyType);
                    Insert(new VXCOLUMN { VX_PK = Guid.NewGuid(), VX_Table_FK = meta.TableGuid, VX_Column = meta.Columns[i].Name, VX_Type = sqlType,
                                          VX_Size = sqlType == "NVARCHAR" ? 255 : 0, VX_IsPersistent = true, VX_CreationOrder = i });
                }
            }
            Commit();
        }

        public VXCOLUMN[] VXCOLUMNS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<VXCOLUMN>(criteria, order, skip, take); }
    }
}
