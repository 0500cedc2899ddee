/*
 * Base for indexed render buffers: holds 16- or 32-bit indices, a material, a line style and a
 * series slot registered with a RenderTarget. SeriesIndex -1 means no slot. CopyTo shares the slot
 * and adds a reference on the target, while Dispose and ReleaseResources remove this object's
 * reference and reset the slot.
 */
using System;
using System.Drawing;
namespace ElvaRo.RenderingEngine9.RenderingEngineBase
{
	internal class IndexedBufferData : RenderBufferBase
	{
		internal BufferMaterial Material;
		internal ushort[] Indices16;
		internal uint[] Indices32;
		internal BufferResource Resource;

		internal RenderTarget Target;

		/// <summary>
		/// Indices16 wins whenever it is non-null, even when empty; the count is 0 when neither
		/// array is set.
		/// </summary>
		internal int IndexCount { get { if (this.Indices16 != null) { return this.Indices16.Length; } else if (this.Indices32 != null) { return this.Indices32.Length; } return 0; } }

		internal float LineWidth = 1f;

		internal LinePattern Pattern = LinePattern.Solid;

		internal Color LineColor = Color.White;

		internal int SeriesIndex = -1;

		public IndexedBufferData(RenderTarget target)
		{
			this.Target = target;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// References are removed before Target is cleared below, because the removal goes
				// through Target.
				this.RemoveBufferReferences();
			}
			this.Target = null;
			this.SeriesIndex = -1;
			this.Resource = null;
			base.Dispose(disposing);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			this.RemoveBufferReferences();
		}

		private void RemoveBufferReferences()
		{
			// Resetting the slot to -1 makes a second call do nothing, so Dispose after
			// ReleaseResources does not remove the reference twice.
			if (0 <= this.SeriesIndex)
			{
				if (this.Target != null)
				{
					this.Target.RemoveBuffer(this.SeriesIndex);
				}
				this.SeriesIndex = -1;
			}
			this.Resource = null;
		}

		/// <summary>
		/// Index arrays are copied only when non-empty, while the resource and material are shared
		/// by reference. The reference is added on this object's Target, not on the copy's.
		/// </summary>
		internal void CopyTo(IndexedBufferData target)
		{
			if (this.Indices16 != null && this.Indices16.Length != 0)
			{
				target.Indices16 = new ushort[this.Indices16.Length];
				this.Indices16.CopyTo(target.Indices16, 0);
			}
			if (this.Indices32 != null && this.Indices32.Length != 0)
			{
				target.Indices32 = new uint[this.Indices32.Length];
				this.Indices32.CopyTo(target.Indices32, 0);
			}
			target.Resource = this.Resource;
			target.SeriesIndex = this.SeriesIndex;
			if (0 <= target.SeriesIndex)
			{
				this.Target.AddBufferReference(target.SeriesIndex, 1);
			}
			target.LineWidth = this.LineWidth;
			target.Pattern = this.Pattern;
			target.RenderState = this.RenderState;
			target.Material = this.Material;
			target.LineColor = this.LineColor;
		}
	}
}
