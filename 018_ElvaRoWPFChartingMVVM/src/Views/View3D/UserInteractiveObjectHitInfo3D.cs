// UserInteractiveObjectHitInfo3D: its callers are View3D (View3D.DependencyProperties.cs) and ViewPie3D.
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// One picked object under the pointer in a 3D view: the object, its distance along the pick ray
	/// and the button state of the event. View3D and ViewPie3D sort these nearest first.
	/// </summary>
	internal struct UserInteractiveObjectHitInfo3D
	{
		internal object UserInteractiveObject;

		internal float HitDistance;

		internal ButtonState ButtonStates;
	}
}
