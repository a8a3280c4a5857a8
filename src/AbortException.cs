/*
 * Exception type with the three standard constructors, marked serializable; it adds no members of
 * its own.
 */
using System;

namespace Plugin.SEM.Infrastructure
{
    [Serializable]
    public class AbortException : Exception
    {
        public AbortException() { }
        public AbortException(string message) : base(message) { }
        public AbortException(string message, Exception innerExeception) : base(message, innerExeception) { }
    }
}
