// Out of the build: first-commit members of SurfaceGridSeries3D.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
using System;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	public partial class SurfaceGridSeries3D
	{
        /// <summary>
        /// Moves all data one step towards the small end along the first index.
        /// </summary>
        /// <param name="sizeX">Size of the first dimension.</param>
        /// <param name="sizeZ">Size of the second dimension.</param>
        private void InternalInsertRowBackAndScroll(int sizeX, int sizeZ)
        {
            // Move all rows/columns one step towards small End
            for (int i = 0; i < sizeX - 1; i++)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                
                    m_data[i, z] = m_data[i + 1, z];
                }
            }
            SetCurrentValue(DataProperty, m_data);
        }
	}
}
