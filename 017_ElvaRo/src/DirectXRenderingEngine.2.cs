/*
 * Builds triangle vertex arrays for marker shapes (elliptical rings and fans, crosses, four-arrow
 * markers, triangle borders and fills, and quad fills) and tests whether a point lies near the
 * lines of a primitive array. Each builder works out corner points around the origin and shapes
 * them with SharpDX scaling and rotation matrices. It then writes three array entries per
 * triangle, adding center to each corner, putting the X and Y into mtpzo and mtpzp and a color
 * into mtpzj. Where a shape has a border, its band triangles come first in the same array, ahead
 * of the fill triangles. The ring and triangle-border builders also hand back their inner corner
 * points through an out parameter, and BuildTriangle computes its corners and passes them to
 * BuildTriangleFill. The HitTest overloads walk pairs of entries, optionally shifted by each
 * offset, and ask IsNearSegment whether the point falls inside a band around each segment.
 */
using Matrix = SharpDX.Matrix;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System;

internal partial class DirectXRenderingEngine : RenderingEngineBase, RenderingEngineStadardPrimitiveBuilders
{
	/// <summary>
	/// Fills the band between an inner and an outer ellipse with two triangles per segment, all in
	/// one color. The inner ellipse's points are returned through innerPoints as offsets from the
	/// origin, without center added. Both ellipses use the same segment count and angles, so
	/// inner[i] and outer[i] start on the same ray before scaling.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildEllipseRing(PointFloat center, float innerWidth, float innerHeight, float outerWidth, float outerHeight, float angle, int color, out Vector2[] innerPoints)
	{
		// The segment count grows with the square root of the outer size. For example, outerWidth
		// 40 and outerHeight 24 give sqrt(64) = 8, so 4 + 2 * 8 = 20 segments, and even a tiny
		// ring gets at least 4.
		int segmentCount = 4 + 2 * (int)Math.Sqrt(outerHeight + outerWidth);
		int vertexColor = color;
		RenderingEnginePrimitiveQuad[] vertices = null;
		Vector2 unit = new Vector2(1f, 0f);
		// Half the width and height act as the ellipse radii; the z scale of 0 keeps the points in
		// the plane.
		Matrix innerScale = Matrix.Scaling(innerWidth / 2f, innerHeight / 2f, 0f);
		Matrix outerScale = Matrix.Scaling(outerWidth / 2f, outerHeight / 2f, 0f);
		Matrix step = Matrix.Identity;
		// The angle is taken in degrees, negated, and converted to radians.
		Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		Vector2[] outer = new Vector2[segmentCount];
		Vector2[] inner = new Vector2[segmentCount];
		for (int i = 0; i < segmentCount; i++)
		{
			// SharpDX applies these matrices left to right: step first turns the unit vector to
			// its place on the circle, the scale then stretches it onto the ellipse, and the
			// rotation finally tilts the whole ellipse. Because the scale comes before the
			// rotation, the ellipse axes turn together with the angle.
			inner[i] = Vector2.TransformCoordinate(unit, step * innerScale * rotation);
			outer[i] = Vector2.TransformCoordinate(unit, step * outerScale * rotation);
			// Step is prepared for the next pass, so point 0 uses the identity (angle 0) and point
			// i uses i * 2π / segmentCount. With 20 segments, that is 18 degrees apart.
			step = Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)segmentCount);
		}
		innerPoints = inner;
		// Six entries per segment hold two triangles that together cover one quadrilateral of the
		// band.
		vertices = new RenderingEnginePrimitiveQuad[segmentCount * 3 * 2];
		int index = 0;
		for (int i = 0; i < segmentCount; i++)
		{
			int next = i + 1;
			// The last segment joins back to point 0, so the ring closes.
			if (i == segmentCount - 1)
			{
				next = 0;
			}
			// The first triangle is inner[i], outer[i], inner[next]. The second (written below) is
			// outer[i], outer[next], inner[next], and they share the inner[next]–outer[i]
			// diagonal.
			vertices[index].mtpzo = center.X + inner[i].X;
			vertices[index].mtpzp = center.Y + inner[i].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
			vertices[index].mtpzo = center.X + outer[i].X;
			vertices[index].mtpzp = center.Y + outer[i].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
			vertices[index].mtpzo = center.X + inner[next].X;
			vertices[index].mtpzp = center.Y + inner[next].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
			vertices[index].mtpzo = center.X + outer[i].X;
			vertices[index].mtpzp = center.Y + outer[i].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
			vertices[index].mtpzo = center.X + outer[next].X;
			vertices[index].mtpzp = center.Y + outer[next].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
			vertices[index].mtpzo = center.X + inner[next].X;
			vertices[index].mtpzp = center.Y + inner[next].Y;
			vertices[index].mtpzj = vertexColor;
			index++;
		}
		return vertices;
	}
	/// <summary>
	/// Fills an ellipse as a fan of segmentCount triangles around center. The center vertex gets
	/// centerColor and the rim vertices get edgeColor, with the color set per vertex. The rim
	/// points are computed directly from width and height, with x from a cosine series and y from a
	/// sine series.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildEllipseFan(PointFloat center, PointerStyle style, bool filled, float width, float height, float angle, float borderWidth, int centerColor, int edgeColor, LargePointStyleType gradient)
	{
		// This uses the same segment count formula as BuildEllipseRing; width 40 and height 24
		// give 20 triangles.
		int segmentCount = 4 + 2 * (int)Math.Sqrt(height + width);
		int innerColor = centerColor;
		int outerColor = edgeColor;
		// With gradient mtsiy, the rim takes the center color, so the fan is one solid color.
		if (gradient == LargePointStyleType.mtsiy)
		{
			outerColor = innerColor;
		}
		// There is one triangle per segment. The loop writes the first segmentCount - 1 triangles
		// and the closing one is written after it.
		RenderingEnginePrimitiveQuad[] vertices = new RenderingEnginePrimitiveQuad[segmentCount * 3];
		int index = 0;
		float pi = (float)Math.PI;
		float startSine = 0f;
		// The first rim point is at parameter -π, where cosine is -1 and sine is 0. With width 40,
		// that gives x = -20 and y = 0.
		float x = -1f * width / 2f;
		float y = startSine * height / 2f;
		// Each pass reuses the previous rim point (x, y) as the triangle's second vertex and
		// computes the next point as its third, so neighbouring triangles share an edge.
		for (int i = 0; i < segmentCount - 1; i++)
		{
			vertices[index].mtpzo = center.X;
			vertices[index].mtpzp = center.Y;
			vertices[index].mtpzj = innerColor;
			index++;
			vertices[index].mtpzo = center.X + x;
			vertices[index].mtpzp = center.Y + y;
			vertices[index].mtpzj = outerColor;
			index++;
			// t steps from -π + 2π/n toward π. With n = 20, the first pass gives 0.1π - π = -0.9π
			// and the last gives 0.8π.
			float t = (float)(i + 1) * 2f * pi / (float)segmentCount - pi;
			// Sine and cosine come from power series truncated at t^11 and t^10. These polynomials
			// are close to the real functions only for moderate |t|, which is why t is shifted by
			// -π into [-π, π). Widening that range would bend the rim.
			float sine = t - t * t * t / 6f + t * t * t * t * t / 120f - t * t * t * t * t * t * t / 5040f + t * t * t * t * t * t * t * t * t / 362880f - t * t * t * t * t * t * t * t * t * t * t / 39916800f;
			x = (1f - t * t / 2f + t * t * t * t / 24f - t * t * t * t * t * t / 720f + t * t * t * t * t * t * t * t / 40320f - t * t * t * t * t * t * t * t * t * t / 3628800f) * width / 2f;
			y = sine * height / 2f;
			vertices[index].mtpzo = center.X + x;
			vertices[index].mtpzp = center.Y + y;
			vertices[index].mtpzj = outerColor;
			index++;
		}
		// The closing triangle is the center, then the last rim point copied from index - 2 (the
		// third vertex of the previous triangle), then the first rim point at entry 1. With n =
		// 20, entries 57, 58 and 59 are filled from the center, entry 56 and entry 1, and the
		// array is then full.
		vertices[index].mtpzo = center.X;
		vertices[index].mtpzp = center.Y;
		vertices[index].mtpzj = innerColor;
		index++;
		vertices[index].mtpzo = vertices[index - 2].mtpzo;
		vertices[index].mtpzp = vertices[index - 2].mtpzp;
		vertices[index].mtpzj = outerColor;
		index++;
		vertices[index].mtpzo = vertices[1].mtpzo;
		vertices[index].mtpzp = vertices[1].mtpzp;
		vertices[index].mtpzj = outerColor;
		return vertices;
	}
	/// <summary>
	/// Fills a plus-shaped cross of the given thickness as a 12-triangle fan from center. The
	/// vertical arm spans height and the horizontal arm spans width. When borderWidth is above
	/// zero, a 24-triangle band in borderColor is written before the fill.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildCross(PointFloat center, float width, float height, float borderWidth, float angle, int centerColor, int edgeColor, int borderColor, LargePointStyleType gradient, float thickness)
	{
		float halfThickness = thickness / 2f;
		float halfHeight = height / 2f;
		float halfWidth = width / 2f;
		int innerColor = centerColor;
		int outerColor = edgeColor;
		// With gradient mtsiy, the corners take the center color, so the fill is solid.
		if (gradient == LargePointStyleType.mtsiy)
		{
			outerColor = innerColor;
		}
		bool hasBorder = borderWidth > 0f;
		int frameColor = borderColor;
		float border = borderWidth;
		RenderingEnginePrimitiveQuad[] vertices = null;
		// The corners walk the outline in order. Corner 0 is the inner corner at (-t, -t), 1 and 2
		// end the -Y arm, 3 is the next inner corner, 4 and 5 end the +X arm, 6 is inner, 7 and 8
		// end the +Y arm, 9 is inner, and 10 and 11 end the -X arm. The fan and the border table
		// rely on consecutive indices being neighbours on this outline. For example, with width
		// 20, height 30 and thickness 4, corner 1 is (-2, -15) and corner 4 is (10, -2).
		int cornerCount = 12;
		Vector2[] corners = new Vector2[cornerCount];
		corners[0].X = 0f - halfThickness;
		corners[0].Y = 0f - halfThickness;
		corners[1].X = 0f - halfThickness;
		corners[1].Y = 0f - halfHeight;
		corners[2].X = halfThickness;
		corners[2].Y = 0f - halfHeight;
		corners[3].X = halfThickness;
		corners[3].Y = 0f - halfThickness;
		corners[4].X = halfWidth;
		corners[4].Y = 0f - halfThickness;
		corners[5].X = halfWidth;
		corners[5].Y = halfThickness;
		corners[6].X = halfThickness;
		corners[6].Y = halfThickness;
		corners[7].X = halfThickness;
		corners[7].Y = halfHeight;
		corners[8].X = 0f - halfThickness;
		corners[8].Y = halfHeight;
		corners[9].X = 0f - halfThickness;
		corners[9].Y = halfThickness;
		corners[10].X = 0f - halfWidth;
		corners[10].Y = halfThickness;
		corners[11].X = 0f - halfWidth;
		corners[11].Y = 0f - halfThickness;
		// The same negated-degrees rotation is applied to every corner around the cross center.
		Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		for (int i = 0; i < cornerCount; i++)
		{
			corners[i] = Vector2.TransformCoordinate(corners[i], rotation);
		}
		Vector2[] outline = null;
		int outlineCount = cornerCount;
		if (hasBorder)
		{
			// Each outline point is corners[i] with every half extent grown by border, so index i
			// matches between the two arrays. At an inner corner the point moves diagonally away
			// from the center; with t = 2 and border 1, corner 0 goes from (-2, -2) to (-3, -3).
			float outerHalfThickness = halfThickness + border;
			float outerHalfWidth = halfWidth + border;
			float outerHalfHeight = halfHeight + border;
			outline = new Vector2[outlineCount];
			outline[0].X = 0f - outerHalfThickness;
			outline[0].Y = 0f - outerHalfThickness;
			outline[1].X = 0f - outerHalfThickness;
			outline[1].Y = 0f - outerHalfHeight;
			outline[2].X = outerHalfThickness;
			outline[2].Y = 0f - outerHalfHeight;
			outline[3].X = outerHalfThickness;
			outline[3].Y = 0f - outerHalfThickness;
			outline[4].X = outerHalfWidth;
			outline[4].Y = 0f - outerHalfThickness;
			outline[5].X = outerHalfWidth;
			outline[5].Y = outerHalfThickness;
			outline[6].X = outerHalfThickness;
			outline[6].Y = outerHalfThickness;
			outline[7].X = outerHalfThickness;
			outline[7].Y = outerHalfHeight;
			outline[8].X = 0f - outerHalfThickness;
			outline[8].Y = outerHalfHeight;
			outline[9].X = 0f - outerHalfThickness;
			outline[9].Y = outerHalfThickness;
			outline[10].X = 0f - outerHalfWidth;
			outline[10].Y = outerHalfThickness;
			outline[11].X = 0f - outerHalfWidth;
			outline[11].Y = 0f - outerHalfThickness;
			for (int i = 0; i < outlineCount; i++)
			{
				outline[i] = Vector2.TransformCoordinate(outline[i], rotation);
			}
		}
		// Twelve fill triangles plus two border triangles for each of the 12 outline edges give
		// 108 entries with a border and 36 without.
		int triangleCount = cornerCount;
		int borderTriangleCount = 0;
		if (hasBorder)
		{
			borderTriangleCount = 24;
		}
		vertices = new RenderingEnginePrimitiveQuad[(triangleCount + borderTriangleCount) * 3];
		int index = 0;
		if (hasBorder)
		{
			// The table holds 24 triangles, two per outline edge i to i+1 (wrapping 11 to 0). Each
			// pair covers the quadrilateral outline[i], outline[i+1], corners[i+1], corners[i];
			// the first pair covers edge 1 to 2 and the last covers edge 0 to 1. The entries must
			// stay in groups of three, and the total must match both the 72 used below and
			// borderTriangleCount.
			Vector2[] borderVertices = new Vector2[72]
			{
				outline[1], outline[2], corners[2], outline[1], corners[2], corners[1], outline[2], outline[3], corners[2], corners[2],
				outline[3], corners[3], outline[3], outline[4], corners[4], outline[3], corners[4], corners[3], outline[4], outline[5],
				corners[4], corners[4], outline[5], corners[5], corners[5], outline[5], outline[6], corners[6], corners[5], outline[6],
				outline[6], outline[7], corners[7], corners[6], outline[6], corners[7], corners[8], outline[7], outline[8], corners[8],
				corners[7], outline[7], outline[9], corners[8], outline[8], corners[9], corners[8], outline[9], corners[10], outline[9],
				outline[10], corners[10], corners[9], outline[9], outline[11], corners[10], outline[10], outline[11], corners[11], corners[10],
				outline[11], outline[0], corners[11], outline[0], corners[0], corners[11], outline[1], corners[1], outline[0], corners[1],
				corners[0], outline[0]
			};
			// The border entries all get frameColor and take the first 72 slots, before the fill.
			for (int i = 0; i < 72; i++)
			{
				vertices[index].mtpzo = center.X + borderVertices[i].X;
				vertices[index].mtpzp = center.Y + borderVertices[i].Y;
				vertices[index].mtpzj = frameColor;
				index++;
			}
		}
		// Every point of a plus shape can be seen in a straight line from its center, so a fan
		// from center to each pair of neighbouring corners covers the cross without gaps.
		for (int i = 0; i < triangleCount; i++)
		{
			vertices[index].mtpzo = center.X;
			vertices[index].mtpzp = center.Y;
			vertices[index].mtpzj = innerColor;
			index++;
			vertices[index].mtpzo = center.X + corners[i].X;
			vertices[index].mtpzp = center.Y + corners[i].Y;
			vertices[index].mtpzj = outerColor;
			index++;
			int next = i + 1;
			if (i == cornerCount - 1)
			{
				next = 0;
			}
			vertices[index].mtpzo = center.X + corners[next].X;
			vertices[index].mtpzp = center.Y + corners[next].Y;
			vertices[index].mtpzj = outerColor;
			index++;
		}
		return vertices;
	}
	/// <summary>
	/// Draws four triangular arrows spaced 90 degrees apart. Each has its tip at center and its
	/// base facing outward, and when borderWidth is above zero a band in borderColor sits behind
	/// each base. The tip gets the center color and the base corners get the edge color.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildArrows(PointFloat center, PointerStyleType type, bool filled, float width, float height, float borderWidth, int borderColor, float angle, int centerColor, int edgeColor, LargePointStyleType gradient)
	{
		int innerColor = centerColor;
		int outerColor = edgeColor;
		if (gradient == LargePointStyleType.mtsiy)
		{
			outerColor = innerColor;
		}
		int frameColor = borderColor;
		int arrowCount = 4;
		int pointsPerArrow = 3;
		RenderingEnginePrimitiveQuad[] vertices = null;
		// This is borderWidth relative to half the height. For example, height 20 and borderWidth
		// 2 give 0.2, which pushes the border's base corners 20% farther out.
		float borderRatio = borderWidth / height * 2f;
		bool hasBorder = false;
		if (borderWidth > 0f)
		{
			hasBorder = true;
		}
		// In the unit arrow the tip is at the origin and the base runs along y = -1 from x = -0.35
		// to 0.35. Because the tip is at the origin, every transform leaves it at center.
		Vector2[] shape = new Vector2[pointsPerArrow];
		shape[0].X = 0f;
		shape[0].Y = 0f;
		shape[1].X = -0.35f;
		shape[1].Y = -1f;
		shape[2].X = 0.35f;
		shape[2].Y = -1f;
		Matrix scale = Matrix.Scaling(width / 2f, height / 2f, 0f);
		Matrix step = Matrix.Identity;
		Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		Vector2[] arrowPoints = new Vector2[arrowCount * pointsPerArrow];
		float stepAngle = (float)Math.PI * 2f / (float)arrowCount;
		for (int i = 0; i < arrowCount; i++)
		{
			arrowPoints[i * pointsPerArrow] = shape[0];
			arrowPoints[i * pointsPerArrow + 1] = shape[1];
			arrowPoints[i * pointsPerArrow + 2] = shape[2];
			// Step turns the arrow before the scale is applied, so the unrotated arrow reaches
			// height / 2 and the arrow turned 90 degrees reaches width / 2. Width and height
			// therefore set the length of the horizontal and vertical arrows.
			arrowPoints[i * pointsPerArrow] = Vector2.TransformCoordinate(arrowPoints[i * pointsPerArrow], step * scale * rotation);
			arrowPoints[i * pointsPerArrow + 1] = Vector2.TransformCoordinate(arrowPoints[i * pointsPerArrow + 1], step * scale * rotation);
			arrowPoints[i * pointsPerArrow + 2] = Vector2.TransformCoordinate(arrowPoints[i * pointsPerArrow + 2], step * scale * rotation);
			// Step is prepared for the next arrow, so arrow 0 is unturned and arrows 1 to 3 sit at
			// 90, 180 and 270 degrees.
			step = Matrix.RotationZ((float)(i + 1) * stepAngle);
		}
		Vector2[] borderPoints = null;
		if (hasBorder)
		{
			// Only the two base corners of each arrow are enlarged, by the factor (1 +
			// borderRatio) on both radii, because the band lies only behind the base.
			Matrix borderScale = Matrix.Scaling(width / 2f * (1f + borderRatio), height / 2f * (1f + borderRatio), 0f);
			int borderPointsPerArrow = pointsPerArrow - 1;
			borderPoints = new Vector2[arrowCount * borderPointsPerArrow];
			// Step is reset so border point j gets the same turn as arrow j.
			step = Matrix.Identity;
			for (int j = 0; j < arrowCount; j++)
			{
				borderPoints[j * borderPointsPerArrow] = shape[1];
				borderPoints[j * borderPointsPerArrow + 1] = shape[2];
				borderPoints[j * borderPointsPerArrow] = Vector2.TransformCoordinate(borderPoints[j * borderPointsPerArrow], step * borderScale * rotation);
				borderPoints[j * borderPointsPerArrow + 1] = Vector2.TransformCoordinate(borderPoints[j * borderPointsPerArrow + 1], step * borderScale * rotation);
				step = Matrix.RotationZ((float)(j + 1) * stepAngle);
			}
		}
		// This is 12 fill entries, plus 24 border entries (two triangles per arrow) when there is
		// a border.
		int vertexCount = arrowCount * 3;
		if (hasBorder)
		{
			vertexCount += arrowCount * 2 * 3;
		}
		vertices = new RenderingEnginePrimitiveQuad[vertexCount];
		int index = 0;
		if (hasBorder)
		{
			index = 0;
			// arrowIndex starts at 1, so arrowPoints[arrowIndex] and [arrowIndex + 1] are the
			// current arrow's base corners. Advancing by 3, and borderIndex by 2, keeps both in
			// step with arrow k.
			int arrowIndex = 1;
			int borderIndex = 0;
			for (int k = 0; k < arrowCount; k++)
			{
				// The two triangles (b0, b1, a2) and (b0, a2, a1) fill the quadrilateral between
				// an arrow's base edge and its enlarged copy.
				vertices[index].mtpzo = center.X + borderPoints[borderIndex].X;
				vertices[index].mtpzp = center.Y + borderPoints[borderIndex].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				vertices[index].mtpzo = center.X + borderPoints[borderIndex + 1].X;
				vertices[index].mtpzp = center.Y + borderPoints[borderIndex + 1].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				vertices[index].mtpzo = center.X + arrowPoints[arrowIndex + 1].X;
				vertices[index].mtpzp = center.Y + arrowPoints[arrowIndex + 1].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				vertices[index].mtpzo = center.X + borderPoints[borderIndex].X;
				vertices[index].mtpzp = center.Y + borderPoints[borderIndex].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				vertices[index].mtpzo = center.X + arrowPoints[arrowIndex + 1].X;
				vertices[index].mtpzp = center.Y + arrowPoints[arrowIndex + 1].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				vertices[index].mtpzo = center.X + arrowPoints[arrowIndex].X;
				vertices[index].mtpzp = center.Y + arrowPoints[arrowIndex].Y;
				vertices[index].mtpzj = frameColor;
				index++;
				borderIndex += 2;
				arrowIndex += 3;
			}
		}
		// The fill entries follow any border entries, one triangle per arrow in tip, left base,
		// right base order.
		for (int l = 0; l < arrowCount; l++)
		{
			vertices[index].mtpzo = center.X + arrowPoints[l * pointsPerArrow].X;
			vertices[index].mtpzp = center.Y + arrowPoints[l * pointsPerArrow].Y;
			vertices[index].mtpzj = innerColor;
			index++;
			vertices[index].mtpzo = center.X + arrowPoints[l * pointsPerArrow + 1].X;
			vertices[index].mtpzp = center.Y + arrowPoints[l * pointsPerArrow + 1].Y;
			vertices[index].mtpzj = outerColor;
			index++;
			vertices[index].mtpzo = center.X + arrowPoints[l * pointsPerArrow + 2].X;
			vertices[index].mtpzp = center.Y + arrowPoints[l * pointsPerArrow + 2].Y;
			vertices[index].mtpzj = outerColor;
			index++;
		}
		return vertices;
	}
	/// <summary>
	/// Fills the band between an outer triangle sized by width and height and an inner one shrunk
	/// by twice borderWidth in each dimension, using six one-color triangles (18 entries). The
	/// inner corners, as offsets from the origin, are returned through innerPoints.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildTriangleBorder(PointFloat center, PointerStyleType type, PointerStyle style, bool filled, float width, float height, float borderWidth, float angle, out Vector2[] innerPoints, int color)
	{
		int cornerCount = 3;
		int vertexColor = color;
		Vector2 unit = new Vector2(0f, -1f);
		// This is the same factor BuildTriangle uses, so these outer corners match its points for
		// the same width, height and angle. For example, width 30 gives an x scale of 30 *
		// 0.63661975 ≈ 19.1.
		float scaleFactor = 0.63661975f;
		Matrix outerScale = Matrix.Scaling(width * scaleFactor, height * scaleFactor, 0f);
		// With width 30 and borderWidth 3, the inner x scale is (30 - 6) * 0.63661975 ≈ 15.3.
		Matrix innerScale = Matrix.Scaling((width - borderWidth * 2f) * scaleFactor, (height - borderWidth * 2f) * scaleFactor, 0f);
		Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		Vector2[] outer = new Vector2[cornerCount];
		Vector2[] inner = new Vector2[cornerCount];
		for (int i = 0; i < cornerCount; i++)
		{
			// The corners sit at (i+1) * 120 degrees, so corner 2 completes a full turn and stays
			// at (0, -1) before scaling and rotation.
			Matrix step = Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)cornerCount);
			outer[i] = Vector2.TransformCoordinate(unit, step);
			outer[i] = Vector2.TransformCoordinate(outer[i], outerScale * rotation);
			inner[i] = Vector2.TransformCoordinate(unit, step);
			inner[i] = Vector2.TransformCoordinate(inner[i], innerScale * rotation);
		}
		innerPoints = inner;
		int index = 0;
		RenderingEnginePrimitiveQuad[] vertices = new RenderingEnginePrimitiveQuad[18];
		// The triangles pair up per edge: (o0, i1, i0) and (o0, o1, i1) fill the band along edge
		// 0–1, (o0, i0, i2) and (o0, i2, o2) along edge 0–2, and (i2, i1, o1) and (i2, o1, o2)
		// along edge 1–2.
		vertices[index].mtpzo = center.X + outer[0].X;
		vertices[index].mtpzp = center.Y + outer[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[1].X;
		vertices[index].mtpzp = center.Y + inner[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[0].X;
		vertices[index].mtpzp = center.Y + inner[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[0].X;
		vertices[index].mtpzp = center.Y + outer[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[1].X;
		vertices[index].mtpzp = center.Y + outer[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[1].X;
		vertices[index].mtpzp = center.Y + inner[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[0].X;
		vertices[index].mtpzp = center.Y + outer[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[0].X;
		vertices[index].mtpzp = center.Y + inner[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[2].X;
		vertices[index].mtpzp = center.Y + inner[2].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[0].X;
		vertices[index].mtpzp = center.Y + outer[0].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[2].X;
		vertices[index].mtpzp = center.Y + inner[2].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[2].X;
		vertices[index].mtpzp = center.Y + outer[2].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[2].X;
		vertices[index].mtpzp = center.Y + inner[2].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[1].X;
		vertices[index].mtpzp = center.Y + inner[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[1].X;
		vertices[index].mtpzp = center.Y + outer[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + inner[2].X;
		vertices[index].mtpzp = center.Y + inner[2].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[1].X;
		vertices[index].mtpzp = center.Y + outer[1].Y;
		vertices[index++].mtpzj = vertexColor;
		vertices[index].mtpzo = center.X + outer[2].X;
		vertices[index].mtpzp = center.Y + outer[2].Y;
		vertices[index++].mtpzj = vertexColor;
		return vertices;
	}
	/// <summary>
	/// Fills a triangle whose three corners are given in points as offsets from center, so points
	/// needs at least three entries. It picks between one triangle with per-corner colors and a
	/// three-triangle fan from center.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildTriangleFill(PointFloat center, PointerStyleType type, PointerStyle style, bool filled, float width, float height, float borderWidth, float angle, Vector2[] points, int centerColor, int edgeColor, LargePointStyleType gradient, TriangleDirectionType direction)
	{
		int cornerCount = 3;
		RenderingEnginePrimitiveQuad[] vertices = null;
		int index = 0;
		// A single triangle is used when gradient is mtsiz or mtsiy or both colors are equal. Any
		// other gradient with differing colors takes the fan branch below.
		if (gradient == LargePointStyleType.mtsiz || gradient == LargePointStyleType.mtsiy || centerColor == edgeColor)
		{
			int innerColor = centerColor;
			int outerColor = edgeColor;
			// The edge color becomes the center color for mtsiy, and for mtsiz only when the
			// direction is mtsiu, so the triangle is one solid color.
			if ((gradient == LargePointStyleType.mtsiz && direction == TriangleDirectionType.mtsiu) || gradient == LargePointStyleType.mtsiy)
			{
				outerColor = innerColor;
			}
			// By default, which also covers any direction not tested below, corner 0 takes the
			// center color and corners 1 and 2 take the edge color.
			int color0 = innerColor;
			int color1 = outerColor;
			int color2 = outerColor;
			// mtsit swaps the default so corner 0 is edge-colored, mtsis and mtsiw give only
			// corner 1 the edge color, and mtrvs gives only corner 2 the edge color.
			if (direction == TriangleDirectionType.mtsit)
			{
				color0 = outerColor;
				color1 = innerColor;
				color2 = innerColor;
			}
			else if (direction == TriangleDirectionType.mtsis || direction == TriangleDirectionType.mtsiw)
			{
				color0 = innerColor;
				color1 = outerColor;
				color2 = innerColor;
			}
			else if (direction == TriangleDirectionType.mtrvs)
			{
				color0 = innerColor;
				color1 = innerColor;
				color2 = outerColor;
			}
			vertices = new RenderingEnginePrimitiveQuad[3];
			vertices[index].mtpzo = center.X + points[0].X;
			vertices[index].mtpzp = center.Y + points[0].Y;
			vertices[index].mtpzj = color0;
			index++;
			vertices[index].mtpzo = center.X + points[1].X;
			vertices[index].mtpzp = center.Y + points[1].Y;
			vertices[index].mtpzj = color1;
			index++;
			vertices[index].mtpzo = center.X + points[2].X;
			vertices[index].mtpzp = center.Y + points[2].Y;
			vertices[index].mtpzj = color2;
			index++;
		}
		else
		{
			// Here the center vertex gets centerColor and both corners of each triangle get
			// edgeColor, giving nine entries.
			int innerColor = centerColor;
			int outerColor = edgeColor;
			vertices = new RenderingEnginePrimitiveQuad[cornerCount * 3];
			for (int i = 0; i < cornerCount; i++)
			{
				vertices[index].mtpzo = center.X;
				vertices[index].mtpzp = center.Y;
				vertices[index].mtpzj = innerColor;
				index++;
				vertices[index].mtpzo = center.X + points[i].X;
				vertices[index].mtpzp = center.Y + points[i].Y;
				vertices[index].mtpzj = outerColor;
				index++;
				int next = i + 1;
				if (i == cornerCount - 1)
				{
					next = 0;
				}
				vertices[index].mtpzo = center.X + points[next].X;
				vertices[index].mtpzp = center.Y + points[next].Y;
				vertices[index].mtpzj = outerColor;
				index++;
			}
		}
		return vertices;
	}
	/// <summary>
	/// Works out three corners the same way as BuildTriangleBorder's outer triangle, baking in
	/// width, height and angle, then passes them to BuildTriangleFill, which only adds center.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildTriangle(PointFloat center, PointerStyleType type, PointerStyle style, bool filled, float width, float height, float borderWidth, float angle, int centerColor, int edgeColor, LargePointStyleType gradient, TriangleDirectionType direction)
	{
		int cornerCount = 3;
		Vector2 unit = new Vector2(0f, -1f);
		float scaleFactor = 0.63661975f;
		Matrix scale = Matrix.Scaling(width * scaleFactor, height * scaleFactor, 0f);
		Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		Vector2[] points = new Vector2[cornerCount];
		for (int i = 0; i < cornerCount; i++)
		{
			points[i] = Vector2.TransformCoordinate(unit, Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)cornerCount));
			points[i] = Vector2.TransformCoordinate(points[i], scale * rotation);
		}
		return BuildTriangleFill(center, type, style, filled, width, height, borderWidth, angle, points, centerColor, edgeColor, gradient, direction);
	}
	/// <summary>
	/// Fills a four-corner shape from points (offsets from center), so points needs four entries.
	/// It uses either two triangles with per-corner colors or a four-triangle fan from center.
	/// </summary>
	private RenderingEnginePrimitiveQuad[] BuildQuadFill(PointFloat center, PointerStyleType type, PointerStyle style, bool filled, float width, float height, float borderWidth, float angle, Vector2[] points, int centerColor, int edgeColor, LargePointStyleType gradient, TriangleDirectionType direction)
	{
		int innerColor = centerColor;
		int outerColor = edgeColor;
		int cornerCount = 4;
		RenderingEnginePrimitiveQuad[] vertices = null;
		// This adjustment only affects the two-triangle branch. The fan branch runs only when
		// gradient is neither mtsiz nor mtsiy, and it reads centerColor and edgeColor directly.
		if ((gradient == LargePointStyleType.mtsiz && direction == TriangleDirectionType.mtsiu) || gradient == LargePointStyleType.mtsiy)
		{
			outerColor = innerColor;
		}
		if (gradient == LargePointStyleType.mtsiz || gradient == LargePointStyleType.mtsiy || centerColor == edgeColor)
		{
			// color0 to color3 belong to points[0] to points[3]. mtsiu, mtsiv and unlisted
			// directions give 0 and 3 the center color; mtsit gives it to 1 and 2; mtsis and mtsiw
			// to 2 and 3; and mtrvs to 0 and 1.
			int color3 = innerColor;
			int color2 = outerColor;
			int color0 = innerColor;
			int color1 = outerColor;
			if (direction == TriangleDirectionType.mtsiu || direction == TriangleDirectionType.mtsiv)
			{
				color3 = innerColor;
				color2 = outerColor;
				color0 = innerColor;
				color1 = outerColor;
			}
			else if (direction == TriangleDirectionType.mtsit)
			{
				color3 = outerColor;
				color2 = innerColor;
				color0 = outerColor;
				color1 = innerColor;
			}
			else if (direction == TriangleDirectionType.mtsis || direction == TriangleDirectionType.mtsiw)
			{
				color3 = innerColor;
				color2 = innerColor;
				color0 = outerColor;
				color1 = outerColor;
			}
			else if (direction == TriangleDirectionType.mtrvs)
			{
				color3 = outerColor;
				color2 = outerColor;
				color0 = innerColor;
				color1 = innerColor;
			}
			// The two triangles (p3, p0, p2) and (p0, p1, p2) share the p0–p2 diagonal, which
			// covers the shape when the points go around it in order.
			float firstAX = points[3].X;
			float firstBX = points[0].X;
			float firstCX = points[2].X;
			float firstAY = points[3].Y;
			float firstBY = points[0].Y;
			float firstCY = points[2].Y;
			float secondAX = points[0].X;
			float secondBX = points[1].X;
			float secondCX = points[2].X;
			float secondAY = points[0].Y;
			float secondBY = points[1].Y;
			float secondCY = points[2].Y;
			int triangleCount = 2;
			int verticesPerTriangle = 3;
			vertices = new RenderingEnginePrimitiveQuad[triangleCount * verticesPerTriangle];
			int index = 0;
			vertices[index].mtpzo = center.X + firstAX;
			vertices[index].mtpzp = center.Y + firstAY;
			vertices[index].mtpzj = color3;
			index++;
			vertices[index].mtpzo = center.X + firstBX;
			vertices[index].mtpzp = center.Y + firstBY;
			vertices[index].mtpzj = color0;
			index++;
			vertices[index].mtpzo = center.X + firstCX;
			vertices[index].mtpzp = center.Y + firstCY;
			vertices[index].mtpzj = color2;
			index++;
			vertices[index].mtpzo = center.X + secondAX;
			vertices[index].mtpzp = center.Y + secondAY;
			vertices[index].mtpzj = color0;
			index++;
			vertices[index].mtpzo = center.X + secondBX;
			vertices[index].mtpzp = center.Y + secondBY;
			vertices[index].mtpzj = color1;
			index++;
			vertices[index].mtpzo = center.X + secondCX;
			vertices[index].mtpzp = center.Y + secondCY;
			vertices[index].mtpzj = color2;
			index++;
		}
		else
		{
			// The fan gives center the center color and every corner the edge color, in twelve
			// entries.
			int fanCenterColor = centerColor;
			int fanEdgeColor = edgeColor;
			vertices = new RenderingEnginePrimitiveQuad[cornerCount * 3];
			int index = 0;
			for (int i = 0; i < cornerCount; i++)
			{
				vertices[index].mtpzo = center.X;
				vertices[index].mtpzp = center.Y;
				vertices[index].mtpzj = fanCenterColor;
				index++;
				vertices[index].mtpzo = center.X + points[i].X;
				vertices[index].mtpzp = center.Y + points[i].Y;
				vertices[index].mtpzj = fanEdgeColor;
				index++;
				int next = i + 1;
				if (i == cornerCount - 1)
				{
					next = 0;
				}
				vertices[index].mtpzo = center.X + points[next].X;
				vertices[index].mtpzp = center.Y + points[next].Y;
				vertices[index].mtpzj = fanEdgeColor;
				index++;
			}
		}
		return vertices;
	}
	/// <summary>
	/// Reports whether (x, y) lies near any segment formed by pairs of entries, checking each
	/// offset copy when offsets is given. Null input or fewer than two entries gives false.
	/// </summary>
	private bool HitTest(RenderingEnginePrimitiveSegment[] segments, PointFloat[] offsets, float x, float y, bool pairwise)
	{
		if (segments != null && segments.Length > 1)
		{
			int count;
			// In pairwise mode the segments are separate, (0,1) and (2,3), and so on, with the
			// count rounded down to even. A length of 5 gives count 4, so entry 4 is ignored.
			// Otherwise consecutive entries form a strip, and a length of 5 gives four segments.
			int step = 2;
			if (pairwise)
			{
				count = segments.Length / 2;
				count *= 2;
				step = 2;
			}
			else
			{
				count = segments.Length - 1;
				step = 1;
			}
			// With halfWidth 0.5 and the tolerance of 1 passed below, a point counts within 1.5
			// units to either side of a segment and up to 1 unit past either end.
			float halfWidth = 0.5f;
			Vector2 start = default(Vector2);
			Vector2 end = default(Vector2);
			Vector2 point = default(Vector2);
			// Without offsets, the segments are tested once where they are. Otherwise each offset
			// shifts every segment, and the first hit returns true.
			if (offsets == null || offsets.Length == 0)
			{
				int index = 0;
				while (index < count)
				{
					// All three vectors are set again on every pass because IsNearSegment changes
					// end and point through their ref parameters.
					start.X = segments[index].mtpzo;
					start.Y = segments[index].mtpzp;
					end.X = segments[index + 1].mtpzo;
					end.Y = segments[index + 1].mtpzp;
					point.X = x;
					point.Y = y;
					if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
					index += step;
				}
			}
			else
			{
				for (int i = 0; i < offsets.Length; i++)
				{
					PointFloat offset = offsets[i];
					int index = 0;
					while (index < count)
					{
						start.X = segments[index].mtpzo + offset.X;
						start.Y = segments[index].mtpzp + offset.Y;
						end.X = segments[index + 1].mtpzo + offset.X;
						end.Y = segments[index + 1].mtpzp + offset.Y;
						point.X = x;
						point.Y = y;
						if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
						{
							return true;
						}
						index += step;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Runs the same near-segment test as the segment overload, over vertex entries. In pairwise
	/// mode, count = Length - 1 with step 2 gives the same pairs as rounding down: a length of 4
	/// gives count 3 and tests (0,1) and (2,3).
	/// </summary>
	private bool HitTest(RenderingEnginePrimitiveQuad[] vertices, PointFloat[] offsets, float x, float y, bool pairwise)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int count;
			int step = 2;
			if (pairwise)
			{
				// In pairwise mode with an odd length, the trailing unpaired vertex is not tested.
				count = vertices.Length - 1;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				// In non-pairwise mode every edge of the strip is tested.
				if (0 < count)
				{
					step = 1;
				}
			}
			float halfWidth = 0.5f;
			Vector2 start = default(Vector2);
			Vector2 end = default(Vector2);
			Vector2 point = default(Vector2);
			if (offsets == null || offsets.Length == 0)
			{
				int index = 0;
				while (index < count)
				{
					start.X = vertices[index].mtpzo;
					start.Y = vertices[index].mtpzp;
					end.X = vertices[index + 1].mtpzo;
					end.Y = vertices[index + 1].mtpzp;
					point.X = x;
					point.Y = y;
					if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
					index += step;
				}
			}
			else
			{
				for (int i = 0; i < offsets.Length; i++)
				{
					PointFloat offset = offsets[i];
					int index = 0;
					while (index < count)
					{
						start.X = vertices[index].mtpzo + offset.X;
						start.Y = vertices[index].mtpzp + offset.Y;
						end.X = vertices[index + 1].mtpzo + offset.X;
						end.Y = vertices[index + 1].mtpzp + offset.Y;
						point.X = x;
						point.Y = y;
						if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
						{
							return true;
						}
						index += step;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Runs the same near-segment test over polyline entries, reading each position from mtpzl.
	/// </summary>
	private bool HitTest(RenderingEnginePrimitivePolyline[] polylines, PointFloat[] offsets, float x, float y, bool pairwise)
	{
		if (polylines != null && polylines.Length > 1)
		{
			int count;
			int step = 2;
			if (pairwise)
			{
				// A count of Length - 1 with step 2 tests (0,1), (2,3) and so on, and a trailing
				// unpaired entry is skipped.
				count = polylines.Length - 1;
				step = 2;
			}
			else
			{
				count = polylines.Length - 1;
				if (0 < count)
				{
					step = 1;
				}
			}
			float halfWidth = 0.5f;
			Vector2 start = default(Vector2);
			Vector2 end = default(Vector2);
			Vector2 point = default(Vector2);
			if (offsets == null || offsets.Length == 0)
			{
				int index = 0;
				while (index < count)
				{
					start.X = polylines[index].mtpzl.X;
					start.Y = polylines[index].mtpzl.Y;
					end.X = polylines[index + 1].mtpzl.X;
					end.Y = polylines[index + 1].mtpzl.Y;
					point.X = x;
					point.Y = y;
					if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
					{
						return true;
					}
					index += step;
				}
			}
			else
			{
				for (int i = 0; i < offsets.Length; i++)
				{
					PointFloat offset = offsets[i];
					int index = 0;
					while (index < count)
					{
						start.X = polylines[index].mtpzl.X + offset.X;
						start.Y = polylines[index].mtpzl.Y + offset.Y;
						end.X = polylines[index + 1].mtpzl.X + offset.X;
						end.Y = polylines[index + 1].mtpzl.Y + offset.Y;
						point.X = x;
						point.Y = y;
						if (IsNearSegment(1f, ref start, ref end, ref point, halfWidth))
						{
							return true;
						}
						index += step;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Moves end and point so they are relative to start, then rotates point by the negated value
	/// from mttvc. The rotated x is used as the distance along the segment and the rotated y as the
	/// distance across it, which holds when mttvc gives the start-to-end direction in radians.
	/// </summary>
	private static bool IsNearSegment(float tolerance, ref Vector2 start, ref Vector2 end, ref Vector2 point, float halfWidth)
	{
		float angle = 0f - RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
		// Because end is now relative to start, end.Length() is the segment length. Both end and
		// point are changed in the caller's variables.
		end.X -= start.X;
		end.Y -= start.Y;
		point.X -= start.X;
		point.Y -= start.Y;
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		float along = point.X * cos - point.Y * sin;
		float across = point.X * sin + point.Y * cos;
		// For a segment of length 10 with tolerance 1 and halfWidth 0.5, along must lie in [-1,
		// 11] and across in [-1.5, 1.5]. So along 11 with across 1.2 passes, while across 1.6
		// fails.
		if (along >= 0f - tolerance && along <= end.Length() + tolerance && across >= 0f - halfWidth - tolerance && across <= halfWidth + tolerance)
		{
			return true;
		}
		return false;
	}
}
