using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions {
    /// <summary>
    /// Intensity point structure for rendering data constuction purposes
    /// </summary>
    [Description("Intensity point structure for rendering data constuction purposes")]
    internal struct IntensityPoint {
        /// <summary>
        /// These four fields are 16 bytes in sequential order with the default layout. Keep this
        /// order if the data is copied into vertex buffers.
        /// </summary>
        public float x;
        public float y;
        public float value;
        /// <summary>
        /// Packed integer color, used alongside value, which feeds palette lookup.
        /// </summary>
        public int color;
    }
}
