/*
 * Draws filled and outlined rectangles through Direct3D 11 by building colored vertices and
 * submitting them on the device context. The single-color fill writes four corners into a shared
 * vertex buffer and draws them as a triangle strip through a fixed index buffer. It sets input
 * layout, topology and shaders only when cached fields show they differ. The two rotated variants
 * place corners around a pivot or origin, rotate them by the negated angle and translate them to a
 * center, then build triangle lists: a ring of eight triangles for the outline band, plus two fill
 * triangles in the gradient variant. Their vertices go into a tavuf shape that is passed through
 * rbery and then to rbhme, with rbhnn(true) switched on for angles that are not multiples of 90
 * degrees and the prior state restored afterwards. All three return without drawing while rbfoz is
 * null.
 */
using System;
using ElvaRo.Axes;
using ElvaRo.ColorPaletting;
using ElvaRo.Internal;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.ViewManagement;
using ElvaRo.ViewPortControl;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

namespace ElvaRo.Internal
{
	internal partial class tavum : RenderingEngineBase, tavwt
	{
		#region FillRectangle - filling rectangles with a single color

		/// <summary>
		/// Fills rectangle with selected color.
		/// </summary>
		/// <param name="rectangle">Start point and size of rectangle in pixels.</param>
		/// <param name="color">Fill color.</param>
		public override void rbhmw(RectangleRD rectangle, ColorRD color)
		{
			// rbfoz is the device the buffers are created on; without it the method leaves the
			// context and every cached field untouched.
			if (rbfoz == null) return;

			RectangleRD rect = new RectangleRD
				(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

			// rbhbh turns the color into the int the vertex carries; every corner gets the same
			// value, so the quad is flat-colored.
			int col = color.rbhbh();

			// Corners go (X,Y), (Right,Y), (X,Bottom), (Right,Bottom), the zig-zag order a
			// triangle strip needs to make triangles 0-1-2 and 1-2-3 that cover the rectangle.
			// Perimeter order would make the two triangles overlap and leave one triangle of the
			// area uncovered.
			tavsh[] vertexData = new tavsh[4];
			vertexData[0] = new tavsh(rect.X, rect.Y, col);
			vertexData[1] = new tavsh(rect.Right, rect.Y, col);
			vertexData[2] = new tavsh(rect.X, rect.Bottom, col);
			vertexData[3] = new tavsh(rect.Right, rect.Bottom, col);

			int vertexCount = vertexData.Length;
			// 12 bytes per vertex matches tavsh's two float coordinates plus an int color. It must
			// also match the input layout rbfss, or positions and colors are read at the wrong
			// offsets. Four vertices give 4 × 12 = 48 bytes.
			int vertexSize = 12;
			int vertexBufferSize = vertexCount * vertexSize;

			// Locking the context rbfnz keeps the buffer update, state changes and draw together,
			// so another thread on the same context cannot rebind buffers or shaders between them.
			lock (rbfnz)
			{
				// The vertex buffer rbfwb is created once from the first rectangle's data and
				// reused; it is only recreated after it has been disposed.
				if (rbfwb == null || rbfwb.IsDisposed)
				{
					rbfwb = SharpDX.Direct3D11.Buffer.Create(rbfoz, BindFlags.VertexBuffer, vertexData, vertexBufferSize);
				}
				else
				{
					// UpdateSubresource overwrites the existing buffer's four vertices instead of
					// allocating a new buffer on every call.
					rbfnz.UpdateSubresource(vertexData, rbfwb);
				}

				int indexBufferSize = 4;
				// The index buffer only lists 0 to 3 (4 × 4 = 16 bytes). Its content never
				// changes, so it is built once and rebuilt only after disposal.
				if (rbfwc == null || rbfwc.IsDisposed)
				{
					uint[] indices = new uint[] { 0, 1, 2, 3 };
					rbfwc = SharpDX.Direct3D11.Buffer.Create(rbfoz, BindFlags.IndexBuffer,
						indices, indexBufferSize * sizeof(uint));
				}

				// rbfvc, rbfvb, rbfvf, rbfvg and rbfvh mirror what is bound on the context, so
				// each set call happens only on a change. Code elsewhere that binds layout,
				// topology or shaders directly must update these fields too, or a skipped set here
				// leaves the wrong state bound.
				if (rbfvc != rbfss)
				{
					rbfvc = rbfss;
					rbfnz.InputAssembler.InputLayout = rbfvc;
				}
				if (rbfvb != PrimitiveTopology.TriangleStrip)
				{
					rbfnz.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
					rbfvb = PrimitiveTopology.TriangleStrip;
				}
				rbfnz.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(rbfwb, vertexSize, 0));
				rbfnz.InputAssembler.SetIndexBuffer(rbfwc, Format.R32_UInt, 0);
				rbfyq(1, new PointFloat(0, 0), false, 4, 1, true, 0);
				if (rbfvf != rbfcq)
				{
					rbfnz.VertexShader.Set(rbfcq);
					rbfvf = rbfcq;
				}
				if (rbfvg != rbfdd)
				{
					rbfnz.PixelShader.Set(rbfdd);
					rbfvg = rbfdd;
				}
				// A geometry shader left bound by another draw would process these vertices too,
				// so it is unbound and its cache entry cleared.
				if (rbfvh != null)
				{
					rbfnz.GeometryShader.Set(null);
					rbfvh = null;
				}
				if (rbfqa)
				{ rbfyz(); }
				// Four indices drawn as a strip give the two triangles of the rectangle.
				rbfnz.DrawIndexed(indexBufferSize, 0, 0);

				// Clear when done
				rbfnz.InputAssembler.SetIndexBuffer(null, Format.R32_UInt, 0);
			}
		}

