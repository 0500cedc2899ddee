/*
 * Flag set of text buffer errors, where zero is OK and InvalidAngle takes value 1.
 */
using System;

namespace ElvaRo.RenderingEngine11
{
    [Flags]
    internal enum TextBufferError
    {
        OK = 0,
        InvalidAngle
    }
}
