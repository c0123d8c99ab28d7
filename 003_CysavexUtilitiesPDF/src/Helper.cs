/*
 * Shared state and logging for the run: command-line settings, the cancel flag, the exit status
 * and a log file in the temp folder. The LogMsg overloads send messages to the window through
 * FormMain's delegate when screen logging is on, and most also append them to the file, which
 * stays open until LogMsgClose.
 */
using System.IO;

namespace Cysavex.Utilities.PDF
{
    static class Helper
    {
        public enum ExitCode
        {
            EsitoPositivo = 0,
            AppInterrotta = 90,
            AppErrori = 99
        }
        static StreamWriter logMessage = null;
        internal static bool logVideo = true;
        internal static string dirInput = null;
        internal static bool SiSingoloFile = false;
        internal static bool cancelApp = false;
        internal static int ExitStato
        {
            get { return Helper.exitstato; }
            set { Helper.exitstato = value; }
        }
        /// <summary>
        /// Starts as AppErrori and becomes success only after a conversion run completes, so any
        /// failure or cancel leaves 99.
        /// </summary>
        internal static int exitstato = (int)ExitCode.AppErrori;

        public static void LogMsg(string message)
        {
            LogMsg(message, MessageTip.Info);
        }
        /// <summary>
        /// Reached only when a bool is passed explicitly; it writes to the screen alone, replacing
        /// the last row, never to the file.
        /// </summary>
        public static void LogMsg(string message, bool modifica = false)
        {
            if (logVideo)
                FormMain.m_lstViewLogDelegate(message, MessageTip.Info, true);
        }
        public static void LogMsg(string message, MessageTip tipMess)
        {
            if (logVideo)
                FormMain.m_lstViewLogDelegate(message, tipMess, false);
            if (logMessage == null)
            {
                // Opened on first use; a plain StreamWriter overwrites the file, so a reopen after
                // LogMsgClose starts it empty.
                logMessage = new StreamWriter(Path.Combine(Path.GetTempPath(), "SolnoTo.log"));
            }
            logMessage.WriteLine(message);
            logMessage.Flush();
        }
        public static void LogMsgClose()
        {
            if (logMessage != null)
            {
                logMessage.Close();
                logMessage = null;
            }
        }
        /// <summary>
        /// Empties the folder but keeps it: top-level files first, then each subfolder with its
        /// contents; a failed delete throws to the caller.
        /// </summary>
        public static void SvuotaDir(DirectoryInfo directory)
        {
            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

    }
}
