/*
 * Turns rectangles, arrow marks, triangle fans, triangle lists and point lists into vertex arrays
 * held in tavsr shapes, and copies existing shapes with a coordinate offset. Each builder fills
 * tavsw vertices: rbejo gets the X coordinate, rbejp the Y coordinate and Color the packed colour
 * from rbhbh or the caller. It then checks the engine-wide rbems flag. When rbems is set, the
 * tavsw array goes straight into rbelf. Otherwise rbetu converts it for rbekl. The rbhnb and rbraf
 * methods take the shape by ref, so a caller can pass null and get a new tavsr back, or pass an
 * existing one to be refilled.
 */
using System;

using ElvaRo.DirectX;
using System.Drawing;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F
{
	internal partial class tavsu : ElvaRo.RenderingEngine.RenderingEngineBase
	{
		#region "Methods"

		/// <summary>
		/// Works out a centre and size for the shape rectangle and passes them to the point-based
		/// rbhnh overload with a fixed scale of 0.5 on both axes. In the grid pattern mode rbgtr, a
		/// rectangle that reaches far beyond the viewport is first cut down by whole pattern steps,
		/// so the size passed on stays near the visible area.
		/// </summary>
		public override bool rbhnh(ElvaRo.RenderingDefinitions.RectangleRD viewport, ElvaRo.RenderingDefinitions.RectangleRD absoluteShapeRect, int color, ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavwc gridPatternMode, int patternSizeX, int patternSizeY, ElvaRo.RenderingDefinitions.ColorRD color2, double angle, float alpha)
		{
			ElvaRo.RenderingDefinitions.PointFloat scale = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			// The default centre is the middle of the rectangle, computed from its left/top corner
			// plus half its width and height.
			ElvaRo.RenderingDefinitions.PointFloat distance = new ElvaRo.RenderingDefinitions.PointFloat(absoluteShapeRect.X + absoluteShapeRect.Width / 2, absoluteShapeRect.Y + absoluteShapeRect.Height / 2);
			ElvaRo.RenderingDefinitions.SizeFloat resize = new ElvaRo.RenderingDefinitions.SizeFloat(absoluteShapeRect.Width, absoluteShapeRect.Height);
			// Only the rbgtr grid mode trims the rectangle; every other gridPatternMode passes the
			// full rectangle unchanged.
			if (gridPatternMode == IYahoDtHYwkEwXwz8F.tavwc.rbgtr)
			{
				// Trims only when some edge overshoots by more than one pattern step. The left and
				// top tests compare against -patternSize rather than the viewport's left and top.
				if (absoluteShapeRect.Left < -patternSizeX || absoluteShapeRect.Top < -patternSizeY || viewport.Right < absoluteShapeRect.Right - patternSizeX || viewport.Bottom < absoluteShapeRect.Bottom - patternSizeY)
				{
					float l = absoluteShapeRect.Left;
					float t = absoluteShapeRect.Top;
					float r = absoluteShapeRect.Right;
					float b = absoluteShapeRect.Bottom;

					// Moves the left edge right by whole multiples of patternSizeX so the pattern
					// keeps its phase. Example: l = -250, viewport.Left = 0, patternSizeX = 100
					// gives 100 * (int)(2.5) = 200, so l becomes -50.
					if (l < viewport.Left - patternSizeX)
						l += patternSizeX * (int)((viewport.Left - l) / patternSizeX);
					if (t < viewport.Top - patternSizeY)
						t += patternSizeY * (int)((viewport.Top - t) / patternSizeY);
					// The right edge moves left by whole steps. Example: r = 1250, viewport.Right
					// = 1000, step 100 gives r = 1050. If r is inside the viewport, such as r =
					// 950, the quotient is -0.5 and truncates to 0, so r stays put.
					if (viewport.Right < r + patternSizeX)
						r -= patternSizeX * (int)((r - viewport.Right) / patternSizeX);
					if (viewport.Bottom < b + patternSizeY)
						b -= patternSizeY * (int)((b - viewport.Bottom) / patternSizeY);
					// Rebuilds the centre and size from the trimmed edges, so the new centre is
					// the middle of the trimmed rectangle rather than the original one.
					distance = new ElvaRo.RenderingDefinitions.PointFloat(l + (r - l) / 2, t + (b - t) / 2);
					resize = new ElvaRo.RenderingDefinitions.SizeFloat(r - l, b - t);
				}
			}


			// The scale, centre and size chosen above, plus the untouched colour, pattern and
			// angle arguments, go to the overload that does the drawing work.
			return rbhnh(scale, distance, resize, color, gridPatternMode, patternSizeX, patternSizeY, color2, angle, alpha);
		}

		/// <summary>
		/// Copies an existing markShape and offsets it by the given values.
		/// </summary>
		public override ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn rbrab(ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn markShape, float scale, float shift)
		{
			// Returns null in two cases: when markShape is not a tavsr, and when its rbfdz(false)
			// check fails.
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr wantedShape = markShape as ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr;
			if (wantedShape == null)
				return null;
			if (!wantedShape.rbfdz(false))
				return null;
			// The offsets below are applied to the object that rbfnn returns, and that object is
			// what the caller receives.
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr newShape = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr)wantedShape.rbfnn();
			// When both offsets are zero, rberr is skipped and the result of rbfnn is returned as
			// is.
			if (scale != 0.0f || shift != 0.0f)
				rberr(newShape, scale, shift);
			return newShape;
		}
		/// <summary>
		/// Adds scale to every vertex's rbejo and shift to every vertex's rbejp. Both are
		/// additions; nothing is multiplied.
		/// </summary>
		private void rberr(ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr newShape, float scale, float shift)
		{
			// Only the first non-null array is changed, tested in the order rbelf, rbekl, rbelk.
			// If all three are null, nothing happens.
			if (newShape.rbelf != null)
			{
				int pointCount = newShape.rbelf.Length;
				for (int i = 0; i < pointCount; i++)
				{
					newShape.rbelf[i].rbejo += scale;
					newShape.rbelf[i].rbejp += shift;
				}
			}
			else if (newShape.rbekl != null)
			{
				int pointCount = newShape.rbekl.Length;
				for (int i = 0; i < pointCount; i++)
				{
					newShape.rbekl[i].rbejo += scale;
					newShape.rbekl[i].rbejp += shift;
				}
			}
			else if (newShape.rbelk != null)
			{
				int pointCount = newShape.rbelk.Length;
				for (int i = 0; i < pointCount; i++)
				{
					newShape.rbelk[i].rbejo += scale;
					newShape.rbelk[i].rbejp += shift;
				}
			}
		}
		/// <summary>
		/// Builds one triangle-list shape for many rectangles. Each rectangle gets two fill
		/// triangles with per-corner colours chosen by colorGradientMode. When the border thickness
		/// is positive, each also gets four border strips in borderColor. Returns null if every
		/// rectangle has zero width or height.
		/// </summary>
		public override ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn rbrac(ElvaRo.RenderingDefinitions.RectangleRD[] rectangles, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.ColorRD color2, ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvs colorGradientMode, float coloredRectangleBorderThickness, ElvaRo.RenderingDefinitions.ColorRD borderColor)
		{
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss shapeType = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] rectangleVerticies = null;

			int quadCount = rectangles.Length;
			// Six vertices per rectangle, for two triangles. Example: 3 rectangles give 18 slots
			// before any border is added.
			int pointCount = quadCount * 2 * 3;
			bool addBorder = false;
			// Add border lines.
			if (coloredRectangleBorderThickness > 0)
			{
				addBorder = true;
				// Each border adds four strips of two triangles, which is 24 vertices per
				// rectangle. With 3 rectangles the total becomes 18 + 72 = 90.
				pointCount += quadCount * 4 * 2 * 3;
			}
			rectangleVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[pointCount];
			int cola = color.rbhbh();
			int col2 = color2.rbhbh();
			// In mode rbfla both colours are the same, so the fill is a single flat colour.
			if (colorGradientMode == ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvs.rbfla)
				col2 = cola;

			// Corner mapping used below: c1a is top-left, c2a top-right, c1b bottom-left and c2b
			// bottom-right. Modes not matched in the chain keep these defaults, which put cola on
			// top and col2 at the bottom.
			int c1a = cola;
			int c1b = col2;
			int c2a = cola;
			int c2b = col2;
			if (colorGradientMode == tavvs.rbgsh || colorGradientMode == tavvs.rbgsi)
			{
				// In modes rbgsh and rbgsi, cola goes on the top corners and col2 on the bottom
				// corners.
				c1a = cola;
				c1b = col2;
				c2a = cola;
				c2b = col2;
			}
			else if (colorGradientMode == tavvs.rbgsg)
			{
				// In mode rbgsg the vertical order flips: col2 goes on top and cola at the bottom.
				c1a = col2;
				c1b = cola;
				c2a = col2;
				c2b = cola;
			}
			else if (colorGradientMode == tavvs.rbgsf || colorGradientMode == tavvs.rbgsj)
			{
				// In modes rbgsf and rbgsj the gradient runs sideways: cola on the left corners
				// and col2 on the right.
				c1a = cola;
				c1b = cola;
				c2a = col2;
				c2b = col2;
			}
			else if (colorGradientMode == tavvs.rbgfj)
			{
				// In mode rbgfj the sideways order flips: col2 on the left and cola on the right.
				c1a = col2;
				c1b = col2;
				c2a = cola;
				c2b = cola;
			}

			// index counts only the vertices actually written. Skipped rectangles leave unused
			// slots at the end, which are trimmed later.
			int index = 0;
			for (int a = 0; a < quadCount; a++)
			{
				RectangleRD r = rectangles[a];
				// A rectangle with zero width or zero height produces no fill and no border
				// vertices.
				if (r.Width != 0 && r.Height != 0)
				{
					// First triangle: top-left, top-right, bottom-left. The second triangle below
					// is top-right, bottom-right, bottom-left, and together they cover the whole
					// rectangle.
					rectangleVerticies[index].rbejo = r.X;
					rectangleVerticies[index].rbejp = r.Y;
					rectangleVerticies[index].Color = c1a;
					index++;

					rectangleVerticies[index].rbejo = r.X + r.Width;
					rectangleVerticies[index].rbejp = r.Y;
					rectangleVerticies[index].Color = c2a;
					index++;

					rectangleVerticies[index].rbejo = r.X;
					rectangleVerticies[index].rbejp = r.Y + r.Height;
					rectangleVerticies[index].Color = c1b;
					index++;

					rectangleVerticies[index].rbejo = r.X + r.Width;
					rectangleVerticies[index].rbejp = r.Y;
					rectangleVerticies[index].Color = c2a;
					index++;

					rectangleVerticies[index].rbejo = r.X + r.Width;
					rectangleVerticies[index].rbejp = r.Y + r.Height;
					rectangleVerticies[index].Color = c2b;
					index++;

					rectangleVerticies[index].rbejo = r.X;
					rectangleVerticies[index].rbejp = r.Y + r.Height;
					rectangleVerticies[index].Color = c1b;
					index++;

					if (addBorder)
					{




						// All 24 border slots get their colour first, starting at the current
						// index. The position code below then walks the same 24 slots.
						int col3 = borderColor.rbhbh();
						for (int b = 0; b < 24; b++)
						{
							rectangleVerticies[index + b].Color = col3;
						}
                        
                        


                        // Top strip: a full-width band from r.Y down to r.Y + thickness, drawn as
                        // two triangles.
                        rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;




						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;




						// Bottom strip: a full-width band from r.Y + r.Height - thickness to the
						// bottom edge.
						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + r.Height;
						index++;




						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + r.Height;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + r.Height;
						index++;




						// Left strip: from x = r.X to r.X + thickness, spanning only between the
						// inner edges of the top and bottom strips, so the corners are not covered
						// twice.
						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;




						rectangleVerticies[index].rbejo = r.X + coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;




						// Right strip: from r.X + r.Width - thickness to the right edge, over the
						// same vertical range as the left strip.
						rectangleVerticies[index].rbejo = r.X + r.Width - coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width - coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;



						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;

						rectangleVerticies[index].rbejo = r.X + r.Width - coloredRectangleBorderThickness;
						rectangleVerticies[index].rbejp = r.Y + r.Height - coloredRectangleBorderThickness;
						index++;
					}
				}
			}

			// Example: 3 bordered rectangles, one of them zero-width, fill 60 of 90 slots, so the
			// array is cut to 60. If index is 0, nothing is built and null is returned.
			if (index > 0)
			{
				if (rectangleVerticies.Length != index)
					Array.Resize<ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw>(ref rectangleVerticies, index);

				ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr info = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
				info.rbekj = shapeType;
				// With rbems set, the tavsw array is stored directly in rbelf. Otherwise rbetu's
				// converted result goes into rbekl.
				if (rbems)
					info.rbelf = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[])rectangleVerticies;
				else
					info.rbekl = rbetu(rectangleVerticies);
				return info;
			}
			return null;
		}

		/// <summary>
		/// Builds a triangle-list mark whose shape depends on arrowType, centred on centerLocation
		/// and sized by radiusSize. Most cases write fixed vertex counts by hand; rbgry and rbgrz
		/// get their vertices from the rberh and rberb helpers instead.
		/// </summary>
		public override ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn rbrad(ElvaRo.RenderingDefinitions.PointFloat centerLocation, ElvaRo.RenderingDefinitions.SizeFloat radiusSize, ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvr arrowType, ElvaRo.RenderingDefinitions.ColorRD color)
		{
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr info = null;
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss shapeType = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;

			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] arrowVerticies = null;

			int col = color.rbhbh();

			info = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
			info.rbekj = shapeType;

			ElvaRo.RenderingDefinitions.PointFloat[] centerLocations = new ElvaRo.RenderingDefinitions.PointFloat[] { centerLocation };

			int index = 0;
			// Default bounds: a box of radiusSize centred on centerLocation. Some cases recompute
			// or narrow these bounds.
			float markRight = centerLocation.X + radiusSize.Width / 2;
			float markLeft = markRight - radiusSize.Width;
			float markBottom = centerLocation.Y + radiusSize.Height / 2;
			float markTop = markBottom - radiusSize.Height;

			switch (arrowType)
			{
				// Six triangles, 18 vertices. The shape is a centre rectangle plus two side caps,
				// so the result is a box with its four corners cut diagonally.
				case ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvr.rbgse:
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[18];

						markRight = centerLocation.X + radiusSize.Width / 2f;
						markLeft = markRight - radiusSize.Width;
						markBottom = centerLocation.Y + radiusSize.Height / 2f;
						markTop = markBottom - radiusSize.Height;

						// The corner cuts are a quarter of the width and a fifth of the height.
						// Example: width 40, height 50 gives cuts of 10 and 10, so the right edge
						// runs vertically from markTop + 10 to markBottom - 10.
						float halfW = radiusSize.Width / 4f;
						float halfH = radiusSize.Height / 5f;

						float markRightA = markRight - halfW;
						float markLeftA = markLeft + halfW;

						float markBottomB = markBottom - halfH;
						float markTopB = markTop + halfH;

						// Right cap: two triangles joining the short vertical edge at markRight to
						// the inner column at markRightA.
						arrowVerticies[index++] = new tavsw(markRight, markTopB, col);
						arrowVerticies[index++] = new tavsw(markRight, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottom, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopB, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottom, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTop, col);

						// Middle: a full-height rectangle from markLeftA to markRightA, made of
						// two triangles.
						arrowVerticies[index++] = new tavsw(markRightA, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottom, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTop, col);

						arrowVerticies[index++] = new tavsw(markLeftA, markTop, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTop, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottom, col);

						// Left cap: the mirror of the right cap, joining markLeftA to the short
						// edge at markLeft.
						arrowVerticies[index++] = new tavsw(markLeftA, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeft, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTop, col);

						arrowVerticies[index++] = new tavsw(markLeft, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTop, col);
					}
					break;
				// The base spans only plus and minus a quarter of the width around the centre, so
				// the triangle is half as wide as radiusSize.
				case ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvr.rbgrw: // Up Triangle
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[3];
						arrowVerticies[index++] = new tavsw(centerLocation.X, centerLocation.Y - radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X + radiusSize.Width / 4, centerLocation.Y + radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X - radiusSize.Width / 4, centerLocation.Y + radiusSize.Height / 2, col);
					}
					break;
				// Sixty vertices, twenty triangles: ten in the given colour first, then ten in a
				// darker shade.
				case ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvr.rbgrv:
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[60];

						// Horizontal steps are 1/7 of the width and vertical steps 1/20 of the
						// height. Example: width 70, height 40 gives 10 and 2, so markTopC =
						// markTop + 6 and markBottomA = markBottom - 4.
						float halfW = radiusSize.Width / 7f;
						float halfH = radiusSize.Height / 20f;

						markRight = centerLocation.X + radiusSize.Width / 2f;
						markLeft = markRight - radiusSize.Width;
						markBottom = centerLocation.Y + radiusSize.Height / 2f;
						markTop = markBottom - radiusSize.Height;

						float markRightA = markRight - halfW;
						float markRightB = markRight - 2 * halfW;

						float markLeftA = markLeft + halfW;
						float markLeftB = markLeft + 2 * halfW;

						float markBottomB = markBottom - halfH;
						float markBottomA = markBottom - 2 * halfH;

						float markTopB = markTop + halfH;
						float markTopA = markTop + 2 * halfH;
						float markTopC = markTop + 3 * halfH;
						float markTopD = markTop + 4 * halfH;
						float markTopE = markTop + 5 * halfH;

						// The first ten triangles fill the lower body, from the markTopC to
						// markTopE rows down to markBottom. The sides step in through
						// markRightA/markRightB and markLeftA/markLeftB.
						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markRight, markBottomA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRight, markBottomA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);

						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);

						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markBottomA, col);

						// Each RGB channel is scaled to three quarters with integer division.
						// Example: 200 becomes 150, and 255 becomes 191.
						col = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
							3 * color.R / 4,
							3 * color.G / 4,
							3 * color.B / 4).rbhbh();

						// The darker ten triangles fill the upper part, from markTop down to the
						// markTopC/markTopD/markTopE rows, and meet the lower body there.
						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTop, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTop, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTop, col);
					}
					break;
				case ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavvr.rbgry:
					{
						// The vertices come from rberh with the single centre, the full width and
						// height, zero for the next two size arguments, and col for both colour
						// arguments. index is not used in this case.
						arrowVerticies = rberh((PointFloat[])centerLocations,
							tavvw.rbgrb, null, true,
							radiusSize.Width, radiusSize.Height, 0f, 0f,
							(tavuv)col, (tavuv)col, tavvv.rbgsq);
					}
					break;
				case tavvr.rbgsc:
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[3];
						// Apex at the top and a full-width base. The rbgrw case above differs only
						// by its half-width base.
						arrowVerticies[index++] = new tavsw(centerLocation.X, centerLocation.Y - radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X + radiusSize.Width / 2, centerLocation.Y + radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X - radiusSize.Width / 2, centerLocation.Y + radiusSize.Height / 2, col);
					}
					break;
				case tavvr.rbgsb: // Down Triangle
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[3];
						// Apex at the bottom and a half-width base at the top.
						arrowVerticies[index++] = new tavsw(centerLocation.X, centerLocation.Y + radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X - radiusSize.Width / 4, centerLocation.Y - radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X + radiusSize.Width / 4, centerLocation.Y - radiusSize.Height / 2, col);
					}
					break;
				case tavvr.rbgsd:
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[3];
						// Apex at the bottom and a full-width base at the top.
						arrowVerticies[index++] = new tavsw(centerLocation.X, centerLocation.Y + radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X - radiusSize.Width / 2, centerLocation.Y - radiusSize.Height / 2, col);
						arrowVerticies[index++] = new tavsw(centerLocation.X + radiusSize.Width / 2, centerLocation.Y - radiusSize.Height / 2, col);
					}
					break;
				// Same twenty-triangle layout as rbgrv, but the horizontal extent is only plus and
				// minus a third of the width around the centre, and the horizontal step is 1/15 of
				// the width.
				case tavvr.rbgsa:
					{
						arrowVerticies = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[60];
						float halfW = radiusSize.Width / 15f;
						float halfH = radiusSize.Height / 20f;

						markRight = centerLocation.X + radiusSize.Width / 3f;
						markLeft = centerLocation.X - radiusSize.Width / 3f;
						markBottom = centerLocation.Y + radiusSize.Height / 2f;
						markTop = markBottom - radiusSize.Height;

						float markRightA = markRight - halfW;
						float markRightB = markRight - 2 * halfW;

						float markLeftA = markLeft + halfW;
						float markLeftB = markLeft + 2 * halfW;

						float markBottomB = markBottom - halfH;
						// markBottomA sits one extra unit above 2 * halfH from the bottom. This
						// raises the outer side vertices of the lower body.
						float markBottomA = markBottom - 2 * halfH - 1;

						float markTopB = markTop + halfH;
						float markTopA = markTop + 2 * halfH;
						float markTopC = markTop + 3 * halfH;
						float markTopD = markTop + 4 * halfH;
						float markTopE = markTop + 5 * halfH;


						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markRight, markBottomA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRight, markBottomA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markRightB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);

						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markBottom, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);

						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markBottomB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markBottomA, col);

						col = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
							3 * color.R / 4,
							3 * color.G / 4,
							3 * color.B / 4).rbhbh();

						// These changes come after markRightA, markRightB, markLeftA and markLeftB
						// were derived, so only the vertices that use markRight or markLeft
						// directly move one unit inward, and only in the darker triangles below.
						markRight--;
						markLeft++;

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTopE, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopD, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markRight, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopC, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);

						arrowVerticies[index++] = new tavsw(markRight, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);
						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeft, markTopA, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);

						arrowVerticies[index++] = new tavsw(markRightA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markRightB, markTop, col);

						arrowVerticies[index++] = new tavsw(markRightB, markTop, col);
						arrowVerticies[index++] = new tavsw(markLeftA, markTopB, col);
						arrowVerticies[index++] = new tavsw(markLeftB, markTop, col);
					}
					break;
				case tavvr.rbgrz:
					{
						// The vertices come from rberb with col as both colours and gradient mode
						// rbfla. As with rbgry, the hand-written vertex code is not used.
						arrowVerticies = rberb((PointFloat[])centerLocations,
							 tavvw.rbgsy, null, true,
							 radiusSize.Width, radiusSize.Height, 0f, 0f,
							 (tavuv)col, (tavuv)col, tavvv.rbgsl, tavvs.rbfla);
					}
					break;
			}

			// The chosen array is stored the same way as in rbrac. If arrowType matched no case,
			// arrowVerticies is still null when it reaches this step.
			if (rbems)
				info.rbelf = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[])arrowVerticies;
			else
				info.rbekl = rbetu(arrowVerticies);

			return info;
		}
		#endregion "Methods"


		#region "Methods"

		/// <summary>
		/// Builds a triangle fan. Each pair of consecutive points in end forms a triangle with
		/// start, all in one colour. For n end points, n - 1 triangles are written.
		/// </summary>
		public override ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn rbrae(ElvaRo.RenderingDefinitions.PointFloat start, ElvaRo.RenderingDefinitions.PointFloat[] end, ElvaRo.RenderingDefinitions.ColorRD color, bool clockwiseDirection)
		{
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr markShape = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
			int pointCount = end.Length;
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] shapeData = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[pointCount * 3];

			markShape.rbekj = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;

			int col = color.rbhbh();
			// clockwiseDirection only decides vertex order: false swaps end[i] and end[i + 1] in
			// each triangle, which reverses the winding.
			if (clockwiseDirection)
				for (int i = 0; i < pointCount - 1; i++)
				{
					shapeData[i * 3] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(start.X, start.Y, col);
					shapeData[i * 3 + 1] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(end[i].X, end[i].Y, col);
					shapeData[i * 3 + 2] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(end[i + 1].X, end[i + 1].Y, col);
				}
			else
				for (int i = 0; i < pointCount - 1; i++)
				{
					shapeData[i * 3] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(start.X, start.Y, col);
					shapeData[i * 3 + 1] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(end[i + 1].X, end[i + 1].Y, col);
					shapeData[i * 3 + 2] = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw(end[i].X, end[i].Y, col);
				}
			if (rbems)
				markShape.rbelf = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[])shapeData;
			else
				markShape.rbekl = rbetu(shapeData);

			return markShape;
		}
		#endregion "Methods"

		/// <summary>
		/// Fills a triangle list with one colour per vertex, taken from the color array at the same
		/// index as the vertex. The color array must therefore be at least as long as
		/// triangleVerticies.
		/// </summary>
		public override void rbhnb(ref ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn triangleData, ElvaRo.RenderingDefinitions.PointFloat[] triangleVerticies, ElvaRo.RenderingDefinitions.ColorRD[] color, bool clockwiseDirection)
		{
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr mark = triangleData as ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr;
			// A null argument, or a shape that is not a tavsr, is replaced by a new tavsr. The ref
			// parameter hands the new shape back to the caller.
			if (mark == null)
			{
				mark = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
				triangleData = mark;
			}

			mark.rbekj = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;

			int pointCount = triangleVerticies.Length;
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] shapeData = null;
			// If the shape already has an rbelf array of exactly the right length, it is
			// overwritten in place instead of allocating a new one.
			if (mark.rbelf != null && mark.rbelf.Length == pointCount)
				shapeData = mark.rbelf;
			else
				shapeData = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[pointCount];
			if (clockwiseDirection)
			{
				// Vertices are read in groups of three. Example: 10 points give 3 triangles, and
				// the tenth point is never copied.
				for (int i = 0; i < pointCount / 3; i++)
				{
					shapeData[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
					shapeData[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
					shapeData[i * 3].Color = color[i * 3 + 0].rbhbh();

					shapeData[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 1].X;
					shapeData[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 1].Y;
					shapeData[i * 3 + 1].Color = color[i * 3 + 1].rbhbh();

					shapeData[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 2].X;
					shapeData[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 2].Y;
					shapeData[i * 3 + 2].Color = color[i * 3 + 2].rbhbh();
				}
			}
			else
			{
				for (int i = 0; i < pointCount / 3; i++)
				{
					// Counter-clockwise order keeps each triangle's first vertex and swaps the
					// second and third, together with their colours.
					shapeData[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
					shapeData[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
					shapeData[i * 3].Color = color[i * 3 + 0].rbhbh();

					shapeData[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 2].X;
					shapeData[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 2].Y;
					shapeData[i * 3 + 1].Color = color[i * 3 + 2].rbhbh();

					shapeData[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 1].X;
					shapeData[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 1].Y;
					shapeData[i * 3 + 2].Color = color[i * 3 + 1].rbhbh();
				}
			}
			// With rbems set, the filled array becomes rbelf and the method stops. Otherwise the
			// ref overload of rbetu works on mark.rbekl.
			if (rbems)
			{
				mark.rbelf = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[])shapeData;
				return;
			}
			rbetu(shapeData, ref mark.rbekl);

			return;
		}

		/// <summary>
		/// Single-colour version of the triangle-list fill. Unlike the overload above, it always
		/// allocates a fresh array, and it sets rbekj only on a newly created shape.
		/// </summary>
		public override void rbhnb(ref ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn triangleData, ElvaRo.RenderingDefinitions.PointFloat[] triangleVerticies, int color, bool clockwiseDirection)
		{
			int pointCount = triangleVerticies.Length;

			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr mark = triangleData as ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr;
			if (mark == null)
			{
				mark = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
				triangleData = mark;
				mark.rbekj = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;
			}

			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] shapeData1 = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[pointCount];
			if (clockwiseDirection)
			{
				// From 1000 points upward, the copy runs through Parallel.For with the options in
				// tavrp.rbegm. Each iteration writes only its own three slots, so iterations never
				// touch the same elements. Below 1000 a plain loop is used.
				if (pointCount < 1000)
					for (int i = 0; i < pointCount / 3; i++)
					{
						shapeData1[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
						shapeData1[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
						shapeData1[i * 3].Color = color;

						shapeData1[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 1].X;
						shapeData1[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 1].Y;
						shapeData1[i * 3 + 1].Color = color;

						shapeData1[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 2].X;
						shapeData1[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 2].Y;
						shapeData1[i * 3 + 2].Color = color;
					}
				else
					System.Threading.Tasks.Parallel.For(0, pointCount / 3, tavrp.rbegm, delegate (int i)
					{
						shapeData1[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
						shapeData1[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
						shapeData1[i * 3].Color = color;

						shapeData1[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 1].X;
						shapeData1[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 1].Y;
						shapeData1[i * 3 + 1].Color = color;

						shapeData1[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 2].X;
						shapeData1[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 2].Y;
						shapeData1[i * 3 + 2].Color = color;
					});
			}
			else
            {
				// Same split between a plain loop and Parallel.For, with the second and third
				// vertices of each triangle swapped.
				if (pointCount < 1000)
					for (int i = 0; i < pointCount / 3; i++)
					{
						shapeData1[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
						shapeData1[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
						shapeData1[i * 3].Color = color;

						shapeData1[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 2].X;
						shapeData1[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 2].Y;
						shapeData1[i * 3 + 1].Color = color;

						shapeData1[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 1].X;
						shapeData1[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 1].Y;
						shapeData1[i * 3 + 2].Color = color;
					}
				else
					System.Threading.Tasks.Parallel.For(0, pointCount / 3, tavrp.rbegm, delegate (int i)
					{
						shapeData1[i * 3].rbejo = triangleVerticies[i * 3 + 0].X;
						shapeData1[i * 3].rbejp = triangleVerticies[i * 3 + 0].Y;
						shapeData1[i * 3].Color = color;

						shapeData1[i * 3 + 1].rbejo = triangleVerticies[i * 3 + 2].X;
						shapeData1[i * 3 + 1].rbejp = triangleVerticies[i * 3 + 2].Y;
						shapeData1[i * 3 + 1].Color = color;

						shapeData1[i * 3 + 2].rbejo = triangleVerticies[i * 3 + 1].X;
						shapeData1[i * 3 + 2].rbejp = triangleVerticies[i * 3 + 1].Y;
						shapeData1[i * 3 + 2].Color = color;
					});
			}
			// The result is stored the same way as in the other builders, replacing any previous
			// array in the chosen field.
			if (rbems)
				mark.rbelf = (ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[])shapeData1;
			else
				mark.rbekl = rbetu(shapeData1);
			return;
		}

		public override void rbhnb(ref ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn triangleData, ElvaRo.RenderingDefinitions.PointFloat[] triangleVerticies, ElvaRo.RenderingDefinitions.ColorRD color, bool clockwiseDirection)
		{
			// Passes the ColorRD's Color value to the int overload, which does all the work.
			rbhnb(ref triangleData, triangleVerticies, color.Color, clockwiseDirection);
		}

		/// <summary>
		/// Stores a list of points in one colour. Exactly one of rbelf or rbekl holds the data
		/// afterwards, and the other is set to null.
		/// </summary>
		public override void rbraf(ref ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tawbn pointData, ElvaRo.RenderingDefinitions.PointFloat[] pointVerticies, int color)
		{
			// A null or empty point list goes to tawbn.rbiae with the ref parameter, and nothing
			// else is built.
			if (pointVerticies == null || pointVerticies.Length < 1)
			{
				tawbn.rbiae(ref pointData);
				return;
			}

			// Same null-or-other-type handling as rbhnb: a new tavsr is created and assigned back
			// through pointData.
			ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr mark = pointData as ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr;
			if (mark == null)
			{
				mark = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsr(this);
				mark.rbekj = ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavss.rbelq;
				pointData = mark;
			}

			int pointCount = pointVerticies.Length;
			// With rbems set, a new tavsw array is filled, using Parallel.For from 1000 points
			// upward, and it becomes rbelf.
			if (rbems)
			{
				ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[] shapeData = new ElvaRo.RenderingEngine.IYahoDtHYwkEwXwz8F.tavsw[pointCount];
				if (pointCount < 1000)
					for (int i = 0; i < pointCount; i++)
					{
						shapeData[i].rbejo = pointVerticies[i].X;
						shapeData[i].rbejp = pointVerticies[i].Y;
						shapeData[i].Color = color;
					}
				else
					System.Threading.Tasks.Parallel.For(0, pointCount, tavrp.rbegm, delegate (int i)
					{
						shapeData[i].rbejo = pointVerticies[i].X;
						shapeData[i].rbejp = pointVerticies[i].Y;
						shapeData[i].Color = color;
					});
				mark.rbelf = shapeData;
				// Clearing rbekl means data left in it from an earlier call in the other mode is
				// not kept alongside rbelf.
				mark.rbekl = null;
			}
			else
			{
				// Without rbems, the existing rbekl array is reused when its length matches.
				// Otherwise a new tavsz array of pointCount entries replaces it.
				if (mark.rbekl == null || mark.rbekl.Length != pointCount)
					mark.rbekl = new tavsz[pointCount];
				if (pointCount < 1000)
					for (int i = 0; i < pointCount; i++)
					{
						mark.rbekl[i].rbejo = pointVerticies[i].X;
						mark.rbekl[i].rbejp = pointVerticies[i].Y;
						mark.rbekl[i].Color = color;
						// Every point's rbfbh field is set to 1, in both the sequential and the
						// parallel branch.
						mark.rbekl[i].rbfbh = 1f;
					}
				else
					System.Threading.Tasks.Parallel.For(0, pointCount, tavrp.rbegm, delegate (int i)
					{
						mark.rbekl[i].rbejo = pointVerticies[i].X;
						mark.rbekl[i].rbejp = pointVerticies[i].Y;
						mark.rbekl[i].Color = color;
						mark.rbekl[i].rbfbh = 1f;
					});
				// Clearing rbelf keeps only rbekl holding data, matching the rbems branch above.
				mark.rbelf = null;
			}
		}
	}
}
