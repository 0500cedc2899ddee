using System.Collections.Specialized;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Collection of axes.
	/// </summary>
	public class AxisYCollection : ChildObjectCollection<AxisY>
	{
		public AxisYCollection()
			: base()
		{
			m_updateType = 0x400;
		}

		#region NotifyCollection
		/// <summary>
		/// The owner must be a ViewXY, or the calls below throw. Axis positioning indexes are
		/// rebuilt only after the base has applied the change, and the location change is raised
		/// last.
		/// </summary>
		internal override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			ViewXY viewXY = Owner.Target as ViewXY;
			base.OnCollectionChanged(sender, e);
			viewXY.CheckAndUpdateSeriesYAxis();
			viewXY.UpdateAnnotationsAxisYValues();
		}
		#endregion
	}
}
