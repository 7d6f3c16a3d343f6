/*
 * The four screen corners a pinned element can be aligned to.
 */
namespace SRDebugger
{
    public enum PinAlignment
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
