/*
 * Copies the user tables of a source project database into a destination project database, one
 * table at a time, through the generic MergeTable call. Each call names the entity type, the
 * setting that governs that table, the column prefix, a table code, the lookup and creation
 * methods as strings with their key columns and parameter types, and the columns that point at
 * other rows. Calls run in groups: documents and geo data, then jobs and their children, then
 * nodes, then sections. Path fields and m_pathList are instance fields that are reassigned between
 * calls, so each call runs with the values set most recently above it. An optional date filter
 * collects node, section and inspection keys from the source before the node merge.
 */
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Data.EF;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger : BaseMerger, IDisposable
    {
        /// <summary>
        /// Order is part of the contract: each table listed with a parent column among its
        /// reference columns is merged after that parent's table. For example, Point
        /// (POINT_GeoObject_FK) follows GeoObject, JobVariant follows Job, and JobPos
        /// (POS_JobVariant_FK) follows JobVariant. Moving a call above its parent would run it
        /// before the parent rows exist in the destination.
        /// </summary>
        private void MergeUserTables()
        {
            // Both document folders come from the project path, unlike the media folders further
            // down, whose source side comes from m_srcMediaPath. With PRJ_Path "C:\P",
            // Path.Combine gives "C:\P\Misc\Docu".
            _srcDocuPath = Path.Combine(m_srcProject.Data.PRJ_Path, "Misc\\Docu");
            _dstDocuPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Misc\\Docu");

            // Documents are matched on file name plus file path. Both reference arrays are empty,
            // so no column of this table is listed as pointing at another row.
            this.MergeTable<Docu>(m_dstUserDatabase, m_srcUserDatabase, m_mergeUserDocuments, "", "DOC_", "DOCUS",
                "FindDocuByPK", "FindDocuByNameAndPath", new string[] { "DOC_FileName", "DOC_FilePath" },
                "NewDocu", new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(Guid?) },
                new string[] { }, new string[] { });

            // Geo objects are matched on key and type, and they must come before points because
            // points carry the GeoObject column.
            this.MergeTable<GeoObject>(m_dstUserDatabase, m_srcUserDatabase, m_mergeGeoObjects, "", "GO_", "GEOOBJS",
                "FindGeoObjectByPK", "FindGeoObjectByKeyAndOrType", new string[] { "GO_Key", "GO_Type" },
                "NewGeoObject", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { });

            // POINT_GeoObject_FK is both part of the match key and a listed reference column. A
            // point is found again only under the same geo object and the same X, Y and Z values.
            this.MergeTable<_Point>(m_dstUserDatabase, m_srcUserDatabase, m_mergeGeoPoints, "", "POINT_", "POINTS",
                "FindPointByPK", "FindPointByGeoObjectAndPoint", new string[] { "POINT_GeoObject_FK", "POINT_X", "POINT_Y", "POINT_Z" },
                "NewPoint", new Type[] { typeof(decimal?), typeof(decimal?), typeof(decimal?), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "POINT_GeoObject_FK" });

            // Tech assets are the first table here to pass m_protectObjects. Job and Node also
            // pass it, and so do Section and the node part, entry and building tables.
            this.MergeTable<TechAsset>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTechnicalAssets, "", "TEA_", "TECHASSTS",
                "FindTechAssetByPK", "FindTechAssetByKey", new string[] { "TEA_ObjectKey" },
                "NewTechAsset", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "TEA_Location_REF" }, protectObjects: this.m_protectObjects);

            // History rows are matched on project, type and entering date. Two entries of the same
            // type with the same timestamp on one project therefore resolve to the same row.
            this.MergeTable<ProjectHistory>(m_dstUserDatabase, m_srcUserDatabase, m_mergeUserHistory, "", "H_", "PROJHISTS",
                "FindProjectHistoryByPK", "FindProjectHistoryByProjectAndTypeAndDate", new string[] { "H_Project_FK", "H_Type", "H_EnteringDate" },
                "NewProjectHistory", new Type[] { typeof(string), typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "H_Project_FK", "H_TechAsst_REF" });

            // Starts three empty Guid lists before the job group. The same reset is repeated
            // before the node group and the section group, so whatever one group adds never
            // reaches the next.
            m_pathList = new List<Guid>[3]
            {
                new List<Guid>(),
                new List<Guid>(),
                new List<Guid>()
            };

            // Runs before the Job merge so that its result is already stored in m_keepDefaultJob
            // when the job rows are processed. JOB_IsDefault appears in the Job reference list
            // below.
            m_keepDefaultJob = this.CleanJobsBeforeMerge();
            // Jobs pass a fixed MODE_MERGE_01_IGNORE where other tables pass a user setting.
            this.MergeTable<Job>(m_dstUserDatabase, m_srcUserDatabase, MODE_MERGE_01_IGNORE, "", "JOB_", "JOBS",
                "FindJobByPK", "FindJobByKey", new string[] { "JOB_Key" },
                "NewJob", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "JOB_TechAsst_REF", "JOB_Location_REF", "JOB_Point_REF", "JOB_Operator_REF", 
                "JOB_Equipment_REF", "JOB_Camera_REF", "JOB_IsDefault"}, SortOrderSetMode.DefaultOnAdd, STA_MODE_21_JOB_VARIANT, protectObjects: this.m_protectObjects);

            // Variants are matched within their job by key. The job column is both a key and a
            // reference, which is why this call has to follow the Job merge.
            this.MergeTable<JobVariant>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobPositions, "", "JV_", "JOBVARS",
                "FindJobVariantByPK", "FindJobVariantByJobAndKey", new string[] { "JV_Job_FK", "JV_Key" },
                "NewJobVariant", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "JV_Job_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_22_ALL_POSITIONS);

            // A job position is identified by its variant, distance, item number and work group.
            // POS_WorkGroup_REF is both a match column and a listed reference column.
            this.MergeTable<JobPos>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobPositions, "", "POS_", "JOBPOSS",
                "FindJobPosByPK", "FindJobPosByVariantAndDistanceAndItemNoAndWorkGroup", 
                new string[] { "POS_JobVariant_FK", "POS_Distance", "POS_ItemNo", "POS_WorkGroup_REF" },
                "NewJobPos", new Type[] { typeof(string) }, 
                new string[] { }, new string[] {"POS_Job_FK", "POS_JobVariant_FK", "POS_JobPos_REF", "POS_MethodGroup_REF", "POS_SingleMethod_REF", "POS_CostPos_REF", "POS_Inspection_REF", "POS_Object_REF", 
                    "POS_Defect_REF", "POS_Zone_REF", "POS_WorkGroup_REF", "POS_Operator_REF", "POS_Present_REF", "POS_Equipment_REF", "POS_Camera_REF"},
                SortOrderSetMode.DefaultOnAdd, STA_MODE_23_QUANTITY_ORDERL);

            // Sets the Sec media folders before the job-position multimedia merge. The source side
            // uses m_srcMediaPath and the destination side uses the project path. The same values
            // are set again before the section multimedia near the end, after the node group has
            // switched them to Nod.
            m_srcVideoPath = Path.Combine(m_srcMediaPath, "Video\\Sec");
            m_dstVideoPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Video\\Sec");
            m_srcPicPath = Path.Combine(m_srcMediaPath, "Picture\\Sec");
            m_dstPicPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Picture\\Sec");

            // Multimedia rows are matched by their job position and file name, so this call must
            // follow the JobPos merge.
            this.MergeTable<JobPosMM>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobPositions, "", "OMM_", "JOBPOSMMS",
                "FindJobPosMMByPK", "FindJobPosMMByObservationAndFileName", new string[] { "OMM_JobPos_FK", "OMM_FileName" },
                "NewJobPosMM", new Type[] { typeof(string), typeof(string) },
                new string[] { }, new string[] { "OMM_JobPos_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE);

            // Cost rows are matched on their job position and COST_Key. This call also follows
            // JobPos because of COST_JobPos_FK.
            this.MergeTable<JobPosCost>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobPositions, "", "COST_", "JOBPOSCOSTS",
                "FindJobPosCostByPK", "FindJobPosCostByJobPosAndPosition", new string[] { "COST_JobPos_FK", "COST_Key" },
                "NewJobPosCost", new Type[] { typeof(string) },
                new string[] { }, new string[] { "COST_JobPos_FK", "COST_Supplier_REF", "COST_Equipment_REF", "COST_Operator_REF" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_24_ORDER_POSITIONS);

            // Driven by m_mergeJobs rather than the job-position setting. The match key is job,
            // work group and work process, and all three also appear in the reference list.
            this.MergeTable<JobGPX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobs, "", "JGPX_", "JOBGPXS",
                "FindJobGPXByPK", "FindJobGPXByJobAndGroupAndProcess", new string[] { "JGPX_Job_FK", "JGPX_WorkGroup_REF", "JGPX_WorkProc_REF" },
                "NewJobGPX", new Type[] { typeof(string), typeof(bool) },
                new string[] { }, new string[] { "JGPX_Job_FK", "JGPX_WorkGroup_REF", "JGPX_WorkProc_REF", "JGPX_Position_REF" });

            // Job history uses the same H_ prefix and the same type-plus-date key shape as project
            // history, but keyed on the job.
            this.MergeTable<JobHistory>(m_dstUserDatabase, m_srcUserDatabase, m_mergeUserHistory, "", "H_", "JOBHISTS",
                "FindJobHistoryByPK", "FindJobHistoryByJobAndTypeAndDate", new string[] { "H_Job_FK", "H_Type", "H_EnteringDate" },
                "NewJobHistory", new Type[] { typeof(string), typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "H_Job_FK" });

            // Although it uses the geo-object setting, this call comes after the job group because
            // GEA_Job_REF is part of its key. Review fields such as approval status and reviewer
            // are also in the second array.
            this.MergeTable<GeoArea>(m_dstUserDatabase, m_srcUserDatabase, m_mergeGeoObjects, "", "GEA_", "GEOAREAS",
                "FindGeoAreaByPK", "FindGeoAreaByParcelIdAndJob", new string[] { "GEA_Job_REF", "GEA_ParcelID" },
                "NewGeoArea", new Type[] { typeof(Guid?), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "GEA_Job_REF", "GEA_DispatchComments", "GEA_ApprovedStatus", "GEA_ReviewedBy", "GEA_ReviewedDate" });

            // Matched on the asset and the geo area, which is why it follows GeoArea. Both arrays
            // are empty.
            this.MergeTable<GeoAreaAsset>(m_dstUserDatabase, m_srcUserDatabase, m_mergeGeoObjects, "", "GEAA_", "GEOAREAASSETS",
                "FindGeoAreaAssetByPK", "FindGeoAreaAssetByAssetAndGeoarea", new string[] { "GEAA_Asset_REF", "GEAA_GeoArea_REF" },
                "NewGeoAreaAsset", new Type[] { typeof(Guid?), typeof(Guid?), typeof(string), typeof(bool) },
                new string[] { }, new string[] { }); 

            // Unlike its neighbours, this call passes the DstUserDatabase and SrcUserDatabase
            // properties instead of the fields. It follows JobVariant because JI_JobVariant_REF is
            // listed.
            this.MergeTable<JobInvoice>(this.DstUserDatabase, this.SrcUserDatabase, m_mergeJobs, "", "JI_", "JOBINVOICES",
                "FindJobInvoiceByPK", "FindJobInvoiceByJobAndKeyAndType", new string[] { "JI_Job_FK", "JI_Key", "JI_Type" },
                "NewJobInvoice", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "JI_Job_FK", "JI_JobVariant_REF", "JI_InvoiceTo_REF", "JI_CopyTo1_REF", "JI_CopyTo2_REF", "JI_Clerk_REF" });

            // Uses the same POS_ prefix as JobPos; the JOBINVPOSS code and the entity type set it
            // apart. It comes after JobInvoice (POS_JobInvoice_FK) and after JobPos
            // (POS_JobPos_REF in the key).
            this.MergeTable<JobInvPos>(this.DstUserDatabase, this.SrcUserDatabase, m_mergeJobs, "", "POS_", "JOBINVPOSS",
                "FindJobInvPosByPK", "FindJobInvPosByInvoiceAndTypeAndJobPos", new string[] { "POS_JobInvoice_FK", "POS_Type", "POS_JobPos_REF" },
                "NewJobInvPos", new Type[] { typeof(string), typeof(Guid?), typeof(bool) },
                new string[] { }, new string[] { "POS_JobInvoice_FK", "POS_InvPos_REF", "POS_MethodGroup_REF", "POS_SingleMethod_REF", 
                    "POS_CostPos_REF", "POS_JobPos_REF", "POS_Report_REF", "POS_RepPos_REF", "POS_Object_REF",
                    "POS_Operator_REF", "POS_Present_REF", "POS_Equipment_REF", "POS_Camera_REF" });

            // The ScanEx and Laser folder pairs are set before the node and section merges.
            // Nothing else in this method reassigns them.
            m_srcScanExPath = Path.Combine(m_srcMediaPath, "Module\\ScanEx");
            m_dstScanExPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Module\\ScanEx");

            m_srcLaserPath = Path.Combine(m_srcMediaPath, "Module\\Laser");
            m_dstLaserPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Module\\Laser");

            // Clears the path lists again so that the node group starts empty.
            m_pathList = new List<Guid>[3]
            {
                new List<Guid>(),
                new List<Guid>(),
                new List<Guid>()
            };

            // When the filter is off, the four filtered lists are not reassigned here and keep
            // whatever they held before. When it is on, m_inspectionStart and m_inspectionEnd must
            // both have values, or .Value throws InvalidOperationException.
            if (m_filterMergeEnabled)
            {
                // Start is cut to midnight and end is pushed to 23:59:59 of its day, so the range
                // covers whole days. An inspection starting at 18:30 on the end day is included.
                // One starting in the final second's fraction after 23:59:59 would fall outside.
                var filter = new { start = m_inspectionStart.Value.Date, end = new DateTime(m_inspectionEnd.Value.Year, m_inspectionEnd.Value.Month, m_inspectionEnd.Value.Day, 23, 59, 59) };

                // Four fresh lists are created on each filtered run, so keys from an earlier run
                // do not carry over.
                m_filteredNodes = new List<Guid>();
                m_filteredNodInsps = new List<Guid>();
                m_filteredSections = new List<Guid>();
                m_filteredSecInsps = new List<Guid>();

                // Keeps source node inspections whose start date is inside the range, whose
                // INS_Deleted is null, and whose INS_Control has the 2 bit set. For example, a
                // control value of 3 passes because 3 & 2 = 2, while 4 fails because 4 & 2 = 0. A
                // null start date fails both nullable comparisons and is dropped.
                var nodeInspections = m_srcUserDatabase.Entity.NODINSP
                    .Where(insp => insp.INS_StartDate >= (DateTime?)filter.start && insp.INS_StartDate <= (DateTime?)filter.end
                        && insp.INS_Deleted == default(DateTime?) && (insp.INS_Control & 2) == (2))
                    .Select(insp => new { objKey = insp.INS_Node_FK, insKey = insp.INS_PK });

                foreach (var insp in nodeInspections)
                {
                    // The Contains checks keep each list free of duplicates. A node with several
                    // inspections in range is therefore listed once.
                    if (!m_filteredNodes.Contains(insp.objKey)) m_filteredNodes.Add(insp.objKey);
                    if (!m_filteredNodInsps.Contains(insp.insKey)) m_filteredNodInsps.Add(insp.insKey);
                }

                // Inner join of sections to their inspections, using the same date, deletion and
                // control-bit tests. Sections without a qualifying inspection produce no row at
                // all.
                var sectionInspections = m_srcUserDatabase.Entity.SECTION
                    .Join(m_srcUserDatabase.Entity.SECINSP, mainObject => mainObject.OBJ_PK, insp => insp.INS_Section_FK, (mainObject, insp) => new { mainObject, insp })
                    .Where(insp => insp.insp.INS_StartDate >= (DateTime?)filter.start && insp.insp.INS_StartDate <= (DateTime?)filter.end
                        && insp.insp.INS_Deleted == default(DateTime?) && (insp.insp.INS_Control & 2) == (2))
                    .Select(insp => new { objKey = insp.mainObject.OBJ_PK, insKey = insp.insp.INS_PK, fromNode = insp.mainObject.OBJ_FromNode_REF, toNode = insp.mainObject.OBJ_ToNode_REF });

                foreach (var insp in sectionInspections)
                {
                    if (!m_filteredSections.Contains(insp.objKey)) m_filteredSections.Add(insp.objKey);
                    if (!m_filteredSecInsps.Contains(insp.insKey)) m_filteredSecInsps.Add(insp.insKey);
                    // Adds both end nodes of every kept section to the node list, even when those
                    // nodes had no inspection of their own in range. Their inspections are not
                    // added to the node-inspection list. Null node references are skipped.
                    if (insp.fromNode != null && !m_filteredNodes.Contains(insp.fromNode.Value)) m_filteredNodes.Add(insp.fromNode.Value);
                    if (insp.toNode != null && !m_filteredNodes.Contains(insp.toNode.Value)) m_filteredNodes.Add(insp.toNode.Value);
                }
            }

            // Node and Section are the only tables in this method merged with
            // SortOrderSetMode.AutoIncrement. The other tables here use KeepSource or
            // DefaultOnAdd, or leave the mode out.
            this.MergeTable<Node>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodes, "", "OBJ_", "NODES",
                "FindNodeByPK", "FindNodeByProjectAndLegAndKey", new string[] { "OBJ_Project_FK", "OBJ_Group", "OBJ_Key" },
                "NewNode", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "OBJ_Project_FK", "OBJ_TechAsst_FK", "OBJ_Node_REF", "OBJ_Location_REF", "OBJ_Point_REF" }, SortOrderSetMode.AutoIncrement, STA_MODE_11_INS_NODES, protectObjects: this.m_protectObjects);

            // Node history matches on node, type and entering date. Its creation types end with
            // DateTime? where project and job history use DateTime.
            this.MergeTable<NodeHistory>(m_dstUserDatabase, m_srcUserDatabase, m_mergeUserHistory, "", "H_", "NODHISTS",
                "FindNodeHistoryByPK", "FindNodeHistoryByNodeAndTypeAndDate", new string[] { "H_Node_FK", "H_Type", "H_EnteringDate" },
                "NewNodeHistory", new Type[] { typeof(string), typeof(string), typeof(string), typeof(DateTime?) },
                new string[] { }, new string[] { "H_Node_FK" });

            // Node reports are matched on node, method, type and date, and they list a job
            // reference, so they come after the job group.
            this.MergeTable<NodeReport>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobReports, "", "REP_", "NODREPS",
                "FindNodeReportByPK", "FindNodeReportByNodeAndMethodAndTypeAndDate", new string[] { "REP_Node_REF", "REP_Method", "REP_Type", "REP_Date" },
                "NewNodeReport", new Type[] { typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "REP_TechAsst_REF", "REP_Node_REF", "REP_Job_REF" });

            // Node parts keep the source sort order, unlike the building rows, which use
            // DefaultOnAdd.
            this.MergeTable<NodePart>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodes, "", "NOP_", "NODPARTS",
                "FindNodePartByPK", "FindNodePartByNodeAndTypeAndKey", new string[] { "NOP_Node_FK", "NOP_Type", "NOP_Key" },
                "NewNodePart", new Type[] { typeof(string), typeof(string) }, 
                new string[] { }, new string[] { "NOP_Node_FK" }, SortOrderSetMode.KeepSource, STA_MODE_12_NOP_NODES, protectObjects: this.m_protectObjects);

            // The dictionary starts empty right before the NodeEntry merge and is not touched
            // again in this method. NOE_Section_REF is listed as a reference even though sections
            // are merged only later in this method.
            m_entrySectionRef = new Dictionary<Guid, Guid>();
            this.MergeTable<NodeEntry>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodes, "", "NOE_", "NODENTRYS",
                "FindNodeEntryByPK", "FindNodeEntryByNodeAndTypeAndKey", new string[] { "NOE_Node_FK", "NOE_Type", "NOE_Key" },
                "NewNodeEntry", new Type[] { typeof(string), typeof(string) },
                new string[] { }, new string[] { "NOE_Node_FK", "NOE_Section_REF" }, SortOrderSetMode.KeepSource, STA_MODE_13_NOE_NODES, protectObjects: this.m_protectObjects);

            this.MergeTable<NodeBuilding>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodes, "", "NOB_", "NODBLDGS",
                "FindNodeBuildingByPK", "FindNodeBuildingByNodeAndTypeAndKey", new string[] { "NOB_Node_FK", "NOB_Type", "NOB_Key" },
                "NewNodeBuilding", new Type[] { typeof(string), typeof(string) }, 
                new string[] { }, new string[] { "NOB_Node_FK", "NOB_Manufacturer_REF", "NOB_Cover_REF", "NOB_Entry_REF", "NOB_Point_REF" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_14_NOB_NODES, protectObjects: this.m_protectObjects);

            // Explicitly passes protectObjects false, unlike the node rows above, and
            // sortOrderInCaption 1. The section inspections pass 2.
            this.MergeTable<NodeInspection>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodInspections, "", "INS_", "NODINSPS",
                "FindNodeInspectionByPK", "FindNodeInspectionByNodeAndKeyAndTypeAndDate", new string[] { "INS_Node_FK", "INS_Key", "INS_Type", "INS_StartDate" },
                "NewNodeInspection", new Type[] { typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "INS_Node_FK", "INS_Job_FK", "INS_Operator_REF", "INS_Present_REF", 
                    "INS_Equipment_REF", "INS_Camera_REF", "INS_Variant_REF" }, SortOrderSetMode.KeepSource, STA_MODE_15_INS_OBSCHILD, sortOrderInCaption: 1, protectObjects: false);

            // Statistics are matched on inspection and type, one row per type per inspection, so
            // they must follow the inspection merge.
            this.MergeTable<NodeStatistics>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodInspections, "", "STA_", "NODSTATS",
                "FindNodeStatisticsByPK", "FindNodeStatisticsByInspectionAndType", new string[] { "STA_Inspection_FK", "STA_Type" },
                "NewNodeStatistics", new Type[] { typeof(string) },
                new string[] { }, new string[] { "STA_Inspection_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_16_LIN_OBSCHILD);

            // Observations are matched on five columns, including the free-text OBS_Memo. Two
            // observations that differ only in memo text stay separate rows.
            this.MergeTable<NodeObservation>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodObservations, "", "OBS_", "NODOBSS",
                "FindNodeObservationByPK", "FindNodeObservationBy2ndKey", new string[] { "OBS_Inspection_FK", "OBS_Depth", "OBS_OpCode", "OBS_Observation", "OBS_Memo" },
                "NewNodeObservation", new Type[] { typeof(decimal?), typeof(string) },
                new string[] { }, new string[] { "OBS_Inspection_FK", "OBS_Part_REF", "OBS_Report_REF", "OBS_Entry_REF" }, SortOrderSetMode.KeepSource, STA_MODE_17_OBS_OBSCHILD);

            // Switches the media folders to the Nod subfolders just before node multimedia. They
            // are switched back to Sec before the section multimedia.
            m_srcVideoPath = Path.Combine(m_srcMediaPath, "Video\\Nod");
            m_dstVideoPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Video\\Nod");
            m_srcPicPath = Path.Combine(m_srcMediaPath, "Picture\\Nod");
            m_dstPicPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Picture\\Nod");

            // Node multimedia is matched by observation and file name, so it must follow the
            // observation merge.
            this.MergeTable<NodeObsMM>(m_dstUserDatabase, m_srcUserDatabase, m_mergeNodObservations, "", "OMM_", "NODOBSMMS",
                "FindNodeObsMMByPK", "FindNodeObsMMByObservationAndFileName", new string[] { "OMM_Observation_FK", "OMM_FileName" },
                "NewNodeObsMM", new Type[] { typeof(string), typeof(string) },
                new string[] { }, new string[] { "OMM_Observation_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_18_OMM_OBSCHILD);

            // Measurements are matched on inspection, name, type and date, and they list a job and
            // a point reference.
            this.MergeTable<NodeMes>(m_dstUserDatabase, m_srcUserDatabase, m_mergeMeasurements, "", "MES_", "NODMESS",
                "FindNodeMesByPK", "FindNodeMesByInspectionAndNameAndOrTypeAndOrDate", new string[] { "MES_Inspection_FK", "MES_Name", "MES_Type", "MES_Date" },
                "NewNodeMes", new Type[] { typeof(string), typeof(string), typeof(DateTime?) },
                new string[] { }, new string[] { "MES_Inspection_FK", "MES_Job_FK", "MES_Equipment_REF", "MES_Point_REF" });

            // Measurement points are matched on the measurement and their X, Y and Z values.
            // Points with identical coordinates under one measurement collapse to one row.
            this.MergeTable<NodeMesPoint>(m_dstUserDatabase, m_srcUserDatabase, m_mergeMeaPoints, "", "MP_", "NODMPS",
                "FindNodeMesPointByPK", "FindNodeMesPointByMeasurementAndPoint", new string[] { "MP_Measurement_FK", "MP_X_Value", "MP_Y_Value", "MP_Z_Value" },
                "NewNodeMesPoint", new Type[] { typeof(decimal?), typeof(decimal?), typeof(decimal?), typeof(int?) },
                new string[] { }, new string[] { "MP_Measurement_FK" });

            // Third reset of the path lists, so that the section group starts empty.
            m_pathList = new List<Guid>[3]
            {
                new List<Guid>(),
                new List<Guid>(),
                new List<Guid>()
            };

            // Sections come after nodes because the from-node and to-node columns are among their
            // references. They use AutoIncrement like nodes.
            this.MergeTable<Section>(m_dstUserDatabase, m_srcUserDatabase, m_mergeSections, "", "OBJ_", "SECTIONS",
                "FindSectionByPK", "FindSectionByProjectAndLegAndKey", new string[] { "OBJ_Project_FK", "OBJ_Group", "OBJ_Key" },
                "NewSection", new Type[] { typeof(string), typeof(string), typeof(bool) },
                new string[] { }, new string[] { "OBJ_Project_FK", "OBJ_TechAsst_FK", "OBJ_Section_REF", "OBJ_FromNode_REF", 
                    "OBJ_ToNode_REF", "OBJ_FromLocation_REF", "OBJ_ToLocation_REF", "OBJ_FromPoint_REF",
                    "OBJ_MidPoint_REF", "OBJ_ToPoint_REF" }, SortOrderSetMode.AutoIncrement, STA_MODE_1_INS_NODSEC, protectObjects: this.m_protectObjects);

            // Section history uses the same key pattern as node history, keyed on the section.
            this.MergeTable<SecHistory>(m_dstUserDatabase, m_srcUserDatabase, m_mergeUserHistory, "", "H_", "SECHISTS",
                "FindSecHistoryByPK", "FindSecHistoryBySectionAndTypeAndDate", new string[] { "H_Section_FK", "H_Type", "H_EnteringDate" },
                "NewSecHistory", new Type[] { typeof(string), typeof(string), typeof(string), typeof(DateTime?) },
                new string[] { }, new string[] { "H_Section_FK" });

            // Section reports mirror the node reports, keyed on section, method, type and date.
            this.MergeTable<SecReport>(m_dstUserDatabase, m_srcUserDatabase, m_mergeJobReports, "", "REP_", "SECREPS",
                "FindSecReportByPK", "FindSecReportBySectionAndMethodAndTypeAndDate", new string[] { "REP_Section_REF", "REP_Method", "REP_Type", "REP_Date" },
                "NewSecReport", new Type[] { typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "REP_TechAsst_REF", "REP_Section_REF", "REP_Job_REF" });

            // Section inspections list start and end nodes as references. They pass
            // sortOrderInCaption 2 and protectObjects false.
            this.MergeTable<SecInspection>(m_dstUserDatabase, m_srcUserDatabase, m_mergeSecInspections, "", "INS_", "SECINSPS",
                "FindSecInspectionByPK", "FindSecInspectionBySectionAndKeyAndTypeAndDate", new string[] { "INS_Section_FK", "INS_Key", "INS_Type", "INS_StartDate" },
                "NewSecInspection", new Type[] { typeof(string), typeof(string), typeof(DateTime) },
                new string[] { }, new string[] { "INS_Section_FK", "INS_Job_FK", "INS_StartNode_REF", "INS_EndNode_REF", "INS_Operator_REF", 
                    "INS_Present_REF", "INS_Equipment_REF", "INS_Camera_REF", "INS_Variant_REF" }, SortOrderSetMode.KeepSource, STA_MODE_2_INS_SECTION, sortOrderInCaption: 2, protectObjects: false);

            // Section statistics must follow the section inspections they point to.
            this.MergeTable<SecStatistics>(m_dstUserDatabase, m_srcUserDatabase, m_mergeSecInspections, "", "STA_", "SECSTATS",
                "FindSecStatisticsByPK", "FindSecStatisticsByInspectionAndType", new string[] { "STA_Inspection_FK", "STA_Type" },
                "NewSecStatistics", new Type[] { typeof(string) },
                new string[] { }, new string[] { "STA_Inspection_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_3_LIN_SECTION);

            // Section observations are keyed like node observations but use OBS_Distance instead
            // of OBS_Depth. They list a lateral-section reference.
            this.MergeTable<SecObservation>(m_dstUserDatabase, m_srcUserDatabase, m_mergeSecObservations, "", "OBS_", "SECOBSS",
                "FindSecObservationByPK", "FindSecObservationBy2ndKey", new string[] { "OBS_Inspection_FK", "OBS_Distance", "OBS_OpCode", "OBS_Observation", "OBS_Memo" },
                "NewSecObservation", new Type[] { typeof(decimal?), typeof(string) },
                new string[] { }, new string[] { "OBS_Inspection_FK", "OBS_StartPoint_REF", "OBS_EndPoint_REF", "OBS_Report_REF", "OBS_LateralSection_REF", "OBS_Entry_REF" }, SortOrderSetMode.KeepSource, STA_MODE_4_OBS_SECTION);

            // Restores the Sec folders that were replaced by Nod before the node multimedia.
            m_srcVideoPath = Path.Combine(m_srcMediaPath, "Video\\Sec");
            m_dstVideoPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Video\\Sec");
            m_srcPicPath = Path.Combine(m_srcMediaPath, "Picture\\Sec");
            m_dstPicPath = Path.Combine(m_dstProject.Data.PRJ_Path, "Picture\\Sec");

            // Section multimedia, matched by observation and file name; it relies on the Sec
            // folders set just above.
            this.MergeTable<SecObsMM>(m_dstUserDatabase, m_srcUserDatabase, m_mergeSecObservations, "", "OMM_", "SECOBSMMS",
                "FindSecObsMMByPK", "FindSecObsMMByObservationAndFileName", new string[] { "OMM_Observation_FK", "OMM_FileName" },
                "NewSecObsMM", new Type[] { typeof(string), typeof(string) },
                new string[] { }, new string[] { "OMM_Observation_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_5_OMM_SECTION);

            // Section measurements add MES_Socket_FK to the reference list, compared with node
            // measurements.
            this.MergeTable<SecMes>(m_dstUserDatabase, m_srcUserDatabase, m_mergeMeasurements, "", "MES_", "SECMESS",
                "FindSecMesByPK", "FindSecMesByInspectionAndNameAndOrTypeAndOrDate", new string[] { "MES_Inspection_FK", "MES_Name", "MES_Type", "MES_Date" },
                "NewSecMes", new Type[] { typeof(string), typeof(string), typeof(DateTime?) },
                new string[] { }, new string[] { "MES_Inspection_FK", "MES_Job_FK", "MES_Socket_FK", "MES_Equipment_REF", "MES_Point_REF" });

            // The only call here that names sortOrderSetMode without also passing a mode constant
            // after it. It keeps the source sort order for section measurement points.
            this.MergeTable<SecMesPoint>(m_dstUserDatabase, m_srcUserDatabase, m_mergeMeaPoints, "", "MP_", "SECMPS",
                "FindSecMesPointByPK", "FindSecMesPointByMeasurementAndPoint", new string[] { "MP_Measurement_FK", "MP_X_Value", "MP_Y_Value", "MP_Z_Value" },
                "NewSecMesPoint", new Type[] { typeof(decimal?), typeof(decimal?), typeof(decimal?), typeof(int?) },
                new string[] { }, new string[] { "MP_Measurement_FK" }, sortOrderSetMode: SortOrderSetMode.KeepSource);
        }
    }
}
