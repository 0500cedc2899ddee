/*
 * Groups a line style and a label style for map lines, each held as a child node chained to this
 * object as its parent. Construct creates both children. A setter that is given null replaces it
 * with a fresh default child rather than leaving the field empty. ChainParent re-links both
 * children to this node, creating any missing one first, and Dispose releases both.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.ComponentModel;


namespace ElvaRo.WinForms.Charting.Maps
{
	/// <summary>
	/// Contains settings for map lines: line style and label style.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Line Options.")]
	public class LineOptions : ChartNode
	{
		#region Fields
		internal LineStyle m_lineStyle;
		internal MapItemTitle m_itemNameTextStyle;
		#endregion

		#region Constructors
		
		public LineOptions()
			: base()
		{
			Construct();
		}

		public LineOptions(Map owner)
			: base(owner)
		{
			Construct();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if( m_lineStyle != null )
					m_lineStyle.Dispose();
				if( m_itemNameTextStyle != null)
					m_itemNameTextStyle.Dispose();
			} 

			// Fields are cleared even when disposing is false, so after Dispose both getters
			// return null.
			m_lineStyle = null;
			m_itemNameTextStyle = null;
			base.Dispose(disposing);
		}

		protected virtual void Construct()
		{
			// Line style
			InitLineStyle();
			// Name style
			InitItemNameStyle();
		}

		private void SetLineStyle(LineStyle ls)
		{
			m_lineStyle = ls;
			// A supplied style is chained so its parent becomes this node; a null one is replaced
			// by a new default.
			if( m_lineStyle != null )
				m_lineStyle.ChainParent(this);
			else
				InitLineStyle();
		}

		private void SetMapItemTitle(MapItemTitle value)
		{
			m_itemNameTextStyle = value;
			// Same rule as SetLineStyle: a non-null title is re-parented here, and null yields a
			// default title.
			if( m_itemNameTextStyle != null )
				m_itemNameTextStyle.ChainParent(this);
			else
				InitItemNameStyle();
		}

		private void InitLineStyle()
		{
			m_lineStyle = new LineStyle(this);
		}

		private void InitItemNameStyle()
		{
			m_itemNameTextStyle = new MapItemTitle(this, false);
		}
		#endregion

		// =====================================================================
		#region Public methods
		public override string ToString()
		{
			return "";			
		}
		#endregion

		// =====================================================================
		#region IChartNodeInt

		internal override bool ChainParent(IChartNodeInt pParent)
		{
			bool ok = base.ChainParent( pParent );
			// Recreates children that were cleared, for example by Dispose, before they are
			// chained.
			if( m_lineStyle == null )
				m_lineStyle = new LineStyle(this);
			if( m_itemNameTextStyle == null )
				m_itemNameTextStyle = new MapItemTitle(this, false);
			bool childDone = m_lineStyle.ChainParent(this);
			// The non-short-circuit |= makes sure the label style is always chained, even when the
			// line style call returned true.
			childDone |= m_itemNameTextStyle.ChainParent(this);
			// True if any of the three ChainParent calls returned true.
			return ok | childDone;
		}
		#endregion
		
		// =====================================================================
		#region Public properties
		[Description("Line style.")]
		public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				this.SetLineStyle(value);
				NotifyRepaint();
			}
		}

		[Description("Label style.")]
		public MapItemTitle LabelStyle
		{
			get
			{
				return m_itemNameTextStyle;
			}
			set
			{
				this.SetMapItemTitle(value);
				NotifyRepaint();
			}
		}
		#endregion
	}
}
