/*
 * Merges one source project into the destination databases and project folder, logging to an error
 * log and, when the project merge succeeds, to a process log. Merge runs the steps in a fixed
 * order: backup, template check, MergeProject, then table and file merges, then MapLinks. MapLinks
 * rewrites references in the destination through the old-to-new key map that SetMapped fills and
 * GetMapped reads. SortOrder gives copied observations and inspections running positions after the
 * rows already in the destination. CopyRow copies a reader row column by column with type
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TORLATIX.Core;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data.EF;
using TORLATIX.ValvaRia.Database;

namespace TORLATIX.ValvaRia.Merger
{

    public partial class Merger : BaseMerger, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Returns m_errorHappens, so true means errors were recorded. Log files go under
        /// m_protocolRoot and are named from srcProjectName. Start and end times in both logs come
        /// from m_startTime and m_endTime, which this method sets.
        /// </summary>
        public bool Merge(string srcProjectName)
        {
            m_errorHappens = false;
            m_startTime = DateTime.Now;

            ProgressMessage($"Merger({srcProjectName}): Begin...\n", Color.Green, System.Drawing.FontStyle.Bold);

            ErrorLogger errorLogger = OpenErrorLogger(Path.Combine(m_protocolRoot, ErrorLogger.CreateFileName(srcProjectName, "Merger")));

            errorLogger.WriteProcessInfo("TORLATIX.WinCan.Merger", ValvaRiaMerger.AssemblyInfo[(int)AssemblyInfo.AssemblyProduct], ValvaRiaMerger.AssemblyInfo[(int)AssemblyInfo.AssemblyFileVersion], "Merger[.Merger()]", ProcessInfo("\r\n"));
            errorLogger.WriteSourceInfo($"{srcProjectName}[.sdf]");
            errorLogger.WriteDestinationInfo(m_dstUserDatabase.UnderlayingName, null, null, m_dstUserDatabase.Connector.InformationEx.ToString(), m_dstMetaDatabase.Connector.InformationEx.ToString(), null);
            errorLogger.WriteLine();
            errorLogger.WriteTextLine($"Process starts at {m_startTime.ToString()}");
            errorLogger.WriteNewLine();

            // A failed backup is only logged; the merge still goes on.
            if (!CreateBackup(out string backupException))
            {
                WriteErrorText($"Cannot backup database, reason: {backupException}", null);
                WriteErrorText("");
            }

            // The template check can be turned off with m_disableStandardsCheck; otherwise a
            // mismatch asks the user whether to go on.
            if (!m_disableStandardsCheck && !CheckStandards())
            {
                if (MessageDialogs.VXMessageBox.Show(Translation.Msg(CLASS_NAME, "MsgDiffStandards", "You are attempting to merge projecst that have been created using different templates. Click Ok to proceed or Cancel."), "WinCan VX Merger", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                {
                    m_endTime = DateTime.Now;
                    WriteErrorText("You are attempting to merge projecst that have been created using different templates.");
                    WriteErrorText("");
                    WriteErrorLine("Process ends at " + m_endTime.ToString());
                    WriteErrorLine("Duration " + (m_endTime - m_startTime).ToString());
                    WriteErrorText("");
                    CloseErrorLogger();
                    // Cancelling closes the error log and returns true without merging anything.
                    // No process log has been opened at this point.
                    return true;
                }
            }

            // Change tracking is turned on for both source databases before MergeProject runs.
            m_srcMetaDatabase.ChangeTracking(true);
            m_srcUserDatabase.ChangeTracking(true);

            // Every step in this branch, including the process log, needs the destination project
            // that MergeProject yields. On failure only the end time is set, and the error log
            // summary below still runs.
            if (MergeProject())
            {
                ProcessLogger processLogger = OpenProcessLogger(Path.Combine(m_protocolRoot, ProcessLogger.CreateFileName(srcProjectName, "Merger")), false);

                processLogger.WriteProcessInfo("TORLATIX.WinCan.Merger", ValvaRiaMerger.AssemblyInfo[(int)AssemblyInfo.AssemblyProduct], ValvaRiaMerger.AssemblyInfo[(int)AssemblyInfo.AssemblyFileVersion], "Merger[.Merger()]", ProcessInfo("\r\n"));
                processLogger.WriteSourceInfo($"{srcProjectName}[.sdf]");
                processLogger.WriteDestinationInfo(m_dstProject.Data.PRJ_Key, m_dstProject.PrimaryKey.ToString(), m_dstProject.Data.PRJ_Path, m_dstUserDatabase.Connector.InformationEx.ToString(), m_dstMetaDatabase.Connector.InformationEx.ToString(), null);
                processLogger.WriteLine();
                processLogger.WriteTextLine($"Process starts at {m_startTime.ToString()}");
                processLogger.WriteNewLine();

                m_mediaLogger = new ProcessLogger();
                // The batch file is written into the destination project folder as
                // "<srcProjectName>_copy_media_files.bat". m_mediaLogger is closed and cleared
                // again before the method leaves this branch.
                m_mediaLogger.OpenWriter(Path.Combine(m_dstProject.Data.PRJ_Path, srcProjectName + "_copy_media_files.bat"), true);

                m_userSource = $"Project Source: {m_srcUserDatabase.Connector.InformationEx}";
                m_metaSource = $"Meta Source: {m_srcMetaDatabase.Connector.InformationEx}";

                // m_totalCount is reset here, and the count shown in both summaries is read after
                // the steps below have run.
                m_totalCount = 0;
                MergeMetaTables();
                MergeUserTables();
                ConnectNodeEntries();
                MergeTemplates();
                MergeCrossTables();
                MergeDrawingFiles();
                MergeCleverScanFiles();

                // MapLinks resolves references through m_mappedObjects and the m_linked*
                // collections, so it must come after the table, node, template and cross-table
                // merges that precede it.
                MapLinks();

                //media files
                MergeOtherFiles();

                //Add a history entry for user database
                CreateHistory(m_dstProject);

                // Destination user data is committed before the source project is touched and
                // before the integrity check reads the destination.
                m_dstUserDatabase.Commit(true);

                // The ExternalModification bit is OR-ed into the source project status, so bits
                // already set stay set; a status that ToInt cannot read starts from 0.
                if (m_srcProject.IsValid())
                {
                    var prjStatus = m_srcProject.Data.PRJ_Status.ToInt(0);
                    prjStatus |= (int)ProjectStatus.ExternalModification;
                    m_srcProject.Data.PRJ_Status = prjStatus;
                    m_srcUserDatabase.Update(m_srcProject);
                    m_srcUserDatabase.Commit(true);
                }


                //do integration-check
                if (!DstUserDatabase.CheckDbIntegrity(out string errorText, false, true))
                {
                    // A failed integrity check does not undo the commit; it only logs the text and
                    // marks the run as failed, which changes both summaries and the return value.
                    WriteErrorLine(errorText);
                    m_errorHappens = true;
                }

                m_mediaLogger.Close();
                m_mediaLogger = null;
                m_endTime = DateTime.Now;

                if (m_errorHappens)
                {
                    WriteProcessText($"Database merged with errors! ({m_totalCount} Items)", true);
                }
                else
                {
                    WriteProcessText($"Database successfully merged! ({m_totalCount} Items)", true);
                }
                WriteProcessText("", true);
                WriteProcessText("", true);
                WriteProcessLine("Process ends at " + m_endTime.ToString());
                WriteProcessLine("Duration " + (m_endTime - m_startTime).ToString());
                WriteProcessText("", true);

                CloseProcessLogger();
            }
            else
            {
                m_endTime = DateTime.Now;
            }

            // The error log gets the same summary in both branches, so it is closed here whether
            // or not MergeProject succeeded.
            if (m_errorHappens)
            {
                WriteErrorText($"Database merged with errors! ({m_totalCount} Items)");
            }
            else
            {
                WriteErrorText($"Database successfully merged! ({m_totalCount} Items)");
            }
            WriteErrorText("");
            WriteErrorText("");
            WriteErrorLine("Process ends at " + m_endTime.ToString());
            WriteErrorLine("Duration " + (m_endTime - m_startTime).ToString());
            WriteErrorText("");
            CloseErrorLogger();

            ProgressMessage($"Merger({srcProjectName}): End\n", Color.Green, System.Drawing.FontStyle.Bold);

            return m_errorHappens;
        }

        /// <summary>
        /// Copies drawing files from the source Module\Draw folder to the destination's Module\Draw
        /// when ImportDrawings is set. Root files are copied only if the destination has none, or
        /// the user agrees to override. Each immediate subfolder is always copied.
        /// </summary>
        private void MergeDrawingFiles()
        {
            if (!ImportDrawings) return;

            string src = Path.Combine(m_srcMediaPath, @"Module\Draw");
            string dst = Path.Combine(m_dstProject.Data.PRJ_Path, @"Module\Draw");

            // No source folder means nothing to copy; the destination folder is created only when
            // a source exists.
            if (!Directory.Exists(src)) return;
            if (!Directory.Exists(dst)) Directory.CreateDirectory(dst);

            List<string> srcs = MergerEx.GetValvaRiaDrawFiles(src);
            List<string> dsts = MergerEx.GetValvaRiaDrawFiles(dst);

            // The prompt appears only when both root folders hold drawing files. With an empty
            // destination the copy goes ahead unasked, and with an empty source there is nothing
            // to copy.
            bool copyRootFolder = true;
            if (srcs.Any() && dsts.Any())
            {
                copyRootFolder = MessageDialogs.VXMessageBox.Show(
                    Translation.Msg(CLASS_NAME, "Merger_OverrideDrawingMessage", "Do you want to override project drawing in destination directory ?")
                    , Translation.Txt(CLASS_NAME, "Merger_OverrideDrawingTitleMessage", "WinCan VX Merger")
                    , MessageBoxButtons.YesNo
                    , MessageBoxIcon.Exclamation) == DialogResult.Yes;
            }

            //source drawings files in a root directory
            if (copyRootFolder && srcs.Any())
                MergerEx.CopyFilesAndRemap(srcs, dst);

            //source drawings files in sub-directory. directory of Sewerage objects.
            foreach (string subDir in Directory.GetDirectories(src))
            {
                // Answering No skips only the root files; subfolder files below are copied
                // regardless of the answer.
                var sources = MergerEx.GetValvaRiaDrawFiles(subDir);
                string newSubDirPath = new DirectoryInfo(subDir).Name;

                //folder is mapped with object id; one whose object was not mapped keeps its name
                if (Guid.TryParse(newSubDirPath, out Guid actualGuid))
                    newSubDirPath = (GetMapped(actualGuid) ?? actualGuid).ToString();

                // For example, a subfolder named after an old object Guid that SetMapped mapped to
                // a new Guid is copied into a destination folder named after the new Guid, next to
                // any existing folder of that name.
                string newSubDir = Path.Combine(dst, newSubDirPath);
                if (!Directory.Exists(newSubDir)) Directory.CreateDirectory(newSubDir);

                MergerEx.CopyFilesAndRemap(sources, newSubDir);
            }
        }
        /// <summary>
        /// Copies CleverScan files per subfolder when ImportCleverScans is set. Files lying
        /// directly in Module\CleverScan are not read, and subfolder names are kept unchanged,
        /// unlike drawing folders.
        /// </summary>
        private void MergeCleverScanFiles()
        {
            if (!ImportCleverScans) return;

            string src = Path.Combine(m_srcMediaPath, @"Module\CleverScan");
            string dst = Path.Combine(m_dstProject.Data.PRJ_Path, @"Module\CleverScan");

            if (!Directory.Exists(src)) return;
            if (!Directory.Exists(dst)) Directory.CreateDirectory(dst);

            //source files in sub-directories
            foreach (string subDir in Directory.GetDirectories(src))
            {
                List<string> sources = MergerEx.GetValvaRiaCleverScanFiles(subDir);
                string folderName = new DirectoryInfo(subDir).Name;

                string newSubDir = Path.Combine(dst, folderName);
                if (!Directory.Exists(newSubDir)) Directory.CreateDirectory(newSubDir);

                // Each subfolder's file list comes from GetValvaRiaCleverScanFiles, and the files
                // go into the matching destination subfolder.
                MergerEx.CopyFiles(sources, newSubDir);
            }
        }
        /// <summary>
        /// Copies logo and project picture folders with no import flag to switch it off. A missing
        /// source folder is skipped, and a missing destination folder is created first.
        /// </summary>
        private void MergeOtherFiles()
        {
            //files with directory structure
            string[] relDirs = new string[]
            {
                @"Misc\Logo",
                @"Picture\Project"
            };

            foreach (string relDir in relDirs)
            {
                string src = Path.Combine(m_srcMediaPath, relDir);
                string dst = Path.Combine(m_dstProject.Data.PRJ_Path, relDir);

                if (Directory.Exists(src))
                {
                    if (!Directory.Exists(dst))
                        Directory.CreateDirectory(dst);

                    // The mask "*.*" is applied to the source folder itself, with files going
                    // straight into the matching destination folder.
                    CoreLib.CopyFileMask($@"{src}\*.*", dst);
                }
            }
        }

        ///<summary>
        ///Get mapped primary key
        ///</summary>
        private object GetMapped(object key)
        {
            // A boxed non-null Guid? also matches here. Null, non-Guid keys and keys not in
            // m_mappedObjects all give null, which callers cast to Guid? as a cleared reference.
            if (key is Guid)
            {
                Guid oldKey = (Guid)key;
                if (m_mappedObjects.TryGetValue(oldKey, out Guid newKey))
                {
                    return newKey;
                }
            }
            return null;
        }
        ///<summary>
        ///Setmapped primary key
        ///</summary>
        public void SetMapped(Guid oldKey, Guid newKey)
        {
            try
            {
                // If Add throws, for example on an old key that is already mapped, the exception
                // is swallowed and the first mapping stays in force.
                m_mappedObjects.Add(oldKey, newKey);
            }
            catch
            {
            }

        }
        /// <summary>
        /// Runs eight passes, each ending in its own commit, or a rollback in simulation mode. Each
        /// pass looks up the destination record by key and sets its reference to the mapped key of
        /// the old target. A record that is no longer found is skipped. Participant, operator,
        /// equipment and responsible passes write to the meta database; the rest write to the user
        /// database.
        /// </summary>
        private void MapLinks()
        {
            bool failed;
            BaseObjects parent;

            //update participants
            ProgressMessage("(Re)link the participants parent... " + m_linkedParticipants.Count, Color.Black, System.Drawing.FontStyle.Regular);
            // The pair's key is the destination participant, and its value is the old parent key.
            // An old parent without a mapping leaves P_Participant_REF null.
            foreach (KeyValuePair<Guid, Guid> kvp in m_linkedParticipants)
            {
                parent = m_dstMetaDatabase.FindParticipantByPK(kvp.Key);
                if (parent.IsValid())
                {
                    ((Participant)parent).Data.P_Participant_REF = (Guid?)GetMapped(kvp.Value);
                    m_dstMetaDatabase.Update((Participant)parent);
                }
            }

            // In simulation mode each pass is rolled back, so none of the relinking persists. The
            // "with Errors" note reflects CurrentState after the commit or rollback.
            if (m_simulationMode)
            {
                m_dstMetaDatabase.Rollback();
            }
            else
            {
                m_dstMetaDatabase.Commit(true);
            }
            failed = !m_dstMetaDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update operators
            ProgressMessage("(Re)link the operators parent... " + m_linkedOperators.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (KeyValuePair<Guid, Guid> key in m_linkedOperators)
            {
                parent = m_dstMetaDatabase.FindOperatorByPK(key.Key);
                if (parent.IsValid())
                {
                    ((_Operator)parent).Data.OP_Operator_REF = (Guid?)GetMapped(key.Value);
                    m_dstMetaDatabase.Update((_Operator)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstMetaDatabase.Rollback();
            }
            else
            {
                m_dstMetaDatabase.Commit(true);
            }
            failed = !m_dstMetaDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update equipment
            ProgressMessage("(Re)link the equipment parent... " + m_linkedEquipment.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (KeyValuePair<Guid, Guid> kvp in m_linkedEquipment)
            {
                parent = m_dstMetaDatabase.FindEquipmentByPK(kvp.Key);
                if (parent.IsValid())
                {
                    ((Equipment)parent).Data.EQ_Equipment_REF = (Guid?)GetMapped(kvp.Value);
                    m_dstMetaDatabase.Update((Equipment)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstMetaDatabase.Rollback();
            }
            else
            {
                m_dstMetaDatabase.Commit(true);
            }
            failed = !m_dstMetaDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update responsibles
            ProgressMessage("(Re)link the participants responsibles... " + m_linkedResponsibles.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (var key in m_linkedResponsibles)
            {
                // Unlike the other passes, this one only holds record keys. It reads both
                // responsible references from the record itself and maps them, so an unmapped
                // responsible becomes null.
                parent = m_dstMetaDatabase.FindParticipantByPK(key);
                if (parent.IsValid())
                {
                    ((Participant)parent).Data.P_Responsible1_REF = (Guid?)GetMapped(((Participant)parent).Data.P_Responsible1_REF);
                    ((Participant)parent).Data.P_Responsible2_REF = (Guid?)GetMapped(((Participant)parent).Data.P_Responsible2_REF);
                    m_dstMetaDatabase.Update((Participant)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstMetaDatabase.Rollback();
            }
            else
            {
                m_dstMetaDatabase.Commit(true);
            }
            failed = !m_dstMetaDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update documents
            ProgressMessage("(Re)link the document records... " + m_linkedDocuments.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (Guid key in m_linkedDocuments)
            {
                parent = m_dstUserDatabase.FindDocuByPK(key);
                if (parent.IsValid())
                {
                    // Documents are the only pass that keeps the existing DOC_Record_REF when no
                    // mapping exists; the record is then not updated at all.
                    Guid? recordRef = (Guid?)GetMapped(((Docu)parent).Data.DOC_Record_REF);
                    if (recordRef != null)
                    {
                        ((Docu)parent).Data.DOC_Record_REF = recordRef;
                        m_dstUserDatabase.Update((Docu)parent);
                    }
                }
            }
            if (m_simulationMode)
            {
                m_dstUserDatabase.Rollback();
            }
            else
            {
                m_dstUserDatabase.Commit(true);
            }
            failed = !m_dstUserDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update geo objects
            ProgressMessage("(Re)link the geo object records... " + m_linkedGeoObjects.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (Guid key in m_linkedGeoObjects)
            {
                parent = m_dstUserDatabase.FindGeoObjectByPK(key);
                if (parent.IsValid())
                {
                    ((GeoObject)parent).Data.GO_Record_REF = (Guid?)GetMapped(((GeoObject)parent).Data.GO_Record_REF);
                    m_dstUserDatabase.Update((GeoObject)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstUserDatabase.Rollback();
            }
            else
            {
                m_dstUserDatabase.Commit(true);
            }
            failed = !m_dstUserDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update nodes
            ProgressMessage("(Re)link the nodes parent... " + m_linkedNodes.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (KeyValuePair<Guid, Guid> key in m_linkedNodes)
            {
                // Nodes, sections and job positions follow the pair pattern. The key is the
                // destination record, the value is the old parent key, and a missing mapping nulls
                // the parent reference.
                parent = m_dstUserDatabase.FindNodeByPK(key.Key);
                if (parent.IsValid())
                {
                    ((Node)parent).Data.OBJ_Node_REF = (Guid?)GetMapped(key.Value);
                    m_dstUserDatabase.Update((Node)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstUserDatabase.Rollback();
            }
            else
            {
                m_dstUserDatabase.Commit(true);
            }
            failed = !m_dstUserDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update sections
            ProgressMessage("(Re)link the sections parent... " + m_linkedSections.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (KeyValuePair<Guid, Guid> key in m_linkedSections)
            {
                parent = m_dstUserDatabase.FindSectionByPK(key.Key);
                if (parent.IsValid())
                {
                    ((Section)parent).Data.OBJ_Section_REF = (Guid?)GetMapped(key.Value);
                    m_dstUserDatabase.Update((Section)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstUserDatabase.Rollback();
            }
            else
            {
                m_dstUserDatabase.Commit(true);
            }
            failed = !m_dstUserDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);

            //update job positions
            ProgressMessage("(Re)link the job positions parent... " + m_linkedJobPositions.Count, Color.Black, System.Drawing.FontStyle.Regular);
            foreach (KeyValuePair<Guid, Guid> key in m_linkedJobPositions)
            {
                parent = m_dstUserDatabase.FindJobPosByPK(key.Key);
                if (parent.IsValid())
                {
                    ((JobPos)parent).Data.POS_JobPos_REF = (Guid?)GetMapped(key.Value);
                    m_dstUserDatabase.Update((JobPos)parent);
                }
            }
            if (m_simulationMode)
            {
                m_dstUserDatabase.Rollback();
            }
            else
            {
                m_dstUserDatabase.Commit(true);
            }
            failed = !m_dstUserDatabase.CurrentState.Executed;
            ProgressMessage(" ...Done" + (failed ? " with Errors!\n" : "\n"), Color.Black, System.Drawing.FontStyle.Regular);
        }
        /// <summary>
        /// Hands out the next sort position per parent key across calls through m_sortOrders. For
        /// example, if the destination already has 3 observations for an inspection, the first
        /// copied one gets 4 and the next 5. Table types other than the four handled here get 0.
        /// </summary>
        private int SortOrder(TORLATIX.ValvaRia.Database.Database dstDatabase, Type tableType, BaseObjects src)
        {
            int result = 0;
            Guid key;

            if (tableType == typeof(NodeObservation) || tableType == typeof(SecObservation))
            {
                // The foreign key column must hold a Guid; the unboxing cast throws for null or
                // another type.
                key = (Guid)src["OBS_Inspection_FK"];
                if (m_sortOrders.ContainsKey(key))
                {
                    result = m_sortOrders[key] + 1;
                    m_sortOrders[key] = result;
                }
                else
                {
                    // The destination count is queried only on the first use of a parent key;
                    // after that the cached value is incremented, so rows copied in between are
                    // not recounted.
                    result = dstDatabase.Count(tableType, ESQL.EqualGUID("OBS_Inspection_FK") + " '" + key.ToString() + "')") + 1;
                    m_sortOrders.Add(key, result);
                }
            }
            else if (tableType == typeof(NodeInspection))
            {
                key = (Guid)src["INS_Node_FK"];
                if (m_sortOrders.ContainsKey(key))
                {
                    result = m_sortOrders[key] + 1;
                    m_sortOrders[key] = result;
                }
                else
                {
                    result = dstDatabase.Count(tableType, ESQL.EqualGUID("INS_Node_FK") + " '" + key.ToString() + "')") + 1;
                    m_sortOrders.Add(key, result);
                }
            }
            else if (tableType == typeof(SecInspection))
            {
                key = (Guid)src["INS_Section_FK"];
                if (m_sortOrders.ContainsKey(key))
                {
                    result = m_sortOrders[key] + 1;
                    m_sortOrders[key] = result;
                }
                else
                {
                    result = dstDatabase.Count(tableType, ESQL.EqualGUID("INS_Section_FK") + " '" + key.ToString() + "')") + 1;
                    m_sortOrders.Add(key, result);
                }
            }

            return result;
        }
        /// <summary>
        /// A null columns map copies nothing. The except list names columns to leave untouched on
        /// dst.
        /// </summary>
        private void CopyRow(BaseObjects dst, BaseReader src, string prefix, Dictionary<string, BaseReader.FieldProperty> columns, params string[] except)
        {
            if (columns == null)
            {
                return;
            }

            // Unless m_fullCopyMode is set, the destination keeps its own key, sort order and
            // SysData. For example, prefix "OBS_" adds OBS_PK, OBS_SortOrder and OBS_SysData to
            // except.
            if (!m_fullCopyMode) ArrayExtensions.Add(ref except, new string[] { prefix + "PK", prefix + "SortOrder", prefix + "SysData" });

            string ColumnType;
            object value;

            foreach (KeyValuePair<string, BaseReader.FieldProperty> column in columns)
            {
                try
                {
                    if (!column.Value.Name.In(except))
                    {
                        ColumnType = column.Value.Type;
                        value = src.GetValue(column.Value.Name);
                        // A null source value is written as null and skips the type conversion.
                        if (value == null)
                        {
                            dst[column.Value.Name] = null;
                            continue;
                        }

                        // Type names are matched case-insensitively. BIT/BOOL, INT/INT32,
                        // LONG/BIGINT and GUID/REC_GUID are converted through CoreLib, and any
                        // other type is assigned as read.
                        switch (ColumnType.ToUpperInvariant())
                        {
                            case "BIT":
                            case "BOOL":
                                dst[column.Value.Name] = CoreLib.ToBool(value);
                                break;
                            case "INT":
                            case "INT32":
                                dst[column.Value.Name] = CoreLib.ToInt(value);
                                break;
                            case "LONG":
                            case "BIGINT":
                                dst[column.Value.Name] = CoreLib.ToLong(value);
                                break;
                            case "GUID":
                            case "REC_GUID":
                                dst[column.Value.Name] = CoreLib.ToGuid(value);
                                break;
                            default:
                                dst[column.Value.Name] = value;
                                break;
                        }
                    }
                }
                catch (Exception E)
                {
                    // A failing column is logged and the loop moves on, so the other columns of
                    // the row are still copied.
                    WriteErrorText("CopyRow()", dst, m_dstUserDatabase.CurrentState, E);
                }
            }

        }

        #endregion Private Methods
    }
}
