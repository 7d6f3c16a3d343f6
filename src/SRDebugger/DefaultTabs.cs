/*
 * The tabs available in the debugger: system information, options, console, profiler and bug
 * reporter.
 */
namespace SRDebugger
{
    public enum DefaultTabs
    {
        SystemInformation,
        Options,
        Console,
        Profiler,
        BugReporter
    }
}
