/*
 * Merges meta tables and the project record from a source database into a destination database,
 * and clears default jobs in the destination. MergeMetaTables drives the generic MergeTable once
 * per meta table, in a fixed order, and passes each table's naming and key description as strings
 * and type lists. MergeProject takes the first project of the source and destination user
 * databases. Depending on m_mergeProjects, it may create or update the destination project, then
 * records the source-to-destination key pair with SetMapped. CleanJobsBeforeMerge works only on
 * the destination: it either un-defaults or deletes jobs flagged as default. All three share the
 * source and destination database fields and merge settings held elsewhere in the partial Merger
 * class.
 */
using System;
using System.Data;
using System.Linq;
using TORLATIX.Core;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data.EF;

namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger : BaseMerger, IDisposable
    {
        #region MetaTables

        /// <summary>
        /// Every call passes the same destination and source meta databases and one merge setting
        /// field. It then passes an empty string, a column prefix, a table name, two finder method
        /// names, the key column names, a factory method name, a Type array, two further
        /// column-name lists and SortOrderSetMode.DefaultOnAdd. The calls run top to bottom, so
        /// Participants come before PartHistory, and Equipment and Operators come before EqOpX,
        /// whose key columns reference them. m_mergeMetaData is the setting for the last six
        /// tables, from MetaColumn through WgWpX, so one value governs all of them. For EqOpX the
        /// first extra list repeats all three key columns, and for MetaObject it adds OBJ_PK to the
        /// two key columns.
        /// </summary>
        private void MergeMetaTables()
        {
            // Terms of payment.
            MergeTable<TermsOfPayment>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeTermsOfPayment,
                "",
                "TP_",
                "TOFPS",
                "FindTermsOfPaymentByPK",
                "FindTermsOfPaymentByTermAndDiscount",
                new string[] { "TP_FirstTerm", "TP_FirstDiscount" },
                "NewTermsOfPayment",
                new Type[] { typeof(int), typeof(decimal), typeof(string), typeof(bool) },
                new string[] {},
                new string[] {},
                SortOrderSetMode.DefaultOnAdd);

            // Participants.
            MergeTable<Participant>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeParticipants,
                "",
                "P_",
                "PARTICIPANTS",
                "FindParticipantByPK",
                "FindParticipantByKey",
                new string[] { "P_Key" },
                "NewParticipant",
                new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) },
                new string[] {},
                new string[] { "P_Participant_REF", "P_TermsOfPayment_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Participant histories.
            MergeTable<PartHistory>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaHistory,
                "",
                "H_",
                "PARTHISTS",
                "FindPartHistoryByPK",
                "FindPartHistoryByParticipantAndTypeAndDate",
                new string[] { "H_Participant_FK", "H_Type", "H_EnteringDate" },
                "NewPartHistory",
                new Type[] { typeof(string), typeof(string), typeof(string), typeof(DateTime) },
                new string[] {},
                new string[] { "H_Participant_FK", "H_Contact_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Operators.
            MergeTable<_Operator>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeOperators,
                "",
                "OP_",
                "OPERATORS",
                "FindOperatorByPK",
                "FindOperatorByKey",
                new string[] { "OP_Key" },
                "NewOperator",
                new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) },
                new string[] {},
                new string[] { "OP_Operator_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Equipment.
            MergeTable<Equipment>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeEquipment,
                "",
                "EQ_",
                "EQUIPMENTS",
                "FindEquipmentByPK",
                "FindEquipmentByKey",
                new string[] { "EQ_Key" },
                "NewEquipment",
                new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) },
                new string[] {},
                new string[] { "EQ_Equipment_REF", "EQ_Responsible_REF", "EQ_Participant_REF", "EQ_Interface_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Equipment-operator pivotal.
            MergeTable<EqOpX>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeCrossTables,
                "",
                "EOX_",
                "EQOPXS",
                "FindEqOpXByPK",
                "FindEqOpXByEquipmentAndOperator",
                new string[] { "EOX_Equipment_FK", "EOX_Operator_FK", "EOX_Type" },
                "NewEqOpX",
                new Type[] { typeof(Guid), typeof(Guid), typeof(string), typeof(bool) },
                new string[] { "EOX_Equipment_FK", "EOX_Operator_FK", "EOX_Type" },
                new string[] { "EOX_Equipment_FK", "EOX_Operator_FK" },
                SortOrderSetMode.DefaultOnAdd);

            // Directories.
            MergeTable<_Directory>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeDirectories,
                "",
                "DIR_",
                "DIRECTORYS",
                "FindDirectoryByPK",
                "FindDirectoryByDirectory",
                new string[] { "DIR_Country", "DIR_City", "DIR_ZipCode", "DIR_Street" },
                "NewDirectory",
                new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) },
                new string[] {},
                new string[] {},
                SortOrderSetMode.DefaultOnAdd);

            // Meta columns.
            MergeTable<MetaColumn>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "MC_",
                "METACOLS",
                "FindMetaColumnByPK",
                "FindMetaColumnByTableDirAndColumn",
                new string[] { "MC_TableDir_REF", "MC_Column" },
                "NewMetaColumn",
                new Type[] { typeof(Guid), typeof(string), typeof(string), typeof(bool) },
                new string[] { "MC_TableDir_REF", "MC_Column", "MC_IndexCol" },
                new string[] { },
                SortOrderSetMode.DefaultOnAdd);

            // Meta indexes.
            MergeTable<MetaIndex>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "MI_",
                "METAIDXS",
                "FindMetaIndexByPK",
                "FindMetaIndexByByObjectReference",
                new string[] { "MI_ObjectTableDir_REF", "MI_Object_REF", "MI_InspTableDir_REF", "MI_Insp_REF", "MI_ObsTableDir_REF", "MI_Obs_REF" },
                "NewMetaIndex",
                new Type[] { typeof(Guid), typeof(Guid), typeof(string), typeof(bool) },
                new string[] { "MI_ObjectTableDir_REF", "MI_Object_REF", "MI_ObjectIdx1" },
                new string[] { },
                SortOrderSetMode.DefaultOnAdd);

            // Meta objects.
            MergeTable<MetaObject>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "OBJ_",
                "METAOBJS",
                "FindMetaObjectByPK",
                "FindMetaObjectByByProjectAndKey",
                new string[] { "OBJ_ProjDir_REF", "OBJ_Key" },
                "NewMetaObject",
                new Type[] { typeof(Guid), typeof(Guid), typeof(string), typeof(bool) },
                new string[] { "OBJ_PK", "OBJ_ProjDir_REF", "OBJ_Key" },
                new string[] { "OBJ_ProjDir_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Work groups.
            MergeTable<WorkGroup>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "WG_",
                "WORKGROUPS",
                "FindWorkGroupByPK",
                "FindWorkGroupByKey",
                new string[] { "WG_Key" },
                "NewWorkGroup",
                new Type[] { typeof(string) },
                new string[] {},
                new string[] { "WG_Equipment_REF", "WG_Operator_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Work proc.
            MergeTable<WorkProcess>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "WP_",
                "WORKPROCS",
                "FindWorkProcByPK",
                "FindWorkProcByKey",
                new string[] { "WP_Key" },
                "NewWorkProc",
                new Type[] { typeof(string) },
                new string[] {},
                new string[] { "WP_Template_REF" },
                SortOrderSetMode.DefaultOnAdd);

            // Work proc, Work groups pivotal.
            MergeTable<WgWpX>(
                m_dstMetaDatabase,
                m_srcMetaDatabase,
                m_mergeMetaData,
                "",
                "WWX_",
                "WGWPXS",
                "FindWgWpXByPK",
                "FindWgWpXByGroupAndProcess",
                new string[] { "WWX_WorkGroup_REF", "WWX_WorkProc_REF" },
                "NewWgWpX",
                new Type[] { typeof(string), typeof(bool) },
                new string[] { },
                new string[] { "WWX_WorkGroup_REF", "WWX_WorkProc_REF" },
                SortOrderSetMode.DefaultOnAdd);
        }

        #endregion
        #region Project

        /// <summary>
        /// Returns true when the project step succeeded, and only then records the source key as
        /// mapped to the destination key. Settings 2 and 3 run the create/update path. Any other
        /// value merges nothing and succeeds only if both databases already hold a valid first
        /// project. For example, with m_mergeProjects = 2, an existing destination and differing
        /// primary keys, no fields are copied, yet ok becomes true and the mapping is still
        /// written.
        /// </summary>
        private bool MergeProject()
        {
            // Stays false on a HaDDMS mismatch, a missing source project, a failed commit or any
            // exception, and it alone decides whether SetMapped runs.
            bool ok = false;
            // Only the first project of each database is considered, so a second project in either
            // database takes no part in this step.
            m_srcProject = SrcUserDatabase.FirstProject();
            m_dstProject = m_dstUserDatabase.FirstProject();

            // Values 2 and 3 enter here; 1 and anything above 3 fall through to the plain validity
            // check below.
            if (m_mergeProjects > 1 && m_mergeProjects < 4)
            {
                // An invalid source project leaves ok false, so nothing is created and no mapping
                // is recorded.
                if (m_srcProject.IsValid())
                {
                    int errorCount = 0;
                    // The template rule is one-way: a HaDDMS destination demands a HaDDMS source,
                    // but a HaDDMS source may still merge into a destination with a different
                    // template.
                    if (m_dstProject.Data.PRJ_DefTemplate_REF == m_haddmsTpl)
                    {
                        // Only if the first project in the target database is also a HaDDMS project!!
                        if (m_srcProject.Data.PRJ_DefTemplate_REF != m_haddmsTpl)
                        {
                            WriteErrorText(Translation.Txt(CLASS_NAME, "txtHADDMS", "MergeProject() : Target project is HADDMS, but source project not, cannot be merged!"), null);
                            errorCount++;
                            // Raises the class-wide error flag in addition to the logged text,
                            // since this path bypasses the Begin/End logging pair.
                            m_errorHappens = true;
                            // Returns before Begin is called, so no matching End is written for
                            // this case. The error count is never read on this path.
                            return false;
                        }
                    }

                    try
                    {
                        // Begin opens a logged step that the finally block always closes with End.
                        // errorCount carries the count from the catch block into that End call.
                        Begin(BEGIN_0_NO_INDENT, "MergeProject()", 1);

                        // Target project might not exist, so create a new one. Must be the program's project type!
                        if (!m_dstProject.IsValid())
                        {
                            // The new destination project is built from the source project's data
                            // rather than from defaults.
                            WriteLog("->Creating destination project entry...");
                            m_dstProject = m_dstUserDatabase.NewProject(m_srcProject.Data);
                            // Insertable is set before Insert is called, along with
                            // BypassSortOrder on the next line.
                            m_dstProject.Insertable = true;
                            m_dstProject.BypassSortOrder = true;		// Don't change the sort order!
                            m_dstUserDatabase.Insert(m_dstProject);
                            // Committing right away lets CurrentState report whether the insert
                            // ran; a failure throws into the catch below, leaving ok false.
                            m_dstUserDatabase.Commit();

                            if (!m_dstUserDatabase.CurrentState.Executed)
                            {
                                throw new Exception(Translation.Msg(CLASS_NAME, "ErrCannotCreateProject", "Cannot create the target project!"));
                            }
                        }

                        // Target project must at least be valid, not existent at all.
                        if (m_dstProject.IsValid())
                        {
                            // What to do with project description?
                            if ((m_mergeProjects == 2 && m_dstProject.PrimaryKey == m_srcProject.PrimaryKey) ||
                                (m_mergeProjects == 3))
                            {
                                // Only descriptive and administrative fields are copied; the key,
                                // template reference and any field not listed keep their
                                // destination values.
                                m_dstProject.Data.PRJ_Description = m_srcProject.Data.PRJ_Description;
                                m_dstProject.Data.PRJ_Population = m_srcProject.Data.PRJ_Population;
                                m_dstProject.Data.PRJ_AreaType = m_srcProject.Data.PRJ_AreaType;
                                m_dstProject.Data.PRJ_GEP_Year = m_srcProject.Data.PRJ_GEP_Year;
                                m_dstProject.Data.PRJ_Usage = m_srcProject.Data.PRJ_Usage;
                                m_dstProject.Data.PRJ_Perimeter = m_srcProject.Data.PRJ_Perimeter;
                                m_dstProject.Data.PRJ_AdminDuty = m_srcProject.Data.PRJ_AdminDuty;
                                m_dstProject.Data.PRJ_AdminExecute = m_srcProject.Data.PRJ_AdminExecute;
                                m_dstProject.Data.PRJ_AdminInspection = m_srcProject.Data.PRJ_AdminInspection;
                                m_dstProject.Data.PRJ_AdminManager = m_srcProject.Data.PRJ_AdminManager;
                                m_dstProject.Data.PRJ_AdminNo = m_srcProject.Data.PRJ_AdminNo;
                                m_dstProject.Data.PRJ_AdminOffice = m_srcProject.Data.PRJ_AdminOffice;
                                m_dstProject.Data.PRJ_AdminPermission = m_srcProject.Data.PRJ_AdminPermission;
                                m_dstProject.Data.PRJ_Competence = m_srcProject.Data.PRJ_Competence;
                                m_dstProject.Data.PRJ_Memo = m_srcProject.Data.PRJ_Memo;

                                // The copied fields are persisted here, and the Executed check
                                // that follows turns a failed commit into an exception.
                                m_dstUserDatabase.Update(m_dstProject);
                                m_dstUserDatabase.Commit();

                                if (!m_dstUserDatabase.CurrentState.Executed)
                                {
                                    throw new Exception(Translation.Msg(CLASS_NAME, "ErrCannotUpdateProject", "Cannot update the target project!"));
                                }
                            }
                        }

                        // All done OK.
                        ok = true;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with the destination project, its database and
                        // current state, and it is not rethrown, so the method returns false
                        // instead of propagating.
                        WriteErrorText("MergeProject()", m_dstProject, m_dstUserDatabase.CurrentState, ex, m_dstUserDatabase);
                        errorCount++;
                    }
                    finally
                    {
                        // errorCount is 0 on success and 1 after a caught exception, because the
                        // catch block increments it once.
                        End(BEGIN_0_NO_INDENT, "MergeProject()", 1, errorCount);
                        WriteLog("");
                    }
                }
                else
                {
                    WriteLog("->Source project entry not found. Can be an empty database!");
                }
            }
            else if (m_srcProject.IsValid() && m_dstProject.IsValid())
            {
                // Under settings outside 2–3 the existing pair of projects is accepted as-is, so
                // the mapping still gets recorded.
                ok = true;
            }

            if (ok)
            {
                SetMapped(m_srcProject.PrimaryKey, m_dstProject.PrimaryKey);
            }
            
            return ok;
        }

        /// <summary>
        /// Fetches the destination's default jobs and handles them by type. Jobs of type "REH" lose
        /// their default flag, and the key "-Job 1-" gets a unique suffix. Every other default job
        /// with no SECINSP and no NODINSP row pointing to it is renamed and deleted. Returns true
        /// if at least one deletion commit reported Executed; REH updates never affect the result.
        /// </summary>
        private bool CleanJobsBeforeMerge()
        {
            bool returnState = false;

            // Only jobs matching the filter string are returned, so non-default jobs are never
            // touched here.
            JOB[] jobEntity = m_dstUserDatabase.JOBS("T0.JOB_IsDefault = True", "", 0, 0);

            foreach (JOB job in jobEntity)
            {
                if (job.JOB_Type == "REH")
                {
                    // First rename all default PSM jobs.
                    if (job.JOB_Key == "-Job 1-")
                    {
                        // A GUID suffix keeps the renamed key unique, so several renamed jobs
                        // cannot collide; the result is "-Job 1-" followed by the GUID text.
                        job.JOB_Key = "-Job 1-" + Guid.NewGuid().ToString();
                    }
                    // The default flag is cleared for every REH job, whatever its key, and each
                    // job is committed on its own.
                    job.JOB_IsDefault = false;
                    m_dstUserDatabase.Update(job);
                    m_dstUserDatabase.Commit();
                }
                else
                {
                    // Check if this job has any surveys.
                    SECINSP ins = m_dstUserDatabase.Entity.SECINSP.Where(r => r.INS_Job_FK == job.JOB_PK).FirstOrDefault();
                    // A job is kept if either inspection table references it; both lookups must
                    // come back null for deletion.
                    NODINSP nod = m_dstUserDatabase.Entity.NODINSP.Where(r => r.INS_Job_FK == job.JOB_PK).FirstOrDefault();
                    if (ins == null && nod == null)
                    {
                        // No surveys found, so delete...
                        job.JOB_Key = "Deleted " + Guid.NewGuid().ToString();
                        // The key change is queued as an update just before the delete, and both
                        // go to the same Commit.
                        m_dstUserDatabase.Update(job);
                        m_dstUserDatabase.Delete(job);
                        m_dstUserDatabase.Commit();

                        // returnState only ever moves from false to true, so one successful
                        // deletion makes the method return true even if later commits fail.
                        if (m_dstUserDatabase.CurrentState.Executed)
                        {
                            returnState = true;
                        }
                    }
                }
            }

            // False when no non-REH default job was deleted, including when no default jobs exist
            // at all.
            return returnState;
        }

        #endregion
    }
}
