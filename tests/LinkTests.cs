/*
 * Checks that merged rows end up referencing the destination's rows, and that every merge writes
 * history rows. The first test gives the destination participants, operators and equipment under
 * other keys, and gives the source rows that refer to them, to sewer objects and to each other. It
 * then asserts that each reference names the matching destination row. The second test merges
 * twice and compares the project history and the object histories written with and without
 * CreateObjectHistory.
 */
using System;
using System.Linq;
using TORLATIX.ValvaRia.Business;
using Xunit;

namespace Merger.Tests
{
    public class LinkTests
    {
        [Fact]
        public void MapLinksAndNodeEntriesPointAtTheDestinationsRows()
        {
            using (var projects = new Projects())
            {
                var (src, srcMeta, dst, dstMeta) = (projects.SrcUser, projects.SrcMeta, projects.DstUser, projects.DstMeta);
                // The destination holds the parents under other keys: the merge maps them by natural key.
                Participant dstP1 = Projects.Add(dstMeta, dstMeta.NewParticipant("P1"));
                _Operator dstO1 = Projects.Add(dstMeta, dstMeta.NewOperator("O1"));
                Equipment dstE1 = Projects.Add(dstMeta, dstMeta.NewEquipment("E1"));
                dstMeta.Commit();
                // The destination sewer supplies the rows that the source sewer's references must
                // be mapped onto.
                var dstSewer = Projects.AddSewer(dst, projects.DstProject);

                Participant p1 = Projects.Add(srcMeta, srcMeta.NewParticipant("P1"));
                // P2 points at P1 through all three participant columns, and each must be
                // remapped.
                Projects.Add(srcMeta, srcMeta.NewParticipant("P2"), p => p.Data.P_Participant_REF = p.Data.P_Responsible1_REF = p.Data.P_Responsible2_REF = p1.PrimaryKey);
                Projects.Add(srcMeta, srcMeta.NewParticipant("P3"), p => p.Data.P_Responsible1_REF = p1.PrimaryKey);
                // O1 is created inside the lambda, so O2's reference names a source operator whose
                // key differs from dstO1.
                Projects.Add(srcMeta, srcMeta.NewOperator("O2"), o => o.Data.OP_Operator_REF = Projects.Add(srcMeta, srcMeta.NewOperator("O1")).PrimaryKey);
                Projects.Add(srcMeta, srcMeta.NewEquipment("E2"), e => e.Data.EQ_Equipment_REF = Projects.Add(srcMeta, srcMeta.NewEquipment("E1")).PrimaryKey);
                srcMeta.Commit();
                var sewer = Projects.AddSewer(src, projects.SrcProject);
                // N3 references the source sewer's start node, and S2 below references its
                // section.
                Projects.Add(src, src.NewNode("N3"), n => { n.Data.OBJ_Project_FK = projects.SrcProject.PrimaryKey; n.Data.OBJ_Node_REF = sewer.from.PrimaryKey; });
                Projects.Add(src, src.NewSection("S2"), s => { s.Data.OBJ_Project_FK = projects.SrcProject.PrimaryKey; s.Data.OBJ_Section_REF = sewer.section.PrimaryKey; });
                Projects.Add(src, src.NewNodeEntry("E", "1"), e => { e.Data.NOE_Node_FK = sewer.to.PrimaryKey; e.Data.NOE_Section_REF = sewer.section.PrimaryKey; });
                Projects.Add(src, src.NewDocu("a.pdf"), d => d.Data.DOC_Record_REF = sewer.from.PrimaryKey);
                Projects.Add(src, src.NewGeoObject("G"), g => g.Data.GO_Record_REF = sewer.from.PrimaryKey);
                JobVariant variant = Projects.Add(src, src.NewJobVariant("V"), v => v.Data.JV_Job_FK = Projects.Add(src, src.NewJob("J", "INS")).PrimaryKey);
                JobPos pos10 = Projects.Add(src, src.NewJobPos("10"), p => p.Data.POS_JobVariant_FK = variant.PrimaryKey);
                Projects.Add(src, src.NewJobPos("10.1"), p => { p.Data.POS_JobVariant_FK = variant.PrimaryKey; p.Data.POS_JobPos_REF = pos10.PrimaryKey; });
                // The tech asset link in the user database names P1 from the meta database, so the
                // mapping crosses databases.
                Projects.Add(src, src.NewTechAssetPX(Projects.Add(src, src.NewTechAsset("T")).PrimaryKey, p1.PrimaryKey, "OWN"));
                src.Commit();

                Assert.False(projects.NewMerger().Merge("Src"));

                var p2 = dstMeta.FindParticipantByKey("P2").Data;
                // All three references now name the destination's P1, not the source's key.
                Assert.Equal(new Guid?[] { dstP1.PrimaryKey, dstP1.PrimaryKey, dstP1.PrimaryKey }, new[] { p2.P_Participant_REF, p2.P_Responsible1_REF, p2.P_Responsible2_REF });
                Assert.Equal(dstP1.PrimaryKey, dstMeta.FindParticipantByKey("P3").Data.P_Responsible1_REF);
                Assert.Equal(dstO1.PrimaryKey, dstMeta.FindOperatorByKey("O2").Data.OP_Operator_REF);
                Assert.Equal(dstE1.PrimaryKey, dstMeta.FindEquipmentByKey("E2").Data.EQ_Equipment_REF);
                Assert.Equal(dstSewer.from.PrimaryKey, dst.NODES().Single(n => n.OBJ_Key == "N3").OBJ_Node_REF);
                Assert.Equal(dstSewer.section.PrimaryKey, dst.SECTIONS().Single(s => s.OBJ_Key == "S2").OBJ_Section_REF);
                // The node entry's node and section columns are both remapped to the destination
                // sewer.
                var entry = Assert.Single(dst.NODENTRYS());
                Assert.Equal(dstSewer.to.PrimaryKey, entry.NOE_Node_FK);
                Assert.Equal(dstSewer.section.PrimaryKey, entry.NOE_Section_REF);
                Assert.Equal(dstSewer.from.PrimaryKey, Assert.Single(dst.DOCUS()).DOC_Record_REF);
                Assert.Equal(dstSewer.from.PrimaryKey, Assert.Single(dst.GEOOBJS()).GO_Record_REF);
                var positions = dst.JOBPOSS();
                // The reference between job positions is remapped to the new key of the merged
                // "10" position.
                Assert.Equal(positions.Single(p => p.POS_ItemNo == "10").POS_PK, positions.Single(p => p.POS_ItemNo == "10.1").POS_JobPos_REF);
                var tapx = Assert.Single(dst.TAPXS());
                // Comparing tuples checks the link's type and its remapped participant together.
                Assert.Equal(("OWN", (Guid?)dstP1.PrimaryKey), (tapx.TAPX_Type, tapx.TAPX_Participant_REF));
            }
        }

