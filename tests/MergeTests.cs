/*
 * Runs whole merges from a temporary source project into a destination and checks what reaches the
 * destination databases and the logs. Each test builds its rows through Projects, gets a merger
 * from NewMerger and calls Merge with the name "Src", where a false result means success and true
 * means failure. The cases are one sewer copied and relinked, section matching on a source opened
 * as Access, a source with no project, and a reflection sweep over every schema table.
 */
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

                // Merge returns true when it fails, so false is the success case here.
                Assert.False(merger.Merge("Src"));

                var dst = projects.DstUser;
                var nodes = dst.NODES();
                Assert.Equal(new[] { "N1", "N2" }, nodes.Select(n => n.OBJ_Key).OrderBy(k => k));
                Assert.All(nodes, n => Assert.Equal(projects.DstProject.PrimaryKey, n.OBJ_Project_FK));
                var section = Assert.Single(dst.SECTIONS());
                Assert.Equal(projects.DstProject.PrimaryKey, section.OBJ_Project_FK);
                // The section's node references are compared with the destination rows found by
                // key, so relinking is checked whether or not the node keys were kept.
                Assert.Equal(nodes.Single(n => n.OBJ_Key == "N1").OBJ_PK, section.OBJ_FromNode_REF);
                Assert.Equal(nodes.Single(n => n.OBJ_Key == "N2").OBJ_PK, section.OBJ_ToNode_REF);
                var inspection = Assert.Single(dst.SECINSPS());
                Assert.Equal(section.OBJ_PK, inspection.INS_Section_FK);
                Assert.Equal(new[] { "BAB", "BCA" }, dst.SECOBSS().Where(o => o.OBS_Inspection_FK == inspection.INS_PK).Select(o => o.OBS_OpCode).OrderBy(c => c));

                foreach (string log in new[] { merger.ErrorLogFile, merger.ProcessLogFile })
                    Assert.Contains("Database successfully merged!", File.ReadAllText(log));
                // The process log must report two node entries, the two nodes AddSewer created.
                Assert.Contains("MergeTable<Node>(3) −► 2 entries found.", File.ReadAllText(merger.ProcessLogFile));
                // The batch file is named after the merge name passed to Merge and is written into
                // the destination project folder.
                Assert.True(File.Exists(Path.Combine(projects.Root, "dst", "Src_copy_media_files.bat")));
                Assert.Equal((int)TORLATIX.ValvaRia.Business.ProjectStatus.ExternalModification, projects.SrcUser.FirstProject().Data.PRJ_Status);
            }
        }

        [Fact]
        public void ASectionMatchesOnlyASectionBetweenNodesOfTheSameKeysOnAnAccessSource()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                Projects.AddSewer(projects.DstUser, projects.DstProject, "D");
                // Both destination sections get the key S1, the same key as the source section,
                // while the destination nodes keep the keys DN1 and DN2.
                Projects.Sql(projects.DstUser, "UPDATE SECTION SET OBJ_Key = 'S1'");
                var merger = projects.NewMerger();
                var access = projects.Info("src/user.db3");
                // The SQLite source file is opened again with its type set to MsAccess, so the
                // merger takes its Access path on a SQLite file.
                access.DatabaseType = TORLATIX.Data.DatabaseType.MsAccess;
                merger.SrcUserDatabase = new TORLATIX.ValvaRia.Database.UserDatabase(new TORLATIX.Data.DataConnector(access), false);

                Assert.False(merger.Merge("Src"));

                // Two sections mean the source S1 was added, not matched to the destination S1,
                // because its end nodes N1 and N2 differ from DN1 and DN2.
                Assert.Equal(2, projects.DstUser.SECTIONS().Length);
            }
        }

        [Fact]
        public void ASourceWithoutAProjectMergesNothingAndTheLogStillEnds()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                // The nodes stay in the source but lose their project, so nothing is merged and
                // the log ends with "(0 Items)" and no duration line.
                Projects.Sql(projects.SrcUser, "DELETE FROM PROJECT");
                var merger = projects.NewMerger();

                Assert.False(merger.Merge("Src"));

                string log = File.ReadAllText(merger.ErrorLogFile);
                Assert.Contains("Database successfully merged! (0 Items)", log);
                Assert.DoesNotContain("Duration -", log);
                Assert.Empty(projects.DstUser.NODES());
            }
        }

        [Fact]
        public void MergeCopiesEveryTableAndMapsItsReferences()
        {
            using (var projects = new Projects())
            {
                var srcKeys = AllTables.Fill(projects.SrcUser, projects.SrcMeta, projects.SrcProject);
                var merger = projects.NewMerger();

                bool failed = merger.Merge("Src");

                // The error log becomes the assertion message, so a failed merge shows its errors
                // in the test output.
                string errors = File.ReadAllText(merger.ErrorLogFile);
                Assert.False(failed, errors);
                var dstKeys = new System.Collections.Generic.HashSet<System.Guid>();
                var dstRows = new System.Collections.Generic.List<(TORLATIX.ValvaRia.Business.EntityMeta, object)>();
                foreach (var (database, schema) in new (TORLATIX.ValvaRia.Database.Database, TORLATIX.ValvaRia.Data.WCSchemaType)[] { (projects.DstMeta, TORLATIX.ValvaRia.Data.WCSchemaType.Meta), (projects.DstUser, TORLATIX.ValvaRia.Data.WCSchemaType.User) })
                    foreach (var type in TORLATIX.ValvaRia.Database.Database.SchemaTables(schema))
                    {
                        var meta = TORLATIX.ValvaRia.Business.EntityMeta.Of(type);
                        // The select method is found by its return type, an array of the entity
                        // type, and its four parameters; it is invoked with null, null, 0 and 0.
                        var select = database.GetType().GetMethods().Single(m => m.ReturnType == type.MakeArrayType() && m.GetParameters().Length == 4);
                        var rows = (object[])select.Invoke(database, new object[] { null, null, 0, 0 });
                        // Every table of both schemas must hold at least one row after the merge.
                        Assert.True(rows.Length > 0, type.Name + " was not merged");
                        foreach (var row in rows)
                        {
                            // Keys are collected from the meta and the user database together, so
                            // a user row that refers to a meta row also counts as mapped.
                            dstKeys.Add((System.Guid)meta.Column(meta.Prefix + "PK").GetValue(row));
                            dstRows.Add((meta, row));
                        }
                    }
                // Columns for which AllTables.Target gives a target are the reference columns; a
                // Guid there that is not a destination key points at a row that did not arrive,
                // while null references pass because they are not Guids.
                var unmapped = dstRows.SelectMany(r => r.Item1.Columns.Where(c => AllTables.Target(r.Item1, c) != null)
                                                          .Where(c => c.GetValue(r.Item2) is System.Guid key && !dstKeys.Contains(key))
                                                          .Select(c => c.Name));
                Assert.Empty(unmapped);
            }
        }
    }
}
