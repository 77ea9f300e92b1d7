/*
 * Copies media files that belong to merged records from source to destination folders, writes
 * merge history records, and reads single values from a database. MergeMediaFile picks the source
 * folder and the set of files from the file type, then passes each source and destination pair to
 * MergeFile. MergeFile acts on the shared m_mergeMediaFiles mode: 1 writes an xcopy command to
 * m_mediaLogger, 2 copies only missing files, 3 keeps an existing destination as .bak before
 * copying, and 4 overwrites. CreateHistory records the merge against the destination object.
 * GetFromSideTable and FindUpDownStream build SQL text with doubled quotes and read back one
 * value.
 */
#region Using directives

using TORLATIX.Core;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Database;
using System;
using System.IO;
using System.Windows.Forms;
using TORLATIX.ServiceHost;
using ValvaRia.Backup;

#endregion

namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger : BaseMerger, IDisposable
    {
        #region Private functions

        /// <summary>
        /// Finds the source files for one media reference and hands each one to MergeFile with a
        /// destination path under the matching destination root.
        /// </summary>
        private void MergeMediaFile(string filePath, string fileName, string fileType)
        {
            // A mode of zero or below turns media merging off completely.
            if (m_mergeMediaFiles > 0)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (fileType == "SCA")
                    {
                        // Every file in the subtree is taken. The destination swaps the source
                        // root for the destination root, so C:\Src\P1\a.jpg under m_srcScanExPath
                        // C:\Src becomes m_dstScanExPath\P1\a.jpg and keeps its subfolder layout.
                        string dir = Path.Combine(m_srcScanExPath, filePath);
                        if (Directory.Exists(dir))
                        {
                            foreach (string sFile in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                            {
                                MergeFile(sFile, sFile.Replace(m_srcScanExPath, m_dstScanExPath));
                            }
                        }
                    }
                    else if (fileType == "LSC")
                    {
                        // Laser files follow the same recursive root-swap scheme as scan files.
                        string dir = Path.Combine(m_srcLaserPath, filePath);
                        if (Directory.Exists(dir))
                        {
                            foreach (string sFile in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                            {
                                MergeFile(sFile, sFile.Replace(m_srcLaserPath, m_dstLaserPath));
                            }
                        }
                    }
                    else if (fileType == "CLI" || fileType == "CL2" || fileType == "CL3")
                    {
                        string dir = m_srcVideoPath;
                        if (Directory.Exists(dir))
                        {
                            // For fileName "clip01.mpg" the pattern is "clip01.*", so every file
                            // in the top level of the video root with that base name is merged,
                            // whatever its extension.
                            foreach (string sFile in Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(fileName) +".*", SearchOption.TopDirectoryOnly))
                            {
                                MergeFile(sFile, sFile.Replace(m_srcVideoPath, m_dstVideoPath));
                            }
                        }
                    }
                    else if (fileType.StartsWith("PI",StringComparison.OrdinalIgnoreCase))
                    {
                        // Only this test ignores case. The other type codes must match exactly,
                        // and any unmatched type merges nothing.
                        MergeFile(Path.Combine(m_srcPicPath, fileName), Path.Combine(m_dstPicPath, fileName));
                    }
                }
            }
        }

        /// <summary>
        /// Copies, backs up or logs one file pair depending on m_mergeMediaFiles, and does nothing
        /// if either path is null or empty.
        /// </summary>
        private void MergeFile(string srcFile, string dstFile)
        {
            if (!string.IsNullOrEmpty(srcFile) && !string.IsNullOrEmpty(dstFile))
            {
                // The destination is checked once, before any action, and mode 1 does not use the
                // result.
                bool exists = File.Exists(dstFile);
                if(m_mergeMediaFiles == 1) // CMD-File
                {
                    // Writes a line such as xcopy /F /Y "src" "dstdir\*" for a command file
                    // instead of copying anything now.
                    m_mediaLogger.WriteText("xcopy /F /Y \"" + srcFile + "\" \"" + Path.GetDirectoryName(dstFile) + "\\*\"");
                    m_mediaLogger.WriteNewLine();
                }
                else if (m_mergeMediaFiles == 2) // Copy
                {
                    // Mode 2 never replaces a file that is already at the destination.
                    if (!exists)
                    {
                        CoreLib.CopyFileUI(srcFile, dstFile, false, FileAttributes.Normal);
                    }
                }
                else if (m_mergeMediaFiles == 3) // Rename
                {
                    if(exists)
                    {
                        // The old .bak is deleted first so the rename has a free name, which means
                        // only the most recent earlier version is kept.
                        CoreLib.DeleteFile(dstFile + ".bak");
                        CoreLib.RenameFile(dstFile, dstFile + ".bak");
                    }
                    CoreLib.CopyFileUI(srcFile, dstFile, false, FileAttributes.Normal);
                }
                else if (m_mergeMediaFiles == 4) // Overwrite
                {
                    // Passes true where modes 2 and 3 pass false.
                    CoreLib.CopyFileUI(srcFile, dstFile, true, FileAttributes.Normal);
                }
            }
        }

        /// <summary>
        /// Writes one history record for the merged destination object into the matching
        /// destination database.
        /// </summary>
        private void CreateHistory(BaseObjects dstObject)
        {
            // Projects get a history record whatever the m_createObjectHistory setting. Other
            // types get one only when it is set. Nothing is written when the type matches no
            // branch or when IsValid fails.
            if (dstObject is Project proj)
            {
                ProjectHistory projHist = m_dstUserDatabase.NewProjectHistory("Project merged", "MEM", "CLO", DateTime.Today);
                if (projHist.IsValid())
                {
                    projHist.Data.H_Project_FK = proj.PrimaryKey;
                    projHist.Data.H_PersonEntering = Core.Application.UserName;
                    projHist.Data.H_Concerning = "Project modification";
                    // A project memo holds both source descriptions, one per line.
                    projHist.Data.H_Memo = m_userSource + Environment.NewLine + m_metaSource;
                    m_dstUserDatabase.Insert(projHist, 1);
                    return;
                }
            }
            else if (m_createObjectHistory)
            {
                if (dstObject is Participant prt)
                {
                    // Participant history goes to the meta database, while project, node and
                    // section history goes to the user database.
                    PartHistory partHist = m_dstMetaDatabase.NewPartHistory("Participant merged", "MEM", "CLO", DateTime.Today);
                    if (partHist.IsValid())
                    {
                        partHist.Data.H_Participant_FK = prt.PrimaryKey;
                        partHist.Data.H_PersonEntering = Core.Application.UserName;
                        partHist.Data.H_Concerning = "Participant modification";
                        partHist.Data.H_Memo = m_metaSource;
                        m_dstMetaDatabase.Insert(partHist, 1);
                        return;
                    }
                }
                else if (dstObject is Node nod)
                {
                    NodeHistory nodHist = m_dstUserDatabase.NewNodeHistory("Node merged", "MEM", "CLO", DateTime.Today);
                    if (nodHist.IsValid())
                    {
                        nodHist.Data.H_Node_FK = nod.PrimaryKey;
                        nodHist.Data.H_PersonEntering = Core.Application.UserName;
                        nodHist.Data.H_Concerning = "Object modification";
                        nodHist.Data.H_Memo = m_userSource;
                        m_dstUserDatabase.Insert(nodHist, 1);
                        return;
                    }
                }
                else if (dstObject is Section sec)
                {
                    SecHistory secHist = m_dstUserDatabase.NewSecHistory("Section merged", "MEM", "CLO", DateTime.Today);
                    if (secHist.IsValid())
                    {
                        secHist.Data.H_Section_FK = sec.PrimaryKey;
                        secHist.Data.H_PersonEntering = Core.Application.UserName;
                        secHist.Data.H_Concerning = "Object modification";
                        secHist.Data.H_Memo = m_userSource;
                        m_dstUserDatabase.Insert(secHist, 1);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the column sideName from the first row whose prefix+"PK" equals the key and whose
        /// prefix+"Deleted" is null. For example, prefix "OBJ_" tests OBJ_PK and OBJ_Deleted.
        /// </summary>
        private bool GetFromSideTable(DataConnector connector, string table, string prefix, object primaryKey, string sideName, out object sideValue)
        {
            sideValue = null;
            if (primaryKey == null)
                return false;

            // The using block disposes the reader on every return path.
            using (BaseReader reader = connector.CreateReader())
            {
                if (reader == null)
                    return false;

                string key = primaryKey?.ToString()?.Replace("'", "''");
                string sql;
                // The key is compared as a quoted literal on every database type. The {0}
                // placeholder is left for reader.Prepare to fill with the table name.
                if (connector.GetDatabaseType() == DatabaseType.MSAccess)
                    sql = "SELECT * FROM {0} WHERE ((" + prefix + "PK = '" + key + "') AND (" + prefix + "Deleted Is Null))";
                else
                    sql = "SELECT * FROM {0} WHERE ((" + prefix + "PK = '" + key + "') AND (" + prefix + "Deleted Is Null))";

                // If Prepare fails, its exception is discarded and the method returns false, the
                // same as when no row is found.
                if (reader.Prepare(table, sql, out Exception ex))
                {
                    if (reader.Read())
                    {
                        // A return value of true only means a row was found, not that the column
                        // holds a value.
                        sideValue = reader[sideName];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the OBJ_PK of a section picked by any mix of its own key and the keys of its
        /// start and end nodes. It returns null when all three keys are empty.
        /// </summary>
        private object FindUpDownStream(DataConnector connector, string sectionKey, string fromNodeKey, string toNodeKey)
        {
            // Because the three keys are concatenated, at least one must be non-empty, so at least
            // one condition ending in " AND " is appended below.
            if (!string.IsNullOrEmpty(sectionKey + fromNodeKey + toNodeKey))
            {
                string sql;
                if (connector.GetDatabaseType() == TORLATIX.Data.DatabaseType.MSAccess)
                {
                    sql = "SELECT \"SECTION\".\"OBJ_PK\" FROM \"SECTION\" " +
                        " INNER JOIN \"NODE\" AS \"NODE_1\" ON \"SECTION\".\"OBJ_FromNode_REF\" = \"NODE_1\".\"OBJ_PK\" " +
                        " INNER JOIN \"NODE\" AS \"NODE_2\" ON \"SECTION\".\"OBJ_ToNode_REF\" = \"NODE_2\".\"OBJ_PK\" " +
                        " WHERE (";
                    if (!string.IsNullOrEmpty(sectionKey))
                        sql += "(\"SECTION\".\"OBJ_Key\" = '" + sectionKey.Replace("'", "''") + "') AND ";
                    if (!string.IsNullOrEmpty(fromNodeKey))
                        sql += "(\"NODE_1\".\"OBJ_Key\" = '" + fromNodeKey.Replace("'", "''") + "') AND ";
                    if (!string.IsNullOrEmpty(toNodeKey))
                        sql += "(\"NODE_2\".\"OBJ_Key\" = '" + toNodeKey.Replace("'", "''") + "') AND ";
                    // Cuts the last five characters, the trailing " AND ". With only sectionKey
                    // "S1" the clause becomes WHERE (("SECTION"."OBJ_Key" = 'S1')).
                    sql = sql.Substring(0, sql.Length - 5) + ")";
                    // ExecuteScalar takes the first row, so this ordering decides which section
                    // wins when several match.
                    sql += " ORDER BY \"SECTION\".\"OBJ_Deleted\"";
                }
                else
                {
                    // The same query in bracketed table syntax, with the same condition building
                    // and trimming.
                    sql = "SELECT SECTION.OBJ_PK FROM [SECTION] " +
                        " INNER JOIN [NODE] AS NODE_1 ON SECTION.OBJ_FromNode_REF = NODE_1.OBJ_PK " +
                        " INNER JOIN [NODE] AS NODE_2 ON SECTION.OBJ_ToNode_REF = NODE_2.OBJ_PK " +
                        " WHERE (";
                    if (!string.IsNullOrEmpty(sectionKey))
                        sql += "(SECTION.OBJ_Key = '" + sectionKey.Replace("'", "''") + "') AND ";
                    if (!string.IsNullOrEmpty(fromNodeKey))
                        sql += "(NODE_1.OBJ_Key = '" + fromNodeKey.Replace("'", "''") + "') AND ";
                    if (!string.IsNullOrEmpty(toNodeKey))
                        sql += "(NODE_2.OBJ_Key = '" + toNodeKey.Replace("'", "''") + "') AND ";
                    sql = sql.Substring(0, sql.Length - 5) + ")";
                    sql += " ORDER BY SECTION.OBJ_Deleted";
                }
                // The exception from ExecuteScalar is discarded, so the caller sees only the
                // returned value.
                return connector.ExecuteScalar(sql, out Exception ex);
            }
            return null;
        }
        #endregion
    }
}
