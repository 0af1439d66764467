using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Connect.Utils
{
    /// <summary>
    /// The class for log simply.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class Logger : IDisposable
    {
        /// <summary>
        /// The timestamp is in round-trip "o" format, followed by four spaces and the message.
        /// </summary>
        private const string LogFormat = "{0:o}    {1}";
        private StreamWriter writer;
        /// <summary>
        /// Holds the most recently opened instance and is cleared only when that same instance
        /// closes.
        /// </summary>
        private static Logger current;

        private void Dispose(bool disposing)
        {
            // The finalizer path leaves the writer alone, since the StreamWriter may already have
            // been finalized.
            if (!disposing)
                return;

            this.CloseWriter();
        }

        /// <summary>
        /// Calls Dispose(true) to dispose of managed resources and the Dispose(false) 
        /// method to dispose of unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor that calls Dispose(false).
        /// </summary>
        ~Logger()
        {
            this.Dispose(false);
        }


        /// <summary>
        /// Gets the currently open 'Logger'
        /// </summary>
        public static Logger Current
        {
            get { return current; }
            private set { current = value; }
        }

        /// <summary>
        /// Open the logger with the file name.
        /// Only on open, the current static logger using this method instance.
        /// </summary>
        /// <param name="fileName">the file name to log.</param>
        public void Open(string fileName)
        {
            // Opens in append mode, creating the file if it does not exist.
            writer = new StreamWriter(fileName, true);
            // .Net framework v4.6 or later does not handle permissions. handled in another way.
            if (Environment.Version.Major <= 4)
            {
                // The grant runs only where Environment.Version.Major is 4 or lower.
                GrantUsersAccess(fileName);
            }
            // Current is set only after the writer opens, so a failed open leaves the previous
            // Current in place.
            Current = this;
        }


        private static void GrantUsersAccess(string fileName)
        {
            // The ACL is read and written through a DirectoryInfo built on the log file path. The
            // rule gives built-in Users full control.
            DirectoryInfo dirInfo = new DirectoryInfo(fileName);
            var secure = dirInfo.GetAccessControl();
            var usersIdentityReference = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            secure.AddAccessRule(
                new FileSystemAccessRule(
                    usersIdentityReference,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow)
                );
            dirInfo.SetAccessControl(secure);
        }

        private void CloseWriter()
        {
            if (writer == null)
                return;

            // The static is cleared only if it still points here, so closing an older logger
            // leaves a newer Current intact.
            if (Current == this)
                Current = null;

            writer.Dispose();
            writer = null;
        }

        /// <summary>
        /// Saves the log message as a file. log file opens when the class instance created.
        /// </summary>
        /// <param name="message">The string message to be saved.</param>
        public void Log(string message)
        {
            // The timestamp is taken before waiting on the lock, so it records the time of the
            // call.
            DateTime now = DateTime.Now;

            if (writer == null)
                return;

            // Concurrent writes are serialized, and any write or flush error is swallowed instead
            // of reaching the caller.
            lock (this)
            {
                try
                {
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, LogFormat, now, message));
                    // Each line is flushed so that entries reach the file even if the logger is
                    // never disposed.
                    writer.Flush();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
