// Out of the build: first-commit members of LineSeriesCursor.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ec = ElvaRo.ErrorCheck.ErrorChecking;
using gi = ElvaRo.Debugging;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class LineSeriesCursor
	{
        /// <summary>
        /// Instead of calling listeners now, this queues one UI task that carries the delegate list
        /// as it is at this moment. Delegates are immutable, so handlers added later are not
        /// included. CancelRendering is not read back here.
        /// </summary>
        internal void AddPositionChangedCallback(Queue<ElvaRo.Tasking.UITask> uiTaskQueue, double newValue)
        {
            if (this.m_aPositionChangedListeners != null) // If event has subscribers
            {
                PositionChangedEventArgs ev = new PositionChangedEventArgs();
                ev.CancelRendering = false;
                ev.NewValue = newValue;
                ev.Cursor = this;
                ElvaRo.Tasking.UITask t = new Tasking.UITask(this.m_aPositionChangedListeners, this, ev);
                uiTaskQueue.Enqueue(t);
            }
        }
	}
}
