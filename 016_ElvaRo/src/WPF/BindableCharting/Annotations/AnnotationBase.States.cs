// AnnotationBase.SelectedState and AnnotationBase.MouseOverState: the members are those that the
// annotations, views and the chart set and test.
namespace ElvaRo.WPF.BindableCharting.Annotations
{
	public abstract partial class AnnotationBase
	{
		/// <summary>
		/// What the user is doing with a selected annotation.
		/// </summary>
		internal enum SelectedState
		{
			Idle = 0,
			Moving,
			Resizing,
			Rotating,
			AdjustingAnchor,
			MovingTarget
		}

		/// <summary>
		/// The part of the annotation that the mouse is over.
		/// </summary>
		internal enum MouseOverState
		{
			None = 0,
			Annotation,
			ResizeNib,
			RotateNib,
			AnchorNib,
			TargetNib
		}
	}
}
