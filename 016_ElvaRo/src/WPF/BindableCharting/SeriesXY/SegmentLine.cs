/*
 * Holds a line segment from point A (AX, AY) to point B (BX, BY) plus an arbitrary Tag, all stored
 * as dependency properties so each can be set by data binding. As a Freezable it can be cloned and
 * frozen by WPF, with CreateInstanceCore supplying the blank instance. Coordinates default to 0.0
 * and Tag to null.
 */
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// This class characterizes a SegmentLine on a viewport, with endpoints A and B.
    /// </summary>
    public class SegmentLine : Freezable
    {
        #region Constructors
        /// <summary>
        /// Creates an instance of Segment line.
        /// </summary>
        public SegmentLine()
        {
        }

        /// <summary>
        /// Creates a copy of SegmentLine.
        /// </summary>
        /// <param name="source">Segment line to copy.</param>
        public SegmentLine(SegmentLine source)
        {
            // Values go through the setters, so a bound source yields its current value as a local
            // value in the copy, not the binding itself.
            AX = source.AX;
            AY = source.AY;
            BX = source.BX;
            BY = source.BY;
            // A reference-type Tag is shared between source and copy, not duplicated.
            Tag = source.Tag;     
        }

        /// <summary>
        /// Freezable cloning calls this for an empty instance and then copies the property values
        /// into it.
        /// </summary>
        protected override Freezable CreateInstanceCore() { return new SegmentLine(); }

        #endregion
        #region DependencyProperties -> scene binding

        /// <summary>
        /// Bindings call SetValue directly and bypass the CLR wrappers, so any logic added to a
        /// wrapper would not run for bound values.
        /// </summary>
        public static readonly DependencyProperty AXProperty = DependencyProperty.Register(
            "AX", typeof(double), typeof(SegmentLine), new PropertyMetadata((double)(0.0)));
        public double AX
        {
            get { return (double)GetValue(AXProperty); }
            set { SetValue(AXProperty, value); }
        }

        public static readonly DependencyProperty AYProperty = DependencyProperty.Register(
            "AY", typeof(double), typeof(SegmentLine), new PropertyMetadata((double)(0.0)));
        public double AY
        {
            get { return (double)GetValue(AYProperty); }
            set { SetValue(AYProperty, value); }
        }
        public static readonly DependencyProperty BXProperty = DependencyProperty.Register(
            "BX", typeof(double), typeof(SegmentLine), new PropertyMetadata((double)(0.0)));
        public double BX
        {
            get { return (double)GetValue(BXProperty); }
            set { SetValue(BXProperty, value); }
        }
        public static readonly DependencyProperty BYProperty = DependencyProperty.Register(
            "BY", typeof(double), typeof(SegmentLine), new PropertyMetadata((double)(0.0)));
        public double BY
        {
            get { return (double)GetValue(BYProperty); }
            set { SetValue(BYProperty, value); }
        }

        public static readonly DependencyProperty TagProperty = DependencyProperty.Register(
            "Tag", typeof(object), typeof(SegmentLine), new PropertyMetadata(null));
        /// <summary>
        /// Generic tag property
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        #endregion
    }
}
