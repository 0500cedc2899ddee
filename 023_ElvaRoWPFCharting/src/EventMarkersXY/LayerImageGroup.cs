/*
 * Groups a list of LayerImageData items under a double level. The list starts empty with the given
 * capacity, both properties can be replaced freely, and ReverseLayers flips the list's order in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.EventMarkersXY;

using ElvaRo.WPF.Charting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.Charting.EventMarkersXY
{
    class LayerImageGroup
    {
        double m_dLevel;  
        List<LayerImageData> m_layers;   

        public double Level
        {
            get { return m_dLevel; }
            set { m_dLevel = value; }
        }

        public List<LayerImageData> Layers
        {
            get { return m_layers; }
            set { m_layers = value; }
        }

        /// <summary>
        /// The capacity only presizes the list, and a negative value makes the List constructor
        /// throw.
        /// </summary>
        public LayerImageGroup(int nInitialCapacity = 10)
        {
            Layers = new List<LayerImageData>(nInitialCapacity);
        }

        internal void ReverseLayers()
        {
            Layers.Reverse();
        }
    }
}
