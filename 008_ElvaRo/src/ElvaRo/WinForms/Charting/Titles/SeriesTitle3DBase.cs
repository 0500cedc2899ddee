using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Series3D title base class. It's a base class for all 3D-series titles.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Series3D title base class. It's a base class for all 3D-series titles.")]
	public class SeriesTitle3DBase : BorderedFilledTitle
	{
		#region Constructors

		/// <summary>Creates new title instance and places it into NULL owner.</summary>
	    public SeriesTitle3DBase()
	    {
	    }
	
	    /// <summary>Creates new title instance.</summary>
	    public SeriesTitle3DBase(IChartNode owner)
	        : base(owner)
	    {
	    }
	        
	    /// <summary>
	    /// Lets subclasses choose the serialization mode.
	    /// </summary>
	    internal SeriesTitle3DBase(IChartNode owner, global::gtaxp serializationMode)
	            : base(owner, serializationMode)
        {
        }
		#endregion
		
		
		#region Public properties
		
		/// <summary>
		/// Allow user to move title.
		/// </summary>
		[Description("Allow user to move title.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowDragging
		{
			// Read-only and hidden from the property grid and designer serialization. It only
			// reports m_bAllowDragging and cannot change it.
			get
			{
				return m_bAllowDragging;
			}
		}
		#endregion
	} 
}
