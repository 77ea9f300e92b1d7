/*
 * Checks the merger's optional behaviours: option strings, simulation, protected objects, status
 * merging, GAEB status merging, the inspection date filter and the cleanup of default and
 * duplicate jobs. Each test fills the source, and sometimes the destination, through Projects,
 * sets one or two merger properties before Merge and then reads the destination tables or the
 * process and error logs. A status merge on a source missing its status column is the one case
 * that expects Merge to return true, which means failure.
 */
using System;
using System.IO;
using System.Linq;
using TORLATIX.ValvaRia.Business;
using Xunit;

namespace Merger.Tests
{
    public class OptionTests
    {
        [Fact]
        public void OptionStringsSetTheModesAndAddOnlyObjectsForceAddOnlyChildren()
        {
            using (var projects = new Projects())
            {
                var merger = projects.NewMerger();
                // The option strings begin with '#'; the test checks only the modes written to the
                // process log, not the meaning of each character.
                merger.SetUserOptions("#33133");
                merger.SetMetaOptions("#3");

                Assert.False(merger.Merge("Src"));

                // The process log lists the mode of every object kind, one line each, which the
                // assertions below match text for text.
                string log = File.ReadAllText(merger.ProcessLogFile);
                Assert.Contains("Project merge      = Standard merge mode", log);
                Assert.Contains("Section merge      = Add only merge mode", log);
                // Inspections and observations are expected in add-only mode together with their
                // section, although the user option string is the only input.
                Assert.Contains("Sec. Insp. merge   = Add only merge mode", log);
                Assert.Contains("Sec. Obs. merge    = Add only merge mode", log);
                Assert.Contains("TEA merge          = Standard merge mode", log);
                Assert.Contains("Node merge         = Merging disabled", log);
                Assert.Contains("Participant merge  = Standard merge mode", log);
                Assert.Contains("Operator merge     = Merging disabled", log);
            }
        }

        [Fact]
        public void SimulationRollsTheLinkedMetaDataBack()
        {
            using (var projects = new Projects())
            {
                // The participant goes into the source meta database and is committed on its own,
                // because AddSewer commits only the user database.
                Projects.Add(projects.SrcMeta, projects.SrcMeta.NewParticipant("P1"));
                projects.SrcMeta.Commit();
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                var merger = projects.NewMerger();
                merger.SimulationMode = true;

                Assert.False(merger.Merge("Src"));

                // With SimulationMode set, the meta participant and the user rows are both absent
                // afterwards, so both destination databases are rolled back.
                Assert.Empty(projects.DstMeta.PARTICIPANTS());
                Assert.Empty(projects.DstUser.NODES());
                Assert.Empty(projects.DstUser.SECOBSS());
                Assert.Contains("Simulation activ   = True", File.ReadAllText(merger.ProcessLogFile));
            }
        }

        [Fact]
        public void ProtectedObjectsAreMappedNotOverwrittenAndTviJobsNeverMatchedByKey()
        {
            using (var projects = new Projects())
            {
                var (src, dst) = (projects.SrcUser, projects.DstUser);
                var sewer = Projects.AddSewer(src, projects.SrcProject);
                Projects.Add(src, src.NewJob("J", "TVI"));
                Projects.Add(src, src.NewJob("K", "src"));
                src.Commit();
                // The destination already holds N1 of type "dst" in its own project, the node the
                // source section starts at.
                Projects.Add(dst, dst.NewNode("N1"), n => { n.Data.OBJ_Project_FK = projects.DstProject.PrimaryKey; n.Data.OBJ_Type = "dst"; });
                Projects.Add(dst, dst.NewJob("J", "dst"));
                Projects.Add(dst, dst.NewJob("K", "dst"));
                dst.Commit();
                var merger = projects.NewMerger();
                merger.ProtectObjects = true;

                Assert.False(merger.Merge("Src"));

                // With ProtectObjects set, N1 keeps the destination's type while the merged
                // section still refers to it, so the node was mapped, not overwritten.
                var n1 = dst.NODES().Single(n => n.OBJ_Key == "N1");
                Assert.Equal("dst", n1.OBJ_Type);
                Assert.Equal(n1.OBJ_PK, dst.SECTIONS().Single().OBJ_FromNode_REF);
                // Each job becomes its type, first key letter and key length, so a generated key
                // can be compared without its content; ordinal order puts "TVI" before "dst". The
                // TVI job is added under a new nine-character key starting with J rather than
                // matched to the destination J, and the source K is matched to the destination K
                // without replacing its type.
                var jobs = dst.JOBS().Select(j => j.JOB_Type + ":" + j.JOB_Key.Substring(0, 1) + j.JOB_Key.Length).OrderBy(j => j, StringComparer.Ordinal);
                Assert.Equal(new[] { "TVI:J9", "dst:J1", "dst:K1" }, jobs);
            }
        }

