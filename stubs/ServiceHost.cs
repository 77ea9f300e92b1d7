// Stand-in for the suite's service host base (TORLATIX.ServiceHost): what a plug-in derives from and
// calls. The roots and the system database come from two environment variables (see README):
// SERVICEHOST_ROOT (default: <common application data>/ValvaRia/ServiceHost) and
// SERVICEHOST_SYSTEMDB (default: <root>/System/system.db3).
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TORLATIX.Data;

namespace TORLATIX.ServiceHost
{
    /// <summary>Base of the parameters of a job the host runs.</summary>
    [Serializable]
    public abstract class BaseJobParams { }

    public static class ServiceHostHelper
    {
        /// <summary>A job's parameters from their XML serialization.</summary>
        public static BaseJobParams SerialToParam(string xml, Type type)
        {
            using (var reader = new StringReader(xml)) return (BaseJobParams)new XmlSerializer(type).Deserialize(reader);
        }
    }

    public abstract class BaseServiceHostInterface
    {
        protected int m_shiCounter;
        protected Exception m_shiError;
        protected int m_shiLine;
        protected string m_shiResourcePath;

        protected ConnectionInfo m_systemDatabaseInfo;
        protected string m_dataRoot;
        protected string m_masterRoot;
        protected string m_protocolRoot;
        protected string m_schemaRoot;
        protected string m_scriptRoot;
        protected string m_updateRoot;

        public abstract string GetModuleNamespace { get; }
        public abstract string GetModuleClass { get; }
        public abstract int GetModuleConfiguration { get; }
        public abstract string[][] GetModuleMenuTree { get; }
        public abstract string[][] GetModuleButtons { get; }
        public abstract string GetEntryPoint { get; }

        public abstract bool Start(object[] paramArray);
        public abstract bool Start(BaseJobParams baseParams, CancellationToken? cancellationToken = null);

        /// <summary>What the host reads after a run: progress count, error and the stage reached.</summary>
        public int Counter { get { return m_shiCounter; } }
        public Exception Error { get { return m_shiError; } }
        public int Line { get { return m_shiLine; } }

        /// <summary>Sets the roots and the system database from the host settings.</summary>
        protected void CreateEnviroinment()
        {
            m_dataRoot = Environment.GetEnvironmentVariable("SERVICEHOST_ROOT");
            if (string.IsNullOrEmpty(m_dataRoot))
                m_dataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValvaRia", "ServiceHost");
            m_masterRoot = Path.Combine(m_dataRoot, "Master");
            m_protocolRoot = Path.Combine(m_dataRoot, "Protocol");
            m_schemaRoot = Path.Combine(m_dataRoot, "Schema");
            m_scriptRoot = Path.Combine(m_dataRoot, "Script");
            m_updateRoot = Path.Combine(m_dataRoot, "Update");

            string systemDatabase = Environment.GetEnvironmentVariable("SERVICEHOST_SYSTEMDB");
            if (string.IsNullOrEmpty(systemDatabase))
            {
                systemDatabase = Path.Combine(m_dataRoot, "System", "system.db3");
                Directory.CreateDirectory(Path.GetDirectoryName(systemDatabase));
            }
            m_systemDatabaseInfo = new ConnectionInfo { DatabaseType = DatabaseType.SQLite, DataSource = systemDatabase };
        }
    }
}
