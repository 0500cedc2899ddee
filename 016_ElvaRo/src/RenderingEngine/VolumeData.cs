using System.Collections.Generic;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Draw data of a volume model: the render settings that the engine's UpdateVolume* methods
    /// write and its DrawVolume reads. Each engine derives its own with the device resources.
    /// </summary>
    internal abstract class VolumeData : DrawData
    {
        public float m_smoothness = 1.0f;
        public int m_emptySpaceSkippingSamplingRate;
        public Vector4 m_brtightness = new Vector4(1, 1, 1, 1);
        public Vector4 m_darkness = new Vector4(0, 0, 0, 0);
        public Vector4 m_sliceRangeMin = new Vector4(1, 1, 1, 1);
        public Vector4 m_sliceRangeMax = new Vector4(1, 1, 1, 1);
        public Vector4 m_tresholdsMin = new Vector4(0, 0, 0, 1);
        public Vector4 m_tresholdsMax = new Vector4(1, 1, 1, 1);
        public bool m_ClipColorRange;
        public Vector4 m_ClipColorMin;
        public Vector4 m_ClipColorMax;
        public float m_opacity = 1.0f;
        public RayFunction m_rayFunction = RayFunction.Accumulation;
        public bool m_bUseOITRendering;
        public SamplingRateManager m_samplingRateManager = new SamplingRateManager(200, 1, 1000);

        /// <summary>
        /// The bounding cube, corners at -1 and 1 on each axis; the slice range scales it.
        /// </summary>
        public Vector3ColorInt[] m_boundaries =
        {
            new Vector3ColorInt(-1, -1, -1, 0), new Vector3ColorInt(1, -1, -1, 0),
            new Vector3ColorInt(1, 1, -1, 0), new Vector3ColorInt(-1, 1, -1, 0),
            new Vector3ColorInt(-1, -1, 1, 0), new Vector3ColorInt(1, -1, 1, 0),
            new Vector3ColorInt(1, 1, 1, 0), new Vector3ColorInt(-1, 1, 1, 0)
        };

        /// <summary>
        /// The cube's twelve triangles, two a face.
        /// </summary>
        public uint[] m_index =
        {
            0, 2, 1, 0, 3, 2,
            4, 5, 6, 4, 6, 7,
            0, 1, 5, 0, 5, 4,
            3, 7, 6, 3, 6, 2,
            0, 4, 7, 0, 7, 3,
            1, 2, 6, 1, 6, 5
        };
    }
}
