/*
 * Builds vertex data for filled 2D shapes, 2D and 3D line lists and gradient rectangles, and
 * stores it in a material container. The create methods always make a new container; the change
 * and draw methods make one only when the passed reference does not already hold one of the right
 * type. Fixed markers are laid out as hand-placed triangles around a centre point. The polygon
 * methods turn caller points into triangle lists, and can swap two corners of each triangle to
 * reverse its winding. Every 2D method branches on mtqcv: when it is true the BasicVertex2D array
 * is kept in vertices, and otherwise the data goes into verticesDirect, either through
 * ToDirectVertices or, for primitives and lines, written in place with rhw set.
 */
using System;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo
{
    namespace RenderingEngine
    {
		/// <summary>
		/// <para>DirectX9 Rendering engine for LanneRen.</para>
		/// </summary>
		internal partial class _RenderingEngine_DirectX9 : RenderingEngineBase
		{
            #region SHAPE APIs
            /// <summary>
            /// Returns a new container holding one marker of the given shape, centred on location
            /// and sized from size, whose Width and Height are full extents. Each hand-built case
            /// fills vertices as a plain triangle list, three entries per triangle, with index
            /// advancing one slot per vertex. The array lengths (3, 18, 60) must match the number
            /// of assignments exactly, or an IndexOutOfRangeException follows.
            /// </summary>
            public override DrawingGeometryMaterialContainer ShapeCreate(PointFloat location, SizeFloat size, eMarkerShape shape, ColorRD fillindColor)
            {
                MaterialContainer_DirectX mc = null;
                BasicVertex2D[] vertices = null;
                // The fill colour index is computed once and used by every vertex except the dark
                // bands of Cube and Sphere.
                int fillIndexColor = fillindColor.ToColorIndex();
                mc = new MaterialContainer_DirectX(this);
                mc.materialProperties = MaterialProperties.Primitives;
                // This single-point list is used only by the Cross and Diamond delegations.
                PointFloat[] pointList = new PointFloat[] { location };
                int index = 0;
                // Default box edges around location. left holds the larger x (location.X plus half
                // the width) and right the smaller; top holds the larger y and bottom the smaller.
                // For location (10,10) and size 20x20 this gives left 20, right 0, top 20 and
                // bottom 0. Circle and Cube recompute the same values and Sphere replaces them.
                float left = location.X + size.Width / 2;
                float right = left - size.Width;
                float top = location.Y + size.Height / 2;
                float bottom = top - size.Height;
                // A shape value with no case below leaves vertices null, and that null is what
                // gets stored or passed to ToDirectVertices.
                switch (shape)
                {
                    case eMarkerShape.Circle:
                        {
                            // The circle is approximated by an octagon cut into six triangles: two
                            // on the larger-x side, a central rectangle split into two, and two on
                            // the smaller-x side. For location (0,0) and size 20x20 the octagon's
                            // corners are (10,±6), (5,±10), (-5,±10) and (-10,±6).
                            vertices = new BasicVertex2D[18];
                            left = location.X + size.Width / 2;
                            right = left - size.Width;
                            top = location.Y + size.Height / 2;
                            bottom = top - size.Height;

                            // The slanted edges start a quarter of the width in from each side and
                            // a fifth of the height in from the top and bottom, so a 20x20 marker
                            // uses offsets of 5 and 4.
                            float midLeft = size.Width / 4;
                            float midTop = size.Height / 5;

                            float xx = left - midLeft;
                            float ax = right + midLeft;
                            float yy = top - midTop;
                            float by = bottom + midTop;

                            // These two triangles cover the strip between x = left and x = xx. The
                            // first is a wedge from the vertical edge (left, by)-(left, yy) up to
                            // (xx, top), and the second runs from that edge down to (xx, bottom).
                            vertices[index++] = new BasicVertex2D(left, by, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(left, yy, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(xx, top, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(left, by, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(xx, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(xx, bottom, fillIndexColor);

                            // The central rectangle spans xx to ax over the full height and is
                            // split along its diagonal from (xx, bottom) to (ax, top).
                            vertices[index++] = new BasicVertex2D(xx, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(ax, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(xx, bottom, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(ax, bottom, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(xx, bottom, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(ax, top, fillIndexColor);

                            // Mirror of the first strip, on the smaller-x side between ax and
                            // right.
                            vertices[index++] = new BasicVertex2D(ax, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, yy, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(ax, bottom, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right, yy, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, by, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(ax, bottom, fillIndexColor);
                        }
                        break;
                    case eMarkerShape.Triangle:
                        {
                            // Narrow triangle with its apex at location.Y - H/2 and its base at
                            // location.Y + H/2. The base reaches only a quarter of the width
                            // either side, so a 20x20 marker at (0,0) has corners (0,-10), (5,10)
                            // and (-5,10).
                            vertices = new BasicVertex2D[3];
                            vertices[index++] = new BasicVertex2D(location.X, location.Y - size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X + size.Width / 4, location.Y + size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X - size.Width / 4, location.Y + size.Height / 2, fillIndexColor);
                        }
                        break;
                    case eMarkerShape.Cube:
                        {
                            // The cube is drawn as two bands of ten triangles each. A band in the
                            // fill colour runs from the bottom4 to bottom6 rows up to the top3 to
                            // top rows. A darker band runs from those same lower rows down to
                            // bottom. Both outer edges step outward toward the middle columns.
                            vertices = new BasicVertex2D[60];
                            // Columns step by a seventh of the width and rows by a twentieth of
                            // the height. For size 70x40 at (0,0) the columns are left 35, width22
                            // 25, width23 15, right3 -15, right2 -25 and right -35. The rows are
                            // top 20, top2 18, top3 16, bottom -20, bottom2 -18, bottom3 -16,
                            // bottom4 -14, bottom5 -12 and bottom6 -10.
                            float width20 = size.Width / 7;
                            float width21 = size.Height / 20;
                            left = location.X + size.Width / 2;
                            right = left - size.Width;
                            top = location.Y + size.Height / 2;
                            bottom = top - size.Height;

                            // The six columns in order are left, width22, width23, right3, right2
                            // and right. The span from width23 to right3 is the wide middle, 30
                            // units in the 70x40 example.
                            float width22 = left - width20;
                            float width23 = left - width20 * 2;
                            float right2 = right + width20;
                            float right3 = right + width20 * 2;

                            // The top rows step down from top by one and two row heights, and the
                            // bottom rows step up from bottom by one to five.
                            float top2 = top - width21;
                            float top3 = top - width21 * 2;
                            float bottom2 = bottom + width21;
                            float bottom3 = bottom + width21 * 2;
                            float bottom4 = bottom + width21 * 3;
                            float bottom5 = bottom + width21 * 4;
                            float bottom6 = bottom + width21 * 5;

                            //light face
                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(left, top3, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);

                            // Each pair of neighbouring columns adds two triangles to the light
                            // band. Its outer edge rises from top3 at the outer columns to top at
                            // the middle columns, and its lower edge rises from bottom4 to bottom6
                            // the same way. In the 70x40 example that is 16, 18, 20 along the top
                            // and -14, -12, -10 along the lower edge.
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(left, top3, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, top3, fillIndexColor);

                            //Dark face
                            int fillIndexColorDark = ColorRD.FromArgb((3 * fillindColor.R / 4), (3 * fillindColor.G / 4), (3 * fillindColor.B / 4)).ToColorIndex();

                            // The dark shade scales each RGB channel to three quarters before
                            // ToColorIndex, so a channel of 200 becomes 150. The dark triangles
                            // reuse the light band's lower edge (bottom4 to bottom6) as their
                            // upper edge, so the two bands meet without a gap.
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);

                            // Lower part of the dark band: a full-width rectangle between bottom4
                            // and bottom3, then tapered rows down to bottom2 at the width22 and
                            // right2 columns and to bottom at the middle columns. The outer edge
                            // is therefore lowest in the middle: -16, -18, -20 in the 70x40
                            // example.
                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width23, bottom, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width23, bottom, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom, fillIndexColorDark);
                        }
                        break;
                    case eMarkerShape.Cross:
                        {
                            // The cross is delegated to CalculateShapeVertices, with location as
                            // the single point, the fill colour for both colour arguments, and
                            // solid filling. The returned array takes the place of a hand-built
                            // layout.
                            vertices = CalculateShapeVertices(pointList, ShapeGeometry.Cross, null, true, size.Width, size.Height, 0, 0, (ShapeColor)fillIndexColor, (ShapeColor)fillIndexColor, ShapeFillPattern.SolidFilling);
                        }
                        break;
                    case eMarkerShape.TriangleWide:
                        {
                            // Same as Triangle, but the base reaches a full half width either
                            // side, so a 20x20 marker at (0,0) has corners (0,-10), (10,10) and
                            // (-10,10).
                            vertices = new BasicVertex2D[3];
                            vertices[index++] = new BasicVertex2D(location.X, location.Y - size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X + size.Width / 2, location.Y + size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X - size.Width / 2, location.Y + size.Height / 2, fillIndexColor);
                        }
                        break;
                    case eMarkerShape.TriangleDown:
                        {
                            // Triangle mirrored through location.Y, with the apex at location.Y +
                            // H/2 and the base at location.Y - H/2. The two base corners are
                            // listed in the opposite x order to Triangle, which keeps the same
                            // winding sign after the mirror.
                            vertices = new BasicVertex2D[3];
                            vertices[index++] = new BasicVertex2D(location.X, location.Y + size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X - size.Width / 4, location.Y - size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X + size.Width / 4, location.Y - size.Height / 2, fillIndexColor);
                        }
                        break;
                    case eMarkerShape.TriangleDownWide:
                        {
                            // Wide form of TriangleDown: the base corners sit at ±W/2 and are
                            // listed in the same order.
                            vertices = new BasicVertex2D[3];
                            vertices[index++] = new BasicVertex2D(location.X, location.Y + size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X - size.Width / 2, location.Y - size.Height / 2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(location.X + size.Width / 2, location.Y - size.Height / 2, fillIndexColor);
                        }
                        break;
                    case eMarkerShape.Sphere:
                        {
                            // Sphere reuses the Cube layout with narrower proportions. The outer
                            // columns sit a third of the width from the centre, so the shape spans
                            // two thirds of size.Width, and columns step by a fifteenth of the
                            // width. For size 60x40 at (0,0) the columns are left 20, width22 16,
                            // width23 12, right3 -12, right2 -16 and right -20, with the same row
                            // heights as Cube.
                            vertices = new BasicVertex2D[60];
                            float width20 = size.Width / 15;
                            float width21 = size.Height / 20;
                            left = location.X + size.Width / 3;
                            right = location.X - size.Width / 3;
                            top = location.Y + size.Height / 2;
                            bottom = top - size.Height;

                            float width22 = left - width20;
                            float width23 = left - width20 * 2;
                            float right2 = right + width20;
                            float right3 = right + width20 * 2;

                            float top2 = top - width21;
                            // top3 is one unit lower than in Cube, which deepens the step at the
                            // outer columns; in the 60x40 example top3 is 15 instead of 16.
                            float top3 = top - width21 * 2 - 1;
                            float bottom2 = bottom + width21;
                            float bottom3 = bottom + width21 * 2;
                            float bottom4 = bottom + width21 * 3;
                            float bottom5 = bottom + width21 * 4;
                            float bottom6 = bottom + width21 * 5;

                            //light face
                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(left, top3, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);

                            // The light band triangles follow exactly the order used for Cube;
                            // only the coordinates differ.
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(left, top3, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width22, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(width23, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right3, top, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColor);

                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right2, top2, fillIndexColor);
                            vertices[index++] = new BasicVertex2D(right, top3, fillIndexColor);

                            //Dark face
                            int fillIndexColorDark = ColorRD.FromArgb((3 * fillindColor.R / 4), (3 * fillindColor.G / 4), (3 * fillindColor.B / 4)).ToColorIndex();
                            // The dark band's outer columns move one unit inward, from 20 to 19
                            // and from -20 to -19 in the example. width22, width23, right2 and
                            // right3 were derived earlier, so only vertices that name left or
                            // right shift, and the light band above keeps the wider edges.
                            left--;
                            right++;

                            // The dark band triangles repeat the Cube order.
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width23, bottom6, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom6, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width22, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom5, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(left, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom4, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(left, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right, bottom3, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width22, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(width23, bottom, fillIndexColorDark);

                            vertices[index++] = new BasicVertex2D(width23, bottom, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right2, bottom2, fillIndexColorDark);
                            vertices[index++] = new BasicVertex2D(right3, bottom, fillIndexColorDark);
                        }
                        break;
                    case eMarkerShape.Diamond:
                        {
                            // The diamond is delegated to CalculateShapeVerticesBalanced with
                            // outlined filling and balanced segments, again passing the fill
                            // colour for both colour arguments.
                            vertices = CalculateShapeVerticesBalanced(pointList, ShapeGeometry.Diamond, null, true, size.Width, size.Height, 0, 0, (ShapeColor)fillIndexColor, (ShapeColor)fillIndexColor, ShapeFillPattern.OutlinedFilling, SegmentBalancing.Balanced);
                        }
                        break;
                }

                // mtqcv chooses what the container carries: either the BasicVertex2D array as
                // built, or the result of ToDirectVertices in verticesDirect. Only one of the two
                // fields is set here; the other keeps whatever the new container was constructed
                // with.
                if (mtqcv)
                {
                    mc.vertices = vertices;
                }
                else
                {
                    mc.verticesDirect = ToDirectVertices(vertices);
                }

                return mc;
            }

            /// <summary>
            /// Builds a triangle fan around location, where triangle i joins location with
            /// segments[i] and segments[i + 1]. Four segment points give three triangles that share
            /// the centre. A null segments throws on Length, and an empty one yields an empty
            /// array.
            /// </summary>
            public override DrawingGeometryMaterialContainer ShapeCreate(PointFloat location, PointFloat[] segments, ColorRD fillindColor, bool callFrom)
            {
                MaterialContainer_DirectX mc = new MaterialContainer_DirectX(this);
                int numberOfPoints = segments.Length;
                BasicVertex2D[] vertices = new BasicVertex2D[numberOfPoints * 3];
                mc.materialProperties = MaterialProperties.Primitives;

                int fillIndexColor = fillindColor.ToColorIndex();
                // callFrom selects the winding. True keeps the order centre, segments[i],
                // segments[i + 1]; false swaps the last two, so the same outline yields triangles
                // of the opposite orientation.
                if (callFrom)
                {
                    for (int i = 0; i < numberOfPoints - 1; i++)
                    {
                        vertices[i * 3] = new BasicVertex2D(location.X, location.Y, fillIndexColor);
                        vertices[i * 3 + 1] = new BasicVertex2D(segments[i].X, segments[i].Y, fillIndexColor);
                        vertices[i * 3 + 2] = new BasicVertex2D(segments[i + 1].X, segments[i + 1].Y, fillIndexColor);
                    }
                }
                else
                {
                    for (int i = 0; i < numberOfPoints - 1; i++)
                    {
                        vertices[i * 3] = new BasicVertex2D(location.X, location.Y, fillIndexColor);
                        vertices[i * 3 + 1] = new BasicVertex2D(segments[i + 1].X, segments[i + 1].Y, fillIndexColor);
                        vertices[i * 3 + 2] = new BasicVertex2D(segments[i].X, segments[i].Y, fillIndexColor);
                    }
                }

                if (mtqcv)
                {
                    mc.vertices = vertices;
                }
                else
                {
                    mc.verticesDirect = ToDirectVertices(vertices);
                }
                return mc;
            }

            /// <summary>
            /// Rewrites a container from a ready-made triangle list, where every three consecutive
            /// segments form one triangle. Each vertex takes its own colour from fillindColor,
            /// which must be at least as long as the points it covers. Unlike the fan builder, no
            /// centre point is added.
            /// </summary>
            public override void ShapeChange(ref DrawingGeometryMaterialContainer resource, PointFloat[] segments, ColorRD[] fillindColor, bool callFrom)
            {
                // Any resource that is not a MaterialContainer_DirectX, or null, is replaced by a
                // new container written back through the ref parameter.
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    resource = mc;
                }
                mc.materialProperties = MaterialProperties.Primitives;

                int numberOfPoints = segments.Length;
                BasicVertex2D[] vertices = null;
                // An existing vertices array of exactly the right length is reused and overwritten
                // in place, so every holder of that array sees the new values; otherwise a fresh
                // array is allocated.
                if (mc.vertices != null && mc.vertices.Length == numberOfPoints)
                {
                    vertices = mc.vertices;
                }
                else
                {
                    vertices = new BasicVertex2D[numberOfPoints];
                }

                if (callFrom)
                {
                    // Only numberOfPoints / 3 whole triangles are copied. With 10 points, three
                    // triangles (nine slots) are written and the tenth slot is left as it was.
                    for (int i = 0; i < numberOfPoints / 3; i++)
                    {
                        vertices[i * 3].x = segments[i * 3].X;
                        vertices[i * 3].y = segments[i * 3].Y;
                        vertices[i * 3].color = fillindColor[i * 3].ToColorIndex();
                        vertices[i * 3 + 1].x = segments[i * 3 + 1].X;
                        vertices[i * 3 + 1].y = segments[i * 3 + 1].Y;
                        vertices[i * 3 + 1].color = fillindColor[i * 3 + 1].ToColorIndex();
                        vertices[i * 3 + 2].x = segments[i * 3 + 2].X;
                        vertices[i * 3 + 2].y = segments[i * 3 + 2].Y;
                        vertices[i * 3 + 2].color = fillindColor[i * 3 + 2].ToColorIndex();
                    }
                }
                else
                {
                    // The same copy, with the second and third corners and their colours swapped,
                    // which reverses each triangle's winding.
                    for (int i = 0; i < numberOfPoints / 3; i++)
                    {
                        vertices[i * 3].x = segments[i * 3].X;
                        vertices[i * 3].y = segments[i * 3].Y;
                        vertices[i * 3].color = fillindColor[i * 3].ToColorIndex();
                        vertices[i * 3 + 1].x = segments[i * 3 + 2].X;
                        vertices[i * 3 + 1].y = segments[i * 3 + 2].Y;
                        vertices[i * 3 + 1].color = fillindColor[i * 3 + 2].ToColorIndex();
                        vertices[i * 3 + 2].x = segments[i * 3 + 1].X;
                        vertices[i * 3 + 2].y = segments[i * 3 + 1].Y;
                        vertices[i * 3 + 2].color = fillindColor[i * 3 + 1].ToColorIndex();
                    }
                }

                // The mtqcv path stores the array and returns. Otherwise the ref overload of
                // ToDirectVertices writes into mc.verticesDirect, and mc.vertices is left
                // untouched.
                if (mtqcv)
                {
                    mc.vertices = vertices;
                    return;
                }
                ToDirectVertices(vertices, ref mc.verticesDirect);
            }

            /// <summary>
            /// Single-colour form of the triangle-list rewrite: every vertex gets colorIndex and a
            /// new array is always allocated. stripStyle plays the role callFrom plays elsewhere:
            /// true keeps each triangle's order and false swaps its last two corners.
            /// </summary>
            public override void ShapeChange(ref DrawingGeometryMaterialContainer resource, PointFloat[] points, int colorIndex, bool stripStyle)
            {
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    resource = mc;
                    // materialProperties is set only on a newly created container; an existing one
                    // keeps its value.
                    mc.materialProperties = MaterialProperties.Primitives;
                }
                int length = points.Length;
                BasicVertex2D[] vertices = new BasicVertex2D[length];
                if (stripStyle)
                {
                    // Below 1000 points the copy runs on the calling thread; at 1000 or more it is
                    // split with Parallel.For using OptimizationSettings.ParallelOptions. The
                    // threshold counts points, not triangles, so 999 points copy 333 triangles
                    // sequentially and 1200 points run 400 parallel iterations.
                    if (length < 1000)
                    {
                        for (int i = 0; i < length / 3; i++)
                        {
                            vertices[i * 3].x = points[i * 3].X;
                            vertices[i * 3].y = points[i * 3].Y;
                            vertices[i * 3].color = colorIndex;
                            vertices[i * 3 + 1].x = points[i * 3 + 1].X;
                            vertices[i * 3 + 1].y = points[i * 3 + 1].Y;
                            vertices[i * 3 + 1].color = colorIndex;
                            vertices[i * 3 + 2].x = points[i * 3 + 2].X;
                            vertices[i * 3 + 2].y = points[i * 3 + 2].Y;
                            vertices[i * 3 + 2].color = colorIndex;
                        }
                    }
                    else
                    {
                        // Each iteration writes only slots 3k to 3k+2 of vertices and reads the
                        // matching points, so no two iterations write the same element.
                        Parallel.For(0, length / 3, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                        {
                            vertices[thisVertexIndex * 3].x = points[thisVertexIndex * 3].X;
                            vertices[thisVertexIndex * 3].y = points[thisVertexIndex * 3].Y;
                            vertices[thisVertexIndex * 3].color = colorIndex;
                            vertices[thisVertexIndex * 3 + 1].x = points[thisVertexIndex * 3 + 1].X;
                            vertices[thisVertexIndex * 3 + 1].y = points[thisVertexIndex * 3 + 1].Y;
                            vertices[thisVertexIndex * 3 + 1].color = colorIndex;
                            vertices[thisVertexIndex * 3 + 2].x = points[thisVertexIndex * 3 + 2].X;
                            vertices[thisVertexIndex * 3 + 2].y = points[thisVertexIndex * 3 + 2].Y;
                            vertices[thisVertexIndex * 3 + 2].color = colorIndex;
                        });
                    }
                }
                else if (length < 1000)
                {
                    for (int i = 0; i < length / 3; i++)
                    {
                        vertices[i * 3].x = points[i * 3].X;
                        vertices[i * 3].y = points[i * 3].Y;
                        vertices[i * 3].color = colorIndex;
                        vertices[i * 3 + 1].x = points[i * 3 + 2].X;
                        vertices[i * 3 + 1].y = points[i * 3 + 2].Y;
                        vertices[i * 3 + 1].color = colorIndex;
                        vertices[i * 3 + 2].x = points[i * 3 + 1].X;
                        vertices[i * 3 + 2].y = points[i * 3 + 1].Y;
                        vertices[i * 3 + 2].color = colorIndex;
                    }
                }
                else
                {
                    Parallel.For(0, length / 3, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                    {
                        vertices[thisVertexIndex * 3].x = points[thisVertexIndex * 3].X;
                        vertices[thisVertexIndex * 3].y = points[thisVertexIndex * 3].Y;
                        vertices[thisVertexIndex * 3].color = colorIndex;
                        vertices[thisVertexIndex * 3 + 1].x = points[thisVertexIndex * 3 + 2].X;
                        vertices[thisVertexIndex * 3 + 1].y = points[thisVertexIndex * 3 + 2].Y;
                        vertices[thisVertexIndex * 3 + 1].color = colorIndex;
                        vertices[thisVertexIndex * 3 + 2].x = points[thisVertexIndex * 3 + 1].X;
                        vertices[thisVertexIndex * 3 + 2].y = points[thisVertexIndex * 3 + 1].Y;
                        vertices[thisVertexIndex * 3 + 2].color = colorIndex;
                    });
                }
                if (mtqcv)
                {
                    mc.vertices = vertices;
                    return;
                }
                // Unlike the per-vertex colour overload, this direct path replaces verticesDirect
                // with a new array from ToDirectVertices.
                mc.verticesDirect = ToDirectVertices(vertices);
            }

            public override void ShapeChange(ref DrawingGeometryMaterialContainer resource, PointFloat[] points, ColorRD color, bool stripStyle)
            {
                // Forwards color.Color to whichever overload its type selects. This is the only
                // method here that takes a ColorRD without going through ToColorIndex.
                ShapeChange(ref resource, points, color.Color, stripStyle);
            }

            /// <summary>
            /// Loads a plain point list, one vertex per point with no triangle grouping, into a
            /// container marked Primitives when newly made. A null or empty list invalidates the
            /// caller's resource through DrawingGeometryMaterialContainer.Invalidate and returns
            /// without building anything.
            /// </summary>
            public override void PrimitivesChange(ref DrawingGeometryMaterialContainer resource, PointFloat[] points, int colorIndex)
            {
                if (points == null || points.Length < 1)
                {
                    DrawingGeometryMaterialContainer.Invalidate(ref resource);
                    return;
                }
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    mc.materialProperties = MaterialProperties.Primitives;
                    resource = mc;
                }
                int length = points.Length;
                // The mtqcv path builds a fresh BasicVertex2D array, sequentially below 1000
                // points and with Parallel.For from 1000 up. It then clears verticesDirect so the
                // container holds only the representation just written.
                if (mtqcv)
                {
                    BasicVertex2D[] vertices = new BasicVertex2D[length];
                    if (length < 1000)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            vertices[i].x = points[i].X;
                            vertices[i].y = points[i].Y;
                            vertices[i].color = colorIndex;
                        }
                    }
                    else
                    {
                        Parallel.For(0, length, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                        {
                            vertices[thisVertexIndex].x = points[thisVertexIndex].X;
                            vertices[thisVertexIndex].y = points[thisVertexIndex].Y;
                            vertices[thisVertexIndex].color = colorIndex;
                        });
                    }
                    mc.vertices = vertices;
                    mc.verticesDirect = null;
                    return;
                }
                // On the direct path, verticesDirect is reused when its length already matches, so
                // repeated updates with a steady point count write into the same array without
                // reallocating.
                if (mc.verticesDirect == null || mc.verticesDirect.Length != length)
                {
                    mc.verticesDirect = new PointDirect[length];
                }
                if (length < 1000)
                {
                    for (int i = 0; i < length; i++)
                    {
                        mc.verticesDirect[i].x = points[i].X;
                        mc.verticesDirect[i].y = points[i].Y;
                        mc.verticesDirect[i].color = colorIndex;
                        // rhw is the reciprocal-w field of Direct3D 9 pre-transformed vertices and
                        // is fixed at 1 for these flat 2D points; the BasicVertex2D path has no
                        // such field.
                        mc.verticesDirect[i].rhw = 1f;
                    }
                }
                else
                {
                    Parallel.For(0, length, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                    {
                        mc.verticesDirect[thisVertexIndex].x = points[thisVertexIndex].X;
                        mc.verticesDirect[thisVertexIndex].y = points[thisVertexIndex].Y;
                        mc.verticesDirect[thisVertexIndex].color = colorIndex;
                        mc.verticesDirect[thisVertexIndex].rhw = 1f;
                    });
                }
                // The container now carries only verticesDirect; the earlier BasicVertex2D array
                // is dropped.
                mc.vertices = null;
            }

            /// <summary>
            /// Built the same way as PrimitivesChange: empty input invalidates the resource, 1000
            /// points is the parallel threshold, and a same-length verticesDirect is reused. A
            /// newly created container is marked Lines instead.
            /// </summary>
            public override void LinesChange(ref DrawingGeometryMaterialContainer resource, PointFloat[] points, int colorIndex)
            {
                if (points == null || points.Length < 1)
                {
                    DrawingGeometryMaterialContainer.Invalidate(ref resource);
                    return;
                }
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    // An existing container keeps its own materialProperties, so a container first
                    // made by PrimitivesChange stays Primitives when passed here.
                    mc.materialProperties = MaterialProperties.Lines;
                    resource = mc;
                }
                int length = points.Length;
                if (mtqcv)
                {
                    BasicVertex2D[] vertices = new BasicVertex2D[length];
                    if (length < 1000)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            vertices[i].x = points[i].X;
                            vertices[i].y = points[i].Y;
                            vertices[i].color = colorIndex;
                        }
                    }
                    else
                    {
                        Parallel.For(0, length, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                        {
                            vertices[thisVertexIndex].x = points[thisVertexIndex].X;
                            vertices[thisVertexIndex].y = points[thisVertexIndex].Y;
                            vertices[thisVertexIndex].color = colorIndex;
                        });
                    }
                    mc.vertices = vertices;
                    mc.verticesDirect = null;
                    return;
                }
                if (mc.verticesDirect == null || mc.verticesDirect.Length != length)
                {
                    mc.verticesDirect = new PointDirect[length];
                }
                if (length < 1000)
                {
                    for (int i = 0; i < length; i++)
                    {
                        mc.verticesDirect[i].x = points[i].X;
                        mc.verticesDirect[i].y = points[i].Y;
                        mc.verticesDirect[i].color = colorIndex;
                        mc.verticesDirect[i].rhw = 1f;
                    }
                }
                else
                {
                    Parallel.For(0, length, OptimizationSettings.ParallelOptions, thisVertexIndex =>
                    {
                        mc.verticesDirect[thisVertexIndex].x = points[thisVertexIndex].X;
                        mc.verticesDirect[thisVertexIndex].y = points[thisVertexIndex].Y;
                        mc.verticesDirect[thisVertexIndex].color = colorIndex;
                        mc.verticesDirect[thisVertexIndex].rhw = 1f;
                    });
                }
                mc.vertices = null;
            }

            /// <summary>
            /// 3D line list: each PointFloat3D becomes a PointDirect3D with x, y, z and colorIndex,
            /// stored in a MaterialContainer_DirectX3D. Its materialProperties is set to Lines only
            /// when the container is new.
            /// </summary>
            public override void LinesChange(ref DrawingGeometryMaterialContainer resource, PointFloat3D[] points, int colorIndex)
            {
                if (points == null || points.Length < 1)
                {
                    DrawingGeometryMaterialContainer.Invalidate(ref resource);
                    return;
                }
                // Any resource that is not a MaterialContainer_DirectX3D, or null, is replaced by
                // a new one.
                MaterialContainer_DirectX3D mc = resource as MaterialContainer_DirectX3D;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX3D(this);
                    mc.materialProperties = MaterialProperties3D.Lines;
                    resource = mc;
                }
                int length = points.Length;
                PointDirect3D[] vertices = new PointDirect3D[length];
                // Parallel copying starts only at 100000 points here, a hundred times the 2D
                // threshold. There is no mtqcv branch, and every call assigns a newly allocated
                // array.
                if (length < 100000)
                {
                    for (int i = 0; i < length; i++)
                    {
                        vertices[i].x = points[i].X;
                        vertices[i].y = points[i].Y;
                        vertices[i].z = points[i].Z;
                        vertices[i].color = colorIndex;
                    }
                }
                else
                {
                    Parallel.For(0, length, OptimizationSettings.ParallelOptions, thisIndexingData => { vertices[thisIndexingData].x = points[thisIndexingData].X; vertices[thisIndexingData].y = points[thisIndexingData].Y; vertices[thisIndexingData].z = points[thisIndexingData].Z; vertices[thisIndexingData].color = colorIndex; });
                }
                mc.verticesDirect = vertices;
            }

            /// <summary>
            /// Builds a rectangle of width by height as two triangles, rotated by angle degrees
            /// about location. The gradient runs along the local x axis: corners on the first side
            /// get colorStart and those on the last side get colorEnd. origin is the pivot as a
            /// fraction of the size, and that pivot is placed at location.
            /// </summary>
            public override void ShapeDraw(PointFloat origin, PointFloat location, float width, float height, float angle, ColorRD colorStart, ColorRD colorEnd, ref DrawingGeometryMaterialContainer resource)
            {
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    resource = mc;
                }
                // Degrees are converted to radians for Matrix.RotationZ; 90 becomes about 1.5708.
                Matrix ma = Matrix.RotationZ(angle * (float)Math.PI / 180);

                BasicVertex2D[] vertexes = new BasicVertex2D[6];
                mc.materialProperties = MaterialProperties.Primitives;

                // xx and yy shift the rectangle so that origin lands on location. Origin (0.5,
                // 0.5) gives no shift. Origin (0, 0) with a 40x20 rectangle gives xx = 20 and yy =
                // -10, so the local corners run from x 0 to 40 and y -20 to 0.
                float xx = (0.5f - origin.X) * width;
                float yy = (origin.Y - 0.5f) * height;

                float first = -width / 2 + xx;
                float top = -height / 2 + yy;
                float last = width / 2 + xx;
                float bottom = height / 2 + yy;

                Vector2 vector = new Vector2(first, top);
                // Each corner is rotated about the local origin, then placed at location with y
                // negated, so local negative y ends up at larger output y. In the 40x20 example
                // with angle 0 and location (100,100), the corners land in x 100 to 140 and y 100
                // to 120.
                vector = Vector2.TransformCoordinate(vector, ma);
                vertexes[0] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorStart.ToColorIndex());

                vector = new Vector2(last, top);
                vector = Vector2.TransformCoordinate(vector, ma);
                // Slots are filled out of order so the triangles read (0,1,2) = first-top,
                // first-bottom, last-top and (3,4,5) = first-bottom, last-bottom, last-top, both
                // with the same winding sign.
                vertexes[2] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorEnd.ToColorIndex());

                vector = new Vector2(first, bottom);
                vector = Vector2.TransformCoordinate(vector, ma);
                vertexes[1] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorStart.ToColorIndex());

                // Vertex 3 reuses the first-bottom corner already transformed for vertex 1.
                vertexes[3] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorStart.ToColorIndex());

                // The same last-top corner as vertex 2 is transformed again, so both triangles
                // share the diagonal from first-bottom to last-top.
                vector = new Vector2(last, top);
                vector = Vector2.TransformCoordinate(vector, ma);
                vertexes[5] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorEnd.ToColorIndex());

                vector = new Vector2(last, bottom);
                vector = Vector2.TransformCoordinate(vector, ma);
                vertexes[4] = new BasicVertex2D(location.X + vector.X, location.Y - vector.Y, colorEnd.ToColorIndex());

                // mtqcv keeps the array; otherwise the ref overload of ToDirectVertices fills
                // mc.verticesDirect.
                if (mtqcv)
                {
                    mc.vertices = vertexes;
                    return;
                }
                ToDirectVertices(vertexes, ref mc.verticesDirect);
            }

            /// <summary>
            /// Axis-aligned gradient rectangle for right-angle turns: the angle is reduced modulo
            /// 360, then 0, 90, ±180 and 270/-90 each choose which corners get colorStart and
            /// colorEnd. The corner positions are never rotated; quarter turns only swap the
            /// rectangle's width and height about its centre.
            /// </summary>
            public override void ShapeDraw(RectangleRD rectangle, double angle, ColorRD colorStart, ColorRD colorEnd, ref DrawingGeometryMaterialContainer resource)
            {
                MaterialContainer_DirectX mc = resource as MaterialContainer_DirectX;
                if (mc == null)
                {
                    mc = new MaterialContainer_DirectX(this);
                    resource = mc;
                }

                BasicVertex2D[] points = new BasicVertex2D[6];
                mc.materialProperties = MaterialProperties.Primitives;

                // The C# remainder keeps the sign, so 450 becomes 90 and -90 stays -90. -270 also
                // stays -270 and matches none of the cases below. Any unmatched value, such as 45,
                // draws as for 0, with colorStart on the X edge and colorEnd on the X + Width
                // edge.
                angle %= 360;
                int colorLeftTop = colorStart.ToColorIndex();
                int colorRightTop = colorEnd.ToColorIndex();
                int colorLeftBottom = colorStart.ToColorIndex();
                int colorRightBottom = colorEnd.ToColorIndex();
                if (angle != 0)
                {
                    if (angle == 90)
                    {
                        // At 90, colorEnd runs along the Y edge and colorStart along Y + Height,
                        // which turns the gradient vertical.
                        colorLeftTop = colorEnd.ToColorIndex();
                        colorRightTop = colorEnd.ToColorIndex();
                        colorLeftBottom = colorStart.ToColorIndex();
                        colorRightBottom = colorStart.ToColorIndex();
                        // The rectangle is turned a quarter about its centre, so width and height
                        // swap. For a 100x20 rectangle at (0,0), left = 40 and top = -40.
                        float left = rectangle.Left + rectangle.Width / 2 - rectangle.Height / 2;
                        float top = rectangle.Top - rectangle.Width / 2 + rectangle.Height / 2;
                        rectangle = new RectangleRD(left, top, rectangle.Height, rectangle.Width);
                    }
                    else if (angle == 180 || angle == -180)
                    {
                        // At 180 the horizontal gradient is reversed, with colorEnd on the X edge
                        // and colorStart on X + Width; the size is unchanged.
                        colorLeftTop = colorEnd.ToColorIndex();
                        colorRightTop = colorStart.ToColorIndex();
                        colorLeftBottom = colorEnd.ToColorIndex();
                        colorRightBottom = colorStart.ToColorIndex();
                    }
                    else if (angle == 270 || angle == -90)
                    {
                        // At 270 or -90, colorStart runs along the Y edge and colorEnd along Y +
                        // Height, the reverse of 90.
                        colorLeftTop = colorStart.ToColorIndex();
                        colorRightTop = colorStart.ToColorIndex();
                        colorLeftBottom = colorEnd.ToColorIndex();
                        colorRightBottom = colorEnd.ToColorIndex();
                        // The same quarter-turn swap about the centre as in the 90 case.
                        float left = rectangle.Left + rectangle.Width / 2 - rectangle.Height / 2;
                        float top = rectangle.Top - rectangle.Width / 2 + rectangle.Height / 2;
                        rectangle = new RectangleRD(left, top, rectangle.Height, rectangle.Width);
                    }
                }

                // Corner order is (X,Y), (X+W,Y), (X,Y+H), then (X,Y+H), (X+W,Y), (X+W,Y+H); the
                // two triangles share the diagonal from (X,Y+H) to (X+W,Y).
                points[0] = new BasicVertex2D(rectangle.X, rectangle.Y, colorLeftTop);
                points[1] = new BasicVertex2D(rectangle.X + rectangle.Width, rectangle.Y, colorRightTop);
                points[2] = new BasicVertex2D(rectangle.X, rectangle.Y + rectangle.Height, colorLeftBottom);
                points[3] = new BasicVertex2D(rectangle.X, rectangle.Y + rectangle.Height, colorLeftBottom);
                points[4] = new BasicVertex2D(rectangle.X + rectangle.Width, rectangle.Y, colorRightTop);
                points[5] = new BasicVertex2D(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height, colorRightBottom);

                if (mtqcv)
                {
                    mc.vertices = points;
                    return;
                }
                // Unlike the other ShapeDraw, this direct path replaces verticesDirect with a
                // fresh array instead of writing through the ref overload.
                mc.verticesDirect = ToDirectVertices(points);
            }

            #endregion // SHAPE OPERATIONS
        }
    }
}
