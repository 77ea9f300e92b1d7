/*
 * Merges the rows of one embedded project database into another through Entity Framework object
 * contexts. Load opens both databases and reads the source rows into lookups, keyed by primary key
 * or by parent foreign key. It reads summaries of the destination rows into dictionaries keyed by
 * primary key. Tech assets and jobs are then matched to destination rows by primary key or by a
 * secondary key, and each match is recorded in a source-to-destination key mapping. The node and
 * section trees are given fresh Guids wherever the destination already holds their key, and their
 * foreign keys are rewritten through the mappings. Finally the objects are added
 * parent-before-child and saved in batches, so the steps must run in the order Load calls them.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using TORLATIX.Data;
using TORLATIX.ValvaRia.Data.EF;
using TORLATIX.ValvaRia.Database;
using System.Data.Entity.Core;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace TORLATIX.ValvaRia.Merger
{
    /// <summary>
    /// Holds all state for one merge run. The lookups, strategy dictionaries and mappings are null
    /// until Load fills them, so every other private method relies on Load having reached its step
    /// first.
    /// </summary>
    public class NewMerger
    {
        #region Source project data

        PROJECT m_srcProject;

        /// <summary>
        /// Source tech assets keyed by their own TEA_PK, so each group holds exactly one row. The
        /// value type is EntityObject, so different entity types can share one field type and be
        /// handed to AddOnlyObjects.
        /// </summary>
        ILookup<Guid, EntityObject> m_allTechAssets = null;
        ILookup<Guid, EntityObject> m_allJobs = null;

        /// <summary>
        /// Nodes are keyed by OBJ_PK. Every child lookup below is keyed by its parent's key, so for
        /// example m_allNodBldgs[nodePK] yields that node's buildings. Indexing a key that has no
        /// rows yields an empty sequence, so a parent without children is simply skipped.
        /// </summary>
        ILookup<Guid, EntityObject> m_allNodes = null;
        ILookup<Guid, EntityObject> m_allNodBldgs = null;
        ILookup<Guid, EntityObject> m_allNodParts = null;
        ILookup<Guid, EntityObject> m_allNodEntries = null;
        /// <summary>
        /// Inspection children (observations, statuses, measurements) are keyed by the inspection's
        /// INS_PK. Observation measurements are keyed by the observation's OBS_PK.
        /// </summary>
        ILookup<Guid, EntityObject> m_allNodInsps = null;
        ILookup<Guid, EntityObject> m_allNodObss = null;
        ILookup<Guid, EntityObject> m_allNodMMs = null;
        ILookup<Guid, EntityObject> m_allNodStats = null;
        ILookup<Guid, EntityObject> m_allNodMess = null;
        ILookup<Guid, EntityObject> m_allNodMPs = null;
        /// <summary>
        /// The section tree uses the same layout: sections by OBJ_PK, inspections by section, and
        /// observations, statuses and measurements by inspection.
        /// </summary>
        ILookup<Guid, EntityObject> m_allSections = null;
        ILookup<Guid, EntityObject> m_allSecInsps = null;
        ILookup<Guid, EntityObject> m_allSecObss = null;
        ILookup<Guid, EntityObject> m_allSecMMs = null;
        ILookup<Guid, EntityObject> m_allSecStats = null;
        ILookup<Guid, EntityObject> m_allSecMess = null;
        ILookup<Guid, EntityObject> m_allSecMPs = null;

        #endregion
        #region Destination project data

        /// <summary>
        /// Its PRJ_PK is written into every node and section taken from the source, so they belong
        /// to the destination project.
        /// </summary>
        PROJECT m_dstProject;

        /// <summary>
        /// Summaries of destination rows keyed by destination primary key. ContainsKey tells
        /// whether a source row's key already exists there. A search on SecondaryKey finds the same
        /// logical row under a different key.
        /// </summary>
        Dictionary<Guid, StrategyFields> m_teaStrategy = null;
        Dictionary<Guid, StrategyFields> m_jobStrategy = null;
        Dictionary<Guid, StrategyFields> m_nodStrategy = null;
        /// <summary>
        /// Built from destination node and section measurements. Their SecondaryKey is the
        /// upper-cased text of the measurement's inspection foreign key, which is how a source
        /// measurement is matched by inspection.
        /// </summary>
        Dictionary<Guid, StrategyFields> m_nmpStrategy = null;
        Dictionary<Guid, StrategyFields> m_secStrategy = null;
        Dictionary<Guid, StrategyFields> m_smpStrategy = null;


        #endregion

        #region PK mapping

        /// <summary>
        /// Source primary key mapped to the key the row has in the destination. The two are equal
        /// when the row keeps its key, and differ when it is matched by secondary key or given a
        /// new Guid.
        /// </summary>
        Dictionary<Guid, Guid> m_teaMapping = null;
        Dictionary<Guid, Guid> m_jobMapping = null;

        /// <summary>
        /// nod maps node keys; noi maps node inspection keys.
        /// </summary>
        Dictionary<Guid, Guid> m_nodMapping = null;
        Dictionary<Guid, Guid> m_noiMapping = null;

        /// <summary>
        /// sec maps section keys. sei maps section inspection keys, which UpdateSecMesObjects reads
        /// to re-point measurements.
        /// </summary>
        Dictionary<Guid, Guid> m_secMapping = null;
        Dictionary<Guid, Guid> m_seiMapping = null;

        #endregion

        private const bool SINGLE_DETACH = false;

        public NewMerger()
        {

        }

        /// <summary>
        /// Runs the whole merge in a fixed order: load source data, load destination summaries, map
        /// tech assets and jobs, re-key the trees, add them, then copy section measurements. Each
        /// later step reads mappings that an earlier one fills.
        /// </summary>
        public void Load()
        {
            string srcFile = "Sampletown_2012_Komplett.sdf";
            string dstFile = "Test.sdf";

            DataConnector srcCon = new DataConnector(TORLATIX.Data.DatabaseType.Embedded, "C:\\ValvaRia_Projects\\Sampletown_June_2017\\DB", srcFile);
            srcCon = new DataConnector(srcCon, "WCUSER");
            UserDatabase srcDb = new UserDatabase(srcCon);

            DataConnector dstCon = new DataConnector(TORLATIX.Data.DatabaseType.Embedded, "C:\\ValvaRia_Projects\\2013_12_09 Northvale Dag Karta 3\\DB", dstFile);
            dstCon = new DataConnector(dstCon, "WCUSER");
            UserDatabase dstDb = new UserDatabase(dstCon);

            DateTime startTime = DateTime.Now;

            #region load project data
            // The project row of each database. Only the destination project's key is used when
            // re-parenting nodes and sections.
            m_srcProject = srcDb.FirstProject().Data;
            m_dstProject = dstDb.FirstProject().Data;
            #endregion

            #region load source database tech asset

            m_allTechAssets = srcDb.TECHASSTS().ToLookup(r => r.TEA_PK, r => (EntityObject)r);

            #endregion

            #region load source database jobs

            m_allJobs = srcDb.JOBS().ToLookup(r => r.JOB_PK, r => (EntityObject)r);

            #endregion

            #region load source database nodes
            // The source trees must be loaded before CloneNodeTree and CloneSectionTree, which
            // walk these lookups.
            LoadNodeTree(srcDb);
            #endregion
            #region load source database sections
            LoadSectionTree(srcDb);

            #endregion

            #region load destination database tech assets
            // Destination summaries must exist before the update and clone steps, which test
            // source keys against them.
            LoadTechAssetStrategy(dstDb);
            #endregion
            #region load destination database jobs
            LoadJobStrategy(dstDb);
            #endregion
            #region load destination database nodes

            LoadNodeStrategy(dstDb);
            LoadNodeMesStrategy(dstDb);
            #endregion
            #region load destination database sections

            LoadSectionStrategy(dstDb);
            LoadSectionMesStrategy(dstDb);
            #endregion

            // init PK mapping
            m_teaMapping = new Dictionary<Guid, Guid>();
            m_jobMapping = new Dictionary<Guid, Guid>();
            m_nodMapping = new Dictionary<Guid, Guid>();
            m_noiMapping = new Dictionary<Guid, Guid>();
            m_secMapping = new Dictionary<Guid, Guid>();
            m_seiMapping = new Dictionary<Guid, Guid>();

            // Tech assets and jobs are mapped first, because the tree cloning translates
            // OBJ_TechAsst_FK and INS_Job_FK through m_teaMapping and m_jobMapping. A key with no
            // entry there becomes null.
            UpdateTechAsset(srcDb, dstDb);
            UpdateJobs(srcDb, dstDb);


            // Nodes are cloned before sections because a section's from-node and to-node
            // references are translated through m_nodMapping, which CloneNodeTree fills.
            CloneNodeTree(srcDb);
            CloneSectionTree(srcDb);

            // Parents are added before their children (node, its buildings, parts and entries,
            // inspection, observation, measurement, status) so that each batch save finds the
            // rows its foreign keys point to.
            AddOnlyObjects(dstDb, m_allNodes);
            AddOnlyObjects(dstDb, m_allNodBldgs);
            AddOnlyObjects(dstDb, m_allNodParts);
            AddOnlyObjects(dstDb, m_allNodEntries);
            AddOnlyObjects(dstDb, m_allNodInsps);
            AddOnlyObjects(dstDb, m_allNodObss);
            AddOnlyObjects(dstDb, m_allNodMMs);
            AddOnlyObjects(dstDb, m_allNodStats);
            AddOnlyObjects(dstDb, m_allSections);
            AddOnlyObjects(dstDb, m_allSecInsps);
            AddOnlyObjects(dstDb, m_allSecObss);
            AddOnlyObjects(dstDb, m_allSecMMs);
            AddOnlyObjects(dstDb, m_allSecStats);

            // Runs last because it translates measurement inspection keys through m_seiMapping,
            // which is complete only after CloneSectionTree.
            UpdateSecMesObjects(srcDb, dstDb);

            TimeSpan dt = DateTime.Now - startTime;
        }

        public void SaveNodeTree()
        {

        }

        /// <summary>
        /// Adds every object of a lookup that is still detached to the destination context, under
        /// the entity set named by its EntityKey, and saves in batches. The test i++ &gt; 1000
        /// compares the value before the increment, so the first save happens on the 1002nd add.
        /// The counter then resets to 0 and the cycle repeats. The final SaveChanges writes the
        /// remainder, for example 500 rows after one batch of 1002.
        /// </summary>
        private void AddOnlyObjects(UserDatabase dstDb, ILookup<Guid, EntityObject> objects)
        {
            int i = 0;
            foreach (IGrouping<Guid, EntityObject> lot in objects)
            {
                // Rows read with NoTracking are detached. An object that is already attached to a
                // context is skipped rather than added a second time.
                foreach (EntityObject obj in lot.Where(r => r.EntityState == System.Data.Entity.EntityState.Detached))
                {
                    dstDb.Entity.AddObject(obj.EntityKey.EntitySetName, obj);
                    if (i++ > 1000)
                    {
                        dstDb.Entity.SaveChanges();
                        i = 0;
                    }
                }
            }
            dstDb.Entity.SaveChanges();
        }
        /// <summary>
        /// Takes each source tech asset one of three ways, and records in m_teaMapping where it
        /// ends up. If its key already exists in the destination, its values overwrite that row. If
        /// its TEA_ObjectKey matches a destination row's secondary key, the source row takes that
        /// row's key and then overwrites it. Otherwise it is added as a new row under its own key.
        /// </summary>
        private void UpdateTechAsset(UserDatabase srcDb, UserDatabase dstDb)
        {
            foreach (IGrouping<Guid, EntityObject> lot in m_allTechAssets)
            {
                foreach (TECHASST obj in lot)
                {
                    // GetObjectByKey loads the destination row into the context first.
                    // ApplyCurrentValues only copies values onto an entry that the context already
                    // tracks under the same key.
                    if (m_teaStrategy.ContainsKey(obj.TEA_PK))
                    {
                        EntityKey key = CreateKey("TECHASST", "TEA_PK", obj.TEA_PK);
                        object origObject = dstDb.Entity.GetObjectByKey(key);
                        dstDb.Entity.ApplyCurrentValues<TECHASST>("TECHASST", obj);

                        m_teaMapping.Add(obj.TEA_PK, obj.TEA_PK);
                    }
                    else
                    {
                        // No primary-key match: falls back to the object key as a secondary key.
                        // When a match is found, the source key is mapped to the key of the
                        // matched target row, and the source row takes that key so that
                        // ApplyCurrentValues finds the tracked row.
                        KeyValuePair<Guid, StrategyFields> fields = m_teaStrategy.Find(r => r.Value.SecondaryKey == obj.TEA_ObjectKey);
                        // The code treats a result whose key is Guid.Empty as "no destination row
                        // shares this object key".
                        if (fields.Key != Guid.Empty)
                        {
                            EntityKey key = CreateKey("TECHASST", "TEA_PK", fields.Key);
                            object origObject = dstDb.Entity.GetObjectByKey(key);

                            // The mapping keeps the source key (for example S) pointing to the
                            // matched destination key D before obj.TEA_PK is overwritten with D.
                            // Nodes and sections that referenced S then receive D.
                            m_teaMapping.Add(obj.TEA_PK, fields.Key);
                            obj.TEA_PK = fields.Key;
                            obj.EntityKey = key;
                            dstDb.Entity.ApplyCurrentValues<TECHASST>("TECHASST", obj);
                        }
                        else
                        {
                            // Unmatched rows are inserted under their source key, so the mapping
                            // is the identity for them.
                            Detach(srcDb, obj);
                            dstDb.Entity.AddObject("TECHASST", obj);
                            m_teaMapping.Add(obj.TEA_PK, obj.TEA_PK);
                        }
                    }

                }
            }
            // One save covers all tech asset updates and inserts.
            dstDb.Entity.SaveChanges();
        }

        /// <summary>
        /// Same three-way handling as UpdateTechAsset, applied to jobs, with JOB_Key as the
        /// secondary key. The result fills m_jobMapping, which the inspection cloning reads.
        /// </summary>
        private void UpdateJobs(UserDatabase srcDb, UserDatabase dstDb)
        {
            foreach (IGrouping<Guid, EntityObject> lot in m_allJobs)
            {
                foreach (JOB obj in lot)
                {
                    if (m_jobStrategy.ContainsKey(obj.JOB_PK))
                    {
                        EntityKey key = CreateKey("JOB", "JOB_PK", obj.JOB_PK);
                        object origObject = dstDb.Entity.GetObjectByKey(key);
                        dstDb.Entity.ApplyCurrentValues<JOB>("JOB", obj);

                        m_jobMapping.Add(obj.JOB_PK, obj.JOB_PK);
                    }
                    else
                    {
                        // Finds the destination job whose JOB_Key equals this job's JOB_Key.
                        KeyValuePair<Guid, StrategyFields> fields = m_jobStrategy.Find(r => r.Value.SecondaryKey == obj.JOB_Key);
                        if (fields.Key != Guid.Empty)
                        {
                            EntityKey key = CreateKey("JOB", "JOB_PK", fields.Key);
                            object origObject = dstDb.Entity.GetObjectByKey(key);

                            m_jobMapping.Add(obj.JOB_PK, fields.Key);
                            obj.JOB_PK = fields.Key;
                            obj.EntityKey = key;
                            dstDb.Entity.ApplyCurrentValues<JOB>("JOB", obj);
                        }
                        else
                        {
                            Detach(srcDb, obj);
                            dstDb.Entity.AddObject("JOB", obj);
                            m_jobMapping.Add(obj.JOB_PK, obj.JOB_PK);
                        }
                    }

                }
            }
            dstDb.Entity.SaveChanges();
        }

        /// <summary>
        /// Copies a source section measurement only if its key is absent from the destination and
        /// no destination measurement refers to the same inspection. For each measurement copied,
        /// it also copies that measurement's non-deleted measurement points from the source
        /// database.
        /// </summary>
        private void UpdateSecMesObjects(UserDatabase srcDb, UserDatabase dstDb)
        {
            foreach (IGrouping<Guid, EntityObject> lot in m_allSecMess)
            {
                foreach (SECMES obj in lot)
                {
                    if (!m_smpStrategy.ContainsKey(obj.MES_PK))
                    {
                        // Every row here has a non-null inspection key, because LoadSectionTree
                        // built this lookup's keys with the same .Value call.
                        Guid origInsp = obj.MES_Inspection_FK.Value;
                        // Both sides are compared as upper-cased Guid text. For example, the
                        // source key formatted in lower case still equals the destination's
                        // upper-cased string. The comparison uses the source inspection key before
                        // it is mapped.
                        KeyValuePair<Guid, StrategyFields> fields = m_smpStrategy.Find(r => r.Value.SecondaryKey == origInsp.ToString().ToUpper());
                        if (fields.Key == Guid.Empty)
                        {
                            Detach(srcDb, obj);
                            // Re-points the measurement to the section inspection as it now exists
                            // in the destination. An inspection that is not in m_seiMapping gives
                            // null.
                            obj.MES_Inspection_FK = GetMapped(m_seiMapping, obj.MES_Inspection_FK);
                            obj.MES_Job_FK = GetMapped(m_jobMapping, obj.MES_Job_FK);
                            dstDb.Entity.AddObject("SECMES", obj);

                            // Points are read without tracking, like the tree rows, so they can be
                            // added to the destination context. The query runs once per copied
                            // measurement, when the foreach enumerates it.
                            srcDb.Entity.SECMP.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
                            IQueryable<SECMP> mps = srcDb.Entity.SECMP.Where(r => r.MP_Measurement_FK == obj.MES_PK && r.MP_Deleted == null);

                            if (mps != null)
                            {
                                foreach (SECMP mp in mps)
                                {
                                    Detach(srcDb, mp);
                                    dstDb.Entity.AddObject("SECMP", mp);
                                }
                            }
                        }
                    }
                }
            }

            dstDb.Entity.SaveChanges();
        }


        /// <summary>
        /// Walks every source node. When the destination already has the node's key, the node gets
        /// a new Guid and a matching EntityKey, so it is inserted as a copy rather than clashing
        /// with that row. The same decision then runs down its buildings, parts, entries and
        /// inspection subtree.
        /// </summary>
        private void CloneNodeTree(UserDatabase srcDb)
        {
            foreach (IGrouping<Guid, EntityObject> lot in m_allNodes)
            {
                foreach (NODE node in lot)
                {
                    Detach(srcDb, node);

                    // The original key is kept because the child lookups are keyed by source keys,
                    // while newPK is what the children's foreign keys must point to.
                    Guid origPK = node.OBJ_PK;
                    Guid newPK = node.OBJ_PK;

                    bool cloned = m_nodStrategy.ContainsKey(origPK);
                    if (cloned)
                    {
                        newPK = Guid.NewGuid();
                        node.OBJ_PK = newPK;
                        node.EntityKey = CreateKey("NODE", "OBJ_PK", newPK);
                    }

                    CloneNodBldgs(srcDb, origPK, newPK, cloned);
                    CloneNodParts(srcDb, origPK, newPK, cloned);
                    CloneNodEntries(srcDb, origPK, newPK, cloned);
                    CloneNodInsps(srcDb, origPK, newPK, cloned);

                    // Every node is moved into the destination project. Its tech asset key is
                    // translated through m_teaMapping, and an unmapped key is cleared to null.
                    node.OBJ_Project_FK = m_dstProject.PRJ_PK;
                    node.OBJ_TechAsst_FK = GetMapped(m_teaMapping, node.OBJ_TechAsst_FK);

                    // Dictionary.Add throws on a duplicate key, so each source node key can be
                    // recorded only once per run.
                    m_nodMapping.Add(origPK, newPK);
                }
            }
        }

        /// <summary>
        /// When cloned, each building gets a fresh key and points to the node's new key. Otherwise
        /// its key and foreign key already match the unchanged node.
        /// </summary>
        private void CloneNodBldgs(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODBLDG curObj in m_allNodBldgs[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.NOB_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.NOB_PK = newPK;
                    curObj.NOB_Node_FK = newFK;
                    curObj.EntityKey = CreateKey("NODBLDG", "NOB_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Same re-keying as CloneNodBldgs, applied to node parts.
        /// </summary>
        private void CloneNodParts(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODPART curObj in m_allNodParts[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.NOP_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.NOP_PK = newPK;
                    curObj.NOP_Node_FK = newFK;
                    curObj.EntityKey = CreateKey("NODPART", "NOP_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Same re-keying as CloneNodBldgs, applied to node entries.
        /// </summary>
        private void CloneNodEntries(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODENTRY curObj in m_allNodEntries[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.NOE_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.NOE_PK = newPK;
                    curObj.NOE_Node_FK = newFK;
                    curObj.EntityKey = CreateKey("NODENTRY", "NOE_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Re-keys the inspections of one node and then recurses into their observations and
        /// statuses. Each inspection's job key is translated through m_jobMapping, and its
        /// old-to-new key pair is recorded in m_noiMapping.
        /// </summary>
        private void CloneNodInsps(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODINSP curObj in m_allNodInsps[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.INS_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.INS_PK = newPK;
                    curObj.INS_Node_FK = newFK;
                    curObj.EntityKey = CreateKey("NODINSP", "INS_PK", newPK);
                }

                // origPK is passed because observations and statuses are stored under the source
                // inspection key. newPK becomes their new foreign key.
                CloneNodObss(srcDb, origPK, newPK, cloned);
                CloneNodStats(srcDb, origPK, newPK, cloned);

                curObj.INS_Job_FK = GetMapped(m_jobMapping, curObj.INS_Job_FK);

                m_noiMapping.Add(origPK, newPK);
            }
        }

        /// <summary>
        /// Re-keys observations of one inspection, then passes each observation's old and new key
        /// to its measurements.
        /// </summary>
        private void CloneNodObss(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODOBS curObj in m_allNodObss[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.OBS_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.OBS_PK = newPK;
                    curObj.OBS_Inspection_FK = newFK;
                    curObj.EntityKey = CreateKey("NODOBS", "OBS_PK", newPK);
                }

                CloneNodMMs(srcDb, origPK, newPK, cloned);
            }
        }

        /// <summary>
        /// Leaf level. Observation measurements are re-keyed and re-pointed only when the whole
        /// subtree is cloned.
        /// </summary>
        private void CloneNodMMs(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODOBSMM curObj in m_allNodMMs[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.OMM_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.OMM_PK = newPK;
                    curObj.OMM_Observation_FK = newFK;
                    curObj.EntityKey = CreateKey("NODOBSMM", "OMM_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Leaf level for node inspection statuses, which follow the same rule as the other leaves.
        /// </summary>
        private void CloneNodStats(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (NODSTAT curObj in m_allNodStats[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.STA_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.STA_PK = newPK;
                    curObj.STA_Inspection_FK = newFK;
                    curObj.EntityKey = CreateKey("NODSTAT", "STA_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Mirrors CloneNodeTree for sections, and in addition translates the from-node and to-node
        /// references. It needs m_nodMapping filled, and it fills m_secMapping.
        /// </summary>
        private void CloneSectionTree(UserDatabase srcDb)
        {
            foreach (IGrouping<Guid, EntityObject> lot in m_allSections)
            {
                foreach (SECTION obj in lot)
                {
                    Detach(srcDb, obj);

                    Guid origPK = obj.OBJ_PK;
                    Guid newPK = obj.OBJ_PK;
                    bool cloned = m_secStrategy.ContainsKey(origPK);
                    if (cloned)
                    {
                        newPK = Guid.NewGuid();
                        obj.OBJ_PK = newPK;
                        obj.EntityKey = CreateKey("SECTION", "OBJ_PK", newPK);
                    }

                    CloneSecInsps(srcDb, origPK, newPK, cloned);

                    obj.OBJ_Project_FK = m_dstProject.PRJ_PK;
                    // A referenced node missing from m_nodMapping gives null. This happens when
                    // the node was excluded from the source load because its deleted field was
                    // set.
                    obj.OBJ_FromNode_REF = GetMapped(m_nodMapping, obj.OBJ_FromNode_REF);
                    obj.OBJ_ToNode_REF = GetMapped(m_nodMapping, obj.OBJ_ToNode_REF);
                    obj.OBJ_TechAsst_FK = GetMapped(m_teaMapping, obj.OBJ_TechAsst_FK);

                    m_secMapping.Add(origPK, newPK);
                }
            }
        }

        /// <summary>
        /// Re-keys one section's inspections and recurses into observations and statuses. It
        /// records each key pair in m_seiMapping, which UpdateSecMesObjects later uses.
        /// </summary>
        private void CloneSecInsps(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (SECINSP curObj in m_allSecInsps[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.INS_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.INS_PK = newPK;
                    curObj.INS_Section_FK = newFK;
                    curObj.EntityKey = CreateKey("SECINSP", "INS_PK", newPK);
                }

                CloneSecObss(srcDb, origPK, newPK, cloned);
                CloneSecStats(srcDb, origPK, newPK, cloned);

                curObj.INS_Job_FK = GetMapped(m_jobMapping, curObj.INS_Job_FK);

                m_seiMapping.Add(origPK, newPK);
            }
        }

        /// <summary>
        /// Re-keys observations of one section inspection and passes their keys to the measurement
        /// level.
        /// </summary>
        private void CloneSecObss(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (SECOBS curObj in m_allSecObss[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.OBS_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.OBS_PK = newPK;
                    curObj.OBS_Inspection_FK = newFK;
                    curObj.EntityKey = CreateKey("SECOBS", "OBS_PK", newPK);
                }

                CloneSecMMs(srcDb, origPK, newPK, cloned);
            }
        }

        /// <summary>
        /// Leaf level for section observation measurements.
        /// </summary>
        private void CloneSecMMs(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (SECOBSMM curObj in m_allSecMMs[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.OMM_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.OMM_PK = newPK;
                    curObj.OMM_Observation_FK = newFK;
                    curObj.EntityKey = CreateKey("SECOBSMM", "OMM_PK", newPK);
                }
            }
        }

        /// <summary>
        /// Leaf level for section inspection statuses.
        /// </summary>
        private void CloneSecStats(UserDatabase srcDb, Guid oldFK, Guid newFK, bool cloned)
        {
            foreach (SECSTAT curObj in m_allSecStats[oldFK])
            {
                Detach(srcDb, curObj);

                Guid origPK, newPK;
                origPK = newPK = curObj.STA_PK;
                if (cloned)
                {
                    newPK = Guid.NewGuid();
                    curObj.STA_PK = newPK;
                    curObj.STA_Inspection_FK = newFK;
                    curObj.EntityKey = CreateKey("SECSTAT", "STA_PK", newPK);
                }
            }
        }

        private void Detach(UserDatabase userDb, EntityObject obj)
        {
        }

        /// <summary>
        /// Translates a nullable foreign key. Null stays null, and a mapped key returns its target.
        /// An unmapped key also returns null rather than the original, so a reference to a row
        /// outside the mapping is cleared.
        /// </summary>
        private Guid? GetMapped(Dictionary<Guid, Guid> mapping, Guid? original)
        {
            if (original.HasValue && mapping.ContainsKey(original.Value))
                return mapping[original.Value];
            return null;
        }

        /// <summary>
        /// Builds a single-member EntityKey for a Guid primary key, in the container named after
        /// the WCUSEREntities type. For example, ("NODE", "OBJ_PK", g) yields a key for set NODE
        /// whose OBJ_PK member is g.
        /// </summary>
        private EntityKey CreateKey(string setName, string keyName, Guid primaryKey)
        {
            EntityKey entityKey = new EntityKey();
            entityKey.EntityContainerName = typeof(WCUSEREntities).Name.ToString();
            entityKey.EntitySetName = setName;
            entityKey.EntityKeyValues = new[] { new EntityKeyMember(keyName, primaryKey) };

            return entityKey;
        }

        /// <summary>
        /// Reads every destination tech asset into a dictionary keyed by TEA_PK. The secondary key
        /// is TEA_ObjectKey, which UpdateTechAsset searches.
        /// </summary>
        public void LoadTechAssetStrategy(UserDatabase userDb)
        {
            m_teaStrategy = userDb.TECHASSTS().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.TEA_PK,
            SecondaryKey = r.TEA_ObjectKey,
            TimeStamp = r.TEA_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Reads destination jobs keyed by JOB_PK, with JOB_Key as the secondary key that
        /// UpdateJobs searches.
        /// </summary>
        public void LoadJobStrategy(UserDatabase userDb)
        {
            m_jobStrategy = userDb.JOBS().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.JOB_PK,
            SecondaryKey = r.JOB_Key,
            GAEBStatus = r.JOB_GAEBStatus,
            MERGEStatus = r.JOB_MERGEStatus,
            WORKStatus = r.JOB_WORKStatus,
            TimeStamp = r.JOB_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Node summaries leave SecondaryKey unset, and CloneNodeTree consults only the primary
        /// key.
        /// </summary>
        public void LoadNodeStrategy(UserDatabase userDb)
        {
            m_nodStrategy = userDb.NODES().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.OBJ_PK,
            GAEBStatus = r.OBJ_GAEBStatus,
            MERGEStatus = r.OBJ_MERGEStatus,
            WORKStatus = r.OBJ_WORKStatus,
            TimeStamp = r.OBJ_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Destination node measurements, whose secondary key is the upper-cased inspection key
        /// text.
        /// </summary>
        public void LoadNodeMesStrategy(UserDatabase userDb)
        {
            m_nmpStrategy = userDb.NODMESS().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.MES_PK,
            SecondaryKey = r.MES_Inspection_FK.ToString().ToUpper(),
            TimeStamp = r.MES_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Section summaries leave SecondaryKey unset, and CloneSectionTree tests only the primary
        /// key.
        /// </summary>
        public void LoadSectionStrategy(UserDatabase userDb)
        {
            m_secStrategy = userDb.SECTIONS().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.OBJ_PK,
            GAEBStatus = r.OBJ_GAEBStatus,
            MERGEStatus = r.OBJ_MERGEStatus,
            WORKStatus = r.OBJ_WORKStatus,
            TimeStamp = r.OBJ_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Destination section measurements. The upper-cased inspection key text must match the
        /// formatting used in UpdateSecMesObjects.
        /// </summary>
        public void LoadSectionMesStrategy(UserDatabase userDb)
        {
            m_smpStrategy = userDb.SECMESS().Select(
        r => new StrategyFields
        {
            PrimaryKey = r.MES_PK,
            SecondaryKey = r.MES_Inspection_FK.ToString().ToUpper(),
            TimeStamp = r.MES_TimeStamp
        }
        ).ToDictionary(r => r.PrimaryKey, r => r);

        }

        /// <summary>
        /// Loads every node-tree table, keeping only rows whose deleted field is null. Each child
        /// table is grouped by its parent key so that the clone methods can fetch one parent's
        /// children directly.
        /// </summary>
        public void LoadNodeTree(UserDatabase userDb)
        {
            // NoTracking leaves the entities detached from the source context. Entity Framework
            // refuses to add an object to a second context while another context tracks it.
            userDb.Entity.NODE.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodes = userDb.Entity.NODE.Where(r => r.OBJ_Deleted == null).ToLookup(r => r.OBJ_PK, r => (EntityObject)r);

            userDb.Entity.NODBLDG.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodBldgs = userDb.Entity.NODBLDG.Where(r => r.NOB_Deleted == null).OrderBy(r => r.NOB_Node_FK).ToLookup(r => r.NOB_Node_FK, r => (EntityObject)r);
            userDb.Entity.NODPART.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodParts = userDb.Entity.NODPART.Where(r => r.NOP_Deleted == null).OrderBy(r => r.NOP_Node_FK).ToLookup(r => r.NOP_Node_FK, r => (EntityObject)r);
            userDb.Entity.NODENTRY.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodEntries = userDb.Entity.NODENTRY.Where(r => r.NOE_Deleted == null).OrderBy(r => r.NOE_Node_FK).ToLookup(r => r.NOE_Node_FK, r => (EntityObject)r);

            userDb.Entity.NODINSP.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodInsps = userDb.Entity.NODINSP.Where(r => r.INS_Deleted == null).OrderBy(r => r.INS_Node_FK).ToLookup(r => r.INS_Node_FK, r => (EntityObject)r);
            userDb.Entity.NODOBS.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodObss = userDb.Entity.NODOBS.Where(r => r.OBS_Deleted == null).OrderBy(r => r.OBS_Inspection_FK).ToLookup(r => r.OBS_Inspection_FK, r => (EntityObject)r);
            userDb.Entity.NODOBSMM.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodMMs = userDb.Entity.NODOBSMM.Where(r => r.OMM_Deleted == null).OrderBy(r => r.OMM_Observation_FK).ToLookup(r => r.OMM_Observation_FK, r => (EntityObject)r);
            userDb.Entity.NODSTAT.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allNodStats = userDb.Entity.NODSTAT.Where(r => r.STA_Deleted == null).OrderBy(r => r.STA_Inspection_FK).ToLookup(r => r.STA_Inspection_FK, r => (EntityObject)r);

            userDb.Entity.NODMES.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            // The key uses .Value, so a measurement row with a null inspection key makes ToLookup
            // throw.
            m_allNodMess = userDb.Entity.NODMES.Where(r => r.MES_Deleted == null).OrderBy(r => r.MES_Inspection_FK).ToLookup(r => r.MES_Inspection_FK.Value, r => (EntityObject)r);
        }

        /// <summary>
        /// Same loading scheme as LoadNodeTree, for the section tables.
        /// </summary>
        public void LoadSectionTree(UserDatabase userDb)
        {
            userDb.Entity.SECTION.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSections = userDb.Entity.SECTION.Where(r => r.OBJ_Deleted == null).ToLookup(r => r.OBJ_PK, r => (EntityObject)r);

            userDb.Entity.SECINSP.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSecInsps = userDb.Entity.SECINSP.Where(r => r.INS_Deleted == null).OrderBy(r => r.INS_Section_FK).ToLookup(r => r.INS_Section_FK, r => (EntityObject)r);
            userDb.Entity.SECOBS.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSecObss = userDb.Entity.SECOBS.Where(r => r.OBS_Deleted == null).OrderBy(r => r.OBS_Inspection_FK).ToLookup(r => r.OBS_Inspection_FK, r => (EntityObject)r);
            userDb.Entity.SECOBSMM.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSecMMs = userDb.Entity.SECOBSMM.Where(r => r.OMM_Deleted == null).OrderBy(r => r.OMM_Observation_FK).ToLookup(r => r.OMM_Observation_FK, r => (EntityObject)r);
            userDb.Entity.SECSTAT.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSecStats = userDb.Entity.SECSTAT.Where(r => r.STA_Deleted == null).OrderBy(r => r.STA_Inspection_FK).ToLookup(r => r.STA_Inspection_FK, r => (EntityObject)r);

            userDb.Entity.SECMES.MergeOption = System.Data.Entity.Core.Objects.MergeOption.NoTracking;
            m_allSecMess = userDb.Entity.SECMES.Where(r => r.MES_Deleted == null).OrderBy(r => r.MES_Inspection_FK).ToLookup(r => r.MES_Inspection_FK.Value, r => (EntityObject)r);
        }

        /// <summary>
        /// Holds a few fields of a destination row: its primary key, an optional secondary key used
        /// for matching, three status strings and a timestamp.
        /// </summary>
        private class StrategyFields
        {
            private Guid m_primaryKey;
            private string m_secondaryKey;
            private string m_GAEBStatus;
            private string m_MERGEStatus;
            private string m_WORKStatus;
            private DateTime? m_TimeStamp;

            public Guid PrimaryKey
            {
                get { return m_primaryKey; }
                set { m_primaryKey = value; }
            }
            public string SecondaryKey
            {
                get { return m_secondaryKey; }
                set { m_secondaryKey = value; }
            }
            public string GAEBStatus
            {
                get { return m_GAEBStatus; }
                set { m_GAEBStatus = value; }
            }
            public string MERGEStatus
            {
                get { return m_MERGEStatus; }
                set { m_MERGEStatus = value; }
            }
            public string WORKStatus
            {
                get { return m_WORKStatus; }
                set { m_WORKStatus = value; }
            }
            public DateTime? TimeStamp
            {
                get { return m_TimeStamp; }
                set { m_TimeStamp = value; }
            }
        }
    }
}
