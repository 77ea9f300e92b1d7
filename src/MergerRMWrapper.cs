/*
 * Runs project merges as a process wrapper. ExecuteProcess parses its XML parameters and reads a
 * list of source project folders; for each folder that exists it fills the source, destination and
 * option fields through Initialize, then calls ExecuteInternalProcess to run a Merger and report
 * the outcome. CreateEnvironment, which both Initialize overloads call first, works out the
 * program, data and config roots, loads the configuration and opens the system database from a
 * login or a connection string. Each setting is taken from the parameters first and from the
 * "ValvaRiaProjects" section of the configuration second. All state lives in instance fields, so
 * m_executionParameter must be assigned before Initialize reads it, and each project overwrites
 * the values of the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Reflection;
using System.Drawing;

using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using TORLATIX.Core;
using TORLATIX.Data;

using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.RM;

using TORLATIX.ValvaRia.Web.Core;


namespace TORLATIX.ValvaRia.Merger
{
    /// <summary>
    /// Holds one merge job's settings between initialization and execution. m_executionParameter,
    /// the root paths, the progress delegate, the logger and the Raise methods it uses are not
    /// declared here and come from BaseRMWrapper.
    /// </summary>
    public class MergerRMWrapper : BaseRMWrapper
    {
        /// <summary>
        /// The fields from here down to m_loggingType are filled by either Initialize overload and
        /// read by ExecuteInternalProcess. Their defaults are null or zero until an overload runs.
        /// </summary>
        string m_srcUserProjectName            = null;
        string m_srcMetaProjectName            = null;
        string m_srcUserProjectPath            = null;
        string m_srcUserDatabasePath           = null;
        string m_srcUserDatabaseName           = null;
        string m_srcUserMediaPath              = null;
        string m_srcUserConn                   = null;
        string m_srcMetaProjectPath            = null;
        string m_srcMetaDatabasePath           = null;
        string m_srcMetaDatabaseName           = null;
        string m_srcMetaConn                   = null;
        string m_destUserConn                  = null;
        string m_destMetaConn                  = null;
        /// <summary>
        /// The fallback is "Add". This class stores it but never reads it; only m_mergerOptions
        /// steers the merge.
        /// </summary>
        string m_mergerStrategy                = null;
        /// <summary>
        /// The option lists as they arrive from the configuration with their first character
        /// dropped; a parameter value is kept as given.
        /// </summary>
        string m_userMergeOptions              = null;
        string m_metaMergeOptions              = null;
        /// <summary>
        /// Passed to the merger as SimulationQuota. The value is parsed from text, and 0 is the
        /// fallback.
        /// </summary>
        int    m_mergerQuota                   = 0;
        /// <summary>
        /// A bit set: a value of 0 skips the merge altogether, and bits 2, 4 and 8 switch on object
        /// history, timestamps and simulation. For example, 6 gives history and timestamps without
        /// simulation.
        /// </summary>
        int    m_mergerOptions                 = 0;
        string m_ownerName                     = null;
        /// <summary>
        /// Only the value "Log" changes behaviour: it attaches console progress output during the
        /// merge.
        /// </summary>
        string m_progressType                  = null;
        string m_loggingType                   = null;

        /// <summary>
        /// Both stay null when CreateEnvironment finds no system connection. The merger then
        /// receives a null SystemDatabase.
        /// </summary>
        protected DataConnector     m_systemConnector    = null;
        protected SystemDatabase    m_systemDatabase     = null;
        /// <summary>
        /// Created in CreateEnvironment. Every configuration fallback in the Initialize overloads
        /// reads from it, so it must exist before them.
        /// </summary>
        protected BaseConfig        m_config             = null;

        /// <summary>
        /// Adds nothing to the base initialization; the two overloads below do the merger-specific
        /// setup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Sets the static application details and all root paths, then builds m_config and the
        /// system database. The overloads call it first because everything else depends on
        /// m_config. It reads m_executionParameter, and each lookup is wrapped in try/catch, so a
        /// missing parameter object or key only leaves the default in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CreateEnvironment(Assembly assembly)
        {
            // Every assembly attribute is read in its own try/catch, so a missing attribute gives
            // "Unknown" or Guid.Empty instead of stopping the setup.
            try
            {
                Core.Application.Copyright                      = CoreLib.GetAssemblyAttribute<AssemblyCopyrightAttribute>(assembly).Copyright;
            }
            catch
            {
                Core.Application.Copyright                      = "Unknown";
            }
            try
            {
                Core.Application.Version                        = CoreLib.GetAssemblyAttribute<AssemblyFileVersionAttribute>(assembly).Version;
            }
            catch
            {
                Core.Application.Version                        = "Unknown";                
            }
            Core.Application.Directory                          = Path.GetDirectoryName(assembly.Location);
            Core.Application.WorkstationName                    = Dns.GetHostName();
            try
            {
                Core.Application.ProgramID                      = new Guid(CoreLib.GetAssemblyAttribute<GuidAttribute>(assembly).Value);
            }
            catch 
            {
                Core.Application.ProgramID                      = Guid.Empty;
            }
            Core.Application.UserName                           = "ValvaRiaMergerRM";
            
            // Steps up one level when the assembly sits directly under a folder named "bin". For
            // example, an assembly in C:\Prog\bin\x64 gives a program root of C:\Prog\bin, while
            // C:\Prog\App gives C:\Prog\App.
            DirectoryInfo directoryInfo                        = new DirectoryInfo(Core.Application.Directory);
            if (directoryInfo.Parent.Name.Equals("bin", StringComparison.OrdinalIgnoreCase)) 
                m_programRoot                                        = directoryInfo.Parent.FullName;
            else
                m_programRoot                                        = Core.Application.Directory;

            // Only a null lookup result selects the default below. If the lookup throws, this
            // empty starting value is kept as the meta resources root.
            string sReadPath                                     = string.Empty; 
            try
            {
                sReadPath                                            = (string)m_executionParameter.GetValue("MetaResourcesRoot", null);
            }
            catch
            { }
            
            if (sReadPath == null)
            {
                m_metaResourcesRoot                                  = Path.Combine(m_programRoot, Path.Combine("Resource", "bin", "MetaResources"));
            }
            else
            {
                m_metaResourcesRoot                                  = sReadPath;
            }

            string sDataRoot;
            // DataRoot.dat may redirect the data root; only its first line is read, and a path
            // that does not exist falls back to CommonApplicationData\ValvaRia.
            if (File.Exists(Path.Combine(m_programRoot, "DataRoot.dat")))
            {
                // An empty file gives a null line. Directory.Exists(null) is false, so that case
                // also takes the CommonApplicationData fallback.
                using (StreamReader reader = new StreamReader(Path.Combine(m_programRoot, "DataRoot.dat")))
                    sDataRoot                                        = reader.ReadLine();
                if (Directory.Exists(sDataRoot)) m_dataRoot          = sDataRoot;
                else                             m_dataRoot          = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValvaRia");
            }
            else                                 m_dataRoot          = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValvaRia");

            // Every working folder is a fixed child of the data root, so redirecting DataRoot.dat
            // moves all of them together.
            m_backupRoot                                             = Path.Combine(m_dataRoot, "Backup");
            m_protocolRoot                                           = Path.Combine(m_dataRoot, "Protocol");
            m_mappingRoot                                            = Path.Combine(m_dataRoot, "Mapping");
            m_converterRoot                                          = Path.Combine(m_dataRoot, "Converter");
            m_masterRoot                                             = Path.Combine(m_dataRoot, "Master");
            m_schemaRoot                                             = Path.Combine(m_dataRoot, "Schema");
            m_scriptRoot                                             = Path.Combine(m_dataRoot, "Script");
            
            string sConfigPath                                       = null;
            string sConfigName                                       = null;
            try
            {
                // A full file name is split into folder and name. For example, D:\cfg\my.xml gives
                // D:\cfg and my.xml, while a bare my.xml leaves the folder empty, so the Config
                // folder under the data root is used.
                string sConfigFilename                               = (string)m_executionParameter.GetValue("ConfigFilename", null);
                if (!string.IsNullOrEmpty(sConfigFilename))
                {
                    sConfigPath                                      = Path.GetDirectoryName(sConfigFilename);
                    sConfigName                                      = Path.GetFileName(sConfigFilename);
                }
            }
            catch 
            {}
            
            if (string.IsNullOrEmpty(sConfigPath))               sConfigPath     = Path.Combine(m_dataRoot, "Config"); 
            if (string.IsNullOrEmpty(sConfigName))               sConfigName     = "config.xml"; 
             
            m_config = new BaseConfig(null, sConfigName, sConfigPath);
            
            try
            {
                m_projectRoot                                        = (string)m_executionParameter.GetValue("ProjectRoot", null);
            }
            catch
            { }
            // Also passed as the default value to the config lookups for the ProjectRoot,
            // MediaRoot and MetaProjectRoot keys in Initialize.
            if (string.IsNullOrEmpty(m_projectRoot))             m_projectRoot = "ValvaRiaProjects";

            string sLoginName    = null;
            try
            {
                sLoginName                                           = (string)m_executionParameter.GetValue("LoginName", null);
            }
            catch
            { }
            // A SystemConnection parameter is used as it stands unless a login below produces a
            // connection of its own, which overwrites it.
            string  sSystemConnection = null;
            try
            {
                sSystemConnection                                    = (string)m_executionParameter.GetValue("SystemConnection", null);
            }
            catch
            { }

		    // Loops until a connection string exists: a login whose entry yields one ends it;
		    // otherwise the login name is replaced by the first "ValvaRia" login from the
		    // configuration and tried again. When that gives no other login, the loop ends
		    // without a connection.
		    while (true)
		    {
                if (!string.IsNullOrEmpty(sLoginName))
                {
                    // The entry is read by position, so a non-empty result must hold at least
                    // eight values.
                    object[] oParameters = m_config.GetConnection(sLoginName);
			        if (oParameters.Length > 0)
			        {
				        // Only the fifth value is decrypted. The eight values are then joined with
				        // ";" in their stored order to form the connection string.
				        string decryptPassword                          = ValvaRiaMerger.CryptoLib.DecryptString(string.Concat(oParameters[4]), null);

				        sSystemConnection =                             oParameters[0] + ";" +
													                    oParameters[1] + ";" +
													                    oParameters[2] + ";" +
													                    oParameters[3] + ";" +
													                    decryptPassword + ";" +
													                    oParameters[5] + ";" +
													                    oParameters[6] + ";" +
													                    oParameters[7];
			        }
                }
                if (!string.IsNullOrEmpty(sSystemConnection)) 
                {
                    break;
                }
 
                // Comparing with the current name stops the loop from retrying the same login. For
                // example, login A yields nothing, the next login is B, B yields nothing, the next
                // is B again, and the loop ends.
                string sNextLoginName                         = BaseConfig.Scalar<string>(m_config.GetLogin("ValvaRia"), 0);
                if (string.IsNullOrEmpty(sNextLoginName) || sNextLoginName == sLoginName) break;
                sLoginName                                    = sNextLoginName;
            }

            // Set on the type, not on an instance, so every DataConnector created after this
            // point, including those made in ExecuteInternalProcess, uses these folders.
            DataConnector.MetaResourcePath = m_metaResourcesRoot;
            DataConnector.SchemaResourcePath = m_schemaRoot;
            
            WCSchemaType schemaType;
            if (!string.IsNullOrEmpty(sSystemConnection))
            {
                // The connection string is given a leading ";", the same form as the destination
                // strings built in the Initialize overloads. The schema type that comes back is
                // not used.
                ConnectionInfo systemConnectionInfo             = ValvaRiaMerger.ValvaRiaDatabaseLib.StringConnection(";" + sSystemConnection, out schemaType); 
		        m_systemConnector                               = new DataConnector(systemConnectionInfo);
                // The system database works through a separate connector named "User" that is
                // derived from the system connector.
                m_systemDatabase                                = new SystemDatabase(new DataConnector(m_systemConnector, "User", true), false);
            }
        }
        /// <summary>
        /// Sets up a single merge in which every setting can come from the parameter object. Each
        /// key is read in its own try/catch, and an empty or missing value falls back to a fixed
        /// name or a configuration entry. A null rmParameter leaves all fields unchanged, but
        /// Initialized is still raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(RMParameter rmParameter)
        {
            CreateEnvironment(Assembly.GetExecutingAssembly());

            try
            {
                Core.Application.Copyright                      = CoreLib.GetAssemblyAttribute<AssemblyProductAttribute>(Assembly.GetExecutingAssembly()).Product;
            }
            catch
            {
                Core.Application.Copyright                      = "Unknown";
            }
            
            if (rmParameter                                        != null)
            {
                try
                {
                    m_srcUserDatabaseName                              = (string)rmParameter.GetValue("SrcUserDatabaseName", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_srcUserDatabaseName))     m_srcUserDatabaseName                 = "ValvaRiaSourceB.mdb";
                try
                {
                    m_srcMetaDatabaseName                              = (string)rmParameter.GetValue("SrcMetaDatabaseName", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_srcMetaDatabaseName))     m_srcMetaDatabaseName                 = "ValvaRiaMetaSourceB.mdb";

                // Must run before the default project and media paths, which append this name. For
                // example, "ValvaRiaSourceB.mdb" becomes "ValvaRiaSourceB".
                m_srcUserProjectName                               = Path.GetFileNameWithoutExtension(m_srcUserDatabaseName);

                try
                {
                    m_srcUserProjectPath                             = (string)rmParameter.GetValue("SrcUserProjectPath", null);
                }
                catch
                { }
                // With no parameter, the path is the configured ProjectRoot, or m_projectRoot when
                // that is not configured, followed by the user project name.
                if (string.IsNullOrEmpty(m_srcUserProjectPath))      m_srcUserProjectPath                  = Path.Combine(BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "ProjectRoot", m_projectRoot, true, true, false), 0), m_srcUserProjectName);
                try
                {
                    m_srcUserDatabasePath                            = (string)rmParameter.GetValue("SrcUserDatabasePath", null);
                }
                catch
                { }
                // The database folder defaults to the "Projektdaten" subfolder of the project
                // folder chosen just above, so the project path must be settled first.
                if (string.IsNullOrEmpty(m_srcUserDatabasePath))     m_srcUserDatabasePath                 = Path.Combine(m_srcUserProjectPath, "Projektdaten");
                try
                {
                    m_srcUserMediaPath                               = (string)rmParameter.GetValue("SrcUserMediaPath", null);
                }
                catch
                { }
                // Falls back first to the configured MediaRoot plus the project name, and then to
                // the project folder itself.
                if (string.IsNullOrEmpty(m_srcUserMediaPath))        m_srcUserMediaPath                    = Path.Combine(BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MediaRoot", m_projectRoot, true, true, false), 0), m_srcUserProjectName);
                if (string.IsNullOrEmpty(m_srcUserMediaPath))        m_srcUserMediaPath                    = m_srcUserProjectPath;
                try
                {
                    m_srcUserConn                                    = (string)rmParameter.GetValue("SrcUserConn", null);
                }
                catch
                { }

                try
                {
                    m_srcMetaProjectPath                             = (string)rmParameter.GetValue("SrcMetaProjectPath", null);
                }
                catch
                { }
                // The default meta project folder is named after the user project, not the meta
                // database; the meta project name is only set further down.
                if (string.IsNullOrEmpty(m_srcMetaProjectPath))      m_srcMetaProjectPath                  = Path.Combine(BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MetaProjectRoot", m_projectRoot, true, true, false), 0), m_srcUserProjectName);
                try
                {
                    m_srcMetaDatabasePath                            = (string)rmParameter.GetValue("SrcMetaDatabasePath", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_srcMetaDatabasePath))     m_srcMetaDatabasePath                 = Path.Combine(m_srcMetaProjectPath, "Projektdaten");

                m_srcMetaProjectName                               = Path.GetFileNameWithoutExtension(m_srcMetaDatabaseName);

                try
                {
                    m_srcMetaConn                                    = (string)rmParameter.GetValue("SrcMetaConn", null);
                }
                catch
                { }
                try
                {
                    m_destUserConn                                   = (string)rmParameter.GetValue("DestUserConn", null);
                }
                catch
                { }
                // The configured default is given the same leading ";" as the other connection
                // strings handed to StringConnection.
                if (string.IsNullOrEmpty(m_destUserConn))            m_destUserConn                        = ";" + BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "DefaultUserConn", "", true, true, false), 0);
                try
                {
                    m_destMetaConn                                   = (string)rmParameter.GetValue("DestMetaConn", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_destMetaConn))            m_destMetaConn                        = ";" + BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "DefaultMetaConn", "", true, true, false), 0);

                try
                {
                    m_mergerStrategy                                 = (string)rmParameter.GetValue("MergerStrategy", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_mergerStrategy))          m_mergerStrategy                      = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerStrategy", "Add", true, true, false), 0);
                try
                {
                    m_userMergeOptions                               = (string)rmParameter.GetValue("MergerUserOptions", null);
                }
                catch
                { }
                // Substring(1) drops the first character of the configured text. The default
                // "<DialogResult,...,Version>" therefore becomes "DialogResult,...,Version>", and
                // "<>" below becomes ">". A value from the parameter is not trimmed.
                if (string.IsNullOrEmpty(m_userMergeOptions))        m_userMergeOptions                    = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerUserOptions", "<DialogResult,Exception,FilenameOld,UpdateDate,GeoPosition,InsertDate,Version>", true, true, false), 0).Substring(1);
                try
                {
                    m_metaMergeOptions                               = (string)rmParameter.GetValue("MergerMetaOptions", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_metaMergeOptions))        m_metaMergeOptions                    = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerMetaOptions", "<>", true, true, false), 0).Substring(1);

                string sMergerQuota                                  = null;
                try
                {
                    sMergerQuota                                     = (string)rmParameter.GetValue("MergerQuota", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(sMergerQuota))              sMergerQuota                          = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerQuota", "0", true, true, false), 0);
                // The text form is converted to a number here; CoreLib.ToInt is given 0 as its
                // fallback.
                m_mergerQuota                                        = CoreLib.ToInt(sMergerQuota, 0);
                string sMergerOptions                                = null;
                try
                {
                    sMergerOptions                                   = (string)rmParameter.GetValue("MergerOptions", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(sMergerOptions))            sMergerOptions                        = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerOptions", "Add", true, true, false), 0);
                // Parsed the same way as the quota. The result decides in ExecuteInternalProcess
                // whether a merge runs and which of its flags are set.
                m_mergerOptions                                      = CoreLib.ToInt(sMergerOptions, 0);

                try
                {
                    m_ownerName                                      = (string)rmParameter.GetValue("OwnerName", null);
                }
                catch
                { }
                // Defaults to the fixed user name "ValvaRiaMergerRM" set in CreateEnvironment.
                if (string.IsNullOrEmpty(m_ownerName))               m_ownerName                           = Core.Application.UserName;
                try
                {
                    m_progressType                                   = (string)rmParameter.GetValue("ProgressType", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_progressType))            m_progressType                        = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "ProgressType", "Silent", true, true, false), 0);

                try
                {
                    m_loggingType                                    = (string)rmParameter.GetValue("LoggingType", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_loggingType))             m_loggingType                         = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "LoggingType", "1", true, true, false), 0);
            }
            RaiseInitialized(this, m_ID);
        }
        /// <summary>
        /// Sets up the merge of one project folder found by ExecuteProcess. All source paths are
        /// derived from the project name and path, and the destination connections are built from
        /// the Dest* parameters. The option fields follow the same parameter-then-configuration
        /// rules as the other overload. If any of the first three arguments is null, nothing is
        /// assigned: the fields keep the previous project's values, and Initialized is still
        /// raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string projectName, string projectPath, RMParameter rmParameter, string newDatabaseName = null)
        {
            CreateEnvironment(Assembly.GetExecutingAssembly());

            try
            {
                Core.Application.Copyright                      = CoreLib.GetAssemblyAttribute<AssemblyProductAttribute>(Assembly.GetExecutingAssembly()).Product;
            }
            catch
            {
                Core.Application.Copyright                      = "Unknown";
            }
            
            if (projectName                                        != null &&
                projectPath                                        != null &&
                rmParameter                                        != null)
            {
                
                // For a project "Alpha" this gives Alpha.mdb and Alpha.wmd. ExecuteInternalProcess
                // chooses the connector by extension, so the user source opens as Access and the
                // meta source takes the non-.mdb branch.
                m_srcUserDatabaseName                              = projectName + ".mdb";
                m_srcMetaDatabaseName                              = projectName + ".wmd";

                m_srcUserProjectName                               = Path.GetFileNameWithoutExtension(m_srcUserDatabaseName);

                m_srcUserProjectPath                               = projectPath;
                // Joined with a literal backslash rather than Path.Combine. The meta source below
                // shares this folder and the project folder.
                m_srcUserDatabasePath                              = projectPath + @"\Projektdaten";
                m_srcUserMediaPath                                 = m_srcUserProjectPath;
                m_srcUserConn                                      = string.Empty;

                m_srcMetaProjectPath                               = m_srcUserProjectPath;
                m_srcMetaDatabasePath                              = m_srcUserDatabasePath;

                m_srcMetaProjectName                               = Path.GetFileNameWithoutExtension(m_srcMetaDatabaseName);

                m_srcMetaConn                                      = string.Empty;
                // Each Dest* lookup starts from an empty string. A null result or a failed lookup
                // adds nothing to the string built below, because string concatenation treats null
                // as empty.
                string sServerType                                 = string.Empty;  
                try
                {
                    sServerType                                      = (string)rmParameter.GetValue("DestServerType", null);
                }
                catch
                { }
                string sServerName                                 = string.Empty;  
                try
                {
                    sServerName                                      = (string)rmParameter.GetValue("DestServerName", null);
                }
                catch
                { }
                string sDatabaseName                               = string.Empty;  
                try
                {
                    sDatabaseName                                    = (string)rmParameter.GetValue("DestDatabaseName", null);
                }
                catch
                { }
                string sUserID                                   = string.Empty;  
                try
                {
                    sUserID                                          = (string)rmParameter.GetValue("DestUserID", null);
                }
                catch
                { }

                // Joins the parts with ";" in a fixed order after a fixed provider and data-source
                // prefix. The database part is the name returned for the folder, or the project
                // name when that is null.
                this.m_destUserConn = @";Provider=sqloledb;Data Source="           + 
                                       sServerName                                 + @";"                 +
                                       sServerType                                 + @";"                 + 
                                       (newDatabaseName  ??   projectName)         + @";"                 + 
                                       sDatabaseName                               + @";"                 +
                                       sUserID                                     + @";Connect Timeout=30;Network Library=dbmssocn;Packet Size=4096";

                // Uses the same parts as the user connection, so the destination user and meta
                // strings point at the same server and database.
                this.m_destMetaConn = @";Provider=sqloledb;Data Source="           + 
                                       sServerName                                 + @";"                 +
                                       sServerType                                 + @";"                 + 
                                       (newDatabaseName ?? projectName)            + @";Password="        + 
                                       sDatabaseName                               + @";"                 +
                                       sUserID                                     + @";Connect Timeout=30;Network Library=dbmssocn;Packet Size=4096";

                try
                {
                    m_mergerStrategy                                 = (string)rmParameter.GetValue("MergerStrategy", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_mergerStrategy))          m_mergerStrategy                      = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerStrategy", "Add", true, true, false), 0);
                try
                {
                    m_userMergeOptions                               = (string)rmParameter.GetValue("MergerUserOptions", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_userMergeOptions))        m_userMergeOptions =                      BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerUserOptions", "<DialogResult,Exception,FilenameOld,UpdateDate,GeoPosition,InsertDate,Version>", true, true, false), 0).Substring(1);
                try
                {
                    m_metaMergeOptions                               = (string)rmParameter.GetValue("MergerMetaOptions", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_metaMergeOptions))        m_metaMergeOptions                    = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerMetaOptions", "<>", true, true, false), 0).Substring(1);
                
                string sMergerQuota                                  = null;
                try
                {
                    sMergerQuota                                     = (string)rmParameter.GetValue("MergerQuota", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(sMergerQuota))              sMergerQuota                          = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerQuota", "0", true, true, false), 0);
                m_mergerQuota                                        = CoreLib.ToInt(sMergerQuota, 0);
                string sMergerOptions                                = null;
                try
                {
                    sMergerOptions                                   = (string)rmParameter.GetValue("MergerOptions", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(sMergerOptions))            sMergerOptions                        = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "MergerOptions", "Add", true, true, false), 0);
                m_mergerOptions                                      = CoreLib.ToInt(sMergerOptions, 0);

                try
                {
                    m_ownerName                                      = (string)rmParameter.GetValue("OwnerName", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_ownerName))               m_ownerName                           = Core.Application.UserName;
                try
                {
                    m_progressType                                   = (string)rmParameter.GetValue("ProgressType", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_progressType))            m_progressType                        = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "ProgressType", "Silent", true, true, false), 0);

                try
                {
                    m_loggingType                                    = (string)rmParameter.GetValue("LoggingType", null);
                }
                catch
                { }
                if (string.IsNullOrEmpty(m_loggingType))             m_loggingType                         = BaseConfig.Scalar<string>(m_config.Get("ValvaRiaProjects", "LoggingType", "1", true, true, false), 0);
            }
            RaiseInitialized(this, m_ID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CheckCondition(string xmlParameter)
        {
            base.CheckCondition(xmlParameter);
        }
        /// <summary>
        /// Runs one merge for each existing folder in the "srcUserPath" list and raises
        /// ProcessExecuted once per project. Errors thrown inside ExecuteInternalProcess are
        /// handled there, so one failed project does not stop the loop. An error from parsing, a
        /// helper or Initialize reaches the catch below and ends the remaining folders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ExecuteProcess(string xmlParameter)
        {
            try
            {
                // Must be assigned before Initialize, because CreateEnvironment reads its roots,
                // config file name and login from this object.
                m_executionParameter = new  RMParameter(xmlParameter);
                
                List<string> projectPaths = new List<string>(); 

                // The value is read twice: first to rule out a missing value, then to rule out an
                // empty text before it is deserialized as XML.
                if (m_executionParameter.GetValue("srcUserPath", null) != null && 
                    !string.IsNullOrEmpty(((m_executionParameter.GetValue("srcUserPath", null))).ToString()))
                {

                    // Only folders that exist are kept; with none left the list reports Done below.
                    projectPaths = XmlTools.ToObject<List<string>>(((m_executionParameter.GetValue("srcUserPath", null))).ToString()).FindAll(Directory.Exists);

                    if (projectPaths.Count > 0)
                    {
                        foreach (string path in projectPaths)
                        {
                            if (!string.IsNullOrEmpty(path))
                            {
                                if (Directory.Exists(path))
                                {
                                    // Name, new database name and path are all derived from the
                                    // same folder entry by the helper. Their results go straight
                                    // into the folder-based Initialize overload.
                                    string projectName = UploadProjectHelper.ExtractProjectName(path);
                                    string newDatabaseName = UploadProjectHelper.ExtractNewDatabaseName(path);
                                    string projectPath = UploadProjectHelper.ExtractProjectPath(path);

                                    Initialize(projectName, projectPath, m_executionParameter, newDatabaseName);
                                    ExecuteInternalProcess();
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty list, one of no existing folder or a missing parameter still
                        // reports Done, so callers cannot tell "nothing to merge" from success.
                        m_executionParameter.SetValue("ProcessState", ProcessState.Done.ToString());
                        m_executionParameter.SetValue("ProcessMessage", "Done");

                        RaiseProcessExecuted(this, m_executionParameter.ToXml());
                    }
                }
                else
                {
                    // With no "srcUserPath" value at all the result is the same: Done is reported
                    // and no merge runs.
                    m_executionParameter.SetValue("ProcessState", ProcessState.Done.ToString());
                    m_executionParameter.SetValue("ProcessMessage", "Done");

                    RaiseProcessExecuted(this, m_executionParameter.ToXml());
                }
            }
            catch (Exception exc)
            {
                // Builds the error key from the module path, the type and the method name, giving
                // for example ".../TORLATIX.ValvaRia.Merger.MergerRMWrapper/ExecuteProcess".
                MethodBase currentMethod = MethodInfo.GetCurrentMethod();
                string key = currentMethod.Module.FullyQualifiedName + "/" + currentMethod.ReflectedType + "/" + currentMethod.Name;

                ProcessError(m_executionParameter, key, exc);
            }
        }
        /// <summary>
        /// Opens the source databases by file extension, connects the destination through the
        /// stored connection string, configures a new Merger from the option bits and runs it. The
        /// final state and message are then written into m_executionParameter and sent with
        /// ProcessExecuted. An exception goes to ProcessError instead, and no ProcessExecuted is
        /// raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExecuteInternalProcess()
        {
             try
            {
                // Running is only written into the parameter object; callers see it solely through
                // the final XML, by which point it has been replaced.
                m_executionParameter.SetValue("ProcessState", TORLATIX.ValvaRia.RM.BaseRMWrapper.ProcessState.Running.ToString());
                m_executionParameter.SetValue("ProcessMessage", "Beginning the merge process.");

                if (m_mergerOptions                                      != 0)
                {
                    if (this.m_progressType                          == "Log")
                    {
                        // Must happen before the merger copies m_showProgress further down.
                        // Delegates are immutable, so a handler added after that assignment would
                        // not reach the merger.
                        base.m_showProgress                          += DOSBoxProgress;
                        ConsoleDebugger.Open(false, "ValvaRiaMergerRM");
                    }
                    // Only ".mdb" opens as Access, in the given folder under the project name. Any
                    // other extension, such as ".wmd", is opened as MsSql from the same folder and
                    // name.
                    string sSourceUserExtension                      = Path.GetExtension(this.m_srcUserDatabaseName);
                    DataConnector sourceUserDataConnector;
                    if (sSourceUserExtension.Equals(".mdb", StringComparison.OrdinalIgnoreCase))
                        sourceUserDataConnector                      = new DataConnector(DatabaseType.MsAccess, "Excel", Path.Combine(this.m_srcUserDatabasePath, this.m_srcUserProjectName), null, null, true, false, "Mdb");
                    else
                        sourceUserDataConnector                      = new DataConnector(DatabaseType.MsSql, this.m_srcUserDatabasePath, this.m_srcUserProjectName, null, null, true, false, null);
                    string sSourceMetaExtension                      = Path.GetExtension(this.m_srcMetaDatabaseName);
                    DataConnector sourceMetaDataConnector;
                    if (sSourceMetaExtension.Equals(".mdb", StringComparison.OrdinalIgnoreCase))
                        sourceMetaDataConnector                      = new DataConnector(DatabaseType.MsAccess, "Excel", Path.Combine(this.m_srcMetaDatabasePath, this.m_srcMetaProjectName), null, null, true, false, "Mdb");
                    else
                        sourceMetaDataConnector                      = new DataConnector(DatabaseType.MsSql, this.m_srcMetaDatabasePath, this.m_srcMetaProjectName, null, null, true, false, null);
			        // Called on the type before each new Merger, so it runs once per project
			        // folder processed by ExecuteProcess.
			        Merger.ResetJobDublicateList();
			        Merger merger                                    = new Merger();
			        merger.ProtocolRoot                              = this.m_protocolRoot;
			        merger.SystemDatabase                            = this.m_systemDatabase;
			        merger.ShowProgress                              = this.m_showProgress;
			        merger.SrcUserDatabase                           = new UserDatabase(new DataConnector(sourceUserDataConnector, "Source", true), false);
			        merger.SrcMetaDatabase                           = new MetaDatabase(new DataConnector(sourceMetaDataConnector, "SourceMeta", true), false);
			        WCSchemaType destUserSchemaType;
			        // Parses the stored destination string built in Initialize; the schema type
			        // that comes back is not used.
			        ConnectionInfo destUserConnectionInfo            = ValvaRiaMerger.ValvaRiaDatabaseLib.StringConnection(this.m_destUserConn, out destUserSchemaType);
			        DataConnector dataConnector                      = new DataConnector(destUserConnectionInfo);
			        merger.DstUserDatabase                           = new UserDatabase(new DataConnector(dataConnector, "Source", true), false);
			        // Set before CurrentProject is asked for, so the destination user database is
			        // read with meta access turned off.
			        merger.DstUserDatabase.MetaAllowed               = false;
			        Project project                                  = merger.DstUserDatabase.CurrentProject();
			        if (BaseObjects.IsValid(project))
			        {
				        // The destination meta database comes from the project's own meta
				        // connection, not from m_destMetaConn. When the project is not valid,
				        // DstMetaDatabase is not assigned here and only a warning is logged.
				        ConnectionInfo metaInformation                  = project.GetMetaConnection();
				        DataConnector metaDataConnector                 = new DataConnector(metaInformation);
				        merger.DstMetaDatabase                          = new MetaDatabase(new DataConnector(metaDataConnector, "SourceMeta", true), false);
			        }
			        else
			        {
                        base.Logger.LogWarning("DstMetaConn is not inputted. Using defualtly.");
			        }
			        merger.FullCopyMode                              = false;
			        merger.LogDuplicates                             = true;
			        // Each flag tests one bit of m_mergerOptions. For example, 13 (8+4+1) gives
			        // timestamps and simulation without history, and the 1 bit alone still runs
			        // the merge with all three flags off.
			        merger.CreateObjectHistory                       = ((this.m_mergerOptions & 2) != 0);
			        merger.UseTimestamps                             = ((this.m_mergerOptions & 4) != 0);
			        merger.SimulationMode                            = ((this.m_mergerOptions & 8) != 0);
			        merger.SimulationQuota                           = this.m_mergerQuota;
			        merger.SrcMediaPath                              = this.m_srcUserMediaPath;
			        // The option lists are handed over as the text prepared in Initialize, after
			        // any leading character was dropped.
			        merger.SetUserOptions(this.m_userMergeOptions);
			        merger.SetMetaOptions(this.m_metaMergeOptions);
                    // The result of the merge (true when an error was recorded) selects the state
                    // and the name of the log file given back to the caller.
                    if (!merger.Merge(this.m_srcUserProjectName))
			        {
                        m_executionParameter.SetValue("ProcessState", ProcessState.Done.ToString());
                        m_executionParameter.SetValue("ProcessMessage", "LogFile: " + merger.ProcessLogFile);
			        }
			        else
			        {
				        m_executionParameter.SetValue("ProcessState", ProcessState.Failed.ToString());
                        m_executionParameter.SetValue("ProcessMessage", "ErrorFile: " + merger.ErrorLogFile);
                    }
                }
                else
                {
                    // No merge ran.
                    m_executionParameter.SetValue("ProcessState", ProcessState.Done.ToString());
                    m_executionParameter.SetValue("ProcessMessage", "Done");
                }
                // Raised after both the merge branch and the "no merge" branch, so each project
                // produces exactly one ProcessExecuted unless an exception occurs.
                RaiseProcessExecuted(this, m_executionParameter.ToXml());
            }
            catch (Exception exc)
            {
                MethodBase currentMethod = MethodInfo.GetCurrentMethod();
                string key = currentMethod.Module.FullyQualifiedName + "/" + currentMethod.ReflectedType + "/" + currentMethod.Name;

                ProcessError(m_executionParameter, key, exc);
            }
            finally
            {
                // Removes the handler whenever the progress type is "Log", even if the merge was
                // skipped and nothing was added; removing a handler that was never added leaves
                // the delegate unchanged.
                if (this.m_progressType == "Log")
                    m_showProgress                               -= DOSBoxProgress;
            }
        }
        /// <summary>
        /// Does nothing; the outcome is already reported by ProcessExecuted from
        /// ExecuteInternalProcess.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CheckResult(string xmlParameter)
        {
        }
        #region Event - Supplementary Eventhandlers
        /// <summary>
        /// The handlers in this region have empty bodies and react to nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializedHandler(object sender, object message)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConditionCheckedHandler(object sender, object message)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessExecutedHandler(object sender, object message)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResultCheckedHandler(object sender, object message)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FailedHandler(object sender, object message)
        {
        }
        #endregion
    }
}
