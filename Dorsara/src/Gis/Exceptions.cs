/*
 * Defines a base exception for mapping errors that can write its own message to the Windows
 * Application event log, plus three thin subclasses that only pass a message and an optional inner
 * exception to it.
 */
using System;
using System.Diagnostics;

namespace Dorsara.Gis
{
    internal class ExceptionBase : System.ApplicationException
    {
        private string m_AppSource = "";

        public ExceptionBase(string Message, Exception e)
            : base(Message, e)
        {
        }

        public ExceptionBase(string Message)
            : base(Message)
        {
        }

        /// <summary>
        /// Uses AppSource as the event source; subclasses can override that virtual property to log
        /// under their own source name.
        /// </summary>
        internal void LogError()
        {
            EventLog log = new EventLog("Application");
            log.Source = AppSource;
            log.WriteEntry(this.Message, EventLogEntryType.Error);
            log.Dispose();
        }

        public virtual string AppSource
        {
            get
            {
                return m_AppSource;
            }
        }
    }

    internal class AttributeException : ExceptionBase
    {
        public AttributeException(string Message)
            : base(Message)
        {
        }

        public AttributeException(string Message, Exception e)
            : base(Message, e)
        {
        }
    }

    internal class ShapeException : ExceptionBase
    {
        public ShapeException(string Message)
            : base(Message)
        {
        }

        public ShapeException(string Message, Exception e)
            : base(Message, e)
        {
        }
    }

    internal class ShapeTypeException : ExceptionBase
    {
        public ShapeTypeException(string Message)
            : base(Message)
        {
        }

        public ShapeTypeException(string Message, Exception e)
            : base(Message, e)
        {
        }
    }
}
