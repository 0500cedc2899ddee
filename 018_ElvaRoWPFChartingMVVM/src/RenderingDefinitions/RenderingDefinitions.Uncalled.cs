// Out of the build: the first-commit LineStyleDrawDataInfo of RenderingDefinitions.cs, kept verbatim. It repeats the core's
// ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo (016 src/RenderingDefinitions/RenderingEnums.cs :1031, same two primitive counts
// under PrimitiveCountForLine/PrimitiveCountForJoint) in the same namespace; the engine's CalcPolyLineStyleDrawDataInfo returns the core's.
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions {
    /// <summary>
    /// Line style draw data info.
    /// </summary>
    [Description("Line style draw data info.")]
    internal struct LineStyleDrawDataInfo {
        /// <summary>
        /// Primitive count for line.
        /// </summary>
        [Description("Primitive count for line.")]
        public int primitiveCountLine;
        /// <summary>
        /// Primitive count for joint.
        /// </summary>
        [Description("Primitive count for joint.")]
        public int primitiveCountJoint;
    }
}