		#endregion FillRectangle

		#region FillOutlinedRectangle - drawing rotated rectangle's inner or outer outline
		/// <summary>
		/// Paint rectangle outlines
		/// </summary>
		/// <param name="area">The rect area.</param>
		/// <param name="pivot">The pivot point that is used as reference when rendering rotated. Where the shape is rotating around</param>
		/// <param name="angle">The degrees the shape is rotated</param>
		/// <param name="outlineDirection">Whether the outline is drawn inside or outside of the rectangle</param>
		/// <param name="outlineThickness">The outline thickness</param>
		/// <param name="fillColor">The fill color.</param>
		/// <param name="outlineColor">The outline color.</param>
		/// <returns>Returns an empty rectangle</returns>
		public override RectangleRD rbhmx(RectangleRD area, PointFloat pivot, double angle, tavwe outlineDirection, float outlineThickness, ColorRD fillColor, ColorRD outlineColor)
		{
			// rect is never reassigned, so every return path yields Empty and the result never
			// describes the drawn area.
			RectangleRD rect = RectangleRD.Empty;
			if (rbfoz == null) return rect;

			float width = area.Width;
			float height = area.Height;
			// The translation target is the area's center, not the pivot. The pivot only decides
			// where the rectangle sits relative to that center.
			PointFloat point = new PointFloat(area.X + width / 2, area.Y + height / 2);
			// Degrees to radians, negated, so the rotation runs opposite to RotationZ's positive
			// direction; angle 90 gives rad ≈ -1.5708.
			float rad = -(float)(Math.PI / 180f * angle);
			SharpDX.Vector2 center = new SharpDX.Vector2(point.X, point.Y);

			var vertexCount = 4;

			// Rectangle
			// 3---2
			// |   |
			// 0---1

			Vector2[] dataRect = new Vector2[vertexCount];
			// Corners are placed so the pivot lands at the origin before rotation. With pivot
			// (0,0), width 100 and height 40 they are (0,0), (100,0), (100,40), (0,40), so after
			// translation corner 0 sits on the area's center. The else branch covers pivot
			// (0.5,0.5) at a multiple of 90 degrees and gives the same corners the formula gives
			// for 0.5, (-50,-20) to (50,20).
			if (pivot.X != 0.5f || pivot.Y != 0.5f || angle % 90 != 0)
			{
				// Origin
				dataRect[0].X = -pivot.X * width;
				dataRect[0].Y = -pivot.Y * height;
				dataRect[1].X = (1f - pivot.X) * width;
				dataRect[1].Y = -pivot.Y * height;
				dataRect[2].X = (1f - pivot.X) * width;
				dataRect[2].Y = (1f - pivot.Y) * height;
				dataRect[3].X = -pivot.X * width;
				dataRect[3].Y = (1f - pivot.Y) * height;
			}
			else
			{
				dataRect[0].X = -width / 2;
				dataRect[0].Y = -height / 2;
				dataRect[1].X = width / 2;
				dataRect[1].Y = -height / 2;
				dataRect[2].X = width / 2;
				dataRect[2].Y = height / 2;
				dataRect[3].X = -width / 2;
				dataRect[3].Y = height / 2;
			}

			// Create additional collections for outline.

			SharpDX.Vector2[] outInner = null;
			SharpDX.Vector2[] outOuter = null;
			// For rbgtv the second quad is the rectangle pulled in by the thickness on every side,
			// so the band lies inside the given bounds: 100×40 with thickness 5 becomes 90×30. A
			// thickness of zero or less builds no second quad.
			if (outlineDirection == tavwe.rbgtv && outlineThickness > 0)
			{
				outOuter = new SharpDX.Vector2[vertexCount];
				outOuter[0].X = dataRect[0].X + outlineThickness;
				outOuter[0].Y = dataRect[0].Y + outlineThickness;
				outOuter[1].X = dataRect[1].X - outlineThickness;
				outOuter[1].Y = dataRect[1].Y + outlineThickness;
				outOuter[2].X = dataRect[2].X - outlineThickness;
				outOuter[2].Y = dataRect[2].Y - outlineThickness;
				outOuter[3].X = dataRect[3].X + outlineThickness;
				outOuter[3].Y = dataRect[3].Y - outlineThickness;
			}
			else if (outlineDirection == tavwe.rbgtw && outlineThickness > 0)
			{
				// For rbgtw the second quad is the rectangle pushed out by the thickness on every
				// side, so the band lies outside the bounds: 100×40 with thickness 5 becomes
				// 110×50.
				outInner = new SharpDX.Vector2[vertexCount];
				outInner[0].X = dataRect[0].X - outlineThickness;
				outInner[0].Y = dataRect[0].Y - outlineThickness;
				outInner[1].X = dataRect[1].X + outlineThickness;
				outInner[1].Y = dataRect[1].Y - outlineThickness;
				outInner[2].X = dataRect[2].X + outlineThickness;
				outInner[2].Y = dataRect[2].Y + outlineThickness;
				outInner[3].X = dataRect[3].X - outlineThickness;
				outInner[3].Y = dataRect[3].Y + outlineThickness;
			}

			// Transform all used shapes to target rotation.
			var transformMatrix = Matrix.RotationZ(rad) * Matrix.Translation(center.X, center.Y, 0);
			// SharpDX multiplies row vectors, so RotationZ applies before Translation: corners
			// turn about the pivot first and are then moved to the center. TransformCoordinate
			// writes the results back into the same arrays.
			Vector2.TransformCoordinate(dataRect, ref transformMatrix, dataRect);
			if (outInner != null) { Vector2.TransformCoordinate(outInner, ref transformMatrix, outInner); }
			if (outOuter != null) { Vector2.TransformCoordinate(outOuter, ref transformMatrix, outOuter); }

			// Count how many triangles are used.
			var triangleCount = 0;
			// A band takes eight triangles, two per side. With no band the count stays 0, and
			// nothing at all is drawn: this method never draws the fill color as a separate quad.
			if (outInner != null) triangleCount += 8;
			if (outOuter != null) triangleCount += 8;

			// Generate vertex data
			// 3---2
			// | / |
			// 0---1

			tavsh[] vertices = new tavsh[triangleCount * 3];
			int vertexIndex = 0;

			Vector2[] rectResponse = null;
			Vector2[] bgResponseB = null;
			// rectResponse is the inner edge of the band and bgResponseB its outer edge. For rbgtv
			// these are the inset quad and the original rectangle; for rbgtw they are the original
			// rectangle and the expanded one. Any other direction, or rbgtw with no thickness,
			// leaves bgResponseB null.
			if (outlineDirection == tavwe.rbgtv && outlineThickness > 0)
			{
				rectResponse = outOuter;
				bgResponseB = dataRect;
			}
			else if (outlineDirection == tavwe.rbgtw)
			{
				rectResponse = dataRect;
				bgResponseB = outInner;
			}
			else
			{
				rectResponse = dataRect;
			}

			// Each side of the ring is two triangles joining a pair of corners on bgResponseB with
			// the matching pair on rectResponse; the first side uses corners 0 and 1 of both
			// quads. Every vertex takes either fillColor or outlineColor, and the GPU interpolates
			// between them across each triangle, so the band is shaded between the two colors.
			if (bgResponseB != null)
			{
				//Color 1
				int BG = fillColor.rbhbh();
				int RECT = outlineColor.rbhbh();
				// The trailing comments name the color assigned and a corner index, but the
				// coordinates may come from either quad. When editing a side, go by the rbejo and
				// rbejp (x and y) lines rather than those comments.
				vertices[vertexIndex].Color = BG; // BG[0]
				vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
				vertices[vertexIndex].Color = RECT; // RECT[1]
				vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;
				vertices[vertexIndex].Color = RECT; // RECT[0]
				vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;

				vertices[vertexIndex].Color = BG; // BG[0]
				vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
				vertices[vertexIndex].Color = BG; // BG[1]
				vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
				vertices[vertexIndex].Color = RECT; // RECT[1]
				vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;

				//Color 2
				vertices[vertexIndex].Color = BG; // BG[1]
				// Second side: corners 1 and 2 of both quads.
				vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;
				vertices[vertexIndex].Color = RECT; // RECT[1]
				vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
				vertices[vertexIndex].Color = BG; // BG[2]
				vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

				vertices[vertexIndex].Color = RECT; // RECT[1]
				vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
				vertices[vertexIndex].Color = RECT; // RECT[2]
				vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
				vertices[vertexIndex].Color = BG; // BG[2]
				vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

				//Color 3
				vertices[vertexIndex].Color = RECT; // RECT[2]
				// Third side: corners 2 and 3 of both quads.
				vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
				vertices[vertexIndex].Color = BG; // BG[3]
				vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;
				vertices[vertexIndex].Color = BG; // BG[2]
				vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

				vertices[vertexIndex].Color = RECT; // RECT[2]
				vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
				vertices[vertexIndex].Color = RECT; // RECT[3]
				vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;
				vertices[vertexIndex].Color = BG; // BG[3]
				vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;

				//Color 4
				vertices[vertexIndex].Color = BG; // BG[0]
				// Fourth side: corners 3 and 0, which closes the ring.
				vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
				vertices[vertexIndex].Color = RECT; // RECT[0]
				vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;
				vertices[vertexIndex].Color = BG; // BG[3]
				vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;

				vertices[vertexIndex].Color = RECT; // RECT[0]
				vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;
				vertices[vertexIndex].Color = RECT; // RECT[3]
				vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;
				vertices[vertexIndex].Color = BG; // BG[3]
				vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;
			}

			// With no outline requested the array is empty, and the method returns before touching
			// anti-aliasing or the cached shape.
			if (vertices.Length == 0)
			{ return rect; }

			// Anti-aliasing
			bool antiAliasWasOn = m_AntiAliasState == jjbmg.rbiho;
			// The prior state is read first so it can be restored afterwards. rbhnn(true) runs
			// only when the angle leaves a remainder modulo 90, i.e. when edges run diagonally.
			// For example, 45 leaves 45 and switches it on, while 180 or -90 leave 0 and change
			// nothing.
			if ((angle % 90) != 0)
			{ rbhnn(true); }

			// Create shape.
			if (rbfwd == null)
			{
				// The shape in rbfwd is created on first use with a triangle-list topology and a
				// 12-byte stride, then kept and reused by later calls.
				rbfwd = new tavuf(this);
				rbfwd.rbfkj = PrimitiveTopology.TriangleList;
				rbfwd.rbfjr = vertices;
				rbfwd.rbfkk = vertices.Length;
				rbfwd.rbfkm = 12;
				rbfwd.rbfjn = tavuf.ppejf.rbfjr;
				rbery(ref rbfwd, false);
			}
			else
			{
				// Later calls swap in the new vertex array and count, call rbrfh on the shape and
				// pass it through rbery again. Topology and stride keep the values set at
				// creation.
				rbfwd.rbfjr = vertices;
				rbfwd.rbfkk = vertices.Length;
				rbfwd.rbrfh();
				rbery(ref rbfwd, false);
			}

			// rbhme receives the prepared shape. Restoring uses the same angle test, so it only
			// undoes a change made above.
			rbhme(rbfwd);

			// Restore anti-aliasing
			if ((angle % 90) != 0)
			{ rbhnn(antiAliasWasOn); }

			return rect;
		}
        #endregion FillOutlinedRectangle

