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
        /// differs from the first. The first coordsSkipCountFromBeginning columns are left out.
        /// With dataBreaking, an empty column breaks the line: it is then drawn as separate
        /// segments. The list holds two entries, low then high, with null for a line that is not
        /// drawn.
        /// </summary>
        protected List<DrawData> MakeHighLowLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            var min = new List<List<PointFloat>>();
            var max = new List<List<PointFloat>>();
            bool low = drawMin && 0 < widthLow;
            bool high = drawMax && 0 < widthHigh;
            bool newPiece = true;
            for (int i = Math.Max(0, coordsSkipCountFromBeginning); aCoords != null && i < aCoords.Length; i++)
            {
                DrawColumnForArea c = aCoords[i];
                if (dataBreaking && c.iPointsInColumn == 0)
                {
                    newPiece = true;
                    continue;
                }
                if (newPiece)
                {
                    min.Add(new List<PointFloat>());
                    max.Add(new List<PointFloat>());
                    newPiece = false;
                }
                List<PointFloat> l = min[min.Count - 1], h = max[max.Count - 1];
                l.Add(new PointFloat(c.iX, c.fFirstLowY));
                if (2 <= c.fLowMaxY - c.fLowMinY)
                {
                    l.Add(new PointFloat(c.iX, c.fLowMinY));
                    l.Add(new PointFloat(c.iX, c.fLowMaxY));
                }
                if (c.fLastLowY != c.fFirstLowY)
                    l.Add(new PointFloat(c.iX, c.fLastLowY));
                h.Add(new PointFloat(c.iX, c.fFirstHighY));
                if (2 <= c.fHighMaxY - c.fHighMinY)
                {
                    h.Add(new PointFloat(c.iX, c.fHighMinY));
                    h.Add(new PointFloat(c.iX, c.fHighMaxY + 1f));
                }
                if (c.fLastHighY != c.fFirstHighY)
                    h.Add(new PointFloat(c.iX, c.fLastHighY));
            }
            return new List<DrawData>
            {
                low ? MakePiecesLineDrawData(min, widthLow, linePatternLow, patternScaleLow, aaLow, colorLow, joinMiteringLow) : null,
                high ? MakePiecesLineDrawData(max, widthHigh, linePatternHigh, patternScaleHigh, aaHigh, colorHigh, joinMiteringHigh) : null
            };
        }

        /// <summary>
        /// One piece is drawn as a polyline; several as the separate segments of each piece.
        /// </summary>
        private DrawData MakePiecesLineDrawData(List<List<PointFloat>> pieces, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering)
        {
            if (pieces.Count == 0)
                return null;
            if (pieces.Count == 1)
                return MakeLineDrawData(pieces[0].ToArray(), false, width, linePattern, patternScale, aa, color, jointMitering, true, false);
            var segments = new List<PointFloat>();
            foreach (List<PointFloat> piece in pieces)
            {
                for (int i = 1; i < piece.Count; i++)
                {
                    segments.Add(piece[i - 1]);
                    segments.Add(piece[i]);
                }
            }
            return segments.Count == 0 ? null : MakeLineDrawData(segments.ToArray(), true, width, linePattern, patternScale, aa, color, jointMitering, true, false);
        }
    }
}
