/*
 * Tests the merge's file handling: media files under four modes, and documents, drawings, scan
 * files and project files copied into the destination. It also covers a failed backup and a
 * damaged destination, the static helpers for drawing and scan files, and cancelling the template
 * prompt. Each test builds source and destination folders "src" and "dst" under the fixture's root
 * and writes files there. It then sets merger options and asserts on the destination's files and
 * logs. Merge returning false goes with a clean run, and true goes with logged errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TORLATIX.ValvaRia.Merger;
using Xunit;

namespace Merger.Tests
{
    public class FileTests
    {
        private static void Write(string root, string file, string text)
        {
            // WriteAllText does not create folders, so the file's parent folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
            File.WriteAllText(Path.Combine(root, file), text);
        }

        private static string Read(string root, string file) { return File.ReadAllText(Path.Combine(root, file)); }

        /// <summary>A picture and a video (with its index file) of an observation, merged in a media mode into a destination that already has the picture.</summary>
        private static Projects MergeMedia(int mode)
        {
            // The caller disposes the returned projects, which removes their folders.
            var projects = new Projects();
            var src = projects.SrcUser;
            var sewer = Projects.AddSewer(src, projects.SrcProject);
            // The sewer's first section observation gets both media rows, so both files belong to
            // merged data.
            Guid observation = src.SECOBSS().First().OBS_PK;
            Projects.Add(src, src.NewSecObsMM("a.jpg", "PI1"), m => m.Data.OMM_Observation_FK = observation);
            Projects.Add(src, src.NewSecObsMM("v.mpg", "CLI"), m => m.Data.OMM_Observation_FK = observation);
            src.Commit();
            Write(projects.Root, "src/Picture/Sec/a.jpg", "new");
            Write(projects.Root, "src/Video/Sec/v.mpg", "video");
            Write(projects.Root, "src/Video/Sec/v.idx", "index");
            // The destination already holds a.jpg with other content, which shows whether a mode
            // keeps, replaces or backs up an existing file.
            Write(projects.Root, "dst/Picture/Sec/a.jpg", "old");
            var merger = projects.NewMerger();
            char[] options = TORLATIX.ValvaRia.Merger.Merger.USER_OPTIONS_2.ToCharArray();
            // Position 22 of the option string selects the media mode; the other positions keep
            // the USER_OPTIONS_2 defaults.
            options[22] = (char)('0' + mode);
            merger.SetUserOptions(new string(options));
            Assert.False(merger.Merge("Src"));
            return projects;
        }

        [Fact]
        public void MediaFilesAreWrittenToTheBatchFileCopiedRenamedOrOverwritten()
        {
            // Mode 1 writes copy commands into a batch file named after the merged project and
            // copies nothing itself.
            using (var projects = MergeMedia(1))
            {
                // The folder part is joined with a backslash literal because the batch file text
                // is expected in that form.
                string src = Path.Combine(projects.Root, "src", "Picture\\Sec"), dst = Path.Combine(projects.Root, "dst", "Picture\\Sec");
                Assert.Contains($"xcopy /F /Y \"{Path.Combine(src, "a.jpg")}\" \"{Path.GetDirectoryName(Path.Combine(dst, "a.jpg"))}\\*\"", Read(projects.Root, "dst/Src_copy_media_files.bat"));
                Assert.Contains("v.idx", Read(projects.Root, "dst/Src_copy_media_files.bat"));
                Assert.Equal("old", Read(projects.Root, "dst/Picture/Sec/a.jpg"));
                Assert.False(File.Exists(Path.Combine(projects.Root, "dst/Video/Sec/v.mpg")));
            }
            // Mode 2 copies the files that are missing but keeps the existing picture. It also
            // copies the video's index file.
            using (var projects = MergeMedia(2))
            {
                Assert.Equal("old", Read(projects.Root, "dst/Picture/Sec/a.jpg"));
                Assert.Equal("index", Read(projects.Root, "dst/Video/Sec/v.idx"));
            }
            // Mode 3 overwrites the picture and keeps the replaced content as a .bak file beside
            // it.
            using (var projects = MergeMedia(3))
            {
                Assert.Equal("new", Read(projects.Root, "dst/Picture/Sec/a.jpg"));
                Assert.Equal("old", Read(projects.Root, "dst/Picture/Sec/a.jpg.bak"));
                Assert.Equal("video", Read(projects.Root, "dst/Video/Sec/v.mpg"));
            }
            // Mode 4 overwrites without leaving a .bak file.
            using (var projects = MergeMedia(4))
            {
                Assert.Equal("new", Read(projects.Root, "dst/Picture/Sec/a.jpg"));
                Assert.False(File.Exists(Path.Combine(projects.Root, "dst/Picture/Sec/a.jpg.bak")));
            }
        }

        [Fact]
        public void DocumentsDrawingsScansAndProjectFilesAreCopiedAndTheDestinationBackedUp()
        {
            using (var projects = new Projects())
            {
                var src = projects.SrcUser;
                var sewer = Projects.AddSewer(src, projects.SrcProject);
                // The destination needs its own sewer so the source node's drawing folder has a
                // destination node to be renamed to.
                var dstSewer = Projects.AddSewer(projects.DstUser, projects.DstProject);
                Projects.Add(src, src.NewDocu("d.pdf"));
                src.Commit();
                string s = Path.Combine(projects.Root, "src"), d = Path.Combine(projects.Root, "dst");
                Write(s, "Misc/Docu/d.pdf", "document");
                Write(s, "Misc/Docu/sub/x.txt", "more");
                Write(s, "Module/Draw/Project.drw", "drawing");
                Write(s, "Module/Draw/ProjectSettings.xml", "<ProjectSettings><ProjectPath>C:\\old\\Project.drw</ProjectPath></ProjectSettings>");
                Write(s, $"Module/Draw/{sewer.from.PrimaryKey}/n.drw", "node drawing");
                Guid unmapped = Guid.NewGuid();
                Write(s, $"Module/Draw/{unmapped}/u.drw", "drawing of no merged object");
                Write(s, "Module/CleverScan/scan1/s.x3d", "scan");
                Write(s, "Misc/Logo/l.png", "logo");
                Write(s, "Picture/Project/p.jpg", "picture");
                var merger = projects.NewMerger();
                char[] options = TORLATIX.ValvaRia.Merger.Merger.USER_OPTIONS_2.ToCharArray();
                options[19] = '3';  // documents
                options[22] = '2';  // media files: copy
                merger.SetUserOptions(new string(options));
                // Documents, drawings and scan files are copied only when these flags and the
                // document option are set.
                merger.IncludeAllDocuments = merger.ImportDrawings = merger.ImportCleverScans = true;

                Assert.False(merger.Merge("Src"));

                Assert.Equal("document", Read(d, "Misc/Docu/d.pdf"));
                Assert.Equal("more", Read(d, "Misc/Docu/sub/x.txt"));
                Assert.Equal("drawing", Read(d, "Module/Draw/Project.drw"));
                // The project path in the copied settings file is rewritten to the destination's
                // drawing folder.
                Assert.Equal(Path.Combine(Path.Combine(d, "Module\\Draw"), "Project.drw"), XElement.Load(Path.Combine(d, "Module/Draw/ProjectSettings.xml")).Element("ProjectPath").Value);
                Assert.Equal("node drawing", Read(d, $"Module/Draw/{dstSewer.from.PrimaryKey}/n.drw"));
                Assert.Equal("drawing of no merged object", Read(d, $"Module/Draw/{unmapped}/u.drw"));
                Assert.Equal("scan", Read(d, "Module/CleverScan/scan1/s.x3d"));
                Assert.Equal("logo", Read(d, "Misc/Logo/l.png"));
                Assert.Equal("picture", Read(d, "Picture/Project/p.jpg"));
                // Exactly one backup of the destination's user database is left beside it.
                Assert.Single(Directory.GetFiles(d, "user.db3.Merger.*.bak"));
            }
        }

        [Fact]
        public void AFailedBackupIsLoggedAndTheMergeGoesOn()
        {
            // The merger drops "DB" from the destination's path to find what to back up: here a path that does not exist.
            using (var projects = new Projects("DB"))
            {
                // The backup fails, but the sewer's two nodes still arrive, and Merge still
                // returns false.
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                var merger = projects.NewMerger();

                Assert.False(merger.Merge("Src"));

                Assert.Contains("Cannot backup database, reason: ", File.ReadAllText(merger.ErrorLogFile));
                Assert.Equal(2, projects.DstUser.NODES().Length);
            }
        }

        [Fact]
        public void MergerExListsDrawingAndScanFilesAndRemapsTheProjectPath()
        {
            // A unique temporary folder keeps runs apart, and the finally block removes it.
            string dir = Path.Combine(Path.GetTempPath(), "mergerex-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (string file in new[] { "a.drw", "b.txt", "c.XML", "d.x3d", "e", "f.x" }) Write(dir, file, file);
                Write(dir, "sub/ProjectSettings.xml", "<ProjectSettings><ProjectPath>x</ProjectPath></ProjectSettings>");

                // Only .drw and .xml files count as drawings, and c.XML shows the match ignores
                // case. The XML file in "sub" is not listed, so only the top folder is searched.
                Assert.Equal(new[] { "a.drw", "c.XML" }, MergerEx.GetValvaRiaDrawFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
                // Scan files are .xml and .x3d files, so c.XML appears in both lists.
                Assert.Equal(new[] { "c.XML", "d.x3d" }, MergerEx.GetValvaRiaCleverScanFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
                // Copies into "sub" and rewrites that folder's settings file to point at
                // "sub/Project.drw", a fixed file name rather than the copied file's name.
                MergerEx.CopyFilesAndRemap(new[] { Path.Combine(dir, "a.drw") }, Path.Combine(dir, "sub"));
                Assert.Equal("a.drw", Read(dir, "sub/a.drw"));
                Assert.Equal(Path.Combine(dir, "sub", "Project.drw"), XElement.Load(Path.Combine(dir, "sub/ProjectSettings.xml")).Element("ProjectPath").Value);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ADamagedDestinationFailsTheMerge()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                // An index that no longer fits its table's rows.
                Projects.Sql(projects.DstUser, "CREATE TABLE DAMAGED(a INT); CREATE INDEX DAMAGED_A ON DAMAGED(a); INSERT INTO DAMAGED VALUES (1); PRAGMA writable_schema = ON;"
                    + "UPDATE sqlite_master SET sql = 'CREATE TABLE DAMAGED(b INT, a INT)' WHERE name = 'DAMAGED'; PRAGMA writable_schema = OFF; PRAGMA schema_version = 1000;");
                var merger = projects.NewMerger();

                // The failed integrity check makes Merge return true and is written to both the
                // error log and the process log.
                Assert.True(merger.Merge("Src"));

                Assert.Contains("Database integrity check failed: ", File.ReadAllText(merger.ErrorLogFile));
                Assert.Contains("Database merged with errors!", File.ReadAllText(merger.ProcessLogFile));
            }
        }

        [Fact]
        public void CancelAtTheTemplatePromptEndsTheMergeWithTheReasonLogged()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                // The destination's own nodes carry the "D" keys, so after a cancel they are all
                // it holds.
                Projects.AddSewer(projects.DstUser, projects.DstProject, "D");
                Projects.Sql(projects.SrcUser, $"UPDATE SECINSP SET INS_Catalog_REF = '{Guid.NewGuid()}'");
                // Each side's section inspection gets a different random catalogue, which triggers
                // the template prompt.
                Projects.Sql(projects.DstUser, $"UPDATE SECINSP SET INS_Catalog_REF = '{Guid.NewGuid()}'");
                var merger = projects.NewMerger();
                // The prompt is shown only when the standards check is on.
                merger.DisableStandardsCheck = false;
                Projects.CancelPromptWhenShown();

                Assert.True(merger.Merge("Src"));

                Assert.Contains("You are attempting to merge projecst that have been created using different templates.", File.ReadAllText(merger.ErrorLogFile));
                // Only the destination's own nodes remain, so cancelling merged nothing.
                Assert.Equal(new[] { "DN1", "DN2" }, projects.DstUser.NODES().Select(n => n.OBJ_Key).OrderBy(k => k));
            }
            // Node inspections under another catalogue ask too.
            using (var projects = new Projects())
            {
                // Both sides get a node with a node inspection under its own random catalogue.
                // This checks that node inspections trigger the prompt as section inspections do.
                foreach (var (db, project) in new[] { (projects.SrcUser, projects.SrcProject), (projects.DstUser, projects.DstProject) })
                {
                    var node = Projects.Add(db, db.NewNode("N"), n => n.Data.OBJ_Project_FK = project.PrimaryKey);
                    Projects.Add(db, db.NewNodeInspection("I", "INS", new DateTime(2024, 5, 2)), i => { i.Data.INS_Node_FK = node.PrimaryKey; i.Data.INS_Catalog_REF = Guid.NewGuid(); });
                    db.Commit();
                }
                var merger = projects.NewMerger();
                merger.DisableStandardsCheck = false;
                Projects.CancelPromptWhenShown();

                Assert.True(merger.Merge("Src"));

                Assert.Contains("You are attempting to merge projecst that have been created using different templates.", File.ReadAllText(merger.ErrorLogFile));
            }
        }
    }
}
