/*
 * Drives MergerRMWrapper the way a remote manager host does: parameters go in as an RMParameter
 * XML document and results come back as ProcessExecuted and Failed events. Execute writes a
 * DataRoot.dat file next to the wrapper assembly pointing at a data folder under the test root,
 * serialises the project folder list as XML into srcUserPath, runs the wrapper and records each
 * event as its ProcessState and ProcessMessage. AddProjectFolder builds a project folder with a
 * meta and a user database holding one sewer. The tests check the event per folder, the protocol
 * files written under data/Protocol, and the failure message of a merge whose destination has no
 * project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.Merger;
using Xunit;

namespace Merger.Tests
{
    public class RMWrapperTests
    {
        /// <summary>A remote manager run against folders under root; the events it raised, in order.</summary>
        private static List<string> Execute(string root, IEnumerable<string> projectFolders, bool systemConnection = true)
        {
            // DataRoot.dat sits beside the wrapper assembly and names the data folder, under which
            // the wrapper writes its Protocol folder; it is deleted in the finally block after the
            // run.
            string dataRootFile = Path.Combine(Path.GetDirectoryName(typeof(MergerRMWrapper).Assembly.Location), "DataRoot.dat");
            Directory.CreateDirectory(Path.Combine(root, "data"));
            File.WriteAllText(dataRootFile, Path.Combine(root, "data"));
            var list = new StringWriter();
            // The folder list is passed as an XmlSerializer document of a List<string> inside a
            // single parameter value.
            new XmlSerializer(typeof(List<string>)).Serialize(list, projectFolders.ToList());
            var parameters = new Dictionary<string, string>
            {
                ["srcUserPath"] = list.ToString(),
                ["SystemConnection"] = $"SQLite;{root}/system.db3;SQLite",
                ["ConfigFilename"] = Path.Combine(root, "config.xml"),
                ["DestServerName"] = Path.Combine(root, "dest"),
                ["DestServerType"] = "SQLite",
                ["MergerOptions"] = "1",
                ["MergerUserOptions"] = TORLATIX.ValvaRia.Merger.Merger.USER_OPTIONS_2,
                ["MergerMetaOptions"] = TORLATIX.ValvaRia.Merger.Merger.META_OPTIONS_0,
            };
            // Dropping SystemConnection leaves the wrapper with neither a system connection nor a
            // login in the configuration.
            if (!systemConnection) parameters.Remove("SystemConnection");
            var xml = new XElement("RMParameter", parameters.Select(p => new XElement("Parameter", new XAttribute("Name", p.Key), p.Value)));
            var events = new List<string>();
            var wrapper = new MergerRMWrapper();
            // Both events carry XML text of the same Parameter shape, so one format records
            // successes and failures alike.
            wrapper.ProcessExecuted += (sender, message) => events.Add(Param(message, "ProcessState") + " " + Param(message, "ProcessMessage"));
            wrapper.Failed += (sender, message) => events.Add(Param(message, "ProcessState") + " " + Param(message, "ProcessMessage"));
            try { wrapper.ExecuteProcess(xml.ToString()); }
            finally { File.Delete(dataRootFile); }
            return events;
        }

        private static string Param(object xml, string name)
        {
            // Single throws if the parameter is missing or repeated, which fails the test at that
            // point.
            return XElement.Parse((string)xml).Elements("Parameter").Single(p => (string)p.Attribute("Name") == name).Value;
        }

        /// <summary>A project folder as the wrapper reads it: Projektdaten/&lt;name&gt;.mdb and the meta database Projektdaten/&lt;name&gt;.</summary>
        private static string AddProjectFolder(string root, string folder, string name, Guid? catalogue = null)
        {
            string data = Path.Combine(root, folder, "Projektdaten");
            Directory.CreateDirectory(data);
            // The meta database file, which has no extension, is only created and brought to
            // schema, so its connector is disposed at once.
            Projects.Connect(new ConnectionInfo { DataSource = Path.Combine(data, name) }, WCSchemaType.Meta).Dispose();
            using (var user = new UserDatabase(Projects.Connect(new ConnectionInfo { DataSource = Path.Combine(data, name + ".mdb") }, WCSchemaType.User), false))
            {
                // The project has no meta path, and the folder name is used as the key prefix,
                // giving nodes such as P1N1.
                Projects.AddSewer(user, Projects.AddProject(user, Path.Combine(root, folder), null), name);
                // Every inspection in the folder gets the given catalogue reference.
                if (catalogue != null) Projects.Sql(user, $"UPDATE SECINSP SET INS_Catalog_REF = '{catalogue}'");
            }
            return Path.Combine(root, folder);
        }

        [Fact]
        public void ExecuteProcessMergesEachExistingProjectFolderAndReportsItsResult()
        {
            string root = Path.Combine(Path.GetTempPath(), "merger-rm-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A new host process: the job duplicate list has not been created yet.
                TORLATIX.ValvaRia.Merger.Merger.JobsDuplicates = null;
                Directory.CreateDirectory(Path.Combine(root, "dest"));
                // The destination meta file is Dest.meta and the user file Dest, the name the
                // project folders carry after '@'.
                Projects.Connect(new ConnectionInfo { DataSource = Path.Combine(root, "dest", "Dest.meta") }, WCSchemaType.Meta).Dispose();
                using (var dst = new UserDatabase(Projects.Connect(new ConnectionInfo { DataSource = Path.Combine(root, "dest", "Dest") }, WCSchemaType.User), false))
                {
                    Projects.AddProject(dst, Path.Combine(root, "dest"), Path.Combine(root, "dest", "Dest.meta"));
                    Projects.Add(dst, dst.NewJob("J", "INS"));
                    dst.Commit();
                    // P2 is inspected under another catalogue than P1, then in the destination: its template question is cancelled.
                    var folders = new[] { AddProjectFolder(root, "P1@Dest", "P1"), Path.Combine(root, "missing"), AddProjectFolder(root, "P2@Dest", "P2", Guid.NewGuid()) };
                    // The watcher starts before Execute, which blocks while the template question
                    // for P2 is shown.
                    Projects.CancelPromptWhenShown();

                    var events = Execute(root, folders);

                    string protocol = Path.Combine(root, "data", "Protocol");
                    // Three folders give two events: the missing folder raises none, P1 reports
                    // its log file and P2 its error file.
                    Assert.Equal(2, events.Count);
                    Assert.Equal("Done LogFile: " + Directory.GetFiles(protocol, "P1_Merger_*.log").Single(), events[0]);
                    Assert.Equal("Failed ErrorFile: " + Directory.GetFiles(protocol, "P2_Merger_*.err").Single(), events[1]);
                    // Only P1's nodes are in the destination, since P2's merge failed.
                    Assert.Equal(new[] { "P1N1", "P1N2" }, dst.NODES().Select(n => n.OBJ_Key).OrderBy(k => k));
                    // An empty folder list still raises exactly one event, with Done as both state
                    // and message.
                    Assert.Equal(new[] { "Done Done" }, Execute(root, new string[0]));

                    // Neither a system connection nor a login in the configuration: the run ends, and the merge fails for want of the column dictionary.
                    List<string> withoutSystem = null;
                    // The run is on a background thread joined for at most 60 seconds, so a hang
                    // fails the assertion instead of stalling the test process.
                    var run = new System.Threading.Thread(() => withoutSystem = Execute(root, folders.Take(1), false)) { IsBackground = true };
                    run.Start();
                    Assert.True(run.Join(60000));
                    Assert.StartsWith("Failed ErrorFile: ", Assert.Single(withoutSystem));
                }
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void ExecuteProcessReportsAFailedMergeWithTheMethodKey()
        {
            string root = Path.Combine(Path.GetTempPath(), "merger-rm-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The destination holds no project, so the merger gets no destination meta database.
                Directory.CreateDirectory(Path.Combine(root, "dest"));
                // The destination user database is named P1 like the project folder but holds no
                // project.
                Projects.Connect(new ConnectionInfo { DataSource = Path.Combine(root, "dest", "P1") }, WCSchemaType.User).Dispose();

                string failure = Assert.Single(Execute(root, new[] { AddProjectFolder(root, "P1", "P1") }));

                Assert.StartsWith("Failed ", failure);
                // The failure message names the wrapper type and method as a slash-separated path
                // before the error text.
                Assert.Contains("/TORLATIX.ValvaRia.Merger.MergerRMWrapper/ExecuteInternalProcess: ", failure);
            }
            finally { Directory.Delete(root, true); }
        }
    }
}
