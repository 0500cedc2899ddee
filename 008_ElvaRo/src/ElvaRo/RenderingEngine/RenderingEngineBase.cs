/*
 * Shared geometry helpers and supporting types for the rendering engines. The main helper turns a
 * polyline into a triangle-strip vertex list. It can add a rounded fan at each interior corner,
 * and it adds repeated vertices where the line is broken by NaN points or split into separate
 * segments. Other helpers find two border points from a texture size and offsets, fill an index
 * buffer from two static border index tables, and binary-search X-ordered arrays. The remaining
 * declarations are message, font-key, enum and vertex-interface types, plus static values set once
 * when the type loads.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.RenderingEngine
{
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        /// <summary>
        /// Finds the Right and Left border points from a texture size and offsets. It passes two
        /// lines through gtaoj.euyjy and lets that call write each out point.
        /// </summary>
        internal static void CalculateBorderPositionsBasedOnTexture(float fLineThickness, float fDesignThickness
            , float fOffset, float fPointSizeX, float fTextureWidth, float fTextureHeight
            , float fOffsetPositionY, out PointFloat Right, out PointFloat Left)
        {
            // These four start at the texture size. Only Rx and Ry are read before Lx and Ly are
            // overwritten, and they act as the texture's direction (width, height).
            float Lx = fTextureWidth, Ly = fTextureHeight
                , Rx = fTextureWidth, Ry = fTextureHeight;

            // Vertical plane
            float VertOffsetY = 0f - fTextureHeight - fOffset;

            // The start point sits half a texture width left of fPointSizeX and at the negated Y
            // offset.
            Vector2 source = new Vector2(fPointSizeX - fTextureWidth / 2f, -fOffsetPositionY);
            // (height, -width) is perpendicular to the texture direction. For a 4x3 texture it
            // normalizes to (0.6, -0.8), and with fOffset 2 the start point moves by (1.2, -1.6).
            Vector2 d = new Vector2(Ry, -Rx);
            d.Normalize();
            PointFloat newVec = new PointFloat(d.X, d.Y) * fOffset;
            source.X += newVec.X;
            source.Y += newVec.Y;

            // The direction now points back along the negated texture diagonal, so the 4x3 case
            // gives (-0.8, -0.6).
            d.X = -Rx;
            d.Y = -Ry;
            d.Normalize();

            // The first segment end lies one combined thickness (line plus design) along that
            // direction from the shifted start.
            Lx = source.X + d.X * (fLineThickness + fDesignThickness);
            Ly = source.Y + d.Y * (fLineThickness + fDesignThickness);

            Right = new PointFloat(fTextureWidth + fOffset, -fTextureHeight - fOffset);
            // Passes a horizontal line at VertOffsetY, running from x = 0 to ten combined
            // thicknesses, together with the segment built above. Right is whatever this call
            // writes back.
            global::gtaoj.euyjy(new PointFloat(0f, VertOffsetY), new PointFloat((fLineThickness + fDesignThickness) * 10f, VertOffsetY),
                new PointFloat(source.X, source.Y), new PointFloat(Lx, Ly), out Right);

            // This segment end is the mirror image of the first, one combined thickness the
            // opposite way. It is paired with the line at y = 0 to produce Left.
            Lx = source.X - d.X * (fLineThickness + fDesignThickness);
            Ly = source.Y - d.Y * (fLineThickness + fDesignThickness);

            Left = new PointFloat(fLineThickness, 0f);
            global::gtaoj.euyjy(new PointFloat(0f, 0f), new PointFloat((fLineThickness + fDesignThickness) * 10f, 0f),
                new PointFloat(source.X, source.Y), new PointFloat(Lx, Ly), out Left);
        }

        /// <summary>
        /// Writes border indices into list starting at iOffset.
        /// </summary>
        internal static void InitializeBorderIndices(uint[] list, uint iIndex, int iOffset)
        {
            // For a positive offset, the fill table is copied as is and iIndex is not added.
            if (0 < iOffset)
            {
                Array.Copy(m_aBorderIndexWithFill, 0, list, iOffset, m_aBorderIndexWithFill.Length);
                return;
            }
            // Otherwise each entry of m_aBorderIndex is shifted by the base vertex index iIndex.
            for (int i = 0; i < m_aBorderIndex.Length; ++i)
            {
                list[iOffset + i] = iIndex + m_aBorderIndex[i];
            }
        }

        /// <summary>
        /// Builds a triangle strip that outlines the polyline at the given thickness, and returns
        /// null when there are fewer than two points. Each drawn segment adds a quad of four
        /// vertices. Gaps and separate segments are joined by repeated vertices, and in connected
        /// mode each interior corner gets a fan that fills the outer side.
        /// </summary>
        internal static TVertex[] CreateLineTriangleStrip<TVertex>(PointFloat[] aPoints, float fLineThickness, int iColorRef, bool bSeparateSegments) where TVertex : IStripVertex
        {
            int iLength = aPoints.Length;
            if (iLength < 2)
            {
                return null;
            }
            // Each edge of the strip is offset half the thickness to either side of the centre
            // line.
            float halfWidth = fLineThickness / 2f;
            List<TVertex> list = new List<TVertex>(iLength * 4);
            Vector2 flip = new Vector2(0f, 0f);
            // TVertex is expected to be a struct. For a class, default(TVertex) is null and
            // setting ColorRef would throw. Each list.Add must also store a copy, because vertexA
            // and vertexB are edited again after being added.
            TVertex vertexA = default(TVertex);
            TVertex vertexB = default(TVertex);
            vertexA.ColorRef = iColorRef;
            vertexB.ColorRef = iColorRef;
            // Set when the next segment must start a new strip piece with repeated vertices (after
            // a NaN gap or when segments are separate).
            bool bBreak = false;
            int iPrev = 0;
            int iNext = iPrev + 1;
            Vector2 prev = global::gtawl.cwnbw(aPoints[iPrev]);
            int iSegment = 0;
            // iSegment counts loop passes, including those that only skip duplicate or NaN points.
            for (; iNext < iLength; iSegment++)
            {
                Vector2 next = global::gtawl.cwnbw(aPoints[iNext]);
                // A point equal to prev is skipped. prev keeps the same value, so no zero-length
                // segment is drawn.
                if (prev.X == next.X && prev.Y == next.Y)
                {
                    iPrev = iNext++;
                }
                else if (float.IsNaN(next.X) || float.IsNaN(next.Y))
                {
                    bBreak = true;
                    while ((float.IsNaN(next.X) || float.IsNaN(next.Y)) && iNext + 1 < aPoints.Length)
                    {
                        next = global::gtawl.cwnbw(aPoints[++iNext]);
                    }
                    iPrev = iNext++;
                    prev = next;
                }
                else
                {
                    // (prev.Y - next.Y, next.X - prev.X) is the segment direction turned 90
                    // degrees.
                    flip.X = prev.Y - next.Y;
                    flip.Y = next.X - prev.X;
                    // For an axis-aligned segment the nonzero component is snapped to ±1, so the
                    // normalized normal is exactly unit length.
                    if (flip.X == 0f) flip.Y = Math.Sign(flip.Y);
                    if (flip.Y == 0f) flip.X = Math.Sign(flip.X);
                    flip.Normalize();
                    bBreak |= bSeparateSegments;
                    // A break is ignored while the list is empty, so a strip never starts with
                    // repeated vertices.
                    bBreak &= 0 < list.Count;
                    if (bBreak)
                    {
                        // Repeating the last vertex of the previous piece, and then the first
                        // vertex of this one, creates zero-area triangles that bridge the jump.
                        list.Add(vertexB);
                    }
                    float fOffsetX = halfWidth * flip.X;
                    float fOffsetY = halfWidth * flip.Y;
                    // signDir keeps vertexA on one side based on the sign of the normal's X
                    // component, and is 1 when that component is zero. For (0,0) to (10,0) with
                    // thickness 2, the normal is (0,1), giving vertices (0,-1), (0,1), (10,-1),
                    // (10,1).
                    float signDir = Math.Sign(flip.X);
                    if (signDir == 0f) signDir = 1f;
                    vertexA.X = prev.X - fOffsetX * signDir;
                    vertexA.Y = prev.Y - fOffsetY * signDir;
                    bool bAddJoint = false;
                    if (bBreak)
                    {
                        bBreak = false;
                        list.Add(vertexA);
                    }
                    else
                    {
                        // A corner fan is added only in connected mode and only when at least one
                        // more point may follow.
                        bAddJoint = !bSeparateSegments && iSegment < iLength - 2;
                    }
                    list.Add(vertexA);
                    vertexB.X = prev.X + fOffsetX * signDir;
                    vertexB.Y = prev.Y + fOffsetY * signDir;
                    list.Add(vertexB);
                    vertexA.X = next.X - fOffsetX * signDir;
                    vertexA.Y = next.Y - fOffsetY * signDir;
                    list.Add(vertexA);
                    vertexB.X = next.X + fOffsetX * signDir;
                    vertexB.Y = next.Y + fOffsetY * signDir;
                    list.Add(vertexB);
                    // In separate mode the points are taken in pairs (0,1), (2,3) and so on. The
                    // loop stops when no full pair is left.
                    if (bSeparateSegments)
                    {
                        iNext = iNext + 1;
                        iPrev = iNext;
                        iNext = iPrev + 1;
                        if (iNext >= aPoints.Length)
                        {
                            break;
                        }
                        // Loading the new start point into next lets the shared prev = next step
                        // at the end of the loop pick it up.
                        next = global::gtawl.cwnbw(aPoints[iPrev]);
                    }
                    else
                    {
                        iPrev = iNext++;
                        if (bAddJoint && iNext < aPoints.Length)
                        {
                            // vertexB is set to the corner centre, so it is the vertex repeated if
                            // a gap is found just after this corner.
                            vertexB.X = next.X;
                            vertexB.Y = next.Y;
                            Vector2 following = global::gtawl.cwnbw(aPoints[iNext]);
                            // Skips points equal to the corner to find the real following point.
                            while (next == following)
                            {
                                if (++iNext >= aPoints.Length)
                                {
                                    break;
                                }
                                following = global::gtawl.cwnbw(aPoints[iNext]);
                            }
                            // NaN points after the corner mean a gap. No fan is drawn, prev jumps
                            // past the gap, and the bottom prev = next step is skipped.
                            while ((float.IsNaN(following.X) || float.IsNaN(following.Y)) && ++iNext < aPoints.Length)
                            {
                                following = global::gtawl.cwnbw(aPoints[iNext]);
                                bBreak = true;
                            }
                            if (bBreak)
                            {
                                prev = following;
                                iPrev = iNext++;
                                continue;
                            }
                            Vector2 d1 = next - prev;
                            Vector2 d2 = following - next;
                            // Axis-aligned directions are snapped to ±1 before normalizing, as for
                            // the segment normal.
                            if (d1.X == 0f) d1.Y = Math.Sign(d1.Y);
                            if (d1.Y == 0f) d1.X = Math.Sign(d1.X);
                            if (d2.X == 0f) d2.Y = Math.Sign(d2.Y);
                            if (d2.Y == 0f) d2.X = Math.Sign(d2.X);
                            d1.Normalize();
                            d2.Normalize();
                            // The 2D cross product shows which way the line turns. When it is zero
                            // (the segments are collinear) no fan is needed.
                            float cross = d1.X * d2.Y - d1.Y * d2.X;
                            if (cross != 0f)
                            {
                                bool sign = 0f < cross;
                                Vector2 h1 = new Vector2(-d1.Y, d1.X) * halfWidth;
                                Vector2 h2 = new Vector2(-d2.Y, d2.X) * halfWidth;
                                // For a positive cross (a left turn) the perpendiculars are
                                // negated so the fan lies on the outer side. With d1 = (1,0), d2 =
                                // (0,1) and corner (10,0), the fan runs from (10,-hw) to
                                // (10+hw,0).
                                if (sign)
                                {
                                    h1 = -h1;
                                    h2 = -h2;
                                }
                                Vector2 ps1 = next + h1;
                                Vector2 pt1 = next + h2;
                                // The control points extend each edge by half the thickness. In
                                // the example above both land at (10+hw,-hw).
                                Vector2 pc1 = ps1 + d1 * halfWidth;
                                Vector2 pc2 = pt1 - d2 * halfWidth;
                                vertexA.X = next.X;
                                vertexA.Y = next.Y;
                                Vector2 pi;
                                // When hnqec reports success, both control points collapse to the
                                // point it returns.
                                if (hnqec(ps1, pc1, pt1, pc2, out pi))
                                {
                                    pc1 = pc2 = pi;
                                }
                                // Rounding can push the dot product of two unit vectors slightly
                                // outside [-1,1], where Acos returns NaN, so it is clamped.
                                float dot = Vector2.Dot(d1, d2);
                                if (dot < -1f) dot = -1f;
                                else if (1f < dot) dot = 1f;
                                // There is one fan step per 10 degrees of turn, plus one. A
                                // 90-degree turn gives n = 10, so 11 curve points. A full reversal
                                // gives Acos = π, and π % π = 0, so n = 1.
                                int n = (int)(Math.Abs(Math.Acos((double)dot)) % Math.PI / Math.PI * 180.0 / 10.0) + 1;
                                // Each sample of the cubic Bezier from ps1 to pt1 is followed by
                                // the corner centre, so the strip forms a fan around the corner.
                                for (int o = 0; o <= n; o++)
                                {
                                    float t = (float)o / (float)n;
                                    float mt = 1f - t;
                                    Vector2 pr = mt * mt * mt * ps1 + 3f * mt * mt * t * pc1 + 3f * (mt * t * t) * pc2 + t * t * t * pt1;
                                    vertexB.X = pr.X;
                                    vertexB.Y = pr.Y;
                                    list.Add(vertexB);
                                    list.Add(vertexA);
                                }
                            }
                            // If duplicates were skipped, iNext steps back to the last duplicate,
                            // so the next loop pass walks to the following point through the
                            // duplicate branch.
                            if (iPrev != iNext - 1)
                            {
                                next = global::gtawl.cwnbw(aPoints[--iNext]);
                            }
                        }
                    }
                    // The end of this segment becomes the start of the next.
                    prev = next;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Binary search over items sorted by ascending Pos.X. Returns the last index whose X is
        /// below fX, or -1 when none is.
        /// </summary>
        internal int FindLastIndexBelow<T>(T[] aItems, float fX) where T : IPositionXYContainer
        {
            int iLow = 0;
            int iHigh = aItems.Length - 1;
            while (iLow != iHigh)
            {
                // Rounding the midpoint up keeps the search moving when iLow = iMid. With X =
                // [1,3,5,7] and fX = 6, the midpoints are 2, then 3, and the result is 2.
                int iMid = (int)Math.Ceiling(((double)iLow + (double)iHigh) / 2.0);
                if (aItems[iMid].Pos.X < fX)
                {
                    iLow = iMid;
                }
                else
                {
                    iHigh = iMid - 1;
                }
            }
            // The range ends on a single candidate that may still not qualify. With fX = 0 the
            // search ends at 0, and since 1 is not below 0 it returns -1.
            if (!(aItems[iLow].Pos.X < fX))
            {
                return -1;
            }
            return iLow;
        }

        /// <summary>
        /// The mirror of FindLastIndexBelow, meant for items sorted by descending Pos.X. Returns
        /// the last index whose X is above fX, or -1.
        /// </summary>
        internal int FindLastIndexAbove<T>(T[] aItems, float fX) where T : IPositionXYContainer
        {
            int iLow = 0;
            int iHigh = aItems.Length - 1;
            while (iLow != iHigh)
            {
                int iMid = (int)Math.Ceiling(((double)iLow + (double)iHigh) / 2.0);
                if (fX < aItems[iMid].Pos.X)
                {
                    iLow = iMid;
                }
                else
                {
                    iHigh = iMid - 1;
                }
            }
            if (!(fX < aItems[iLow].Pos.X))
            {
                return -1;
            }
            return iLow;
        }

        /// <summary>
        /// Stores the flag in fcvvl. Derived engines may override this to apply it.
        /// </summary>
        public virtual void SetLineSmoothing(bool bEnabled)
        {
            fcvvl = bEnabled;
        }

        /// <summary>
        /// Read once when the type is initialized.
        /// </summary>
        internal static int m_iCoreCount = Environment.ProcessorCount;

        internal static int c_ParallelForMinCount = 1000000;

        internal static readonly int m_DefaultMinArcPointCount = 7;

        private static char[] newLine = new char[] { '\n' };
        private static char[] space = new char[] { ' ' };
        private static char[] slash = new char[] { '/' };
        private static char[] doubleBSlash = new char[] { '\\' };
        private static char[] dot = new char[] { '.' };

        private static IntPtr m_pToLibraryUser32 = IntPtr.Zero;

        private static IntPtr m_pToGetDpiForWindow = IntPtr.Zero;

        private static uint[] m_aBorderIndexWithFill = new uint[] { 1, 8, 8, 7, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 8, 7 };
        internal static uint[] m_aBorderIndex = new uint[] { 0, 1, 3, 2, 5, 4, 7, 6, 9, 8, 11, 10, 0, 1 };

        protected struct stFontKey
        {
            internal int iFontFamilyIndex;
            internal int iFontSize;
            internal string sFontName;

            /// <summary>
            /// Uses -1 for both the family index and the size. KeyValid requires an index above 0,
            /// so both Empty and default(stFontKey) are invalid.
            /// </summary>
            internal static stFontKey Empty
            {
                get
                {
                    return new stFontKey { iFontFamilyIndex = -1, iFontSize = -1 };
                }
            }

            internal stFontKey(int iFontFamilyIndex_, int iFontSize_, string sFontNameCurrent_)
            {
                iFontFamilyIndex = iFontFamilyIndex_;
                iFontSize = iFontSize_;
                sFontName = sFontNameCurrent_;
            }

            public bool KeyValid
            {
                get
                {
                    return iFontFamilyIndex > 0;
                }
            }
        }

        [Description("Structure for EngineMessage.")]
        internal struct EngineMessage
        {
            [Description("Message severity level.")]
            internal MessageSeverity eSeverityLevel;
            [Description("Message type.")]
            internal EngineMessageType eType;
            [Description("Message description.")]
            internal string sMessage;
            [Description("Message details.")]
            internal string sDetails;
            [Description("Sender rendering engine.")]
            internal IRenderingEngine SenderRenderingEngine;
            [Description("Source of the error.")]
            internal object Source;
            [Description("Time when error occured.")]
            internal DateTime DateOfError;

            internal EngineMessage(MessageSeverity eSeverityLevel_, EngineMessageType eType_, string sMessage_, string sDetails_, IRenderingEngine SenderRenderingEngine_, object Source_, DateTime DateOfError_)
            {
                eSeverityLevel = eSeverityLevel_;
                eType = eType_;
                sDetails = sDetails_;
                sMessage = sMessage_;
                SenderRenderingEngine = SenderRenderingEngine_;
                Source = Source_;
                DateOfError = DateOfError_;
            }

            /// <summary>
            /// A null sender or source shows as empty text, because ?. yields null and
            /// concatenation treats null as empty.
            /// </summary>
            public override string ToString()
            {
                return "Severity = " + eSeverityLevel.ToString() + ", TYPE = " + eType.ToString() + ", sMessage = "
                    + sMessage + ", Details = " + sDetails + ", Engine = " + SenderRenderingEngine?.ToString()
                    + ", Source = " + Source?.ToString() + ", DateOfError = "  + DateOfError.ToString();
            }
        }

        internal enum EngineSlot : int
        {
            Slot0 = 0,
            Slot2 = 2,
            Slot4 = 4,
            Slot6 = 6,
            Slot8 = 8,
            Slot10 = 10,
            Slot12 = 12,
            Slot14 = 14,
            Slot16 = 16,
            Slot18 = 18,
            Slot20 = 20,
            Slot22 = 22,
            Slot24 = 24,
            Slot26 = 26,
            Slot28 = 28,
            Slot30 = 30,
            Slot32 = 32,
            Slot34 = 34,
            Slot36 = 36,
            Slot38 = 38,
            Slot40 = 40,
            Slot42 = 42,
            Slot44 = 44,
            Slot45 = 45,
            Slot88 = 88,
            Slot90 = 90,
            Slot104 = 104,
            Slot106 = 106,
            Slot108 = 108,
            Slot110 = 110,
            Slot111 = 111,
            Slot112 = 112,
            Slot113 = 113,
            Slot114 = 114,
            Slot115 = 115,
            Slot116 = 116,
            Slot117 = 117,
            Slot118 = 118,
            Slot119 = 119,
        }

        [Description("Surface series fill style")]
        internal enum SurfaceSeriesFillStyle
        {
            [Description("No fill.")]
            NoFill = 0,
            [Description("Coloring is made from surface data point array colors.")]
            PerPointDataArray = 1,
            [Description("Single color tone applied over base color.")]
            SingleColorTone = 2,
            [Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
            PalettedByY = 3,
            [Description("Paletted by Value field, various colors set by the palette.")]
            PalettedByValue = 4,
            [Description("Fill with bitmap.")]
            Bitmap = 5
        }

        protected enum GraphicsVendorId
        {
            Intel = 32902,//0x00008086
            IntelAlternative = 32903,//0x00008087
            IntelLegacy = 5692,//0x0000163C
        }

        internal enum RenderingAPI
        {
            EffectiveRendering,
            SimulatedRendering_3D,
            SimulatedRendering_2D,
        }

        internal struct TransitionColorData
        {
            internal ColorRD TransitionC0;
            internal ColorRD TransitionC1;
            internal ColorRD TransitionC2;
            internal float TransitionP;
            internal ColorRD TransitionColor;
        }

        [Description("Array process info for a thread")]
        internal struct ThreadArrayProcessInfo
        {
            [Description("Start array index")]
            internal int iStart;
            [Description("Count to process within the array")]
            internal int iCount;
        }

        internal delegate void EngineMessageEventHandler(EngineMessage em);

        /// <summary>
        /// The vertex contract CreateLineTriangleStrip writes through: a position plus a colour
        /// reference.
        /// </summary>
        public interface IStripVertex
        {
            float X
            {
                get;
                set;
            }
            float Y
            {
                get;
                set;
            }
            int ColorRef
            {
                get;
                set;
            }
        }
    }
}
