/*
 * Hit-tests mesh geometry for the renderer in three ways: which triangle's X/Y footprint holds a
 * 2D point, the shortest distance from the field rbicv to transformed ray hits along a chain of
 * nodes, and the distance to the nearest ray hit on one geometry's triangles that faces a given
 * direction. Every routine reads triangles either through a uint or ushort index array or as
 * consecutive vertex triples, choosing among vertex arrays in a fixed order. The exact
 * per-triangle work is handed to the helpers rbidy, rbifg and rbetv, and these methods only gather
 * their results, keeping the first or nearest hit.
 */
using ElvaRo.RenderingEngine;
using SharpDX;
using System;

internal partial class tavsu : RenderingEngineBase
{
	/// <summary>
	/// Finds the first triangle of the mesh whose X/Y footprint contains the point (avwyi, avwyj),
	/// as decided by rbidy with avwyk passed through unchanged. On success avwyl gets the
	/// triangle's ordinal and true is returned; otherwise avwyl stays -1 and false is returned.
	/// Only Z=0 copies of the vertices are tested, so any depth in the vertex data is ignored.
	/// </summary>
	public override bool rbrcz(tawbn avwyh, float avwyi, float avwyj, float avwyk, out int avwyl)
	{
		// -1 is the no-hit value left in place on every false return.
		avwyl = -1;
		// A NaN X would make every comparison below false, so no bounding-box rejection could
		// fire; the call is refused up front instead. avwyj gets no such check.
		if (float.IsNaN(avwyi))
		{
			return false;
		}

		// The as cast turns null or any other geometry type into null, which gives false rather
		// than an exception.
		tavsr mesh = (object)avwyh as tavsr;
		if (mesh == null)
		{
			return false;
		}

		// The Z components are set to zero once and the loops only overwrite X and Y, so all four
		// points stay in the Z=0 plane.
		Vector3 first;
		first.Z = 0f;
		Vector3 second;
		second.Z = 0f;
		Vector3 third;
		third.Z = 0f;
		Vector3 point;
		point.X = avwyi;
		point.Y = avwyj;
		point.Z = 0f;
		// Only the primitive kinds rbelq and rbelt are tested; any other value falls through to
		// the final false.
		switch (mesh.rbekj)
		{
			case tavvy.rbelq:
				// The vertex arrays rbekl, rbelf and rbelg are tried in that order, and only the
				// first that is non-null with at least three entries is searched, even if it
				// yields no hit. Within it the uint index array rbekc wins over the ushort array
				// rbekb, and with neither the vertices are read as consecutive triples.
				if (mesh.rbekl != null && mesh.rbekl.Length >= 3)
				{
					if (mesh.rbekc != null)
					{
						uint[] indices = mesh.rbekc;
						tavsz[] vertices = mesh.rbekl;
						int count = indices.Length;
						// Each step of 3 reads one triangle; i + 1 and i + 2 are read without a
						// bound check, so the index list must hold a multiple of three entries.
						for (int i = 0; i < count; i += 3)
						{
							// These four tests reject the triangle when the point lies strictly on
							// one side of all three vertices on X or on Y. Example: vertex X
							// values 1, 2 and 3 with avwyi = 0.5 are all greater, so the triangle
							// is skipped without calling rbidy; a point exactly on a vertex's X
							// passes because the comparisons are strict.
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							// Only triangles whose bounding box holds the point reach this exact
							// test.
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							// The first passing triangle wins; later triangles are not examined
							// even if they also contain the point.
							if (rbidy(first, second, third, point, avwyk))
							{
								// i counts index entries, not triangles, so i = 6 reports triangle
								// 2.
								avwyl = i / 3;
								return true;
							}
						}
					}
					else if (mesh.rbekb != null)
					{
						// Same test through 16-bit indices, used only when rbekc is null.
						ushort[] indices = mesh.rbekb;
						tavsz[] vertices = mesh.rbekl;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else
					{
						// Without indices the vertex array itself is the triangle list, so
						// vertices i, i + 1 and i + 2 form triangle i / 3.
						tavsz[] vertices = mesh.rbekl;
						int count = mesh.rbekl.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[i].rbejo && avwyi < vertices[i + 1].rbejo && avwyi < vertices[i + 2].rbejo)
							{
								continue;
							}
							if (vertices[i].rbejo < avwyi && vertices[i + 1].rbejo < avwyi && vertices[i + 2].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[i].rbejp && avwyj < vertices[i + 1].rbejp && avwyj < vertices[i + 2].rbejp)
							{
								continue;
							}
							if (vertices[i].rbejp < avwyj && vertices[i + 1].rbejp < avwyj && vertices[i + 2].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[i].rbejo;
							first.Y = vertices[i].rbejp;
							second.X = vertices[i + 1].rbejo;
							second.Y = vertices[i + 1].rbejp;
							third.X = vertices[i + 2].rbejo;
							third.Y = vertices[i + 2].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
				}
				else if (mesh.rbelf != null && mesh.rbelf.Length >= 3)
				{
					// Reached only when rbekl is missing or too short; the same test runs on this
					// vertex type.
					tavsw[] vertices = mesh.rbelf;
					if (mesh.rbekc != null)
					{
						uint[] indices = mesh.rbekc;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else if (mesh.rbekb != null)
					{
						ushort[] indices = mesh.rbekb;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else
					{
						int count = vertices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[i].rbejo && avwyi < vertices[i + 1].rbejo && avwyi < vertices[i + 2].rbejo)
							{
								continue;
							}
							if (vertices[i].rbejo < avwyi && vertices[i + 1].rbejo < avwyi && vertices[i + 2].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[i].rbejp && avwyj < vertices[i + 1].rbejp && avwyj < vertices[i + 2].rbejp)
							{
								continue;
							}
							if (vertices[i].rbejp < avwyj && vertices[i + 1].rbejp < avwyj && vertices[i + 2].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[i].rbejo;
							first.Y = vertices[i].rbejp;
							second.X = vertices[i + 1].rbejo;
							second.Y = vertices[i + 1].rbejp;
							third.X = vertices[i + 2].rbejo;
							third.Y = vertices[i + 2].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
				}
				else if (mesh.rbelg != null && mesh.rbelg.Length >= 3)
				{
					// Third fallback array, checked only when both earlier arrays were unusable.
					tavsx[] vertices = mesh.rbelg;
					if (mesh.rbekc != null)
					{
						uint[] indices = mesh.rbekc;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else if (mesh.rbekb != null)
					{
						ushort[] indices = mesh.rbekb;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else
					{
						int count = vertices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[i].rbejo && avwyi < vertices[i + 1].rbejo && avwyi < vertices[i + 2].rbejo)
							{
								continue;
							}
							if (vertices[i].rbejo < avwyi && vertices[i + 1].rbejo < avwyi && vertices[i + 2].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[i].rbejp && avwyj < vertices[i + 1].rbejp && avwyj < vertices[i + 2].rbejp)
							{
								continue;
							}
							if (vertices[i].rbejp < avwyj && vertices[i + 1].rbejp < avwyj && vertices[i + 2].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[i].rbejo;
							first.Y = vertices[i].rbejp;
							second.X = vertices[i + 1].rbejo;
							second.Y = vertices[i + 1].rbejp;
							third.X = vertices[i + 2].rbejo;
							third.Y = vertices[i + 2].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
				}
				// Reached when no array qualified or no triangle matched.
				break;
			case tavvy.rbelt:
				// For kind rbelt only rbelk is consulted, with the same index priority of rbekc
				// before rbekb.
				if (mesh.rbelk != null && mesh.rbelk.Length >= 3)
				{
					tavtq[] vertices = mesh.rbelk;
					if (mesh.rbekc != null)
					{
						uint[] indices = mesh.rbekc;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else if (mesh.rbekb != null)
					{
						ushort[] indices = mesh.rbekb;
						int count = indices.Length;
						for (int i = 0; i < count; i += 3)
						{
							if (avwyi < vertices[indices[i]].rbejo && avwyi < vertices[indices[i + 1]].rbejo && avwyi < vertices[indices[i + 2]].rbejo)
							{
								continue;
							}
							if (vertices[indices[i]].rbejo < avwyi && vertices[indices[i + 1]].rbejo < avwyi && vertices[indices[i + 2]].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < vertices[indices[i]].rbejp && avwyj < vertices[indices[i + 1]].rbejp && avwyj < vertices[indices[i + 2]].rbejp)
							{
								continue;
							}
							if (vertices[indices[i]].rbejp < avwyj && vertices[indices[i + 1]].rbejp < avwyj && vertices[indices[i + 2]].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[indices[i]].rbejo;
							first.Y = vertices[indices[i]].rbejp;
							second.X = vertices[indices[i + 1]].rbejo;
							second.Y = vertices[indices[i + 1]].rbejp;
							third.X = vertices[indices[i + 2]].rbejo;
							third.Y = vertices[indices[i + 2]].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
					else
					{
						int count = vertices.Length;
						for (int i = 0; i < count; i += 3)
						{
							// mesh.rbelk is the same array as vertices here, so these reads match
							// the ones below.
							if (avwyi < mesh.rbelk[i].rbejo && avwyi < mesh.rbelk[i + 1].rbejo && avwyi < mesh.rbelk[i + 2].rbejo)
							{
								continue;
							}
							if (mesh.rbelk[i].rbejo < avwyi && mesh.rbelk[i + 1].rbejo < avwyi && mesh.rbelk[i + 2].rbejo < avwyi)
							{
								continue;
							}
							if (avwyj < mesh.rbelk[i].rbejp && avwyj < mesh.rbelk[i + 1].rbejp && avwyj < mesh.rbelk[i + 2].rbejp)
							{
								continue;
							}
							if (mesh.rbelk[i].rbejp < avwyj && mesh.rbelk[i + 1].rbejp < avwyj && mesh.rbelk[i + 2].rbejp < avwyj)
							{
								continue;
							}
							first.X = vertices[i].rbejo;
							first.Y = vertices[i].rbejp;
							second.X = vertices[i + 1].rbejo;
							second.Y = vertices[i + 1].rbejp;
							third.X = vertices[i + 2].rbejo;
							third.Y = vertices[i + 2].rbejp;
							if (rbidy(first, second, third, point, avwyk))
							{
								avwyl = i / 3;
								return true;
							}
						}
					}
				}
				break;
		}

		// No qualifying triangle was found, and avwyl still holds -1.
		return false;
	}

	public override bool rbhpe(tawcc avwyh, float avwyi, float avwyj, Ray avwyk, Vector3[] avwyl, Vector3[] avwym, out float avwyn, bool avwyo)
	{
		avwyn = 0f;
		return false;
	}

	/// <summary>
	/// Walks the chain of nodes linked through rbibk from avwyh and ray-tests each triangle-list
	/// geometry with rbifg. avwyl is set to the smallest distance from the field rbicv to any
	/// node's nearest hit, after that hit is mapped through the matrix field rbemh. Returns true
	/// only if some node produced such a distance. avwym is passed by ref into rbifg, so its final
	/// value comes from that helper.
	/// </summary>
	public override bool rbrda(tawbs avwyh, float avwyi, float avwyj, Ray avwyk, out float avwyl, out tawbs avwym)
	{
		// MaxValue doubles as the no-hit marker, which the final comparison relies on.
		avwyl = float.MaxValue;
		avwym = null;
		// Only the head's geometry is checked here: a null head geometry ends the call, while null
		// geometry on later nodes is skipped. The cast throws if rbgjc holds some other non-null
		// type.
		tavsq geometry = (tavsq)(object)avwyh.rbgjc;
		if (geometry == null)
		{
			return false;
		}

		tawbs node = avwyh;
		// Running count of vertices in the nodes already passed, added to each local index so
		// rbifg gets an index unique across the chain. Example: if the first node has 6 vertices,
		// local index 3 in the second node is passed as 9.
		uint vertexOffset = 0u;
		while (node != null)
		{
			geometry = (tavsq)(object)node.rbgjc;
			if (geometry == null)
			{
				node = node.rbibk;
				continue;
			}

			// The count comes from rbeki when it is positive, else from the length of the first
			// non-null array among rbekn, rbekk and rbekl, and stays 0 if none exists.
			int count = 0;
			if (0 < geometry.rbeki)
			{
				count = geometry.rbeki;
			}
			else if (geometry.rbekn != null)
			{
				count = geometry.rbekn.Length;
			}
			else if (geometry.rbekk != null)
			{
				count = geometry.rbekk.Length;
			}
			else if (geometry.rbekl != null)
			{
				count = geometry.rbekl.Length;
			}

			// Geometry of a kind other than rbelq or rbelt is not hit-tested but still adds its
			// count, keeping later offsets aligned.
			if (geometry.rbekj != tavvy.rbelq && geometry.rbekj != tavvy.rbelt)
			{
				vertexOffset += (uint)count;
				node = node.rbibk;
				continue;
			}

			Vector3 p0;
			Vector3 p1;
			Vector3 p2;
			Vector3 nearestPoint = default(Vector3);
			// distance is not reset between triangles, so each rbifg call on this node receives
			// the value left by the previous one.
			float distance = float.MaxValue;
			float nearestDistance = float.MaxValue;
			// count - 2 is a signed int compared against the uint index, so with count below 3 the
			// bound is 0 or negative and the loop body never runs.
			for (uint index = 0u; index < count - 2; index += 3)
			{
				uint i0 = index;
				uint i1 = index + 1;
				uint i2 = index + 2;
				// Here the ushort array rbekb is preferred over the uint array rbekc, the reverse
				// of rbrcz; with neither, index, index + 1 and index + 2 address vertices
				// directly.
				if (geometry.rbekb != null)
				{
					i0 = geometry.rbekb[index];
					i1 = geometry.rbekb[index + 1];
					i2 = geometry.rbekb[index + 2];
				}
				else if (geometry.rbekc != null)
				{
					i0 = geometry.rbekc[index];
					i1 = geometry.rbekc[index + 1];
					i2 = geometry.rbekc[index + 2];
				}

				// Positions come from the first non-null array among rbekn, rbekk and rbekl, the
				// same order used for count; with none, a degenerate triangle at the origin is
				// passed.
				if (geometry.rbekn != null)
				{
					p0 = geometry.rbekn[i0].rbejm;
					p1 = geometry.rbekn[i1].rbejm;
					p2 = geometry.rbekn[i2].rbejm;
				}
				else if (geometry.rbekk != null)
				{
					p0 = geometry.rbekk[i0].rbejm;
					p1 = geometry.rbekk[i1].rbejm;
					p2 = geometry.rbekk[i2].rbejm;
				}
				else if (geometry.rbekl != null)
				{
					p0 = geometry.rbekl[i0].rbejm;
					p1 = geometry.rbekl[i1].rbejm;
					p2 = geometry.rbekl[i2].rbejm;
				}
				else
				{
					p0 = (p1 = (p2 = default(Vector3)));
				}

				// rbifg receives the head node avwyh and the chain-wide index of the triangle's
				// first vertex; the returned point is kept only when distance has dropped below
				// the best so far on this node.
				Vector3 hit = rbifg(avwyh, ref avwyk, ref distance, ref avwym, vertexOffset + i0, ref p0, ref p1, ref p2);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestPoint = hit;
				}
			}

			// Only nodes where some triangle lowered the distance are measured.
			if (nearestDistance < float.MaxValue)
			{
				Vector3 transformed = default(Vector3);
				// The nearest hit is mapped through rbemh before the Euclidean distance to rbicv
				// is taken, so avwyl is measured in the frame that matrix maps to.
				Vector3.TransformCoordinate(ref nearestPoint, ref rbemh, out transformed);
				// A transformed point lying exactly at the origin is skipped and leaves avwyl
				// unchanged.
				if (transformed.X != 0f || transformed.Y != 0f || transformed.Z != 0f)
				{
					// Each node with a kept hit updates avwyl only when closer, so the closest
					// such node in the chain decides the reported distance.
					avwyl = Math.Min(avwyl, (float)Math.Sqrt(Math.Pow(transformed.X - rbicv.X, 2.0) + Math.Pow(transformed.Y - rbicv.Y, 2.0) + Math.Pow(transformed.Z - rbicv.Z, 2.0)));
				}
			}

			// Added after the hit test so this node's own triangles used the offset of the nodes
			// before it.
			vertexOffset += (uint)count;
			node = node.rbibk;
		}

		// True when at least one node contributed a distance.
		return avwyl < float.MaxValue;
	}

	/// <summary>
	/// Casts ray avwyk at the triangles of geometry avwyj and returns the distance from the ray
	/// origin to the nearest hit. With no hit, or if avwyj is not a tavsq, it returns
	/// float.MaxValue with avwym at default and avwyn at -1. For each new nearest hit, rbetv fills
	/// avwym and avwyn from the ray, the triangle and avwyl. When avwyh is true the ray origin is
	/// first shifted by -avwyi.
	/// </summary>
	public override float rbhpd(bool avwyh, Vector3 avwyi, tawbn avwyj, ref Ray avwyk, Vector3 avwyl, out Vector3 avwym, out float avwyn)
	{
		float nearest = float.MaxValue;
		float distance = -1f;
		avwyn = -1f;
		avwym = default(Vector3);
		Vector3 hit;
		// The as cast gives null for other types, which leads straight to the MaxValue return.
		tavsq geometry = (object)avwyj as tavsq;
		if (geometry != null)
		{
			int count = 0;
			Vector3 normal;
			// Index source order is uint rbekc, then ushort rbekb, then unindexed rbekk triples,
			// the last only for kind rbelq; vertex data is read from rbekk in every case.
			if (geometry.rbekc != null)
			{
				count = geometry.rbekc.Length;
				for (int i = 0; i < count; i += 3)
				{
					// The first vertex's normal rbejn stands for the whole triangle.
					normal = geometry.rbekk[geometry.rbekc[i]].rbejn;
					// Triangles whose normal points against avwyl give a negative dot product and
					// are skipped, while a zero product still counts. Example: avwyl (0,0,1)
					// against normal (0,0,-1) gives -1, so the triangle is ignored.
					if (avwyl.X * normal.X + avwyl.Y * normal.Y + avwyl.Z * normal.Z < 0f)
					{
						continue;
					}

					if (avwyh)
					{
						// Translating by -avwyi moves the ray origin into a frame centred on avwyi
						// while keeping its direction. Example: avwyi (10,0,0) and origin (12,1,0)
						// give local origin (2,1,0). The matrix does not depend on the triangle.
						Matrix translation = Matrix.Translation(new Vector3(0f - avwyi.X, 0f - avwyi.Y, 0f - avwyi.Z));
						Vector3.TransformCoordinate(ref avwyk.Position, ref translation, out var origin);
						Ray localRay = new Ray(origin, avwyk.Direction);
						// SharpDX's Ray.Intersects overload for three vertices returns the hit
						// point in the ray's frame.
						if (localRay.Intersects(ref geometry.rbekk[geometry.rbekc[i]].rbejm, ref geometry.rbekk[geometry.rbekc[i + 1]].rbejm, ref geometry.rbekk[geometry.rbekc[i + 2]].rbejm, out hit))
						{
							// The distance is taken from the shifted ray origin, since the hit
							// point came from the shifted ray, so both are in the same frame.
							distance = Vector3.Distance(localRay.Position, hit);
							// Only strictly closer hits replace the earlier one, so among equal
							// distances the first found is kept.
							if (distance < nearest)
							{
								// The vertices are copied to locals because rbetv takes them by
								// ref, so nothing it writes reaches the mesh array.
								Vector3 p0 = geometry.rbekk[geometry.rbekc[i]].rbejm;
								Vector3 p1 = geometry.rbekk[geometry.rbekc[i + 1]].rbejm;
								Vector3 p2 = geometry.rbekk[geometry.rbekc[i + 2]].rbejm;
								// rbetv gets the shifted ray, so whatever it derives from the ray
								// uses the shifted origin.
								rbetv(ref localRay, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
								nearest = distance;
							}
						}
					}
					else if (avwyk.Intersects(ref geometry.rbekk[geometry.rbekc[i]].rbejm, ref geometry.rbekk[geometry.rbekc[i + 1]].rbejm, ref geometry.rbekk[geometry.rbekc[i + 2]].rbejm, out hit))
					{
						// Without the shift, distance is measured from the caller's ray origin.
						distance = Vector3.Distance(avwyk.Position, hit);
						if (distance < nearest)
						{
							Vector3 p0 = geometry.rbekk[geometry.rbekc[i]].rbejm;
							Vector3 p1 = geometry.rbekk[geometry.rbekc[i + 1]].rbejm;
							Vector3 p2 = geometry.rbekk[geometry.rbekc[i + 2]].rbejm;
							rbetv(ref avwyk, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
							nearest = distance;
						}
					}
				}
			}
			else if (geometry.rbekb != null)
			{
				// Same loop over 16-bit indices, reached only when rbekc is null.
				count = geometry.rbekb.Length;
				for (int j = 0; j < count; j += 3)
				{
					normal = geometry.rbekk[geometry.rbekb[j]].rbejn;
					if (avwyl.X * normal.X + avwyl.Y * normal.Y + avwyl.Z * normal.Z < 0f)
					{
						continue;
					}

					if (avwyh)
					{
						Matrix translation = Matrix.Translation(new Vector3(0f - avwyi.X, 0f - avwyi.Y, 0f - avwyi.Z));
						Vector3.TransformCoordinate(ref avwyk.Position, ref translation, out var origin);
						Ray localRay = new Ray(origin, avwyk.Direction);
						if (localRay.Intersects(ref geometry.rbekk[geometry.rbekb[j]].rbejm, ref geometry.rbekk[geometry.rbekb[j + 1]].rbejm, ref geometry.rbekk[geometry.rbekb[j + 2]].rbejm, out hit))
						{
							distance = Vector3.Distance(localRay.Position, hit);
							if (distance < nearest)
							{
								Vector3 p0 = geometry.rbekk[geometry.rbekb[j]].rbejm;
								Vector3 p1 = geometry.rbekk[geometry.rbekb[j + 1]].rbejm;
								Vector3 p2 = geometry.rbekk[geometry.rbekb[j + 2]].rbejm;
								rbetv(ref localRay, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
								nearest = distance;
							}
						}
					}
					else if (avwyk.Intersects(ref geometry.rbekk[geometry.rbekb[j]].rbejm, ref geometry.rbekk[geometry.rbekb[j + 1]].rbejm, ref geometry.rbekk[geometry.rbekb[j + 2]].rbejm, out hit))
					{
						distance = Vector3.Distance(avwyk.Position, hit);
						if (distance < nearest)
						{
							Vector3 p0 = geometry.rbekk[geometry.rbekb[j]].rbejm;
							Vector3 p1 = geometry.rbekk[geometry.rbekb[j + 1]].rbejm;
							Vector3 p2 = geometry.rbekk[geometry.rbekb[j + 2]].rbejm;
							rbetv(ref avwyk, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
							nearest = distance;
						}
					}
				}
			}
			else if (geometry.rbekk != null && geometry.rbekj == tavvy.rbelq)
			{
				// Unindexed case: consecutive triples of rbekk form the triangles; unindexed
				// geometry of kind rbelt is not tested here.
				count = geometry.rbekk.Length;
				for (int k = 0; k < count; k += 3)
				{
					normal = geometry.rbekk[k].rbejn;
					if (avwyl.X * normal.X + avwyl.Y * normal.Y + avwyl.Z * normal.Z < 0f)
					{
						continue;
					}

					if (avwyh)
					{
						Matrix translation = Matrix.Translation(new Vector3(0f - avwyi.X, 0f - avwyi.Y, 0f - avwyi.Z));
						Vector3.TransformCoordinate(ref avwyk.Position, ref translation, out var origin);
						Ray localRay = new Ray(origin, avwyk.Direction);
						if (localRay.Intersects(ref geometry.rbekk[k].rbejm, ref geometry.rbekk[k + 1].rbejm, ref geometry.rbekk[k + 2].rbejm, out hit))
						{
							distance = Vector3.Distance(localRay.Position, hit);
							if (distance < nearest)
							{
								Vector3 p0 = geometry.rbekk[k].rbejm;
								Vector3 p1 = geometry.rbekk[k + 1].rbejm;
								Vector3 p2 = geometry.rbekk[k + 2].rbejm;
								rbetv(ref localRay, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
								nearest = distance;
							}
						}
					}
					else if (avwyk.Intersects(ref geometry.rbekk[k].rbejm, ref geometry.rbekk[k + 1].rbejm, ref geometry.rbekk[k + 2].rbejm, out hit))
					{
						distance = Vector3.Distance(avwyk.Position, hit);
						if (distance < nearest)
						{
							Vector3 p0 = geometry.rbekk[k].rbejm;
							Vector3 p1 = geometry.rbekk[k + 1].rbejm;
							Vector3 p2 = geometry.rbekk[k + 2].rbejm;
							rbetv(ref avwyk, ref p0, ref p1, ref p2, ref avwyl, out avwym, out avwyn);
							nearest = distance;
						}
					}
				}
			}
		}

		// float.MaxValue means no triangle was hit; otherwise this is the nearest distance,
		// measured in the frame of whichever ray was used.
		return nearest;
	}
}
