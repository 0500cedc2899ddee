using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows;
using SharpDX;
using ElvaRo;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{
	/// <summary>
	/// 3D pie draw data.
	/// </summary>
	[Description ("3D pie draw data.")]
	class PieDrawData
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description ("Constructor.")]
		internal PieDrawData (PieSlice pieSlice)
		{
			this.m_pieSlice = pieSlice;
		}
		internal void FreeDrawData ()
		{
			// Passed by reference so the helper can clear this field as well as dispose it.
			DrawData.DisposeAndNull (ref this.m_ddDrawData);
		}
		/// <summary>
		/// Calculate distance to camera.
		/// </summary>
		[Description ("Calculate distance to camera.")]
		internal void CalculateDistanceToCamera (Vector3 vector)
		{
			// Squared distance is enough for back-to-front ordering because squaring keeps the
			// order of non-negative distances and skips a square root. Example: centre (0,0,0) and
			// camera (3,4,0) give 25, not 5.
			this.m_dDistanceToCamera = Vector3.DistanceSquared (this.m_pointCenter, vector);
			double dDistanceToCameraFrom2D = Vector3.DistanceSquared (this.m_pointCenter, vector);
			if (dDistanceToCameraFrom2D < this.m_dDistanceToCamera)
				this.m_dDistanceToCamera = dDistanceToCameraFrom2D;
		}
		/// <summary>
		/// Excluded from serialization, like the geometry fields below.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddDrawData;
        
		/// <summary>
		/// Center point of pie.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_pointCenter;
        
		/// <summary>
		/// X & Z direction vector towards pie slice start.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_directionStart;
        
		/// <summary>
		/// X & Z direction vector towards pie slice end.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_directionEnd;

		/// <summary>
		/// Distance to camera for depth sorting.
		/// </summary>
		internal double m_dDistanceToCamera = double.MaxValue;
		/// <summary>
		/// Reference to PieSlice definition.
		/// </summary>
		internal PieSlice m_pieSlice;
	}
}