        [Fact]
        public void StatusMergeTakesMarkedRowsAndTheChildrenOfMergedParents()
        {
            using (var projects = new Projects())
            {
                var src = projects.SrcUser;
                var marked = Projects.AddSewer(src, projects.SrcProject, "A");
                Projects.AddSewer(src, projects.SrcProject, "B");
                // Status '1' marks the A nodes, section AS1 and every inspection, including the
                // inspection of the unmarked section BS1.
                Projects.Sql(src, $"UPDATE NODE SET OBJ_MERGESTATUS = '1' WHERE OBJ_Key LIKE 'A%'; UPDATE SECTION SET OBJ_MERGESTATUS = '1' WHERE OBJ_Key = 'AS1';"
                                + $"UPDATE SECINSP SET INS_MERGESTATUS = '1'");
                // Job-position media have no status of their own.
                JobVariant variant = Projects.Add(src, src.NewJobVariant("V"), v => v.Data.JV_Job_FK = Projects.Add(src, src.NewJob("J", "INS")).PrimaryKey);
                JobPos position = Projects.Add(src, src.NewJobPos("10"), p => p.Data.POS_JobVariant_FK = variant.PrimaryKey);
                Projects.Add(src, src.NewJobPosMM("p.jpg", "PI1"), m => m.Data.OMM_JobPos_FK = position.PrimaryKey);
                src.Commit();
                var merger = projects.NewMerger();
                merger.StatusMergeEnabled = true;
                // MergeStatus must equal the status written above for the marked rows to be taken.
                merger.MergeStatus = 1;

                Assert.False(merger.Merge("Src"));

                var dst = projects.DstUser;
                Assert.Equal(new[] { "AN1", "AN2" }, dst.NODES().Select(n => n.OBJ_Key).OrderBy(k => k));
                // Only AS1 arrives, so the marked inspection of BS1 is left out with its unmarked
                // section.
                Assert.Equal(marked.section.PrimaryKey, Assert.Single(dst.SECTIONS()).OBJ_PK);
                Assert.Equal(marked.inspection.PrimaryKey, Assert.Single(dst.SECINSPS()).INS_PK);
                Assert.All(dst.SECOBSS(), o => Assert.Equal(marked.inspection.PrimaryKey, o.OBS_Inspection_FK));
                // Both observations belong to the A inspection, although none was marked, so they
                // follow their merged inspection.
                Assert.Equal(2, dst.SECOBSS().Length);
                // The medium arrives although neither it nor its position, variant or job was
                // marked.
                Assert.Equal("p.jpg", Assert.Single(dst.JOBPOSMMS()).OMM_FileName);
            }
            // A source without the status column fails the merge.
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                // Dropping the status column makes the status query fail, so Merge returns true
                // and the error log quotes SQLite's message.
                Projects.Sql(projects.SrcUser, "ALTER TABLE NODE DROP COLUMN OBJ_MERGESTATUS");
                var merger = projects.NewMerger();
                merger.StatusMergeEnabled = true;
                merger.MergeStatus = 1;

                Assert.True(merger.Merge("Src"));

                Assert.Contains("no such column: OBJ_MERGESTATUS", File.ReadAllText(merger.ErrorLogFile));
            }
        }

