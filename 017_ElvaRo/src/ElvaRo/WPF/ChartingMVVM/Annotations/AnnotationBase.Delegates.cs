using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
	/// <summary>
	/// The handler types of AnnotationBase's user-change events. AnnotationBase.MouseInteraction raises each with
	/// the annotation and its event arguments (for example RotatedByUserEventArgs).
	/// </summary>
	public abstract partial class AnnotationBase
	{
		[Description("The delegate to use for handlers that receive the AnchorAdjustedByUser event.")]
		public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);

		[Description("The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.")]
		public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);

		[Description("The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.")]
		public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);

		[Description("The delegate to use for handlers that receive the RotatedByUser event.")]
		public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);
	}
}
