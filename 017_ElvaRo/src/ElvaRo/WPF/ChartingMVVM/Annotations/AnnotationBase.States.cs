// AnnotationBase.SelectedState and AnnotationBase.MouseOverState: joined from 016_ElvaRo/src/WPF/BindableCharting/
// Annotations/AnnotationBase.States.cs (declared nowhere in 017/018), with this flavour's namespace.
namespace ElvaRo.WPF.ChartingMVVM.Annotations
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
