/*
 * Lets hashed collections key text buffers by TextSettings, using the struct's own hash and
 * RenderingEquals, so alignment and colour never split an entry.
 */
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.IO;
using SharpDX.Mathematics;
using System.Drawing;
using System.Runtime;
using System.Windows;
using ElvaRo.RenderingEngine;
using RectangleF = SharpDX.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>Comparer for TextSettings</summary>
    internal class TextSettingsComparer : System.Collections.Generic.EqualityComparer<TextSettings>
    {
        public TextSettingsComparer() : base()
        {
        }
        public override int GetHashCode(TextSettings settings)
        {
            return settings.GetHashCode();
        }

        /// <summary>
        /// a is the cached side and b the request.
        /// </summary>
        public override bool Equals(TextSettings a, TextSettings b)
        {
            return a.RenderingEquals(b);
        }
    }
}
