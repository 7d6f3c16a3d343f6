/*
 * Delegate signature for visibility changes, which receives the new visibility flag.
 */
using UnityEngine;

namespace SRDebugger
{
    public delegate void VisibilityChangedDelegate(bool isVisible);
}
