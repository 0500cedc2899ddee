// The hexagon helpers the WinForms GDI device calls (CreateHexagonGeometry). Down and Vertical, and
// Right and Horizontal, colour alike, as the pairs in RenderingEngine11.TriangulateRectList do.
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal abstract partial class RenderingEngineBase
    {
        internal static uint[] m_aBorderIndex = new uint[]{
            0u,
            1u,
            3u,
            2u,
            5u,
            4u,
            7u,
            6u,
            9u,
            8u,
            11u,
            10u,
            0u,
            1u
        };

        /// <summary>
        /// Resolves the center color and eight surrounding colors for a color model and gradient direction.
        /// </summary>
        /// <param name="colorModel">The ColorModel</param>
        /// <param name="direction">Direction of the gradient"</param>
        /// <param name="firstColor">The first Color"</param>
        /// <param name="secondColor">The second Color"</param>
        internal static void ResolveGradientColors(GradientFillPoint colorModel, Direction direction, int firstColor, int secondColor, ref int centerColor, ref int color1, ref int color2, ref int color3, ref int color4, ref int color5, ref int color6, ref int color7, ref int color8)
        {
            switch (colorModel)
            {
                // Solid paints everything the first color. Edge uses the first color at the
                // center and the second color for all eight surrounding colors.
                case GradientFillPoint.Solid:
                    centerColor = (color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = firstColor))))))));
                    return;
                case GradientFillPoint.Edge:
                    centerColor = firstColor;
                    color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = secondColor)))))));
                    return;
                case GradientFillPoint.Linear:
                    {
                        if (direction == Direction.None)
                        {
                            centerColor = (color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = firstColor))))))));
                            return;
                        }
                        ColorRD first = new ColorRD(firstColor);
                        ColorRD second = new ColorRD(secondColor);
                        // The average is taken per channel with integer division. For example,
                        // channels of 255 and 0 give 127.
                        ColorRD average = new ColorRD((byte)((first.A + second.A) / 2), (byte)((first.R + second.R) / 2), (byte)((first.G + second.G) / 2), (byte)((first.B + second.B) / 2));
                        centerColor = average.Color;
                        switch (direction)
                        {
                            case Direction.Down:
                            case Direction.Vertical:
                                color1 = (color3 = centerColor);
                                color2 = firstColor;
                                color4 = secondColor;
                                color5 = (color6 = firstColor);
                                color7 = (color8 = secondColor);
                                return;
                            case Direction.Right:
                            case Direction.Horizontal:
                                color1 = firstColor;
                                color3 = secondColor;
                                color2 = (color4 = centerColor);
                                color5 = (color8 = firstColor);
                                color6 = (color7 = secondColor);
                                return;
                            case Direction.Left:
                                color1 = secondColor;
                                color3 = firstColor;
                                color2 = (color4 = centerColor);
                                color5 = (color8 = secondColor);
                                color6 = (color7 = firstColor);
                                return;
                            case Direction.Up:
                                color1 = (color3 = centerColor);
                                color2 = secondColor;
                                color4 = firstColor;
                                color5 = (color6 = secondColor);
                                color7 = (color8 = firstColor);
                                return;
                            default:
                                return;
                        }
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Calculates two border points of a text polygon.
        /// </summary>
        /// <param name="width">The base width"</param>
        /// <param name="lineWidth">The border line width"</param>
        /// <param name="margin">The margin around the text"</param>
        /// <param name="anchorX">The X position of the anchor"</param>
        /// <param name="textWidth">The width of text"</param>
        /// <param name="textHeight">The height of text"</param>
        /// <param name="anchorY">The Y position of the anchor"</param>
        /// <param name="point2">Point 2"</param>
        /// <param name="point3">Point 3"</param>
        internal static void CalculateBorderPoints(float width, float lineWidth, float margin, float anchorX, float textWidth, float textHeight, float anchorY, out PointFloat point2, out PointFloat point3)
        {
            float x = textWidth;
            float y = textHeight;
            float widthCopy = textWidth;
            float heightCopy = textHeight;
            float edgeY = 0f - textHeight - margin;
            SharpDX.Vector2 origin = new SharpDX.Vector2(anchorX - textWidth / 2f, 0f - anchorY);
            SharpDX.Vector2 direction = new SharpDX.Vector2(heightCopy, 0f - widthCopy);
            direction.Normalize();
            PointFloat shift = new PointFloat(direction.X, direction.Y) * margin;
            origin.X += shift.X;
            origin.Y += shift.Y;
            direction.X = 0f - widthCopy;
            direction.Y = 0f - heightCopy;
            direction.Normalize();
            x = origin.X + direction.X * (width + lineWidth);
            y = origin.Y + direction.Y * (width + lineWidth);
            point2 = new PointFloat(textWidth + margin, -textHeight - margin);
            // point2 and point3 are overwritten through the out parameters of LineIntersection,
            // so the values assigned just before the calls serve only to satisfy definite
            // assignment.
            LineIntersection(new PointFloat(0f, edgeY), new PointFloat((width + lineWidth) * 10f, edgeY), new PointFloat(origin.X, origin.Y), new PointFloat(x, y), out point2);
            x = origin.X - direction.X * (width + lineWidth);
            y = origin.Y - direction.Y * (width + lineWidth);
            point3 = new PointFloat(width, 0f);
            LineIntersection(new PointFloat(0f, 0f), new PointFloat((width + lineWidth) * 10f, 0f), new PointFloat(origin.X, origin.Y), new PointFloat(x, y), out point3);
        }

        /// <summary>
        /// Rotates vertex buffer by angle and moves by position.
        /// </summary>
        /// <param name="vertices">The vertex buffer to adjust.</param>
        /// <param name="offset">The Move to vector.</param>
        /// <param name="angle">The Angle to rotate.</param>
        internal static void RotateAndMoveVertices<TVertex>(TVertex[] vertices, PointFloat offset, float angle) where TVertex : RenderingEngineBase.IXYColorContainer
        {
            // The angle is in degrees and is negated before rotating. Whole turns skip the
            // trigonometry and only translate. Rotation is about the origin and takes place before
            // the move.
            if (angle % 360f != 0f)
            {
                double radians = (double)(-(double)angle) / 180.0 * 3.1415926535897931;
                float sin = (float)Math.Sin(radians);
                float cos = (float)Math.Cos(radians);
                for (int i = 0; i < vertices.Length; i++)
                {
                    // The original X is saved because X is overwritten before the Y formula
                    // needs it.
                    float x = vertices[i].X;
                    vertices[i].X = x * cos - vertices[i].Y * sin + offset.X;
                    vertices[i].Y = x * sin + vertices[i].Y * cos + offset.Y;
                }
                return;
            }
            for (int j = 0; j < vertices.Length; j++)
            {
                vertices[j].X = vertices[j].X + offset.X;
                vertices[j].Y = vertices[j].Y + offset.Y;
            }
        }
    }
}
