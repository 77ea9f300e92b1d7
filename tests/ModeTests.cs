using System;
using System.Linq;
using TORLATIX.ValvaRia.Business;
using Xunit;

namespace Merger.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Operators A-D merged in a meta mode into a destination holding A under the same key (newer),
        /// B under another key with the same natural key (older) and D under the same key, deleted.
        /// Gives the destination's operators as "key:name:same key as source:deleted".
        /// </summary>
        private static string[] MergeOperators(int mode)
        {
            using (var projects = new Projects())
            {
                var (src, dst) = (projects.SrcMeta, projects.DstMeta);
                var keys = "ABCD".ToDictionary(k => k.ToString(), k => Projects.Add(src, src.NewOperator(k.ToString(), "src"), o => o.Data.OP_TimeStamp = new DateTime(2024, 6, 1)).PrimaryKey);
                src.Commit();
                Projects.Add(dst, dst.NewOperator("A", "dst"), o => { o.PrimaryKey = keys["A"]; o.Data.OP_TimeStamp = new DateTime(2025, 1, 1); });
                Projects.Add(dst, dst.NewOperator("B", "dst"), o => o.Data.OP_TimeStamp = new DateTime(2023, 1, 1));
                Projects.Add(dst, dst.NewOperator("D", "dst"), o => { o.PrimaryKey = keys["D"]; o.Data.OP_Deleted = o.Data.OP_TimeStamp = new DateTime(2023, 1, 1); });
                dst.Commit();
                var merger = projects.NewMerger();
                merger.SetMetaOptions("#000" + mode);

                Assert.False(merger.Merge("Src"));

                return dst.OPERATORS().Select(o => $"{o.OP_Key}:{o.OP_Name}:{keys.ContainsValue(o.OP_PK)}:{o.OP_Deleted != null}").OrderBy(o => o).ToArray();
            }
        }

        [Fact]
        public void EachMergeModeInsertsUpdatesRevivesOrKeepsRowsAsCoded()
        {
            // 1 add only: every source row is added under a new key.
            Assert.Equal(new[] { "A:dst:True:False", "A:src:False:False", "B:dst:False:False", "B:src:False:False", "C:src:False:False", "D:dst:True:True", "D:src:False:False" }, MergeOperators(1));
            // 2 update: a row with the same key is updated (a deleted one revived); the others are added with their keys.
            Assert.Equal(new[] { "A:src:True:False", "B:dst:False:False", "B:src:True:False", "C:src:True:False", "D:src:True:False" }, MergeOperators(2));
            // 3 standard: rows are matched by key, then by natural key.
            Assert.Equal(new[] { "A:src:True:False", "B:src:False:False", "C:src:True:False", "D:src:True:False" }, MergeOperators(3));
            // 5 differential: as 3, but a destination row newer than the source's is left alone.
            Assert.Equal(new[] { "A:dst:True:False", "B:src:False:False", "C:src:True:False", "D:src:True:False" }, MergeOperators(5));

            // 4 replace: the observations of a merged inspection are deleted and the source's added again.
            using (var projects = new Projects())
            {
                var sewer = Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                Assert.False(projects.NewMerger().Merge("Src"));
                var src = projects.SrcUser;
                src.Delete(src.SECOBSS().Single(o => o.OBS_OpCode == "BAB"), 2);
                Projects.Add(src, src.NewSecObservation(9m, "BDD"), o => o.Data.OBS_Inspection_FK = sewer.inspection.PrimaryKey);
                src.Commit();
                var merger = projects.NewMerger();
                merger.SetUserOptions("#33334");

                Assert.False(merger.Merge("Src"));

                Assert.Equal(src.SECOBSS().Select(o => o.OBS_PK).OrderBy(k => k), projects.DstUser.SECOBSS().Select(o => o.OBS_PK).OrderBy(k => k));
            }
        }
    }
}
