// Stand-in for the host program's dnUtility library.
using System;
using System.Diagnostics;

namespace dnUtility
{
    /// <summary>
    /// Writes errors of the class T through System.Diagnostics.Trace.
    /// </summary>
    public static class Logger<T>
    {
        public static void Error(Exception exception)
        {
            Trace.TraceError(typeof(T).Name + ": " + exception);
        }
    }
}
