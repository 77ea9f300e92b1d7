/*
 * Merges template-related tables and cross-reference tables from the source user database into the
 * destination user database, and reattaches node entries to their sections. Each table merge is
 * one MergeTable call described by data rather than code: the table prefix and name, the names of
 * the lookup-by-key, lookup-by-content and create methods, the columns that identify an existing
 * match, and parameter types. Cross-table merges run only for the object kinds whose merge flag is
 * nonzero. ConnectNodeEntries reads the pairs gathered in m_entrySectionRef and rewrites each
 * found entry's section reference through GetMapped, then commits or, in simulation mode, rolls
 * back.
 */
using System;
using System.Collections.Generic;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Database;

namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger : BaseMerger, IDisposable {

    /// <summary>
    /// Each key of m_entrySectionRef is looked up as a node entry primary key in the destination
    /// database, and each value is a section id passed through GetMapped. Keys with no matching
    /// destination entry are skipped without notice, and an empty dictionary leads straight to the
    /// commit or rollback.
    /// </summary>
    private void ConnectNodeEntries() {
                foreach (KeyValuePair<Guid, Guid> entry in m_entrySectionRef)
                {
                    var dstNodeEntry = m_dstUserDatabase.FindNodeEntryByPK(entry.Key);
                    if (dstNodeEntry.IsFound())
                    {
                        // The stored value is the mapped id, not the id held in the dictionary.
                        dstNodeEntry.Data.NOE_Section_REF = (Guid?)GetMapped(entry.Value);
                        m_dstUserDatabase.Update(dstNodeEntry);
                    }
                }
                // All updates from the loop are committed in a single call after it finishes, not
                // once per entry; a simulation rolls them back, with the rows still pending.
                if (m_simulationMode)
                    m_dstUserDatabase.Rollback();
                else
                    m_dstUserDatabase.Commit(true, false);
        }

        /// <summary>
        /// Merges six template-related tables, all switched by m_mergeTemplates, in the fixed order
        /// templates, variants, columns, list items, symbols, classes. Variants, columns, symbols
        /// and classes are matched partly on a template reference column, and list items on
        /// LIST_Variant_REF. Lookup and factory methods are named as strings, so renaming one of
        /// them is not caught by the compiler and the string here has to change with it.
        /// </summary>
        private void MergeTemplates()
        {
            MergeTable<UserTemplate>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "TPL_", "USRTPLS", "FindUserTemplateByPK", "FindUserTemplateByCatalogAndKeyAndVersion", new string[] { "TPL_Catalog_REF", "TPL_Key", "TPL_Version" }, "NewUserTemplate", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Boolean) }, new string[0], new string[0], SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            // Only the variant merge passes a non-empty final column list, naming
            // VAR_Template_REF.
            MergeTable<UserVariant>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "VAR_", "USRVARS", "FindUserVariantByPK", "FindUserVariantByTemplateAndDescriptionAndOrKey", new string[] { "VAR_Template_REF", "VAR_Description", "VAR_Key" }, "NewUserVariant", new Type[] { typeof(String), typeof(String), typeof(Boolean) }, new string[0], new string[] { "VAR_Template_REF" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            // A column is matched by its template, its program view and the table and column it is
            // bound to.
            MergeTable<UserColumn>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "COL_", "USRCOLS", "FindUserColumnByPK", "FindUserColumnByTemplateAndProgViewAndBinding", new string[] { "COL_Template_FK", "COL_ProgView_FK", "COL_Bound_TableDir_REF", "COL_Bound_Column" }, "NewUserColumn", new Type[] { typeof(Guid?), typeof(String), typeof(String) }, new string[0], new string[0], SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            MergeTable<UserListItem>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "LIST_", "USRLISTS", "FindUserListItemByPK", "FindUserListItemByNameAndVariantAndItemAndOrCaption", new string[] { "LIST_Name", "LIST_Variant_REF", "LIST_Item", "LIST_Caption" }, "NewUserListItem", new Type[] { typeof(String), typeof(Guid?), typeof(String), typeof(String), typeof(Boolean) }, new string[0], new string[0], SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            MergeTable<UserSymbol>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "SYM_", "USRSYMBOLS", "FindUserSymbolByPK", "FindUserSymbolByTemplateAndIconIDAndOrType", new string[] { "SYM_Template_FK", "SYM_Icon_ID", "SYM_Type" }, "NewUserSymbol", new Type[] { typeof(String), typeof(String), typeof(String) }, new string[0], new string[0], SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            // Classes are matched on template, key, type and CLASS_NumberFrom.
            MergeTable<UserClass>(m_dstUserDatabase, m_srcUserDatabase, m_mergeTemplates, "", "CLASS_", "USRCLASSS", "FindUserClassByPK", "FindUserClassByTemplateAndKeyAndOrTypeAndOrNumber", new string[] { "CLASS_Template_FK", "CLASS_Key", "CLASS_Type", "CLASS_NumberFrom" }, "NewUserClass", new Type[] { typeof(String), typeof(String), typeof(Decimal) }, new string[0], new string[0], SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
        }
        /// <summary>
        /// Each cross table is merged only when the flag for the kind of object it links is
        /// nonzero; any nonzero value counts, and with every flag zero nothing is merged. All calls
        /// pass m_mergeCrossTables. Unlike the template tables, they repeat the match columns as
        /// the first extra column list and give, as the second, the same columns minus the TableDir
        /// column where one exists.
        /// </summary>
        private void MergeCrossTables()
        {
            // Document links are merged when either meta documents or user documents are being
            // merged.
            if (m_mergeMetaDocuments != 0 || m_mergeUserDocuments != 0)
            {
                MergeTable<DocuX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "DX_", "DOCUXS", "FindDocuXByPK", "FindDocuXByObjectAndDocument", new string[] { "DX_TableDir_REF", "DX_Record_REF", "DX_Docu_FK" }, "NewDocuX", new Type[] { typeof(Guid), typeof(Guid), typeof(Guid), typeof(Boolean) }, new string[] { "DX_TableDir_REF", "DX_Record_REF", "DX_Docu_FK" }, new string[] { "DX_Record_REF", "DX_Docu_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            if (m_mergeGeoObjects != 0)
            {
                MergeTable<GeoObjX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "GOX_", "GEOOBJXS", "FindGeoObjXByPK", "FindGeoObjXByObjectAndGeoObject", new string[] { "GOX_TableDir_REF", "GOX_Record_REF", "GOX_GeoObject_FK" }, "NewGeoObjX", new Type[] { typeof(Guid), typeof(Guid), typeof(Guid), typeof(Boolean) }, new string[] { "GOX_TableDir_REF", "GOX_Record_REF", "GOX_GeoObject_FK" }, new string[] { "GOX_Record_REF", "GOX_GeoObject_FK" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            // Job, project and technical asset participant links are matched on owner, participant
            // and type, with no TableDir column.
            if (m_mergeJobs != 0)
            {
                MergeTable<JobPX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "JPX_", "JOBPXS", "FindJobPXByPK", "FindJobPXByJobAndParticipant", new string[] { "JPX_Job_FK", "JPX_Participant_REF", "JPX_Type" }, "NewJobPX", new Type[] { typeof(Guid), typeof(Guid), typeof(String), typeof(Boolean) }, new string[] { "JPX_Job_FK", "JPX_Participant_REF", "JPX_Type" }, new string[] { "JPX_Job_FK", "JPX_Participant_REF", "JPX_Type" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            if (m_mergeProjects != 0)
            {
                MergeTable<ProjectPX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "PPX_", "PROJECTPXS", "FindProjectPXByPK", "FindProjectPXByProjectAndParticipant", new string[] { "PPX_Project_FK", "PPX_Participant_REF", "PPX_Type" }, "NewProjectPX", new Type[] { typeof(Guid), typeof(Guid), typeof(String), typeof(Boolean) }, new string[] { "PPX_Project_FK", "PPX_Participant_REF", "PPX_Type" }, new string[] { "PPX_Project_FK", "PPX_Participant_REF", "PPX_Type" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            if (m_mergeTechnicalAssets != 0)
            {
                MergeTable<TechAssetPX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "TAPX_", "TAPXS", "FindTechAssetPXByPK", "FindTechAssetPXByTechAssetAndParticipant", new string[] { "TAPX_TechAsst_FK", "TAPX_Participant_REF", "TAPX_Type" }, "NewTechAssetPX", new Type[] { typeof(Guid), typeof(Guid), typeof(String), typeof(Boolean) }, new string[] { "TAPX_TechAsst_FK", "TAPX_Participant_REF", "TAPX_Type" }, new string[] { "TAPX_TechAsst_FK", "TAPX_Participant_REF", "TAPX_Type" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            if (m_mergeNodes != 0)
            {
                // Node and section participant links share the OPX_ prefix and column names but
                // live in separate tables, NODPXS and SECPXS, with their own lookup and factory
                // methods.
                MergeTable<NodePX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "OPX_", "NODPXS", "FindNodePXByPK", "FindNodePXByObjectAndParticipant", new string[] { "OPX_TableDir_REF", "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, "NewNodePX", new Type[] { typeof(Guid), typeof(Guid), typeof(Guid), typeof(String), typeof(Boolean) }, new string[] { "OPX_TableDir_REF", "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, new string[] { "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
            if (m_mergeSections != 0)
            {
                // Same column set as the node links above; only the table, entity type and method
                // names differ.
                MergeTable<SecPX>(m_dstUserDatabase, m_srcUserDatabase, m_mergeCrossTables, "", "OPX_", "SECPXS", "FindSecPXByPK", "FindSecPXByObjectAndParticipant", new string[] { "OPX_TableDir_REF", "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, "NewSecPX", new Type[] { typeof(Guid), typeof(Guid), typeof(Guid), typeof(String), typeof(Boolean) }, new string[] { "OPX_TableDir_REF", "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, new string[] { "OPX_Record_REF", "OPX_Participant_REF", "OPX_Type" }, SortOrderSetMode.DefaultOnAdd, STA_MODE_0_NONE, 0, false);
            }
        }

    }
}
