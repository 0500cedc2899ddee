namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// The eight corners of the 3D view's box in world space, as View3DBase.GetBoundingBox fills them
	/// and the 3D axis drawing reads them: F/B = front (negative Z) / back, T/B = top / bottom,
	/// L/R = left / right.
	/// </summary>
	internal struct BoxCorners
	{
		internal SharpDX.Vector3 FTL;
		internal SharpDX.Vector3 FTR;
		internal SharpDX.Vector3 FBL;
		internal SharpDX.Vector3 FBR;
		internal SharpDX.Vector3 BTL;
		internal SharpDX.Vector3 BTR;
		internal SharpDX.Vector3 BBL;
		internal SharpDX.Vector3 BBR;
	}
}
