using System;
using System.Diagnostics;

using Dorsara.Resources;

namespace Dorsara.Gps {
    /// <summary>
    ///   A general exception class that all exceptions are derived from.
    /// </summary>
    internal abstract class ExceptionBase : ApplicationException {
        // The name of the application that caused the exception
        private string m_appSource;

        /// <summary>
        ///   Creates a new  <see cref="ExceptionBase" />  instance.
        /// </summary>
        /// <param name="Message">
        ///   The error message that explains the reason for the exception.
        /// </param>
        /// <param name="e">
        ///   The exception that is the cause of the current exception. If the  <paramref
        ///    name="e" />   parameter is not a null reference, the
        ///   current exception is raised in a catch block that handles the inner
        ///   exception.
        /// </param>
        public ExceptionBase(string Message, Exception e)
            : base(Message, e) {
            // AppSource defaults to empty; subclasses override the property to name the source
            // used by LogError.
            m_appSource = "";
        }

        /// <summary>
        /// Creates a new ExceptionBase instance with the specified error message.
        /// </summary>
        /// <param name="Message"></param>
        public ExceptionBase(string Message)
            : base(Message) {
            m_appSource = "";
        }

        /// <summary>
        ///   Writes the exception to event log.
        /// </summary>
        internal void LogError() {
            EventLog oEvtLog = new EventLog("Application");
            // The event source is taken from the overridable AppSource, so a subclass decides
            // which name the entry is filed under.
            oEvtLog.Source = this.AppSource;

            // Write it out to the event log.
            oEvtLog.WriteEntry(this.Message, EventLogEntryType.Error);

            // The log handle is released after one write, so each call opens its own handle.
            oEvtLog.Dispose();
        }

        /// <summary>
        ///   Gets the name of the application that caused the exception.
        /// </summary>
        virtual public string AppSource {
            get {
                return m_appSource;
            }
        }
    }
}