        #region FillGradientRectangle - fills rectangles using gradient colors, outlines independently from fill
        /// <summary>
        /// Gradient variant: corners are placed around origin, given as fractions of size, and
        /// translated to position. A two-triangle fill carries the gradient, and an optional
        /// outline ring is added as in rbhmx. The method returns the axis-aligned bounds of the
        /// filled quad after rotation.
        /// </summary>
        public override RectangleRD rbrbd(
            PointFloat origin, PointFloat position, SizeFloat size,
            ColorRD color1, ColorRD color2, tavvs gradientDirection,
            double angle, tavwe outlineDirection, float outlineThickness, ColorRD outlineColor1, ColorRD outlineColor2)
        {
            RectangleRD rect = RectangleRD.Empty;
            if (rbfoz == null) return rect;
            
            float width = size.Width;
            float height = size.Height;
            // Same negated degrees-to-radians conversion as rbhmx; the literal is π/180.
            float rad = -(float)(0.017453292519943295 * angle);
            // The rectangle is translated to position itself, so origin picks the point of the
            // rectangle that ends up there: (0,0) puts corner 0 on position, and (0.5,0.5) centers
            // the rectangle on it.
            SharpDX.Vector2 center = new SharpDX.Vector2(position.X, position.Y);

            var vertexCount = 4;

            // Rectangle
            // 3---2
            // |   |
            // 0---1
            
            Vector2[] dataRect = new Vector2[vertexCount];

            // Origin
            dataRect[0].X = -origin.X * width;
            dataRect[0].Y = -origin.Y * height;
            dataRect[1].X = (1.0f - origin.X) * width;
            dataRect[1].Y = -origin.Y * height;
            dataRect[2].X = (1.0f - origin.X) * width;
            dataRect[2].Y = (1.0f - origin.Y) * height;
            dataRect[3].X = -origin.X * width;
            dataRect[3].Y = (1.0f - origin.Y) * height;

            // Create additional collections for outline.
            SharpDX.Vector2[] outInner = null;
            SharpDX.Vector2[] outOuter = null;
            if (outlineDirection == tavwe.rbgtv && outlineThickness > 0)
            {
                outOuter = new SharpDX.Vector2[vertexCount];
                outOuter[0].X = dataRect[0].X + outlineThickness;
                outOuter[0].Y = dataRect[0].Y + outlineThickness;
                outOuter[1].X = dataRect[1].X - outlineThickness;
                outOuter[1].Y = dataRect[1].Y + outlineThickness;
                outOuter[2].X = dataRect[2].X - outlineThickness;
                outOuter[2].Y = dataRect[2].Y - outlineThickness;
                outOuter[3].X = dataRect[3].X + outlineThickness;
                outOuter[3].Y = dataRect[3].Y - outlineThickness;
            }
            else if (outlineDirection == tavwe.rbgtw && outlineThickness > 0)
            {
                outInner = new SharpDX.Vector2[vertexCount];
                outInner[0].X = dataRect[0].X - outlineThickness;
                outInner[0].Y = dataRect[0].Y - outlineThickness;
                outInner[1].X = dataRect[1].X + outlineThickness;
                outInner[1].Y = dataRect[1].Y - outlineThickness;
                outInner[2].X = dataRect[2].X + outlineThickness;
                outInner[2].Y = dataRect[2].Y + outlineThickness;
                outInner[3].X = dataRect[3].X - outlineThickness;
                outInner[3].Y = dataRect[3].Y + outlineThickness;
            }

            // Transform all used shapes to target rotation.
            var transformMatrix = Matrix.RotationZ(rad) * Matrix.Translation(center.X, center.Y, 0);
            Vector2.TransformCoordinate(dataRect, ref transformMatrix, dataRect);
            if (outInner != null) { Vector2.TransformCoordinate(outInner, ref transformMatrix, outInner); }
            if (outOuter != null) { Vector2.TransformCoordinate(outOuter, ref transformMatrix, outOuter); }

            // Count how many triangles are used.
            var triangleCount = 2;
            // Two fill triangles are always present, plus eight for a band, so vertices holds 6 or
            // 30 entries and is never empty.
            if (outInner != null) triangleCount += 8;
            if (outOuter != null) triangleCount += 8;
            // Generate vertex data
            tavsh[] vertices = new tavsh[triangleCount * 3];
            int col1 = color1.rbhbh();
            int col2 = color2.rbhbh();
            // With the default gradient direction col2 is replaced by col1, so the fill becomes a
            // single color.
            if (gradientDirection == default(tavvs))
            { col2 = col1; }

            int col1_0 = col1;
            int col2_0 = col2;
            int col1_2 = col1;
            int col2_2 = col2;
            // Corner 0 gets col1_0, corner 1 col1_2, corner 2 col2_2 and corner 3 col2_0. rbgsh
            // and rbgsi put col1 on corners 0 and 1 and col2 on corners 2 and 3, a gradient from
            // the edge through corners 0 and 1 to the opposite edge; rbgsg swaps the two. rbgsf
            // and rbgsj put col1 on corners 0 and 3 and col2 on corners 1 and 2, a gradient along
            // x; rbgfj swaps the two. Any other value keeps the starting values, which match
            // rbgsh.
            if (gradientDirection == tavvs.rbgsh || gradientDirection == tavvs.rbgsi)
            { col1_0 = col1; col2_0 = col2; col1_2 = col1; col2_2 = col2; }
            else if (gradientDirection == tavvs.rbgsg)
            { col1_0 = col2; col2_0 = col1; col1_2 = col2; col2_2 = col1; }
            else if (gradientDirection == tavvs.rbgsf || gradientDirection == tavvs.rbgsj)
            { col1_0 = col1; col2_0 = col1; col1_2 = col2; col2_2 = col2; }
            else if (gradientDirection == tavvs.rbgfj)
            { col1_0 = col2; col2_0 = col2; col1_2 = col1; col2_2 = col1; }

            int vertexIndex = 0;

            Vector2[] rectResponse = null;
            Vector2[] bgResponseB = null;
            if (outlineDirection == tavwe.rbgtv && outlineThickness > 0)
            {
                rectResponse = outOuter;
                bgResponseB = dataRect;
            }
            else if (outlineDirection == tavwe.rbgtw)
            {
                rectResponse = dataRect;
                bgResponseB = outInner;
            }
            else
            {
                rectResponse = dataRect;
            }

            // Bounds start at the extreme float values so the first corner always replaces them.
            // The loop then takes the minimum and maximum over the fill quad's four transformed
            // corners.
            float arl = float.MaxValue;
            float arr = float.MinValue;
            float art = float.MaxValue;
            float arb = float.MinValue;
            // Fill out rectangle shape.

            for (int i = 0; i < vertexCount; i++)
            {
                if (rectResponse[i].X < arl) arl = rectResponse[i].X;
                if (rectResponse[i].X > arr) arr = rectResponse[i].X;
                if (rectResponse[i].Y < art) art = rectResponse[i].Y;
                if (rectResponse[i].Y > arb) arb = rectResponse[i].Y;
            }
            // A 100×40 quad centered on position and rotated 90 degrees gives a box 40 wide and
            // 100 high. For rbgtw the outline band lies outside this box; for rbgtv the box is the
            // inset quad.
            rect = new RectangleRD(arl, art, arr - arl, arb - art);

            // Triangles 0-1-2 and 2-3-0 cover the quad. Corners 0 and 2 appear in both with the
            // same colors, so the gradient stays continuous across the shared diagonal.
            vertices[vertexIndex].Color = col1_0;
            vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;
            vertices[vertexIndex].Color = col1_2;
            vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;
            vertices[vertexIndex].Color = col2_2;
            vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

            vertices[vertexIndex].Color = col2_2;
            vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;
            vertices[vertexIndex].Color = col2_0;
            vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;
            vertices[vertexIndex].Color = col1_0;
            vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;

            // Same ring as in rbhmx, but its two colors come from outlineColor1 and outlineColor2,
            // so the band shading is independent of the fill gradient.
            if (bgResponseB != null)
            {
                //Color 1
                int BG = outlineColor1.rbhbh();
                int RECT = outlineColor2.rbhbh();
                vertices[vertexIndex].Color = BG; // BG[0]
                vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
                vertices[vertexIndex].Color = RECT; // RECT[1]
                vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;
                vertices[vertexIndex].Color = RECT; // RECT[0]
                vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;

                vertices[vertexIndex].Color = BG; // BG[0]
                vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
                vertices[vertexIndex].Color = BG; // BG[1]
                vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
                vertices[vertexIndex].Color = RECT; // RECT[1]
                vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;

                //Color 2
                vertices[vertexIndex].Color = BG; // BG[1]
                vertices[vertexIndex].rbejo = rectResponse[1].X; vertices[vertexIndex++].rbejp = rectResponse[1].Y;
                vertices[vertexIndex].Color = RECT; // RECT[1]
                vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
                vertices[vertexIndex].Color = BG; // BG[2]
                vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

                vertices[vertexIndex].Color = RECT; // RECT[1]
                vertices[vertexIndex].rbejo = bgResponseB[1].X; vertices[vertexIndex++].rbejp = bgResponseB[1].Y;
                vertices[vertexIndex].Color = RECT; // RECT[2]
                vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
                vertices[vertexIndex].Color = BG; // BG[2]
                vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

                //Color 3
                vertices[vertexIndex].Color = RECT; // RECT[2]
                vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
                vertices[vertexIndex].Color = BG; // BG[3]
                vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;
                vertices[vertexIndex].Color = BG; // BG[2]
                vertices[vertexIndex].rbejo = rectResponse[2].X; vertices[vertexIndex++].rbejp = rectResponse[2].Y;

                vertices[vertexIndex].Color = RECT; // RECT[2]
                vertices[vertexIndex].rbejo = bgResponseB[2].X; vertices[vertexIndex++].rbejp = bgResponseB[2].Y;
                vertices[vertexIndex].Color = RECT; // RECT[3]
                vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;
                vertices[vertexIndex].Color = BG; // BG[3]
                vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;

                //Color 4
                vertices[vertexIndex].Color = BG; // BG[0]
                vertices[vertexIndex].rbejo = bgResponseB[0].X; vertices[vertexIndex++].rbejp = bgResponseB[0].Y;
                vertices[vertexIndex].Color = RECT; // RECT[0]
                vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;
                vertices[vertexIndex].Color = BG; // BG[3]
                vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;

                vertices[vertexIndex].Color = RECT; // RECT[0]
                vertices[vertexIndex].rbejo = rectResponse[0].X; vertices[vertexIndex++].rbejp = rectResponse[0].Y;
                vertices[vertexIndex].Color = RECT; // RECT[3]
                vertices[vertexIndex].rbejo = rectResponse[3].X; vertices[vertexIndex++].rbejp = rectResponse[3].Y;
                vertices[vertexIndex].Color = BG; // BG[3]
                vertices[vertexIndex].rbejo = bgResponseB[3].X; vertices[vertexIndex++].rbejp = bgResponseB[3].Y;
            }

            // Anti-aliasing
            bool antiAliasWasOn = m_AntiAliasState == jjbmg.rbiho;
            // Same anti-aliasing save and restore as in rbhmx, wrapped around only the shape build
            // and draw.
            if ((angle % 90) != 0)
            { rbhnn(true); }

            // Create shape.
            tavuf shape = new tavuf(this);
            shape.rbfkj = PrimitiveTopology.TriangleList;
            shape.rbfjr = vertices;
            shape.rbfkk = vertices.Length;
            shape.rbfkm = 12;
            shape.rbfjn = tavuf.ppejf.rbfjr;
            rbery(ref shape, false);

            rbhme(shape);

            // Clean
            tawbn.rbgkz(shape);

            // Restore anti-aliasing
            if ((angle % 90) != 0)
            { rbhnn(antiAliasWasOn); }

            // rect holds the bounds computed from the fill quad, not Empty as returned by rbhmx.
            return rect;
        }
        #endregion FillGradientRectangle        
    }
}
