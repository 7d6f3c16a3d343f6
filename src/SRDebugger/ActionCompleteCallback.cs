namespace SRDebugger
{
    /// <summary>
    /// Callback for actions that have a True/False result (e.g. ExportOptions)
    /// </summary>
    public delegate void ActionCompleteCallback(bool success);
}
