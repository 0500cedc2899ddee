using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Point with integer index presentation. For example Max and Min structures in Fast line rendering is this type
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Point with index to source data point.")]
    internal struct PointWithIndex
    {
        /// <summary>
        /// X value
        /// </summary>
        [System.ComponentModel.Description("X value.")]
		public float X;
        /// <summary>
        /// Y value
        /// </summary>
        [System.ComponentModel.Description("Y value.")]
		public float Y;
        /// <summary>
        /// Index
        /// </summary>
        public int Index;
 
        public PointWithIndex(float x, float y, int index)
        {
            this.X = x;
            this.Y = y;
            this.Index = index;
        }

        public override string ToString()
        {
        
			// Returns an empty string, so debugger and log output show nothing for this struct.
			return "";

        }
    }

    /// <summary>
    /// Buffers of coordinates, values, axes and segment limits, one item per index.
    /// </summary>
    internal class AxisValueBuffer
    {
        /// <summary>
        /// All seven arrays have the same length, count, and index i in each refers to the same
        /// item.
        /// </summary>
        public float[] m_coordsX;
        public float[] m_coordsY;
        public double[] m_valuesX;
        public double[] m_valuesY;
        public AxisX[] m_axesX;
        public AxisY[] m_axesY;
        public LimitYToSegment[] m_limitYToSegment;

        public AxisValueBuffer(int count)
        {
            m_coordsX = new float[count];
            m_coordsY = new float[count];
            m_valuesX = new double[count];
            m_valuesY = new double[count];
            m_axesX = new AxisX[count];
            m_axesY = new AxisY[count];
            m_limitYToSegment = new LimitYToSegment[count];
        }
    }
}
