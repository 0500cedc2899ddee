namespace ElvaRo.WPF.Charting.Views.ViewRound
{
    /// <summary>
    /// Arguments for ChartEvent "SeriesTitleDeviceMoved".
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Public field rather than property, so handlers can overwrite it and the sender sees the
        /// change through the same instance.
        /// </summary>
        public HighlightingItemBase Series;

        /// <summary>
        /// Series is left null here; whoever raises the event sets it after construction.
        /// </summary>
        public SeriesTitleDeviceMovedEventArgs()
            : base()
        {
        }

    }

    /// <summary>
    /// Arguments for Chart event "BeforePropChange".
    /// </summary>
    public class BeforePropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Set this to 'true' to cancel the event/rendering.
        /// </summary>
        public bool Cancel;
        /// <summary>
        /// Old (current) value i.e. previous value of a changing value.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// New (pending) value i.e. future value of a changing value.
        /// </summary>
        public T NewValue;

        /// <summary>
        /// Internal, so code outside this assembly can only create the concrete subclasses below,
        /// which fix T to a point or a float.
        /// </summary>
        internal BeforePropChangeEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Arguments for ChartEvent "BeforePanning".
    /// </summary>
    public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
    {
        /// <summary>
        /// T is PointUnitCircle, so OldValue and NewValue are pan positions; Cancel starts false,
        /// so panning goes ahead unless a handler sets it.
        /// </summary>
        public BeforePanningRoundEventArgs() : base()
        {
        }
    }

    /// <summary>
    /// Arguments for ChartEvent "BeforeZooming".
    /// </summary>
    public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
    {
        /// <summary>
        /// T is float, so OldValue and NewValue are zoom amounts; Cancel starts false, so zooming
        /// goes ahead unless a handler sets it.
        /// </summary>
        public BeforeZoomingRoundEventArgs() : base()
        {
        }
    }

    /// <summary>
    /// Arguments for Chart event "Changed".
    /// </summary>
    public class AfterPropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Set this to 'true' to cancel further "rendering" which may be done after the event.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// Old value i.e. previous of the value which was changed.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// New value i.e. the new value which was changed.
        /// </summary>
        public T NewValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal AfterPropChangeEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Arguments for ChartEvent "AfterPropChange" -> "Zooming".
    /// </summary>
    public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<float>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomedRoundEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Arguments for ChartEvent "AfterPropChange" -> "Panning".
    /// </summary>
    public class PannedRoundEventArgs : AfterPropChangeEventArgs<PointUnitCircle>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PannedRoundEventArgs()
            : base()
        {
        }
    }
}
