// Per-table methods of the stand-in databases, found by name by the merger: select, find by key,
// find by natural key and new. Each is a one-liner over the generic members of Database.
using System;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data.EF;

namespace TORLATIX.ValvaRia.Database
{
    public partial class MetaDatabase
    {
        public TOFP[] TOFPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<TOFP>(criteria, order, skip, take); }
        public TermsOfPayment FindTermsOfPaymentByPK(Guid key) { return FindByPK<TermsOfPayment>(key); }
        public TermsOfPayment FindTermsOfPaymentByTermAndDiscount(object firstTerm, object firstDiscount) { return FindBy<TermsOfPayment>("TP_FirstTerm", firstTerm, "TP_FirstDiscount", firstDiscount); }
        public TermsOfPayment NewTermsOfPayment(int firstTerm = default, decimal firstDiscount = default, string text = null, bool isDefault = false) { return New<TermsOfPayment>("TP_FirstTerm", firstTerm, "TP_FirstDiscount", firstDiscount, "TP_Text", text, "TP_IsDefault", isDefault); }

        public PARTICIPANT[] PARTICIPANTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<PARTICIPANT>(criteria, order, skip, take); }
        public Participant FindParticipantByPK(Guid key) { return FindByPK<Participant>(key); }
        public Participant FindParticipantByKey(object key) { return FindBy<Participant>("P_Key", key); }
        public Participant NewParticipant(string key = null, string name = null, string description = null, string memo = null, string type = null, bool isDefault = false) { return New<Participant>("P_Key", key, "P_Name", name, "P_Description", description, "P_Memo", memo, "P_Type", type, "P_IsDefault", isDefault); }

        public PARTHIST[] PARTHISTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<PARTHIST>(criteria, order, skip, take); }
        public PartHistory FindPartHistoryByPK(Guid key) { return FindByPK<PartHistory>(key); }
        public PartHistory FindPartHistoryByParticipantAndTypeAndDate(object participant_FK, object type, object enteringDate) { return FindBy<PartHistory>("H_Participant_FK", participant_FK, "H_Type", type, "H_EnteringDate", enteringDate); }
        public PartHistory NewPartHistory(string text = null, string type = null, string status = null, DateTime enteringDate = default) { return New<PartHistory>("H_Text", text, "H_Type", type, "H_Status", status, "H_EnteringDate", enteringDate); }

        public OPERATOR[] OPERATORS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<OPERATOR>(criteria, order, skip, take); }
        public _Operator FindOperatorByPK(Guid key) { return FindByPK<_Operator>(key); }
        public _Operator FindOperatorByKey(object key) { return FindBy<_Operator>("OP_Key", key); }
        public _Operator NewOperator(string key = null, string name = null, string description = null, string memo = null, string type = null, bool isDefault = false) { return New<_Operator>("OP_Key", key, "OP_Name", name, "OP_Description", description, "OP_Memo", memo, "OP_Type", type, "OP_IsDefault", isDefault); }

        public EQUIPMENT[] EQUIPMENTS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<EQUIPMENT>(criteria, order, skip, take); }
        public Equipment FindEquipmentByPK(Guid key) { return FindByPK<Equipment>(key); }
        public Equipment FindEquipmentByKey(object key) { return FindBy<Equipment>("EQ_Key", key); }
        public Equipment NewEquipment(string key = null, string name = null, string description = null, string memo = null, string type = null, bool isDefault = false) { return New<Equipment>("EQ_Key", key, "EQ_Name", name, "EQ_Description", description, "EQ_Memo", memo, "EQ_Type", type, "EQ_IsDefault", isDefault); }

        public EQOPX[] EQOPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<EQOPX>(criteria, order, skip, take); }
        public EqOpX FindEqOpXByPK(Guid key) { return FindByPK<EqOpX>(key); }
        public EqOpX FindEqOpXByEquipmentAndOperator(object equipment_FK, object operator_FK, object type) { return FindBy<EqOpX>("EOX_Equipment_FK", equipment_FK, "EOX_Operator_FK", operator_FK, "EOX_Type", type); }
        public EqOpX NewEqOpX(Guid equipment_FK = default, Guid operator_FK = default, string type = null, bool isDefault = false) { return New<EqOpX>("EOX_Equipment_FK", equipment_FK, "EOX_Operator_FK", operator_FK, "EOX_Type", type, "EOX_IsDefault", isDefault); }

        public DIRECTORY[] DIRECTORYS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<DIRECTORY>(criteria, order, skip, take); }
        public _Directory FindDirectoryByPK(Guid key) { return FindByPK<_Directory>(key); }
        public _Directory FindDirectoryByDirectory(object country, object city, object zipCode, object street) { return FindBy<_Directory>("DIR_Country", country, "DIR_City", city, "DIR_ZipCode", zipCode, "DIR_Street", street); }
        public _Directory NewDirectory(string country = null, string city = null, string zipCode = null, string street = null, bool isDefault = false) { return New<_Directory>("DIR_Country", country, "DIR_City", city, "DIR_ZipCode", zipCode, "DIR_Street", street, "DIR_IsDefault", isDefault); }

        public METACOL[] METACOLS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<METACOL>(criteria, order, skip, take); }
        public MetaColumn FindMetaColumnByPK(Guid key) { return FindByPK<MetaColumn>(key); }
        public MetaColumn FindMetaColumnByTableDirAndColumn(object tableDir_REF, object column) { return FindBy<MetaColumn>("MC_TableDir_REF", tableDir_REF, "MC_Column", column); }
        public MetaColumn NewMetaColumn(Guid tableDir_REF = default, string column = null, string indexCol = null, bool isDefault = false) { return New<MetaColumn>("MC_TableDir_REF", tableDir_REF, "MC_Column", column, "MC_IndexCol", indexCol, "MC_IsDefault", isDefault); }

        public METAIDX[] METAIDXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<METAIDX>(criteria, order, skip, take); }
        public MetaIndex FindMetaIndexByPK(Guid key) { return FindByPK<MetaIndex>(key); }
        public MetaIndex FindMetaIndexByByObjectReference(object objectTableDir_REF, object object_REF, object inspTableDir_REF, object insp_REF, object obsTableDir_REF, object obs_REF) { return FindBy<MetaIndex>("MI_ObjectTableDir_REF", objectTableDir_REF, "MI_Object_REF", object_REF, "MI_InspTableDir_REF", inspTableDir_REF, "MI_Insp_REF", insp_REF, "MI_ObsTableDir_REF", obsTableDir_REF, "MI_Obs_REF", obs_REF); }
        public MetaIndex NewMetaIndex(Guid objectTableDir_REF = default, Guid object_REF = default, string objectIdx1 = null, bool isDefault = false) { return New<MetaIndex>("MI_ObjectTableDir_REF", objectTableDir_REF, "MI_Object_REF", object_REF, "MI_ObjectIdx1", objectIdx1, "MI_IsDefault", isDefault); }

        public METAOBJ[] METAOBJS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<METAOBJ>(criteria, order, skip, take); }
        public MetaObject FindMetaObjectByPK(Guid key) { return FindByPK<MetaObject>(key); }
        public MetaObject FindMetaObjectByByProjectAndKey(object projDir_REF, object key) { return FindBy<MetaObject>("OBJ_ProjDir_REF", projDir_REF, "OBJ_Key", key); }
        public MetaObject NewMetaObject(Guid primaryKey = default, Guid projDir_REF = default, string key = null, bool isDefault = false) { return New<MetaObject>("OBJ_PK", primaryKey, "OBJ_ProjDir_REF", projDir_REF, "OBJ_Key", key, "OBJ_IsDefault", isDefault); }

        public WORKGROUP[] WORKGROUPS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<WORKGROUP>(criteria, order, skip, take); }
        public WorkGroup FindWorkGroupByPK(Guid key) { return FindByPK<WorkGroup>(key); }
        public WorkGroup FindWorkGroupByKey(object key) { return FindBy<WorkGroup>("WG_Key", key); }
        public WorkGroup NewWorkGroup(string key = null) { return New<WorkGroup>("WG_Key", key); }

        public WORKPROC[] WORKPROCS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<WORKPROC>(criteria, order, skip, take); }
        public WorkProcess FindWorkProcByPK(Guid key) { return FindByPK<WorkProcess>(key); }
        public WorkProcess FindWorkProcByKey(object key) { return FindBy<WorkProcess>("WP_Key", key); }
        public WorkProcess NewWorkProc(string key = null) { return New<WorkProcess>("WP_Key", key); }

        public WGWPX[] WGWPXS(string criteria = null, string order = null, int skip = 0, int take = 0) { return Select<WGWPX>(criteria, order, skip, take); }
        public WgWpX FindWgWpXByPK(Guid key) { return FindByPK<WgWpX>(key); }
        public WgWpX FindWgWpXByGroupAndProcess(object workGroup_REF, object workProc_REF) { return FindBy<WgWpX>("WWX_WorkGroup_REF", workGroup_REF, "WWX_WorkProc_REF", workProc_REF); }
        public WgWpX NewWgWpX(string type = null, bool isDefault = false) { return New<WgWpX>("WWX_Type", type, "WWX_IsDefault", isDefault); }
    }
}
