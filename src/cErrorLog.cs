using System;
using System.IO;

namespace VideoGrabber
{
    /// <summary>
    /// Appends one dated line per error to ErrorLog.txt in the program's data folder
    /// (ApplicationData\VideoGrabber), unless DisableLogging is set.
    /// </summary>
    public class cErrorLog
    {
        /// <summary>
        /// All instances write to the same file, so writes are serialised on this lock.
        /// </summary>
        private static readonly object oLock = new object();

        private string m_ClassName = string.Empty;
        private bool m_DisableLogging = false;

        /// <summary>
        /// Names the class in the lines this instance writes.
        /// </summary>
        public string ClassName
        {
            get { return m_ClassName; }
            set { m_ClassName = value; }
        }

        /// <summary>
        /// When true, Write does nothing.
        /// </summary>
        public bool DisableLogging
        {
            get { return m_DisableLogging; }
            set { m_DisableLogging = value; }
        }

        /// <summary>
        /// Full path of the log file.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Program.sApplicationProductWithoutSpace), "ErrorLog.txt");
            }
        }

        public void Write(string sMethod, string sMessage)
        {
            Write(sMethod, sMessage, m_ClassName);
        }

        public void Write(string sMethod, string sMessage, string sClassName)
        {
            if (m_DisableLogging)
            {
                return;
            }
            try
            {
                string sLine = string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}", DateTime.Now, sClassName, sMethod, sMessage);
                lock (oLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, sLine + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not break the caller, which is already
                // handling an error.
            }
        }
    }
}
