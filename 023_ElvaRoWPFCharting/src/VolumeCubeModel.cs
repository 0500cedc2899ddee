/*
 * Holds a cube mesh and the settings used to draw it. GetCubeVertices fills 24 per-face vertices,
 * which the fixed 36-entry m_index turns into twelve triangles. Alongside these sit colours, ray
 * and step settings, an lnexo volume, and an image handle from a rendering engine that is held
 * only weakly. Disposal disposes the volume, asks the engine (if it is still alive) to release the
 * image through wgfku, then nulls the arrays and the volume and marks the model disposed.
 */
using ElvaRo.RenderingEngine;
using SharpDX;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting
{
	internal class VolumeCubeModel : lnfbs, IDisposable
	{
		public struct Vertex
		{
			public Vector3 Position;

			public Vector3 Normal;

			/// <summary>
			/// Two Vector3 fields of three 4-byte floats each: 12 + 12 = 24 bytes.
			/// </summary>
			public const int SizeInBytes = 24;

			public Vertex(float x, float y, float z, float normalX, float normalY, float normalZ)
			{
				Position.X = x;
				Position.Y = y;
				Position.Z = z;
				Normal.X = normalX;
				Normal.Y = normalY;
				Normal.Z = normalZ;
			}

			public Vertex(float x, float y, float z, ref int color)
			{
				Position.X = x;
				Position.Y = y;
				Position.Z = z;
				Normal.X = 0f;
				Normal.Y = 0f;
				Normal.Z = 0f;
			}

			public Vertex(Vector3 position, Vector3 normal)
			{
				Position = position;
				Normal = normal;
			}
		}

		[NonSerialized]
		private bool m_disposed;

		/// <summary>
		/// Weak, so the model does not keep the engine alive; RenderEngineDispose checks Target
		/// before using it.
		/// </summary>
		public WeakReference engineReference;

		public Vertex[] vertices;

		public bool isCreated;

		public bool needsUpdate;

		public int sizeX = 24;

		public int sizeY = 24;

		public int sizeZ = 24;

		/// <summary>
		/// Six faces, two triangles each, three indices per triangle. Face k uses vertices 4k to
		/// 4k+3 from GetCubeVertices as (4k, 4k+1, 4k+2) and (4k+2, 4k+1, 4k+3); for the first face
		/// that gives 0,1,2 and 2,1,3.
		/// </summary>
		public uint[] m_index = new uint[36]
		{
			0u,
			1u,
			2u,
			2u,
			1u,
			3u,
			4u,
			5u,
			6u,
			6u,
			5u,
			7u,
			8u,
			9u,
			10u,
			10u,
			9u,
			11u,
			12u,
			13u,
			14u,
			14u,
			13u,
			15u,
			16u,
			17u,
			18u,
			18u,
			17u,
			19u,
			20u,
			21u,
			22u,
			22u,
			21u,
			23u
		};

		/// <summary>
		/// Engine image handle; -1 means no handle is held, and only non-negative handles are
		/// released.
		/// </summary>
		public int image = -1;

		public Vector4 color = new Vector4(1f, 1f, 1f, 1f);

		public Vector4 colorGlow = new Vector4(0f, 0f, 0f, 0f);

		public Vector4 colorCubeFace = new Vector4(1f, 1f, 1f, 1f);

		public Vector4 colorCubeA = new Vector4(1f, 1f, 1f, 1f);

		public Vector4 colorCubeB = new Vector4(1f, 1f, 1f, 1f);

		public Vector4 colorAxis = new Vector4(0.1f, 0.1f, 0.1f, 1f);

		public Vector4 colorDepth = new Vector4(0f, 0f, 0f, 1f);

		public Vector4 colorPixelFace = new Vector4(0f, 0f, 0f, 1f);

		[NonSerialized]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public lnexo volume = new lnexo(100, 128, 512)
		{
			wgetw = true,
			wgetx = 512,
			wgety = 20
		};

		public int xyzTexSize = 128;

		public RayFunction rayFunction = RayFunction.Isosurface;

		public float density = 1f;

		public float exponent = 1f;

		public int steps = 16;

		public int maximumSteps = 256;

		public bool IsDisposed
		{
			[DebuggerStepThrough]
			get
			{
				return m_disposed;
			}
		}

		public VolumeCubeModel(IRenderingEngine renderingEngine)
		{
			engineReference = new WeakReference(renderingEngine);
			// A 1×1×1 cube, so every corner sits at ±0.5 on each axis.
			vertices = GetCubeVertices(1f, 1f, 1f);
		}

		/// <summary>
		/// Builds a box centred on the origin from 24 vertices, four per face, so each face carries
		/// its own normal instead of sharing corners. Faces come in the order −Z, +X, +Z, −X, +Y,
		/// −Y, and within each face the vertices follow the order m_index expects. For example, a
		/// width of 2 gives halfX 1, so x spans −1 to 1.
		/// </summary>
		private static Vertex[] GetCubeVertices(float width, float height, float depth)
		{
			int index = 0;
			float halfX = width / 2f;
			float halfY = height / 2f;
			float halfZ = depth / 2f;
			Vertex[] cube = new Vertex[24];
			cube[index].Position = new Vector3(-halfX, -halfY, -halfZ);
			// The post-increment sits on the Normal line, so index moves on only after both fields
			// of the current vertex are set.
			cube[index++].Normal = new Vector3(0f, 0f, -1f);
			cube[index].Position = new Vector3(-halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, -1f);
			cube[index].Position = new Vector3(halfX, -halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, -1f);
			cube[index].Position = new Vector3(halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, -1f);
			cube[index].Position = new Vector3(halfX, -halfY, -halfZ);
			cube[index++].Normal = new Vector3(1f, 0f, 0f);
			cube[index].Position = new Vector3(halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(1f, 0f, 0f);
			cube[index].Position = new Vector3(halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(1f, 0f, 0f);
			cube[index].Position = new Vector3(halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(1f, 0f, 0f);
			cube[index].Position = new Vector3(halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, 1f);
			cube[index].Position = new Vector3(halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, 1f);
			cube[index].Position = new Vector3(-halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, 1f);
			cube[index].Position = new Vector3(-halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 0f, 1f);
			cube[index].Position = new Vector3(-halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(-1f, 0f, 0f);
			cube[index].Position = new Vector3(-halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(-1f, 0f, 0f);
			cube[index].Position = new Vector3(-halfX, -halfY, -halfZ);
			cube[index++].Normal = new Vector3(-1f, 0f, 0f);
			cube[index].Position = new Vector3(-halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(-1f, 0f, 0f);
			cube[index].Position = new Vector3(-halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, 1f, 0f);
			cube[index].Position = new Vector3(-halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 1f, 0f);
			cube[index].Position = new Vector3(halfX, halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, 1f, 0f);
			cube[index].Position = new Vector3(halfX, halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, 1f, 0f);
			cube[index].Position = new Vector3(halfX, -halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, -1f, 0f);
			cube[index].Position = new Vector3(halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, -1f, 0f);
			cube[index].Position = new Vector3(-halfX, -halfY, -halfZ);
			cube[index++].Normal = new Vector3(0f, -1f, 0f);
			cube[index].Position = new Vector3(-halfX, -halfY, halfZ);
			cube[index++].Normal = new Vector3(0f, -1f, 0f);
			return cube;
		}

		public void RenderEngineDispose()
		{
			if (0 <= image && engineReference != null)
			{
				IRenderingEngine renderingEngine = engineReference.Target as IRenderingEngine;
				// If the engine has been collected, the release call is skipped.
				if (renderingEngine != null)
				{
					renderingEngine.wgfku(image);
				}
				// Reset even when the engine is gone, so a repeated call finds image at -1 and
				// does nothing.
				image = -1;
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Volume disposal and image release run only when disposing is true; the fields below
			// are cleared in either case.
			if (disposing)
			{
				if (volume != null)
				{
					volume.Dispose();
				}
				RenderEngineDispose();
			}
			// Once these are cleared, a second Dispose skips the volume and finds image at -1.
			vertices = null;
			volume = null;
			m_index = null;
			m_disposed = true;
		}
	}
}
