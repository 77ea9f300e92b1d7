/*
 * Runs a database merge job as a loadable service module. The interface class publishes its menu
 * entries and buttons and accepts job parameters, either serialized or typed. It then prepares the
 * system database and the updater paths, tries to bring the source and target schemas up to date,
 * and configures and runs a Merger from the source user and meta databases into the target ones.
 * Failures inside the job are caught and stored together with a step counter instead of being
 * thrown, and progress callbacks only bump a counter. A static helper builds exceptions tagged
 * with the assembly, and constants and an enum supply option masks and sort-order modes.
 */
using TORLATIX.Core;
using TORLATIX.ServiceHost;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.DatabaseUpdater;
using System;

namespace TORLATIX.ValvaRia.Merger
{
    /// <summary>
    /// The DefaultMember attribute makes GetModuleClass the member that reflection-based default
    /// member lookup returns for this type.
    /// </summary>
    [Serializable]
    [System.Reflection.DefaultMember("GetModuleClass")]
    public class MergerServiceHostInterface : BaseServiceHostInterface
    {
        //==> Module config
        public override string GetModuleNamespace { get { return typeof(MergerServiceHostInterface).FullName; } }
        public override string GetModuleClass { get { return "TORLATIX.ValvaRia.Merger"; } }
        public override int GetModuleConfiguration { get { return 545; } }

        /// <summary>
        /// Each inner array is a menu entry: identifier, caption and, for the Import and Export
        /// entries, a command string with the entry method name and a /File: argument; the Tools
        /// and Import/Export entries carry no command.
        /// </summary>
        public override string[][] GetModuleMenuTree { get { return new string[][] { new string[] { "miTools", "Tools" }, new string[] { "miToolsImportExport", "Import/Export" }, new string[] { "miToolsImport", "Import...", "StartImport,/File:" }, new string[] { "miToolsExport", "Export...", "StartExport,/File:" } }; } }
        /// <summary>
        /// The buttons use the same command strings as the Import and Export menu entries, so both
        /// routes start the same methods.
        /// </summary>
        public override string[][] GetModuleButtons { get { return new string[][] { new string[] { "btnImport", "Import...", "StartImport,/File:" }, new string[] { "btnExport", "Export...", "StartExport,/File:" } }; } }
        //<== Module config

        public override string GetEntryPoint { get { return "Start"; } }

        /// <summary>
        /// With null or empty input this returns false without doing any work; otherwise only
        /// paramArray[0] is read, cast to string and deserialized into MergerJobParams, and this
        /// cast runs outside any catch.
        /// </summary>
        public override bool Start(object[] paramArray)
        { 
            //check paramArray
            if (paramArray == null || paramArray.Length == 0) { return false; } 
            MergerJobParams par = (MergerJobParams)ServiceHostHelper.SerialToParam((string)paramArray[0], typeof(MergerJobParams));

            return Start(par);
        }

