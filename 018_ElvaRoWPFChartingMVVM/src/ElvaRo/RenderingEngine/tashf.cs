/*
 * Builds and uploads the shader constant buffers and draws chart primitives through a SharpDX
 * Direct3D 11 device context: filled and outlined geometry lists, markers, line strips, a filled
 * rectangle and a rotated bordered box. The transform buffer (slot 0) and the per-draw settings
 * buffer (slot 1) are created on first use or after disposal. The settings buffer is re-uploaded
 * only when a value changes. Drawing methods hold a lock on the shared context while they set up
 * buffers and pipeline state. They compare cached fields for input layout, topology and shaders
 * before setting them, so repeated draws skip redundant state changes.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine
{
	internal partial class tashf : RenderingEngineBase, tasjm
	{
		#region <=== Structure definitions ===>

		/// <summary>
		/// Fills a tasek struct from the current matrices and back-buffer size and uploads it to
		/// the slot-0 constant buffer, creating that buffer first if it is missing or disposed. It
		/// then binds the buffer to the vertex and pixel stages, and to the geometry stage when
		/// either geometry shader field is set.
		/// </summary>
		private void amung()
		{
			if (amudh == null || amudh.IsDisposed)
			{
				amunj();
			}

			// amswc holds the reciprocal of the back-buffer size; an 800 x 600 target gives
			// (0.00125, 0.001667).
			tasek transforms = new tasek();
			transforms.amsvy = amwra;
			transforms.amswa = amwrd;
			transforms.amsvz = amuig * amwra;
			transforms.amswc = new Vector2(1.0f / m_iBackBufferW, 1.0f / m_iBackBufferH);
			amucw.UpdateSubresource(ref transforms, amudh);
			amucw.VertexShader.SetConstantBuffer(0, amudh);
			amucw.PixelShader.SetConstantBuffer(0, amudh);
			if (amufj != null || amufk != null)
				amucw.GeometryShader.SetConstantBuffer(0, amudh);
		}
		public override bool ZoomRectEnabled { set => m_ZoomRectEnabled = value; }


		/// <summary>
		/// Updates the slot-1 settings buffer from the cached amujw copy. When no field differs,
		/// neither the upload nor the rebinding happens, and whatever buffer is already bound stays
		/// in place.
		/// </summary>
		private void amunh(float factor, PointFloat offset, bool withGeometryShader, int mode, float lineWidth = 1f, bool enabled = true)
		{
			if (amudn == null || amudn.IsDisposed)
			{
				amunk();
			}
			// Without a geometry shader the width is fixed at 1, so the stored half-width is
			// always 0.5.
			if (!withGeometryShader)
			{
				lineWidth = 1f;
			}
			// The stored value is half the line width; a width of 3 is compared and stored as 1.5.
			if (amujw.amutd != factor || amujw.amszk != lineWidth / 2 || amujw.amute != offset.X || amujw.amutf != offset.Y || amujw.amuti != (enabled ? 1 : 0) || amujw.amtzi != mode)
			{
				amujw.amutd = factor;
				amujw.amszk = lineWidth / 2;
				amujw.amute = offset.X;
				amujw.amutf = offset.Y;
				amujw.amuti = (enabled ? 1 : 0);
				amujw.amtzi = mode;
				// The geometry stage is bound only when requested, so callers that don't use a
				// geometry shader leave that slot untouched.
				amucw.UpdateSubresource(ref amujw, amudn);
				amucw.PixelShader.SetConstantBuffer(1, amudn);
				amucw.VertexShader.SetConstantBuffer(1, amudn);
				if (withGeometryShader)
					amucw.GeometryShader.SetConstantBuffer(1, amudn);
			}
		}

		/// <summary>
		/// Builds a circle outline for the geometry shader and writes it to a dynamic constant
		/// buffer at slot 12. It returns false without doing any work when the size matches the
		/// cached amujs and the buffer exists, and returns true after a rebuild.
		/// </summary>
		private bool amuni(float size, bool unitSize = false)
		{
			if (amujs == size && amudq != null)
				return false;
			amujs = size;
			float crossSize = size / 2;
			// The point count grows with the square root of twice the size and is capped at 32.
			// For example, size 8 gives sqrt(16) = 4, so 4 + 8 = 12 points; size 200 gives 4 + 40
			// = 44, which is capped to 32.
			int numPoints = 4 + 2 * (int)(Math.Sqrt(size + size));
			if (numPoints > 32)
				numPoints = 32;
			// With unitSize the radius is 1 whatever the size, but size is still what sets the
			// point count and the cache key.
			if (unitSize)
				crossSize = 1.0f;
			Vector2 p = new Vector2(1, 0);
			Matrix m = Matrix.Scaling(crossSize, crossSize, 0);
			Matrix rm = Matrix.Identity;
			Vector2[] points = new Vector2[numPoints];
			// Each point uses the rotation computed in the previous iteration, so point 0 is
			// (radius, 0) and point i sits at angle i * 2π / numPoints.
			for (int i = 0; i < numPoints; i++)
			{
				points[i] = p;
				points[i] = Vector2.TransformCoordinate(points[i], rm * m);
				rm = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / numPoints);
			}

			taset circleData = new taset();
			circleData.amsyt = points;
			circleData.amsyr = numPoints;
			circleData.amsys = new Vector3(1.0f, 2, 3);
			// The byte layout is a 4-byte count, a 12-byte Vector3, then 8 bytes per point. For 12
			// points that is 96 + 16 = 112. amuon takes the size by reference, and the value it
			// leaves decides the allocation.
			int bufferSize = 8 * numPoints + 4 + 12;
			amuon(ref bufferSize);
			// The buffer is reallocated only when the required size changes; otherwise its
			// contents are overwritten in place.
			if (amudq == null || amudq.Description.SizeInBytes != bufferSize)
			{
				RenderingEngineBase.amwoc(ref amudq);
				amudq = new Buffer(amudw, bufferSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, bufferSize);

			}

			DataStream stream;
			// WriteDiscard replaces the whole buffer contents. The write order (count, vector,
			// points) must match the layout used for the size above.
			lock (amucw)
			{
				amucw.MapSubresource(amudq, 0, MapMode.WriteDiscard, MapFlags.None, out stream);
				stream.Write(circleData.amsyr);
				stream.Write(circleData.amsys);
				stream.WriteRange(circleData.amsyt);
				amucw.UnmapSubresource(amudq, 0);
				if (amufj != null)
					amucw.GeometryShader.SetConstantBuffer(12, amudq);
			}
			stream.Dispose();
			return true;
		}
		/// <summary>
		/// Releases any previous slot-0 buffer through amwoc and allocates a default-usage constant
		/// buffer sized for tasek. The size is first passed through amuon.
		/// </summary>
		private void amunj()
		{
			int size = SharpDX.Utilities.SizeOf<tasek>();
			amuon(ref size);

			RenderingEngineBase.amwoc(ref amudh);
			amudh = new Buffer(amudw, size, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
		}

		/// <summary>
		/// Same allocation pattern as amunj, but sized from the marshalled size of hibqw for the
		/// slot-1 settings buffer.
		/// </summary>
		private void amunk()
		{
			int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(hibqw));
			amuon(ref size);
			RenderingEngineBase.amwoc(ref amudn);
			amudn = new Buffer(amudw, size, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
		}


		#endregion <=== Structure definitions ===>


		#region <=== Other methods ===>

		/// <summary>
		/// A tasol is drawn as both fill list and outline list, with both passes enabled, default
		/// fill and depth states and an empty color. Any other item goes straight to amwbf.
		/// </summary>
		public override void amwer(object item)
		{
			if (item is tasol)
			{
				angck(item as tasol, item as tasol, true, true, tashu.amtzx, tasht.amvdx, ColorRD.Empty);
				return;
			}
			amwbf(item);
		}

		/// <summary>
		/// Draws two linked lists of tasol items (walked through amwpt): first a fill pass, then a
		/// wireframe outline pass. Each pass sets its render states, draws, and then puts those
		/// states back.
		/// </summary>
		public override void angck(tasol fillFirst, tasol outlineFirst, bool drawFill, bool drawOutline, tashu fillState, tasht depthState, ColorRD color)
		{
			bool usingLineWrapper = false;

			//draw fill
			if (drawFill)
			{
				// Depth handling is switched on unless the depth state is amvdw. Sampler slot 0
				// uses amvee addressing on both U and V for the whole fill pass.
				amwcq(tashs.amvao, depthState != tasht.amvdw);
				amwcq(tashs.amvah, fillState);
				amwcq(tashs.amuzz, true);
				angaa(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, tashw.amvee);
				angaa(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, tashw.amvee);
				if (amuex)
					amunq();

				var lineWrappers = new List<tasol>();
				// Every item's amuxh is expected to be a tasgy. The cast result is dereferenced
				// without a null check.
				for (tasol item = fillFirst; item != null; item = item.amwpt)
				{
					var series = item.amuxh as tasgy;
					// A negative amszs marks a series whose value has not been assigned yet. It is
					// filled in once through amune when amwpj exists.
					if (item.amwpn.amwpj != null && series.amszs < 0)
						series.amszs = amune(item.amwpn.amwpj, 255);

					// Items with amwpu set are held back and drawn after all other fills, so they
					// end up on top of them.
					if (item.amwpu)
					{
						usingLineWrapper = true;
						lineWrappers.Add(item);
					}
					else
					{
						item.amwpn.amwph.amwvw = color;
						anbca(item.amwpn.amwph);
						angay(0, series.amszs);
						amwbf(item.amuxh);
					}
				}
				// The deferred items get the same color and slot-0 setup as the normal ones, just
				// later in the order.
				foreach (tasol item in lineWrappers)
				{
					item.amwpn.amwph.amwvw = color;
					anbca(item.amwpn.amwph);
					var series = item.amuxh as tasgy;
					angay(0, series.amszs);
					amwbf(item.amuxh);
				}
				// Resets the fill state, passes -1 to angay for slot 0, and turns the two flags
				// off, so later draws don't inherit the fill pass settings.
				amwcq(tashs.amvah, tashu.amtzx);
				angay(0, -1);
				amwcq(tashs.amvao, false);
				amwcq(tashs.amuzz, false);
				if (amuex)
					amunq();
			}


			//draw outline
			if (drawOutline)
			{
				// The outline pass draws the same kind of geometry with FillMode.Wireframe instead
				// of solid triangles.
				amwcq(tashs.amvao, false);
				amwcq(tashs.amuzz, true);
				amwcq(tashs.amvaa, SharpDX.Direct3D11.FillMode.Wireframe);
				// When the fill pass was skipped or used deferred items, the outline uses the
				// default fill state, and amuzz stays on only without deferred items. Otherwise it
				// reuses the caller's fill state.
				if (!drawFill || usingLineWrapper)
				{
					amwcq(tashs.amvah, tashu.amtzx);
					amwcq(tashs.amuzz, !usingLineWrapper);
				}
				else
					amwcq(tashs.amvah, fillState);
				if (amuex)
					amunq();
				tasol geo2 = outlineFirst;

				for (; geo2 != null; geo2 = geo2.amwpt)
				{
					geo2.amwpn.amwph.amwvw = color;
					anbca(geo2.amwpn.amwph);
					angay(0, (geo2.amuxh as tasgy).amszs);
					amwbf(geo2.amuxh);
				}
				// Restores solid fill mode so the wireframe setting does not leak into the next
				// draw.
				amwcq(tashs.amvaa, SharpDX.Direct3D11.FillMode.Solid);
				amwcq(tashs.amuzz, false);
				amwcq(tashs.amvao, false);
				if (amuex)
					amunq();
			}
		}

		/// <summary>
		/// Rebuilds the vertex data in geometry for one styled element at (x, y) and hands the
		/// result back through the ref parameter. It produces either a polyline (TriangleList of
		/// positions, stride 20) or a marker (position plus color, stride 12).
		/// </summary>
		public override void angca(ref tasog geometry, int x, int y, taskg style)
		{
			// A tasgy whose style sets amvqb is not rebuilt; it is only moved, with the style's
			// amvpu subtracted from the target point.
			if (geometry is tasgy && style.amvqb)
			{
				amtgr(geometry as tasgy, x - style.amvpu.X, y - style.amvpu.Y);
				return;
			}

			tasip drawMode = style.amvpg;
			int penColor = style.amvph;
			bool solidLine = style.amvpi;
			float markerX = style.amtld;
			float markerY = style.amvpj;
			int markerFillColor = style.amvpk;
			int markerLineColor = style.amvpl;
			int markerShape = style.amvpm;
			tasio markerPen = style.amvpn;
			tasil marker3DProps = style.amvpo;
			float lineThickness = style.amvpp;
			int lineEndCap = style.amvpq;
			float mitterLimit = style.amvpr;
			int dashPattern = style.amvps;
			float markerParam = style.amvpt;

			var penColor1 = amwre.amwoa(penColor) as tashk;

			if (drawMode == tasip.amvhx)
			{//polyline
				// A negative pen color means nothing is drawn. The existing geometry is released
				// through amwon and the ref becomes whatever that call leaves.
				if (penColor < 0)
				{
					tasog.amwon(ref geometry);
					return;
				}

				var positions = amtjg(new PointFloat(x, y), markerX, markerY, lineThickness, mitterLimit, dashPattern);

				// An existing polyline is disposed and then replaced with a new tasgy every time,
				// so the creation branch below always runs.
				var polyLine = geometry as tasgy;
				if (polyLine != null)
				{
					polyLine.Dispose(); polyLine = null;
				}
				if (polyLine == null)
				{
					polyLine = new tasgy(this);
					polyLine.amszs = penColor;
					amwre.amwnz(penColor, 1);
				}

				// Polyline geometry carries positions in amtyn, with amtyp cleared and a stride of
				// 20.
				polyLine.amtzh = PrimitiveTopology.TriangleList;
				polyLine.amtyn = positions;
				polyLine.amtyp = null;
				polyLine.amtzi = positions.Length;
				polyLine.amtzk = 20;
				polyLine.amtyl = tasgy.lnstc.amtyn;
				polyLine.anghq();
				geometry = polyLine;
			}
			else
			{
				tasfa[] verts44 = null;
				// The bounding box adds the line thickness on both sides; markerX 10 with
				// thickness 2 gives a width of 14.
				float boundingBoxW = markerX + 2 * lineThickness;
				float boundingBoxH = markerY + 2 * lineThickness;
				var pen = markerPen;
				var geometry2 = geometry as tasgy;
				// An existing geometry with a non-negative amszs has amwpz called on it before its
				// vertices are rebuilt.
				if (geometry2 is { } && 0 <= geometry2.amszs)
				{
					geometry2.amwpz();
				}


				switch (drawMode)
				{
					// With a positive thickness, the marker is a fill part plus an outline part
					// merged into one array.
					case tasip.amvfu when lineThickness > 0:
						Vector2[] circleOutline;
						var circleOutlineF = RenderingEngineBase.amtgh(new PointFloat(x, y), penColor1, solidLine, boundingBoxW, boundingBoxH, lineThickness, mitterLimit, out circleOutline, lineEndCap);
						// amtgi writes its fill into the first circleA = outline length * 3
						// entries of verts44. The outline triangles are copied after that index.
						var circleA = circleOutline.Length * 3;
						// The old vertex array is reused only when its length matches the new
						// total exactly; any other length allocates a new array.
						if (geometry2 is { } && geometry2.amtyp is { } && geometry2.amtyp.Length == circleA + circleOutlineF.Length)
						{ verts44 = geometry2.amtyp; }
						else
						{ verts44 = new tasfa[circleA + circleOutlineF.Length]; }
						RenderingEngineBase.amtgi(new PointFloat(x, y), (tasot)penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, circleOutline, ref verts44, markerFillColor, markerLineColor, pen);
						for (var i = 0; i < circleOutlineF.Length; i++)
						{
							verts44[circleA + i].amsyz = circleOutlineF[i].amsyz;
							verts44[circleA + i].amsza = circleOutlineF[i].amsza;
							verts44[circleA + i].amsyu = circleOutlineF[i].amsyu;
						}
						break;

					case tasip.amvfu:
						verts44 = amtgi(new PointFloat(x, y), penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, markerFillColor, markerLineColor, markerPen);
						break;

					// In this and the next thick-outline case, the fill vertices come first and
					// the outline vertices follow at offset outline3 or outline48.
					case tasip.amvhs when lineThickness > 0:
						Vector2[] outline;
						var outline1 = amtgb(new PointFloat(x, y), drawMode, penColor1, solidLine, boundingBoxW, boundingBoxH, lineThickness, mitterLimit, out outline, lineEndCap);
						var outline2 = amtgf(new PointFloat(x, y), drawMode, (tasot)penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, outline, markerFillColor, markerLineColor, pen, marker3DProps);
						var outline3 = outline2.Length;
						if (geometry2 is { } && geometry2.amtyp is { } && geometry2.amtyp.Length == outline3 + outline1.Length)
						{ verts44 = geometry2.amtyp; }
						else
						{ verts44 = new tasfa[outline3 + outline1.Length]; }
						for (var i = 0; i < outline3; i++)
						{
							verts44[i].amsyz = outline2[i].amsyz;
							verts44[i].amsza = outline2[i].amsza;
							verts44[i].amsyu = outline2[i].amsyu;
						}
						for (var i = 0; i < outline1.Length; i++)
						{
							verts44[outline3 + i].amsyz = outline1[i].amsyz;
							verts44[outline3 + i].amsza = outline1[i].amsza;
							verts44[outline3 + i].amsyu = outline1[i].amsyu;
						}
						break;

					case tasip.amvhs:
						verts44 = amtgc(new PointFloat(x, y), penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, markerFillColor, markerLineColor, markerPen, marker3DProps);
						break;

					case tasip.amvht when lineThickness > 0:
						Vector2[] outline44;
						var outline46 = amtgd(new PointFloat(x, y), drawMode, (tasot)penColor1, solidLine, boundingBoxW, boundingBoxH, lineThickness, mitterLimit, out outline44, lineEndCap);
						var outline47 = amtge(new PointFloat(x, y), drawMode, penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, outline44, markerFillColor, markerLineColor, pen, marker3DProps);
						var outline48 = outline47.Length;
						if (geometry2 is { } && geometry2.amtyp is { } && geometry2.amtyp.Length == outline48 + outline46.Length)
						{ verts44 = geometry2.amtyp; }
						else
						{ verts44 = new tasfa[outline48 + outline46.Length]; }
						for (var i = 0; i < outline48; i++)
						{
							verts44[i].amsyz = outline47[i].amsyz;
							verts44[i].amsza = outline47[i].amsza;
							verts44[i].amsyu = outline47[i].amsyu;
						}
						for (var i = 0; i < outline46.Length; i++)
						{
							verts44[outline48 + i].amsyz = outline46[i].amsyz;
							verts44[outline48 + i].amsza = outline46[i].amsza;
							verts44[outline48 + i].amsyu = outline46[i].amsyu;
						}
						break;

					case tasip.amvht:
						verts44 = amtgd(new PointFloat(x, y), drawMode, (tasot)penColor1, solidLine, markerX, markerY, lineThickness, mitterLimit, markerFillColor, markerLineColor, markerPen, marker3DProps);
						break;

					// Only the position and color fields (amsyz, amsza, amsyu) are copied from the
					// built array into verts44.
					case tasip.amvhv:
						var lineThick = RenderingEngineBase.amtgj(new PointFloat(x, y), markerX, markerY, mitterLimit, lineThickness, drawMode, markerPen, markerFillColor, markerLineColor, markerShape, lineEndCap, markerParam);
						var lineThick2 = lineThick.Length;
						if (geometry2 is { } && geometry2.amtyp is { } && geometry2.amtyp.Length == lineThick2)
						{ verts44 = geometry2.amtyp; }
						else
						{ verts44 = new tasfa[lineThick2]; }
						for (var i = 0; i < lineThick2; i++)
						{
							verts44[i].amsyz = lineThick[i].amsyz;
							verts44[i].amsza = lineThick[i].amsza;
							verts44[i].amsyu = lineThick[i].amsyu;
						}
						break;

					case tasip.amvhw:
						verts44 = amtgg(new PointFloat(x, y), drawMode, solidLine, markerX, markerY, lineThickness, lineEndCap, mitterLimit, markerFillColor, markerLineColor, markerPen);
						break;

						#region <=== 3D ===>

					// These two modes share the amwrx builder. The marker fill, line, shape and
					// end-cap values are cast to tasho for it.
					case tasip.amsvo:
					case tasip.amvhu:
						var cylinder = RenderingEngineBase.amwrx(
																	new PointFloat(x, y),
																	drawMode,
																	markerX,
																	markerY,
																	lineThickness,
																	mitterLimit,
																	(tasho)markerFillColor,
																	(tasho)markerLineColor,
																	(tasho)markerShape,
																	(tasho)lineEndCap,
																	markerParam);
						if (geometry2 is { } && geometry2.amtyp is { } && geometry2.amtyp.Length == cylinder.Length)
						{ verts44 = geometry2.amtyp; }
						else
						{ verts44 = new tasfa[cylinder.Length]; }
						for (var i = 0; i < cylinder.Length; i++)
						{
							verts44[i].amsyz = cylinder[i].amsyz;
							verts44[i].amsza = cylinder[i].amsza;
							verts44[i].amsyu = cylinder[i].amsyu;
						}
						break;

					case tasip.amvhl:
						verts44 = amtkc(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvhm:
						verts44 = amtjz(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvhq:
						verts44 = amtkb(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvhr:
						verts44 = amtka(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvhn:
						verts44 = amtkd(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvho:
						verts44 = amtke(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

					case tasip.amvhp:
						verts44 = amtkf(new PointFloat(x, y), drawMode, markerX, markerY, mitterLimit, markerFillColor);
						break;

						#endregion <=== 3D ===>
				}

				// A mode with no matching case, or a builder returning nothing, leaves verts44
				// null or empty, and the method returns without assigning geometry.
				if (!(verts44 is { } && verts44.Length != 0))
				{
					return;
				}

				if (!(geometry2 is { }))
				{
					geometry2 = new tasgy(this);
				}

				// This relies on the numeric order of tasip: values up to 6 are drawn as line
				// pairs and all higher modes as triangles.
				if ((int)drawMode <= 6)
				{
					geometry2.amtzh = PrimitiveTopology.LineList;
				}
				else
				{
					geometry2.amtzh = PrimitiveTopology.TriangleList;
				}
				geometry2.amtyn = null;
				geometry2.amtyp = verts44;
				geometry2.amtzi = verts44.Length;
				// Markers carry position plus color in amtyp with a 12-byte stride, and amtyn is
				// cleared.
				geometry2.amtzk = 12;
				geometry2.amtyl = tasgy.lnstc.amtyp;
				geometry2.anghq();

				// amuoz receives the geometry by reference before it is stored back into the
				// caller's ref.
				amuoz(ref geometry2);
				geometry = geometry2;
			}
		}

		/// <summary>
		/// Converts the points into a single-color vertex array, draws it once as a line strip
		/// through a temporary tasgy, and releases that tasgy through amuzh.
		/// </summary>
		public override void angdr(PointFloat[] points, float width, tasis linePattern, int patternLength, tasit lineStyle, int color, tasiw options)
		{
			var spikes = new tasfa[points.Length];
			for (int i = 0, count = points.Length; i < count; i++)
			{
				spikes[i].amsyz = points[i].X;
				spikes[i].amsza = points[i].Y;
				spikes[i].amsyu = color;
			}

			var spikesvo = new tasgy(this);
			spikesvo.amtyp = spikes;
			spikesvo.amtzi = spikes.Length;
			spikesvo.amtzk = 12;
			spikesvo.amtyl = tasgy.lnstc.amtyp;
			// LineStrip joins consecutive points, so n points give n - 1 segments, and a single
			// point draws nothing.
			spikesvo.amtzh = PrimitiveTopology.LineStrip;
			amtgy(ref spikesvo, false);

			amwbf((tasog)spikesvo);
			tasog.amuzh(spikesvo);
		}

		/// <summary>
		/// Fills an axis-aligned rectangle with one color as a four-vertex triangle strip. It does
		/// nothing when the device field is null.
		/// </summary>
		public override void amwbv(RectangleRD rect, ColorRD fillColor)
		{
			if (amudw == null) return;

			var box = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);


			var color = fillColor.amvqd();
			// The order is top-left, top-right, bottom-left, bottom-right, which makes two
			// triangles covering the rectangle in strip order 0-1-2 and 1-2-3.
			var vertexArray = new tasfa[]
			{
				new tasfa(box.X, box.Y, color),
				new tasfa(box.Right, box.Y, color),
				new tasfa(box.X, box.Bottom, color),
				new tasfa(box.Right, box.Bottom, color)
			};

			var vertexCount = vertexArray.Length;
			var strideSize = 12;
			var bufferSize = vertexCount * strideSize;

			lock (amucw)
			{
				// The vertex buffer is created on first use from this 4 x 12 = 48-byte array, and
				// later calls overwrite it with UpdateSubresource. The index buffer 0..3 never
				// changes after creation.
				if (amukt == null || amukt.IsDisposed)
				{
					amukt = Buffer.Create(amudw, BindFlags.VertexBuffer, vertexArray, bufferSize);
				}
				else
					amucw.UpdateSubresource(vertexArray, amukt);


				var indexCount = 4;
				if (amuku == null || amuku.IsDisposed)
				{
					var indexArray = new uint[] { 0, 1, 2, 3 };
					amuku = Buffer.Create(amudw, BindFlags.IndexBuffer, indexArray, indexCount * sizeof(uint));
				}

				// Layout, topology and shaders are set only when they differ from the cached
				// values. The cache fields are updated with each change so later draws can skip
				// the call.
				if (amuju != amuhh)
				{
					amuju = amuhh;
					amucw.InputAssembler.InputLayout = amuju;
				}
				if (amujt != PrimitiveTopology.TriangleStrip)
				{
					amucw.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
					amujt = PrimitiveTopology.TriangleStrip;
				}

				//draw core layer

				amucw.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(amukt, strideSize, 0));
				amucw.InputAssembler.SetIndexBuffer(amuku, Format.R32_UInt, 0);
				// Settings for this draw are factor 1, zero offset, no geometry shader and mode 4.
				amunh(1f, default(PointFloat), false, 4);
				if (amujx != amtro)
				{
					amucw.VertexShader.Set(amtro);
					amujx = amtro;
				}

				if (amujy != amtsb)
				{
					amucw.PixelShader.Set(amtsb);
					amujy = amtsb;
				}

				// Any geometry shader left bound by an earlier draw is removed, because this draw
				// uses only the vertex and pixel stages.
				if (amujz != null)
				{
					amucw.GeometryShader.Set(null);
					amujz = null;
				}

				if (amuex)
					amunq();

				// The index buffer is unbound after the draw, so a later non-indexed draw does not
				// pick it up.
				amucw.DrawIndexed(indexCount, 0, 0);
				amucw.InputAssembler.SetIndexBuffer(null, Format.R32_UInt, 0);
			}
		}

		/// <summary>
		/// Draws the border of a rectangle rotated about its center as eight triangles, with each
		/// vertex colored either with the border color or with the shadow color. It returns
		/// RectangleRD.Empty on every path.
		/// </summary>
		public override RectangleRD amwbw(RectangleRD rect, PointFloat origin, double angle, tasix borderStyle, float borderWidth, ColorRD borderColor, ColorRD shadowColor)
		{
			var rotatedBox = RectangleRD.Empty;
			if (amudw == null) return rotatedBox;

			var boxW = rect.Width;
			var boxH = rect.Height;
			var rotationCenter = new PointFloat(rect.X + boxW / 2, rect.Y + boxH / 2);
			// Degrees are turned into radians and negated; 90 degrees becomes -π/2.
			var rotationAngle = -(float)(0.017453292519943295 * angle);

			var centerPt = new Vector2(rotationCenter.X, rotationCenter.Y);

			var numPts = 4;
			var pts = new Vector2[numPts];

			// Corners are offsets from the rectangle's center, scaled by the origin fraction. On a
			// 100 x 40 box with origin (0.25, 0.5), corner 0 is (-25, -20) and corner 2 is (75,
			// 20).
			if (origin.X != 0.5f || origin.Y != 0.5f || angle % 90 != 0)
			{
				//calc non-centered reference box
				pts[0].X = -origin.X * boxW;
				pts[0].Y = -origin.Y * boxH;
				pts[1].X = (1 - origin.X) * boxW;
				pts[1].Y = -origin.Y * boxH;
				pts[2].X = (1 - origin.X) * boxW;
				pts[2].Y = (1 - origin.Y) * boxH;
				pts[3].X = -origin.X * boxW;
				pts[3].Y = (1 - origin.Y) * boxH;
			}
			else
			{
				//calc centered reference box
				pts[0].X = -boxW / 2;
				pts[0].Y = -boxH / 2;
				pts[1].X = boxW / 2;
				pts[1].Y = -boxH / 2;
				pts[2].X = boxW / 2;
				pts[2].Y = boxH / 2;
				pts[3].X = -boxW / 2;
				pts[3].Y = boxH / 2;
			}

			var thick = borderWidth;

			Vector2[] ptlsX = null;
			Vector2[] ptlsY = null;
			// An amvin border builds an inner ring moved inward by the border width, and the
			// original corners form the outer edge.
			if (borderStyle == tasix.amvin && thick > 0)
			{
				ptlsX = new Vector2[numPts];
				ptlsX[0].X = pts[0].X + thick;
				ptlsX[0].Y = pts[0].Y + thick;
				ptlsX[1].X = pts[1].X - thick;
				ptlsX[1].Y = pts[1].Y + thick;
				ptlsX[2].X = pts[2].X - thick;
				ptlsX[2].Y = pts[2].Y - thick;
				ptlsX[3].X = pts[3].X + thick;
				ptlsX[3].Y = pts[3].Y - thick;
			}
			else if (borderStyle == tasix.amvio && thick > 0)
			{
				// An amvio border builds an outer ring moved outward by the border width, and the
				// original corners become the inner edge.
				ptlsY = new Vector2[numPts];
				ptlsY[0].X = pts[0].X - thick;
				ptlsY[0].Y = pts[0].Y - thick;
				ptlsY[1].X = pts[1].X + thick;
				ptlsY[1].Y = pts[1].Y - thick;
				ptlsY[2].X = pts[2].X + thick;
				ptlsY[2].Y = pts[2].Y + thick;
				ptlsY[3].X = pts[3].X - thick;
				ptlsY[3].Y = pts[3].Y + thick;
			}


			// With SharpDX row-vector matrices this rotates about the local origin first and then
			// moves to the rectangle center, applied alike to the corners and to either ring.
			var transform = Matrix.RotationZ(rotationAngle) * Matrix.Translation(centerPt.X, centerPt.Y, 0);
			Vector2.TransformCoordinate(pts, ref transform, pts);
			if (ptlsY is { })
				Vector2.TransformCoordinate(ptlsY, ref transform, ptlsY);
			if (ptlsX is { })
				Vector2.TransformCoordinate(ptlsX, ref transform, ptlsX);

			// At most one ring exists, so the array holds 0 or 24 vertices, meaning eight
			// triangles with two per side.
			var indexCount = 0;
			if (ptlsY is { }) indexCount += 8;
			if (ptlsX is { }) indexCount += 8;
			var vertexArray = new tasfa[indexCount * 3];

			var vertexIndex = 0;
			Vector2[] interiorPts = null;
			Vector2[] exteriorPts = null;
			// The amvio branch does not check the width; with a width of 0 or less, ptlsY is null
			// and no vertices are written.
			if (borderStyle == tasix.amvin && thick > 0)
			{
				interiorPts = ptlsX;
				exteriorPts = pts;
			}
			else if (borderStyle == tasix.amvio)
			{
				interiorPts = pts;
				exteriorPts = ptlsY;
			}
			else
			{
				interiorPts = pts;
			}

			// Each side between the exterior and interior rings is split into two triangles, and
			// the colors interpolate between border and shadow across each strip.
			if (exteriorPts is { })
			{
				var argb = borderColor.amvqd();
				var argbShadow = shadowColor.amvqd();
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[0].X; vertexArray[vertexIndex++].amsza = exteriorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[1].X; vertexArray[vertexIndex++].amsza = interiorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[0].X; vertexArray[vertexIndex++].amsza = interiorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[0].X; vertexArray[vertexIndex++].amsza = exteriorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[1].X; vertexArray[vertexIndex++].amsza = exteriorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[1].X; vertexArray[vertexIndex++].amsza = interiorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[1].X; vertexArray[vertexIndex++].amsza = interiorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[1].X; vertexArray[vertexIndex++].amsza = exteriorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[2].X; vertexArray[vertexIndex++].amsza = interiorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[1].X; vertexArray[vertexIndex++].amsza = exteriorPts[1].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[2].X; vertexArray[vertexIndex++].amsza = exteriorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[2].X; vertexArray[vertexIndex++].amsza = interiorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[2].X; vertexArray[vertexIndex++].amsza = exteriorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[3].X; vertexArray[vertexIndex++].amsza = interiorPts[3].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[2].X; vertexArray[vertexIndex++].amsza = interiorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[2].X; vertexArray[vertexIndex++].amsza = exteriorPts[2].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = exteriorPts[3].X; vertexArray[vertexIndex++].amsza = exteriorPts[3].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = interiorPts[3].X; vertexArray[vertexIndex++].amsza = interiorPts[3].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[0].X; vertexArray[vertexIndex++].amsza = exteriorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[0].X; vertexArray[vertexIndex++].amsza = interiorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[3].X; vertexArray[vertexIndex++].amsza = exteriorPts[3].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[0].X; vertexArray[vertexIndex++].amsza = interiorPts[0].Y;
				vertexArray[vertexIndex].amsyu = argbShadow; vertexArray[vertexIndex].amsyz = interiorPts[3].X; vertexArray[vertexIndex++].amsza = interiorPts[3].Y;
				vertexArray[vertexIndex].amsyu = argb; vertexArray[vertexIndex].amsyz = exteriorPts[3].X; vertexArray[vertexIndex++].amsza = exteriorPts[3].Y;
			}

			// With no border style or a width of 0 or less, there is nothing to draw and the
			// method returns before touching any GPU state.
			if (vertexArray.Length == 0) return rotatedBox;

			// The antialias setting is saved before it is forced on for angles that are not
			// multiples of 90, and the saved value is put back after the draw.
			var needAntialiasedEdge = m_AntiAliasState == RenderingEngineBase.smchx.amwvu;
			if (angle % 90 != 0) amwcm(true);

			// amukv is created once and afterwards only gets new vertices and anghq, so the same
			// geometry object is reused for every call.
			if (amukv is null)
			{
				amukv = new tasgy(this);
				amukv.amtzh = PrimitiveTopology.TriangleList;
				amukv.amtyp = vertexArray;
				amukv.amtzi = vertexArray.Length;
				amukv.amtzk = 12;
				amukv.amtyl = tasgy.lnstc.amtyp;
				amtgy(ref amukv, false);
			}
			else
			{
				amukv.amtyp = vertexArray;
				amukv.amtzi = vertexArray.Length;
				amukv.anghq();
				amtgy(ref amukv, false);
			}

			amwbf((tasog)amukv);

			// Restoring the antialias setting only for non-right angles matches the condition
			// under which it was changed above.
			if (angle % 90 != 0)
				amwcm(needAntialiasedEdge);
			return rotatedBox;
		}

		#endregion <=== Other methods ===>
	}
}
