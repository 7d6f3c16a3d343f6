/*
 * Where the console sits on screen: top or bottom.
 */
namespace SRDebugger
{
    public enum ConsoleAlignment
    {
        Top,
        Bottom
    }
}
