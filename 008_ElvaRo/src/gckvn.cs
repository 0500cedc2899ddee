/*
 * Builds gckvg vertex-buffer objects for the rendering engine: a solid made by sweeping a
 * rounded-rectangle profile about the Y axis, colored point lists, and an object that is either
 * refilled as points or takes over a template's buffers. Each builder sets a primitive topology, a
 * vertex array, a vertex count and the pnuoj constant that goes with the vertex type. Several
 * builders hand the per-element work to Parallel.For through holder objects (cqjnf, cqjng, cqjnh,
 * cqjni). The fields of these holders carry the inputs and the output array that the loop bodies
 * read and write.
 */
using System;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;

internal partial class gckvn : RenderingEngineBase, gckxu
{
	/// <summary>
	/// Sweeps a rounded rectangle about the Y axis from angle uygir to uygis in uygip segments and
	/// returns it as a triangle list with a cap at each end. The profile spans X offsets uygim to
	/// uygil from uygit.X and height uygin centered on uygit.Y, with corner radius uygio and uygiq
	/// steps per corner. The out vectors are a mid-angle midpoint and two points taken from the
	/// uygil edge just beyond each end.
	/// </summary>
	public override gcksy welfq(float uygil, float uygim, float uygin, float uygio, int uygip, int uygiq, double uygir, double uygis, Vector3 uygit, ColorRD uygiu, out Vector3 uygiv, out Vector3 uygiw, out Vector3 uygix)
	{
		int argb = uygiu.lkxel();
		if (uygin < uygio / 2f)
		{
			uygio = uygin / 2f;
		}
		// At least one step per corner, so each arc has two or more points and the arc step num6
		// stays finite.
		if (uygiq < 1)
		{
			uygiq = 1;
		}
		// num and num2 are the bottom and top of the profile, and num3 and num4 are the Y values
		// of the lower and upper corner centers.
		float num = uygit.Y - uygin / 2f;
		float num2 = uygit.Y + uygin / 2f;
		if ((num2 - num) / 2f < uygio)
		{
			uygio = (num2 - num) / 2f;
		}
		float num3 = (float)(num + uygio);
		float num4 = (float)(num2 - uygio);
		float x = uygit.X;
		float z = uygit.Z;
		// num5 is the angle per segment (for example, 0 to π in 4 segments gives π/4), and num6 is
		// a quarter turn divided into uygiq steps.
		double num5 = (uygis - uygir) / (double)uygip;
		double num6 = Math.PI / (double)uygiq / 2.0;
		// Profile ring: four arcs of uygiq+1 points each, stored counter-clockwise in the XY plane
		// from the lower-left corner, so num9 ends at 4*(uygiq+1). Neighboring arcs share no
		// point, and each straight edge is the gap between one arc's last point and the next arc's
		// first.
		Vector3[] array = new Vector3[(uygiq + 1) * 4];
		float num7 = 0f;
		float num8 = 0f;
		int num9 = 0;
		// Each corner center and the point straight below or above it on the bottom or top edge;
		// these pairs feed the rectangles of the caps.
		Vector3 vector = new Vector3(uygit.X + uygim + uygio, num3, z);
		Vector3 vector2 = new Vector3(uygit.X + uygim + uygio, num, z);
		double num10 = Math.PI;
		for (int i = 0; i < uygiq + 1; i++)
		{
			// The last point uses the arc's end angle directly rather than the accumulated num10,
			// so floating-point drift cannot leave the arc short of or past its end.
			if (i == uygiq)
			{
				num10 = 4.71238898038469;
			}
			// Lower-left arc, centered a radius in from the uygim offset and a radius above the
			// bottom.
			num7 = uygit.X + uygim + uygio + (float)(Math.Cos(num10) * (double)uygio);
			num8 = num3 + (float)(Math.Sin(num10) * (double)uygio);
			array[num9++] = new Vector3(num7, num8, z);
			num10 += num6;
		}
		Vector3 vector3 = new Vector3(uygit.X + uygil - uygio, num3, z);
		Vector3 vector4 = new Vector3(uygit.X + uygil - uygio, num, z);
		num10 = 4.71238898038469;
		for (int j = 0; j < uygiq + 1; j++)
		{
			if (j == uygiq)
			{
				num10 = 0.0;
			}
			// Lower-right arc, centered a radius in from the uygil offset.
			num7 = uygit.X + uygil - uygio + (float)(Math.Cos(num10) * (double)uygio);
			num8 = num3 + (float)(Math.Sin(num10) * (double)uygio);
			array[num9++] = new Vector3(num7, num8, z);
			num10 += num6;
		}
		num3 = (float)(num + uygio);
		num4 = (float)(num2 - uygio);
		Vector3 vector5 = new Vector3(uygit.X + uygil - uygio, num4, z);
		Vector3 vector6 = new Vector3(uygit.X + uygil - uygio, num2, z);
		num10 = 0.0;
		for (int k = 0; k < uygiq + 1; k++)
		{
			if (k == uygiq)
			{
				num10 = PI_Per2Double;
			}
			// Upper-right arc, centered a radius below the top.
			num7 = uygit.X + uygil - uygio + (float)(Math.Cos(num10) * (double)uygio);
			num8 = num4 + (float)(Math.Sin(num10) * (double)uygio);
			array[num9++] = new Vector3(num7, num8, z);
			num10 += num6;
		}
		Vector3 vector7 = new Vector3(uygit.X + uygim + uygio, num4, z);
		Vector3 vector8 = new Vector3(uygit.X + uygim + uygio, num2, z);
		num10 = PI_Per2Double;
		for (int l = 0; l < uygiq + 1; l++)
		{
			if (l == uygiq)
			{
				num10 = Math.PI;
			}
			// Upper-left arc, which closes the ring back toward point 0.
			num7 = uygit.X + uygim + uygio + (float)(Math.Cos(num10) * (double)uygio);
			num8 = num4 + (float)(Math.Sin(num10) * (double)uygio);
			array[num9++] = new Vector3(num7, num8, z);
			num10 += num6;
		}
		double num11 = uygir;
		// The ring and the cap helper points are rotated about the Y axis through the origin to
		// the start angle (array2, array5, array6) and to the end angle (array7, array8). x and z
		// are added to every emitted vertex after rotation.
		Matrix matrix = Matrix.RotationY((float)num11);
		Vector3[] array2 = new Vector3[array.Length];
		Vector3.TransformCoordinate(array, ref matrix, array2);
		Vector3[] array3 = new Vector3[4] { vector, vector3, vector5, vector7 };
		Vector3[] array4 = new Vector3[4] { vector2, vector4, vector6, vector8 };
		Vector3[] array5 = new Vector3[array3.Length];
		Vector3.TransformCoordinate(array3, ref matrix, array5);
		Vector3[] array6 = new Vector3[array4.Length];
		Vector3.TransformCoordinate(array4, ref matrix, array6);
		Matrix matrix2 = Matrix.RotationY((float)uygis);
		Vector3[] array7 = new Vector3[array3.Length];
		Vector3.TransformCoordinate(array3, ref matrix2, array7);
		Vector3[] array8 = new Vector3[array4.Length];
		Vector3.TransformCoordinate(array4, ref matrix2, array8);
		// uygiv is the point halfway between the two X offsets and between bottom and top, turned
		// to the mean of the start and end angles. uygiw and uygix are the uygil-edge point at
		// mid-height with Z 0, turned a quarter turn before the start and a quarter turn after the
		// end.
		Matrix rotation = Matrix.RotationY((float)(uygir + uygis) / 2f);
		Matrix rotation2 = Matrix.RotationY((float)(uygir - PI_Per2Double));
		Vector3 v = new Vector3(uygit.X + uygil, (num2 + num) / 2f, 0f);
		Vector3.TransformCoordinate(ref v, ref rotation2, out uygiw);
		Matrix rotation3 = Matrix.RotationY((float)(uygis + PI_Per2Double));
		Vector3.TransformCoordinate(ref v, ref rotation3, out uygix);
		uygiv = new Vector3(uygit.X + uygim + (uygil - uygim) / 2f, (num + num2) / 2f, 0f);
		Vector3.TransformCoordinate(ref uygiv, ref rotation, out uygiv);
		// Exact vertex count. Each cap has 4 fans of uygiq triangles (12*uygiq vertices) plus 3
		// rectangles (18), and each segment has 4*(uygiq+1) quads of 6 vertices. For uygiq=2 and
		// uygip=3 this gives 2*(24+18)+3*(24+48)=300.
		gcksi[] array9 = new gcksi[2 * (uygiq * 4 * 3 + 18) + uygip * (24 + uygiq * 4 * 6)];
		int num12 = 0;
		int num13 = 0;
		// Start cap: each corner is a triangle fan from its rotated center over its arc. The
		// num13++ after each loop skips the point where one arc meets the next, so no fan spans
		// two corners.
		for (int m = 0; m < uygiq; m++)
		{
			array9[num12++] = new gcksi(array5[0].X + x, array5[0].Y, array5[0].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int n = 0; n < uygiq; n++)
		{
			array9[num12++] = new gcksi(array5[1].X + x, array5[1].Y, array5[1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int num14 = 0; num14 < uygiq; num14++)
		{
			array9[num12++] = new gcksi(array5[2].X + x, array5[2].Y, array5[2].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int num15 = 0; num15 < uygiq; num15++)
		{
			array9[num12++] = new gcksi(array5[3].X + x, array5[3].Y, array5[3].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			num13++;
		}
		// num16 is the last ring point, the end of the upper-left arc. These two triangles fill
		// the strip between the uygim edge and the left corner centers.
		int num16 = num9 - 1;
		array9[num12++] = new gcksi(array5[0].X + x, array5[0].Y, array5[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array5[3].X + x, array5[3].Y, array5[3].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[0].X + x, array2[0].Y, array2[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array5[0].X + x, array5[0].Y, array5[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		// The middle rectangle runs from bottom to top between the two columns of corner centers,
		// built from the rotated edge points.
		array9[num12++] = new gcksi(array6[0].X + x, array6[0].Y, array6[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array6[1].X + x, array6[1].Y, array6[1].Z + z, ref argb);
		array9[num12++] = new gcksi(array6[2].X + x, array6[2].Y, array6[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array6[0].X + x, array6[0].Y, array6[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array6[2].X + x, array6[2].Y, array6[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array6[3].X + x, array6[3].Y, array6[3].Z + z, ref argb);
		// Index 2*uygiq+1 ends the lower-right arc and the next index starts the upper-right arc,
		// both on the uygil edge; these triangles fill the right strip.
		num16 = uygiq * 2 + 1;
		array9[num12++] = new gcksi(array5[1].X + x, array5[1].Y, array5[1].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array5[2].X + x, array5[2].Y, array5[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array5[2].X + x, array5[2].Y, array5[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16 + 1].X + x, array2[num16 + 1].Y, array2[num16 + 1].Z + z, ref argb);
		// array10 holds the ring at the next angle. It is swapped with array2 after each pass, so
		// the segments reuse two buffers.
		Vector3[] array10 = new Vector3[array.Length];
		for (int num17 = 0; num17 < uygip; num17++)
		{
			// The last segment aims at uygis itself rather than the accumulated num11+num5, so the
			// final ring matches the angle the end-cap points were rotated to.
			if (num17 == uygip - 1)
			{
				num11 = uygis - num5;
			}
			matrix = Matrix.RotationY((float)(num11 + num5));
			Vector3.TransformCoordinate(array, ref matrix, array10);
			num13 = 0;
			// Each quad between the current ring (array2) and the next ring (array10) is two
			// triangles. This first quad joins the last and first ring points, the straight uygim
			// edge.
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num9 - 1].X + x, array10[num9 - 1].Y, array10[num9 - 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num9 - 1].X + x, array2[num9 - 1].Y, array2[num9 - 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num9 - 1].X + x, array10[num9 - 1].Y, array10[num9 - 1].Z + z, ref argb);
			for (int num18 = 0; num18 < uygiq; num18++)
			{
				array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
				num13++;
			}
			// Quad across the bottom edge, from the end of the lower-left arc to the start of the
			// lower-right arc. The num13++ at the top of the next loop starts it on that arc's
			// first point.
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			for (int num19 = 0; num19 < uygiq; num19++)
			{
				num13++;
				array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			}
			num13++;
			// Quad across the uygil edge, between the lower-right and upper-right arcs.
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			for (int num20 = 0; num20 < uygiq; num20++)
			{
				num13++;
				array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			}
			num13++;
			// Quad across the top edge, between the upper-right and upper-left arcs.
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			for (int num21 = 0; num21 < uygiq; num21++)
			{
				num13++;
				array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13].X + x, array10[num13].Y, array10[num13].Z + z, ref argb);
				array9[num12++] = new gcksi(array10[num13 + 1].X + x, array10[num13 + 1].Y, array10[num13 + 1].Z + z, ref argb);
			}
			// Swap so that the ring just built becomes the current ring for the next segment.
			Vector3[] array11 = array2;
			array2 = array10;
			array10 = array11;
			num11 += num5;
		}
		// End cap: built like the start cap from array2, which after the swaps holds the ring at
		// uygis. Every triangle lists its vertices in the reverse order of its start-cap
		// counterpart.
		num13 = 0;
		for (int num22 = 0; num22 < uygiq; num22++)
		{
			array9[num12++] = new gcksi(array7[0].X + x, array7[0].Y, array7[0].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int num23 = 0; num23 < uygiq; num23++)
		{
			array9[num12++] = new gcksi(array7[1].X + x, array7[1].Y, array7[1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int num24 = 0; num24 < uygiq; num24++)
		{
			array9[num12++] = new gcksi(array7[2].X + x, array7[2].Y, array7[2].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			num13++;
		}
		num13++;
		for (int num25 = 0; num25 < uygiq; num25++)
		{
			array9[num12++] = new gcksi(array7[3].X + x, array7[3].Y, array7[3].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13 + 1].X + x, array2[num13 + 1].Y, array2[num13 + 1].Z + z, ref argb);
			array9[num12++] = new gcksi(array2[num13].X + x, array2[num13].Y, array2[num13].Z + z, ref argb);
			num13++;
		}
		num16 = num9 - 1;
		array9[num12++] = new gcksi(array7[0].X + x, array7[0].Y, array7[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array7[3].X + x, array7[3].Y, array7[3].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[0].X + x, array2[0].Y, array2[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array7[0].X + x, array7[0].Y, array7[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[0].X + x, array8[0].Y, array8[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[2].X + x, array8[2].Y, array8[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[1].X + x, array8[1].Y, array8[1].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[0].X + x, array8[0].Y, array8[0].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[3].X + x, array8[3].Y, array8[3].Z + z, ref argb);
		array9[num12++] = new gcksi(array8[2].X + x, array8[2].Y, array8[2].Z + z, ref argb);
		num16 = uygiq * 2 + 1;
		array9[num12++] = new gcksi(array7[1].X + x, array7[1].Y, array7[1].Z + z, ref argb);
		array9[num12++] = new gcksi(array7[2].X + x, array7[2].Y, array7[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		array9[num12++] = new gcksi(array7[2].X + x, array7[2].Y, array7[2].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16 + 1].X + x, array2[num16 + 1].Y, array2[num16 + 1].Z + z, ref argb);
		array9[num12++] = new gcksi(array2[num16].X + x, array2[num16].Y, array2[num16].Z + z, ref argb);
		// The result holds array9 as a triangle list whose vertex count is the array length.
		gckvg gckvg = new gckvg(this);
		gckvg.pnuof = PrimitiveTopology.TriangleList;
		gckvg.pnunp = array9;
		// pnuoj changes with the vertex type in this class: 28 for gcksi here, 16 for gcksw and 12
		// for gcksk.
		gckvg.pnuoj = 28;
		gckvg.pnuni = gckvg.cuhen.bxife;
		gckvg.pnuog = array9.Length;
		rmiwr(gckvg.pnunp, true, gckvg.pnuof == PrimitiveTopology.TriangleList);
		return gckvg;
	}

	/// <summary>
	/// Builds a point list from 2D points and per-point colors. cqjnf carries the inputs and the
	/// output array xlkwl, and its fattx method is the Parallel.For body for each index. With a
	/// null point array only the topology is set; the vertex array, count and pnuoj are left
	/// unassigned.
	/// </summary>
	public override gcksy welfr(PointFloat[] uygil, ColorRD[] uygim)
	{
		cqjnf cqjnf = new cqjnf();
		cqjnf.xlkwj = uygil;
		cqjnf.xlkwk = uygim;
		gckvg gckvg = new gckvg(this);
		gckvg.pnuof = PrimitiveTopology.PointList;
		if (cqjnf.xlkwj != null)
		{
			int num = cqjnf.xlkwj.Length;
			cqjnf.xlkwl = new gcksk[num];
			// gckrs.airgy is passed as the parallel options; each index writes only its own slot
			// of xlkwl.
			Parallel.For(0, num, gckrs.airgy, cqjnf.fattx);
			gckvg.pnunm = cqjnf.xlkwl;
			gckvg.pnuog = cqjnf.xlkwl.Length;
			gckvg.pnuoj = 12;
			gckvg.pnuni = gckvg.cuhen.bxifb;
		}
		return gckvg;
	}

	/// <summary>
	/// Builds a single-color 3D point list. The output array is sized from uygil, but only the
	/// first uygin entries are filled and counted, so uygin must not exceed uygil's length. Above
	/// c_ParallelForMinCount points the fill runs in parallel through cqjng.glvqi; otherwise the
	/// inline loop does the same copy.
	/// </summary>
	public override gcksy welfu(PointFloat3DWithIndex[] uygil, ColorRD uygim, int uygin)
	{
		cqjng cqjng = new cqjng();
		cqjng.eaumy = uygil;
		gckvg obj = new gckvg(this)
		{
			pnuof = PrimitiveTopology.PointList
		};
		int num = cqjng.eaumy.Length;
		cqjng.eaumw = new gcksw[num];
		// The color is converted once and shared by every point.
		cqjng.eaumx = uygim.lkxel();
		if (c_ParallelForMinCount < uygin)
		{
			Parallel.For(0, uygin, gckrs.airgy, cqjng.glvqi);
		}
		else
		{
			for (int i = 0; i < uygin; i++)
			{
				cqjng.eaumw[i].cvdgr = cqjng.eaumx;
				cqjng.eaumw[i].cvdgq.X = cqjng.eaumy[i].X;
				cqjng.eaumw[i].cvdgq.Y = cqjng.eaumy[i].Y;
				cqjng.eaumw[i].cvdgq.Z = cqjng.eaumy[i].Z;
			}
		}
		obj.pnuno = cqjng.eaumw;
		obj.pnuog = uygin;
		obj.pnuoj = 16;
		obj.pnuni = gckvg.cuhen.bxifd;
		return obj;
	}

	/// <summary>
	/// Per-point colors. The output array is exactly uygin long, and both input arrays need at
	/// least uygin entries; the parallel threshold is the same as in the single-color overload.
	/// </summary>
	public override gcksy welfu(PointFloat3DWithIndex[] uygil, ColorRD[] uygim, int uygin)
	{
		cqjnh cqjnh = new cqjnh();
		cqjnh.dwxnr = uygim;
		cqjnh.dwxns = uygil;
		gckvg gckvg = new gckvg(this);
		gckvg.pnuof = PrimitiveTopology.PointList;
		cqjnh.dwxnq = new gcksw[uygin];
		if (c_ParallelForMinCount < uygin)
		{
			Parallel.For(0, uygin, gckrs.airgy, cqjnh.kjlfe);
		}
		else
		{
			for (int i = 0; i < uygin; i++)
			{
				cqjnh.dwxnq[i].cvdgr = cqjnh.dwxnr[i].lkxel();
				cqjnh.dwxnq[i].cvdgq.X = cqjnh.dwxns[i].X;
				cqjnh.dwxnq[i].cvdgq.Y = cqjnh.dwxns[i].Y;
				cqjnh.dwxnq[i].cvdgq.Z = cqjnh.dwxns[i].Z;
			}
		}
		gckvg.pnuno = cqjnh.dwxnq;
		gckvg.pnuog = uygin;
		gckvg.pnuoj = 16;
		gckvg.pnuni = gckvg.cuhen.bxifd;
		return gckvg;
	}

	/// <summary>
	/// Fills or replaces the caller's object for the positions uygim. Null or empty positions
	/// dispose the current object and clear the reference. The fast path writes the positions in
	/// place as a point list. Otherwise a template is built from uygiq by weldu or octlg, its
	/// buffers are taken over along with uygin, uygio and uygip, and the template is disposed.
	/// </summary>
	public override void welfu(ref gcksy uygil, Vector3[] uygim, int[] uygin, Vector2[] uygio, Vector3[] uygip, gckyo uygiq, bool uygir)
	{
		cqjni cqjni = new cqjni();
		cqjni.xyhni = uygin;
		cqjni.xyhnk = uygiq;
		cqjni.xyhnl = uygim;
		// An object of another type counts as none: a new gckvg is created later and stored back
		// into uygil.
		cqjni.xyhnj = uygil as gckvg;
		if (cqjni.xyhnl == null || cqjni.xyhnl.Length < 1)
		{
			if (cqjni.xyhnj != null)
			{
				cqjni.xyhnj.Dispose();
			}
			uygil = null;
			return;
		}
		// The fast path runs when uygir forces it, or when xqelw is bxife, xqelg is ruijm and no
		// uygio array is given.
		if (uygir || (cqjni.xyhnk.xqelw == qxdfd.bxife && cqjni.xyhnk.xqelg == gckwx.ruijm && uygio == null))
		{
			int num = cqjni.xyhnl.Length;
			// A new object replaces uygil only when none existed. An existing one gets a new
			// vertex array only when its array is missing or has a different length; otherwise
			// vdvke rewrites it in place.
			if (cqjni.xyhnj == null)
			{
				cqjni.xyhnj = new gckvg(this);
				cqjni.xyhnj.pnuno = new gcksw[num];
				uygil = cqjni.xyhnj;
			}
			else if (cqjni.xyhnj.pnuno == null || cqjni.xyhnj.pnuno.Length != num)
			{
				cqjni.xyhnj.pnuno = new gcksw[num];
			}
			cqjni.xyhnj.pnuof = PrimitiveTopology.PointList;
			cqjni.xyhnj.pnuog = num;
			Parallel.For(0, num, gckrs.airgy, cqjni.vdvke);
			// xqelj and xqelk are cut to int before they are stored.
			cqjni.xyhnj.pnumx = (int)cqjni.xyhnk.xqelj;
			cqjni.xyhnj.pnumy = (int)cqjni.xyhnk.xqelk;
			cqjni.xyhnj.pnunu = true;
			cqjni.xyhnj.pnuoj = 16;
			cqjni.xyhnj.pnuni = gckvg.cuhen.bxifd;
			cqjni.xyhnj.ihvpy = true;
			return;
		}
		gcksy uygij = null;
		if (cqjni.xyhnk.xqelw == qxdfd.bxife)
		{
			uygij = new gckvg(this);
			// weldu may leave uygij null. For ruijt, xqelg on xyhnk is switched to ruijm and the
			// build is tried once more; if that also fails, uygil is set to null and the method
			// returns.
			weldu(ref uygij, 0, 0, cqjni.xyhnk);
			if (uygij == null)
			{
				if (cqjni.xyhnk.xqelg == gckwx.ruijt)
				{
					cqjni.xyhnk.xqelg = gckwx.ruijm;
					weldu(ref uygij, 0, 0, cqjni.xyhnk);
				}
				if (uygij == null)
				{
					uygil = null;
					return;
				}
			}
		}
		else
		{
			octlg(ref cqjni.xyhnk, ref uygij);
		}
		if (cqjni.xyhnj == null)
		{
			cqjni.xyhnj = new gckvg(this);
			uygil = cqjni.xyhnj;
		}
		cqjni.xyhnj.pnumw = cqjni.xyhni;
		cqjni.xyhnj.pnumt = uygio;
		cqjni.xyhnj.pnumu = cqjni.xyhnl;
		cqjni.xyhnj.pnumv = uygip;
		// The template's fields are assigned to the target directly; only pnumd goes through wpaoa
		// and a cast.
		gckvg gckvg = uygij as gckvg;
		cqjni.xyhnj.pnuns = gckvg.pnuns;
		cqjni.xyhnj.pnunx = gckvg.pnunx;
		cqjni.xyhnj.pnunv = gckvg.pnunv;
		cqjni.xyhnj.pnuoh = gckvg.pnuoh;
		cqjni.xyhnj.pnuof = gckvg.pnuof;
		cqjni.xyhnj.pnunk = gckvg.pnunk;
		cqjni.xyhnj.pnunl = gckvg.pnunl;
		cqjni.xyhnj.pnunm = gckvg.pnunm;
		cqjni.xyhnj.pnunn = gckvg.pnunn;
		cqjni.xyhnj.pnuno = gckvg.pnuno;
		cqjni.xyhnj.pnunp = gckvg.pnunp;
		cqjni.xyhnj.pnunq = gckvg.pnunq;
		cqjni.xyhnj.pnunr = gckvg.pnunr;
		cqjni.xyhnj.pnuog = gckvg.pnuog;
		cqjni.xyhnj.pnume = gckvg.pnume;
		if (gckvg.pnumd != null)
		{
			cqjni.xyhnj.pnumd = (gckvs)(object)gckvg.pnumd.wpaoa();
		}
		cqjni.xyhnj.pnuoj = gckvg.pnuoj;
		// pnuoi counts the positions, while pnuog keeps the template's vertex count.
		cqjni.xyhnj.pnuoi = cqjni.xyhnl.Length;
		cqjni.xyhnj.pnuok = 12;
		cqjni.xyhnj.pnuni = gckvg.pnuni;
		cqjni.xyhnj.ihvpz = true;
		cqjni.xyhnj.ihvqa = true;
		cqjni.xyhnj.ihvpy = true;
		cqjni.xyhnj.pnunu = false;
		// Whichever of pnunm or pnunk is present (pnunm first) is rewritten as gckso entries with
		// Y negated and Z 0. The source array is then cleared and crpms is called. For example,
		// vgohx 3 and vgohy 2 become snybp (3, -2, 0).
		if (cqjni.xyhnj.pnunm != null)
		{
			cqjni.xyhnj.pnunl = new gckso[cqjni.xyhnj.pnunm.Length];
			for (int i = 0; i < cqjni.xyhnj.pnunm.Length; i++)
			{
				cqjni.xyhnj.pnunl[i].snybp.X = cqjni.xyhnj.pnunm[i].vgohx;
				cqjni.xyhnj.pnunl[i].snybp.Y = -cqjni.xyhnj.pnunm[i].vgohy;
				cqjni.xyhnj.pnunl[i].snybp.Z = 0f;
				cqjni.xyhnj.pnunl[i].snybr = cqjni.xyhnj.pnunm[i].vgohz;
				cqjni.xyhnj.pnunl[i].snybs.X = 0f;
				cqjni.xyhnj.pnunl[i].snybs.Y = 0f;
			}
			cqjni.xyhnj.pnunm = null;
			cqjni.xyhnj.crpms();
		}
		else if (cqjni.xyhnj.pnunk != null)
		{
			cqjni.xyhnj.pnunl = new gckso[cqjni.xyhnj.pnunk.Length];
			for (int j = 0; j < cqjni.xyhnj.pnunk.Length; j++)
			{
				// pnunk entries also supply snybs from rklvk, which the pnunm branch leaves at 0.
				cqjni.xyhnj.pnunl[j].snybp.X = cqjni.xyhnj.pnunk[j].rklvh;
				cqjni.xyhnj.pnunl[j].snybp.Y = -cqjni.xyhnj.pnunk[j].rklvi;
				cqjni.xyhnj.pnunl[j].snybp.Z = 0f;
				cqjni.xyhnj.pnunl[j].snybr = cqjni.xyhnj.pnunk[j].rklvj;
				cqjni.xyhnj.pnunl[j].snybs.X = cqjni.xyhnj.pnunk[j].rklvk.X;
				cqjni.xyhnj.pnunl[j].snybs.Y = cqjni.xyhnj.pnunk[j].rklvk.Y;
			}
			cqjni.xyhnj.pnunk = null;
			cqjni.xyhnj.crpms();
		}
		// For bxife, pnumx and pnumy are 1 and pnumz is 0.
		if (cqjni.xyhnk.xqelw == qxdfd.bxife)
		{
			cqjni.xyhnj.pnumx = 1f;
			cqjni.xyhnj.pnumy = 1f;
			cqjni.xyhnj.pnumz = 0f;
		}
		else
		{
			// Otherwise the three values come from the depth, width and height of xqely. wekzt
			// applies xqell as a color unless tagwo is already set, and the template is disposed
			// once the copy is done.
			cqjni.xyhnj.pnumz = cqjni.xyhnk.xqely.Depth;
			cqjni.xyhnj.pnumx = cqjni.xyhnk.xqely.Width;
			cqjni.xyhnj.pnumy = cqjni.xyhnk.xqely.Height;
			if (!cqjni.xyhnj.tagwo)
			{
				wekzt(cqjni.xyhnj, ColorRD.FromArgb(cqjni.xyhnk.xqell));
			}
		}
		(uygij as gckvg).Dispose();
	}
}
