/*
 * Holds two internal integer fields, mtqrm and mtqrn, and defines no behavior besides an empty
 * constructor.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using SharpDX.Direct3D9;
using System.Windows.Controls;
using SharpDX;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
	internal class jjkjy
	{
		internal int mtqrm;
		internal int mtqrn;
		public jjkjy()
		{
		}
	}
}
