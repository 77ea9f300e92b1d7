/*
 * Abstract base for a merge run: it holds run settings, the system database, source and
 * destination user and meta databases, a progress callback and paths, and manages an error log and
 * a process log. Text reaches the logs through the write helpers, and WriteLog sends it to both.
 * Process output falls back to the error log when redirected or when no process logger is open.
 * Logging exceptions are swallowed so a failing log never stops the caller. Loggers must be opened
 * before writing, otherwise writes are dropped, and Dispose closes both.
 */
using System;
using TORLATIX.Core.LOGIC;
using TORLATIX.ValvaRia.Database;
using TORLATIX.ValvaRia.Business;
using TORLATIX.ValvaRia.Data;
using TORLATIX.Core;
using System.Drawing;

namespace TORLATIX.ValvaRia.Merger
{
    /// <summary>
    /// Implements IDisposable only to close the two loggers; the databases it references are not
    /// disposed here.
    /// </summary>
    public abstract class BaseMerger : IDisposable
    {
        #region fields
        //
        // Members
        //
        public bool SimulationMode
        {
            get { return m_simulationMode; }
            set { m_simulationMode = value; }
        }
        public int SimulationQuota
        {
            get { return m_simulationQuota; }
            set { m_simulationQuota = value; }
        }
        public bool FullCopyMode
        {
            get { return m_fullCopyMode; }
            set { m_fullCopyMode = value; }
        }
        public bool LogDuplicates
        {
            get { return m_logDuplicates; }
            set { m_logDuplicates = value; }
        }

        //
        // logging
        //
        protected bool m_errorHappens = false;
        protected DateTime m_startTime;
        protected DateTime m_endTime;

        protected bool m_simulationMode = false;
        /// <summary>
        /// Defaults apply until the properties above are set; the quota is only stored by this
        /// class.
        /// </summary>
        protected int m_simulationQuota = 10; 
        protected bool m_fullCopyMode = false;
        protected bool m_logDuplicates = false;

        #endregion
        #region error/process log file
        //
        // error logger
        //
        protected ErrorLogger m_errorLogger = null;
        /// <summary>
        /// Set only after the logger has opened and written its header, so a failed open leaves the
        /// previous path in place.
        /// </summary>
        private string m_errorLoggerFile = null;


        //
        // process logger
        //
        protected ProcessLogger m_processLogger = null;
        private string m_processLoggerFile = null;

        /// <summary>
        /// When true, the process logger stays unopened and process writes are sent to the error
        /// log instead.
        /// </summary>
        private bool m_redirectProcessLog = false;
        #endregion
        #region memebers
        //
        // core components
        //
        protected TORLATIX.Core.LOGIC.V9FileStructure m_v9FileStructure = null;
        protected SystemDatabase m_systemDatabase = null;

        protected UserDatabase m_srcUserDatabase = null;
        protected MetaDatabase m_srcMetaDatabase = null;

        protected UserDatabase m_dstUserDatabase = null;
        protected MetaDatabase m_dstMetaDatabase = null;

        protected TORLATIX.Core.Core_ShowProgress m_showProgress = null;

        protected string m_protocolRoot = null;
        protected string m_srcMediaPath = null;


        //
        // scripits
        //
        protected BaseReaderWriter m_scriptor = null;

        #endregion
        #region membersSimple
        //
        public virtual void Dispose()
        {
            // Process log first, then error log; with redirect on the first call does nothing.
            CloseProcessLogger();                                             
            CloseErrorLogger();
        }
        //
        // logging
        //
        protected virtual void WriteLog(string text)
        {
            // When the process log is redirected or not open, WriteProcessText falls back to
            // WriteErrorLine, so the error log then gets the text twice: once as a line and once
            // as text.
            WriteProcessText(text);                                           
            WriteErrorText(text);
        }
        //
        protected virtual void ProgressMessage(string text, Color foreColor, FontStyle style, int option=0)
        {
            // Without a callback, progress output is silently dropped.
            if (m_showProgress != null) m_showProgress(this, text, foreColor, style, option);
        }
        protected virtual void ProgressNumber(string number)
        {
            // Numbers use the fixed green italic style and option 1, unlike ProgressMessage, which
            // defaults to option 0.
            if (m_showProgress != null) m_showProgress(this, number, Color.Green, FontStyle.Italic, 1);
        }

        public String ErrorLogFile
        {
            get { return m_errorLoggerFile; }
        }

        protected ErrorLogger OpenErrorLogger(String filePath)
        {
            // An earlier error logger is disposed first, so only one is ever held.
            CloseErrorLogger();

            try
            {
                m_errorLogger = new ErrorLogger();
                // LogDuplicates is copied at open time; changing the property later does not reach
                // an already open logger.
                m_errorLogger.LogDuplicates = m_logDuplicates;
                m_errorLogger.OpenWriter(filePath, true);
                m_errorLogger.WriteContentInfo();
                m_errorLogger.WriteProgramInfo();

                m_errorLoggerFile = filePath;
                return m_errorLogger;
            }
            catch {}

            // Reached only when opening or writing the header threw; callers get null and writes
            // then depend on m_errorLogger.
            return null;
        }

