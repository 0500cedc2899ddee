// Joined from 018_ElvaRoWPFChartingMVVM/src/IChartNodeInt.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Linq;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Internal tree node; Parent links each chart object up toward the LightningChart.
    /// OnChartObjectPropertyChanged carries an eventNumber so a change passed between parent and
    /// child can be recognised and not re-sent in a loop, and IsCallFromChild lets a node tell
    /// whether a call came up from its own child.
    /// </summary>
    interface IChartNodeInt
    {
        /// <summary>
        /// Ref to parent object.
        /// </summary>
        IChartNodeInt Parent { get; }

        /// <summary>
        /// Ref to LightningChart control.
        /// </summary>
        LightningChart Chart { get; }

        /// <summary>
        /// On this chartObject's PropertyChanged event.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        /// <param name="eventNumber">Avoid event looping.</param>
        /// <param name="ownerMessageInfo">Event source name (object name), useful for error messages.</param>
        void OnChartObjectPropertyChanged(object sender, object e, uint eventNumber, string ownerMessageInfo);

        /// <summary>
        /// To restrict infinite message loops that might cause deadlocks:
        /// Check if we are calling from the child.
        /// </summary>
        /// <param name="chartObject">Chart object that made the call.</param>
        bool IsCallFromChild(IChartNodeInt chartObject);
    }
}
