/*
 * Holds volume rendering parameters as eight SharpDX Vector4 fields followed by scalar settings.
 * Sequential layout keeps the fields in declaration order in memory, so reordering or inserting
 * fields changes the byte layout.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace ElvaRo
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ConstantVolumeBufferParam
    {
        public Vector4 Brtightness;
        public Vector4 Darkness;
        public Vector4 SliceRangeMax;
        public Vector4 SliceRangeMin;
        public Vector4 TresholdsMax;
        public Vector4 TresholdsMin;
        public Vector4 ClipColorMin;
        public Vector4 ClipColorMax;

        public bool ClipColorRange;
        public float Opacity;
        public float Smoothenss;
        public int Steps;
        public int EmptySpaceSkippingSteps;


    }
}
