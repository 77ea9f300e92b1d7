// Stand-in entity classes of the suite's data model (TORLATIX.ValvaRia.Data.EF): one class per table,
// one property per column, named as in the database. Generated from the columns the merger names.
using System;

namespace TORLATIX.ValvaRia.Data.EF
{
    public class TOFP
    {
        public Guid TP_PK { get; set; }
        public int? TP_FirstTerm { get; set; }
        public decimal? TP_FirstDiscount { get; set; }
        public string TP_Text { get; set; }
        public bool? TP_IsDefault { get; set; }
        public DateTime? TP_Deleted { get; set; }
        public DateTime? TP_TimeStamp { get; set; }
        public int? TP_SortOrder { get; set; }
    }
    public class PARTICIPANT
    {
        public Guid P_PK { get; set; }
        public string P_Key { get; set; }
        public string P_Name { get; set; }
        public string P_Description { get; set; }
        public string P_Memo { get; set; }
        public string P_Type { get; set; }
        public bool? P_IsDefault { get; set; }
        public Guid? P_Participant_REF { get; set; }
        public Guid? P_TermsOfPayment_REF { get; set; }
        public Guid? P_Responsible1_REF { get; set; }
        public Guid? P_Responsible2_REF { get; set; }
        public DateTime? P_Deleted { get; set; }
        public DateTime? P_TimeStamp { get; set; }
        public int? P_SortOrder { get; set; }
    }
    public class PARTHIST
    {
        public Guid H_PK { get; set; }
        public Guid H_Participant_FK { get; set; }
        public string H_Type { get; set; }
        public DateTime? H_EnteringDate { get; set; }
        public string H_Text { get; set; }
        public string H_Status { get; set; }
        public Guid? H_Contact_REF { get; set; }
        public string H_PersonEntering { get; set; }
        public string H_Concerning { get; set; }
        public string H_Memo { get; set; }
        public DateTime? H_Deleted { get; set; }
        public DateTime? H_TimeStamp { get; set; }
        public int? H_SortOrder { get; set; }
    }
    public class OPERATOR
    {
        public Guid OP_PK { get; set; }
        public string OP_Key { get; set; }
        public string OP_Name { get; set; }
        public string OP_Description { get; set; }
        public string OP_Memo { get; set; }
        public string OP_Type { get; set; }
        public bool? OP_IsDefault { get; set; }
        public Guid? OP_Operator_REF { get; set; }
        public DateTime? OP_Deleted { get; set; }
        public DateTime? OP_TimeStamp { get; set; }
        public int? OP_SortOrder { get; set; }
    }
    public class EQUIPMENT
    {
        public Guid EQ_PK { get; set; }
        public string EQ_Key { get; set; }
        public string EQ_Name { get; set; }
        public string EQ_Description { get; set; }
        public string EQ_Memo { get; set; }
        public string EQ_Type { get; set; }
        public bool? EQ_IsDefault { get; set; }
        public Guid? EQ_Equipment_REF { get; set; }
        public Guid? EQ_Responsible_REF { get; set; }
        public Guid? EQ_Participant_REF { get; set; }
        public Guid? EQ_Interface_REF { get; set; }
        public DateTime? EQ_Deleted { get; set; }
        public DateTime? EQ_TimeStamp { get; set; }
        public int? EQ_SortOrder { get; set; }
    }
    public class EQOPX
    {
        public Guid EOX_PK { get; set; }
        public Guid EOX_Equipment_FK { get; set; }
        public Guid EOX_Operator_FK { get; set; }
        public string EOX_Type { get; set; }
        public bool? EOX_IsDefault { get; set; }
        public DateTime? EOX_Deleted { get; set; }
        public DateTime? EOX_TimeStamp { get; set; }
        public int? EOX_SortOrder { get; set; }
    }
    public class DIRECTORY
    {
        public Guid DIR_PK { get; set; }
        public string DIR_Country { get; set; }
        public string DIR_City { get; set; }
        public string DIR_ZipCode { get; set; }
        public string DIR_Street { get; set; }
        public bool? DIR_IsDefault { get; set; }
        public DateTime? DIR_Deleted { get; set; }
        public DateTime? DIR_TimeStamp { get; set; }
        public int? DIR_SortOrder { get; set; }
    }
    public class METACOL
    {
        public Guid MC_PK { get; set; }
        public Guid? MC_TableDir_REF { get; set; }
        public string MC_Column { get; set; }
        public string MC_IndexCol { get; set; }
        public bool? MC_IsDefault { get; set; }
        public DateTime? MC_Deleted { get; set; }
        public DateTime? MC_TimeStamp { get; set; }
        public int? MC_SortOrder { get; set; }
    }
    public class METAIDX
    {
        public Guid MI_PK { get; set; }
        public Guid? MI_ObjectTableDir_REF { get; set; }
        public Guid? MI_Object_REF { get; set; }
        public Guid? MI_InspTableDir_REF { get; set; }
        public Guid? MI_Insp_REF { get; set; }
        public Guid? MI_ObsTableDir_REF { get; set; }
        public Guid? MI_Obs_REF { get; set; }
        public string MI_ObjectIdx1 { get; set; }
        public bool? MI_IsDefault { get; set; }
        public DateTime? MI_Deleted { get; set; }
        public DateTime? MI_TimeStamp { get; set; }
        public int? MI_SortOrder { get; set; }
    }
    public class METAOBJ
    {
        public Guid OBJ_PK { get; set; }
        public Guid? OBJ_ProjDir_REF { get; set; }
        public string OBJ_Key { get; set; }
        public bool? OBJ_IsDefault { get; set; }
        public DateTime? OBJ_Deleted { get; set; }
        public DateTime? OBJ_TimeStamp { get; set; }
        public int? OBJ_SortOrder { get; set; }
    }
    public class WORKGROUP
    {
        public Guid WG_PK { get; set; }
        public string WG_Key { get; set; }
        public Guid? WG_Equipment_REF { get; set; }
        public Guid? WG_Operator_REF { get; set; }
        public DateTime? WG_Deleted { get; set; }
        public DateTime? WG_TimeStamp { get; set; }
        public int? WG_SortOrder { get; set; }
    }
    public class WORKPROC
    {
        public Guid WP_PK { get; set; }
        public string WP_Key { get; set; }
        public Guid? WP_Template_REF { get; set; }
        public DateTime? WP_Deleted { get; set; }
        public DateTime? WP_TimeStamp { get; set; }
        public int? WP_SortOrder { get; set; }
    }
    public class WGWPX
    {
        public Guid WWX_PK { get; set; }
        public Guid? WWX_WorkGroup_REF { get; set; }
        public Guid? WWX_WorkProc_REF { get; set; }
        public string WWX_Type { get; set; }
        public bool? WWX_IsDefault { get; set; }
        public DateTime? WWX_Deleted { get; set; }
        public DateTime? WWX_TimeStamp { get; set; }
        public int? WWX_SortOrder { get; set; }
    }
    public class DOCU
    {
        public Guid DOC_PK { get; set; }
        public string DOC_FileName { get; set; }
        public string DOC_FilePath { get; set; }
        public string DOC_Description { get; set; }
        public bool? DOC_IsDefault { get; set; }
        public Guid? DOC_Record_REF { get; set; }
        public DateTime? DOC_Deleted { get; set; }
        public DateTime? DOC_TimeStamp { get; set; }
        public int? DOC_SortOrder { get; set; }
    }
    public class GEOOBJ
    {
        public Guid GO_PK { get; set; }
        public string GO_Key { get; set; }
        public string GO_Type { get; set; }
        public bool? GO_IsDefault { get; set; }
        public Guid? GO_Record_REF { get; set; }
        public DateTime? GO_Deleted { get; set; }
        public DateTime? GO_TimeStamp { get; set; }
        public int? GO_SortOrder { get; set; }
    }
    public class POINT
    {
        public Guid POINT_PK { get; set; }
        public Guid POINT_GeoObject_FK { get; set; }
        public decimal? POINT_X { get; set; }
        public decimal? POINT_Y { get; set; }
        public decimal? POINT_Z { get; set; }
        public string POINT_Key { get; set; }
        public bool? POINT_IsDefault { get; set; }
        public DateTime? POINT_Deleted { get; set; }
        public DateTime? POINT_TimeStamp { get; set; }
        public int? POINT_SortOrder { get; set; }
    }
    public class TECHASST
    {
        public Guid TEA_PK { get; set; }
        public string TEA_ObjectKey { get; set; }
        public string TEA_Type { get; set; }
        public bool? TEA_IsDefault { get; set; }
        public Guid? TEA_Location_REF { get; set; }
        public DateTime? TEA_Deleted { get; set; }
        public DateTime? TEA_TimeStamp { get; set; }
        public int? TEA_SortOrder { get; set; }
    }
    public class PROJHIST
    {
        public Guid H_PK { get; set; }
        public Guid H_Project_FK { get; set; }
        public string H_Type { get; set; }
        public DateTime? H_EnteringDate { get; set; }
        public string H_Text { get; set; }
        public string H_Status { get; set; }
        public Guid? H_TechAsst_REF { get; set; }
        public string H_PersonEntering { get; set; }
        public string H_Concerning { get; set; }
        public string H_Memo { get; set; }
        public DateTime? H_Deleted { get; set; }
        public DateTime? H_TimeStamp { get; set; }
        public int? H_SortOrder { get; set; }
    }
    public class JOB
    {
        public Guid JOB_PK { get; set; }
        public string JOB_Key { get; set; }
        public string JOB_Type { get; set; }
        public bool? JOB_IsDefault { get; set; }
        public Guid? JOB_TechAsst_REF { get; set; }
        public Guid? JOB_Location_REF { get; set; }
        public Guid? JOB_Point_REF { get; set; }
        public Guid? JOB_Operator_REF { get; set; }
        public Guid? JOB_Equipment_REF { get; set; }
        public Guid? JOB_Camera_REF { get; set; }
        public DateTime? JOB_Deleted { get; set; }
        public DateTime? JOB_TimeStamp { get; set; }
        public int? JOB_SortOrder { get; set; }
    }
    public class JOBVAR
    {
        public Guid JV_PK { get; set; }
        public Guid JV_Job_FK { get; set; }
        public string JV_Key { get; set; }
        public string JV_Description { get; set; }
        public bool? JV_IsDefault { get; set; }
        public string JV_MERGESTATUS { get; set; }
        public DateTime? JV_Deleted { get; set; }
        public DateTime? JV_TimeStamp { get; set; }
        public int? JV_SortOrder { get; set; }
    }
    public class JOBPOS
    {
        public Guid POS_PK { get; set; }
        public Guid POS_JobVariant_FK { get; set; }
        public decimal? POS_Distance { get; set; }
        public string POS_ItemNo { get; set; }
        public Guid? POS_WorkGroup_REF { get; set; }
        public Guid POS_Job_FK { get; set; }
        public Guid? POS_JobPos_REF { get; set; }
        public Guid? POS_MethodGroup_REF { get; set; }
        public Guid? POS_SingleMethod_REF { get; set; }
        public Guid? POS_CostPos_REF { get; set; }
        public Guid? POS_Inspection_REF { get; set; }
        public Guid? POS_Object_REF { get; set; }
        public Guid? POS_Defect_REF { get; set; }
        public Guid? POS_Zone_REF { get; set; }
        public Guid? POS_Operator_REF { get; set; }
        public Guid? POS_Present_REF { get; set; }
        public Guid? POS_Equipment_REF { get; set; }
        public Guid? POS_Camera_REF { get; set; }
        public string POS_MERGESTATUS { get; set; }
        public string POS_GAEBSTATUS { get; set; }
        public DateTime? POS_Deleted { get; set; }
        public DateTime? POS_TimeStamp { get; set; }
        public int? POS_SortOrder { get; set; }
    }
    public class JOBPOSMM
    {
        public Guid OMM_PK { get; set; }
        public Guid OMM_JobPos_FK { get; set; }
        public string OMM_FileName { get; set; }
        public string OMM_Type { get; set; }
        public string OMM_FilePath { get; set; }
        public DateTime? OMM_Deleted { get; set; }
        public DateTime? OMM_TimeStamp { get; set; }
        public int? OMM_SortOrder { get; set; }
    }
    public class JOBPOSCOST
    {
        public Guid COST_PK { get; set; }
        public Guid COST_JobPos_FK { get; set; }
        public string COST_Key { get; set; }
        public Guid? COST_Supplier_REF { get; set; }
        public Guid? COST_Equipment_REF { get; set; }
        public Guid? COST_Operator_REF { get; set; }
        public DateTime? COST_Deleted { get; set; }
        public DateTime? COST_TimeStamp { get; set; }
        public int? COST_SortOrder { get; set; }
    }
    public class JOBGPX
    {
        public Guid JGPX_PK { get; set; }
        public Guid JGPX_Job_FK { get; set; }
        public Guid? JGPX_WorkGroup_REF { get; set; }
        public Guid? JGPX_WorkProc_REF { get; set; }
        public string JGPX_Type { get; set; }
        public bool? JGPX_IsDefault { get; set; }
        public Guid? JGPX_Position_REF { get; set; }
        public DateTime? JGPX_Deleted { get; set; }
        public DateTime? JGPX_TimeStamp { get; set; }
        public int? JGPX_SortOrder { get; set; }
    }
    public class JOBHIST
    {
        public Guid H_PK { get; set; }
        public Guid H_Job_FK { get; set; }
        public string H_Type { get; set; }
        public DateTime? H_EnteringDate { get; set; }
        public string H_Text { get; set; }
        public string H_Status { get; set; }
        public string H_PersonEntering { get; set; }
        public string H_Concerning { get; set; }
        public string H_Memo { get; set; }
        public DateTime? H_Deleted { get; set; }
        public DateTime? H_TimeStamp { get; set; }
        public int? H_SortOrder { get; set; }
    }
    public class GEOAREA
    {
        public Guid GEA_PK { get; set; }
        public Guid? GEA_Job_REF { get; set; }
        public string GEA_ParcelID { get; set; }
        public bool? GEA_IsDefault { get; set; }
        public string GEA_DispatchComments { get; set; }
        public string GEA_ApprovedStatus { get; set; }
        public string GEA_ReviewedBy { get; set; }
        public DateTime? GEA_ReviewedDate { get; set; }
        public DateTime? GEA_Deleted { get; set; }
        public DateTime? GEA_TimeStamp { get; set; }
        public int? GEA_SortOrder { get; set; }
    }
    public class GEOAREAASSET
    {
        public Guid GEAA_PK { get; set; }
        public Guid? GEAA_Asset_REF { get; set; }
        public Guid? GEAA_GeoArea_REF { get; set; }
        public string GEAA_Type { get; set; }
        public bool? GEAA_IsDefault { get; set; }
        public DateTime? GEAA_Deleted { get; set; }
        public DateTime? GEAA_TimeStamp { get; set; }
        public int? GEAA_SortOrder { get; set; }
    }
    public class JOBINVOICE
    {
        public Guid JI_PK { get; set; }
        public Guid JI_Job_FK { get; set; }
        public string JI_Key { get; set; }
        public string JI_Type { get; set; }
        public bool? JI_IsDefault { get; set; }
        public Guid? JI_JobVariant_REF { get; set; }
        public Guid? JI_InvoiceTo_REF { get; set; }
        public Guid? JI_CopyTo1_REF { get; set; }
        public Guid? JI_CopyTo2_REF { get; set; }
        public Guid? JI_Clerk_REF { get; set; }
        public DateTime? JI_Deleted { get; set; }
        public DateTime? JI_TimeStamp { get; set; }
        public int? JI_SortOrder { get; set; }
    }
    public class JOBINVPOS
    {
        public Guid POS_PK { get; set; }
        public Guid POS_JobInvoice_FK { get; set; }
        public string POS_Type { get; set; }
        public Guid? POS_JobPos_REF { get; set; }
        public bool? POS_IsDefault { get; set; }
        public Guid? POS_InvPos_REF { get; set; }
        public Guid? POS_MethodGroup_REF { get; set; }
        public Guid? POS_SingleMethod_REF { get; set; }
        public Guid? POS_CostPos_REF { get; set; }
        public Guid? POS_Report_REF { get; set; }
        public Guid? POS_RepPos_REF { get; set; }
        public Guid? POS_Object_REF { get; set; }
        public Guid? POS_Operator_REF { get; set; }
        public Guid? POS_Present_REF { get; set; }
        public Guid? POS_Equipment_REF { get; set; }
        public Guid? POS_Camera_REF { get; set; }
        public DateTime? POS_Deleted { get; set; }
        public DateTime? POS_TimeStamp { get; set; }
        public int? POS_SortOrder { get; set; }
    }
    public class NODE
    {
        public Guid OBJ_PK { get; set; }
        public Guid OBJ_Project_FK { get; set; }
        public string OBJ_Group { get; set; }
        public string OBJ_Key { get; set; }
        public bool? OBJ_IsDefault { get; set; }
        public string OBJ_Type { get; set; }
        public Guid OBJ_TechAsst_FK { get; set; }
        public Guid? OBJ_Node_REF { get; set; }
        public Guid? OBJ_Location_REF { get; set; }
        public Guid? OBJ_Point_REF { get; set; }
        public string OBJ_MERGESTATUS { get; set; }
        public DateTime? OBJ_Deleted { get; set; }
        public DateTime? OBJ_TimeStamp { get; set; }
        public int? OBJ_SortOrder { get; set; }
    }
    public class NODHIST
    {
        public Guid H_PK { get; set; }
        public Guid H_Node_FK { get; set; }
        public string H_Type { get; set; }
        public DateTime? H_EnteringDate { get; set; }
        public string H_Text { get; set; }
        public string H_Status { get; set; }
        public string H_PersonEntering { get; set; }
        public string H_Concerning { get; set; }
        public string H_Memo { get; set; }
        public DateTime? H_Deleted { get; set; }
        public DateTime? H_TimeStamp { get; set; }
        public int? H_SortOrder { get; set; }
    }
    public class NODREP
    {
        public Guid REP_PK { get; set; }
        public Guid? REP_Node_REF { get; set; }
        public string REP_Method { get; set; }
        public string REP_Type { get; set; }
        public DateTime? REP_Date { get; set; }
        public Guid? REP_TechAsst_REF { get; set; }
        public Guid? REP_Job_REF { get; set; }
        public DateTime? REP_Deleted { get; set; }
        public DateTime? REP_TimeStamp { get; set; }
        public int? REP_SortOrder { get; set; }
    }
    public class NODPART
    {
        public Guid NOP_PK { get; set; }
        public Guid NOP_Node_FK { get; set; }
        public string NOP_Type { get; set; }
        public string NOP_Key { get; set; }
        public DateTime? NOP_Deleted { get; set; }
        public DateTime? NOP_TimeStamp { get; set; }
        public int? NOP_SortOrder { get; set; }
    }
    public class NODENTRY
    {
        public Guid NOE_PK { get; set; }
        public Guid NOE_Node_FK { get; set; }
        public string NOE_Type { get; set; }
        public string NOE_Key { get; set; }
        public Guid? NOE_Section_REF { get; set; }
        public DateTime? NOE_Deleted { get; set; }
        public DateTime? NOE_TimeStamp { get; set; }
        public int? NOE_SortOrder { get; set; }
    }
    public class NODBLDG
    {
        public Guid NOB_PK { get; set; }
        public Guid NOB_Node_FK { get; set; }
        public string NOB_Type { get; set; }
        public string NOB_Key { get; set; }
        public Guid? NOB_Manufacturer_REF { get; set; }
        public Guid? NOB_Cover_REF { get; set; }
        public Guid? NOB_Entry_REF { get; set; }
        public Guid? NOB_Point_REF { get; set; }
        public DateTime? NOB_Deleted { get; set; }
        public DateTime? NOB_TimeStamp { get; set; }
        public int? NOB_SortOrder { get; set; }
    }
    public class NODINSP
    {
        public Guid INS_PK { get; set; }
        public Guid INS_Node_FK { get; set; }
        public string INS_Key { get; set; }
        public string INS_Type { get; set; }
        public DateTime? INS_StartDate { get; set; }
        public Guid INS_Job_FK { get; set; }
        public Guid? INS_Operator_REF { get; set; }
        public Guid? INS_Present_REF { get; set; }
        public Guid? INS_Equipment_REF { get; set; }
        public Guid? INS_Camera_REF { get; set; }
        public Guid? INS_Variant_REF { get; set; }
        public Guid? INS_Catalog_REF { get; set; }
        public int? INS_Control { get; set; }
        public string INS_MERGESTATUS { get; set; }
        public DateTime? INS_Deleted { get; set; }
        public DateTime? INS_TimeStamp { get; set; }
        public int? INS_SortOrder { get; set; }
    }
    public class NODSTAT
    {
        public Guid STA_PK { get; set; }
        public Guid STA_Inspection_FK { get; set; }
        public string STA_Type { get; set; }
        public DateTime? STA_Deleted { get; set; }
        public DateTime? STA_TimeStamp { get; set; }
        public int? STA_SortOrder { get; set; }
    }
    public class NODOBS
    {
        public Guid OBS_PK { get; set; }
        public Guid OBS_Inspection_FK { get; set; }
        public decimal? OBS_Depth { get; set; }
        public string OBS_OpCode { get; set; }
        public string OBS_Observation { get; set; }
        public string OBS_Memo { get; set; }
        public Guid? OBS_Part_REF { get; set; }
        public Guid? OBS_Report_REF { get; set; }
        public Guid? OBS_Entry_REF { get; set; }
        public DateTime? OBS_Deleted { get; set; }
        public DateTime? OBS_TimeStamp { get; set; }
        public int? OBS_SortOrder { get; set; }
    }
    public class NODOBSMM
    {
        public Guid OMM_PK { get; set; }
        public Guid OMM_Observation_FK { get; set; }
        public string OMM_FileName { get; set; }
        public string OMM_Type { get; set; }
        public string OMM_FilePath { get; set; }
        public DateTime? OMM_Deleted { get; set; }
        public DateTime? OMM_TimeStamp { get; set; }
        public int? OMM_SortOrder { get; set; }
    }
    public class NODMES
    {
        public Guid MES_PK { get; set; }
        public Guid MES_Inspection_FK { get; set; }
        public string MES_Name { get; set; }
        public string MES_Type { get; set; }
        public DateTime? MES_Date { get; set; }
        public Guid MES_Job_FK { get; set; }
        public Guid? MES_Equipment_REF { get; set; }
        public Guid? MES_Point_REF { get; set; }
        public DateTime? MES_Deleted { get; set; }
        public DateTime? MES_TimeStamp { get; set; }
        public int? MES_SortOrder { get; set; }
    }
    public class NODMP
    {
        public Guid MP_PK { get; set; }
        public Guid MP_Measurement_FK { get; set; }
        public decimal? MP_X_Value { get; set; }
        public decimal? MP_Y_Value { get; set; }
        public decimal? MP_Z_Value { get; set; }
        public int? MP_Index { get; set; }
        public DateTime? MP_Deleted { get; set; }
        public DateTime? MP_TimeStamp { get; set; }
        public int? MP_SortOrder { get; set; }
    }
    public class SECTION
    {
        public Guid OBJ_PK { get; set; }
        public Guid OBJ_Project_FK { get; set; }
        public string OBJ_Group { get; set; }
        public string OBJ_Key { get; set; }
        public bool? OBJ_IsDefault { get; set; }
        public string OBJ_Type { get; set; }
        public Guid OBJ_TechAsst_FK { get; set; }
        public Guid? OBJ_Section_REF { get; set; }
        public Guid? OBJ_FromNode_REF { get; set; }
        public Guid? OBJ_ToNode_REF { get; set; }
        public Guid? OBJ_FromLocation_REF { get; set; }
        public Guid? OBJ_ToLocation_REF { get; set; }
        public Guid? OBJ_FromPoint_REF { get; set; }
        public Guid? OBJ_MidPoint_REF { get; set; }
        public Guid? OBJ_ToPoint_REF { get; set; }
        public string OBJ_MERGESTATUS { get; set; }
        public DateTime? OBJ_Deleted { get; set; }
        public DateTime? OBJ_TimeStamp { get; set; }
        public int? OBJ_SortOrder { get; set; }
    }
    public class SECHIST
    {
        public Guid H_PK { get; set; }
        public Guid H_Section_FK { get; set; }
        public string H_Type { get; set; }
        public DateTime? H_EnteringDate { get; set; }
        public string H_Text { get; set; }
        public string H_Status { get; set; }
        public string H_PersonEntering { get; set; }
        public string H_Concerning { get; set; }
        public string H_Memo { get; set; }
        public DateTime? H_Deleted { get; set; }
        public DateTime? H_TimeStamp { get; set; }
        public int? H_SortOrder { get; set; }
    }
    public class SECREP
    {
        public Guid REP_PK { get; set; }
        public Guid? REP_Section_REF { get; set; }
        public string REP_Method { get; set; }
        public string REP_Type { get; set; }
        public DateTime? REP_Date { get; set; }
        public Guid? REP_TechAsst_REF { get; set; }
        public Guid? REP_Job_REF { get; set; }
        public DateTime? REP_Deleted { get; set; }
        public DateTime? REP_TimeStamp { get; set; }
        public int? REP_SortOrder { get; set; }
    }
    public class SECINSP
    {
        public Guid INS_PK { get; set; }
        public Guid INS_Section_FK { get; set; }
        public string INS_Key { get; set; }
        public string INS_Type { get; set; }
        public DateTime? INS_StartDate { get; set; }
        public Guid INS_Job_FK { get; set; }
        public Guid? INS_StartNode_REF { get; set; }
        public Guid? INS_EndNode_REF { get; set; }
        public Guid? INS_Operator_REF { get; set; }
        public Guid? INS_Present_REF { get; set; }
        public Guid? INS_Equipment_REF { get; set; }
        public Guid? INS_Camera_REF { get; set; }
        public Guid? INS_Variant_REF { get; set; }
        public Guid? INS_Catalog_REF { get; set; }
        public int? INS_Control { get; set; }
        public string INS_MERGESTATUS { get; set; }
        public DateTime? INS_Deleted { get; set; }
        public DateTime? INS_TimeStamp { get; set; }
        public int? INS_SortOrder { get; set; }
    }
    public class SECSTAT
    {
        public Guid STA_PK { get; set; }
        public Guid STA_Inspection_FK { get; set; }
        public string STA_Type { get; set; }
        public DateTime? STA_Deleted { get; set; }
        public DateTime? STA_TimeStamp { get; set; }
        public int? STA_SortOrder { get; set; }
    }
    public class SECOBS
    {
        public Guid OBS_PK { get; set; }
        public Guid OBS_Inspection_FK { get; set; }
        public decimal? OBS_Distance { get; set; }
        public string OBS_OpCode { get; set; }
        public string OBS_Observation { get; set; }
        public string OBS_Memo { get; set; }
        public Guid? OBS_StartPoint_REF { get; set; }
        public Guid? OBS_EndPoint_REF { get; set; }
        public Guid? OBS_Report_REF { get; set; }
        public Guid? OBS_LateralSection_REF { get; set; }
        public Guid? OBS_Entry_REF { get; set; }
        public DateTime? OBS_Deleted { get; set; }
        public DateTime? OBS_TimeStamp { get; set; }
        public int? OBS_SortOrder { get; set; }
    }
    public class SECOBSMM
    {
        public Guid OMM_PK { get; set; }
        public Guid OMM_Observation_FK { get; set; }
        public string OMM_FileName { get; set; }
        public string OMM_Type { get; set; }
        public string OMM_FilePath { get; set; }
        public DateTime? OMM_Deleted { get; set; }
        public DateTime? OMM_TimeStamp { get; set; }
        public int? OMM_SortOrder { get; set; }
    }
    public class SECMES
    {
        public Guid MES_PK { get; set; }
        public Guid MES_Inspection_FK { get; set; }
        public string MES_Name { get; set; }
        public string MES_Type { get; set; }
        public DateTime? MES_Date { get; set; }
        public Guid MES_Job_FK { get; set; }
        public Guid MES_Socket_FK { get; set; }
        public Guid? MES_Equipment_REF { get; set; }
        public Guid? MES_Point_REF { get; set; }
        public DateTime? MES_Deleted { get; set; }
        public DateTime? MES_TimeStamp { get; set; }
        public int? MES_SortOrder { get; set; }
    }
    public class SECMP
    {
        public Guid MP_PK { get; set; }
        public Guid MP_Measurement_FK { get; set; }
        public decimal? MP_X_Value { get; set; }
        public decimal? MP_Y_Value { get; set; }
        public decimal? MP_Z_Value { get; set; }
        public int? MP_Index { get; set; }
        public DateTime? MP_Deleted { get; set; }
        public DateTime? MP_TimeStamp { get; set; }
        public int? MP_SortOrder { get; set; }
    }
    public class USRTPL
    {
        public Guid TPL_PK { get; set; }
        public Guid? TPL_Catalog_REF { get; set; }
        public string TPL_Key { get; set; }
        public string TPL_Version { get; set; }
        public string TPL_Description { get; set; }
        public bool? TPL_IsDefault { get; set; }
        public DateTime? TPL_Deleted { get; set; }
        public DateTime? TPL_TimeStamp { get; set; }
        public int? TPL_SortOrder { get; set; }
    }
    public class USRVAR
    {
        public Guid VAR_PK { get; set; }
        public Guid? VAR_Template_REF { get; set; }
        public string VAR_Description { get; set; }
        public string VAR_Key { get; set; }
        public bool? VAR_IsDefault { get; set; }
        public DateTime? VAR_Deleted { get; set; }
        public DateTime? VAR_TimeStamp { get; set; }
        public int? VAR_SortOrder { get; set; }
    }
    public class USRCOL
    {
        public Guid COL_PK { get; set; }
        public Guid COL_Template_FK { get; set; }
        public Guid COL_ProgView_FK { get; set; }
        public Guid? COL_Bound_TableDir_REF { get; set; }
        public string COL_Bound_Column { get; set; }
        public string COL_Caption { get; set; }
        public DateTime? COL_Deleted { get; set; }
        public DateTime? COL_TimeStamp { get; set; }
        public int? COL_SortOrder { get; set; }
    }
    public class USRLIST
    {
        public Guid LIST_PK { get; set; }
        public string LIST_Name { get; set; }
        public Guid? LIST_Variant_REF { get; set; }
        public string LIST_Item { get; set; }
        public string LIST_Caption { get; set; }
        public bool? LIST_IsDefault { get; set; }
        public DateTime? LIST_Deleted { get; set; }
        public DateTime? LIST_TimeStamp { get; set; }
        public int? LIST_SortOrder { get; set; }
    }
    public class USRSYMBOL
    {
        public Guid SYM_PK { get; set; }
        public Guid SYM_Template_FK { get; set; }
        public string SYM_Icon_ID { get; set; }
        public string SYM_Type { get; set; }
        public string SYM_Description { get; set; }
        public DateTime? SYM_Deleted { get; set; }
        public DateTime? SYM_TimeStamp { get; set; }
        public int? SYM_SortOrder { get; set; }
    }
    public class USRCLASS
    {
        public Guid CLASS_PK { get; set; }
        public Guid CLASS_Template_FK { get; set; }
        public string CLASS_Key { get; set; }
        public string CLASS_Type { get; set; }
        public decimal? CLASS_NumberFrom { get; set; }
        public DateTime? CLASS_Deleted { get; set; }
        public DateTime? CLASS_TimeStamp { get; set; }
        public int? CLASS_SortOrder { get; set; }
    }
    public class DOCUX
    {
        public Guid DX_PK { get; set; }
        public Guid? DX_TableDir_REF { get; set; }
        public Guid? DX_Record_REF { get; set; }
        public Guid DX_Docu_FK { get; set; }
        public bool? DX_IsDefault { get; set; }
        public DateTime? DX_Deleted { get; set; }
        public DateTime? DX_TimeStamp { get; set; }
        public int? DX_SortOrder { get; set; }
    }
    public class GEOOBJX
    {
        public Guid GOX_PK { get; set; }
        public Guid? GOX_TableDir_REF { get; set; }
        public Guid? GOX_Record_REF { get; set; }
        public Guid GOX_GeoObject_FK { get; set; }
        public bool? GOX_IsDefault { get; set; }
        public DateTime? GOX_Deleted { get; set; }
        public DateTime? GOX_TimeStamp { get; set; }
        public int? GOX_SortOrder { get; set; }
    }
    public class JOBPX
    {
        public Guid JPX_PK { get; set; }
        public Guid JPX_Job_FK { get; set; }
        public Guid? JPX_Participant_REF { get; set; }
        public string JPX_Type { get; set; }
        public bool? JPX_IsDefault { get; set; }
        public DateTime? JPX_Deleted { get; set; }
        public DateTime? JPX_TimeStamp { get; set; }
        public int? JPX_SortOrder { get; set; }
    }
    public class PROJECTPX
    {
        public Guid PPX_PK { get; set; }
        public Guid PPX_Project_FK { get; set; }
        public Guid? PPX_Participant_REF { get; set; }
        public string PPX_Type { get; set; }
        public bool? PPX_IsDefault { get; set; }
        public DateTime? PPX_Deleted { get; set; }
        public DateTime? PPX_TimeStamp { get; set; }
        public int? PPX_SortOrder { get; set; }
    }
    public class TAPX
    {
        public Guid TAPX_PK { get; set; }
        public Guid TAPX_TechAsst_FK { get; set; }
        public Guid? TAPX_Participant_REF { get; set; }
        public string TAPX_Type { get; set; }
        public bool? TAPX_IsDefault { get; set; }
        public DateTime? TAPX_Deleted { get; set; }
        public DateTime? TAPX_TimeStamp { get; set; }
        public int? TAPX_SortOrder { get; set; }
    }
    public class NODPX
    {
        public Guid OPX_PK { get; set; }
        public Guid? OPX_TableDir_REF { get; set; }
        public Guid? OPX_Record_REF { get; set; }
        public Guid? OPX_Participant_REF { get; set; }
        public string OPX_Type { get; set; }
        public bool? OPX_IsDefault { get; set; }
        public DateTime? OPX_Deleted { get; set; }
        public DateTime? OPX_TimeStamp { get; set; }
        public int? OPX_SortOrder { get; set; }
    }
    public class SECPX
    {
        public Guid OPX_PK { get; set; }
        public Guid? OPX_TableDir_REF { get; set; }
        public Guid? OPX_Record_REF { get; set; }
        public Guid? OPX_Participant_REF { get; set; }
        public string OPX_Type { get; set; }
        public bool? OPX_IsDefault { get; set; }
        public DateTime? OPX_Deleted { get; set; }
        public DateTime? OPX_TimeStamp { get; set; }
        public int? OPX_SortOrder { get; set; }
    }
}
