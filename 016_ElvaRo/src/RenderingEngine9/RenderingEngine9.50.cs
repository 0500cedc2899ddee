using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using RenderState = SharpDX.Direct3D9.RenderState;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Members of the Direct3D 9 engine that its callers use and no copy of the engine holds.
    /// What the Direct3D 9 engine has no drawing for throws NotSupportedException; those charts
    /// need the Direct3D 11 engine.
    /// </summary>
    internal partial class RenderingEngine9
    {
        /// <summary>
        /// The chart that owns the engine; effect resources are looked up in its namespace.
        /// </summary>
        internal object m_chart;

        public override void SetRenderState<T>(RenderingDefinitions.RenderState state, T value)
        {
            SetRenderState(state, value.ToInt32(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Draws the data into the stencil buffer with the reference value 0, which clears the area
        /// that DrawDataAsStencil marked, and leaves the stencil test on.
        /// </summary>
        public override void ClearDataFromStencil(DrawData dd)
        {
            if (dd == null)
                return;
            m_dxDevice.SetRenderState(RenderState.StencilEnable, true);
            m_dxDevice.SetRenderState(RenderState.StencilFunc, Compare.Always);
            m_dxDevice.SetRenderState(RenderState.StencilRef, 0);
            m_dxDevice.SetRenderState(RenderState.StencilPass, StencilOperation.Replace);
            m_dxDevice.SetRenderState(RenderState.ZWriteEnable, false);
            DrawWithDrawData(dd);
            m_dxDevice.SetRenderState(RenderState.ZWriteEnable, true);
        }

        public override void DisableStencil()
        {
            m_dxDevice.SetRenderState(RenderState.StencilEnable, false);
        }

        /// <summary>
        /// The 3D axis draw data is not made by this engine (Initialize3DAxisDrawData gives none),
        /// so there are no vertices to allocate.
        /// </summary>
        public override void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData)
        {
            drawData = null;
        }

        public override void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color)
        {
        }

        /// <summary>
        /// Replaces ddRef with a new single-color line; the engine picks no special line type.
        /// </summary>
        public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            MakeLineDrawData(ref ddRef, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, null);
            return LineDrawDataType.Undefined;
        }

        public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData drawData, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            if (colors != null)
                throw new NotSupportedException("Lines with a color a point need the Direct3D 11 engine.");
            return MakeLineDrawData(preferredDDType, ref drawData, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
        }

        public override List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            return MakeHighLowLineDrawData(aCoords, drawMin, drawMax, dataBreaking, widthLow, linePatternLow, patternScaleLow, aaLow, joinMiteringLow, colorLow, widthHigh, linePatternHigh, patternScaleHigh, aaHigh, joinMiteringHigh, colorHigh, coordsSkipCountFromBeginning);
        }

        /// <summary>
        /// A single-color 3D line: each point gets the color.
        /// </summary>
        public override DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            ColorRD[] colors = coordsW == null ? null : Enumerable.Repeat(color, coordsW.Length).ToArray();
            return MakeLineDrawData3D(coordsW, separateLines, width, lineOptimization, linePattern, patternScale, aa, colors, lineJointMitering);
        }

        public override void MakeLineSegmentsDrawData(ref DrawData dd, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color)
        {
            throw new NotSupportedException("Line segments need the Direct3D 11 engine.");
        }

        public override DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color)
        {
            throw new NotSupportedException("Point draw data needs the Direct3D 11 engine.");
        }

        public override DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points, ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown)
        {
            throw new NotSupportedException("Stock rectangles need the Direct3D 11 engine.");
        }

        public override DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int texture, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false)
        {
            throw new NotSupportedException("Textured rectangles need the Direct3D 11 engine.");
        }

        public override void UpdatePaletteBuffers(float[] values, int[] color)
        {
            throw new NotSupportedException("Palette buffers need the Direct3D 11 engine.");
        }

        /// <summary>
        /// Transformed vertices (Z 0, RHW 1) of the same positions and colors.
        /// </summary>
        internal static Colored2DVertexDirectX[] ConvertFastVerticesToVertices(FastColored2DVertexDirectX[] vertices)
        {
            if (vertices == null)
                return null;
            var result = new Colored2DVertexDirectX[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                result[i] = new Colored2DVertexDirectX(vertices[i].X, vertices[i].Y, vertices[i].Color);
            return result;
        }

        /// <summary>
        /// Transformed vertices of the same positions, opaque white: paletted vertices carry a
        /// value, not a color.
        /// </summary>
        internal static Colored2DVertexDirectX[] ConvertFastVerticesToVertices(FastPaletted2DVertexDirectX[] vertices)
        {
            if (vertices == null)
                return null;
            var result = new Colored2DVertexDirectX[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                result[i] = new Colored2DVertexDirectX(vertices[i].X, vertices[i].Y, -1);
            return result;
        }

        internal static void ConvertFastVerticesToVertices(FastPaletted2DVertexDirectX[] vertices, ref Colored2DVertexDirectX[] result)
        {
            result = ConvertFastVerticesToVertices(vertices);
        }

        internal static void ConvertFastVerticesToVertices(FastColored2DVertexDirectX[] vertices, ref Colored2DVertexDirectX[] result)
        {
            result = ConvertFastVerticesToVertices(vertices);
        }
    }
}
