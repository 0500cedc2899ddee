using System.Windows.Forms;

using System;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// LegendBox3DBase is a legend box that shows the series names and draw styles in a box.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Description("LegendBox shows the series names and draw styles in a box.")]
	public class LegendBox3DBase : LegendBoxBase
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual bool FinalTest_GetCategorization() { return false; }
		internal virtual void FinalTest_OnSeriesTitleMouseMoveOver(bool bPress, UserInteractiveObject usrInteractiveObj) { }
		internal virtual void MouseMovedOverNotification(bool bOver, UserInteractiveObject uio) { }
		internal virtual LegendBoxSurfaces FinalTest_GetSurfaceScale() { return default; }

		#region Constructors and Init

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBox3DBase()
		{
			this.this_init();
			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		public LegendBox3DBase(IChartNode owner)
			: base(owner)
		{
			this.this_init();
		}

		/// <summary>
		/// Used to initialize class members.
		/// </summary>
		private void this_init ()
		{
			
		}

		/// <summary>
		/// Called when legend box is disposed or finalized. Disposes local IDisposable members.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#endregion

		#region Internal and Private Methods

		/// <param name="ePosition"></param>
		internal override void wugeu(LegendBoxPosition ePosition)
		{
			base.wugeu(ePosition);
		}
		#endregion

		#region Public
		#region Public Properties

		/// <summary>
		/// Absolute position of the legend. Click the arrow down button for the dropdown menu.
		/// </summary>
		[Description("Position of the legend box in relation to rest of the chart.")]
		public LegendBoxPosition Position
		{
			get
			{
				return this.m_position;
			}
			set
			{
				// Leaving the Manual position clears the manual location and size. The check reads
				// the old position, before the assignment.
				if (this.m_position == LegendBoxPosition.Manual)
				{
					this.m_bDraggedByUser = false;
				}
				this.m_position = value;
				this.ExecPropertyChanged(this, this, 16, "");
			}
		}

		#endregion
		#endregion

	}
}