        [Fact]
        public void EveryMergeWritesAProjectHistoryAndObjectHistoriesWhenAsked()
        {
            using (var projects = new Projects())
            {
                Projects.AddSewer(projects.SrcUser, projects.SrcProject);
                Projects.Add(projects.SrcMeta, projects.SrcMeta.NewParticipant("P1"));
                projects.SrcMeta.Commit();

                // A plain merge writes one "MEM" history for the destination project and no node
                // histories.
                Assert.False(projects.NewMerger().Merge("Src"));
                var history = Assert.Single(projects.DstUser.PROJHISTS());
                Assert.Equal(projects.DstProject.PrimaryKey, history.H_Project_FK);
                Assert.Equal("MEM", history.H_Type);
                Assert.Empty(projects.DstUser.NODHISTS());

                var merger = projects.NewMerger();
                // With object histories on, a second merge of the same source adds a second
                // project history.
                merger.CreateObjectHistory = true;
                Assert.False(merger.Merge("Src"));
                Assert.Equal(2, projects.DstUser.PROJHISTS().Length);
                // Every destination node, its one section and its one participant get exactly one
                // history row each.
                Assert.Equal(projects.DstUser.NODES().Select(n => n.OBJ_PK).OrderBy(k => k), projects.DstUser.NODHISTS().Select(h => h.H_Node_FK).OrderBy(k => k));
                Assert.Equal(projects.DstUser.SECTIONS().Single().OBJ_PK, Assert.Single(projects.DstUser.SECHISTS()).H_Section_FK);
                Assert.Equal(projects.DstMeta.PARTICIPANTS().Single().P_PK, Assert.Single(projects.DstMeta.PARTHISTS()).H_Participant_FK);
            }
        }
    }
}
