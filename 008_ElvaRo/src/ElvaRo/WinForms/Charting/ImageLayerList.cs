/*
 * Serializable list of ImageLayer objects with only a parameterless constructor.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of ImageLayers
    /// </summary>
    [Serializable]
    public class ImageLayerList : List<ImageLayer>
    {
        public ImageLayerList() : base() { }
    }
}
