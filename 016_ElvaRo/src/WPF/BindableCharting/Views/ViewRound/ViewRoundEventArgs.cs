/*
 * Event argument types raised around round-view changes. The Before types carry the old and new
 * value and a Cancel flag, and the After types carry the same values with a CancelRendering flag.
 * They are specialised for pan positions (PointUnitCircle) and zoom factors (float).
 */
using System;

namespace ElvaRo.WPF.BindableCharting.Views.ViewRound
{
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        public HighlightingItemBase Series;
    }

    public class BeforePropChangeEventArgs<T> : ChartEventArgs
    {
        public bool Cancel = false;
        public T OldValue;
        public T NewValue;

        /// <summary>
        /// Being internal, only this assembly can create these arguments; handlers can read and
        /// change the public fields.
        /// </summary>
        internal BeforePropChangeEventArgs()
        {

        }
    }
    public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
    {

    }
    public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
    {

    }

    public class AfterPropChangeEventArgs<T> : ChartEventArgs
    {
        public bool CancelRendering = false;
        public T OldValue;
        public T NewValue;

        /// <summary>
        /// Internal for the same reason as the Before arguments: instances come from inside the
        /// assembly and are passed on to handlers.
        /// </summary>
        internal AfterPropChangeEventArgs()
        {

        }
    }
    public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<Single>
    {

    }
    public class PannedRoundEventArgs : AfterPropChangeEventArgs<PointUnitCircle>
    {

    }
}