        [Fact]
        public void GaebStatusMergeTakesMarkedVariantsAndPositionsOfMergedJobs()
        {
            using (var projects = new Projects())
            {
                var src = projects.SrcUser;
                Job job = Projects.Add(src, src.NewJob("J", "INS"));
                // Only V1 and P1 carry status "1"; V2 and P2 stay unmarked, and the job itself has
                // no status set.
                JobVariant v1 = Projects.Add(src, src.NewJobVariant("V1"), v => { v.Data.JV_Job_FK = job.PrimaryKey; v.Data.JV_MERGESTATUS = "1"; });
                Projects.Add(src, src.NewJobVariant("V2"), v => v.Data.JV_Job_FK = job.PrimaryKey);
                Projects.Add(src, src.NewJobPos("P1"), p => { p.Data.POS_JobVariant_FK = v1.PrimaryKey; p.Data.POS_MERGESTATUS = "1"; });
                Projects.Add(src, src.NewJobPos("P2"), p => p.Data.POS_JobVariant_FK = v1.PrimaryKey);
                src.Commit();
                var merger = projects.NewMerger();
                merger.StatusMergeEnabled = true;
                // GaebStatus selects the variants and positions to merge, in place of MergeStatus.
                merger.GaebStatus = 1;

                Assert.False(merger.Merge("Src"));

                // Only the marked variant and the marked position under it reach the destination.
                Assert.Equal("V1", Assert.Single(projects.DstUser.JOBVARS()).JV_Key);
                Assert.Equal("P1", Assert.Single(projects.DstUser.JOBPOSS()).POS_ItemNo);
            }
        }

        [Fact]
        public void TheDateFilterTakesObjectsInspectedInTheRangeAndTheEndNodesOfTheirSections()
        {
            using (var projects = new Projects())
            {
                var src = projects.SrcUser;
                var inRange = Projects.AddSewer(src, projects.SrcProject, "A");
                Projects.AddSewer(src, projects.SrcProject, "B");
                // INS_Control is set to 3 on every inspection, and every inspection but the A one
                // gets a start date well before the filter range.
                Projects.Sql(src, $"UPDATE SECINSP SET INS_Control = 3; UPDATE SECINSP SET INS_StartDate = '2023-01-01 00:00:00' WHERE INS_PK <> '{inRange.inspection.PrimaryKey}'");
                var merger = projects.NewMerger();
                merger.FilterMergeEnabled = true;
                merger.InspectionStart = new DateTime(2024, 5, 1);
                // The range ends partway through the day after it starts, so the A inspection,
                // dated at midnight of that day by AddSewer, falls inside it.
                merger.InspectionEnd = new DateTime(2024, 5, 2, 8, 30, 0);

                Assert.False(merger.Merge("Src"));

                var dst = projects.DstUser;
                // The A nodes arrive only as the end nodes of the section whose inspection is in
                // range.
                Assert.Equal(new[] { "AN1", "AN2" }, dst.NODES().Select(n => n.OBJ_Key).OrderBy(k => k));
                Assert.Equal("AS1", Assert.Single(dst.SECTIONS()).OBJ_Key);
                Assert.Equal(inRange.inspection.PrimaryKey, Assert.Single(dst.SECINSPS()).INS_PK);
            }
        }

        [Fact]
        public void DefaultJobsAreCleanedAndDuplicateJobKeysGetASuffix()
        {
            using (var projects = new Projects())
            {
                var (src, dst) = (projects.SrcUser, projects.DstUser);
                Projects.Add(src, src.NewJob("J", "INS"));
                src.Commit();
                // The two jobs created with true as third argument are the ones the merge cleans:
                // the REH job keeps its key as a prefix and loses its default flag, the unused INS
                // job is renamed "Deleted …" and stamped deleted.
                Projects.Add(dst, dst.NewJob("-Job 1-", "REH", true));
                Projects.Add(dst, dst.NewJob("Unused", "INS", true));
                Projects.Add(dst, dst.NewJob("J", "INS"));
                dst.Commit();

                Assert.False(projects.NewMerger().Merge("Src"));

                var jobs = dst.JOBS();
                var reh = jobs.Single(j => j.JOB_Type == "REH");
                Assert.StartsWith("-Job 1-", reh.JOB_Key);
                Assert.NotEqual("-Job 1-", reh.JOB_Key);
                Assert.False(reh.JOB_IsDefault);
                Assert.NotNull(jobs.Single(j => j.JOB_Key.StartsWith("Deleted ")).JOB_Deleted);
                // The source J and the destination J both remain; the source one is added under a
                // nine-character key and "J" is recorded in the process-wide duplicate list until
                // ResetJobDublicateList empties it.
                Assert.Equal(2, jobs.Count(j => j.JOB_Key.StartsWith("J")));
                Assert.Contains(jobs, j => j.JOB_Key.Length == 9);
                Assert.Contains("J", TORLATIX.ValvaRia.Merger.Merger.JobsDuplicates);
                TORLATIX.ValvaRia.Merger.Merger.ResetJobDublicateList();
                Assert.Empty(TORLATIX.ValvaRia.Merger.Merger.JobsDuplicates);
            }
        }
    }
}
