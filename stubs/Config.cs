// Stand-in for the suite's configuration and tool classes in TORLATIX.Core: config.xml, XML
// (de)serialization and the debug console. config.xml:
// <Config>
//   <Section Name="ValvaRiaProjects"><Entry Key="ProjectRoot">...</Entry>...</Section>
//   <Login Name="..." Program="ValvaRia">provider;data source;type;database;password;user;integrated;schema</Login>
// </Config>
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TORLATIX.Core
{
    public class BaseConfig
    {
        private readonly XElement m_root;

        /// <summary>Reads the file; a file that does not exist is an empty configuration.</summary>
        public BaseConfig(object owner, string fileName, string path)
        {
            string file = Path.Combine(path ?? "", fileName);
            m_root = File.Exists(file) ? XElement.Load(file) : new XElement("Config");
        }

        /// <summary>An entry's text; the default when the section or key is missing.</summary>
        public object Get(string section, string key, object defaultValue, bool create, bool expand, bool encrypted)
        {
            XElement entry = m_root.Elements("Section").Where(s => (string)s.Attribute("Name") == section)
                                   .Elements("Entry").FirstOrDefault(e => (string)e.Attribute("Key") == key);
            return entry != null ? entry.Value : defaultValue;
        }

        /// <summary>The eight connection fields of a login; empty when there is no such login.</summary>
        public object[] GetConnection(string loginName)
        {
            XElement login = m_root.Elements("Login").FirstOrDefault(l => (string)l.Attribute("Name") == loginName);
            return login == null ? new object[0] : login.Value.Split(';').Concat(Enumerable.Repeat("", 8)).Take(8).ToArray<object>();
        }

        /// <summary>The names of the logins of a program.</summary>
        public object[] GetLogin(string program)
        {
            return m_root.Elements("Login").Where(l => (string)l.Attribute("Program") == program).Select(l => (string)l.Attribute("Name")).ToArray<object>();
        }

        /// <summary>Element index of a list, or the value itself, as T.</summary>
        public static T Scalar<T>(object value, int index)
        {
            if (value is Array array) value = index < array.Length ? array.GetValue(index) : null;
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public static class XmlTools
    {
        public static T ToObject<T>(string xml)
        {
            using (var reader = new StringReader(xml)) return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }

    /// <summary>The debug console: once opened, what is written to it goes to standard output.</summary>
    public static class ConsoleDebugger
    {
        private static bool s_open;

        public static void Open(bool clear, string title)
        {
            s_open = true;
            Console.WriteLine("== " + title + " ==");
        }

        public static void Write(string text) { if (s_open) Console.Write(text); }
    }
}
