// Per-table methods of the stand-in databases, found by name by the merger: select, find by key,
// find by natural key and new. Each is a one-liner over the generic members of Database.
using System;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data.EF;

namespace TORLATIX.ValvaRia.Database
{
    public partial class UserDatabase
    {
        public DOCU[] DOCUS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<DOCU>(criteria, order, skip, take); }
        public Docu FindDocuByPK(Guid key) { return FindByPK<Docu>(key); }
        public Docu FindDocuByNameAndPath(object fileName, object filePath) { return FindBy<Docu>("DOC_FileName", fileName, "DOC_FilePath", filePath); }
        public Docu NewDocu(string fileName = null, string filePath = null, string description = null, bool isDefault = false, Guid? record_REF = null) { return New<Docu>("DOC_FileName", fileName, "DOC_FilePath", filePath, "DOC_Description", description, "DOC_IsDefault", isDefault, "DOC_Record_REF", record_REF); }

        public GEOOBJ[] GEOOBJS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<GEOOBJ>(criteria, order, skip, take); }
        public GeoObject FindGeoObjectByPK(Guid key) { return FindByPK<GeoObject>(key); }
        public GeoObject FindGeoObjectByKeyAndOrType(object key, object type) { return FindBy<GeoObject>("GO_Key", key, "GO_Type", type); }
        public GeoObject NewGeoObject(string key = null, string type = null, bool isDefault = false) { return New<GeoObject>("GO_Key", key, "GO_Type", type, "GO_IsDefault", isDefault); }

        public POINT[] POINTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<POINT>(criteria, order, skip, take); }
        public _Point FindPointByPK(Guid key) { return FindByPK<_Point>(key); }
        public _Point FindPointByGeoObjectAndPoint(object geoObject_FK, object x, object y, object z) { return FindBy<_Point>("POINT_GeoObject_FK", geoObject_FK, "POINT_X", x, "POINT_Y", y, "POINT_Z", z); }
        public _Point NewPoint(decimal? x = null, decimal? y = null, decimal? z = null, string key = null, bool isDefault = false) { return New<_Point>("POINT_X", x, "POINT_Y", y, "POINT_Z", z, "POINT_Key", key, "POINT_IsDefault", isDefault); }

        public TECHASST[] TECHASSTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<TECHASST>(criteria, order, skip, take); }
        public TechAsset FindTechAssetByPK(Guid key) { return FindByPK<TechAsset>(key); }
        public TechAsset FindTechAssetByKey(object objectKey) { return FindBy<TechAsset>("TEA_ObjectKey", objectKey); }
        public TechAsset NewTechAsset(string objectKey = null, string type = null, bool isDefault = false) { return New<TechAsset>("TEA_ObjectKey", objectKey, "TEA_Type", type, "TEA_IsDefault", isDefault); }

        public PROJHIST[] PROJHISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<PROJHIST>(criteria, order, skip, take); }
        public ProjectHistory FindProjectHistoryByPK(Guid key) { return FindByPK<ProjectHistory>(key); }
        public ProjectHistory FindProjectHistoryByProjectAndTypeAndDate(object project_FK, object type, object enteringDate) { return FindBy<ProjectHistory>("H_Project_FK", project_FK, "H_Type", type, "H_EnteringDate", enteringDate); }
        public ProjectHistory NewProjectHistory(string text = null, string type = null, string status = null, DateTime enteringDate = default) { return New<ProjectHistory>("H_Text", text, "H_Type", type, "H_Status", status, "H_EnteringDate", enteringDate); }

        public JOB[] JOBS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOB>(criteria, order, skip, take); }
        public Job FindJobByPK(Guid key) { return FindByPK<Job>(key); }
        public Job FindJobByKey(object key) { return FindBy<Job>("JOB_Key", key); }
        public Job NewJob(string key = null, string type = null, bool isDefault = false) { return New<Job>("JOB_Key", key, "JOB_Type", type, "JOB_IsDefault", isDefault); }

        public JOBVAR[] JOBVARS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBVAR>(criteria, order, skip, take); }
        public JobVariant FindJobVariantByPK(Guid key) { return FindByPK<JobVariant>(key); }
        public JobVariant FindJobVariantByJobAndKey(object job_FK, object key) { return FindBy<JobVariant>("JV_Job_FK", job_FK, "JV_Key", key); }
        public JobVariant NewJobVariant(string key = null, string description = null, bool isDefault = false) { return New<JobVariant>("JV_Key", key, "JV_Description", description, "JV_IsDefault", isDefault); }

        public JOBPOS[] JOBPOSS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBPOS>(criteria, order, skip, take); }
        public JobPos FindJobPosByPK(Guid key) { return FindByPK<JobPos>(key); }
        public JobPos FindJobPosByVariantAndDistanceAndItemNoAndWorkGroup(object jobVariant_FK, object distance, object itemNo, object workGroup_REF) { return FindBy<JobPos>("POS_JobVariant_FK", jobVariant_FK, "POS_Distance", distance, "POS_ItemNo", itemNo, "POS_WorkGroup_REF", workGroup_REF); }
        public JobPos NewJobPos(string itemNo = null) { return New<JobPos>("POS_ItemNo", itemNo); }

        public JOBPOSMM[] JOBPOSMMS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBPOSMM>(criteria, order, skip, take); }
        public JobPosMM FindJobPosMMByPK(Guid key) { return FindByPK<JobPosMM>(key); }
        public JobPosMM FindJobPosMMByObservationAndFileName(object jobPos_FK, object fileName) { return FindBy<JobPosMM>("OMM_JobPos_FK", jobPos_FK, "OMM_FileName", fileName); }
        public JobPosMM NewJobPosMM(string fileName = null, string type = null) { return New<JobPosMM>("OMM_FileName", fileName, "OMM_Type", type); }

        public JOBPOSCOST[] JOBPOSCOSTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBPOSCOST>(criteria, order, skip, take); }
        public JobPosCost FindJobPosCostByPK(Guid key) { return FindByPK<JobPosCost>(key); }
        public JobPosCost FindJobPosCostByJobPosAndPosition(object jobPos_FK, object key) { return FindBy<JobPosCost>("COST_JobPos_FK", jobPos_FK, "COST_Key", key); }
        public JobPosCost NewJobPosCost(string key = null) { return New<JobPosCost>("COST_Key", key); }

        public JOBGPX[] JOBGPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBGPX>(criteria, order, skip, take); }
        public JobGPX FindJobGPXByPK(Guid key) { return FindByPK<JobGPX>(key); }
        public JobGPX FindJobGPXByJobAndGroupAndProcess(object job_FK, object workGroup_REF, object workProc_REF) { return FindBy<JobGPX>("JGPX_Job_FK", job_FK, "JGPX_WorkGroup_REF", workGroup_REF, "JGPX_WorkProc_REF", workProc_REF); }
        public JobGPX NewJobGPX(string type = null, bool isDefault = false) { return New<JobGPX>("JGPX_Type", type, "JGPX_IsDefault", isDefault); }

        public JOBHIST[] JOBHISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBHIST>(criteria, order, skip, take); }
        public JobHistory FindJobHistoryByPK(Guid key) { return FindByPK<JobHistory>(key); }
        public JobHistory FindJobHistoryByJobAndTypeAndDate(object job_FK, object type, object enteringDate) { return FindBy<JobHistory>("H_Job_FK", job_FK, "H_Type", type, "H_EnteringDate", enteringDate); }
        public JobHistory NewJobHistory(string text = null, string type = null, string status = null, DateTime enteringDate = default) { return New<JobHistory>("H_Text", text, "H_Type", type, "H_Status", status, "H_EnteringDate", enteringDate); }

        public GEOAREA[] GEOAREAS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<GEOAREA>(criteria, order, skip, take); }
        public GeoArea FindGeoAreaByPK(Guid key) { return FindByPK<GeoArea>(key); }
        public GeoArea FindGeoAreaByParcelIdAndJob(object job_REF, object parcelID) { return FindBy<GeoArea>("GEA_Job_REF", job_REF, "GEA_ParcelID", parcelID); }
        public GeoArea NewGeoArea(Guid? job_REF = null, string parcelID = null, bool isDefault = false) { return New<GeoArea>("GEA_Job_REF", job_REF, "GEA_ParcelID", parcelID, "GEA_IsDefault", isDefault); }

        public GEOAREAASSET[] GEOAREAASSETS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<GEOAREAASSET>(criteria, order, skip, take); }
        public GeoAreaAsset FindGeoAreaAssetByPK(Guid key) { return FindByPK<GeoAreaAsset>(key); }
        public GeoAreaAsset FindGeoAreaAssetByAssetAndGeoarea(object asset_REF, object geoArea_REF) { return FindBy<GeoAreaAsset>("GEAA_Asset_REF", asset_REF, "GEAA_GeoArea_REF", geoArea_REF); }
        public GeoAreaAsset NewGeoAreaAsset(Guid? asset_REF = null, Guid? geoArea_REF = null, string type = null, bool isDefault = false) { return New<GeoAreaAsset>("GEAA_Asset_REF", asset_REF, "GEAA_GeoArea_REF", geoArea_REF, "GEAA_Type", type, "GEAA_IsDefault", isDefault); }

        public JOBINVOICE[] JOBINVOICES(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBINVOICE>(criteria, order, skip, take); }
        public JobInvoice FindJobInvoiceByPK(Guid key) { return FindByPK<JobInvoice>(key); }
        public JobInvoice FindJobInvoiceByJobAndKeyAndType(object job_FK, object key, object type) { return FindBy<JobInvoice>("JI_Job_FK", job_FK, "JI_Key", key, "JI_Type", type); }
        public JobInvoice NewJobInvoice(string key = null, string type = null, bool isDefault = false) { return New<JobInvoice>("JI_Key", key, "JI_Type", type, "JI_IsDefault", isDefault); }

        public JOBINVPOS[] JOBINVPOSS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBINVPOS>(criteria, order, skip, take); }
        public JobInvPos FindJobInvPosByPK(Guid key) { return FindByPK<JobInvPos>(key); }
        public JobInvPos FindJobInvPosByInvoiceAndTypeAndJobPos(object jobInvoice_FK, object type, object jobPos_REF) { return FindBy<JobInvPos>("POS_JobInvoice_FK", jobInvoice_FK, "POS_Type", type, "POS_JobPos_REF", jobPos_REF); }
        public JobInvPos NewJobInvPos(string type = null, Guid? jobPos_REF = null, bool isDefault = false) { return New<JobInvPos>("POS_Type", type, "POS_JobPos_REF", jobPos_REF, "POS_IsDefault", isDefault); }

        public NODE[] NODES(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODE>(criteria, order, skip, take); }
        public Node FindNodeByPK(Guid key) { return FindByPK<Node>(key); }
        public Node FindNodeByProjectAndLegAndKey(object project_FK, object group, object key) { return FindBy<Node>("OBJ_Project_FK", project_FK, "OBJ_Group", group, "OBJ_Key", key); }
        public Node NewNode(string key = null, string group = null, bool isDefault = false) { return New<Node>("OBJ_Key", key, "OBJ_Group", group, "OBJ_IsDefault", isDefault); }

        public NODHIST[] NODHISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODHIST>(criteria, order, skip, take); }
        public NodeHistory FindNodeHistoryByPK(Guid key) { return FindByPK<NodeHistory>(key); }
        public NodeHistory FindNodeHistoryByNodeAndTypeAndDate(object node_FK, object type, object enteringDate) { return FindBy<NodeHistory>("H_Node_FK", node_FK, "H_Type", type, "H_EnteringDate", enteringDate); }
        public NodeHistory NewNodeHistory(string text = null, string type = null, string status = null, DateTime? enteringDate = null) { return New<NodeHistory>("H_Text", text, "H_Type", type, "H_Status", status, "H_EnteringDate", enteringDate); }

        public NODREP[] NODREPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODREP>(criteria, order, skip, take); }
        public NodeReport FindNodeReportByPK(Guid key) { return FindByPK<NodeReport>(key); }
        public NodeReport FindNodeReportByNodeAndMethodAndTypeAndDate(object node_REF, object method, object type, object date) { return FindBy<NodeReport>("REP_Node_REF", node_REF, "REP_Method", method, "REP_Type", type, "REP_Date", date); }
        public NodeReport NewNodeReport(string method = null, string type = null, DateTime date = default) { return New<NodeReport>("REP_Method", method, "REP_Type", type, "REP_Date", date); }

        public NODPART[] NODPARTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODPART>(criteria, order, skip, take); }
        public NodePart FindNodePartByPK(Guid key) { return FindByPK<NodePart>(key); }
        public NodePart FindNodePartByNodeAndTypeAndKey(object node_FK, object type, object key) { return FindBy<NodePart>("NOP_Node_FK", node_FK, "NOP_Type", type, "NOP_Key", key); }
        public NodePart NewNodePart(string type = null, string key = null) { return New<NodePart>("NOP_Type", type, "NOP_Key", key); }

        public NODENTRY[] NODENTRYS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODENTRY>(criteria, order, skip, take); }
        public NodeEntry FindNodeEntryByPK(Guid key) { return FindByPK<NodeEntry>(key); }
        public NodeEntry FindNodeEntryByNodeAndTypeAndKey(object node_FK, object type, object key) { return FindBy<NodeEntry>("NOE_Node_FK", node_FK, "NOE_Type", type, "NOE_Key", key); }
        public NodeEntry NewNodeEntry(string type = null, string key = null) { return New<NodeEntry>("NOE_Type", type, "NOE_Key", key); }

        public NODBLDG[] NODBLDGS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODBLDG>(criteria, order, skip, take); }
        public NodeBuilding FindNodeBuildingByPK(Guid key) { return FindByPK<NodeBuilding>(key); }
        public NodeBuilding FindNodeBuildingByNodeAndTypeAndKey(object node_FK, object type, object key) { return FindBy<NodeBuilding>("NOB_Node_FK", node_FK, "NOB_Type", type, "NOB_Key", key); }
        public NodeBuilding NewNodeBuilding(string type = null, string key = null) { return New<NodeBuilding>("NOB_Type", type, "NOB_Key", key); }

        public NODINSP[] NODINSPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODINSP>(criteria, order, skip, take); }
        public NodeInspection FindNodeInspectionByPK(Guid key) { return FindByPK<NodeInspection>(key); }
        public NodeInspection FindNodeInspectionByNodeAndKeyAndTypeAndDate(object node_FK, object key, object type, object startDate) { return FindBy<NodeInspection>("INS_Node_FK", node_FK, "INS_Key", key, "INS_Type", type, "INS_StartDate", startDate); }
        public NodeInspection NewNodeInspection(string key = null, string type = null, DateTime startDate = default) { return New<NodeInspection>("INS_Key", key, "INS_Type", type, "INS_StartDate", startDate); }

        public NODSTAT[] NODSTATS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODSTAT>(criteria, order, skip, take); }
        public NodeStatistics FindNodeStatisticsByPK(Guid key) { return FindByPK<NodeStatistics>(key); }
        public NodeStatistics FindNodeStatisticsByInspectionAndType(object inspection_FK, object type) { return FindBy<NodeStatistics>("STA_Inspection_FK", inspection_FK, "STA_Type", type); }
        public NodeStatistics NewNodeStatistics(string type = null) { return New<NodeStatistics>("STA_Type", type); }

        public NODOBS[] NODOBSS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODOBS>(criteria, order, skip, take); }
        public NodeObservation FindNodeObservationByPK(Guid key) { return FindByPK<NodeObservation>(key); }
        public NodeObservation FindNodeObservationBy2ndKey(object inspection_FK, object depth, object opCode, object observation, object memo) { return FindBy<NodeObservation>("OBS_Inspection_FK", inspection_FK, "OBS_Depth", depth, "OBS_OpCode", opCode, "OBS_Observation", observation, "OBS_Memo", memo); }
        public NodeObservation NewNodeObservation(decimal? depth = null, string opCode = null) { return New<NodeObservation>("OBS_Depth", depth, "OBS_OpCode", opCode); }

        public NODOBSMM[] NODOBSMMS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODOBSMM>(criteria, order, skip, take); }
        public NodeObsMM FindNodeObsMMByPK(Guid key) { return FindByPK<NodeObsMM>(key); }
        public NodeObsMM FindNodeObsMMByObservationAndFileName(object observation_FK, object fileName) { return FindBy<NodeObsMM>("OMM_Observation_FK", observation_FK, "OMM_FileName", fileName); }
        public NodeObsMM NewNodeObsMM(string fileName = null, string type = null) { return New<NodeObsMM>("OMM_FileName", fileName, "OMM_Type", type); }

        public NODMES[] NODMESS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODMES>(criteria, order, skip, take); }
        public NodeMes FindNodeMesByPK(Guid key) { return FindByPK<NodeMes>(key); }
        public NodeMes FindNodeMesByInspectionAndNameAndOrTypeAndOrDate(object inspection_FK, object name, object type, object date) { return FindBy<NodeMes>("MES_Inspection_FK", inspection_FK, "MES_Name", name, "MES_Type", type, "MES_Date", date); }
        public NodeMes NewNodeMes(string name = null, string type = null, DateTime? date = null) { return New<NodeMes>("MES_Name", name, "MES_Type", type, "MES_Date", date); }

        public NODMP[] NODMPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODMP>(criteria, order, skip, take); }
        public NodeMesPoint FindNodeMesPointByPK(Guid key) { return FindByPK<NodeMesPoint>(key); }
        public NodeMesPoint FindNodeMesPointByMeasurementAndPoint(object measurement_FK, object x_Value, object y_Value, object z_Value) { return FindBy<NodeMesPoint>("MP_Measurement_FK", measurement_FK, "MP_X_Value", x_Value, "MP_Y_Value", y_Value, "MP_Z_Value", z_Value); }
        public NodeMesPoint NewNodeMesPoint(decimal? x_Value = null, decimal? y_Value = null, decimal? z_Value = null, int? index = null) { return New<NodeMesPoint>("MP_X_Value", x_Value, "MP_Y_Value", y_Value, "MP_Z_Value", z_Value, "MP_Index", index); }

        public SECTION[] SECTIONS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECTION>(criteria, order, skip, take); }
        public Section FindSectionByPK(Guid key) { return FindByPK<Section>(key); }
        public Section FindSectionByProjectAndLegAndKey(object project_FK, object group, object key) { return FindBy<Section>("OBJ_Project_FK", project_FK, "OBJ_Group", group, "OBJ_Key", key); }
        public Section NewSection(string key = null, string group = null, bool isDefault = false) { return New<Section>("OBJ_Key", key, "OBJ_Group", group, "OBJ_IsDefault", isDefault); }

        public SECHIST[] SECHISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECHIST>(criteria, order, skip, take); }
        public SecHistory FindSecHistoryByPK(Guid key) { return FindByPK<SecHistory>(key); }
        public SecHistory FindSecHistoryBySectionAndTypeAndDate(object section_FK, object type, object enteringDate) { return FindBy<SecHistory>("H_Section_FK", section_FK, "H_Type", type, "H_EnteringDate", enteringDate); }
        public SecHistory NewSecHistory(string text = null, string type = null, string status = null, DateTime? enteringDate = null) { return New<SecHistory>("H_Text", text, "H_Type", type, "H_Status", status, "H_EnteringDate", enteringDate); }

        public SECREP[] SECREPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECREP>(criteria, order, skip, take); }
        public SecReport FindSecReportByPK(Guid key) { return FindByPK<SecReport>(key); }
        public SecReport FindSecReportBySectionAndMethodAndTypeAndDate(object section_REF, object method, object type, object date) { return FindBy<SecReport>("REP_Section_REF", section_REF, "REP_Method", method, "REP_Type", type, "REP_Date", date); }
        public SecReport NewSecReport(string method = null, string type = null, DateTime date = default) { return New<SecReport>("REP_Method", method, "REP_Type", type, "REP_Date", date); }

        public SECINSP[] SECINSPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECINSP>(criteria, order, skip, take); }
        public SecInspection FindSecInspectionByPK(Guid key) { return FindByPK<SecInspection>(key); }
        public SecInspection FindSecInspectionBySectionAndKeyAndTypeAndDate(object section_FK, object key, object type, object startDate) { return FindBy<SecInspection>("INS_Section_FK", section_FK, "INS_Key", key, "INS_Type", type, "INS_StartDate", startDate); }
        public SecInspection NewSecInspection(string key = null, string type = null, DateTime startDate = default) { return New<SecInspection>("INS_Key", key, "INS_Type", type, "INS_StartDate", startDate); }

        public SECSTAT[] SECSTATS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECSTAT>(criteria, order, skip, take); }
        public SecStatistics FindSecStatisticsByPK(Guid key) { return FindByPK<SecStatistics>(key); }
        public SecStatistics FindSecStatisticsByInspectionAndType(object inspection_FK, object type) { return FindBy<SecStatistics>("STA_Inspection_FK", inspection_FK, "STA_Type", type); }
        public SecStatistics NewSecStatistics(string type = null) { return New<SecStatistics>("STA_Type", type); }

        public SECOBS[] SECOBSS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECOBS>(criteria, order, skip, take); }
        public SecObservation FindSecObservationByPK(Guid key) { return FindByPK<SecObservation>(key); }
        public SecObservation FindSecObservationBy2ndKey(object inspection_FK, object distance, object opCode, object observation, object memo) { return FindBy<SecObservation>("OBS_Inspection_FK", inspection_FK, "OBS_Distance", distance, "OBS_OpCode", opCode, "OBS_Observation", observation, "OBS_Memo", memo); }
        public SecObservation NewSecObservation(decimal? distance = null, string opCode = null) { return New<SecObservation>("OBS_Distance", distance, "OBS_OpCode", opCode); }

        public SECOBSMM[] SECOBSMMS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECOBSMM>(criteria, order, skip, take); }
        public SecObsMM FindSecObsMMByPK(Guid key) { return FindByPK<SecObsMM>(key); }
        public SecObsMM FindSecObsMMByObservationAndFileName(object observation_FK, object fileName) { return FindBy<SecObsMM>("OMM_Observation_FK", observation_FK, "OMM_FileName", fileName); }
        public SecObsMM NewSecObsMM(string fileName = null, string type = null) { return New<SecObsMM>("OMM_FileName", fileName, "OMM_Type", type); }

        public SECMES[] SECMESS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECMES>(criteria, order, skip, take); }
        public SecMes FindSecMesByPK(Guid key) { return FindByPK<SecMes>(key); }
        public SecMes FindSecMesByInspectionAndNameAndOrTypeAndOrDate(object inspection_FK, object name, object type, object date) { return FindBy<SecMes>("MES_Inspection_FK", inspection_FK, "MES_Name", name, "MES_Type", type, "MES_Date", date); }
        public SecMes NewSecMes(string name = null, string type = null, DateTime? date = null) { return New<SecMes>("MES_Name", name, "MES_Type", type, "MES_Date", date); }

        public SECMP[] SECMPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECMP>(criteria, order, skip, take); }
        public SecMesPoint FindSecMesPointByPK(Guid key) { return FindByPK<SecMesPoint>(key); }
        public SecMesPoint FindSecMesPointByMeasurementAndPoint(object measurement_FK, object x_Value, object y_Value, object z_Value) { return FindBy<SecMesPoint>("MP_Measurement_FK", measurement_FK, "MP_X_Value", x_Value, "MP_Y_Value", y_Value, "MP_Z_Value", z_Value); }
        public SecMesPoint NewSecMesPoint(decimal? x_Value = null, decimal? y_Value = null, decimal? z_Value = null, int? index = null) { return New<SecMesPoint>("MP_X_Value", x_Value, "MP_Y_Value", y_Value, "MP_Z_Value", z_Value, "MP_Index", index); }

        public USRTPL[] USRTPLS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRTPL>(criteria, order, skip, take); }
        public UserTemplate FindUserTemplateByPK(Guid key) { return FindByPK<UserTemplate>(key); }
        public UserTemplate FindUserTemplateByCatalogAndKeyAndVersion(object catalog_REF, object key, object version) { return FindBy<UserTemplate>("TPL_Catalog_REF", catalog_REF, "TPL_Key", key, "TPL_Version", version); }
        public UserTemplate NewUserTemplate(string key = null, string version = null, string description = null, bool isDefault = false) { return New<UserTemplate>("TPL_Key", key, "TPL_Version", version, "TPL_Description", description, "TPL_IsDefault", isDefault); }

        public USRVAR[] USRVARS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRVAR>(criteria, order, skip, take); }
        public UserVariant FindUserVariantByPK(Guid key) { return FindByPK<UserVariant>(key); }
        public UserVariant FindUserVariantByTemplateAndDescriptionAndOrKey(object template_REF, object description, object key) { return FindBy<UserVariant>("VAR_Template_REF", template_REF, "VAR_Description", description, "VAR_Key", key); }
        public UserVariant NewUserVariant(string key = null, string description = null, bool isDefault = false) { return New<UserVariant>("VAR_Key", key, "VAR_Description", description, "VAR_IsDefault", isDefault); }

        public USRCOL[] USRCOLS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRCOL>(criteria, order, skip, take); }
        public UserColumn FindUserColumnByPK(Guid key) { return FindByPK<UserColumn>(key); }
        public UserColumn FindUserColumnByTemplateAndProgViewAndBinding(object template_FK, object progView_FK, object bound_TableDir_REF, object bound_Column) { return FindBy<UserColumn>("COL_Template_FK", template_FK, "COL_ProgView_FK", progView_FK, "COL_Bound_TableDir_REF", bound_TableDir_REF, "COL_Bound_Column", bound_Column); }
        public UserColumn NewUserColumn(Guid? template_FK = null, string bound_Column = null, string caption = null) { return New<UserColumn>("COL_Template_FK", template_FK, "COL_Bound_Column", bound_Column, "COL_Caption", caption); }

        public USRLIST[] USRLISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRLIST>(criteria, order, skip, take); }
        public UserListItem FindUserListItemByPK(Guid key) { return FindByPK<UserListItem>(key); }
        public UserListItem FindUserListItemByNameAndVariantAndItemAndOrCaption(object name, object variant_REF, object item, object caption) { return FindBy<UserListItem>("LIST_Name", name, "LIST_Variant_REF", variant_REF, "LIST_Item", item, "LIST_Caption", caption); }
        public UserListItem NewUserListItem(string name = null, Guid? variant_REF = null, string item = null, string caption = null, bool isDefault = false) { return New<UserListItem>("LIST_Name", name, "LIST_Variant_REF", variant_REF, "LIST_Item", item, "LIST_Caption", caption, "LIST_IsDefault", isDefault); }

        public USRSYMBOL[] USRSYMBOLS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRSYMBOL>(criteria, order, skip, take); }
        public UserSymbol FindUserSymbolByPK(Guid key) { return FindByPK<UserSymbol>(key); }
        public UserSymbol FindUserSymbolByTemplateAndIconIDAndOrType(object template_FK, object icon_ID, object type) { return FindBy<UserSymbol>("SYM_Template_FK", template_FK, "SYM_Icon_ID", icon_ID, "SYM_Type", type); }
        public UserSymbol NewUserSymbol(string icon_ID = null, string type = null, string description = null) { return New<UserSymbol>("SYM_Icon_ID", icon_ID, "SYM_Type", type, "SYM_Description", description); }

        public USRCLASS[] USRCLASSS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<USRCLASS>(criteria, order, skip, take); }
        public UserClass FindUserClassByPK(Guid key) { return FindByPK<UserClass>(key); }
        public UserClass FindUserClassByTemplateAndKeyAndOrTypeAndOrNumber(object template_FK, object key, object type, object numberFrom) { return FindBy<UserClass>("CLASS_Template_FK", template_FK, "CLASS_Key", key, "CLASS_Type", type, "CLASS_NumberFrom", numberFrom); }
        public UserClass NewUserClass(string key = null, string type = null, decimal numberFrom = default) { return New<UserClass>("CLASS_Key", key, "CLASS_Type", type, "CLASS_NumberFrom", numberFrom); }

        public DOCUX[] DOCUXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<DOCUX>(criteria, order, skip, take); }
        public DocuX FindDocuXByPK(Guid key) { return FindByPK<DocuX>(key); }
        public DocuX FindDocuXByObjectAndDocument(object tableDir_REF, object record_REF, object docu_FK) { return FindBy<DocuX>("DX_TableDir_REF", tableDir_REF, "DX_Record_REF", record_REF, "DX_Docu_FK", docu_FK); }
        public DocuX NewDocuX(Guid tableDir_REF = default, Guid record_REF = default, Guid docu_FK = default, bool isDefault = false) { return New<DocuX>("DX_TableDir_REF", tableDir_REF, "DX_Record_REF", record_REF, "DX_Docu_FK", docu_FK, "DX_IsDefault", isDefault); }

        public GEOOBJX[] GEOOBJXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<GEOOBJX>(criteria, order, skip, take); }
        public GeoObjX FindGeoObjXByPK(Guid key) { return FindByPK<GeoObjX>(key); }
        public GeoObjX FindGeoObjXByObjectAndGeoObject(object tableDir_REF, object record_REF, object geoObject_FK) { return FindBy<GeoObjX>("GOX_TableDir_REF", tableDir_REF, "GOX_Record_REF", record_REF, "GOX_GeoObject_FK", geoObject_FK); }
        public GeoObjX NewGeoObjX(Guid tableDir_REF = default, Guid record_REF = default, Guid geoObject_FK = default, bool isDefault = false) { return New<GeoObjX>("GOX_TableDir_REF", tableDir_REF, "GOX_Record_REF", record_REF, "GOX_GeoObject_FK", geoObject_FK, "GOX_IsDefault", isDefault); }

        public JOBPX[] JOBPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<JOBPX>(criteria, order, skip, take); }
        public JobPX FindJobPXByPK(Guid key) { return FindByPK<JobPX>(key); }
        public JobPX FindJobPXByJobAndParticipant(object job_FK, object participant_REF, object type) { return FindBy<JobPX>("JPX_Job_FK", job_FK, "JPX_Participant_REF", participant_REF, "JPX_Type", type); }
        public JobPX NewJobPX(Guid job_FK = default, Guid participant_REF = default, string type = null, bool isDefault = false) { return New<JobPX>("JPX_Job_FK", job_FK, "JPX_Participant_REF", participant_REF, "JPX_Type", type, "JPX_IsDefault", isDefault); }

        public PROJECTPX[] PROJECTPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<PROJECTPX>(criteria, order, skip, take); }
        public ProjectPX FindProjectPXByPK(Guid key) { return FindByPK<ProjectPX>(key); }
        public ProjectPX FindProjectPXByProjectAndParticipant(object project_FK, object participant_REF, object type) { return FindBy<ProjectPX>("PPX_Project_FK", project_FK, "PPX_Participant_REF", participant_REF, "PPX_Type", type); }
        public ProjectPX NewProjectPX(Guid project_FK = default, Guid participant_REF = default, string type = null, bool isDefault = false) { return New<ProjectPX>("PPX_Project_FK", project_FK, "PPX_Participant_REF", participant_REF, "PPX_Type", type, "PPX_IsDefault", isDefault); }

        public TAPX[] TAPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<TAPX>(criteria, order, skip, take); }
        public TechAssetPX FindTechAssetPXByPK(Guid key) { return FindByPK<TechAssetPX>(key); }
        public TechAssetPX FindTechAssetPXByTechAssetAndParticipant(object techAsst_FK, object participant_REF, object type) { return FindBy<TechAssetPX>("TAPX_TechAsst_FK", techAsst_FK, "TAPX_Participant_REF", participant_REF, "TAPX_Type", type); }
        public TechAssetPX NewTechAssetPX(Guid techAsst_FK = default, Guid participant_REF = default, string type = null, bool isDefault = false) { return New<TechAssetPX>("TAPX_TechAsst_FK", techAsst_FK, "TAPX_Participant_REF", participant_REF, "TAPX_Type", type, "TAPX_IsDefault", isDefault); }

        public NODPX[] NODPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<NODPX>(criteria, order, skip, take); }
        public NodePX FindNodePXByPK(Guid key) { return FindByPK<NodePX>(key); }
        public NodePX FindNodePXByObjectAndParticipant(object tableDir_REF, object record_REF, object participant_REF, object type) { return FindBy<NodePX>("OPX_TableDir_REF", tableDir_REF, "OPX_Record_REF", record_REF, "OPX_Participant_REF", participant_REF, "OPX_Type", type); }
        public NodePX NewNodePX(Guid tableDir_REF = default, Guid record_REF = default, Guid participant_REF = default, string type = null, bool isDefault = false) { return New<NodePX>("OPX_TableDir_REF", tableDir_REF, "OPX_Record_REF", record_REF, "OPX_Participant_REF", participant_REF, "OPX_Type", type, "OPX_IsDefault", isDefault); }

        public SECPX[] SECPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<SECPX>(criteria, order, skip, take); }
        public SecPX FindSecPXByPK(Guid key) { return FindByPK<SecPX>(key); }
        public SecPX FindSecPXByObjectAndParticipant(object tableDir_REF, object record_REF, object participant_REF, object type) { return FindBy<SecPX>("OPX_TableDir_REF", tableDir_REF, "OPX_Record_REF", record_REF, "OPX_Participant_REF", participant_REF, "OPX_Type", type); }
        public SecPX NewSecPX(Guid tableDir_REF = default, Guid record_REF = default, Guid participant_REF = default, string type = null, bool isDefault = false) { return New<SecPX>("OPX_TableDir_REF", tableDir_REF, "OPX_Record_REF", record_REF, "OPX_Participant_REF", participant_REF, "OPX_Type", type, "OPX_IsDefault", isDefault); }
    }
}
