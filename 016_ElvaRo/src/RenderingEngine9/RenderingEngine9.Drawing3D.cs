/*
 * Issues Direct3D 9 draw calls for one DrawData3DDirectX item. It chooses the primitive type from
 * the item's Type, then picks the first populated index array and vertex array in a fixed priority
 * order. Each branch sets the device's VertexFormat and VertexDeclaration to match the chosen
 * vertex struct, then draws with indexed user-memory calls or hands non-indexed data to
 * SlicingDrawUserPrimitives. Line and dot cases turn fixed-function lighting off around their
 * draws, and the DxLine cases draw through m_dxLine with a viewport transform instead of the
 * device pipeline. When Is3DPoints is set, the draw is wrapped in an Action that Render3DInstances
 * runs once per instance, after it sets a per-instance WorldViewProjection and optionally recolors
 * the vertices.
 */
using System;

using System.Drawing;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using Microsoft.Win32;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Interop;


using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Multimedia;
using SharpDX.DXGI;

using Format = SharpDX.Direct3D9.Format;
using Point = System.Drawing.Point;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{
		#region DRAWING 3DDATA
		/// <summary>
		/// Dispatches on dd.Type, and within each case the first test that passes wins, so an item
		/// carrying several vertex arrays is drawn from only one of them. Most triangle branches
		/// need at least three vertices; shorter or null arrays are skipped silently, with nothing
		/// drawn and no error. useVerticeTypeToUpdateVertexDeclaration is forwarded to
		/// SlicingDrawUserPrimitives only in some branches, while others pass a fixed true or
		/// false.
		/// </summary>
		private void DrawWith3DDrawDataInner(DrawData3DDirectX dd, bool useVerticeTypeToUpdateVertexDeclaration = true)
		{
			// Without a device there is nothing to draw into, so the call returns and does
			// nothing.
			if (m_dxDevice == null)
			{
				return;
			}

			switch (dd.Type)
			{
				case DrawDataType3D.TriangleStripPrimitives:
					// Indices16 is tested before Indices32, so if both are set the 32-bit array is
					// ignored; with neither set, the case falls to the non-indexed branches.
					if (dd.Indices16 != null)
					{
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							// PositionNormalColored.Format, m_vdPositionNormalColored and the
							// generic vertex type in the draw call all describe the same struct,
							// so changing the vertex type means changing all three together.
							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
							// The primitive count is the index count minus two. For
							// example, 12 indices give 10 primitives. The vertex count passed is
							// the full array length, so every index must be below it.
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionNormalColored>(
								SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
								0,
								dd.PrimitiveVerticesWithNormals.Length,
								dd.Indices16.Length - 2,
								dd.Indices16,
								Format.Index16,
								dd.PrimitiveVerticesWithNormals);
						}
						else if (dd.PrimitiveVerticesValue != null && (2 < dd.PrimitiveVerticesValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionValue;
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionValue>(
								SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
								0,
								dd.PrimitiveVerticesValue.Length,
								dd.Indices16.Length - 2,
								dd.Indices16,
								Format.Index16,
								dd.PrimitiveVerticesValue);
						}
					}
					else if (dd.Indices32 != null)
					{
						// Same priority as the 16-bit path, with PositionNormalValue added as a
						// third choice.
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
							// The lambda reads dd's arrays when it runs, not when it is created,
							// so the per-instance colors that Render3DInstances writes into
							// PrimitiveVerticesWithNormals are the ones drawn.
							Action a = () =>
							{
								m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalColored>(
								   SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
								   0,
								   dd.PrimitiveVerticesWithNormals.Length,
								   dd.Indices32.Length - 2,
								   dd.Indices32,
								   Format.Index32,
								   dd.PrimitiveVerticesWithNormals);
							};

							// Is3DPoints turns the one mesh into many copies: Render3DInstances
							// calls the action once per entry of Instance3DPos, otherwise the mesh
							// is drawn once.
							if (dd.Is3DPoints)
							{
								Render3DInstances(dd, a);
							}
							else
							{
								a();
							}
						}
						else if (dd.PrimitiveVerticesValue != null && (2 < dd.PrimitiveVerticesValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionValue;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionValue>(
								SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
								0,
								dd.PrimitiveVerticesValue.Length,
								dd.Indices32.Length - 2,
								dd.Indices32,
								Format.Index32,
								dd.PrimitiveVerticesValue);
						}
						else if (dd.PositionNormalValue != null && (2 < dd.PositionNormalValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalValue>(
							   SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
							   0,
							   dd.PositionNormalValue.Length,
							   dd.Indices32.Length - 2,
							   dd.Indices32,
							   Format.Index32,
							   dd.PositionNormalValue);
						}
					}
					else
					{
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							// The current format and declaration are saved so this non-indexed
							// path leaves the device as it found it; the indexed branches above
							// set them without restoring.
							VertexDeclaration prevDeclaration = m_dxDevice.VertexDeclaration;
							VertexFormat prevFormat = m_dxDevice.VertexFormat;

							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
							SlicingDrawUserPrimitives<PositionNormalColored>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, dd.PrimitiveVerticesWithNormals, useVerticeTypeToUpdateVertexDeclaration);

							m_dxDevice.VertexFormat = prevFormat;
							m_dxDevice.VertexDeclaration = prevDeclaration;
						}
						else if ((dd.PrimitiveVertices != null) && (dd.PrimitiveVertices.Length > 2) && !dd.Is3DPoints)
						{
							VertexDeclaration prevDeclaration = m_dxDevice.VertexDeclaration;
							VertexFormat prevFormat = m_dxDevice.VertexFormat;
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							SlicingDrawUserPrimitives<PositionColored>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, dd.PrimitiveVertices, useVerticeTypeToUpdateVertexDeclaration);

							m_dxDevice.VertexFormat = prevFormat;
							m_dxDevice.VertexDeclaration = prevDeclaration;
						}
						else if (dd.PositionInstancedTexColored != null && dd.PositionInstancedTexColored.Length > 0)
						{
							VertexDeclaration prevDeclaration = m_dxDevice.VertexDeclaration;
							VertexFormat prevFormat = m_dxDevice.VertexFormat;
							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionPosInsColorTex;
							// dd.TextureID is bound to stage 0 before drawing; this binding is not
							// part of the saved and restored state.
							SetTexture(0, dd.TextureID);
							Action a = () =>
							{
								SlicingDrawUserPrimitives<PositionInstancedTexturedColored>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, dd.PositionInstancedTexColored, useVerticeTypeToUpdateVertexDeclaration);
							};

							if (dd.Is3DPoints)
								Render3DInstances(dd, a);
							else
								a();

							m_dxDevice.VertexFormat = prevFormat;
							m_dxDevice.VertexDeclaration = prevDeclaration;
						}
						else if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
						{
							// Format and declaration change here without being saved, and false is
							// passed to SlicingDrawUserPrimitives whatever the caller's flag.
							m_dxDevice.VertexFormat = PositionNormalTextured.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
							SlicingDrawUserPrimitives<PositionNormalTextured>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, dd.PositionNormalTextured, false);
						}
						else if (dd.PrimitiveVertices != null && (2 < dd.PrimitiveVertices.Length))
						{
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							Action a = () =>
							{
								SlicingDrawUserPrimitives<PositionColored>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, dd.PrimitiveVertices, false);
							};

							// Draw 3d instances
							if (dd.Is3DPoints)
							{
								Render3DInstances(dd, a);
							}
							else
							{
								a();
							}
						}

					}

					break;
				// A list uses three indices per triangle, and integer division drops any
				// remainder: 12 indices give 4 triangles, and 14 also give 4.
				case DrawDataType3D.TriangleListPrimitives:
					if (dd.Indices16 != null)
					{
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionNormalColored>(
								SharpDX.Direct3D9.PrimitiveType.TriangleList,
								0,
								dd.PrimitiveVerticesWithNormals.Length,
								dd.Indices16.Length / 3,
								dd.Indices16,
								Format.Index16,
								dd.PrimitiveVerticesWithNormals);
						}
						else if (dd.PrimitiveVerticesValue != null && (2 < dd.PrimitiveVerticesValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionValue;
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionValue>(
								SharpDX.Direct3D9.PrimitiveType.TriangleList,
								0,
								dd.PrimitiveVerticesValue.Length,
								dd.Indices16.Length / 3,
								dd.Indices16,
								Format.Index16,
								dd.PrimitiveVerticesValue);
						}

					}
					else if (dd.Indices32 != null)
					{
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							m_dxDevice.VertexFormat = PositionNormalColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
							Action a = () =>
							{
								m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalColored>(
								   SharpDX.Direct3D9.PrimitiveType.TriangleList,
								   0,
								   dd.PrimitiveVerticesWithNormals.Length,
								   dd.Indices32.Length / 3,
								   dd.Indices32,
								   Format.Index32,
								   dd.PrimitiveVerticesWithNormals);
							};

							if (dd.Is3DPoints)
								Render3DInstances(dd, a);
							else
								a();
						}
						else if (dd.PrimitiveVerticesValue != null && (2 < dd.PrimitiveVerticesValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionValue;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionValue>(
							   SharpDX.Direct3D9.PrimitiveType.TriangleList,
							   0,
							   dd.PrimitiveVerticesValue.Length,
							   dd.Indices32.Length / 3,
							   dd.Indices32,
							   Format.Index32,
							   dd.PrimitiveVerticesValue);
						}
						else if (dd.PositionNormalValue != null && (2 < dd.PositionNormalValue.Length))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalValue>(
							   SharpDX.Direct3D9.PrimitiveType.TriangleList,
							   0,
							   dd.PositionNormalValue.Length,
							   dd.Indices32.Length / 3,
							   dd.Indices32,
							   Format.Index32,
							   dd.PositionNormalValue);
						}

					}
					else
					{
						// Non-indexed lists with normals are drawn with m_vdPositionPosInsColor
						// and a Position, Diffuse and Texture1 format, unlike the indexed
						// branches, and both settings are restored afterwards.
						if ((dd.PrimitiveVerticesWithNormals != null) && (dd.PrimitiveVerticesWithNormals.Length > 2))
						{
							VertexDeclaration prevDeclaration = m_dxDevice.VertexDeclaration;
							VertexFormat prevFormat = m_dxDevice.VertexFormat;

							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
							m_dxDevice.VertexDeclaration = m_vdPositionPosInsColor;
							SlicingDrawUserPrimitives<PositionNormalColored>(
								SharpDX.Direct3D9.PrimitiveType.TriangleList,
								dd.PrimitiveVerticesWithNormals,
								useVerticeTypeToUpdateVertexDeclaration);

							m_dxDevice.VertexFormat = prevFormat;
							m_dxDevice.VertexDeclaration = prevDeclaration;
						}
						else if (dd.PositionInstancedTexColored != null && dd.PositionInstancedTexColored.Length > 0)
						{
							VertexDeclaration prevDeclaration = m_dxDevice.VertexDeclaration;
							VertexFormat prevFormat = m_dxDevice.VertexFormat;
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
							m_dxDevice.VertexDeclaration = m_vdPositionPosInsColorTex;
							SetTexture(0, dd.TextureID);
							Action a = () =>
							{
								SlicingDrawUserPrimitives<PositionInstancedTexturedColored>
									(SharpDX.Direct3D9.PrimitiveType.TriangleList,
									dd.PositionInstancedTexColored,
									useVerticeTypeToUpdateVertexDeclaration);
							};

							if (dd.Is3DPoints)
							{
								Render3DInstances(dd, a);
							}
							else
							{
								a();
							}

							m_dxDevice.VertexFormat = prevFormat;
							m_dxDevice.VertexDeclaration = prevDeclaration;
						}
						else if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
						{
							m_dxDevice.VertexFormat = PositionNormalTextured.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
							SlicingDrawUserPrimitives<PositionNormalTextured>(SharpDX.Direct3D9.PrimitiveType.TriangleList, dd.PositionNormalTextured, false);
						}
						else if (dd.PrimitiveVertices != null && (2 < dd.PrimitiveVertices.Length))
						{
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							Action a = () =>
							{
								SlicingDrawUserPrimitives<PositionColored>(SharpDX.Direct3D9.PrimitiveType.TriangleList, dd.PrimitiveVertices, false);
							};

							if (dd.Is3DPoints)
								Render3DInstances(dd, a);
							else
								a();
						}
					}
					break;
				// Only PositionNormalValue vertices are drawn in this case; any other arrays on dd
				// are ignored even when populated.
				case DrawDataType3D.TriangleListPrimitivesValue:
					if (dd.Indices16 != null)
					{
						if (dd.PositionNormalValue != null && (dd.PositionNormalValue.Length > 2))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionNormalValue>(
							   SharpDX.Direct3D9.PrimitiveType.TriangleList,
							   0,
							   dd.PositionNormalValue.Length,
							   dd.Indices16.Length / 3,
							   dd.Indices16,
							   Format.Index16,
							   dd.PositionNormalValue);
						}
					}
					else if (dd.Indices32 != null)
					{
						if (dd.PositionNormalValue != null && (dd.PositionNormalValue.Length > 2))
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalValue>(
							   SharpDX.Direct3D9.PrimitiveType.TriangleList,
							   0,
							   dd.PositionNormalValue.Length,
							   dd.Indices32.Length / 3,
							   dd.Indices32,
							   Format.Index32,
							   dd.PositionNormalValue);
						}
					}
					else
					{
						// Non-indexed value lists pass true to SlicingDrawUserPrimitives, whatever
						// the caller's flag.
						if (dd.PositionNormalValue != null && dd.PositionNormalValue.Length > 2)
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
							SlicingDrawUserPrimitives<PositionNormalValue>(SharpDX.Direct3D9.PrimitiveType.TriangleList, dd.PositionNormalValue, true);
						}
					}
					break;
				// Only PositionNormalTextured is drawn, and no texture is bound in this case, so
				// whatever the device's stages already hold is used.
				case DrawDataType3D.TexturedTriangleListPrimitives:
					if (dd.Indices16 != null)
					{
						if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
						{
							m_dxDevice.VertexFormat = PositionNormalTextured.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionNormalTextured>(
								SharpDX.Direct3D9.PrimitiveType.TriangleList,
								0,
								dd.PositionNormalTextured.Length,
								dd.Indices16.Length / 3,
								dd.Indices16,
								Format.Index16,
								dd.PositionNormalTextured);
						}
					}
					else if (dd.Indices32 != null)
					{
						if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
						{
							m_dxDevice.VertexFormat = PositionNormalTextured.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionNormalTextured>(
								SharpDX.Direct3D9.PrimitiveType.TriangleList,
								0,
								dd.PositionNormalTextured.Length,
								dd.Indices32.Length / 3,
								dd.Indices32,
								Format.Index32,
								dd.PositionNormalTextured);
						}
					}
					else
					{
						if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
						{
							m_dxDevice.VertexFormat = PositionNormalTextured.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
							SlicingDrawUserPrimitives<PositionNormalTextured>(SharpDX.Direct3D9.PrimitiveType.TriangleList, dd.PositionNormalTextured, true);
						}
					}
					break;

				// Lighting is off for every draw in this case and is set to true at the end,
				// regardless of its state before the call.
				case DrawDataType3D.LineListPrimitives:
					{
						m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, false);
						// PrimitiveVerticesWithNormals is tested before the index arrays, so when
						// it has more than two vertices any Indices16 or Indices32 on dd is
						// ignored.
						if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
							m_dxDevice.VertexDeclaration = m_vdPositionPosInsColor;
							SlicingDrawUserPrimitives<PositionNormalColored>(
							   SharpDX.Direct3D9.PrimitiveType.LineList,
							   dd.PrimitiveVerticesWithNormals,
							   useVerticeTypeToUpdateVertexDeclaration);
						}
						else if (dd.Indices16 != null)
						{
							// Once an index array is present the non-indexed branches below are
							// not tried, so short or missing PrimitiveVertices mean nothing is
							// drawn.
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							// Two indices make one segment: 10 indices give 5 lines, and an odd
							// trailing index is dropped by the integer division.
							if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 2)
								m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionColored>(
										  SharpDX.Direct3D9.PrimitiveType.LineList,
										  0,
										  dd.PrimitiveVertices.Length,
										  dd.Indices16.Length / 2,
										  dd.Indices16,
										  Format.Index16,
										  dd.PrimitiveVertices);
						}
						else if (dd.Indices32 != null)
						{
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 2)
								m_dxDevice.DrawIndexedUserPrimitives<uint, PositionColored>(
								SharpDX.Direct3D9.PrimitiveType.LineList,
								0,
								dd.PrimitiveVertices.Length,
								dd.Indices32.Length / 2,
								dd.Indices32,
								Format.Index32,
								dd.PrimitiveVertices);
						}
						else if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
						{
							// Two vertices are enough for one non-indexed segment, so this branch
							// accepts length 2 where the indexed ones need more than 2.
							m_dxDevice.VertexFormat = PositionColored.Format;
							m_dxDevice.VertexDeclaration = m_vdPositionColored;
							Action a = () =>
							{
								SlicingDrawUserPrimitives<PositionColored>(
										   SharpDX.Direct3D9.PrimitiveType.LineList,
										   dd.PrimitiveVertices,
										   true);
							};

							if (dd.Is3DPoints)
								Render3DInstances(dd, a);
							else
								a();
						}
						else if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 1)
						{
							m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
							m_dxDevice.VertexDeclaration = m_vdPositionValue;
							SlicingDrawUserPrimitives<PositionValue>(SharpDX.Direct3D9.PrimitiveType.LineList, dd.PrimitiveVerticesValue, useVerticeTypeToUpdateVertexDeclaration);
						}

						m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, true);
					}
					break;
				case DrawDataType3D.LineStripPrimitives:
					// Format and declaration are set before the length check, so they stay changed
					// even when nothing is drawn. A strip of n vertices draws n - 1 connected
					// segments, so 5 vertices give 4.
					m_dxDevice.VertexFormat = PositionColored.Format;
					m_dxDevice.VertexDeclaration = m_vdPositionColored;
					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, false);
					if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
					{
						SlicingDrawUserPrimitives<PositionColored>(
							SharpDX.Direct3D9.PrimitiveType.LineStrip,
							dd.PrimitiveVertices,
							true);
					}

					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, true);
					break;
				// DxLine cases draw with m_dxLine instead of the device's vertex pipeline, using
				// width, pattern and antialiasing copied from dd, so VertexFormat, declaration and
				// lighting are left alone.
				case DrawDataType3D.LinesDxLine:
					if (dd.DxLineVectors != null)
					{
						int verticesCount = dd.DxLineVectors.Length;

						m_dxLine.Width = dd.LineWidth;
						m_dxLine.Pattern = (int)dd.LinePattern;
						m_dxLine.PatternScale = dd.LinePatternScale;
						// Any antialias mode other than None turns antialiasing on; which mode it
						// is goes no further.
						m_dxLine.Antialias = dd.LineAntiAliasing != LineAntialias.None;

						// A single two-element array is reused for every segment and overwritten
						// on each pass of the loop.
						Vector3[] v = new Vector3[2];

						m_dxLine.Begin();

						// The channels are copied one by one into the BGRA struct that
						// DrawTransform takes.
						SharpDX.Mathematics.Interop.RawColorBGRA clr = new SharpDX.Mathematics.Interop.RawColorBGRA();
						clr.A = dd.LineColor.A;
						clr.B = dd.LineColor.B;
						clr.G = dd.LineColor.G;
						clr.R = dd.LineColor.R;

						// The transform is fetched once and applied to every segment.
						SharpDX.Matrix matrixTransform = GetTransformMatrixForViewport();

						// DxLineVectors is read as pairs: entries 0 and 1 form the first segment
						// and 2 and 3 the second, so 6 vectors give 3 separate segments. The loop
						// reads i + 1, so it expects an even length.
						for (int i = 0; i < verticesCount; i += 2)
						{
							v[0] = dd.DxLineVectors[i];
							v[1] = dd.DxLineVectors[i + 1];

							m_dxLine.DrawTransform(v, matrixTransform, clr);
						}

						m_dxLine.End();
					}

					break;
				// Same structure as LineListPrimitives but with PositionValue vertices; format,
				// declaration and lighting-off are set before any array is checked.
				case DrawDataType3D.LineValue:
					m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
					m_dxDevice.VertexDeclaration = m_vdPositionValue;
					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, false);

					if (dd.Indices16 != null)
					{
						if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 2)
							m_dxDevice.DrawIndexedUserPrimitives<ushort, PositionValue>(
									   SharpDX.Direct3D9.PrimitiveType.LineList,
									   0,
									   dd.PrimitiveVerticesValue.Length,
									   dd.Indices16.Length / 2,
									   dd.Indices16,
									   Format.Index16,
									   dd.PrimitiveVerticesValue);
					}
					else if (dd.Indices32 != null)
					{
						if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 2)
							m_dxDevice.DrawIndexedUserPrimitives<uint, PositionValue>(
									   SharpDX.Direct3D9.PrimitiveType.LineList,
									   0,
									   dd.PrimitiveVerticesValue.Length,
									   dd.Indices32.Length / 2,
									   dd.Indices32,
									   Format.Index32,
									   dd.PrimitiveVerticesValue);
					}
					else if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 1)
					{
						SlicingDrawUserPrimitives<PositionValue>(
									SharpDX.Direct3D9.PrimitiveType.LineList,
									dd.PrimitiveVerticesValue,
									true);
					}

					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, true);
					break;
				case DrawDataType3D.LineStripDxLine:
					if (dd.DxLineVectors != null && dd.DxLineVectors.Length > 1)
					{
						m_dxLine.Width = dd.LineWidth;
						m_dxLine.Pattern = (int)dd.LinePattern;
						m_dxLine.PatternScale = dd.LinePatternScale;
						m_dxLine.Antialias = dd.LineAntiAliasing != LineAntialias.None;

						// clr is declared without new; it can be passed below because all four
						// fields are assigned first.
						SharpDX.Mathematics.Interop.RawColorBGRA clr;
						clr.A = dd.LineColor.A;
						clr.B = dd.LineColor.B;
						clr.G = dd.LineColor.G;
						clr.R = dd.LineColor.R;

						m_dxLine.Begin();

						SharpDX.Matrix matrixTransform = GetTransformMatrixForViewport();
						// Unlike LinesDxLine, the whole array goes to one DrawTransform call, so
						// consecutive vectors join into one polyline: 4 vectors give 3 connected
						// segments.
						m_dxLine.DrawTransform(dd.DxLineVectors, matrixTransform, clr);

						m_dxLine.End();
					}

					break;

				#region DRAWING 3DDATA
				// With Instance3DGeometry set, the dot shape is drawn with hardware instancing;
				// otherwise each vertex becomes a point.
				case DrawDataType3D.Dots:

					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, false);
					if (dd.Instance3DGeometry != null)
					{
						// Buffers are rebuilt only when the dirty flags mark the source arrays as
						// changed, and the flags are cleared after upload so later calls reuse the
						// existing buffers.
						if (dd.VertexDataDirty)
						{
							UpdateVertexBuffer<Vector3>(ref dd.geometryBuffer, dd.Instance3DGeometry);
							dd.VertexDataDirty = false;
						}

						if (dd.InstanceDataDirty)
						{
							UpdateVertexBuffer<PositionColored>(ref dd.instanceBuffer, dd.PrimitiveVertices);
							dd.InstanceDataDirty = false;

						}

						// The index buffer is built once, from four indices 0 to 3 written into
						// dd.Indices32 or dd.Indices16 according to m_indexBufferFormat, and stays
						// on dd for later calls.
						if (dd.vertexIndexs == null)
						{
							if (m_indexBufferFormat == IndexBufferFormat.Format32)
							{
								dd.Indices32 = new uint[]{
									0,1,2,3};
							}
							else
							{
								dd.Indices16 = new ushort[]{
									0,1,2,3};
							}

							dd.vertexIndexs = StoreIndexBufferDataFromIndices(dd.vertexIndexs, dd, true) as IndexBufferExt;
						}

						m_dxDevice.Indices = dd.vertexIndexs;

						// Stream 0 repeats the 12-byte Vector3 geometry dd.PrimitiveCount times,
						// and stream 1 advances one 16-byte record of the PositionColored data per
						// instance; these strides must match the element sizes uploaded above.
						m_dxDevice.SetStreamSourceFrequency(0, dd.PrimitiveCount, StreamSource.IndexedData);
						m_dxDevice.SetStreamSource(0, dd.geometryBuffer, 0, 12);
						m_dxDevice.SetStreamSourceFrequency(1, 1, StreamSource.InstanceData);
						m_dxDevice.SetStreamSource(1, dd.instanceBuffer, 0, 16);
						m_dxDevice.VertexDeclaration = m_vdInstanced3DRect;
						// Four vertices drawn as a strip make two triangles, the quad each
						// instance is drawn as.
						m_dxDevice.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 0, 0, 4, 0, 2);
						// Stream frequencies stay set on the device, so they are reset here to
						// keep later non-instanced draws from being repeated.
						m_dxDevice.ResetStreamSourceFrequency(0);
						m_dxDevice.ResetStreamSourceFrequency(1);
					}
					else
					{
						m_dxDevice.VertexFormat = PositionColored.Format;
						m_dxDevice.VertexDeclaration = m_vdPositionColored;
						SlicingDrawUserPrimitives<PositionColored>(
									SharpDX.Direct3D9.PrimitiveType.PointList,
									dd.PrimitiveVertices,
									true);
					}

					m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, true);
					break;
				// Draws a point list of PositionValue vertices with lighting off, through the
				// slicing path.
				case DrawDataType3D.DotsValue:
					{
						m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, false);
						m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
						m_dxDevice.VertexDeclaration = m_vdPositionValue;

						SlicingDrawUserPrimitives<PositionValue>(
							SharpDX.Direct3D9.PrimitiveType.PointList,
							dd.PrimitiveVerticesValue,
							true);

						m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.Lighting, true);
					}
					break;
					#endregion DRAWING 3DDATA
			}
		}

		/// <summary>
		/// This methodcalls drawPrimivites as many times as needed to simulate 3D instances.
		/// </summary>
		/// <param name="dd"></param>
		/// <param name="drawPrimivites">Pass here the method that draws you visual (Triangles, lines,...).</param>
		private void Render3DInstances(DrawData3DDirectX dd, Action drawPrimivites)
		{
			// View times projection is computed once; each instance then puts its own scale and
			// translation in front of it.
			SharpDX.Matrix matView = m_matrixView * m_matrixProjection;

			SharpDX.Matrix matViewOld = m_viewAndProjectionMatrix;

			// One draw per entry of Instance3DPos. Instance3DSizes, Instance2DSizes and
			// InstanceColor, when present, are indexed by the same i and need at least as many
			// entries.
			for (int i = 0; i < dd.Instance3DPos.Length; i++)
			{
				SharpDX.Matrix s;

				// Sizes are multiplied by the point dimensions: a 3D size of (2, 1, 1) with
				// PointWidth 3 and PointHeight and PointDepth 1 scales x by 6. 2D sizes leave z at
				// 1, and with neither array every instance uses the bare point dimensions.
				if (dd.Instance3DSizes != null)
					s = SharpDX.Matrix.Scaling(dd.Instance3DSizes[i].X * dd.PointWidth, dd.Instance3DSizes[i].Y * dd.PointHeight, dd.Instance3DSizes[i].Z * dd.PointDepth);
				else if (dd.Instance2DSizes != null)
					s = SharpDX.Matrix.Scaling(dd.Instance2DSizes[i].X * dd.PointWidth, dd.Instance2DSizes[i].Y * dd.PointHeight, 1.0f);
				else
					s = SharpDX.Matrix.Scaling(dd.PointWidth, dd.PointHeight, dd.PointDepth);
				SharpDX.Matrix t = SharpDX.Matrix.Translation(new SharpDX.Vector3(dd.Instance3DPos[i].X, dd.Instance3DPos[i].Y, dd.Instance3DPos[i].Z));

				// With SharpDX's row-vector order, s * t scales first and then translates: a
				// vertex at (1, 0, 0) scaled by 6 in x becomes (6, 0, 0), and a position of (10,
				// 0, 0) moves it to (16, 0, 0) before view and projection apply.
				CurrentEffectSetValue("WorldViewProjection", s * t * matView);
				CurrentEffectCommitChanges();

				// Per-instance colors are written in place into every vertex of the first non-null
				// array, so the arrays keep the last instance's color after the loop ends.
				if (dd.InstanceColor != null)
				{
					if (dd.PrimitiveVerticesWithNormals != null)
					{
						for (int k = 0; k < dd.PrimitiveVerticesWithNormals.Length; k++)
						{
							dd.PrimitiveVerticesWithNormals[k].Color = dd.InstanceColor[i];
						}
					}
					else if (dd.PrimitiveVertices != null)
					{
						for (int k = 0; k < dd.PrimitiveVertices.Length; k++)
						{
							dd.PrimitiveVertices[k].Color = dd.InstanceColor[i];
						}
					}
					else if (dd.PositionInstancedTexColored != null)
					{
						for (int k = 0; k < dd.PositionInstancedTexColored.Length; k++)
						{
							dd.PositionInstancedTexColored[k].Color = dd.InstanceColor[i];
						}
					}

				}


				// The callback reads dd's arrays when it runs, so it draws with the colors and
				// matrix just set.
				drawPrimivites();
			}

			// Restore the view and projection matrix.
			m_viewAndProjectionMatrix = matViewOld;
		}
		#endregion DRAWING 3DDATA
	}
}
