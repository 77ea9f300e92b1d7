// Stand-in for the suite's remote manager base (TORLATIX.ValvaRia.RM): the wrapper base class with
// its roots, parameters and events, and the name/value parameter XML:
// <RMParameter><Parameter Name="...">value</Parameter>...</RMParameter>
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using TORLATIX.Core;

namespace TORLATIX.ValvaRia.RM
{
    public delegate void RMEventHandler(object sender, object message);

    public class RMParameter
    {
        private readonly XElement m_root;

        public RMParameter(string xml) { m_root = XElement.Parse(xml); }

        private XElement Find(string name) { return m_root.Elements("Parameter").FirstOrDefault(e => (string)e.Attribute("Name") == name); }

        public object GetValue(string name, object defaultValue) { return Find(name)?.Value ?? defaultValue; }

        public void SetValue(string name, object value)
        {
            XElement parameter = Find(name);
            if (parameter == null) m_root.Add(parameter = new XElement("Parameter", new XAttribute("Name", name)));
            parameter.Value = Convert.ToString(value) ?? "";
        }

        public string ToXml() { return m_root.ToString(); }
    }

    public class RMLogger
    {
        public void LogWarning(string message) { Console.Error.WriteLine("WARNING: " + message); }
    }

    public abstract class BaseRMWrapper
    {
        public enum ProcessState { Waiting, Running, Done, Failed }

        protected string m_ID = Guid.NewGuid().ToString();
        protected RMParameter m_executionParameter;
        protected Core_ShowProgress m_showProgress;

        protected string m_programRoot;
        protected string m_metaResourcesRoot;
        protected string m_dataRoot;
        protected string m_backupRoot;
        protected string m_protocolRoot;
        protected string m_mappingRoot;
        protected string m_converterRoot;
        protected string m_masterRoot;
        protected string m_schemaRoot;
        protected string m_scriptRoot;
        protected string m_projectRoot;

        public event RMEventHandler Initialized;
        public event RMEventHandler ConditionChecked;
        public event RMEventHandler ProcessExecuted;
        public event RMEventHandler Failed;

        public RMLogger Logger { get; } = new RMLogger();

        public virtual void Initialize() { RaiseInitialized(this, m_ID); }

        public virtual void CheckCondition(string xmlParameter)
        {
            m_executionParameter = new RMParameter(xmlParameter);
            ConditionChecked?.Invoke(this, xmlParameter);
        }

        public abstract void ExecuteProcess(string xmlParameter);
        public abstract void CheckResult(string xmlParameter);

        protected void RaiseInitialized(object sender, object id) { Initialized?.Invoke(sender, id); }
        protected void RaiseProcessExecuted(object sender, object xmlParameter) { ProcessExecuted?.Invoke(sender, xmlParameter); }

        /// <summary>Marks the run failed with the error and raises Failed with the parameters.</summary>
        protected void ProcessError(RMParameter parameter, string key, Exception error)
        {
            parameter = parameter ?? new RMParameter("<RMParameter/>");
            parameter.SetValue("ProcessState", ProcessState.Failed.ToString());
            parameter.SetValue("ProcessMessage", key + ": " + error.Message);
            Failed?.Invoke(this, parameter.ToXml());
        }

        /// <summary>Progress written to the console window that ConsoleDebugger opened.</summary>
        protected void DOSBoxProgress(object sender, string text, Color foreColor, FontStyle style, int option)
        {
            ConsoleDebugger.Write(text);
        }
    }
}