        /// <summary>
        /// The return value is the only signal to the caller; the cast of baseParams runs before
        /// the try, but any exception from a later step is caught and recorded in m_shiError and
        /// m_shiLine, so a caller checks those fields after a false result.
        /// </summary>
        public override bool Start(BaseJobParams baseParams, System.Threading.CancellationToken? cancellationToken = null)
        {
            
            MergerJobParams par = (MergerJobParams)baseParams;
            bool ok = false;

            // Reset the per-run state so the counter and the stored error describe only this run.
            m_shiCounter = 0;
            m_shiError = null;
            // nLine counts finished stages; for example, if the system database check throws, only
            // CreateEnviroinment has finished, so m_shiLine becomes 1.
            int nLine = 0;
            // Declared outside the try so the finally block can reach it even when the connection
            // step throws.
            DataConnector systemConnect = null;
            try
            {
                //create environment
                CreateEnviroinment();
                nLine++;

                //set resource path
                m_shiResourcePath = DataConnector.MetaResourcePath;

                //create system dB connection
                if (!ConnectionInfo.IsValid(m_systemDatabaseInfo)) { throw new Exception("System database not ready or not configured!" + "\n\n" + m_systemDatabaseInfo.ToString()); }
                systemConnect = new DataConnector(m_systemDatabaseInfo);
                // The connection is tested before anything is built on it, so an unreachable
                // server aborts the job with nLine at 1.
                if (systemConnect.TryConnect(false, 5) != CheckStateType.ConnectionValid) { throw new Exception("Cannot connect to system database!" + "\n\n" + m_systemDatabaseInfo.ToString()); }
                // The system database object wraps a second connector derived from systemConnect
                // under the name WCSYS.
                SystemDatabase sysDB = new SystemDatabase(new DataConnector(systemConnect, "WCSYS", true), false);
                if (sysDB == null) { throw new Exception("System database not ready or not configured (2)!"); }
                nLine++;

                //prepare updater
                DatabaseUpdater.DatabaseUpdater.MasterPath = m_masterRoot;
                DatabaseUpdater.DatabaseUpdater.ProtocolPath = m_protocolRoot;
                DatabaseUpdater.DatabaseUpdater.SchemaPath = m_schemaRoot;
                DatabaseUpdater.DatabaseUpdater.ScriptPath = m_scriptRoot;
                DatabaseUpdater.DatabaseUpdater.UpdatePath = m_updateRoot;
                // These are static properties, so they must be set before the Update calls below,
                // and every user of DatabaseUpdater in the process shares them.
                DatabaseUpdater.DatabaseUpdater.SystemDatabase = sysDB;
                nLine++;

                //check user info
                ConnectionInfo userInfo = new ConnectionInfo();
                // The fields are copied into a fresh ConnectionInfo and validation runs on that
                // copy; an invalid source stops the job with nLine at 3.
                userInfo.DatabaseType = par.SrcUserInfo.DatabaseType;
                userInfo.DataSource = par.SrcUserInfo.DataSource;
                userInfo.DatabaseName = par.SrcUserInfo.DatabaseName;
                userInfo.UserName = par.SrcUserInfo.UserName;
                userInfo.Password = par.SrcUserInfo.Password;
                userInfo.IntegratedSecurity = par.SrcUserInfo.IntegratedSecurity;
                if (!ConnectionInfo.IsValid(userInfo)) { throw new Exception("Source user database connection info not valid!"); }

                // Both the source and the target are validated before any update is tried, so
                // neither database is touched when either set of connection info is invalid.
                ConnectionInfo userTargetInfo = new ConnectionInfo();
                userTargetInfo.DatabaseType = par.DstUserInfo.DatabaseType;
                userTargetInfo.DataSource = par.DstUserInfo.DataSource;
                userTargetInfo.DatabaseName = par.DstUserInfo.DatabaseName;
                userTargetInfo.UserName = par.DstUserInfo.UserName;
                userTargetInfo.Password = par.DstUserInfo.Password;
                userTargetInfo.IntegratedSecurity = par.DstUserInfo.IntegratedSecurity;
                if (!ConnectionInfo.IsValid(userTargetInfo)) { throw new Exception("Target user database connection info not valid!"); }
                nLine++;

                //try update source/target
                try
                {
                    //update source user
                    string msg;
                    // Update returns a non-empty message on failure. The exception thrown for it
                    // lands in the empty catch below, so the job continues. A failed source update
                    // also skips the target update, because the throw leaves the block.
                    if (!string.IsNullOrEmpty(msg = DatabaseUpdater.DatabaseUpdater.Update(userInfo, WCSchemaType.User, out bool changed, out _))) { throw new Exception("Cannot update source user database! Reason: [" + msg + "]"); }

                    //update target user
                    if (!string.IsNullOrEmpty(msg = DatabaseUpdater.DatabaseUpdater.Update(userTargetInfo, WCSchemaType.User, out changed, out _))) { throw new Exception("Cannot update target user database! Reason: [" + msg + "]"); }
                }
                catch { }
                System.Threading.Thread.Sleep(3);
                nLine++;
                
                //check source meta info
                ConnectionInfo metaInfo = new ConnectionInfo();
                // The source meta info is copied and validated the same way; the destination meta
                // info is never run through IsValid and is used directly when its connector is
                // built.
                metaInfo.DatabaseType = par.SrcMetaInfo.DatabaseType;
                metaInfo.DataSource = par.SrcMetaInfo.DataSource;
                metaInfo.DatabaseName = par.SrcMetaInfo.DatabaseName;
                metaInfo.UserName = par.SrcMetaInfo.UserName;
                metaInfo.Password = par.SrcMetaInfo.Password;
                metaInfo.IntegratedSecurity = par.SrcMetaInfo.IntegratedSecurity;
                if (!ConnectionInfo.IsValid(metaInfo)) { throw new Exception("Source meta database connection info not valid!"); }
                nLine++;

                //try update source meta
                try
                {
                    //update source meta
                    string msg;
                    // As with the user databases, a failure here is absorbed by the surrounding
                    // catch and the merge still goes ahead.
                    if (!string.IsNullOrEmpty(msg = DatabaseUpdater.DatabaseUpdater.Update(metaInfo, WCSchemaType.Meta, out bool changed, out _))) { throw new Exception("Cannot update source user database! Reason: [" + msg + "]"); }
                }
                catch { }
                System.Threading.Thread.Sleep(3);
                nLine++;

                //reset the job dublicate list
                Merger.ResetJobDublicateList();

                //create merger
                using (Merger m = new Merger())
                {
                    // The using block disposes the merger whether the steps inside finish or
                    // throw.
                    nLine++;

                    m.DisableStandardsCheck = true;
                    m.SystemDatabase = sysDB;
                    m.ProtocolRoot = m_protocolRoot;
                    // This subscription lets every progress message from the merger reach
                    // ShowProgress. It is removed only on the normal path; when a step throws, the
                    // merger is disposed with the handler still attached.
                    m.ShowProgress += new Core_ShowProgress(ShowProgress);
                    System.Threading.Thread.Sleep(3);
                    nLine++;

                    //create user database connection
                    DataConnector userConnect = new DataConnector(userInfo);
                    // Same pattern as the system database: a derived connector named WCUSER is
                    // wrapped by the source user database.
                    m.SrcUserDatabase = new UserDatabase(new DataConnector(userConnect, "WCUSER", true), false);
                    System.Threading.Thread.Sleep(3);
                    nLine++;

                    //create src meta database connection
                    DataConnector metaConnect = new DataConnector(metaInfo);
                    m.SrcMetaDatabase = new MetaDatabase(new DataConnector(metaConnect, "WCMETA", true), false);
                    System.Threading.Thread.Sleep(3);
                    nLine++;

                    //create dst user database connection
                    DataConnector dstUserConnect = new DataConnector(par.DstUserInfo.DatabaseType, par.DstUserInfo.DataSource, par.DstUserInfo.DatabaseName, par.DstUserInfo.UserName, par.DstUserInfo.Password, par.DstUserInfo.IntegratedSecurity, false, null);
                    // The destination connectors are built with the multi-argument constructor
                    // straight from the parameter fields, not from the ConnectionInfo copies made
                    // above.
                    m.DstUserDatabase = new UserDatabase(new DataConnector(dstUserConnect, "WCUSER", true), false);
                    System.Threading.Thread.Sleep(3);
                    nLine++;

                    //create dst meta database connection
                    DataConnector dstMetaConnect = new DataConnector(par.DstMetaInfo.DatabaseType, par.DstMetaInfo.DataSource, par.DstMetaInfo.DatabaseName, par.DstMetaInfo.UserName, par.DstMetaInfo.Password, par.DstMetaInfo.IntegratedSecurity, false, null);
                    m.DstMetaDatabase = new MetaDatabase(new DataConnector(dstMetaConnect, "WCMETA", true), false);
                    System.Threading.Thread.Sleep(3);
                    nLine++;

                    //set other parameters
                    m.SrcMediaPath = par.SrcMediaRoot;
                    // Most options pass straight through from the job parameters; FullCopyMode is
                    // the exception and is always false here.
                    m.CreateObjectHistory = par.ObjectHistory;
                    m.UseTimestamps = par.UseTimestamps;
                    m.SimulationMode = par.SimulationMode;
                    m.FullCopyMode = false;
                    m.LogDuplicates = par.LogDuplicates;
                    m.UseUpstreamDownstream = par.UseUpDownStream;
                    m.ImportDrawings = par.ImportDrawings;
                    m.ImportCleverScans = par.ImportCleverScans;
                    m.ProtectObjects = par.ProtectObjects;
                    m.SetUserOptions(par.UserOptions);
                    m.SetMetaOptions(par.MetaOptions);
                    m.StatusMergeEnabled = par.StatusMergeEnabled;
                    m.MergeStatus = par.MergeStatus;
                    m.GaebStatus = par.GaebStatus;
                    m.WorkStatus = par.WorkStatus;
                    nLine++;

                    //merge
                    if (!m.Merge(par.Name)) { ok = true; }
                    nLine++;

                    // Removing through a new delegate instance works because delegates compare
                    // equal when their target and method match.
                    m.ShowProgress -= new Core_ShowProgress(ShowProgress);

                }
            }

            catch (Exception ex)
            {
                // ok stays false, and nLine tells which stage was the last to finish before the
                // failure.
                m_shiError = ex;
                m_shiLine = nLine;
            }
            finally
            {
                // The system connector is disposed whether the job succeeds or a step throws.
                systemConnect?.Dispose();
            }

            return ok;
        }

