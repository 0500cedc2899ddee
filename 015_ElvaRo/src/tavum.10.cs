internal partial class tavum : ElvaRo.RenderingEngine.RenderingEngineBase, tavwt
{
	/// <summary>
	/// Builds a triangle list for a plus-shaped cross centered on center. Twelve contour points
	/// form the fill as a fan of twelve triangles. A positive outlineWidth adds a band of 24
	/// triangles, which is written first in the array. Height sets the reach along X and width the
	/// reach along Y before rotation, while armWidth sets the arm thickness. For armWidth 4, width
	/// 20 and height 30, the contour passes through (-2,-10) and (15,-2).
	/// </summary>
	private tavsh[] rberi(ElvaRo.RenderingDefinitions.PointFloat center, float height, float width, float outlineWidth, float angleRotation, int bodyColor, int borderColor, int outlineColor, tavvv lineStyle, float armWidth)
	{
		float halfArm = armWidth / 2f;
		float halfWidth = width / 2f;
		float halfHeight = height / 2f;
		int fillColor = bodyColor;
		int edgeColor = borderColor;

		// With the default line style the rim takes the body color, so the fill renders in one
		// color and borderColor is ignored.
		if (lineStyle == default(tavvv))
		{
			edgeColor = fillColor;
		}

		bool hasOutline = false;

		// A zero or negative outlineWidth leaves hasOutline false, so no outer contour is built
		// and the array holds only the 36 fill vertices.
		if (outlineWidth > 0f)
		{
			hasOutline = true;
		}

		// The contour runs round the cross in order. Indexes 0, 3, 6 and 9 are the corners where
		// two arms meet, and the others are arm ends. Both the fan and the band rely on this
		// ordering.
		int pointCount = 12;
		SharpDX.Vector2[] inner = new SharpDX.Vector2[pointCount];
		inner[0].X = -halfArm;
		inner[0].Y = -halfArm;
		inner[1].X = -halfArm;
		inner[1].Y = -halfWidth;
		inner[2].X = halfArm;
		inner[2].Y = -halfWidth;
		inner[3].X = halfArm;
		inner[3].Y = -halfArm;
		inner[4].X = halfHeight;
		inner[4].Y = -halfArm;
		inner[5].X = halfHeight;
		inner[5].Y = halfArm;
		inner[6].X = halfArm;
		inner[6].Y = halfArm;
		inner[7].X = halfArm;
		inner[7].Y = halfWidth;
		inner[8].X = -halfArm;
		inner[8].Y = halfWidth;
		inner[9].X = -halfArm;
		inner[9].Y = halfArm;
		inner[10].X = -halfHeight;
		inner[10].Y = halfArm;
		inner[11].X = -halfHeight;
		inner[11].Y = -halfArm;

		tavsh[] result = null;

		// The angle is taken in degrees, negated and converted to radians, so 90 becomes about
		// -1.5708. The rotation is about the origin before center is added, so the shape turns
		// about its own middle.
		SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ(-angleRotation * 3.1415927f / 180f);
		for (int i = 0; i < pointCount; i++)
		{
			inner[i] = SharpDX.Vector2.TransformCoordinate(inner[i], rotateMatrix);
		}

		SharpDX.Vector2[] outer = null;
		int outerCount = pointCount;
		if (hasOutline)
		{
			// Every coordinate is pushed out by outlineWidth, which keeps each outer edge parallel
			// to its inner edge at that distance. This holds at the corners between arms too,
			// where (-a,-a) moves to (-a-w,-a-w).
			float outerArm = halfArm + outlineWidth;
			float outerHeight = halfHeight + outlineWidth;
			float outerWidth = halfWidth + outlineWidth;
			outer = new SharpDX.Vector2[outerCount];
			outer[0].X = -outerArm;
			outer[0].Y = -outerArm;
			outer[1].X = -outerArm;
			outer[1].Y = -outerWidth;
			outer[2].X = outerArm;
			outer[2].Y = -outerWidth;
			outer[3].X = outerArm;
			outer[3].Y = -outerArm;
			outer[4].X = outerHeight;
			outer[4].Y = -outerArm;
			outer[5].X = outerHeight;
			outer[5].Y = outerArm;
			outer[6].X = outerArm;
			outer[6].Y = outerArm;
			outer[7].X = outerArm;
			outer[7].Y = outerWidth;
			outer[8].X = -outerArm;
			outer[8].Y = outerWidth;
			outer[9].X = -outerArm;
			outer[9].Y = outerArm;
			outer[10].X = -outerHeight;
			outer[10].Y = outerArm;
			outer[11].X = -outerHeight;
			outer[11].Y = -outerArm;

			// The outer ring must be turned by the same matrix so its points stay matched index by
			// index with the inner ring.
			for (int i = 0; i < outerCount; i++)
			{
				outer[i] = SharpDX.Vector2.TransformCoordinate(outer[i], rotateMatrix);
			}
		}

		int innerTriangles = pointCount;
		int outlineTriangles = 0;
		if (hasOutline)
		{
			// Each of the twelve contour edges needs a quad between the rings, split into two
			// triangles, giving 24 triangles in all.
			outlineTriangles = 8 * 3;
		}
		// With an outline this is (12 + 24) * 3 = 108 vertices; without one it is 36.
		int vertexCount = (innerTriangles + outlineTriangles) * 3;
		result = new tavsh[vertexCount];

		int index = 0;
		if (hasOutline)
		{
			// Each consecutive triple is one triangle. Pairs of triples join the inner edge
			// between two neighbouring points to the matching outer edge. The walk goes from edge
			// 1 to 2 round to edge 0 to 1, so the band closes on itself.
			SharpDX.Vector2[] outline = new SharpDX.Vector2[3 * 8 * 3]
			{
				outer[1],
				outer[2],
				inner[2],
				outer[1],
				inner[2],
				inner[1],
				outer[2],
				outer[3],
				inner[2],
				inner[2],
				outer[3],
				inner[3],
				outer[3],
				outer[4],
				inner[4],
				outer[3],
				inner[4],
				inner[3],
				outer[4],
				outer[5],
				inner[4],
				inner[4],
				outer[5],
				inner[5],
				inner[5],
				outer[5],
				outer[6],
				inner[6],
				inner[5],
				outer[6],
				outer[6],
				outer[7],
				inner[7],
				inner[6],
				outer[6],
				inner[7],
				inner[8],
				outer[7],
				outer[8],
				inner[8],
				inner[7],
				outer[7],
				outer[9],
				inner[8],
				outer[8],
				inner[9],
				inner[8],
				outer[9],
				inner[10],
				outer[9],
				outer[10],
				inner[10],
				inner[9],
				outer[9],
				outer[11],
				inner[10],
				outer[10],
				outer[11],
				inner[11],
				inner[10],
				outer[11],
				outer[0],
				inner[11],
				outer[0],
				inner[0],
				inner[11],
				outer[1],
				inner[1],
				outer[0],
				inner[1],
				inner[0],
				outer[0]
			};
			// Band vertices get center added and the outline color. The index keeps running, so
			// the fill triangles that follow start at 72.
			for (int count = 3 * 8 * 3, k = 0; k < count; k++)
			{
				result[index].rbejo = center.X + outline[k].X;
				result[index].rbejp = center.Y + outline[k].Y;
				result[index].Color = outlineColor;
				index++;
			}
		}

		// Each fan triangle is center plus two neighbouring contour points. The center vertex
		// carries fillColor and the two rim vertices carry edgeColor.
		for (int k = 0; k < innerTriangles; k++)
		{
			result[index].rbejo = center.X;
			result[index].rbejp = center.Y;
			result[index].Color = fillColor;
			index++;
			result[index].rbejo = center.X + inner[k].X;
			result[index].rbejp = center.Y + inner[k].Y;
			result[index].Color = edgeColor;
			index++;
			int next = k + 1;
			// The last triangle wraps back to point 0 so the fan closes: k = 11 pairs inner[11]
			// with inner[0].
			if (k == pointCount - 1)
			{
				next = 0;
			}
			result[index].rbejo = center.X + inner[next].X;
			result[index].rbejp = center.Y + inner[next].Y;
			result[index].Color = edgeColor;
			index++;
		}

		return result;
	}

	/// <summary>
	/// Builds a triangle list for four petals meeting at center. Each petal is a triangle with its
	/// tip on center and its base out at the rim. A positive outlineWidth adds a quad band beyond
	/// each base, written before the petals. Petals along Y reach height/2 and petals along X reach
	/// width/2.
	/// </summary>
	private tavsh[] rberf(ElvaRo.RenderingDefinitions.PointFloat center, tavvw primitiveType, bool isBackgroundTile, float width, float height, float outlineWidth, int outlineColor, float angleRotation, int bodyColor, int borderColor, tavvv lineStyle)
	{
		int color = bodyColor;
		int color2 = borderColor;

		// With the default line style the base corners take the body color too, so each petal is a
		// single color.
		if (lineStyle == default(tavvv))
		{
			color2 = color;
		}

		int petalCount = 4;
		int cornerCount = 3;
		tavsh[] result = null;
		// The outline width is expressed as a fraction of half the height. outlineWidth 2 with
		// height 20 gives 0.2, so the outer bases sit at 1.2 times the petal size on both axes.
		// That is 2 units further out along Y, but 4 along X when width is 40.
		float outlineScale = outlineWidth / height * 2f;
		bool hasOutline = false;
		if (outlineWidth > 0f)
		{
			hasOutline = true;
		}

		// The unit petal has its tip at the origin and its base at y = -1, 0.7 wide. Scaling by
		// half the width and half the height turns it into real units.
		SharpDX.Vector2[] petal = new SharpDX.Vector2[cornerCount];
		petal[0].X = 0f;
		petal[0].Y = 0f;
		petal[1].X = -0.35f;
		petal[1].Y = -1f;
		petal[2].X = 0.35f;
		petal[2].Y = -1f;

		SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
		SharpDX.Matrix stepMatrix = SharpDX.Matrix.Identity;
		SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ(-angleRotation * 3.1415927f / 180f);

		SharpDX.Vector2[] petals = new SharpDX.Vector2[petalCount * cornerCount];
		float stepAngle = 6.28318548f / (float)petalCount;
		for (int i = 0; i < petalCount; i++)
		{
			petals[i * cornerCount] = petal[0];
			petals[i * cornerCount + 1] = petal[1];
			petals[i * cornerCount + 2] = petal[2];

			// In SharpDX's row-vector order the step turn is applied first, then the scale, then
			// the overall rotation. So the quarter turns happen in unit space, and a turned petal
			// is stretched by the axis it now lies on.
			petals[i * cornerCount] = SharpDX.Vector2.TransformCoordinate(petals[i * cornerCount], stepMatrix * scaleMatrix * rotateMatrix);
			petals[i * cornerCount + 1] = SharpDX.Vector2.TransformCoordinate(petals[i * cornerCount + 1], stepMatrix * scaleMatrix * rotateMatrix);
			petals[i * cornerCount + 2] = SharpDX.Vector2.TransformCoordinate(petals[i * cornerCount + 2], stepMatrix * scaleMatrix * rotateMatrix);

			// The step matrix is updated after use, so petal i is turned by i quarter turns and
			// petal 0 by none.
			stepMatrix = SharpDX.Matrix.RotationZ((float)(i + 1) * stepAngle);
		}

		SharpDX.Vector2[] outlinePoints = null;
		if (hasOutline)
		{
			float outerWidth = width / 2f * (1f + outlineScale);
			float outerHeight = height / 2f * (1f + outlineScale);
			SharpDX.Matrix outerScaleMatrix = SharpDX.Matrix.Scaling(outerWidth, outerHeight, 0f);
			// Only the two base corners need outer copies, since the tips meet at center and have
			// no band. So outlinePoints holds 4 * 2 = 8 points.
			int outerCorners = cornerCount - 1;
			outlinePoints = new SharpDX.Vector2[petalCount * outerCorners];
			// Restarting from identity keeps outer petal j turned by the same amount as inner
			// petal j.
			stepMatrix = SharpDX.Matrix.Identity;
			for (int j = 0; j < petalCount; j++)
			{
				outlinePoints[j * outerCorners] = petal[1];
				outlinePoints[j * outerCorners + 1] = petal[2];
				outlinePoints[j * outerCorners] = SharpDX.Vector2.TransformCoordinate(outlinePoints[j * outerCorners], stepMatrix * outerScaleMatrix * rotateMatrix);
				outlinePoints[j * outerCorners + 1] = SharpDX.Vector2.TransformCoordinate(outlinePoints[j * outerCorners + 1], stepMatrix * outerScaleMatrix * rotateMatrix);
				stepMatrix = SharpDX.Matrix.RotationZ((float)(j + 1) * stepAngle);
			}
		}

		// Four petals of 3 vertices give 12 fill vertices. Four quads of two triangles add 24 band
		// vertices, 36 in all.
		int vertexCount = petalCount * 3;
		if (hasOutline)
		{
			vertexCount += petalCount * 2 * 3;
		}

		result = new tavsh[vertexCount];
		int index = 0;
		if (hasOutline)
		{
			index = 0;
			// petalIndex points at the first base corner of each petal in petals (1, 4, 7, 10),
			// and outerIndex at its outer pair (0, 2, 4, 6). Each quad is split into (outer 0,
			// outer 1, inner base 2) and (outer 0, inner base 2, inner base 1).
			int petalIndex = 1;
			int outerIndex = 0;
			for (int k = 0; k < petalCount; k++)
			{
				result[index].rbejo = center.X + outlinePoints[outerIndex].X;
				result[index].rbejp = center.Y + outlinePoints[outerIndex].Y;
				result[index].Color = outlineColor;
				index++;
				result[index].rbejo = center.X + outlinePoints[outerIndex + 1].X;
				result[index].rbejp = center.Y + outlinePoints[outerIndex + 1].Y;
				result[index].Color = outlineColor;
				index++;
				result[index].rbejo = center.X + petals[petalIndex + 1].X;
				result[index].rbejp = center.Y + petals[petalIndex + 1].Y;
				result[index].Color = outlineColor;
				index++;
				result[index].rbejo = center.X + outlinePoints[outerIndex].X;
				result[index].rbejp = center.Y + outlinePoints[outerIndex].Y;
				result[index].Color = outlineColor;
				index++;
				result[index].rbejo = center.X + petals[petalIndex + 1].X;
				result[index].rbejp = center.Y + petals[petalIndex + 1].Y;
				result[index].Color = outlineColor;
				index++;
				result[index].rbejo = center.X + petals[petalIndex].X;
				result[index].rbejp = center.Y + petals[petalIndex].Y;
				result[index].Color = outlineColor;
				index++;
				outerIndex += 2;
				petalIndex += 3;
			}
		}

		// The tip vertex takes the body color and the base corners take color2. These follow the
		// band vertices when there is a band.
		for (int l = 0; l < petalCount; l++)
		{
			result[index].rbejo = center.X + petals[l * cornerCount].X;
			result[index].rbejp = center.Y + petals[l * cornerCount].Y;
			result[index].Color = color;
			index++;
			result[index].rbejo = center.X + petals[l * cornerCount + 1].X;
			result[index].rbejp = center.Y + petals[l * cornerCount + 1].Y;
			result[index].Color = color2;
			index++;
			result[index].rbejo = center.X + petals[l * cornerCount + 2].X;
			result[index].rbejp = center.Y + petals[l * cornerCount + 2].Y;
			result[index].Color = color2;
			index++;
		}

		return result;
	}

	/// <summary>
	/// Builds a triangular frame as six borderColor triangles, two per side. They lie between an
	/// outer triangle and an inner one shrunk by borderWidth on each side. The inner corners are
	/// handed back through outPoints.
	/// </summary>
	private tavsh[] rberc(ElvaRo.RenderingDefinitions.PointFloat center, tavvw primitiveType, tawca rendererType, bool isBackgroundTile, float width, float height, float borderWidth, float angleRotation, out SharpDX.Vector2[] outPoints, int borderColor)
	{
		int cornerCount = 3;
		int color = borderColor;

		// Each corner starts from (0,-1) turned by 120, 240 and 360 degrees. Corner 2 is the one
		// at (0,-1), and the others sit at (±0.866, 0.5) before scaling.
		SharpDX.Vector2 vector = new SharpDX.Vector2(0f, -1f);
		// Both scales use this fixed factor. Width 30 with borderWidth 3 gives an outer X factor
		// of about 19.1, and an inner one of 24 * 0.6366, about 15.3.
		float scale = 0.636619747f;
		SharpDX.Matrix outerScaleMatrix = SharpDX.Matrix.Scaling(width * scale, height * scale, 0f);
		SharpDX.Matrix innerScaleMatrix = SharpDX.Matrix.Scaling((width - borderWidth * 2f) * scale, (height - borderWidth * 2f) * scale, 0f);
		SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ(-angleRotation * 3.1415927f / 180f);
		SharpDX.Vector2[] outer = new SharpDX.Vector2[cornerCount];
		SharpDX.Vector2[] inner = new SharpDX.Vector2[cornerCount];
		for (int i = 0; i < cornerCount; i++)
		{
			SharpDX.Matrix stepMatrix = SharpDX.Matrix.RotationZ((float)(i + 1) * 2f * (float)System.Math.PI / (float)cornerCount);
			outer[i] = SharpDX.Vector2.TransformCoordinate(vector, stepMatrix);
			outer[i] = SharpDX.Vector2.TransformCoordinate(outer[i], outerScaleMatrix * rotateMatrix);
			inner[i] = SharpDX.Vector2.TransformCoordinate(vector, stepMatrix);
			inner[i] = SharpDX.Vector2.TransformCoordinate(inner[i], innerScaleMatrix * rotateMatrix);
		}

		// outPoints receives the inner array itself, already rotated but without center added. It
		// has the same three-corner layout that rberd reads from its points parameter.
		outPoints = inner;

		int index = 0;
		// There are 18 vertices. For each side, the quad outer i, outer j, inner j, inner i is
		// split into two triangles. Sides 0 to 1, 0 to 2 and 1 to 2 are written in that order.
		tavsh[] result = new tavsh[18];
		result[index].rbejo = center.X + outer[0].X;
		result[index].rbejp = center.Y + outer[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[1].X;
		result[index].rbejp = center.Y + inner[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[0].X;
		result[index].rbejp = center.Y + inner[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[0].X;
		result[index].rbejp = center.Y + outer[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[1].X;
		result[index].rbejp = center.Y + outer[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[1].X;
		result[index].rbejp = center.Y + inner[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[0].X;
		result[index].rbejp = center.Y + outer[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[0].X;
		result[index].rbejp = center.Y + inner[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[2].X;
		result[index].rbejp = center.Y + inner[2].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[0].X;
		result[index].rbejp = center.Y + outer[0].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[2].X;
		result[index].rbejp = center.Y + inner[2].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[2].X;
		result[index].rbejp = center.Y + outer[2].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[2].X;
		result[index].rbejp = center.Y + inner[2].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[1].X;
		result[index].rbejp = center.Y + inner[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[1].X;
		result[index].rbejp = center.Y + outer[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + inner[2].X;
		result[index].rbejp = center.Y + inner[2].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[1].X;
		result[index].rbejp = center.Y + outer[1].Y;
		result[index++].Color = color;
		result[index].rbejo = center.X + outer[2].X;
		result[index].rbejp = center.Y + outer[2].Y;
		result[index++].Color = color;

		return result;
	}

	/// <summary>
	/// Fills a triangle from three corner offsets relative to center. In the first branch it is one
	/// triangle whose corner colors follow colorStyle. Otherwise it is a fan of three triangles
	/// with backgroundColor at center and borderColor at the corners.
	/// </summary>
	private tavsh[] rberd(ElvaRo.RenderingDefinitions.PointFloat center, tavvw primitiveType, tawca rendererType, bool isBackgroundTile, float width, float height, float borderWidth, float angleRotation, SharpDX.Vector2[] points, int backgroundColor, int borderColor, tavvv lineStyle, tavvs colorStyle)
	{
		int cornerCount = 3;

		tavsh[] result = null;
		int index = 0;
		// The single-triangle form is used for line style rbgsm, for the default line style, or
		// when both colors are equal. Any other style with distinct colors takes the fan.
		if (lineStyle == tavvv.rbgsm || lineStyle == default(tavvv) || backgroundColor == borderColor)
		{
			int fillColor = backgroundColor;
			int color = borderColor;
			// The border color is replaced by the fill for the default line style, and for rbgsm
			// when colorStyle is default. In those cases every corner gets backgroundColor.
			if ((lineStyle == tavvv.rbgsm && colorStyle == default(tavvs)) || lineStyle == default(tavvv))
			{
				color = fillColor;
			}
			// When no listed colorStyle applies, corner 0 gets the fill and corners 1 and 2 the
			// border-side color. rbgsg inverts this, rbgsf and rbgsj put the border-side color
			// only on corner 1, and rbgfj only on corner 2.
			int firstColor = fillColor;
			int secondColor = color;
			int thirdColor = color;
			if (colorStyle == tavvs.rbgsg)
			{
				firstColor = color;
				secondColor = fillColor;
				thirdColor = fillColor;
			}
			else if (colorStyle == tavvs.rbgsf || colorStyle == tavvs.rbgsj)
			{
				firstColor = fillColor;
				secondColor = color;
				thirdColor = fillColor;
			}
			else if (colorStyle == tavvs.rbgfj)
			{
				firstColor = fillColor;
				secondColor = fillColor;
				thirdColor = color;
			}
			result = new tavsh[3];
			result[index].rbejo = center.X + points[0].X;
			result[index].rbejp = center.Y + points[0].Y;
			result[index].Color = firstColor;
			index++;
			result[index].rbejo = center.X + points[1].X;
			result[index].rbejp = center.Y + points[1].Y;
			result[index].Color = secondColor;
			index++;
			result[index].rbejo = center.X + points[2].X;
			result[index].rbejp = center.Y + points[2].Y;
			result[index].Color = thirdColor;
			index++;
		}
		else
		{
			int color2 = backgroundColor;
			int color3 = borderColor;
			result = new tavsh[cornerCount * 3];
			for (int i = 0; i < cornerCount; i++)
			{
				result[index].rbejo = center.X;
				result[index].rbejp = center.Y;
				result[index].Color = color2;
				index++;
				result[index].rbejo = center.X + points[i].X;
				result[index].rbejp = center.Y + points[i].Y;
				result[index].Color = color3;
				index++;
				// The last fan triangle wraps: i = 2 pairs points[2] with points[0].
				int next = i + 1;
				if (i == cornerCount - 1)
				{
					next = 0;
				}
				result[index].rbejo = center.X + points[next].X;
				result[index].rbejp = center.Y + points[next].Y;
				result[index].Color = color3;
				index++;
			}
		}

		return result;
	}

	/// <summary>
	/// Computes three triangle corners the same way as the framed overload's outer corners, but
	/// without a border ring. It then passes them to rberd for filling.
	/// </summary>
	private tavsh[] rberc(ElvaRo.RenderingDefinitions.PointFloat center, tavvw primitiveType, tawca rendererType, bool isBackgroundTile, float width, float height, float borderWidth, float angleRotation, int backgroundColor, int borderColor, tavvv lineStyle, tavvs colorStyle)
	{
		int cornerCount = 3;

		SharpDX.Vector2 vector = new SharpDX.Vector2(0f, -1f);
		float scale = 0.636619747f;
		SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width * scale, height * scale, 0f);
		SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ(-angleRotation * 3.1415927f / 180f);
		SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
		for (int i = 0; i < cornerCount; i++)
		{
			corners[i] = SharpDX.Vector2.TransformCoordinate(vector, SharpDX.Matrix.RotationZ((float)(i + 1) * 2f * (float)System.Math.PI / (float)cornerCount));
			corners[i] = SharpDX.Vector2.TransformCoordinate(corners[i], scaleMatrix * rotateMatrix);
		}

		return rberd(center, primitiveType, rendererType, isBackgroundTile, width, height, borderWidth, angleRotation, corners, backgroundColor, borderColor, lineStyle, colorStyle);
	}

	/// <summary>
	/// Fills a four-corner shape from offsets relative to center. The single-triangle styles give
	/// two triangles with colors chosen by colorStyle. Any other style with distinct colors gives a
	/// fan of four triangles with backgroundColor at center.
	/// </summary>
	private tavsh[] rbere(ElvaRo.RenderingDefinitions.PointFloat center, tavvw primitiveType, tawca rendererType, bool isBackgroundTile, float width, float height, float borderWidth, float angleRotation, SharpDX.Vector2[] points, int backgroundColor, int borderColor, tavvv lineStyle, tavvs colorStyle)
	{
		int fillColor = backgroundColor;
		int edgeColor = borderColor;
		int cornerCount = 4;
		tavsh[] result = null;
		// This applies the same override as rberd: with the default line style, or rbgsm with a
		// default colorStyle, the edge takes the fill color.
		if ((lineStyle == tavvv.rbgsm && colorStyle == default(tavvs)) || lineStyle == default(tavvv))
		{
			edgeColor = fillColor;
		}

		if (lineStyle == tavvv.rbgsm || lineStyle == default(tavvv) || backgroundColor == borderColor)
		{
			// Each colorN variable maps to one corner: color0 to points[3], color3 to points[0],
			// color2 to points[2] and color1 to points[1]. The default, rbgsh and rbgsi give fill
			// at corners 3 and 0 and edge at 2 and 1, and rbgsg swaps that. rbgsf and rbgsj put
			// edge on corners 0 and 1, and rbgfj on 3 and 2.
			int color0 = fillColor;
			int color2 = edgeColor;
			int color3 = fillColor;
			int color1 = edgeColor;
			if (colorStyle == tavvs.rbgsh || colorStyle == tavvs.rbgsi)
			{
				color0 = fillColor;
				color2 = edgeColor;
				color3 = fillColor;
				color1 = edgeColor;
			}
			else if (colorStyle == tavvs.rbgsg)
			{
				color0 = edgeColor;
				color2 = fillColor;
				color3 = edgeColor;
				color1 = fillColor;
			}
			else if (colorStyle == tavvs.rbgsf || colorStyle == tavvs.rbgsj)
			{
				color0 = fillColor;
				color2 = fillColor;
				color3 = edgeColor;
				color1 = edgeColor;
			}
			else if (colorStyle == tavvs.rbgfj)
			{
				color0 = edgeColor;
				color2 = edgeColor;
				color3 = fillColor;
				color1 = fillColor;
			}

			// Triangle one is points 3, 0, 2 and triangle two is 0, 1, 2. They share the diagonal
			// from 0 to 2, so corners 0 and 2 keep one color in both triangles.
			float x = points[3].X;
			float x2 = points[0].X;
			float x3 = points[2].X;
			float y = points[3].Y;
			float y2 = points[0].Y;
			float y3 = points[2].Y;
			float x4 = points[0].X;
			float x5 = points[1].X;
			float x6 = points[2].X;
			float y4 = points[0].Y;
			float y5 = points[1].Y;
			float y6 = points[2].Y;
			int triangleCount = 2;

			int verticesPerTriangle = 3;
			result = new tavsh[triangleCount * verticesPerTriangle];
			int index = 0;
			result[index].rbejo = center.X + x;
			result[index].rbejp = center.Y + y;
			result[index].Color = color0;
			index++;
			result[index].rbejo = center.X + x2;
			result[index].rbejp = center.Y + y2;
			result[index].Color = color3;
			index++;
			result[index].rbejo = center.X + x3;
			result[index].rbejp = center.Y + y3;
			result[index].Color = color2;
			index++;
			result[index].rbejo = center.X + x4;
			result[index].rbejp = center.Y + y4;
			result[index].Color = color3;
			index++;
			result[index].rbejo = center.X + x5;
			result[index].rbejp = center.Y + y5;
			result[index].Color = color1;
			index++;
			result[index].rbejo = center.X + x6;
			result[index].rbejp = center.Y + y6;
			result[index].Color = color2;
			index++;
		}
		else
		{
			int centerColor = backgroundColor;
			int outerColor = borderColor;
			result = new tavsh[cornerCount * 3];
			int index = 0;
			for (int i = 0; i < cornerCount; i++)
			{
				result[index].rbejo = center.X;
				result[index].rbejp = center.Y;
				result[index].Color = centerColor;
				index++;
				result[index].rbejo = center.X + points[i].X;
				result[index].rbejp = center.Y + points[i].Y;
				result[index].Color = outerColor;
				index++;
				// For i = 3 the fan wraps back to points[0] so the fourth triangle closes the
				// shape.
				int next = i + 1;
				if (i == cornerCount - 1)
				{
					next = 0;
				}

				result[index].rbejo = center.X + points[next].X;
				result[index].rbejp = center.Y + points[next].Y;
				result[index].Color = outerColor;
				index++;
			}
		}

		return result;
	}

	/// <summary>
	/// Tests whether (x, y) lies within a small box around any segment of vertices, and stops at
	/// the first hit. When offsets are given it tests once per offset, otherwise once unshifted. In
	/// separate mode vertices pair up as 0 to 1, 2 to 3 and so on, with the count rounded down to
	/// even, so five vertices test only 0 to 1 and 2 to 3. Otherwise the vertices form a strip and
	/// each consecutive pair is a segment.
	/// </summary>
	private bool rbgbo(tavsk[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, bool separateSegments)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int count;
			int step = 2;
			if (separateSegments)
			{
				count = vertices.Length / 2;
				count *= 2;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				step = 1;
			}

			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			// With this half width and the box size of 1 passed to rbgbp, a point counts as a hit
			// up to 1.5 units off the segment and up to 1 unit past either end.
			float halfWidth = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				int k = 0;
				while (k < count)
				{
					start.X = vertices[k].rbejo;
					start.Y = vertices[k].rbejp;
					end.X = vertices[k + 1].rbejo;
					end.Y = vertices[k + 1].rbejp;
					point.X = x;
					point.Y = y;

					// rbgbp overwrites end and point, so all three vectors are reloaded on each
					// pass.
					if (rbgbp(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
					k += step;
				}
			}
			else
			{
				// Each offset moves the whole set of segments, while the tested point stays where
				// it is.
				for (int i = 0; i < offsets.Length; i++)
				{
					ElvaRo.RenderingDefinitions.PointFloat offset = offsets[i];
					int k = 0;
					while (k < count)
					{
						start.X = vertices[k].rbejo + offset.X;
						start.Y = vertices[k].rbejp + offset.Y;
						end.X = vertices[k + 1].rbejo + offset.X;
						end.Y = vertices[k + 1].rbejp + offset.Y;
						point.X = x;
						point.Y = y;

						if (rbgbp(1f, ref start, ref end, ref point, halfWidth))
						{
							return true;
						}
						k += step;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Performs the same hit test over rbejo and rbejp positions. In separate mode the segments are
	/// 0 to 1, 2 to 3 and so on.
	/// </summary>
	private bool rbgbo(tavsh[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, bool separateSegments)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int count;
			int step = 2;
			if (separateSegments)
			{
				count = vertices.Length;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				// A strip joins each vertex to the next, so every consecutive pair is tested.
				if (0 < count)
				{
					step = 1;
				}
			}

			float halfWidth = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				for (int i = 0; i < count; i += step)
				{
					// Fresh vectors are built on each pass because rbgbp changes end and point
					// through their refs.
					SharpDX.Vector2 start = new SharpDX.Vector2(vertices[i].rbejo, vertices[i].rbejp);
					SharpDX.Vector2 end = new SharpDX.Vector2(vertices[i + 1].rbejo, vertices[i + 1].rbejp);
					SharpDX.Vector2 point = new SharpDX.Vector2(x, y);

					if (rbgbp(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
				}
			}
			else
			{
				for (int j = 0; j < offsets.Length; j++)
				{
					ElvaRo.RenderingDefinitions.PointFloat offset = offsets[j];
					for (int k = 0; k < count; k += step)
					{
						SharpDX.Vector2 start2 = new SharpDX.Vector2(vertices[k].rbejo + offset.X, vertices[k].rbejp + offset.Y);
						SharpDX.Vector2 end2 = new SharpDX.Vector2(vertices[k + 1].rbejo + offset.X, vertices[k + 1].rbejp + offset.Y);
						SharpDX.Vector2 point2 = new SharpDX.Vector2(x, y);

						if (rbgbp(1f, ref start2, ref end2, ref point2, halfWidth))
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Performs the same hit test again, reading each vertex position from rbejm.
	/// </summary>
	private bool rbgbo(tavsi[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, bool separateSegments)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int count;
			int step = 2;
			if (separateSegments)
			{
				count = vertices.Length;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				if (0 < count)
				{
					step = 1;
				}
			}

			float halfWidth = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				for (int i = 0; i < count; i += step)
				{
					SharpDX.Vector2 start = new SharpDX.Vector2(vertices[i].rbejm.X, vertices[i].rbejm.Y);
					SharpDX.Vector2 end = new SharpDX.Vector2(vertices[i + 1].rbejm.X, vertices[i + 1].rbejm.Y);
					SharpDX.Vector2 point = new SharpDX.Vector2(x, y);

					if (rbgbp(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
				}
			}
			else
			{
				for (int j = 0; j < offsets.Length; j++)
				{
					ElvaRo.RenderingDefinitions.PointFloat offset = offsets[j];
					for (int k = 0; k < count; k += step)
					{
						SharpDX.Vector2 start2 = new SharpDX.Vector2(vertices[k].rbejm.X + offset.X, vertices[k].rbejm.Y + offset.Y);
						SharpDX.Vector2 end2 = new SharpDX.Vector2(vertices[k + 1].rbejm.X + offset.X, vertices[k + 1].rbejm.Y + offset.Y);
						SharpDX.Vector2 point2 = new SharpDX.Vector2(x, y);

						if (rbgbp(1f, ref start2, ref end2, ref point2, halfWidth))
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Moves start to the origin, then turns the point by the negated rbidw result, used as an
	/// angle in radians. The turned coordinates are treated as along and across the segment. A
	/// point passes when along lies in [-boxSize, length + boxSize] and across in [-(boxSizeHalf +
	/// boxSize), boxSizeHalf + boxSize]. With length 10, boxSize 1 and half 0.5, along 5 with
	/// across 1.2 passes, but across 1.6 fails. end and point are changed in place.
	/// </summary>
	private static bool rbgbp(float boxSize, ref SharpDX.Vector2 start, ref SharpDX.Vector2 end, ref SharpDX.Vector2 point, float boxSizeHalf)
	{
		float value = -ElvaRo.RenderingEngine.RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
		end.X -= start.X;
		end.Y -= start.Y;
		point.X -= start.X;
		point.Y -= start.Y;
		float cos = (float)System.Math.Cos(value);
		float sin = (float)System.Math.Sin(value);
		float along = point.X * cos - point.Y * sin;
		float across = point.X * sin + point.Y * cos;
		// end.Length() gives the segment length only because end was made relative to start just
		// above.
		if (along >= 0f - boxSize && along <= end.Length() + boxSize && across >= 0f - boxSizeHalf - boxSize && across <= boxSizeHalf + boxSize)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Tests one edge from each group of four vertices, from the second vertex to the third, at k =
	/// 1, 5, 9 and so on. boxSizeHalf is the half width across that edge. A length that is not a
	/// multiple of four returns false, so only 4, 8, 12 and so on reach the loop. Eight vertices
	/// test edges 1 to 2 and 5 to 6.
	/// </summary>
	private static bool rbgbq(tavsh[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, float boxSizeHalf)
	{
		bool result = false;
		if (vertices != null && vertices.Length >= 3)
		{
			int step = 4;

			if (vertices.Length % step != 0)
			{
				return result;
			}

			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			int k = 1;
			while (k < vertices.Length)
			{
				start.X = vertices[k].rbejo;
				start.Y = vertices[k].rbejp;
				end.X = vertices[k + 1].rbejo;
				end.Y = vertices[k + 1].rbejp;
				point.X = x;
				point.Y = y;

				if (rbgbp(1f, ref start, ref end, ref point, boxSizeHalf))
				{
					return true;
				}
				k += step;
			}
		}

		return result;
	}

	/// <summary>
	/// Performs the same four-vertex edge test, reading positions from rbejm.
	/// </summary>
	private static bool rbgbq(tavsi[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, float boxSizeHalf)
	{
		bool result = false;
		if (vertices != null && vertices.Length >= 3)
		{
			int step = 4;

			if (vertices.Length % step != 0)
			{
				return result;
			}

			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			int k = 1;
			while (k < vertices.Length)
			{
				start.X = vertices[k].rbejm.X;
				start.Y = vertices[k].rbejm.Y;
				end.X = vertices[k + 1].rbejm.X;
				end.Y = vertices[k + 1].rbejm.Y;
				point.X = x;
				point.Y = y;

				if (rbgbp(1f, ref start, ref end, ref point, boxSizeHalf))
				{
					return true;
				}
				k += step;
			}
		}

		return result;
	}

	/// <summary>
	/// Decides whether any triangle in vertices, read three at a time, contains one of the four
	/// corners of a square, as judged by rbidy. The square reaches recordSize each way from
	/// (xCoord, yCoord). Without offsets it loops directly and returns at the first hit. With
	/// offsets, Parallel.For runs context.rbgij over the offset indexes, and the answer is whatever
	/// ends up in context.rbgih.
	/// </summary>
	private static bool rbgbr(float xCoord, float yCoord, float recordSize, tavsk[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets)
	{
		// All inputs are stored on context before the loop because the parallel body reads them
		// from there. rbgih starts false, so no hit is the default answer.
		tavum.daogb context = new tavum.daogb();
		context.rbgic = offsets;
		context.rbezt = vertices;
		context.rbgih = false;
		// The corners go round the square: (x-r, y-r), (x+r, y-r), (x+r, y+r), (x-r, y+r). With r
		// = 2 around (10, 10) they are (8, 8), (12, 8), (12, 12) and (8, 12).
		context.rbgid = new SharpDX.Vector3(xCoord - recordSize, yCoord - recordSize, 0f);
		context.rbgie = new SharpDX.Vector3(xCoord + recordSize, yCoord - recordSize, 0f);
		context.rbgif = new SharpDX.Vector3(xCoord + recordSize, yCoord + recordSize, 0f);
		context.rbgig = new SharpDX.Vector3(xCoord - recordSize, yCoord + recordSize, 0f);
		context.rbgii = context.rbezt.Length;
		if (context.rbgic == null || context.rbgic.Length == 0)
		{
			SharpDX.Vector3 point = default(SharpDX.Vector3);
			point.Z = 0f;
			SharpDX.Vector3 vector = default(SharpDX.Vector3);
			vector.Z = 0f;
			SharpDX.Vector3 vector2 = default(SharpDX.Vector3);
			vector2.Z = 0f;
			for (int i = 0; i < context.rbgii; i += 3)
			{
				point.X = context.rbezt[i].rbejo;
				point.Y = context.rbezt[i].rbejp;
				vector.X = context.rbezt[i + 1].rbejo;
				vector.Y = context.rbezt[i + 1].rbejp;
				vector2.X = context.rbezt[i + 2].rbejo;
				vector2.Y = context.rbezt[i + 2].rbejp;
				// A triangle counts as hit as soon as rbidy returns true for any one corner, and
				// the remaining corners and triangles are then skipped.
				if (ElvaRo.RenderingEngine.RenderingEngineBase.rbidy(point, vector, vector2, context.rbgid) || ElvaRo.RenderingEngine.RenderingEngineBase.rbidy(point, vector, vector2, context.rbgie) || ElvaRo.RenderingEngine.RenderingEngineBase.rbidy(point, vector, vector2, context.rbgif) || ElvaRo.RenderingEngine.RenderingEngineBase.rbidy(point, vector, vector2, context.rbgig))
				{
					return true;
				}
			}
		}
		else
		{
			// The loop options come from tavrp.rbegm, and each iteration receives its offset index
			// and loop state. Parallel.For returns only after all iterations finish, so rbgih is
			// read afterwards.
			System.Threading.Tasks.Parallel.For(0, context.rbgic.Length, tavrp.rbegm, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(context.rbgij));
		}

		return context.rbgih;
	}
}
