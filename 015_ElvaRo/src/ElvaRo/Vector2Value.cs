/*
 * A sequentially laid out 2D position with one float value, 8 + 4 = 12 bytes; valueX reads and
 * writes Position.X for callers typed by IXValueContainer.
 */
using System;
using SharpDX.Mathematics.Interop;

namespace ElvaRo
{
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal struct Vector2Value : IXValueContainer
    {
        /// <summary>
        /// Position
        /// </summary>
        public RawVector2 Position;
        /// <summary>
        /// Value
        /// </summary>
        public float Value;

        public const int Size = 12;

        public float valueX
        {
            get
            {
                return this.Position.X;
            }
            set
            {
                this.Position.X = value;
            }
        }

        public Vector2Value(float x, float y,  float value)
        {
            this.Position.X = x;
            this.Position.Y = y;
            this.Value = value;
        }

        public override String ToString()
        {
            // Formats as "x : y Value: v", e.g. "1 : 2 Value: 3" for (1, 2, 3).
            return Position.X.ToString() + " : " + Position.Y.ToString() + " Value: " + Value.ToString();
        }
    }
}
