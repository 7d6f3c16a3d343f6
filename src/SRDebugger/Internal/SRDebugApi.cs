namespace SRDebugger.Internal
{
    /// <summary>
    /// SRDebugger online EndPoints/API constants
    /// </summary>
    public static class SRDebugApi
    {
        public const string Protocol = "https://";
        /// <summary>
        /// The endpoint is built on HTTPS, so bug reports are sent encrypted.
        /// </summary>
        public const string EndPoint = Protocol + "srdebugger.stompyrobot.uk";
        public const string BugReportEndPoint = EndPoint + "/report/submit";
    }
}
