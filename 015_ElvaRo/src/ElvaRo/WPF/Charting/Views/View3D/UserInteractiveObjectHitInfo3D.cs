// UserInteractiveObjectHitInfo3D, also named global::tawdj (View3D.HitTestAndWheel's hit list: rbkvs object, rbkvt distance,
// rbkvu buttons, in this order).
namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>
	/// One object under the pointer in the 3D view: the object, its distance along the pick ray and the button states.
	/// </summary>
	internal struct UserInteractiveObjectHitInfo3D
	{
		internal object UserInteractiveObject;

		internal float HitDistance;

		internal ButtonState ButtonStates;
	}
}
