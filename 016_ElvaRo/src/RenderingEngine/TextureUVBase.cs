using System.Diagnostics;

namespace ElvaRo.RenderingEngine
{
	using ElvaRo.RenderingDefinitions;
	
	#region TextureUVBase
	abstract class TextureUVBase : DisposableItem
	{
		/// <summary>
		/// Stores stack trace.
		/// </summary>
		public StackTrace m_DebugCreateStackTrace;

		/// <summary>
		/// Stores stack trace.
		/// </summary>
		public StackTrace m_DebugDisposeStackTrace;

		public int[] Palette;
		
		internal IRenderingEngine m_renderDevice;
		public int m_iWidth;
		public int m_iHeight;
		/// <summary>
		/// For Direct3D. Vertex shene size in u direction.
		/// </summary>
		public float m_fU = 1;
		/// <summary>
		/// For Direct3D. Vertex shene size in v direction.
		/// </summary>
		public float m_fV = 1;

		[field: System.NonSerialized]
		protected object m_object;

		/// <summary>
		/// Texture width.
		/// </summary>
		public int Width
		{ 
			get
			{
				return m_iWidth;
			}
		}

		/// <summary>
		/// Texture height.
		/// </summary>
		public int Height
		{ 
			get
			{
				return m_iHeight;
			}
		}


		#region TextureUVBase constructors
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public TextureUVBase() {}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextureUVBase(object t)
		{
			this.m_object = t;
		}
		#endregion

		public virtual object GetRenderTargetSurface()
		{
			return null;
		}

		public virtual void UpdateFromObject()
		{}
		
		/// <summary>
		/// Without an engine set, Dispose cannot release the engine-side texture.
		/// </summary>
		internal void SetEngine(IRenderingEngine reb)
		{
			m_renderDevice = reb;
		}

		/// <summary>
		/// The engine handle and wrapped object are cleared on both paths. The engine texture is
		/// released only when disposing is true, so a finalizer path does not call into the engine.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_renderDevice != null)
				{
					// Releases the engine-side texture that this instance's ID refers to.
					m_renderDevice.DisposeTexture(this.ID);
				}
			}
			m_renderDevice = null;
			m_object = null;
			base.Dispose(disposing);
		}
		
		public virtual void SaveToFile(string fileName, int imageFileFormat)
		{}

		public virtual void UpdateFromStream(System.IO.Stream ms)
		{}

		/// <summary>
		/// The base class only resets the size to zero. Derived classes override this to read the
		/// real dimensions.
		/// </summary>
		public virtual void UpdateSize()
		{
			m_iWidth = 0;
			m_iHeight = 0;
		}

		public abstract TextureUVBase ShallowCopy();

	}
	#endregion
}