        /// <summary>
        /// Does not flush, unlike WriteErrorText.
        /// </summary>
        protected void WriteErrorLine(string header = null)
        {
            try
            {
                if (m_errorLogger != null)
                {
                    m_errorLogger.WriteLine(header);
                    m_errorLogger.WriteNewLine();
                }
            }
            catch { }
        }
        protected void WriteErrorText(string text, Exception err = null)
        {
            try
            {
                if (m_errorLogger != null)
                {
                    // Text and exception are handled independently; with both null only the flush
                    // happens.
                    if (text != null)
                    {
                        m_errorLogger.WriteText(text);
                        m_errorLogger.WriteNewLine();
                    }
                    if (err != null)
                    {
                        m_errorLogger.WriteError(err);
                        m_errorLogger.WriteNewLine();

                        // Only a logged exception marks the run as failed; plain text never sets
                        // the flag.
                        m_errorHappens = true;
                    }
                    m_errorLogger.Flush();
                }
            }
            catch { }
        }
        protected void WriteErrorText(string text, BaseObjects obj, ObjectState os, Exception err = null, TORLATIX.ValvaRia.Database.Database database = null)
        {
            try
            {
                if (m_errorLogger != null)
                {
                    // Rollback, the red "!" marker and the error flag happen only when
                    // WriteObjectState reports that it logged something. A database passed here is
                    // rolled back on that path alone, so callers must not rely on this for their
                    // own cleanup. The flag is set first, so a failing rollback still marks the run.
                    if (m_errorLogger.WriteObjectState(obj, os, err))
                    {
                        // Flag and flush come before the progress marker and rollback, so they
                        // survive a failing callback or rollback, whose exceptions the outer catch
                        // swallows.
                        m_errorHappens = true;

                        m_errorLogger.Flush();
                        ProgressMessage("!", Color.Red, FontStyle.Bold, 0);
                        if (database != null) database.Rollback();
                    }
                }
            }
            catch { }
        }

        protected void CloseErrorLogger()
        {
            // The assignment is outside the if, so the field is cleared every time; Dispose is not
            // wrapped in a try, so its exception reaches the caller.
            if (m_errorLogger != null) m_errorLogger.Dispose(); m_errorLogger = null;
        }

        //
        // logging
        //
        public String ProcessLogFile
        {
            get { return m_processLoggerFile; }
        }

        /// <summary>
        /// Returns null both on a failed open and when redirect is requested.
        /// </summary>
        protected ProcessLogger OpenProcessLogger(String filePath, bool redirectProcessLog = false)
        {
            // An earlier process logger is closed first; then the redirect flag is set and stays
            // in force until the next call. While it is on, process lines go to the error log and
            // no process logger is opened.
            CloseProcessLogger();
            m_redirectProcessLog = redirectProcessLog;
            if (!m_redirectProcessLog)
            {
                try
                {
                    m_processLogger = new ProcessLogger();
                    m_processLogger.OpenWriter(filePath, true);
                    m_processLogger.WriteContentInfo();
                    m_processLogger.WriteProgramInfo();

                    m_processLoggerFile = filePath;
                    return m_processLogger;
                }
                catch {}
            }

            return null;
        }
        /// <summary>
        /// Redirected or missing process logger: the header goes to the error log via
        /// WriteErrorLine.
        /// </summary>
        protected void WriteProcessLine(string header = null)
        {
            if (!m_redirectProcessLog && m_processLogger != null)
            {
                try
                {
                    m_processLogger.WriteLine(header);
                    m_processLogger.WriteNewLine();
                }
                catch { }
            }
            else WriteErrorLine(header);
        }
        /// <summary>
        /// The flush flag applies only to the process logger; the error-log fallback ignores it and
        /// does not flush.
        /// </summary>
        protected void WriteProcessText(string text = null, bool flush = true)
        {
            if (!m_redirectProcessLog && m_processLogger != null)
            {
                try
                {
                    m_processLogger.WriteText(text);
                    m_processLogger.WriteNewLine();
                    if (flush) m_processLogger.Flush();
                }
                catch { }
            }
            else WriteErrorLine(text);
        }
        protected void CloseProcessLogger()
        {
            // With redirect on, Close leaves m_processLogger alone; OpenProcessLogger closes an
            // earlier logger before it turns redirect on, so none is left open then.
            if (!m_redirectProcessLog)
            {
                try
                {
                    if (m_processLogger != null) m_processLogger.Dispose();
                }
                catch { }
                // Cleared even if Dispose threw, so a broken logger is not reused.
                m_processLogger = null;
            }
        }
        #endregion
        #region members

        //
        // V9
        //
        public V9FileStructure V9FileStructure
        {
            get { return m_v9FileStructure; }
            set { m_v9FileStructure = value; }
        }

        //
        // databases
        //
        public SystemDatabase SystemDatabase
        {
            get { return m_systemDatabase; }
            set { m_systemDatabase = value; }
        }
        /// <summary>
        /// Source and destination databases are stored as given; nothing here checks that they are
        /// set or that they differ.
        /// </summary>
        public UserDatabase SrcUserDatabase
        {
            get { return m_srcUserDatabase; }
            set { m_srcUserDatabase = value; }
        }
        public MetaDatabase SrcMetaDatabase
        {
            get { return m_srcMetaDatabase; }
            set { m_srcMetaDatabase = value; }
        }
        public UserDatabase DstUserDatabase
        {
            get { return m_dstUserDatabase; }
            set { m_dstUserDatabase = value; }
        }
        public MetaDatabase DstMetaDatabase
        {
            get { return m_dstMetaDatabase; }
            set { m_dstMetaDatabase = value; }
        }

        /// <summary>
        /// Hides the delegate from design-time property grids, which cannot edit a callback.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TORLATIX.Core.Core_ShowProgress ShowProgress
        {
            get { return m_showProgress; }
            set { m_showProgress = value; }
        }
        public string ProtocolRoot
        {
            get { return m_protocolRoot; }
            set { m_protocolRoot = value; }
        }
        public string SrcMediaPath
        {
            get { return m_srcMediaPath; }
            set { m_srcMediaPath = value; }
        }

        #endregion
    }
}
