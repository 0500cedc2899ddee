/*
 * Round series title that owns a pixel offset point. The point is created during construction,
 * re-parented when the title changes owner, and disposed together with the title. The Offset
 * setter assigns the field directly, re-parents a non-null point, and creates a new zero point for
 * null once the title is initialized. It then raises ExecPropertyChanged.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Round series title.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Round series title.")]
	public class RoundSeriesTitle : BorderedFilledTitle
	{
		#region Internal variables

		/// <summary>
		/// Pixel offset of the title, parented to this title.
		/// </summary>
		internal PointIntXY m_pointOffset;

		#endregion


		#region Constructors

		/// <summary>Creates new title instance and places it into NULL owner.</summary>
		public RoundSeriesTitle()
			: this(null)
        {
        }


		/// <summary>Creates new title instance.</summary>
		public RoundSeriesTitle(IChartNode owner)
			: this(owner, global::gtaxp.mytnx)
        {
        }

		

		/// <summary>Creates new title instance.</summary>
		internal RoundSeriesTitle(IChartNode owner, global::gtaxp serializationMode)
			: base(owner, serializationMode)
		{
			// Runs after the base constructor, so the offset point exists before the object is
			// used.
			LocalObjectConstructor();
		}

		#endregion
		

		#region Private methods

		private void LocalObjectConstructor()  //will be called after Public constructor
		{
            CreateOffset();
		}

		#endregion


		#region Base class overrides and basic functions - Initialize, Dispose

		protected override void Dispose(bool disposing)
		{
			// The point is disposed only when disposing is true, but the field is cleared either
			// way.
			if (disposing && m_pointOffset != null)
			{
				m_pointOffset.Dispose();
			}
			this.m_pointOffset = null;

			base.Dispose(disposing);
		}

		private void CreateOffset()     //create offset point   
		{
			if (m_pointOffset != null) 
				m_pointOffset.Dispose(); 
			// A zero offset point is created with this title as its parent. Any previous point is
			// disposed first.
			m_pointOffset = new PointIntXY(this, 0, 0); 
		}
        #endregion


		#region Private methods
		private void _SetOffset(PointIntXY value)
		{ 
			// An identical value is not disposed. A null value is replaced by a zero point only
			// after initialization.
			if (this.m_pointOffset != null && this.m_pointOffset != value) 
				this.m_pointOffset.Dispose(); 
			this.m_pointOffset = value;
			if (m_pointOffset != null) 
				m_pointOffset.ChangeParentChartNode(this);
			else if (m_bInitialized)
				this.CreateOffset();         
		}
        #endregion


		#region Base class overrides and basic functions - Misc 
		
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// Either the base or the offset point reporting a change makes the result true.
			bool bRes = base.ChangeParentChartNode(owner);
            if (m_pointOffset != null)
                bRes |= m_pointOffset.ChangeParentChartNode(this);
            return bRes;
		}
		#endregion


		#region Public properties

		/// <summary>
		/// Assigns the field without the dispose step used in _SetOffset.
		/// </summary>
		[Description("Offset.")]
		public PointIntXY Offset { get { return m_pointOffset; } set { this.m_pointOffset = value; if (m_pointOffset != null) m_pointOffset.ChangeParentChartNode(this); else if (this.m_bInitialized) this.CreateOffset(); this.ExecPropertyChanged(this, this, 0U, ""); } }
		#endregion

    }
}
