/*
 * Builds the fixtures every merge test uses: a temporary folder with a source and a destination
 * user database, a meta database for each, and a project in each user database, all as SQLite
 * files. The constructor brings every file to the current schema through Connect before opening
 * it, and Dispose closes the four databases and deletes the folder. Static helpers insert rows,
 * run raw SQL, build a sewer of two nodes, a section, an inspection and two observations, and
 * close a message box from a second thread. NewMerger wires the four databases, a system database
 * and protocol and media paths into a merger.
 */
using System;
using System.IO;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Data.EF;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.Merger;

// Merger.JobsDuplicates and the service host settings are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Merger.Tests
{
    /// <summary>A temporary folder with a source and a destination project as SQLite files.</summary>
    public sealed class Projects : IDisposable
    {
        /// <summary>
        /// Root is a new folder under the temp path per instance, named with a fresh Guid, so tests
        /// never share files.
        /// </summary>
        public readonly string Root;
        public readonly UserDatabase SrcUser, DstUser;
        public readonly MetaDatabase SrcMeta, DstMeta;
        public readonly Project SrcProject, DstProject;

        public Projects(string rootSuffix = "")
        {
            // The optional suffix is added to the folder name after the Guid.
            Root = Path.Combine(Path.GetTempPath(), "merger-" + Guid.NewGuid().ToString("N") + rootSuffix);
            Directory.CreateDirectory(Path.Combine(Root, "dst"));
            Directory.CreateDirectory(Path.Combine(Root, "src"));
            SrcUser = new UserDatabase(Connect(Info("src/user.db3"), WCSchemaType.User), false);
            SrcMeta = new MetaDatabase(Connect(Info("src/meta.db3"), WCSchemaType.Meta), false);
            DstUser = new UserDatabase(Connect(Info("dst/user.db3"), WCSchemaType.User), false);
            DstMeta = new MetaDatabase(Connect(Info("dst/meta.db3"), WCSchemaType.Meta), false);
            // Each project points at its own folder and the meta file next to the user file.
            SrcProject = AddProject(SrcUser, Path.Combine(Root, "src"), Path.Combine(Root, "src", "meta.db3"));
            DstProject = AddProject(DstUser, Path.Combine(Root, "dst"), Path.Combine(Root, "dst", "meta.db3"));
        }

        /// <summary>
        /// Every file is opened as SQLite, with the given relative path placed under Root.
        /// </summary>
        public ConnectionInfo Info(string file) { return new ConnectionInfo { DatabaseType = DatabaseType.SQLite, DataSource = Path.Combine(Root, file) }; }

        /// <summary>Brings a database to the current schema (creating it) and connects to it.</summary>
        public static DataConnector Connect(ConnectionInfo info, WCSchemaType schema)
        {
            // Update reports failure through its returned text and null on success; the changed
            // flag and protocol are not used.
            string error = TORLATIX.ValvaRia.DatabaseUpdater.DatabaseUpdater.Update(info, schema, out bool changed, out string protocol);
            if (error != null) throw new Exception(error);
            return new DataConnector(info);
        }

        public static Project AddProject(UserDatabase database, string path, string metaPath)
        {
            // The project key is the folder's last name, for example "src" or "dst", or "P1@Dest"
            // for a wrapper project folder.
            Project project = database.NewProject(new PROJECT { PRJ_PK = Guid.NewGuid(), PRJ_Key = Path.GetFileName(path), PRJ_Path = path, PRJ_MetaPath = metaPath });
            database.Insert(project);
            database.Commit();
            return project;
        }

        /// <summary>Inserts a row and gives it back.</summary>
        public static T Add<T>(Database database, T item, Action<T> set = null) where T : BaseObjects
        {
            // The callback runs before Insert, so keys and references it sets are in the inserted
            // row; Add does not commit, which is left to the caller.
            set?.Invoke(item);
            database.Insert(item);
            return item;
        }

        /// <summary>Runs SQL on a database's connection.</summary>
        public static void Sql(Database database, string sql)
        {
            // The command runs on the database's own connection, for changes such as bulk updates
            // or dropped columns that the typed API does not give.
            using (var command = database.Connector.Connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Two nodes, a section between them, one inspection with two observations.</summary>
        public static (Node from, Node to, Section section, SecInspection inspection) AddSewer(UserDatabase db, Project project, string prefix = "")
        {
            // The prefix keeps keys apart when several sewers share a database, giving for example
            // AN1, AN2 and AS1.
            Node from = Add(db, db.NewNode(prefix + "N1"), n => n.Data.OBJ_Project_FK = project.PrimaryKey);
            Node to = Add(db, db.NewNode(prefix + "N2"), n => n.Data.OBJ_Project_FK = project.PrimaryKey);
            Section section = Add(db, db.NewSection(prefix + "S1"), s =>
            {
                s.Data.OBJ_Project_FK = project.PrimaryKey;
                s.Data.OBJ_Type = "SEC";
                s.Data.OBJ_FromNode_REF = from.PrimaryKey;
                s.Data.OBJ_ToNode_REF = to.PrimaryKey;
            });
            // The inspection's date is the one the date filter test ranges around.
            SecInspection inspection = Add(db, db.NewSecInspection("I1", "INS", new DateTime(2024, 5, 2)), i => i.Data.INS_Section_FK = section.PrimaryKey);
            Add(db, db.NewSecObservation(1.5m, "BAB"), o => o.Data.OBS_Inspection_FK = inspection.PrimaryKey);
            Add(db, db.NewSecObservation(7.25m, "BCA"), o => o.Data.OBS_Inspection_FK = inspection.PrimaryKey);
            // The commit covers every row AddSewer inserted, but no rows the caller added before
            // it without committing.
            db.Commit();
            return (from, to, section, inspection);
        }

        /// <summary>Closes the next message box, as its Cancel would, once it is shown (from a second thread).</summary>
        public static void CancelPromptWhenShown()
        {
            new System.Threading.Thread(() =>
            {
                // The loop polls every 100 ms for up to 300 passes, about 30 seconds, and gives up
                // if no form opens.
                for (int i = 0; i < 300; i++, System.Threading.Thread.Sleep(100))
                    foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                    {
                        // Close is posted to the form's own thread through BeginInvoke; the return
                        // stops after the first open form, so at most one is closed.
                        form.BeginInvoke((Action)form.Close);
                        return;
                    }
            }) { IsBackground = true }.Start();
        }

        /// <summary>A merger set up as the hosts set it up.</summary>
        public TORLATIX.ValvaRia.Merger.Merger NewMerger()
        {
            // The duplicate job list is static, so each new merger starts with it empty instead of
            // keeping keys an earlier test added.
            TORLATIX.ValvaRia.Merger.Merger.ResetJobDublicateList();
            return new TORLATIX.ValvaRia.Merger.Merger
            {
                DisableStandardsCheck = true,
                SystemDatabase = new SystemDatabase(new DataConnector(Info("system.db3")), false),
                ProtocolRoot = Path.Combine(Root, "Protocol"),
                SrcMediaPath = Path.Combine(Root, "src"),
                SrcUserDatabase = SrcUser,
                SrcMetaDatabase = SrcMeta,
                DstUserDatabase = DstUser,
                DstMetaDatabase = DstMeta,
            };
        }

        public void Dispose()
        {
            foreach (Database database in new Database[] { SrcUser, SrcMeta, DstUser, DstMeta }) database.Dispose();
            // An IOException from a file still held open is ignored, so cleanup never fails a
            // test, and the folder may stay behind.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