        /// <summary>
        /// All arguments are ignored. Each call adds one to the counter and sleeps at least 1 ms,
        /// so 1000 progress messages add about a second or more to the merge.
        /// </summary>
        private void ShowProgress(object sender, string text, System.Drawing.Color foreColor, System.Drawing.FontStyle style, int option)
        {
            m_shiCounter++;
            System.Threading.Thread.Sleep(1);
        }

        /// <summary>
        /// Load and exit hooks do no work and always report success.
        /// </summary>
        public static bool OnLoad(Object[] paramArray)
        {
            return true;
        }
        public static bool OnExit(Object[] paramArray)
        {
            return true;
        }

        /// <summary>
        /// The getter always returns the same literal and assignments are discarded.
        /// </summary>
        public static string MyProperty { get { return "myProperty"; } set { } }
    }

    public static class ValvaRiaMerger
    {
        //internals
        const string CLASS_NAME = "TORLATIX.ValvaRia.Merger.ValvaRiaMerger";

        /// <summary>
        /// Created once at type initialization and shared by every caller in the assembly.
        /// </summary>
        internal static CryptoCoder CryptoLib = new CryptoCoder();
        internal static ValvaRiaDatabaseLib ValvaRiaDatabaseLib = new ValvaRiaDatabaseLib();

