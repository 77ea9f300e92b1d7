/*
 * Tests that the merger service host, given a job serialized to XML, updates an outdated source
 * schema and merges the source user and meta databases plus media files into the destination,
 * writing a protocol log, and that it reports an invalid source connection. Job builds the
 * parameters from a Projects fixture and points the host's root and system database into that
 * fixture's directory before Start is called.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TORLATIX.ValvaRia.Merger;
using Xunit;

namespace Merger.Tests
{
    public class ServiceHostTests
    {
        /// <summary>
        /// Start receives the job as an XML string in its first argument, so this round-trips the
        /// parameters through XmlSerializer the way the host gets them.
        /// </summary>
        private static string Serialize(MergerJobParams job)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(MergerJobParams)).Serialize(writer, job);
                return writer.ToString();
            }
        }

        private static MergerJobParams Job(Projects projects)
        {
            // Environment variables are process-wide; setting them here puts the host root, and so
            // the Protocol folder checked later, under this fixture's root.
            Environment.SetEnvironmentVariable("SERVICEHOST_ROOT", Path.Combine(projects.Root, "host"));
            Environment.SetEnvironmentVariable("SERVICEHOST_SYSTEMDB", Path.Combine(projects.Root, "system.db3"));
            return new MergerJobParams
            {
                Name = "Src",
                SrcUserInfo = projects.Info("src/user.db3"),
                SrcMetaInfo = projects.Info("src/meta.db3"),
                DstUserInfo = projects.Info("dst/user.db3"),
                DstMetaInfo = projects.Info("dst/meta.db3"),
                SrcMediaRoot = Path.Combine(projects.Root, "src"),
                UserOptions = TORLATIX.ValvaRia.Merger.Merger.USER_OPTIONS_2,
                MetaOptions = TORLATIX.ValvaRia.Merger.Merger.META_OPTIONS_0,
                UseUpDownStream = true,
            };
        }

        [Fact]
        public void StartUpdatesTheSourceSchemaAndMergesTheJob()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                // The presets' digits: META_OPTIONS_0 merges operators, USER_OPTIONS_2 copies media (mode 2).
                Projects.Add(projects.SrcMeta, projects.SrcMeta.NewOperator("O", "src"));
                projects.SrcMeta.Commit();
                // The media row is linked to the first source observation, and its picture file is
                // written below SrcMediaRoot so the copy mode has a real file to move.
                Projects.Add(projects.SrcUser, projects.SrcUser.NewSecObsMM("a.jpg", "PI1"), m => m.Data.OMM_Observation_FK = projects.SrcUser.SECOBSS().First().OBS_PK);
                projects.SrcUser.Commit();
                Directory.CreateDirectory(Path.Combine(projects.Root, "src/Picture/Sec"));
                File.WriteAllText(Path.Combine(projects.Root, "src/Picture/Sec/a.jpg"), "picture");
                // Dropping USRCLASS leaves the source schema outdated; an empty but queryable
                // table afterwards shows Start recreated it.
                Projects.Sql(projects.SrcUser, "DROP TABLE USRCLASS");
                var host = new MergerServiceHostInterface();

                // Passing the host's Error as the message makes a failed Start show its exception.
                Assert.True(host.Start(new object[] { Serialize(Job(projects)) }), host.Error?.ToString());

                Assert.Empty(projects.SrcUser.USRCLASSS());
                Assert.Equal(new[] { "N1", "N2" }, projects.DstUser.NODES().Select(n => n.OBJ_Key).OrderBy(k => k));
                Assert.Single(projects.DstUser.SECINSPS());
                Assert.Equal(2, projects.DstUser.SECOBSS().Length);
                Assert.Equal("O", Assert.Single(projects.DstMeta.OPERATORS()).OP_Key);
                Assert.Equal("picture", File.ReadAllText(Path.Combine(projects.Root, "dst/Picture/Sec/a.jpg")));
                // Single demands exactly one protocol file whose name starts with the job Name
                // "Src".
                Assert.True(File.Exists(Directory.GetFiles(Path.Combine(projects.Root, "host", "Protocol"), "Src_Merger_*.log").Single()));
            }
        }

        [Fact]
        public void StartReportsAnInvalidSourceConnection()
        {
            using (var projects = new Projects())
            {
                MergerJobParams job = Job(projects);
                // A path in a nonexistent folder makes the source user connection invalid, and the
                // empty destination checked below shows nothing was merged.
                job.SrcUserInfo.DataSource = Path.Combine(projects.Root, "missing", "user.db3");
                var host = new MergerServiceHostInterface();

                Assert.False(host.Start(new object[] { Serialize(job) }));

                Assert.Equal("Source user database connection info not valid!", host.Error.Message);
                Assert.Empty(projects.DstUser.NODES());
            }
        }
    }
}
