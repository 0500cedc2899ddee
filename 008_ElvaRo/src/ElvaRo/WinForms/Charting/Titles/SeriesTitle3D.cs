/*
 * 3D series title that owns a world-space offset point with X, Y and Z values. The point is
 * created at (0, 0, 0) during construction and re-parented whenever the title changes owner. If it
 * is missing at that moment, it is recreated. Setting WorldOffset disposes a replaced point, and
 * Dispose releases the current one.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Series3D title class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Series3D title class.")]
	public class SeriesTitle3D : SeriesTitle3DBase
	{
		#region Constructors
        
        /// <summary>Creates new title instance and places it into NULL owner.</summary>
		public SeriesTitle3D()
                : this(null)
        {
        }

        
        /// <summary>Creates new title instance.</summary>
		public SeriesTitle3D(IChartNode owner)
                : this(owner, global::gtaxp.mytnx)
        {
        }
        
        
        internal SeriesTitle3D(IChartNode owner, global::gtaxp serializationMode)
                : base(owner, serializationMode)
        {
            LocalObjectConstructor();
        }

		#endregion


		#region Internal variables
		/// <summary>
		/// Offset in world values, owned by this title and parented to it.
		/// </summary>
		internal PointDoubleXYZ m_worldOffset = null;
		#endregion
		
		
		#region Internal variables - types
		#endregion


		#region Private methods

		/// <summary>Common initialization.</summary>
		private void LocalObjectConstructor() //will be called after Public constructor
		{
			// Runs after the base constructor, so the world offset exists from the start.
			CreateWorldOffset();
		}
		#endregion


		#region Base class overrides and basic functions - Initialize, Dispose
        
        protected override void Dispose(bool disposing)
		{
			// The point is disposed only when disposing is true, but the field is cleared in both
			// cases.
			if (disposing && m_worldOffset != null) 
				m_worldOffset.Dispose();
			m_worldOffset = null;

			base.Dispose(disposing);
		}
		

		private void CreateWorldOffset()     //create offset point
		{
			if (m_worldOffset != null) 
				m_worldOffset.Dispose();
			// Any previous point is disposed first, and the new one is parented to this title.
			m_worldOffset = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
		}
		#endregion


		#region Private methods
		private void _SetOffset3D(PointDoubleXYZ value)
		{
			// Reassigning the current point does not dispose it. A null value creates a zero point
			// only after initialization.
			if (m_worldOffset != null && m_worldOffset != value) 
				m_worldOffset.Dispose();
			m_worldOffset = value;
			if (m_worldOffset != null) 
				m_worldOffset.ChangeParentChartNode(this);
			else if (m_bInitialized)
				CreateWorldOffset();
		}
		#endregion


		#region Base class overrides and basic functions - Misc 
		
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{	
			bool bRes = base.ChangeParentChartNode(owner);
			// A missing offset is recreated at the origin, and the method then reports a change
			// (true).
			if (m_worldOffset == null)
			{
				m_worldOffset = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
				bRes = true;
			}
			else
				bRes |= m_worldOffset.ChangeParentChartNode(this);

			return bRes;
		}
		#endregion


		#region Public properties
		
		/// <summary>
		/// The setter delegates to _SetOffset3D and then raises ExecPropertyChanged with 0U.
		/// </summary>
		[Description("Offset as world values.")]
		public PointDoubleXYZ WorldOffset { get { return m_worldOffset; } set { this._SetOffset3D(value); this.ExecPropertyChanged(this, this, 0U, ""); } }
		#endregion
	}
}
