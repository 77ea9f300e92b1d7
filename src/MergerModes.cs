/*
 * Adds private integer codes to the partial class Merger for its other parts to use: five merge
 * modes, eighteen status modes and two zero-valued defaults. They are plain ints, so nothing here
 * checks that a stored or passed value is one of these codes.
 */
namespace TORLATIX.ValvaRia.Merger
{
    public partial class Merger
    {
        // Merge modes of MergeTable; MergeMode() names them.
        private const int MODE_MERGE_01_IGNORE   = 1;
        /// <summary>
        /// The merge modes run from 1 to 5 with no zero, so an int left at its default matches none
        /// of them.
        /// </summary>
        private const int MODE_MERGE_02_ADD_NEW  = 2;
        private const int MODE_MERGE_03_REQUEST  = 3;
        private const int MODE_MERGE_04_REPLACE  = 4;
        private const int MODE_MERGE_05_COND_ADD = 5;

        // Status modes: which status column or merged parent decides whether a row is merged.
        private const int STA_MODE_0_NONE             = 0;
        private const int STA_MODE_1_INS_NODSEC       = 1;
        private const int STA_MODE_2_INS_SECTION      = 2;
        private const int STA_MODE_3_LIN_SECTION      = 3;
        private const int STA_MODE_4_OBS_SECTION      = 4;
        private const int STA_MODE_5_OMM_SECTION      = 5;
        /// <summary>
        /// Status codes come in three groups, 0–5, 11–18 and 21–24, so values between the groups
        /// match no constant.
        /// </summary>
        private const int STA_MODE_11_INS_NODES       = 11;
        private const int STA_MODE_12_NOP_NODES       = 12;
        private const int STA_MODE_13_NOE_NODES       = 13;
        private const int STA_MODE_14_NOB_NODES       = 14;
        private const int STA_MODE_15_INS_OBSCHILD    = 15;
        private const int STA_MODE_16_LIN_OBSCHILD    = 16;
        private const int STA_MODE_17_OBS_OBSCHILD    = 17;
        private const int STA_MODE_18_OMM_OBSCHILD    = 18;
        private const int STA_MODE_21_JOB_VARIANT     = 21;
        private const int STA_MODE_22_ALL_POSITIONS   = 22;
        private const int STA_MODE_23_QUANTITY_ORDERL = 23;
        private const int STA_MODE_24_ORDER_POSITIONS = 24;

        /// <summary>
        /// Both are 0, as is STA_MODE_0_NONE, so an int field left at its default already holds
        /// these values.
        /// </summary>
        private const int BEGIN_0_NO_INDENT = 0;
        private const int SORT_0_DEFAULT    = 0;
    }
}
