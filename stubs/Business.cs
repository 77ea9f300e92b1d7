// Stand-in for the suite's TORLATIX.ValvaRia.Business base classes: a business object wraps one row
// (its entity, "Data") with key, state and column access by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Data.EF;

namespace TORLATIX.ValvaRia.Business
{
    [Flags]
    public enum ProjectStatus { None = 0, ExternalModification = 1 }

    /// <summary>What the code knows of an entity class: its table, column prefix and columns.</summary>
    public class EntityMeta
    {
        private static readonly Dictionary<Type, EntityMeta> s_cache = new Dictionary<Type, EntityMeta>();

        public Type Type { get; private set; }
        public string Table { get; private set; }
        public string Prefix { get; private set; }
        public Guid TableGuid { get; private set; }
        public PropertyInfo[] Columns { get; private set; }

        public static EntityMeta Of(Type entityType)
        {
            lock (s_cache)
            {
                if (!s_cache.TryGetValue(entityType, out EntityMeta meta))
                {
                    PropertyInfo[] columns = entityType.GetProperties();
                    string pk = columns.First(p => p.Name.EndsWith("_PK")).Name;
                    using (MD5 md5 = MD5.Create())
                        meta = new EntityMeta
                        {
                            Type = entityType, Table = entityType.Name, Prefix = pk.Substring(0, pk.Length - 2), Columns = columns,
                            TableGuid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(entityType.Name)))
                        };
                    s_cache[entityType] = meta;
                }
                return meta;
            }
        }

        public PropertyInfo Column(string name) { return Columns.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }

        /// <summary>A value converted to a column's type; null gives the type's default.</summary>
        public static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(Guid)) return value is byte[] bytes ? new Guid(bytes) : new Guid(value.ToString());
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    public abstract class BaseObjects
    {
        protected bool m_valid;

        public abstract object DataObject { get; set; }
        public EntityMeta Meta { get { return EntityMeta.Of(DataObject.GetType()); } }

        /// <summary>The table name and a GUID derived from it.</summary>
        public string Name { get { return Meta.Table; } }
        public Guid NameGuid { get { return Meta.TableGuid; } }

        /// <summary>True when the row is in the database (update rather than insert).</summary>
        public bool Found { get; set; }
        public bool BypassSortOrder { get; set; }
        public bool BypassValidation { get; set; }
        public bool Insertable { get; set; }

        public Guid PrimaryKey
        {
            get { return (Guid)this[Meta.Prefix + "PK"]; }
            set { this[Meta.Prefix + "PK"] = value; }
        }
        public DateTime? Deleted { get { return (DateTime?)this[Meta.Prefix + "Deleted"]; } }
        public DateTime? TimeStamp { get { return (DateTime?)this[Meta.Prefix + "TimeStamp"]; } }
        public int SortOrder
        {
            get { return Convert.ToInt32(this[Meta.Prefix + "SortOrder"] ?? 0); }
            set { this[Meta.Prefix + "SortOrder"] = value; }
        }

        /// <summary>A column by name: null for a column the table does not have; setting one throws.</summary>
        public object this[string column]
        {
            get { return Meta.Column(column)?.GetValue(DataObject); }
            set
            {
                PropertyInfo property = Meta.Column(column) ?? throw new ArgumentException($"Column {column} does not exist in {Name}.");
                property.SetValue(DataObject, EntityMeta.ConvertTo(value, property.PropertyType));
            }
        }

        internal void SetState(bool valid, bool found) { m_valid = valid; Found = found; }

        public bool IsValid() { return m_valid; }
        public bool IsFound() { return m_valid && Found; }
        public static bool IsValid(BaseObjects item) { return item != null && item.IsValid(); }
        public static bool IsFound(BaseObjects item) { return item != null && item.IsFound(); }
        public static bool IsDeleted(BaseObjects item) { return item != null && item.Deleted != null; }

        public override string ToString() { return $"{Name}[{PrimaryKey}]"; }
    }

    public class BaseObject<TEntity> : BaseObjects where TEntity : class, new()
    {
        public TEntity Data { get; set; }
        public override object DataObject { get { return Data; } set { Data = (TEntity)value; } }

        /// <summary>An empty object: not valid until it is found or made new.</summary>
        public BaseObject() { Data = new TEntity(); }
        /// <summary>An object over a row read from the database.</summary>
        public BaseObject(TEntity data) { Data = data; SetState(true, true); }
    }

    public class Project : BaseObject<PROJECT>
    {
        public Project() { }
        public Project(PROJECT data) : base(data) { }

        /// <summary>The project's meta database: the file PRJ_MetaPath names.</summary>
        public ConnectionInfo GetMetaConnection() { return new ConnectionInfo { DatabaseType = DatabaseType.SQLite, DataSource = Data.PRJ_MetaPath }; }
    }
}

namespace TORLATIX.ValvaRia.Data.EF
{
    public class PROJECT
    {
        public Guid PRJ_PK { get; set; }
        public string PRJ_Key { get; set; }
        public string PRJ_Path { get; set; }
        public string PRJ_MetaPath { get; set; }
        public Guid? PRJ_DefTemplate_REF { get; set; }
        public int? PRJ_Status { get; set; }
        public string PRJ_Description { get; set; }
        public string PRJ_Population { get; set; }
        public string PRJ_AreaType { get; set; }
        public string PRJ_GEP_Year { get; set; }
        public string PRJ_Usage { get; set; }
        public string PRJ_Perimeter { get; set; }
        public string PRJ_AdminDuty { get; set; }
        public string PRJ_AdminExecute { get; set; }
        public string PRJ_AdminInspection { get; set; }
        public string PRJ_AdminManager { get; set; }
        public string PRJ_AdminNo { get; set; }
        public string PRJ_AdminOffice { get; set; }
        public string PRJ_AdminPermission { get; set; }
        public string PRJ_Competence { get; set; }
        public string PRJ_Memo { get; set; }
        public DateTime? PRJ_Deleted { get; set; }
        public DateTime? PRJ_TimeStamp { get; set; }
        public int? PRJ_SortOrder { get; set; }
    }

    /// <summary>The system database's column dictionary: one row per column of each user and meta table.</summary>
    public class VXCOLUMN
    {
        public Guid VX_PK { get; set; }
        public Guid VX_Table_FK { get; set; }
        public string VX_Column { get; set; }
        public string VX_Type { get; set; }
        public int VX_Size { get; set; }
        public bool VX_IsPersistent { get; set; }
        public int VX_CreationOrder { get; set; }
    }
}
