// AnnotationBase: joined from 016_ElvaRo/src/WPF/BindableCharting/Annotations/AnnotationBase.States.cs (016 holds the base in nine pieces;
// 015 and 023 hold none).
// AnnotationBase.SelectedState and AnnotationBase.MouseOverState: declared nowhere in the repository;
// the members are those that the annotations, views and the chart set and test.
namespace ElvaRo.WPF.Charting.Annotations
{
    // The engine-side point and size types, as the 016 pieces were written against them.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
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
