/*
 * Wraps UnityEngine.Debug logging so that each level compiles away unless its symbol is defined.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Dbg
{

    /// <summary>
    /// With Conditional, the calls and the evaluation of their arguments are removed when
    /// LOG_VERBOSE_EXTRA is undefined in the calling build.
    /// </summary>
    [Conditional("LOG_VERBOSE_EXTRA")]
    public static void LogInfo(object message, Object obj = null)
    {
        Debug.Log(message, obj);
    }

    [Conditional("LOG_VERBOSE")]
    public static void Log(object message, Object obj = null)
    {
        Debug.Log(message, obj);
    }

    [Conditional("LOG_WARNINGS")]
    public static void LogWarning(object message, Object obj = null)
    {
        Debug.LogWarning(message, obj);
    }

    [Conditional("LOG_ERRORS")]
    public static void LogError(object message, Object obj = null)
    {
        Debug.LogError(message, obj);
    }

    /// <summary>
    /// Not conditional, so it always logs, and it logs only the message, without the stack trace.
    /// </summary>
    public static void LogException(System.Exception e)
    {
        Debug.LogError(e.Message);
    }

    public static bool isDebugBuild
    {
        get { return Debug.isDebugBuild; }
    }
}
