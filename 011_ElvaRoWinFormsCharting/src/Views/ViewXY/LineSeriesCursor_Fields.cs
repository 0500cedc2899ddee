using System;
using System.Collections.Generic;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{	
	public partial class LineSeriesCursor
	{
        #region Nonserialized fields
        [NonSerialized]
        internal int m_iNewMouseY;
        [NonSerialized]
        internal int m_iNewMouseX;
        [NonSerialized]
        internal RuntimeDIProps? m_runtimeDIProps;
		/// <summary>
		/// The X value is serialized, unlike the mouse and layout fields around it.
		/// </summary>
		internal double m_dXValue;
		/// <summary>
		/// Set when a new cursor position is to fire the object update (set by the drag and the snap, cleared by the X setter).
		/// </summary>
		internal bool m_bNewPositionFiresObjectUpdate;
		[NonSerialized]
		internal RectangleRD m_recLinePath;
		[NonSerialized]
		internal List<RectangleRD> m_recMouseGrabAreas = new List<RectangleRD>();
		/// <summary>
		/// The cursor line's draw data (m_dd); ViewXY.FreeDrawData frees it.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_persistentGraphics;
		#endregion

		#region m_iAssignXAxisIndex
		internal
		int m_iAssignXAxisIndex;
		#endregion
		#region m_lineStyle
		internal
		LineStyle m_lineStyle;
		#endregion
		#region m_bThinHairCross
		internal
		bool m_bThinHairCross;
		#endregion
		#region m_bHairCrossColorMixing
		internal
		bool m_bHairCrossColorMixing;
		#endregion
		#region m_enumStyle
		internal
		CursorStyle m_enumStyle = CursorStyle.PointTracking;
		#endregion
		#region m_pointStyle
		internal
		PointShapeStyle m_pointStyle;
		#endregion
		#region m_bFullHeight
		internal
		bool m_bFullHeight;
		#endregion
		#region m_bSnapToPoints
		internal
		bool m_bSnapToPoints;
		#endregion
		#region m_bIndicateTrackYRange
		internal
		bool m_bIndicateTrackYRange;
		#endregion
        #region m_bBehind
        internal
		bool m_bBehind;
		#endregion
		#region m_dMouseGrabPadding
		internal
		double m_dMouseGrabPadding = 1;
		#endregion
	}
}
