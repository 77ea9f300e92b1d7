using System.IO;
using System.Linq;
using Xunit;

namespace Merger.Tests
{
    public class MergeTests
    {
        [Fact]
        public void MergeCopiesTheSewerAndRelinksItToTheDestination()
        {
            using (var projects = new Projects())
            {
                var src = Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                var merger = projects.NewMerger();

                Assert.False(merger.Merge("Src"));

                var dst = projects.DstUser;
                var nodes = dst.NODES();
                Assert.Equal(new[] { "N1", "N2" }, nodes.Select(n => n.OBJ_Key).OrderBy(k => k));
                Assert.All(nodes, n => Assert.Equal(projects.DstProject.PrimaryKey, n.OBJ_Project_FK));
                var section = Assert.Single(dst.SECTIONS());
                Assert.Equal(projects.DstProject.PrimaryKey, section.OBJ_Project_FK);
                Assert.Equal(nodes.Single(n => n.OBJ_Key == "N1").OBJ_PK, section.OBJ_FromNode_REF);
                Assert.Equal(nodes.Single(n => n.OBJ_Key == "N2").OBJ_PK, section.OBJ_ToNode_REF);
                var inspection = Assert.Single(dst.SECINSPS());
                Assert.Equal(section.OBJ_PK, inspection.INS_Section_FK);
                Assert.Equal(new[] { "BAB", "BCA" }, dst.SECOBSS().Where(o => o.OBS_Inspection_FK == inspection.INS_PK).Select(o => o.OBS_OpCode).OrderBy(c => c));

                foreach (string log in new[] { merger.ErrorLogFile, merger.ProcessLogFile })
                    Assert.Contains("Database successfully merged!", File.ReadAllText(log));
                Assert.True(File.Exists(Path.Combine(projects.Root, "dst", "Src_copy_media_files.bat")));
            }
        }
    }
}
