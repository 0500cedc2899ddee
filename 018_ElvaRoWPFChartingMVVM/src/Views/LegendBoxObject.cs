using RD1=ElvaRo.RenderingDefinitions;
using C1=ElvaRo.WPF.ChartingMVVM;
using VwT=ElvaRo.WPF.ChartingMVVM.Views;
using IL=System.Runtime.Serialization;
using TD1=ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.Windows;

using SWF = System.Windows.Forms;
namespace ElvaRo.WPF.ChartingMVVM.Views
{
	/// <summary>
	/// One legend entry: the series, slice or sector it stands for, plus its hit boxes in container
	/// coordinates.
	/// </summary>
	[Serializable()]
	public class LegendBoxObject : IDisposable
	{
		// Joined from 016_ElvaRo/src/WPF/BindableCharting/Views/LegendBoxObject.cs: fields this class reads and never declared.
		internal object m_lbmoOwner;
		internal RD1::RectangleRD m_rectLegendBoxTitleText = RD1::RectangleRD.Empty;
		internal RD1::RectangleRD m_rectLegendCheckBox = RD1::RectangleRD.Empty;
		[NonSerialized]
		internal object m_obj;

		/// <summary>
		/// Set during layout; not serialized, so an entry must be laid out again before hit tests
		/// match.
		/// </summary>
		[NonSerialized]
		internal RD1::RectangleRD m_rectObjectBox = RD1::RectangleRD.Empty;

		/// <summary>
		/// Title box rect in cotainer coordinates
		/// </summary>
		[NonSerialized]
		internal RD1::RectangleRD m_rectTitleBox = RD1::RectangleRD.Empty;

		internal LegendBoxObject(object obj)
		{
			m_obj = obj;
		}
		[IL::OnDeserialized()]
		protected void OnDeserialized(IL::StreamingContext context)
		{
			// Clears the boxes after deserialization so stale positions are never hit-tested
			// before the next layout.
			m_rectObjectBox = RD1::RectangleRD.Empty;
			m_rectTitleBox = RD1::RectangleRD.Empty;
		}
		
		#region IDisposable Pattern Members
		/// <summary>
		/// Dispose code.
		/// </summary>
		/// <param name="disposing">True if Dispose()-method was called, false if destructor was called.</param>
		protected virtual void Dispose(bool disposing)
		{
            // Only drops the reference; the referenced object is not disposed here, as this entry
            // does not own it.
            m_obj = null;
		}
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			System.GC.SuppressFinalize(this); 
			Dispose(true);
		}
		#endregion
		
	}
}
