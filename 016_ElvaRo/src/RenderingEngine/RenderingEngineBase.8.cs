using System;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal abstract partial class RenderingEngineBase
    {
        /// <summary>
        /// Hard-edged normals for non-indexed triangles, as CalculateNormalsForNonIndexedTrianglesForPointFloat3D
        /// does for PointFloat3DNormal: each triangle of a list (or each group of four of a strip)
        /// gets the normal of its first three vertices, -(v1 x v2) normalized, or +(v1 x v2) with
        /// oppositeDirection.
        /// </summary>
        public static void CalculateNormalsForNonIndexedTriangles<T>(T[] vertices, bool oppositeDirection, bool triangleList) where T : IPositionContainer, INormalContainer
        {
            if (vertices == null)
                return;
            float dirMult = oppositeDirection ? -1.0f : 1.0f;
            int step = triangleList ? 3 : 4;
            for (int i = 0; i + 2 < vertices.Length; i += step)
            {
                Vector3 p1 = vertices[i].Position;
                Vector3 normal = Vector3.Cross(vertices[i + 1].Position - p1, vertices[i + 2].Position - p1);
                float length = normal.Length();
                if (length != 0)
                    normal *= -dirMult / length;
                vertices[i].Normal = normal;
                vertices[i + 1].Normal = normal;
                vertices[i + 2].Normal = normal;
                if (!triangleList && i + 3 < vertices.Length)
                    vertices[i + 3].Normal = normal;
            }
        }

        /// <summary>
        /// The low and high border lines of a high-low area, from its columns, as the GDI device
        /// builds them: each column adds its first value, its minimum and maximum when they lie 2
        /// or more pixels apart (the high maximum one pixel further), and its last value when it
        /// differs from the first. The first coordsSkipCountFromBeginning columns are left out;
        /// with dataBreaking, an empty column ends a line and the next column starts a new one.
        /// The list holds the low lines first, then the high lines, and always at least two
        /// entries: low then high, with null for a line that is not drawn.
        /// </summary>
        protected List<DrawData> MakeHighLowLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            var lows = new List<List<PointFloat>>();
            var highs = new List<List<PointFloat>>();
            bool low = drawMin && 0 < widthLow;
            bool high = drawMax && 0 < widthHigh;
            List<PointFloat> min = null, max = null;
            int start = Math.Max(0, coordsSkipCountFromBeginning);
            for (int i = start; aCoords != null && i < aCoords.Length; i++)
            {
                DrawColumnForArea c = aCoords[i];
                if (dataBreaking && c.iPointsInColumn == 0)
                {
                    min = max = null;
                    continue;
                }
                if (low)
                {
                    if (min == null) lows.Add(min = new List<PointFloat>());
                    min.Add(new PointFloat(c.iX, c.fFirstLowY));
                    if (2 <= c.fLowMaxY - c.fLowMinY)
                    {
                        min.Add(new PointFloat(c.iX, c.fLowMinY));
                        min.Add(new PointFloat(c.iX, c.fLowMaxY));
                    }
                    if (c.fLastLowY != c.fFirstLowY)
                        min.Add(new PointFloat(c.iX, c.fLastLowY));
                }
                if (high)
                {
                    if (max == null) highs.Add(max = new List<PointFloat>());
                    max.Add(new PointFloat(c.iX, c.fFirstHighY));
                    if (2 <= c.fHighMaxY - c.fHighMinY)
                    {
                        max.Add(new PointFloat(c.iX, c.fHighMinY));
                        max.Add(new PointFloat(c.iX, c.fHighMaxY + 1f));
                    }
                    if (c.fLastHighY != c.fFirstHighY)
                        max.Add(new PointFloat(c.iX, c.fLastHighY));
                }
            }
            var result = new List<DrawData>();
            foreach (List<PointFloat> line in lows)
                result.Add(MakeLineDrawData(line.ToArray(), false, widthLow, linePatternLow, patternScaleLow, aaLow, colorLow, joinMiteringLow, true, false));
            if (lows.Count == 0)
                result.Add(null);
            foreach (List<PointFloat> line in highs)
                result.Add(MakeLineDrawData(line.ToArray(), false, widthHigh, linePatternHigh, patternScaleHigh, aaHigh, colorHigh, joinMiteringHigh, true, false));
            if (highs.Count == 0)
                result.Add(null);
            return result;
        }
    }
}
