/*
 * Declares part of a chart user control. An internal event keeps its handler list in one field and
 * updates it without locks. A static constructor fills a five-colour spectrum array, and the
 * parameterless constructor defers to the settings-taking constructor.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.Sharing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Configure;
using ElvaRo.WinForms.Charting.Data;
using ElvaRo.WinForms.Charting.Persistency;
using ElvaRo.WinForms.Charting.Secondary;
using ElvaRo.WinForms.Charting.Themes;
using ElvaRo.WinForms.Charting.Utils;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region fields

        /// <summary>
        /// Holds the combined handler delegate for fneqh and is skipped by runtime serialization.
        /// </summary>
        [NonSerialized]
        private tcwyv m_internalEventHandler;

        #endregion fields

        internal event tcwyv fneqh
        {
            add
            {
                tcwyv eventHandler = this.m_internalEventHandler;
                tcwyv previous;
                // Retries until no other thread changed the field between the read and the swap,
                // so concurrent subscriptions are not lost.
                do
                {
                    previous = eventHandler;
                    var d = (tcwyv)System.Delegate.Combine(previous, value);
                    eventHandler = global::System.Threading.Interlocked.CompareExchange(ref this.m_internalEventHandler, d, previous);
                } while (eventHandler != previous);
            }
            remove
            {
                tcwyv eventHandler = this.m_internalEventHandler;
                tcwyv previous;
                do
                {
                    previous = eventHandler;
                    // Same retry loop as add; removing a handler that was never added leaves the
                    // list unchanged.
                    var d = (tcwyv)System.Delegate.Remove(previous, value);
                    eventHandler = global::System.Threading.Interlocked.CompareExchange(ref this.m_internalEventHandler, d, previous);
                } while (eventHandler != previous);
            }
        }

        static LanneRen()
        {
            // Runs once before the type is first used, setting five colours in spectrum order from
            // red to violet.
            ColorSpectrumArray = new ColorRD[] { ColorRD.Red, ColorRD.Yellow, ColorRD.Green, ColorRD.Blue, ColorRD.Violet };
        }

        /// <summary>
        /// The cast selects the RenderingSettings overload and passes it null.
        /// </summary>
        public LanneRen()
            : this((RenderingSettings)null)
        {
        }
    }
}
