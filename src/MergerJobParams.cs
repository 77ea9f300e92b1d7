/*
 * Holds the settings of one merge job as public read-write properties declared with no logic,
 * checks or defaults, so it can be rebuilt from its XML form: four connection descriptions, a
 * media root path, two option strings, eight switches, and one more switch with three status
 * numbers.
 */
using System;
using TORLATIX.Data;
using TORLATIX.ServiceHost;

namespace TORLATIX.ValvaRia.Merger
{
    /// <summary>
    /// Parameters of one merge job of the service host, handed to MergerServiceHostInterface.Start in
    /// their XML serialization.
    /// </summary>
    [Serializable]
    public class MergerJobParams : BaseJobParams
    {
        public string Name { get; set; }

        public ConnectionInfo SrcUserInfo { get; set; }
        public ConnectionInfo SrcMetaInfo { get; set; }
        public ConnectionInfo DstUserInfo { get; set; }
        public ConnectionInfo DstMetaInfo { get; set; }
        public string SrcMediaRoot { get; set; }

        public string UserOptions { get; set; }
        public string MetaOptions { get; set; }

        /// <summary>
        /// An element missing from the XML leaves its property at the type default, which is false
        /// for these switches and 0 for the status numbers below.
        /// </summary>
        public bool ObjectHistory { get; set; }
        public bool UseTimestamps { get; set; }
        public bool SimulationMode { get; set; }
        public bool LogDuplicates { get; set; }
        public bool UseUpDownStream { get; set; }
        public bool ImportDrawings { get; set; }
        public bool ImportCleverScans { get; set; }
        public bool ProtectObjects { get; set; }

        public bool StatusMergeEnabled { get; set; }
        public int MergeStatus { get; set; }
        public int GaebStatus { get; set; }
        public int WorkStatus { get; set; }
    }
}
