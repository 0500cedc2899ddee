// Written from its callers: declared nowhere in any part; only what they use.
using System;
using System.Collections;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Maps
{
    internal static class sealed_namespace
    {
        internal enum NodeFlags : uint
        {
            MA = 0
        }

        internal static class Library
        {
        }
    }
}
