/*
 * Holds the settings and shared state for merging a source user and meta database into a
 * destination: one integer mode per kind of data, plus status, filter, history and import flags,
 * paths, Guid lookup tables and bulk insert caches. SetUserOptions and SetMetaOptions fill the
 * modes from digit strings such as the USER_OPTIONS and META_OPTIONS constants. MergeMode turns a
 * mode into a log label, and ProcessInfo joins those labels into one report. Begin and End bracket
 * a merge step in the log. CheckStandards compares the inspection catalog references of the source
 * with those in the destination, and CreateBackup copies the destination database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValvaRia.Backup;
using TORLATIX.Core;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data.EF;


namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger : BaseMerger, IDisposable
    {
        #region public section
        private const string           CLASS_NAME = "TORLATIX.ValvaRia.Merger.Merger";

        /// <summary>
        /// Static, so every Merger instance shares this one list; it stays null until assigned or
        /// until ResetJobDublicateList creates it.
        /// </summary>
        public static List<string>      JobsDuplicates { get; set; }

        /// <summary>
        /// Option strings hold one digit per merge kind, starting after the leading '#': the first
        /// digit (position 0) is the projects mode.
        /// </summary>
        public const string USER_OPTIONS_0 = "#33311311311333000030020000000000";
        /// <summary>
        /// Differs from USER_OPTIONS_0 only at positions 2, 5 and 8, which put sections, nodes and
        /// laterals into add only mode (1); their inspection and observation digits are 1 here
        /// anyway.
        /// </summary>
        public const string USER_OPTIONS_1 = "#33111111111333000030020000000000";
        /// <summary>
        /// Positions 0 to 13, projects through job reports, are all standard mode (3); the
        /// remaining digits match the other two user strings.
        /// </summary>
        public const string USER_OPTIONS_2 = "#33333333333333000030020000000000";
        /// <summary>
        /// For example, after the '#', position 3 ('3') sets operators and position 4 ('3') sets
        /// equipment to standard mode. The other positions are 0 or unused.
        /// </summary>
        public const string META_OPTIONS_0 = "#30033000000000000000000000000000";
        /// <summary>
        /// The three meta strings hold identical digits, so any of them yields the same meta modes.
        /// </summary>
        public const string META_OPTIONS_1 = "#30033000000000000000000000000000";
        public const string META_OPTIONS_2 = "#30033000000000000000000000000000";

        public const int AUTO_COMMIT_INTERVALL    = 5000;   // entry count, when a commit should be done
        public const int AUTO_DISP_INTERVALL      = 100;    // entry count, when a dispose should be called
        public const int AUTO_PROGRESS_INTERVALL  = 100;    // entry count, when a progress should be done

        /// <summary>
        /// Log texts written as they stand; the arrows and box-drawing characters are part of the
        /// output.
        /// </summary>
        private const string CREATE_NEW_TEXT  = "└►not found, creating a new entry −► ";
	    private const string UPDATE_FOUND_TEXT   = "└►found, updating data only!";
        private const string REPLACE_FOUND_TEXT  = "└►found, updating data and replace child entries!";
        private const string COMMIT_FAILS_TEXT   = "Commit() not sucessfully executed!";
        private const string ROLLBACK_FAILS_TEXT = "Rollback() not sucessfully executed!";

        private Project m_srcProject;
        private Project m_dstProject;

        private bool m_disableStandardsCheck = false;

        private bool m_keepDefaultJob = false;

        private bool m_statusMergeEnabled = false;
        private int  m_mergeStatus = 0;
        private int  m_gaebStatus = 0;
        private int  m_workStatus = 0;

        private bool m_filterMergeEnabled = false;
        private DateTime? m_inspectionStart = null;
        private DateTime? m_inspectionEnd = null;
        private bool m_protectObjects = false;
        private bool m_includeAllDocuments = false;

        private bool m_createObjectHistory = false;

        private bool m_importDrawings = false;
        private bool m_importCleverScans = false;

        public bool DisableStandardsCheck
        {
            get { return(m_disableStandardsCheck); }
            set { m_disableStandardsCheck = value; }
        }

        public bool StatusMergeEnabled
        {
            get { return(m_statusMergeEnabled); }
            set { m_statusMergeEnabled = value; }
        }

        public int MergeStatus
        {
            get { return(m_mergeStatus); }
            set { m_mergeStatus = value; }
        }

        public int GaebStatus
        {
            get { return(m_gaebStatus); }
            set { m_gaebStatus = value; }
        }

        public int WorkStatus
        {
            get { return(m_workStatus); }
            set { m_workStatus = value; }
        }

        public bool FilterMergeEnabled
        {
            get { return (m_filterMergeEnabled); }
            set { m_filterMergeEnabled = value; }
        }

        public DateTime? InspectionStart
        {
            set { m_inspectionStart = value; }
            get { return (m_inspectionStart); }
        }

        public DateTime? InspectionEnd
        {
            set { m_inspectionEnd = value; }
            get { return (m_inspectionEnd); }
        }

        public bool ProtectObjects
        {
            set { m_protectObjects = value; }
            get { return (m_protectObjects); }
        }

        public bool IncludeAllDocuments
        {
            set { m_includeAllDocuments = value; }
            get { return (m_includeAllDocuments); }
        }

        /// <summary>
        /// A null or empty string leaves every merge mode unchanged. Otherwise all 25 user
        /// positions are overwritten, with missing ones set to 0. A leading '#' is skipped.
        /// </summary>
        public void SetUserOptions(string options)
        {
            // Only a non-empty string changes anything, so null keeps the field defaults: 3 for
            // every user mode and 1 for media files.
            if (!string.IsNullOrEmpty(options))
            {
                // Only one leading '#' is removed; the next character becomes position 0.
                if (options[0] == '#') options = options.Substring(1);
                // Appending 32 zeros makes positions 0 to 31 always readable. A short string such
                // as "#31" gives projects 3, technical assets 1 and every later user mode 0, and a
                // lone "#" sets every user mode to 0.
                char[] chars = (options + new string('0', 32)).ToCharArray();

                for (int i = 0; i < 32; i++)
                {
                    // A digit character gives 0 to 9, but MergeMode only names 1 to 5 and labels
                    // every other value as disabled.
                    int value = chars[i] - '0';

                    // Positions are visited in ascending order, so each child case below reads a
                    // parent mode that was already set earlier in this same call.
                    switch (i)
                    {
                        // projects
                        case 0: m_mergeProjects = value; break;
                        // technical asset
                        case 1: m_mergeTechnicalAssets = value; break;
                        // sections
                        case 2:         m_mergeSections = value; break;
                        // When sections are add only (1), section inspections become 1 whatever
                        // their digit. Example: digits 1 and 3 at positions 2 and 3 give sections
                        // 1 and inspections 1, and position 4 then becomes 1 as well.
                        case 3: if (m_mergeSections == 1) m_mergeSecInspections = 1;
                                else m_mergeSecInspections = value; break;
                        // This test reads the inspection mode just set, so add only mode cascades
                        // from sections through inspections to observations.
                        case 4: if (m_mergeSecInspections == 1) m_mergeSecObservations = 1;
                                else m_mergeSecObservations = value; break;
                        // nodes
                        case 5:         m_mergeNodes = value; break;
                        // Nodes cascade the same way: node mode 1 forces node inspections to 1,
                        // and that in turn forces node observations at position 7 to 1.
                        case 6: if (m_mergeNodes == 1) m_mergeNodInspections = 1;
                                else m_mergeNodInspections = value; break;
                        case 7: if (m_mergeNodInspections == 1) m_mergeNodObservations = 1;
                                else m_mergeNodObservations = value; break;
                        // laterals
                        case 8:         m_mergeLaterals = value; break;
                        // Laterals follow the same chain, from position 8 through 9 to 10.
                        case 9: if (m_mergeLaterals == 1) m_mergeLatInspections = 1;
                                else m_mergeLatInspections = value; break;
                        case 10: if (m_mergeLatInspections == 1) m_mergeLatObservations = 1;
                                else m_mergeLatObservations = value; break;
                        // jobs
                        case 11: m_mergeJobs = value; break;
                        case 12: m_mergeJobPositions = value; break;
                        case 13: m_mergeJobReports = value; break;
                        // geo objects / points
                        case 14: m_mergeGeoObjects = value; break;
                        case 15: m_mergeGeoPoints = value; break;
                        // measurements / points
                        case 16: m_mergeMeasurements = value; break;
                        case 17: m_mergeMeaPoints = value; break;
                        // documents
                        case 18: m_mergeUserDocuments = value; break;
                        // locations
                        case 19: m_mergeLocations = value; break;
                        // legs and polylines
                        case 20: m_mergeLegsAndPolylines = value; break;
                        // media files
                        case 21: m_mergeMediaFiles = value; break;
                        // templates
                        case 22: m_mergeTemplates = value; break;

                        // Positions 25 to 31 are read but match no case, so they change nothing.
                        case 23:   m_mergeUserUDF = value; break;
                        case 24: m_mergeUserHistory = value; break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the listed positions are applied. Positions 1, 5 to 8 and 15 and above are read but
        /// ignored, and the merge modes they leave untouched keep their current values. A leading
        /// '#' is skipped.
        /// </summary>
        public void SetMetaOptions(string options)
        {
            // No parent-child forcing happens here; each listed position is copied as it stands.
            if (!string.IsNullOrEmpty(options))
            {
                if (options[0] == '#') options = options.Substring(1);
                // The same zero padding applies. Example: "#3" keeps participants at 3 and sets
                // terms of payment, operators, equipment and positions 9 to 14 to 0.
                char[] chars = (options + new string('0', 32)).ToCharArray();

                for (int i = 0; i < 32; i++)
                {
                    int value = chars[i] - '0';

                    switch (i)
                    {
                        // companies
                        case  0: m_mergeParticipants = value; break;
                        case  2: m_mergeTermsOfPayment = value; break;
                        // operators
                        case  3: m_mergeOperators = value; break;
                        // equipment
                        case  4: m_mergeEquipment = value; break;

                        // meta stuff
                        case  9: m_mergeMetaData = value; break;
                        case 10: m_mergeMetaDocuments = value; break;
                        case 11: m_mergeDirectories = value; break;
                        case 12: m_mergeFunctionMasks = value; break;
                        case 13: m_mergeMetaUDF = value; break;
                        case 14: m_mergeMetaHistory = value; break;
                    }
                }
            }
        }

        public bool CreateObjectHistory
        {
            get { return (m_createObjectHistory); }
            set { m_createObjectHistory = value; }

        }

        public bool UseTimestamps
        {
            get { return (m_useTimestamps); }
            set { m_useTimestamps = value; }
        }


        /// <summary>Use also upstream / downstream for sections and nodes</summary>
        public bool UseUpstreamDownstream
        {
            get { return(m_useUpstreamDownstream); }
            set { m_useUpstreamDownstream = value; }
        }

        public bool ImportDrawings
        {
            get
            {
                return (m_importDrawings);
            }
            set
            {
                m_importDrawings = value;
            }
        }

        public bool ImportCleverScans
        {
            get { return (m_importCleverScans); }
            set { m_importCleverScans = value; }
        }

        #endregion

    /************************************************************************/

        #region private section
        private int m_mergeCrossTables    = 3;
        /// <summary>
        /// Every mode here starts at 3, which MergeMode labels "Standard merge mode", until an
        /// option string changes it.
        /// </summary>
        private int m_mergeParticipants   = 3;
        private int m_mergeTermsOfPayment = 3;
        private int m_mergeOperators      = 3;
        private int m_mergeEquipment      = 3;

        private int m_mergeMetaData       = 3;
        private int m_mergeMetaDocuments  = 3;
        private int m_mergeDirectories    = 3;
        private int m_mergeFunctionMasks  = 3;
        private int m_mergeMetaUDF        = 3;
        private int m_mergeMetaHistory    = 3;

        private int m_mergeProjects        = 3;
        private int m_mergeTechnicalAssets = 3;
        private int m_mergeLegsAndPolylines= 3;
        private int m_mergeGeoObjects      = 3;
        private int m_mergeGeoPoints       = 3;
        private int m_mergeLocations       = 3;

        private int m_mergeJobs         = 3;
        private int m_mergeJobPositions = 3;
        private int m_mergeJobReports   = 3;

        private int m_mergeUserDocuments= 3;

        private int m_mergeSections        = 3;
        private int m_mergeSecInspections  = 3;
        private int m_mergeSecObservations = 3;

        private int m_mergeNodes           = 3;
        private int m_mergeNodInspections  = 3;
        private int m_mergeNodObservations = 3;

        private int m_mergeLaterals        = 3;
        private int m_mergeLatInspections  = 3;
        private int m_mergeLatObservations = 3;

        private int m_mergeMeasurements    = 3;
        private int m_mergeMeaPoints       = 3;

        private int m_mergeUserUDF         = 3;
        private int m_mergeUserHistory     = 3;

        private int m_mergeTemplates        = 3;

        /// <summary>
        /// Media files alone start at 1, add only mode.
        /// </summary>
        private int m_mergeMediaFiles       = 1;


        private Guid?  m_haddmsTpl = new Guid("7589c178-7769-468a-ba2d-4dac2e1af526");


        // this list contains the table columns witch will be ignored while inspections will be created
        private string[] m_notExistingColumns = { "OBS_GradeM", "OBS_ScoreM" };


        /// <summary>
        /// Both flags start true and change only through UseTimestamps and UseUpstreamDownstream.
        /// </summary>
        private bool m_useTimestamps       = true;
        private bool m_useUpstreamDownstream = true;


        /// <summary>
        /// These Guid lookup tables and lists start empty for each Merger instance, so nothing in
        /// them carries over from one instance to another.
        /// </summary>
        private Dictionary<Guid, Guid> m_mappedObjects = new Dictionary<Guid, Guid>();
        private Dictionary<Guid, Guid> m_linkedParticipants = new Dictionary<Guid, Guid>();
        private List<Guid> m_linkedResponsibles = new List<Guid>();
        private Dictionary<Guid, Guid> m_linkedOperators = new Dictionary<Guid, Guid>();
        private Dictionary<Guid, Guid> m_linkedEquipment = new Dictionary<Guid, Guid>();

        private List<Guid> m_linkedDocuments = new List<Guid>();
        private List<Guid> m_linkedGeoObjects = new List<Guid>();
        private Dictionary<Guid, Guid> m_linkedNodes = new Dictionary<Guid, Guid>();
        private Dictionary<Guid, Guid> m_linkedSections = new Dictionary<Guid, Guid>();
        private Dictionary<Guid, Guid> m_linkedJobPositions = new Dictionary<Guid, Guid>();

        // only used in section branch interconnection
        private List<Guid> m_replacedForeignKeys = new List<Guid>();

        // just used for autocount on sections
        private Dictionary<Guid, int> m_sortOrders = new Dictionary<Guid, int>();

        private ProcessLogger m_mediaLogger;

        // the total number count of the selected source
        private int m_totalCount = 0;

        // count, for the dispose (cleanup of the internal caches)
        private int m_dispIntervall = AUTO_DISP_INTERVALL;
        private int m_progressIntervall = AUTO_PROGRESS_INTERVALL;

        private List<Guid>[] m_pathList;
        private List<Guid> m_filteredNodes;
        private List<Guid> m_filteredNodInsps;
        private List<Guid> m_filteredSections;
        private List<Guid> m_filteredSecInsps;

        private string m_userSource = null;
        private string m_metaSource = null;

        private string m_srcVideoPath = null;
        private string m_dstVideoPath = null;
        private string m_srcPicPath = null;
        private string m_dstPicPath = null;
        private string m_srcScanExPath = null;
        private string m_dstScanExPath = null;

        private string m_srcLaserPath = null;
        private string m_dstLaserPath = null;
        private string _srcDocuPath;
        private string _dstDocuPath;

        private Dictionary<Guid, Guid> m_entrySectionRef;

        #region bulk insert sections
        private Dictionary<Guid, int> m_primaryKey = new Dictionary<Guid, int>();
        /// <summary>
        /// Keys in this and the other object[]-keyed dictionaries are arrays. The default comparer
        /// matches arrays by reference, so a lookup succeeds only with the same array instance, not
        /// with another array holding equal contents.
        /// </summary>
        private Dictionary<object[], int> m_secondaryKey = new Dictionary<object[],int>();
        private Dictionary<object[], int> m_upDownStream = new Dictionary<object[], int>();
        private List<BaseObjects> m_itemList = new List<BaseObjects>();
        #endregion

        #region bulk insert nodes
        private Dictionary<Guid, int> m_primaryNodeKey = new Dictionary<Guid, int>();
        private Dictionary<object[], int> m_secondaryNodeKey = new Dictionary<object[], int>();
        private List<BaseObjects> m_itemNodeList = new List<BaseObjects>();
        #endregion

        #endregion

    /************************************************************************/

        #region public methods
        public Merger()
            : base()
        {
            // empty constructor
        }

        /// <summary>
        /// Forwards to the base class only; the lookup tables and caches declared here keep their
        /// contents until the instance itself is collected.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion

    /************************************************************************/

        #region private methods

        private string MergeMode(int mode)
        {
            // Modes 1 to 5 get a label, and 0, negative values and anything above 5 fall through
            // to "Merging disabled". Example: a '7' in an option string is logged as disabled.
            switch (mode)
            {
                case 5: return ("Differential merge");
                case 4: return ("Replace merge mode");
                case 3: return ("Standard merge mode");
                case 2: return ("Update merge mode");
                case 1: return ("Add only merge mode");
            }
            return ("Merging disabled");
        }

        /// <summary>
        /// Each setting takes one line ended by newLine, so a caller can pass another separator
        /// such as "\n". The three flags print as True or False. Modes such as meta data,
        /// measurements, measurement points, user UDF and cross tables have no line here, so their
        /// values stay out of the report.
        /// </summary>
        private string ProcessInfo(string newLine = "\r\n")
        {
            return (""

                    + "Simulation activ   = " + m_simulationMode.ToString() + newLine
                    + "Copy mode activ    = " + m_fullCopyMode.ToString() + newLine
                    + "Log duplicates     = " + m_logDuplicates.ToString() + newLine

                    + "Participant merge  = " + MergeMode(m_mergeParticipants)   + newLine
                    + "TOFP merge         = " + MergeMode(m_mergeTermsOfPayment) + newLine
                    + "Operator merge     = " + MergeMode(m_mergeOperators)      + newLine
                    + "Equipment merge    = " + MergeMode(m_mergeEquipment)      + newLine

                    + "Meta Docu merge    = " + MergeMode(m_mergeMetaDocuments)  + newLine
                    + "Directory merge    = " + MergeMode(m_mergeDirectories)    + newLine
                    + "Function merge     = " + MergeMode(m_mergeFunctionMasks)  + newLine
                    + "Meta UDF merge     = " + MergeMode(m_mergeMetaUDF)        + newLine
                    + "Meta history merge = " + MergeMode(m_mergeMetaHistory)    + newLine

                    + "Project merge      = " + MergeMode(m_mergeProjects)       + newLine
                    + "TEA merge          = " + MergeMode(m_mergeTechnicalAssets)+ newLine
                    + "Job merge          = " + MergeMode(m_mergeJobs)           + newLine
                    + "Job Pos. merge     = " + MergeMode(m_mergeJobPositions)   + newLine
                    + "Job Report merge   = " + MergeMode(m_mergeJobReports)     + newLine

                    + "Section merge      = " + MergeMode(m_mergeSections)       + newLine
                    + "Sec. Insp. merge   = " + MergeMode(m_mergeSecInspections) + newLine
                    + "Sec. Obs. merge    = " + MergeMode(m_mergeSecObservations)+ newLine

                    + "Node merge         = " + MergeMode(m_mergeNodes)          + newLine
                    + "Node Insp. merge   = " + MergeMode(m_mergeNodInspections) + newLine
                    + "Node Obs. merge    = " + MergeMode(m_mergeNodObservations)+ newLine

                    + "Lateral merge      = " + MergeMode(m_mergeLaterals)       + newLine
                    + "Lat. Insp. merge   = " + MergeMode(m_mergeLatInspections) + newLine
                    + "Lat. Obs. merge    = " + MergeMode(m_mergeLatObservations)+ newLine

                    + "User Docu merge    = " + MergeMode(m_mergeUserDocuments)  + newLine

                    + "Legs & Lines merge = " + MergeMode(m_mergeLegsAndPolylines)+ newLine
                    + "Location merge     = " + MergeMode(m_mergeLocations)      + newLine
                    + "Geo Objects merge  = " + MergeMode(m_mergeGeoObjects)     + newLine
                    + "Geo Points merge   = " + MergeMode(m_mergeGeoPoints)      + newLine

                    + "Template merge     = " + MergeMode(m_mergeTemplates)      + newLine

                    + "User History merge = " + MergeMode(m_mergeUserHistory)    + newLine

                    + "Media Files merge  = " + MergeMode(m_mergeMediaFiles)     + newLine
             );
        }

        /// <summary>
        /// Writes two log lines at the given indent: the step text with its entry count, then
        /// "Begin". Pairing each call with End at the same ident keeps the block aligned.
        /// </summary>
        private void Begin(int ident, string text, int count)
        {
            string idText = TORLATIX.Core.BaseReaderWriter.Ident(ident);
            WriteLog(idText + text + " −► " + count + " entries found.");

            WriteLog(idText + "Begin");
        }

        /// <summary>
        /// Closes a block opened by Begin with "End", then the merged and error counts, then an
        /// empty line that separates it from the next block.
        /// </summary>
        private void End(int ident, string text, int count, int error)
        {
            string idText = TORLATIX.Core.BaseReaderWriter.Ident(ident);
            WriteLog(idText + "End");
            WriteLog(idText + text + " −► " + count + " entries merged, " + error + " error happpens.");

            WriteLog("");
        }

        /// <summary>
        /// Returns false as soon as a catalog reference used by source inspections is absent from
        /// the destination inspections, and true otherwise.
        /// </summary>
        private bool CheckStandards()
        {
            try
            {
                // A null or empty destination list skips the section comparison, so an empty
                // destination passes it.
                var dstStandards = DstUserDatabase.SECINSPS();

                if (dstStandards != null && dstStandards.Length > 0)
                {
                    // Only rows with OBJ_Type 'SEC' take part, so inspections joined to other row
                    // types in this table are not compared.
                    var srcSections = SrcUserDatabase.SECTIONS("T0.OBJ_Type = 'SEC'");
                    var srcSecInsps = SrcUserDatabase.SECINSPS();
                    // Grouping yields each distinct INS_Catalog_REF once, and FirstOrDefault of a
                    // group returns a member that carries that key. Example: source references A,
                    // A and C give A and C; if the destination holds A and B, C is not found and
                    // the method returns false.
                    var srcStandards = from s in srcSections
                                       join i in srcSecInsps on s.OBJ_PK equals i.INS_Section_FK
                                       group i by i.INS_Catalog_REF into standards
                                       select new { item = standards.FirstOrDefault().INS_Catalog_REF };

                    foreach (var item in srcStandards)
                    {
                        if (Array.Exists(dstStandards, i => i.INS_Catalog_REF == item.item) == false)
                            return (false);
                    }
                }
            }
            catch
            {

            }

            // An exception in the section check is swallowed and counts as a pass, so control
            // always reaches this node check.
            try
            {
                var dstStandards = DstUserDatabase.NODINSPS();

                if (dstStandards != null && dstStandards.Length > 0)
                {
                    // Every source node is taken. Only node inspections joined to these rows are
                    // checked.
                    var srcNodes = SrcUserDatabase.NODES();
                    var srcNodInsps = SrcUserDatabase.NODINSPS();
                    var srcStandards = from s in srcNodes
                                       join i in srcNodInsps on s.OBJ_PK equals i.INS_Node_FK
                                       group i by i.INS_Catalog_REF into standards
                                       select new { item = standards.FirstOrDefault().INS_Catalog_REF };

                    foreach (var item in srcStandards)
                    {
                        if (Array.Exists(dstStandards, i => i.INS_Catalog_REF == item.item) == false)
                            return (false);
                    }
                }
            }
            catch
            {

            }

            // Reached when both checks pass, are skipped for an empty destination, or end in an
            // exception.
            return (true);
        }

        /// <summary>
        /// Creates the shared list on first use and then empties it. Because the list is static,
        /// clearing it affects every Merger instance.
        /// </summary>
        public static void ResetJobDublicateList()
        {
            if (JobsDuplicates == null)
                JobsDuplicates = new List<string>();

            JobsDuplicates.Clear();
        }

        /// <summary>
        /// create backup of the destination database
        /// </summary>
        private bool CreateBackup(out string backupMessage)
        {
            try
            {
                // Every case-sensitive occurrence of "DB" is removed from the data source text.
                // Example: D:\Proj\DB becomes D:\Proj\.
                string dir = DstUserDatabase.Connector.InformationEx.DataSource.Replace("DB", string.Empty);
                // MakeBackup fills backupMessage through its out parameter, and IsBackupOk judges
                // the returned backup, which decides the result.
                string backup = BackupDatabase.MakeBackup(dir, out backupMessage, null, "Merger");
                return BackupDatabase.IsBackupOk(backup);
            }
            catch (Exception e)
            {
                // Any exception ends here, including one thrown on a null link in the connector
                // chain. The caller then gets the exception text as the message and false.
                backupMessage = e.Message;
            }

            return false;
        }

        #endregion

    /************************************************************************/
    }
}
