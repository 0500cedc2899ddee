/*
 * Caches a view X minimum and a list of overlapped band layer images. The list can be reordered in
 * place, with no other logic attached.
 */
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    internal class BandSeriesAdaptiveModeSpecialHelper
    {
        private double viewXMinCached;
        private List<LayerImageData> overlappedBandsCached;

        public double ViewXMinCached
        {
            get { return viewXMinCached; }
            set { viewXMinCached = value; }
        }

        public List<LayerImageData> OverlappedBandsCached
        {
            set { overlappedBandsCached = value; }
            get { return overlappedBandsCached; }
        }

        /// <summary>
        /// The capacity only presizes the list, which starts empty.
        /// </summary>
        public BandSeriesAdaptiveModeSpecialHelper(int capacity = 10)
        {
            OverlappedBandsCached = new List<LayerImageData>(capacity);
        }

        /// <summary>
        /// Reverses the cached list in place, so calling this twice restores the original order.
        /// </summary>
        internal void DestackCachedBands()
        {
            OverlappedBandsCached.Reverse();
        }
    }
}
