/*
 * Fills every user and meta table with one live row, whose references all point at keys of that
 * same fill, and returns each table's new key by table name. Fill works in two passes. The first
 * builds a row per table with typed sample values and a new key, so every key exists before any
 * reference is set. The second uses Target to resolve each _FK/_REF column to a table and writes
 * that table's key, then inserts the rows. It commits both databases at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Database;

namespace Merger.Tests
{
    /// <summary>One live row in every user and meta table, each reference pointing at a row of the same source.</summary>
    public static class AllTables
    {
        // The table a reference column points at, by the column's name without prefix and _FK/_REF.
        private static readonly Dictionary<string, string> s_targets = new Dictionary<string, string>
        {
            ["Project"] = "PROJECT", ["ProjDir"] = "PROJECT", ["Participant"] = "PARTICIPANT", ["Responsible1"] = "PARTICIPANT",
            ["Responsible2"] = "PARTICIPANT", ["Supplier"] = "PARTICIPANT", ["TermsOfPayment"] = "TOFP", ["Operator"] = "OPERATOR",
            ["Equipment"] = "EQUIPMENT", ["WorkGroup"] = "WORKGROUP", ["WorkProc"] = "WORKPROC", ["TechAsst"] = "TECHASST",
            ["Point"] = "POINT", ["FromPoint"] = "POINT", ["MidPoint"] = "POINT", ["ToPoint"] = "POINT", ["StartPoint"] = "POINT",
            ["EndPoint"] = "POINT", ["Job"] = "JOB", ["JobVariant"] = "JOBVAR", ["JobPos"] = "JOBPOS", ["JobInvoice"] = "JOBINVOICE",
            ["Node"] = "NODE", ["FromNode"] = "NODE", ["ToNode"] = "NODE", ["StartNode"] = "NODE", ["EndNode"] = "NODE",
            ["Record"] = "NODE", ["Asset"] = "NODE", ["Section"] = "SECTION", ["LateralSection"] = "SECTION", ["Entry"] = "NODENTRY",
            ["Part"] = "NODPART", ["GeoObject"] = "GEOOBJ", ["GeoArea"] = "GEOAREA", ["Docu"] = "DOCU", ["Template"] = "USRTPL",
            ["Variant"] = "USRVAR", ["Inspection"] = "INSP", ["Observation"] = "OBS", ["Measurement"] = "MES", ["Report"] = "REP",
        };

        /// <summary>The table a column refers to, or null for a column that is no reference of this source.</summary>
        public static string Target(EntityMeta meta, PropertyInfo column)
        {
            // Strips the table's column prefix, so with a prefix "P_" the column
            // "P_Responsible1_REF" becomes "Responsible1_REF".
            string name = column.Name.Substring(meta.Prefix.Length);
            if (!name.EndsWith("_FK") && !name.EndsWith("_REF")) return null;
            // Cuts at the last underscore to drop the suffix. A name absent from the map, such as
            // "Catalog" from INS_Catalog_REF, is no reference here and gets null.
            if (!s_targets.TryGetValue(name.Substring(0, name.LastIndexOf('_')), out string target)) return null;
            // Inspection, observation, measurement and report tables exist once for nodes and once
            // for sections, so the table's own name picks the side.
            string side = meta.Table.StartsWith("NOD") || meta.Table == "NODE" ? "NOD" : "SEC";
            // Only those four kinds take the side prefix, so "Inspection_FK" on a NODOBS table
            // resolves to NODINSP, while "Node_FK" stays NODE.
            return target == "INSP" || target == "OBS" || target == "MES" || target == "REP" ? side + target : target;
        }

        public static Dictionary<string, Guid> Fill(UserDatabase user, MetaDatabase meta, Project project)
        {
            // The project row already exists and is skipped below, so its key is seeded here for
            // columns that point at PROJECT.
            var keys = new Dictionary<string, Guid> { ["PROJECT"] = project.PrimaryKey };
            // Rows are held back until every table has a key, because a reference may point at a
            // table filled later.
            var rows = new List<(Database database, BaseObjects row)>();
            // Meta rows are built and inserted before user rows.
            foreach (var (database, schema) in new (Database, WCSchemaType)[] { (meta, WCSchemaType.Meta), (user, WCSchemaType.User) })
            {
                foreach (Type type in Database.SchemaTables(schema).Where(t => t.Name != "PROJECT"))
                {
                    // Single throws unless exactly one business class has this data type as its
                    // generic base argument.
                    Type business = typeof(BaseObjects).Assembly.GetTypes().Single(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericArguments()[0] == type);
                    var row = (BaseObjects)Activator.CreateInstance(business);
                    foreach (PropertyInfo column in row.Meta.Columns)
                    {
                        Type t = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
                        // Strings get the table and column name, so OBJ_Key on NODE with prefix
                        // "OBJ_" becomes "NODE-Key". Types not listed here get null and are left
                        // unset.
                        object value = t == typeof(string) ? type.Name + "-" + column.Name.Substring(row.Meta.Prefix.Length)
                                     : t == typeof(int) ? 2 : t == typeof(decimal) ? 1.5m : t == typeof(DateTime) ? new DateTime(2024, 5, 2) : (object)null;
                        if (value != null) row[column.Name] = value;
                    }
                    // Each table name holds exactly one key, which Target's results look up later.
                    row.PrimaryKey = keys[type.Name] = Guid.NewGuid();
                    // A null Deleted column keeps the row live.
                    row["" + row.Meta.Prefix + "Deleted"] = null;
                    rows.Add((database, row));
                }
            }
            foreach (var (database, row) in rows)
            {
                foreach (PropertyInfo column in row.Meta.Columns)
                {
                    string target = Target(row.Meta, column);
                    // A target table that was never filled makes this lookup throw.
                    if (target != null) row[column.Name] = keys[target];
                }
                row.BypassSortOrder = true;
                database.Insert(row);
            }
            user.Commit();
            meta.Commit();
            return keys;
        }
    }
}
