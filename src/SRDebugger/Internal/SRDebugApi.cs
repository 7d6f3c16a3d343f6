namespace SRDebugger.Internal
{
    /// <summary>
    /// SRDebugger online EndPoints/API constants
    /// </summary>
    public static class SRDebugApi
    {
        public const string Protocol = "http://";
        /// <summary>
        /// The endpoint is built on plain HTTP, so bug reports are sent unencrypted.
        /// </summary>
        public const string EndPoint = Protocol + "srdebugger.stompyrobot.uk";
        public const string BugReportEndPoint = EndPoint + "/report/submit";
    }
}
