/*
 * Logs through System.Diagnostics.Trace, one line per call: the message type, then the action or
 * variable name, then the message. Enum values print by their names.
 */
using System;
using System.Diagnostics;

namespace Fenleria.OnePlaceMail.API.Core
{
    public enum OPMLogMessageType
    {
        Information,
        Error
    }

    public enum OPMLogMessageAction
    {
        Function,
        Exit,
        Execute
    }

    // Writes one line for each message to the trace listeners
    public static class OPMLog
    {
        public static void RecordLogMessage(OPMLogMessageType type, OPMLogMessageAction action, string message)
        {
            // For example, Information and Execute with "start" write "Information Execute:
            // start".
            Trace.WriteLine(type + " " + action + ": " + message);
        }

        public static void RecordVariableLogMessage(OPMLogMessageType type, string name, object value)
        {
            Trace.WriteLine(type + " " + name + " = " + value);
        }

        public static void RecordErrorLogMessage(OPMLogMessageType type, OPMLogMessageAction action, string message, Exception exception)
        {
            // String concatenation calls the exception's ToString, so its stack trace is written
            // too.
            Trace.WriteLine(type + " " + action + ": " + message + ": " + exception);
        }
    }
}
