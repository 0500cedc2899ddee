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
		/// A view that is gone has nothing to update, as in the base. Axis positioning indexes are
		/// rebuilt only after the base has applied the change, and the location change is raised
		/// last.
		/// </summary>
		internal override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			ViewXY viewXY = Owner.Target as ViewXY;
			base.OnCollectionChanged(sender, e);
			viewXY?.CheckAndUpdateSeriesYAxis();
			viewXY?.UpdateAnnotationsAxisYValues();
		}
		#endregion
	}
}
