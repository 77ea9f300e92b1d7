/*
 * Copies the rows of one source table into the destination database for an entity type T. It reads
 * rows through a fresh source connector and resolves the select, find-by-primary-key,
 * find-by-secondary-key and create methods on the database objects by name through reflection.
 * Each row is matched, created or updated under the chosen merge mode. Its source key is then
 * recorded with SetMapped, so later rows and later calls can translate foreign keys through
 * GetMapped. Rows whose mapped parents are missing are skipped, so parent tables must be merged
 * before their children. Status modes also share m_pathList across calls, with earlier calls
 * adding keys that later calls filter on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security;
using System.Windows.Forms;

using ValvaRia.Backup;

using TORLATIX.Core;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.ValvaRia.Data.EF;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.DatabaseUpdater;

namespace TORLATIX.ValvaRia.Merger
{
  public partial class Merger : BaseMerger, IDisposable
  {
    #region Mergetable
    /// <summary>
    /// Merges all rows of T's table from srcDatabase into dstDatabase; prefix is the column prefix
    /// of the table, the method-name strings are looked up by reflection, and
    /// findSKFields/newParamFields name the source columns whose values become the arguments of
    /// those methods.
    /// </summary>
    private void MergeTable<T>(TORLATIX.ValvaRia.Database.Database dstDatabase, TORLATIX.ValvaRia.Database.Database srcDatabase, Int32 mergeMode, String criteria,
                               String prefix, String selectMethod, String findPKMethod,
                               String findSKMethod, String[] findSKFields,
                               String newMethod, Type[] newParamTypes, String[] newParamFields,
                               String[] referenceFields, SortOrderSetMode sortOrderSetMode = SortOrderSetMode.DefaultOnAdd,
                               Int32 statusMode = STA_MODE_0_NONE, Int32 filterMode = 0, Boolean protectObjects = false, Int32 sortOrderInCaption = 0)
    where T : BaseObjects, new()
    {
      // Protecting existing objects needs a lookup, so the lookup-free IGNORE mode is promoted to
      // REQUEST.
      if (protectObjects && mergeMode == MODE_MERGE_01_IGNORE)
      {
        mergeMode = MODE_MERGE_03_REQUEST;
      }
      // An out-of-range mode makes the call a no-op: nothing is logged, counted or committed.
      if (mergeMode < MODE_MERGE_01_IGNORE || mergeMode > MODE_MERGE_05_COND_ADD)
        return;

      // With status merging on, every table is merged in REQUEST mode, whatever mode the caller
      // passed.
      if (m_statusMergeEnabled)
      {
        mergeMode = MODE_MERGE_03_REQUEST;
      }

      Type dataType = typeof(T);
      // The type is recognised by its simple name, so any entity class named Job switches on the
      // key de-duplication below.
      Boolean jobMerge = dataType.Name == "Job";

      if (jobMerge)
      {
        // Loads every existing JOB_Key of the destination into JobsDuplicates, so jobs copied
        // later can be renamed when their key collides. The connection is opened only if it was
        // closed, and closed again only in that case, leaving a caller's open connection as it
        // was.
        DbConnection conn = dstDatabase.Connector.Connector.Connection;
        bool wasOpen = conn.State != System.Data.ConnectionState.Closed;
        if (!wasOpen) conn.Open();
        using (var cmd = conn.CreateCommand())
        {
          cmd.CommandText = @"SELECT ""JOB"".""JOB_Key"" FROM JOB";
          using (var rdr = cmd.ExecuteReader())
          {
            while (rdr.Read())
            {
              object val = rdr.GetValue(0);
              // A NULL key is stored as null, so at most one null entry is kept.
              string jobName = (val is DBNull) ? null : Convert.ToString(val);
              if (!JobsDuplicates.Contains(jobName))
              {
                JobsDuplicates.Add(jobName);
              }
            }
          }
        }
        if (!wasOpen) conn.Close();
      }

      // Declared outside the try so that the finally block can dispose them and the catch and
      // error logging can see the last object touched.
      DataConnector srcConnector = null;
      BaseReader dbReader = null;
      BaseObjects objectFound = null;
      String sqlString = null;
      Int32 commitCount = 0;
      Int32 insertCount = 0;
      Int32 errorCount = 0;

      try
      {
        // A separate connector is built from the source connection information, so reading here
        // does not share the source database's own connection or reader state.
        srcConnector = new DataConnector(srcDatabase.Connector.Connector.InformationEx);
        srcConnector.GetDatabaseType();
        if (srcConnector.State != System.Data.ConnectionState.Open)
        {
          srcConnector.Open();
        }

        // If no reader can be created, the whole row loop is skipped, but the final commit and End
        // logging below still run.
        if ((dbReader = srcConnector.CreateReader()) != null)
        {
          // The instance is created only to read the table name and its table GUID for the column
          // lookup.
          T fakeData = new T();
          String tableName = fakeData.Name;
          // Column metadata comes from the system database and is limited to persistent columns of
          // this table, ordered by creation order.
          IEnumerable<VXCOLUMN> columnList = m_systemDatabase.VXCOLUMNS("T0.VX_Table_FK = GUID'" + fakeData.NameGuid.ToString() + "' AND T0.VX_IsPersistent = true", "T0.VX_CreationOrder", 0, 0);
          // The count covers the whole table without the status filter and is used only for
          // progress text.
          Int32 recordCount = (Int32)srcConnector.CountRecords(tableName, null);

          // New objects in AutoIncrement mode are numbered from one past the destination's current
          // maximum, e.g. a maximum of 7 gives 8, 9, 10…
          Int32 iSortOrder = dstDatabase.MaxSortOrder(typeof(T)) + 1;

          Dictionary<String, BaseReader.FieldProperty> columnDictionary = new Dictionary<String, BaseReader.FieldProperty>();
          foreach (VXCOLUMN column in columnList)
          {
            // Keys are upper-cased so column lookups ignore case; two columns differing only in
            // case would make Add throw, which the outer catch turns into an aborted table.
            columnDictionary.Add(column.VX_Column.ToUpperInvariant(), new BaseReader.FieldProperty { Name = column.VX_Column, Type = column.VX_Type, Length = column.VX_Size });
          }

          // The {0} placeholder is left unformatted here; tableName is passed alongside it to
          // PrepareMapping.
          sqlString = "SELECT * FROM {0}";

          String statusString = null;

          // Builds a WHERE fragment that reads only rows flagged by the status columns. For
          // example, m_mergeStatus 1, STA_MODE_2_INS_SECTION and prefix "INS_" give
          // "(INS_MERGESTATUS = '1')".
          if (m_statusMergeEnabled && statusMode != STA_MODE_0_NONE)
          {
            mergeMode = MODE_MERGE_03_REQUEST;
            if (m_mergeStatus == 1)
            {
              switch (statusMode)
              {
                case STA_MODE_1_INS_NODSEC:
                case STA_MODE_2_INS_SECTION:
                case STA_MODE_11_INS_NODES:
                case STA_MODE_15_INS_OBSCHILD:
                  statusString = "(" + prefix + "MERGESTATUS = '1')";
                  break;

                default:
                  break;
              }
            }

            // In cost-group status 1, only the all-positions and quantity modes filter on
            // MERGESTATUS; job-variant and order-position rows are filtered later per row through
            // m_pathList.
            if (m_gaebStatus == 1)
            {
              switch (statusMode)
              {
                case STA_MODE_21_JOB_VARIANT:
                case STA_MODE_24_ORDER_POSITIONS:
                  break;
                case STA_MODE_22_ALL_POSITIONS:
                case STA_MODE_23_QUANTITY_ORDERL:
                  statusString = "(" + prefix + "MERGESTATUS = '1')";
                  break;

                default:
                  break;
              }
            }

            // In cost-group status 2, only the quantity mode filters in SQL, accepting GAEBSTATUS
            // '1' or '2'.
            if (m_gaebStatus == 2)
            {
              switch (statusMode)
              {
                case STA_MODE_21_JOB_VARIANT:
                case STA_MODE_22_ALL_POSITIONS:
                  break;
                case STA_MODE_23_QUANTITY_ORDERL:
                  statusString = "(" + prefix + "GAEBSTATUS = '1' OR " + prefix + "GAEBSTATUS = '2')";
                  break;

                case STA_MODE_24_ORDER_POSITIONS:
                  break;

                default:
                  break;
              }
            }
          }

          String filterString = null;

          // Each fragment is already parenthesised; the combination is wrapped once more and
          // joined with AND, e.g. "SELECT * FROM {0} WHERE ((INS_MERGESTATUS = '1'))".
          if (!String.IsNullOrEmpty(statusString) || !String.IsNullOrEmpty(filterString))
          {
            sqlString += " WHERE (";
            if (!String.IsNullOrEmpty(statusString))
            {
              sqlString += statusString;
              if (!String.IsNullOrEmpty(filterString))
              {
                sqlString += " AND " + filterString;
              }
            }
            else if (!String.IsNullOrEmpty(filterString))
            {
              sqlString += filterString;
            }
            sqlString += ")";
          }

          // PrepareMapping reports failure through its out exception instead of throwing; that
          // case is logged once at the else branch and no row is read.
          if (dbReader.PrepareMapping(tableName, sqlString, columnDictionary, out Exception mappingException))
          {
            Begin(BEGIN_0_NO_INDENT, "MergeTable<" + dataType.Name + ">(" + mergeMode.ToString() + ")", recordCount);

            // The select method is resolved on the source database's type but invoked on
            // dstDatabase in REPLACE mode. Any missing method throws to the outer catch, which
            // abandons the table after logging.
            MethodInfo selectMethodInfo = srcDatabase.GetType().GetMethod(selectMethod);
            if (selectMethodInfo == null)
              throw new Exception(Translation.Msg(CLASS_NAME, "ErrUnknownSelectMethod", "Unknown 'select' method!"));

            MethodInfo findPKMethodInfo = dstDatabase.GetType().GetMethod(findPKMethod);
            if (findPKMethodInfo == null)
              throw new Exception(Translation.Msg(CLASS_NAME, "ErrUnknownFindPKMethod", "Unknown 'find primary key' method!"));

            MethodInfo findSKMethodInfo = dstDatabase.GetType().GetMethod(findSKMethod);
            if (findSKMethodInfo == null)
              throw new Exception(Translation.Msg(CLASS_NAME, "ErrUnknownFindSKMethod", "Unknown 'find secondary key' method!"));

            // Only the create method is looked up by parameter types, which picks the right
            // overload; the others are looked up by name alone.
            MethodInfo newMethodInfo = dstDatabase.GetType().GetMethod(newMethod, newParamTypes);
            if (newMethodInfo == null)
              throw new Exception(Translation.Msg(CLASS_NAME, "ErrUnknownNewMethod", "Unknown 'new' method!"));

            // Both argument arrays are reused for every row. The create arguments start as
            // Type.Missing, so reflection uses the declared defaults for parameters beyond
            // newParamFields.
            Object[] findSKParameter = new Object[findSKFields.Length];
            Object[] newParameter = new Object[newParamTypes.Length];
            for (Int32 i = 0; i < newParamTypes.Length; i++)
              newParameter[i] = Type.Missing;

            // Declared outside the loop, so they keep the previous row's values unless the Section
            // branch below reassigns them.
            Object upstreamNodeKey = null;
            Object downstreamNodeKey = null;
            // Reference fields are excluded from the bulk copy because they are resolved one by
            // one after CopyRow.
            String[] editingExcludeColumns = m_notExistingColumns.Concat(referenceFields).ToArray();

            while (dbReader.Read())
            {
              // The interval counter is a field, so the "!" progress marks continue their rhythm
              // across tables.
              if (m_progressIntervall >= AUTO_PROGRESS_INTERVALL)
              {
                ProgressNumber("!");
                m_progressIntervall = 0;
              }
              m_progressIntervall++;

              Boolean skip = false;

              Boolean isJobModuleOnly = false;
              if (jobMerge)
              {
                String jobType = dbReader.GetValue<String>(prefix + "Type");
                // A job of type "TVI" counts as module-only; with protectObjects such a job may
                // not take over a secondary-key match.
                isJobModuleOnly = jobType == "TVI";
              }

              // This read lies outside the per-row try, so a row without a readable primary key
              // ends the whole table through the outer catch.
              Guid objectPK = (Guid)dbReader.GetSpecial(prefix + "PK");
              // A non-null Deleted value marks a soft-deleted source row; such rows are neither
              // merged nor mapped.
              Object objectDeleted = dbReader.GetValue(prefix + "Deleted");
              Object objectTimeStamp = dbReader.GetValue(prefix + "TimeStamp");

              // For the four filterable tables, rows outside the selected sets get a non-null
              // marker, so they take the same skip path as deleted rows. Other tables pass
              // unfiltered.
              if (m_filterMergeEnabled && objectDeleted == null)
              // apply object filter
              {
                switch (tableName)
                {
                  case "NODE":
                    if (m_filteredNodes.Contains(objectPK))
                      break;
                    objectDeleted = "Do not merge";
                    break;

                  case "SECTION":
                    if (m_filteredSections.Contains(objectPK))
                      break;
                    objectDeleted = "Do not merge";
                    break;

                  case "NODINSP":
                    if (m_filteredNodInsps.Contains(objectPK))
                      break;
                    objectDeleted = "Do not merge";
                    break;

                  case "SECINSP":
                    if (m_filteredSecInsps.Contains(objectPK))
                      break;
                    objectDeleted = "Do not merge";
                    break;

                  default:
                    break;
                }
              }

              // Deleted and filtered rows fall through without a mapping, so child rows that
              // reference them are later skipped by the reference check.
              if (objectDeleted == null)
              // apply status filter
              {
                if (m_statusMergeEnabled && statusMode != STA_MODE_0_NONE)
                {
                  // level 1 status
                  if (m_mergeStatus == 1)
                  {
                    // A row is kept only if its parent key was recorded in m_pathList by an
                    // earlier call. For example, sections merged in STA_MODE_1 land in
                    // m_pathList[0], and STA_MODE_2 inspections whose INS_Section_FK is not there
                    // are skipped.
                    switch (statusMode)
                    {
                      case STA_MODE_2_INS_SECTION:
                        {
                          Guid sectionPK = (Guid)dbReader.GetSpecial("INS_Section_FK");
                          if (!m_pathList[0].Contains(sectionPK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_3_LIN_SECTION:
                      case STA_MODE_16_LIN_OBSCHILD:
                        {
                          Guid inspectionPK = (Guid)dbReader.GetSpecial("STA_Inspection_FK");
                          if (!m_pathList[1].Contains(inspectionPK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_4_OBS_SECTION:
                      case STA_MODE_17_OBS_OBSCHILD:
                        {
                          Guid inspectionPK = (Guid)dbReader.GetSpecial("OBS_Inspection_FK");
                          if (!m_pathList[1].Contains(inspectionPK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_5_OMM_SECTION:
                      case STA_MODE_18_OMM_OBSCHILD:
                        {
                          Guid obsCodePK = (Guid)dbReader.GetSpecial("OMM_Observation_FK");
                          if (!m_pathList[2].Contains(obsCodePK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_12_NOP_NODES:
                        {
                          Guid nodePK = (Guid)dbReader.GetSpecial("NOP_Node_FK");
                          if (!m_pathList[0].Contains(nodePK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_13_NOE_NODES:
                        {
                          Guid nodePK = (Guid)dbReader.GetSpecial("NOE_Node_FK");
                          if (!m_pathList[0].Contains(nodePK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_14_NOB_NODES:
                        {
                          Guid nodePK = (Guid)dbReader.GetSpecial("NOB_Node_FK");
                          if (!m_pathList[0].Contains(nodePK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_15_INS_OBSCHILD:
                        {
                          Guid nodePK = (Guid)dbReader.GetSpecial("INS_Node_FK");
                          if (!m_pathList[0].Contains(nodePK))
                            skip = true;
                        }
                        break;

                      default:
                        break;
                    }
                  }

                  // gaeb cost group status
                  if (m_gaebStatus == 1)
                  {
                    // Cost-group chain: rows of mode 21 fill m_pathList[0], mode 22 checks
                    // JV_Job_FK against it and fills [1], mode 23 checks POS_JobVariant_FK against
                    // [1] and fills [2], and mode 24 checks COST_JobPos_FK against [2].
                    switch (statusMode)
                    {
                      case STA_MODE_22_ALL_POSITIONS:
                        {
                          Guid jobPK = (Guid)dbReader.GetSpecial("JV_Job_FK");
                          if (!m_pathList[0].Contains(jobPK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_23_QUANTITY_ORDERL:
                        {
                          Guid jobPosPK = (Guid)dbReader.GetSpecial("POS_JobVariant_FK");
                          if (!m_pathList[1].Contains(jobPosPK))
                            skip = true;
                        }
                        break;

                      case STA_MODE_24_ORDER_POSITIONS:
                        {
                          Guid costPK = (Guid)dbReader.GetSpecial("COST_JobPos_FK");
                          if (!m_pathList[2].Contains(costPK))
                            skip = true;
                        }
                        break;

                      default:
                        break;
                    }
                  }
                }
                // A skipped row records no mapping, so its own children will be skipped in turn.
                if (skip)
                  continue;

                // we need to find up/downstream node if tables section
                if (m_useUpstreamDownstream && dataType == typeof(Section))
                {
                  // For sections matched by upstream and downstream nodes, the node keys are read
                  // from the source NODE table before the lookup further down.
                  GetFromSideTable(srcConnector, "NODE", prefix, dbReader.GetSpecial("OBJ_FromNode_REF"), "OBJ_Key", out upstreamNodeKey);
                  GetFromSideTable(srcConnector, "NODE", prefix, dbReader.GetSpecial("OBJ_ToNode_REF"), "OBJ_Key", out downstreamNodeKey);
                }

                // Reports insertCount, which counts only saved rows, against the full table count.
                if (m_dispIntervall >= AUTO_DISP_INTERVALL)
                {
                  ProgressMessage("Merging " + dataType.Name + "... " + insertCount.ToString() + " of " + recordCount.ToString(), Color.Black, FontStyle.Regular, BEGIN_0_NO_INDENT);
                  m_dispIntervall = 0;
                }
                m_dispIntervall++;

                // check all reference fields => is prerequisite depended
                foreach (String referenceField in referenceFields)
                {
                  // A reference must already be mapped: any non-null _FK value, or for types whose
                  // name ends in "X" any listed field, whose source key has no mapping causes the
                  // row to be skipped. Table-directory, type, work-group and work-process fields
                  // are exempt because they are not mapped keys.
                  if (referenceField.EndsWith("_FK") || dataType.Name.EndsWith("X"))
                  {
                    if (referenceField.EndsWith("_TableDir_REF") ||
                        referenceField.EndsWith("_Type") ||
                        referenceField.EndsWith("_WorkGroup_REF") ||
                        referenceField.EndsWith("_WorkProc_REF"))
                    {
                      //do nothing
                    }
                    else
                    {
                      Object oldPK = dbReader.GetSpecial(referenceField);
                      if (oldPK != null && GetMapped(oldPK) == null)
                      {
                        skip = true;
                        break;
                      }
                    }
                  }
                }
                if (skip)
                  continue;

                // replace objects where natural key is equal but primary key differs
                if (mergeMode == MODE_MERGE_04_REPLACE)
                {
                  // In REPLACE mode, all destination children of the mapped parent are deleted
                  // before the first source child of that parent is inserted.
                  // m_replacedForeignKeys ensures this happens once per parent. For example, the
                  // first observation of inspection X clears X's existing observations, and later
                  // observations of X only insert.
                  String condition = null;
                  if (dataType == typeof(SecObservation) ||
                      dataType == typeof(NodeObservation))
                  {
                    condition = "OBS_Inspection_FK";
                  }
                  else if (dataType == typeof(SecObsMM) ||
                           dataType == typeof(NodeObsMM))
                  {
                    condition = "OMM_Observation_FK";
                  }
                  else if (dataType == typeof(SecMesPoint) ||
                           dataType == typeof(NodeMesPoint))
                  {
                    condition = "MP_Measurement_FK";
                  }
                  else if (dataType == typeof(_Point))
                  {
                    condition = "POINT_GeoObject_FK";
                  }

                  if (!String.IsNullOrEmpty(condition))
                  {
                    Object mapped = GetMapped(dbReader.GetSpecial(condition));
                    if (mapped != null)
                    {
                      if (!m_replacedForeignKeys.Contains((Guid)mapped))
                      {
                        // The select method is called with a GUID-equality criteria string, and
                        // each returned item is wrapped into T through T's constructor before
                        // deletion.
                        var array = (Array)selectMethodInfo.Invoke(dstDatabase, new Object[] { ESQL.EqualGUID(condition) + " '" + mapped.ToString() + "'", null, 0, 0 });
                        foreach (var item in array)
                        {
                          dstDatabase.Delete((BaseObjects)Activator.CreateInstance(dataType, new Object[] { item }), 2, null);
                        }
                        // The deletion is committed at once, before any replacement rows are
                        // inserted.
                        dstDatabase.Commit(false, false);
                        m_replacedForeignKeys.Add((Guid)mapped);
                      }
                    }
                  }
                }

                // search for object
                try
                {
                  // Guid arguments for the secondary-key search are translated to destination
                  // keys, except integer-style table-directory, work-group and work-process
                  // references, which are passed through unchanged.
                  for (Int32 i = 0; i < findSKFields.Length; i++)
                  {
                    var dObject = dbReader.GetSpecial(findSKFields[i]);
                    if (dObject is Guid && !findSKFields[i].EndsWith("_TableDir_REF") && // we want to keep integer warefence but map all others as guid
                        !findSKFields[i].EndsWith("_WorkGroup_REF") &&
                        !findSKFields[i].EndsWith("_WorkProc_REF"))
                    {
                      dObject = GetMapped(dObject);
                    }
                    findSKParameter[i] = dObject;
                  }

                  // Create arguments get the same translation, except that only table-directory
                  // references are exempt here.
                  for (Int32 i = 0; i < newParamFields.Length; i++)
                  {
                    var dObject = dbReader.GetSpecial(newParamFields[i]);
                    if (dObject is Guid && !newParamFields[i].EndsWith("_TableDir_REF"))
                    {
                      dObject = GetMapped(dObject);
                    }
                    newParameter[i] = dObject;
                  }

                  // foundMode is 0 when nothing matched, 1 when the destination already holds the
                  // source primary key, and 2 when a secondary-key match was found. keepNewKey
                  // stops the new object from taking the source key.
                  Int32 foundMode = 0;
                  Boolean foundDeleted = false;
                  Boolean keepNewKey = false;

                  T destinationObject = default(T);
                  switch (mergeMode)
                  {
                    // IGNORE and REPLACE never look up existing objects; every row becomes a new
                    // object.
                    case MODE_MERGE_01_IGNORE: // 'Ignore'
                    case MODE_MERGE_04_REPLACE: // 'replace'
                      //do nothing
                      break;
                    default:
                      {
                        // objectFound is set along with the local so the error log can name the
                        // object being processed.
                        objectFound = destinationObject = (T)findPKMethodInfo.Invoke(dstDatabase, new Object[] { objectPK });
                        if (BaseObjects.IsFound(destinationObject))
                        {
                          foundMode = 1;
                          if (BaseObjects.IsDeleted(destinationObject))
                          {
                            foundDeleted = true;
                          }
                          // In quantity status 2, a position whose work group differs from the
                          // destination's is treated as a separate object. It is created new, and
                          // keepNewKey avoids reusing the primary key that the existing object
                          // already holds.
                          if (statusMode == STA_MODE_23_QUANTITY_ORDERL && m_gaebStatus == 2) // is same status
                          {
                            String destWorkGroup = CoreLib.ToString(destinationObject["POS_WorkGroup_REF"], -1);
                            String sourceWorkGroup = CoreLib.ToString(dbReader.GetValue("POS_WorkGroup_REF"), -1);
                            if (!String.IsNullOrEmpty(destWorkGroup) && !String.IsNullOrEmpty(sourceWorkGroup) && destWorkGroup != sourceWorkGroup)
                            {
                              foundMode = 0;
                              foundDeleted = false;
                              keepNewKey = true;
                            }
                          }
                        }

                        // ADD_NEW matches by primary key only; the other modes also try a
                        // secondary match when nothing, or only a deleted object, was found.
                        if (mergeMode != MODE_MERGE_02_ADD_NEW)
                        {
                          if (foundMode == 0 || foundDeleted)
                          {
                            T secondaryObject = default(T);

                            if (m_useUpstreamDownstream && dataType == typeof(Section))
                            {
                              // search the node
                              String sectionKey = dbReader.GetValue<String>("OBJ_Key");
                              String upstreamKey = upstreamNodeKey == null ? "" : upstreamNodeKey.ToString();
                              String downstreamKey = downstreamNodeKey == null ? "" : downstreamNodeKey.ToString();

                              // Sections are located by their key plus their upstream and
                              // downstream node keys, and then loaded by the primary key found.
                              Object objectSectionKey = FindUpDownStream(dstDatabase.Connector.Connector, sectionKey, upstreamKey, downstreamKey);
                              if (objectSectionKey != null)
                              {
                                secondaryObject = (T)findPKMethodInfo.Invoke(dstDatabase, new Object[] { objectSectionKey });
                              }
                            }
                            else if (tableName != "JOBPOS")
                            {
                              secondaryObject = (T)findSKMethodInfo.Invoke(dstDatabase, findSKParameter);
                            }

                            if (BaseObjects.IsFound(secondaryObject))
                            {
                              // The condition reduces to "not protecting, or not a module-only
                              // job". A protected module-only job ignores the secondary match and
                              // is created new instead.
                              if (!protectObjects || protectObjects && !isJobModuleOnly)
                              {
                                objectFound = destinationObject = secondaryObject;
                                foundMode = 2;
                                if (BaseObjects.IsDeleted(destinationObject))
                                {
                                  foundDeleted = true;
                                }
                              }
                            }
                          }
                        }

                        // if undelete is requested and if object is destructed UNDELETE
                        if (foundMode != 0 && BaseObjects.IsDeleted(destinationObject))
                        {
                          dstDatabase.UndoDelete(destinationObject);
                          if (jobMerge)
                          {
                            destinationObject["JOB_Key"] = dbReader.GetValue<String>("JOB_Key");
                            dstDatabase.Update(destinationObject);
                          }
                        }
                      }
                      break;
                  }

                  // A new object is created when nothing matched, for IGNORE and REPLACE, and for
                  // ADD_NEW unless the primary key already exists. REQUEST and COND_ADD otherwise
                  // update the matched object.
                  if (foundMode == 0 || mergeMode == MODE_MERGE_01_IGNORE || mergeMode == MODE_MERGE_04_REPLACE || mergeMode == MODE_MERGE_02_ADD_NEW && foundMode != 1)
                  {
                    objectFound = destinationObject = (T)newMethodInfo.Invoke(dstDatabase, newParameter);
                    // The new object takes the source primary key so that child rows keep
                    // resolving to it. In IGNORE mode, or when keepNewKey is set, it keeps
                    // whatever key the create method gave it.
                    if (foundMode != 1 && mergeMode != MODE_MERGE_01_IGNORE && !keepNewKey)
                    {
                      destinationObject.PrimaryKey = objectPK;
                    }
                  }
                  else if (foundMode != 0 && mergeMode == MODE_MERGE_05_COND_ADD)
                  {
                    // in this mode only update if old time stamp smaller than new
                    if (destinationObject.TimeStamp != null && objectTimeStamp != null)
                    {
                      if ((DateTime)objectTimeStamp < (DateTime)destinationObject.TimeStamp)
                      {
                        skip = true;
                      }
                    }
                  }

                  if (m_statusMergeEnabled && statusMode == STA_MODE_23_QUANTITY_ORDERL)
                  {
                    // The comparison is ordinal on strings, with a missing status read as "". "3"
                    // is greater than "2" and is skipped, while "10" sorts below "2" and is kept.
                    if (String.Compare((destinationObject[prefix + "GAEBSTATUS"])?.ToString() ?? "", "2", StringComparison.Ordinal) > 0)
                    {
                      skip = true;
                    }
                  }

                  // With protection, an existing object is never overwritten; only its mapping is
                  // recorded below.
                  if (protectObjects && foundMode != 0)
                  {
                    skip = true;
                  }

                  // Skipped rows still get a mapping when they matched by primary key, or by
                  // secondary key under protection. A secondary match skipped for another reason
                  // records none.
                  if (!skip)
                  {
                    // Copy all foreign columns to object
                    CopyRow(destinationObject, dbReader, prefix, columnDictionary, editingExcludeColumns);

                    // copy ref columns
                    if (jobMerge)
                    {
                      // Key clashes are checked case-insensitively against the keys loaded at the
                      // start and those of jobs merged so far. A clashing key gets the first 8
                      // characters of a new GUID appended.
                      Job job = destinationObject as Job;
                      if (JobsDuplicates.Contains<String>(job.Data.JOB_Key, StringComparer.OrdinalIgnoreCase))
                      {
                        job.Data.JOB_Key = job.Data.JOB_Key + Guid.NewGuid().ToString().Substring(0, 8);
                      }
                      else
                      {
                        JobsDuplicates.Add(job.Data.JOB_Key);
                      }
                    }

                    foreach (String referenceField in referenceFields)
                    {
                      // These fields are left untouched by the assignments below; several of them
                      // are recorded in the linked collections after saving.
                      if (referenceField == "OBJ_Node_REF" || referenceField == "DOC_Record_REF" ||
                          referenceField == "GEA_ReviewedBy" ||
                          referenceField == "POS_JobPos_REF" || referenceField == "POS_InvPos_REF" ||
                          referenceField == "OBJ_ProjDir_REF" || referenceField == "OP_Operator_REF" ||
                          referenceField == "OBJ_Section_REF" || referenceField == "P_Participant_REF" ||
                          referenceField == "EQ_Equipment_REF" || referenceField == "GEA_ReviewedDate" ||
                          referenceField == "GO_Record_REF" ||
                          referenceField == "GEA_DispatchComments" || referenceField == "GEA_ApprovedStatus")
                      {
                        continue;
                      }

                      switch (referenceField)
                      {
                        // Project foreign keys always point to the destination project, whatever
                        // project the source row belonged to.
                        case "H_Project_FK":
                        case "PPX_Project_FK":
                        case "OBJ_Project_FK":
                          {
                            destinationObject[referenceField] = m_dstProject.PrimaryKey;
                          }
                          break;

                        case "H_Contact_REF":
                          destinationObject[referenceField] = null;
                          break;

                        case "JOB_IsDefault":
                          // The default flag survives only when m_keepDefaultJob is set and the
                          // source value is true; NULL counts as false.
                          destinationObject[referenceField] = (m_keepDefaultJob && (dbReader.GetValue(referenceField) as Boolean?).GetValueOrDefault());
                          break;

                        case "PPX_Type":
                        case "JPX_Type":
                        case "OPX_Type":
                        case "TAPX_Type":
                          // Type discriminators are copied as raw source values without key
                          // translation.
                          destinationObject[referenceField] = dbReader.GetValue(referenceField);
                          break;

                        case "POS_Zone_REF":
                        case "JI_Clerk_REF":
                        case "POS_Object_REF":
                        case "POS_Defect_REF":
                        case "POS_Camera_REF":
                        case "JI_CopyTo1_REF":
                        case "JI_CopyTo2_REF":
                        case "POS_CostPos_REF":
                        case "POS_Present_REF":
                        case "JGPX_WorkProc_REF":
                        case "POS_WorkGroup_REF":
                        case "POS_Equipment_REF":
                        case "POS_Operator_REF":
                        case "JI_InvoiceTo_REF":
                        case "POS_SingleMethod_REF":
                        case "JGPX_WorkGroup_REF":
                        case "POS_Inspection_REF":
                        case "POS_MethodGroup_REF":
                          // These references are copied with their raw source values and are not
                          // translated through the key mapping.
                          destinationObject[referenceField] = dbReader.GetSpecial(referenceField);
                          break;

                        case "NOE_Section_REF":
                          Object osecPK = dbReader.GetSpecial(referenceField);
                          if (osecPK != null)
                          {
                            // The section reference is not assigned; it is stored against the
                            // destination key instead, because the referenced section may not be
                            // mapped yet.
                            m_entrySectionRef.Add(destinationObject.PrimaryKey, (Guid)osecPK);
                          }
                          break;

                        default:
                          // Any other reference is translated from its source key to the mapped
                          // destination key.
                          destinationObject[referenceField] = GetMapped(dbReader.GetSpecial(referenceField));
                          break;
                      }
                    }

                    // AutoIncrement numbers only new objects. KeepSource copies the source
                    // SortOrder, passing SORT_0_DEFAULT as the fallback to the conversion. All
                    // other cases leave sort order to the object's own handling.
                    if (!destinationObject.Found && sortOrderSetMode == SortOrderSetMode.AutoIncrement)
                    {
                      destinationObject.BypassSortOrder = true;
                      destinationObject.SortOrder = iSortOrder++;
                    }
                    else
                    {
                      if (sortOrderSetMode == SortOrderSetMode.KeepSource)
                      {
                        destinationObject.BypassSortOrder = true;

                        Object objectSortOrder = dbReader.GetValue(prefix + "SortOrder");
                        if (objectSortOrder != null)
                        {
                          destinationObject.SortOrder = CoreLib.ToInt(objectSortOrder, SORT_0_DEFAULT);
                        }
                      }
                      else
                      {
                        destinationObject.BypassSortOrder = false;
                      }
                    }

                    // Restored or deleted objects are saved without validation.
                    if (destinationObject.Deleted != null)
                      destinationObject.BypassValidation = true;

                    // UPDATE
                    if (destinationObject.Found)
                    {
                      dstDatabase.Update(destinationObject);
                    }
                    // INSERT
                    else
                    {
                      dstDatabase.Insert(destinationObject);
                    }

                    // Self-references of participants are recorded against the destination key
                    // rather than assigned, because the referenced row may not have been merged
                    // yet.
                    if (dataType == typeof(Participant))
                    {
                      CreateHistory(destinationObject);
                      if (dbReader.GetSpecial("P_Participant_REF") != null)
                      {
                        m_linkedParticipants.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("P_Participant_REF"));
                      }
                      if (dbReader.GetSpecial("P_Responsible1_REF") != null || dbReader.GetSpecial("P_Responsible2_REF") != null)
                      {
                        m_linkedResponsibles.Add(destinationObject.PrimaryKey);
                      }
                    }

                    if (dataType == typeof(_Operator))
                    {
                      if (dbReader.GetSpecial("OP_Operator_REF") != null)
                      {
                        m_linkedOperators.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("OP_Operator_REF"));
                      }
                    }

                    if (dataType == typeof(Equipment))
                    {
                      if (dbReader.GetSpecial("EQ_Equipment_REF") != null)
                      {
                        m_linkedEquipment.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("EQ_Equipment_REF"));
                      }
                    }

                    if (dataType == typeof(Docu))
                    {
                      if (dbReader.GetSpecial("DOC_Record_REF") != null)
                      {
                        m_linkedDocuments.Add(destinationObject.PrimaryKey);
                      }

                      // The document's file is copied from the source document folder to the same
                      // relative name in the destination folder.
                      String fileName = ((destinationObject["DOC_FileName"])?.ToString() ?? "");
                      if (!String.IsNullOrEmpty(fileName))
                      {
                        MergeFile(Path.Combine(_srcDocuPath, fileName), Path.Combine(_dstDocuPath, fileName));
                      }

                      // With m_includeAllDocuments, the whole source document tree is copied for
                      // every document row, recreating subfolders. The Substring strips the source
                      // root and its separator.
                      if (m_includeAllDocuments)
                      {
                        foreach (String file in Directory.EnumerateFiles(_srcDocuPath, "*", SearchOption.AllDirectories))
                        {
                          String path = file.Substring(_srcDocuPath.Length + 1);
                          String directory = Path.GetDirectoryName(path);
                          if (!String.IsNullOrEmpty(directory))
                          {
                            Directory.CreateDirectory(String.Format("{0}{1}{2}", _dstDocuPath, Path.DirectorySeparatorChar, directory));
                          }
                          FastFileAction.Copy(file, Path.Combine(_dstDocuPath, path), false);
                        }
                      }

                    }

                    if (dataType == typeof(GeoObject))
                    {
                      if (dbReader.GetSpecial("GO_Record_REF") != null)
                      {
                        m_linkedGeoObjects.Add(destinationObject.PrimaryKey);
                      }
                    }

                    if (dataType == typeof(Node))
                    {
                      CreateHistory(destinationObject);
                      if (dbReader.GetSpecial("OBJ_Node_REF") != null)
                      {
                        m_linkedNodes.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("OBJ_Node_REF"));
                      }
                    }

                    if (dataType == typeof(Section))
                    {
                      CreateHistory(destinationObject);
                      if (dbReader.GetSpecial("OBJ_Section_REF") != null)
                      {
                        m_linkedSections.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("OBJ_Section_REF"));
                      }
                    }

                    if (dataType == typeof(SecObsMM) || dataType == typeof(NodeObsMM) || dataType == typeof(JobPosMM))
                    {
                      // Media rows of the three observation and job media types also carry their
                      // file across, using path, name and type read from the merged object.
                      MergeMediaFile((destinationObject["OMM_FilePath"])?.ToString() ?? "", (destinationObject["OMM_FileName"])?.ToString() ?? "", (destinationObject["OMM_Type"])?.ToString() ?? "");
                    }

                    if (dataType == typeof(JobPos))
                    {
                      if (dbReader.GetSpecial("POS_JobPos_REF") != null)
                      {
                        m_linkedJobPositions.Add(destinationObject.PrimaryKey, (Guid)dbReader.GetSpecial("POS_JobPos_REF"));
                      }
                    }

                    // Records source key to destination key; this is what GetMapped returns for
                    // later reference fields and for later tables.
                    SetMapped(objectPK, destinationObject.PrimaryKey);

                    // Merged keys are added to the path lists that later status modes check. Index
                    // 0 holds the first level, 1 the second and 2 the third of each chain.
                    if (m_statusMergeEnabled && statusMode != STA_MODE_0_NONE)
                    {
                      if (m_mergeStatus == 1)
                      {
                        switch (statusMode)
                        {
                          case STA_MODE_1_INS_NODSEC:
                          case STA_MODE_11_INS_NODES:
                            m_pathList[0].Add(objectPK);
                            break;

                          case STA_MODE_2_INS_SECTION:
                          case STA_MODE_15_INS_OBSCHILD:
                            m_pathList[1].Add(objectPK);
                            break;

                          case STA_MODE_4_OBS_SECTION:
                          case STA_MODE_17_OBS_OBSCHILD:
                            m_pathList[2].Add(objectPK);
                            break;

                          default:
                            break;
                        }
                      }

                      if (m_gaebStatus >= 1)
                      {
                        switch (statusMode)
                        {
                          case STA_MODE_21_JOB_VARIANT:
                            m_pathList[0].Add(objectPK);
                            break;

                          case STA_MODE_22_ALL_POSITIONS:
                            m_pathList[1].Add(objectPK);
                            break;

                          case STA_MODE_23_QUANTITY_ORDERL:
                            m_pathList[2].Add(objectPK);
                            break;

                          default:
                            break;
                        }
                      }
                    }

                    if (m_simulationMode == false)
                    {
                      // Commits after every AUTO_COMMIT_INTERVALL + 1 saved rows, e.g. the 101st
                      // for an interval of 100. A failed commit is rolled back and thrown into the
                      // per-row catch, so it counts as one row error and the loop continues.
                      if (++commitCount > AUTO_COMMIT_INTERVALL)
                      {
                        commitCount = 0;

                        dstDatabase.Commit(false, false);
                        if (dstDatabase.CurrentState.Executed == false)
                        {
                          dstDatabase.Rollback(null);
                          throw new Exception(COMMIT_FAILS_TEXT);
                        }

                        // Rollback follows a successful commit as well, the same
                        // commit-then-rollback sequence used at the end of the method.
                        dstDatabase.Rollback(null);
                      }
                    }

                    insertCount++;
                    m_totalCount++;
                  }
                  else if (foundMode == 2 && protectObjects)
                  {
                    SetMapped(objectPK, destinationObject.PrimaryKey);
                  }
                  else if (foundMode == 1)
                  {
                    SetMapped(objectPK, objectPK);
                  }
                }
                catch (Exception e)
                {
                  // Failures of a single row are logged with the destination state and counted,
                  // and the loop moves on to the next row.
                  WriteErrorText("MergeTable(" + mergeMode.ToString() + ")", objectFound, dstDatabase.CurrentState, e, dstDatabase);
                  errorCount++;
                }
              }
            }
            ProgressMessage(" ...Done with " + errorCount.ToString() + " Errors\n", Color.Black, FontStyle.Regular, BEGIN_0_NO_INDENT);
          }
          else
          {
            WriteErrorText("MergeTable(" + mergeMode.ToString() + ")", mappingException);
            errorCount++;
          }
        }
        // The final commit runs even when no reader was created. Its failure is logged and counted
        // rather than thrown, so End still reports the totals.
        if (m_simulationMode == false)
        {
          dstDatabase.Commit(false, false);
          if (dstDatabase.CurrentState.Executed == false)
          {
            WriteErrorText("MergeTable(" + mergeMode.ToString() + ")", objectFound, dstDatabase.CurrentState, null, dstDatabase);
            errorCount++;
          }
          dstDatabase.Rollback(null);
        }
        End(BEGIN_0_NO_INDENT, "MergeTable<" + dataType.Name + ">(" + mergeMode.ToString() + ")", insertCount, errorCount);
      }
      catch (Exception e)
      {
        // An exception outside the per-row try ends the table here, so End is not logged for it.
        WriteErrorText("MergeTable(" + mergeMode.ToString() + ")", e);
      }
      finally
      {
        // Only the source reader and connector are owned by this method; the destination database
        // stays open for the caller.
        if (dbReader != null)
        {
          dbReader.Dispose();
        }
        if (srcConnector != null)
        {
          srcConnector.Dispose();
        }
      }
    }
    #endregion
  }
}
