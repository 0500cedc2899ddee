/*
 * Builds three solid meshes as flat triangle lists: a box with flat chamfered edges and corners, a
 * square pyramid pointing one of two ways, and a vane, which is a side profile with rounded outer
 * corners swept around the Y axis between two angles. Each method first works out boundary
 * coordinates from a center point and sizes, and clamps sizes that would make the shape fold over
 * itself. It then writes three vertices per triangle, in order, into a tavth array sized exactly
 * for that shape. The array is wrapped in a tavsq using tavvy.StreamBuffer, CalculateNormals is
 * run over it, and the result is returned as tawbn. The methods share no state; the vane also
 * reports three positions through out parameters.
 */
using System;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// DirectX9 Rendering engine for LightningChart.
	/// </summary>
	internal partial class DirectX9RenderingEngine : RenderingEngineBase
	{
        /// <summary>
        /// Create pillar.
        /// </summary>
        public override tawbn CreatePillar(
            float width, 
            float height, 
            float depth, 
            float filletLength,
            SharpDX.Vector3 location,
            ElvaRo.RenderingDefinitions.ColorRD color)
        {
            // The color is converted once to the int that every vertex stores, so all 132 vertices
            // share it and the pillar is a single solid color.
            int currentColor = color.ToInt32();

            // A negative fillet is treated as zero, which gives a plain box whose chamfer and
            // corner triangles have zero area.
            if (filletLength < 0)
            {
                filletLength = 0;
            }
            // Bounds around location; topP is the smaller Y and botP the larger, and nearP is the
            // smaller Z.
            float leftP = location.X - width / 2;
            float rightP = location.X + width / 2;
            float topP = location.Y - height / 2;
            float botP = location.Y + height / 2;
            float nearP = location.Z - depth / 2;
            float farP = location.Z + depth / 2;

            // The fillet is clamped to half of each extent in turn (X, then Y, then Z), so the
            // smallest half-extent wins and the inset coordinates below never cross. Example:
            // width 10, height 2, depth 6 and fillet 3. Half of X is 5, which keeps 3; half of Y
            // is 1, which lowers it to 1; half of Z is 3, which keeps 1.
            if (((rightP - leftP) / 2) < filletLength)
            {
                filletLength = (rightP - leftP) / 2;
            }
            if (((botP - topP) / 2) < filletLength)
            {
                filletLength = (botP - topP) / 2;
            }
            if (((farP - nearP) / 2) < filletLength)
            {
                filletLength = (farP - nearP) / 2;
            }
            // Inset coordinates where the flat faces end and the chamfers begin. brX is the inset
            // from the left side and blX the inset from the right. Example: X 0, width 10, fillet
            // 1 gives leftP -5, brX -4, blX 4, rightP 5. When the fillet equals a half-extent, the
            // two insets coincide and that face shrinks to a line.
            Single brX = leftP + filletLength;
            Single blX = rightP - filletLength;
            Single btY = topP + filletLength;
            Single bbY = botP - filletLength;
            Single bnflZ = nearP + filletLength;
            Single bfflZ = farP - filletLength;

            // 44 triangles of 3 vertices each: top cap 2, top corners 4, top chamfers 8, sides 8,
            // vertical chamfers 8, bottom corners 4, bottom chamfers 8, bottom cap 2. Any change
            // to the list below must keep this count equal to the number of writes, or the array
            // is overrun or left with default entries.
            int verticeCount = 11 * 12;
            int currentIndex = 0;
            tavth[] vertices = new tavth[verticeCount];

            // Top cap: the inner rectangle in the plane y = topP, spanning brX..blX and
            // bnflZ..bfflZ, split into two triangles. The three zero arguments are the same for
            // every vertex, and CalculateNormals is run over the finished array.
            vertices[currentIndex++] = new tavth(blX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);

            // Four single corner triangles, in the order left-far, right-far, right-near,
            // left-near. Each joins one top-cap corner to the upper (btY) edges of the two side
            // faces that meet there, so every corner is cut by one flat plane.
            vertices[currentIndex++] = new tavth(brX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            // Four sloped chamfer quads (left, far, right, near) of two triangles each, joining
            // the edges of the top cap to the upper edges of the side faces.
            vertices[currentIndex++] = new tavth(leftP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, topP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, topP, bnflZ, 0, 0, 0, currentColor);
            // Four side faces between btY and bbY, lying on x = leftP, z = farP, x = rightP and z
            // = nearP, each spanning only the inset range of the other horizontal axis.
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, nearP, 0, 0, 0, currentColor);
            // Vertical chamfer quads along the four upright edges, joining neighboring side faces:
            // left with near, far with left, right with far, near with right.
            vertices[currentIndex++] = new tavth(leftP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, btY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, btY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            // Bottom corner triangles (right-far, right-near, left-near, left-far) joining the
            // bottom cap at botP to the lower (bbY) edges of the sides. Each lists its vertices in
            // the opposite order from the matching top corner.
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, farP, 0, 0, 0, currentColor);
            // Bottom chamfer quads (right, near, left, far) joining the bottom cap edges to the
            // lower side edges.
            vertices[currentIndex++] = new tavth(blX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(rightP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, nearP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(leftP, bbY, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, bbY, farP, 0, 0, 0, currentColor);
            // Bottom cap in the plane y = botP, the last two triangles, which fill index 131.
            vertices[currentIndex++] = new tavth(brX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(brX, botP, bnflZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(blX, botP, bfflZ, 0, 0, 0, currentColor);

            // The mesh object takes the vertex array, and CalculateNormals is run over
            // pillar.Vertices only after that assignment.
            tavsq pillar = new tavsq(this) { ModelVertexBuffer = tavvy.StreamBuffer, Vertices = vertices };
            CalculateNormals(pillar.Vertices, true);
            return pillar;
        }		



		/// <summary>
		/// Create frustum.
		/// </summary>
        public override tawbn CreateFrustum(
            float width,
            float height,
			float depth,
            SharpDX.Vector3 origin,
            ElvaRo.RenderingDefinitions.ColorRD color,
			bool direction)
		{
            // One color for all 18 vertices.
            int currentColor = color.ToInt32();

            // Unlike CreatePillar, here bot is the smaller Y and top the larger. The base corners
            // combine left or right with front or back.
            float left = origin.X - width / 2;
            float right = origin.X + width / 2;
            float bot = origin.Y - height / 2;
            float top = origin.Y + height / 2;
            float front = origin.Z - depth / 2;
            float back = origin.Z + depth / 2;

            // The apex is placed over the center of the base, at cX and cZ, at the opposite height
            // from the base.
            float cX = origin.X;
            float cZ = origin.Z;

			// Two base triangles plus four side triangles. The four sides meet in a single apex
			// point, so the solid is a square pyramid.
			int verticeCount = 6 * 3;
			int currentIndex = 0;
			tavth[] vertices = new tavth[verticeCount];

			// When direction is true, the base lies at the top height and the apex at the bottom
			// height; otherwise the two are swapped.
			if (direction)
			{
				// Towards up
				vertices[currentIndex++] = new tavth(left, top, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, back, 0, 0, 0, currentColor);

				// Side triangles, each made of the apex and one base edge, in the order right,
				// front, left, back.
				vertices[currentIndex++] = new tavth(cX, bot, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, bot, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, bot, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, bot, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, top, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, top, back, 0, 0, 0, currentColor);
			}
			else
			{
				// Towards bottom
				vertices[currentIndex++] = new tavth(left, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, front, 0, 0, 0, currentColor);

				// Side triangles with the apex at top, again in the order right, front, left,
				// back, each listed in the reverse direction of the first branch.
				vertices[currentIndex++] = new tavth(cX, top, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, top, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, top, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, front, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(cX, top, cZ, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(left, bot, back, 0, 0, 0, currentColor);
				vertices[currentIndex++] = new tavth(right, bot, back, 0, 0, 0, currentColor);
			}

			// Wrapped the same way as the pillar; normals are computed after the array is
			// attached.
			tavsq frustum = new tavsq(this) { ModelVertexBuffer = tavvy.StreamBuffer, Vertices = vertices };
			CalculateNormals(frustum.Vertices, true);
			return frustum;

		}

		/// <summary>
		/// Create vane.
		/// </summary>
        public override tawbn CreateVane(
            float vaneWidthX,
            float vaneHeightY,
            float vaneDepthZ,
            int vaneFacetCount,
            int vaneTesselation,
            double horizontalStartAngle,
            double horizontalStopAngle,
            SharpDX.Vector3 origin,
            ElvaRo.RenderingDefinitions.ColorRD color,
            out SharpDX.Vector3 locationCenter,
            out SharpDX.Vector3 locationStart,
            out SharpDX.Vector3 locationEnd)
		{
            // One color for the whole vane.
            int currentColor = color.ToInt32();

            // vaneDepthZ is used below as the radius of the rounded outer corners, so it is
            // clamped to at most half the height. Example: height 4, depth 10 gives 4 < 5, so the
            // depth becomes 2. The second check then keeps 2, topMod equals botMod, and the
            // straight outer edge has zero length.
            if (vaneHeightY < vaneDepthZ / 2) vaneDepthZ = vaneHeightY / 2;
            // At least one segment per quarter arc. This keeps tessAngle finite and the array
            // sizes positive.
            if (vaneTesselation < 1) vaneTesselation = 1;
            // top is the smaller Y and bot the larger, as in CreatePillar.
            float top = origin.Y - vaneHeightY / 2;
            float bot = origin.Y + vaneHeightY / 2;
            if (((bot - top) / 2) < vaneDepthZ)
            {
                vaneDepthZ = (bot - top) / 2;
            }
            // Heights of the two arc centers, inset from top and bottom by the radius.
            float topMod = (float)(top + vaneDepthZ);
            float botMod = (float)(bot - vaneDepthZ);

            // cX and cZ are added again to the X and Z of every rotated point when the vertices
            // are written.
            Single cX = origin.X;
            Single cZ = origin.Z;

            // Angle per arc segment, a quarter turn split into vaneTesselation steps; for example,
            // 2 gives π/4.
            double tessAngle = Math.PI / vaneTesselation / 2;

            // The flat profile in the plane z = cZ, with vaneTesselation + 1 points per arc and
            // two arcs. It is listed top arc first, then bottom arc, running from the top edge
            // down the outer side.
            SharpDX.Vector3[] leftVans = new SharpDX.Vector3[(vaneTesselation + 1) * 2];
            Single posX = 0;
            Single posY = 0;
            int currentIndex = 0;

            // tp, and bp below, are used unrotated as the shared corner of the top and bottom
            // wedge triangles in both caps and in every facet.
            SharpDX.Vector3 tp = new SharpDX.Vector3(
                    origin.X, top, cZ);
            // Center of the top arc, set in from the outer side x = origin.X + vaneWidthX by the
            // radius.
            SharpDX.Vector3 innerTop = new SharpDX.Vector3(
                origin.X + vaneWidthX - (vaneDepthZ),
                    topMod, cZ);
            // The top arc starts at 3π/2, where sin is -1, so the first point is (centerX, topMod
            // - r), which lies on the top edge. Each step adds tessAngle and moves toward the
            // outer side.
            double tvTeta = Math.PI * 3 / 2;
            for (int i = 0; i < vaneTesselation + 1; i++)
            {
                // The final angle is set to 0 rather than the accumulated sum near 2π, so the last
                // point is exactly (centerX + r, topMod). Example for vaneTesselation 1: the
                // points are (centerX, top) and (centerX + r, topMod).
                if (i == vaneTesselation)
                {
                    tvTeta = 0.0;
                }
                posX = (Single)(origin.X + vaneWidthX - (vaneDepthZ)) +
                       (Single)(Math.Cos(tvTeta) * ((vaneDepthZ)));
                posY = (Single)topMod +
                       (Single)(Math.Sin(tvTeta) * ((vaneDepthZ)));
                leftVans[currentIndex++] = new SharpDX.Vector3(
                    posX,
                    posY,
                    cZ);
                tvTeta += tessAngle;
            }

            topMod = (float)(top + vaneDepthZ);
            botMod = (float)(bot - vaneDepthZ);

            // Center of the bottom arc, directly below innerTop.
            SharpDX.Vector3 innerBot = new SharpDX.Vector3(origin.X + vaneWidthX - (vaneDepthZ), botMod, cZ);

            // The bottom arc starts at angle 0, at (centerX + r, botMod) on the outer side, and
            // advances by tessAngle. Its last angle is forced to PI_Per2Double instead of the
            // accumulated value.
            tvTeta = 0.0;
            for (int i = 0; i < vaneTesselation + 1; i++)
            {
                if (i == vaneTesselation)
                {
                    tvTeta = PI_Per2Double;
                }
                posX = (Single)(origin.X + vaneWidthX - (vaneDepthZ)) +
                       (Single)(Math.Cos(tvTeta) * ((vaneDepthZ)));
                posY = (Single)botMod +
                       (Single)(Math.Sin(tvTeta) * ((vaneDepthZ)));
                leftVans[currentIndex++] = new SharpDX.Vector3(
                    posX,
                    posY,
                    cZ);
                tvTeta += tessAngle;
            }

            SharpDX.Vector3 bp = new SharpDX.Vector3(
                origin.X, bot, cZ);


            // maxTeta holds the angle of the current facet's left edge and starts at the start
            // angle.
            double maxTeta = horizontalStartAngle;
            // The profile is rotated by the start angle to give vertexLeft2, which is both the
            // start cap outline and the first facet's left edge. RotationY turns about the Y axis
            // through the coordinate origin, not about the origin parameter.
            SharpDX.Matrix rotX = SharpDX.Matrix.RotationY((Single)(maxTeta));
            SharpDX.Vector3[] vertexRight = null;
            SharpDX.Vector3[] vertexLeft2 = new SharpDX.Vector3[leftVans.Length];
            SharpDX.Vector3.TransformCoordinate(leftVans, ref rotX, vertexLeft2);

            // The two arc centers are rotated by the start angle for the start cap
            // (vertexThinLeft2) and by the stop angle for the end cap (vertexThinLeft3). They
            // serve as the hubs of the arc fans.
            SharpDX.Vector3[] vertexThinRight = new SharpDX.Vector3[] {
                innerTop,
                innerBot};
            SharpDX.Vector3[] vertexThinLeft2 = new SharpDX.Vector3[vertexThinRight.Length];
            SharpDX.Vector3.TransformCoordinate(vertexThinRight, ref rotX, vertexThinLeft2);

            SharpDX.Matrix rotX2 = SharpDX.Matrix.RotationY((Single)(horizontalStopAngle));
            SharpDX.Vector3[] vertexThinLeft3 = new SharpDX.Vector3[vertexThinRight.Length];
            SharpDX.Vector3.TransformCoordinate(vertexThinRight, ref rotX2, vertexThinLeft3);

            // locationStart and locationEnd are the point at half width and mid height with z 0,
            // rotated to PI_Per2Double before the start angle and past the stop angle. Neither has
            // cX or cZ added.
            SharpDX.Matrix rotX3 = SharpDX.Matrix.RotationY((Single)(horizontalStartAngle - PI_Per2Double));
            SharpDX.Vector3 vanCenter = new SharpDX.Vector3(origin.X + (vaneWidthX / 2), (bot + top) / 2, 0);
            SharpDX.Vector3.TransformCoordinate(ref vanCenter, ref rotX3, out locationStart);

            SharpDX.Matrix rotX4 = SharpDX.Matrix.RotationY((Single)(horizontalStopAngle + PI_Per2Double));
            SharpDX.Vector3.TransformCoordinate(ref vanCenter, ref rotX4, out locationEnd);


            // locationCenter is the point at half of innerBot.X and mid height, turned by the mean
            // of the two angles. Example: start 0 and stop π give a turn of π/2.
            SharpDX.Matrix rotX5 = SharpDX.Matrix.RotationY((Single)(horizontalStartAngle + horizontalStopAngle) / 2);
            SharpDX.Vector3 vanMiddle = new SharpDX.Vector3(innerBot.X / 2, (top + bot) / 2, 0);
            SharpDX.Vector3 tempVanMiddle;
            SharpDX.Vector3.TransformCoordinate(ref vanMiddle, ref rotX5, out tempVanMiddle);
            locationCenter = tempVanMiddle;


            // Each cap needs 6·vaneTesselation + 12 vertices: two arc fans of 3 per segment, an
            // outer edge quad of 6 and two axis triangles. Each facet needs 12 +
            // 12·vaneTesselation: two wedge triangles, plus quads of 6 per segment on both arcs
            // and on the outer edge. Example: tesselation 2 and 4 facets give 2·24 + 4·36 = 192.
            int vx =
                2 * ((vaneTesselation * 2 * 3 + 3 * 4)) +
                (vaneFacetCount * (3 * 4 + vaneTesselation * 2 * 6));
            tavth[] vertices = new tavth[vx];
            currentIndex = 0;
            int vertIterator = 0;
            // Start cap, top fan: each triangle joins the rotated top arc center to one
            // consecutive pair of top arc points, covering indices 0..vaneTesselation.
            for (int seg = 0; seg < vaneTesselation; seg++)
            {

                vertices[currentIndex++] =
                    new tavth(vertexThinLeft2[0].X + cX, vertexThinLeft2[0].Y, vertexThinLeft2[0].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);

                vertIterator += 1;
            }
            // This skips the pair (vaneTesselation, vaneTesselation + 1), which is the straight
            // outer edge rather than an arc segment. vertIterator now points at the first bottom
            // arc point, and the bottom fan covers indices up to 2·vaneTesselation + 1.
            vertIterator++;
            for (int seg = 0; seg < vaneTesselation; seg++)
            {
                vertices[currentIndex++] =
                    new tavth(vertexThinLeft2[1].X + cX, vertexThinLeft2[1].Y, vertexThinLeft2[1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);

                vertIterator += 1;
            }


            // A quad between the two arc centers and the outer edge points at indices
            // vaneTesselation and vaneTesselation + 1, filling the band between the two fans.
            vertices[currentIndex++] = new tavth(vertexThinLeft2[0].X + cX, vertexThinLeft2[0].Y, vertexThinLeft2[0].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(vertexLeft2[vaneTesselation].X + cX, vertexLeft2[vaneTesselation].Y, vertexLeft2[vaneTesselation].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(vertexThinLeft2[1].X + cX, vertexThinLeft2[1].Y, vertexThinLeft2[1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(vertexThinLeft2[1].X + cX, vertexThinLeft2[1].Y, vertexThinLeft2[1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(vertexLeft2[vaneTesselation].X + cX, vertexLeft2[vaneTesselation].Y, vertexLeft2[vaneTesselation].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(vertexLeft2[vaneTesselation + 1].X + cX, vertexLeft2[vaneTesselation + 1].Y, vertexLeft2[vaneTesselation + 1].Z + cZ, 0, 0, 0, currentColor);


            // Two triangles from the axis points bp and tp to the first and last profile points
            // fill the part of the cap between the axis and the arcs.
            vertices[currentIndex++] = new tavth(
                bp.X + cX, bp.Y, bp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(
                tp.X + cX, tp.Y, tp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(
                vertexLeft2[0].X + cX, vertexLeft2[0].Y, vertexLeft2[0].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(
                bp.X + cX, bp.Y, bp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(
                vertexLeft2[0].X + cX, vertexLeft2[0].Y, vertexLeft2[0].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] = new tavth(
                vertexLeft2[vertexLeft2.Length - 1].X + cX, vertexLeft2[vertexLeft2.Length - 1].Y, vertexLeft2[vertexLeft2.Length - 1].Z + cZ, 0, 0, 0, currentColor);


            // Angular width of each facet. Example: start 0, stop π/2 and 3 facets give π/6.
            double step = (horizontalStopAngle - horizontalStartAngle) / vaneFacetCount;

            for (int strip = 0; strip < vaneFacetCount; strip++)
            {
                // For the last facet, maxTeta is reset so that its right edge is rotated by
                // exactly the stop angle, no matter how much rounding the repeated maxTeta += step
                // has collected.
                if (strip == vaneFacetCount - 1)
                {
                    maxTeta = horizontalStopAngle - step;
                }

                // Rotate
                rotX = SharpDX.Matrix.RotationY((Single)(maxTeta + step));
                // A fresh array is needed for each facet, because vertexLeft2 is set to this array
                // at the end of the facet. Writing into the old one would overwrite the next
                // facet's left edge.
                vertexRight = new SharpDX.Vector3[leftVans.Length];
                SharpDX.Vector3.TransformCoordinate(leftVans, ref rotX, vertexRight);
                vertIterator = 0;
                // Top wedge: tp with index 0 of the right and left profiles, closing the top
                // surface from the axis out to the arc.
                vertices[currentIndex++] =
                    new tavth(tp.X + cX, tp.Y, tp.Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);

                // Quads of two triangles between the left and right copies of the top arc, for the
                // index pairs (0,1) up to (vaneTesselation-1, vaneTesselation).
                for (int seg = 0; seg < vaneTesselation; seg++)
                {
                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator + 1].X + cX, vertexRight[vertIterator + 1].Y, vertexRight[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);

                    vertIterator += 1;

                }

                // The quad for the straight outer edge, pair (vaneTesselation, vaneTesselation +
                // 1).
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(vertexRight[vertIterator + 1].X + cX, vertexRight[vertIterator + 1].Y, vertexRight[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);

                // The bottom arc quads. vertIterator is increased before use, so the pairs run
                // from (vaneTesselation+1, vaneTesselation+2) to (2·vaneTesselation,
                // 2·vaneTesselation+1).
                for (int seg = 0; seg < vaneTesselation; seg++)
                {
                    vertIterator += 1;

                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                    vertices[currentIndex++] =
                        new tavth(vertexRight[vertIterator + 1].X + cX, vertexRight[vertIterator + 1].Y, vertexRight[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);

                }
                // vertIterator now equals 2·vaneTesselation + 1, the last profile point, which
                // forms the bottom wedge with bp.
                vertIterator += 1;


                vertices[currentIndex++] = new tavth(bp.X + cX, bp.Y, bp.Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] = new tavth(
                    vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] = new tavth(
                    vertexRight[vertIterator].X + cX, vertexRight[vertIterator].Y, vertexRight[vertIterator].Z + cZ, 0, 0, 0, currentColor);


                // This facet's right edge becomes the next facet's left edge, so neighboring
                // facets share exactly the same positions.
                vertexLeft2 = vertexRight;
                maxTeta += step;
            }
            // The end cap at the stop angle uses vertexLeft2, which now holds the last right edge.
            // Each fan triangle lists index + 1 before index, reversing the winding compared with
            // the start cap.
            vertIterator = 0;
            for (int seg = 0; seg < vaneTesselation; seg++)
            {
                vertices[currentIndex++] = new tavth(vertexThinLeft3[0].X + cX, vertexThinLeft3[0].Y, vertexThinLeft3[0].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] = new tavth(vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] = new tavth(vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertIterator += 1;
            }
            // The outer edge pair is skipped as in the start cap, and the second loop fans around
            // the rotated bottom center.
            vertIterator++;

            for (int seg = 0; seg < vaneTesselation; seg++)
            {
                vertices[currentIndex++] =
                    new tavth(
                        vertexThinLeft3[1].X + cX, vertexThinLeft3[1].Y, vertexThinLeft3[1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(
                        vertexLeft2[vertIterator + 1].X + cX, vertexLeft2[vertIterator + 1].Y, vertexLeft2[vertIterator + 1].Z + cZ, 0, 0, 0, currentColor);
                vertices[currentIndex++] =
                    new tavth(
                        vertexLeft2[vertIterator].X + cX, vertexLeft2[vertIterator].Y, vertexLeft2[vertIterator].Z + cZ, 0, 0, 0, currentColor);
                vertIterator += 1;
            }
            // The outer edge quad at the stop angle, with vertex order reversed from the start
            // cap's quad.
            vertices[currentIndex++] =
                new tavth(
                    vertexThinLeft3[0].X + cX, vertexThinLeft3[0].Y, vertexThinLeft3[0].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexThinLeft3[1].X + cX, vertexThinLeft3[1].Y, vertexThinLeft3[1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[vaneTesselation].X + cX, vertexLeft2[vaneTesselation].Y, vertexLeft2[vaneTesselation].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexThinLeft3[1].X + cX, vertexThinLeft3[1].Y, vertexThinLeft3[1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[vaneTesselation + 1].X + cX, vertexLeft2[vaneTesselation + 1].Y, vertexLeft2[vaneTesselation + 1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[vaneTesselation].X + cX, vertexLeft2[vaneTesselation].Y, vertexLeft2[vaneTesselation].Z + cZ, 0, 0, 0, currentColor);


            // The two axis triangles at the stop angle, with their corners in the reverse order of
            // the start cap's pair. These fill the last 6 slots of the array.
            vertices[currentIndex++] =
                new tavth(
                    bp.X + cX, bp.Y, bp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[0].X + cX, vertexLeft2[0].Y, vertexLeft2[0].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    tp.X + cX, tp.Y, tp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    bp.X + cX, bp.Y, bp.Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[vertexLeft2.Length - 1].X + cX, vertexLeft2[vertexLeft2.Length - 1].Y, vertexLeft2[vertexLeft2.Length - 1].Z + cZ, 0, 0, 0, currentColor);
            vertices[currentIndex++] =
                new tavth(
                    vertexLeft2[0].X + cX, vertexLeft2[0].Y, vertexLeft2[0].Z + cZ, 0, 0, 0, currentColor);



            // Normals are computed after the array is attached, the same as for the other two
            // shapes.
            tavsq vane = new tavsq(this) { ModelVertexBuffer = tavvy.StreamBuffer, Vertices = vertices };
            CalculateNormals(vane.Vertices, true);
            return vane;

		}



	}
}
