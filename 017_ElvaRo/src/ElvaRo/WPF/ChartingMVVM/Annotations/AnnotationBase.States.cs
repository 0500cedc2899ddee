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