        /// <summary>
        /// Only number 1 gets a translated message and System severity; any other number keeps the
        /// "#UNSPECIFIED" message and Fatal severity. For example, number 2 yields "#UNSPECIFIED"
        /// with Fatal. The source is the entry of AssemblyInfo selected by AssemblyProduct, then
        /// "." and className.
        /// </summary>
        internal static TORLATIXGeneralException GenerateError(string className, string functionName, int number, Exception inner = null, params object[] textParams)
        {
            //create exception
            string assemblyName = ValvaRiaMerger.AssemblyInfo[(int)TORLATIX.Core.AssemblyInfo.AssemblyProduct];
            string message = "#UNSPECIFIED";
            ExceptionSeverity severity = ExceptionSeverity.Fatal;
            if (number == 1)
            {
                message = Translation.Msg(CLASS_NAME, "ErrGeneralException", "General exception in assembly:method!");
                severity = ExceptionSeverity.System;
            }

            TORLATIXGeneralException ex = ExceptionHandling.CreateException(assemblyName + "." + className, functionName, number, message, inner);
            ex.TextParams = textParams;
            ex.Severity = (int)severity;
            return ex;
        }

        //Generic/Shared
        [System.ComponentModel.ReadOnly(true)] public static string[] AssemblyInfo { get { return new string[] { System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, System.Reflection.Assembly.GetExecutingAssembly().Location, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() }; } }
        /// <summary>
        /// Being static, this method is called through the type name and returns
        /// typeof(ValvaRiaMerger).
        /// </summary>
        public static Type GetType() { return typeof(ValvaRiaMerger); }
    }

    public class ValvaRiaMergerLib
    {

        public ValvaRiaMergerLib()
        {
        }
    }

    public static class MergerConsts
    {
        //==> MASKS
        //default
        public const string USER_OPTIONS_0 = "#" + "33311311311333000030020000000000";
        public const string USER_OPTIONS_1 = "#" + "33111111111333000030020000000000";
        public const string USER_OPTIONS_2 = "#" + "33333333333333000030020000000000";

        //metadaten
        public const string META_OPTIONS_0 = "#" + "30033000000000000000000000000000";
        public const string META_OPTIONS_1 = "#" + "30033000000000000000000000000000";
        public const string META_OPTIONS_2 = "#" + "30033000000000000000000000000000";
        
    }

    /// <summary>
    /// The explicit values fix the underlying integers, so reordering the members does not change
    /// them.
    /// </summary>
    public enum SortOrderSetMode
    {
        AutoIncrement = -1,

        DefaultOnAdd = 0,

        KeepSource = 1
    }

}
