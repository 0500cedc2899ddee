/*
 * Abstract base for a chart event marker that owns a label title, a symbol of the generic node
 * type and an integer offset, and keeps each dependency property mirrored in a field. Each
 * property-changed callback compares the new value with its field, hands real changes to anekw,
 * amzgs or andbs, and then invalidates the chart. The symbol shape, size and flag queries are
 * virtual; unless a subclass overrides them, they post a missing-implementation message and return
 * a fallback value. Drawing caches two page rectangles and draw data, which FreeDrawData clears.
 * IsPositionOver hit-tests those rectangles, and dragging shifts every mouse position by offsets
 * captured when the drag starts.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Event marker common base class.")]
	public abstract class EventMarkerCommonBase<SYMBOL> : DraggableObject, IDDContainer
		where SYMBOL : ChartNode
	{
		// *** DEPENDENCY PROPERTIES ***

		#region Visible
		[Description("Gets or sets is event marker visible or not. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
			typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>),
			new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

		internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerCommonBase<SYMBOL> markerBase = (EventMarkerCommonBase<SYMBOL>)d;
			bool controlValue = (bool)e.NewValue;
			// The early return keeps a repeated value from invalidating the chart again; the
			// inherited m_bVisible field is also what InteractiveDeviceStateChanged checks.
			if (markerBase.m_bVisible == controlValue)
			{
				return;
			}
			markerBase.m_bVisible = controlValue;
			markerBase.InvalidateChart();
		}
		#endregion

		#region Label
		[Description("Gets or sets label. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle Label
		{
			get
			{
				return (ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle)GetValue(LabelProperty);
			}
			set
			{
				SetValue(LabelProperty, value);
			}
		}

		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
			typeof(ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle), typeof(EventMarkerCommonBase<SYMBOL>),
			new PropertyMetadata(null, new PropertyChangedCallback(OnLabelChanged)));

		internal static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerCommonBase<SYMBOL> emb = (EventMarkerCommonBase<SYMBOL>)d;
			ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle val = (ElvaRo.WPF.ChartingMVVM.Titles.EventMarkerTitle)e.NewValue;
			// Assigning the same title instance again does nothing, while a different instance
			// goes through anekw, which disposes the previous title.
			if (emb.m_label == val)
			{
				return;
			}
			emb.anekw(val);
			emb.InvalidateChart();
		}
		#endregion

		#region Offset
		[Description("Gets or sets symbol offset from it's designated position. This is a dependency property.")]
		public PointIntXY Offset
		{
			get
			{
				return (PointIntXY)GetValue(OffsetProperty);
			}
			set
			{
				SetValue(OffsetProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty OffsetProperty = System.Windows.DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(EventMarkerCommonBase<SYMBOL>), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnOffsetChanged)));

		internal static void OnOffsetChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerCommonBase<SYMBOL> obj = (EventMarkerCommonBase<SYMBOL>)d;
			PointIntXY val = (PointIntXY)e.NewValue;
			// A different offset instance reaches amzgs, which disposes the previous offset before
			// storing this one.
			if (obj.m_offset == val)
				return;
			obj.amzgs(val);
			obj.InvalidateChart();
		}
		#endregion

		#region ClipInsideGraph
		[Description("Gets or sets if Marker is clipped inside graph area. This is a dependency property.")]
		public bool ClipInsideGraph
		{
			get
			{
				return (bool)GetValue(ClipInsideGraphProperty);
			}
			set
			{
				SetValue(ClipInsideGraphProperty, value);
			}
		}

		public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register("ClipInsideGraph",
			typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>),
			new PropertyMetadata(true, new PropertyChangedCallback(OnClipInsideGraphChanged)));

		private static void OnClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerCommonBase<SYMBOL> em = (EventMarkerCommonBase<SYMBOL>)d;
			bool val = (bool)e.NewValue;
			// andbs returns true only when the stored flag actually changed, so the chart is
			// redrawn only on a real change.
			if (em.andbs(val))
			{
				em.InvalidateChart();
			}
		}
		#endregion
		// *** END OF DEPENDENCY PROPERTIES ***

		[NonSerialized]
		internal global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData m_symbolData;
		
		/// <summary>
		/// Backing store for SymbolTextureID; FreeDrawData(true) disposes a texture only when this
		/// is zero or greater, and stores back whatever index the dispose call leaves.
		/// </summary>
		private int m_resourceIndex;
		internal EventMarkerTitle m_label;
		internal PointIntXY m_offset;
		internal SYMBOL m_symbol;
		internal CenterClipping m_CenterClipping = CenterClipping.Center;
		internal bool m_bClipInsideGraph = true;
		[NonSerialized]
		internal RectangleRD m_rectSymbolPage0;
		[NonSerialized]
		internal RectangleRD m_rectSymbolPage1;
		[NonSerialized]
		internal int anbyn;
		[NonSerialized]
		internal int anbyo;
		[NonSerialized]
		internal int m_iX;
		[NonSerialized]
		internal int m_iY;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_dd;
		 [NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.PointShapeData anekt;
		[NonSerialized]
		internal int aneku;
		[NonSerialized]
		internal int anekv;
		protected Cursor m_cursorDragging = MouseCursors.SizeWE;

		/// <summary>
		/// CreateParts calls virtual methods, so subclass overrides of CreateLabel, CreateSymbol
		/// and CreateOffset run before the subclass constructor body does.
		/// </summary>
		public EventMarkerCommonBase()
		{
			CreateParts();
		}

		public EventMarkerCommonBase(IChartNode owner)
			: base(owner)
		{
			CreateParts();
		}

		private void CreateParts()
		{
			CreateLabel();
			CreateSymbol();
			CreateOffset();
		}

		internal virtual global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData SymbolData
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Default used when a subclass does not override: it posts an information message of type
		/// MissingImplementation with a stack trace to the chart and returns Shape.Bitmap.
		/// </summary>
		internal virtual Shape angox()
		{
			m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, global::tastd.anfys(34505), new StackTrace().ToString());
			return Shape.Bitmap;
		}

		internal virtual int SymbolTextureID
		{
			get
			{
				return m_resourceIndex;
			}
			set
			{
				m_resourceIndex = value;
			}
		}

		/// <summary>
		/// Disposes any existing label, then builds a white, right- and bottom-aligned title
		/// without shadow. The fields are set first and then published, so when
		/// SetCurrentValue(LabelProperty) runs, OnLabelChanged finds m_label already equal and
		/// returns without calling anekw.
		/// </summary>
		protected virtual void CreateLabel()
		{
			if (m_label != null)
			{
				m_label.Dispose();
			}
			m_label = new EventMarkerTitle(this, FontUsage.Default);
			ChartTools.SetColorAndUpdateColorRD(ref m_label.m_colorUI, System.Windows.Media.Colors.White, ref m_label.m_color);
			m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_label.m_enumVertAlign = AlignmentVertical.Bottom;
			m_label.m_shadow.m_style = TextShadowStyle.Off;
			m_label.SetCurrentValue(EventMarkerTitle.ColorProperty, m_label.m_colorUI);
			m_label.SetCurrentValue(EventMarkerTitle.HorizontalAlignProperty, m_label.m_enumHorizAlign);
			m_label.SetCurrentValue(EventMarkerTitle.VerticalAlignProperty, m_label.m_enumVertAlign);
			m_label.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_label.m_shadow.m_style);
			SetCurrentValue(LabelProperty, m_label);
		}

		protected virtual void CreateSymbol()
		{

		}

		/// <summary>
		/// Replaces any offset with a new zero offset owned by this marker; OnOffsetChanged then
		/// sees the field already matching and returns early.
		/// </summary>
		protected virtual void CreateOffset()
		{
			if (m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = new PointIntXY(this, 0, 0);
			SetCurrentValue(OffsetProperty, m_offset);
		}

		/// <summary>
		/// With disposing true, it releases the draw data fully, including the texture, and
		/// disposes the symbol, label and offset. The references are set to null on either path
		/// before base.Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			
			if (disposing)
			{
				FreeDrawData(true);
				if (m_symbol != null)
				{
					m_symbol.Dispose();
				}
				if (m_label != null)
				{
					m_label.Dispose();
				}
				if (m_offset != null)
				{
					m_offset.Dispose();
				}
			}
			m_label = null;
			m_offset = null;
			m_cursorDragging = null;
			m_symbol = default(SYMBOL);
			base.Dispose(disposing);
		}

		/// <summary>
		/// The interface path releases less: it clears the rectangles and marks the vertices dirty,
		/// but keeps the draw data and the texture.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// With releaseAll false, m_dd is kept and only its vertex data is marked dirty; with true,
		/// m_dd and the symbol texture are disposed. The symbol is freed only if it implements
		/// IDDContainer, and the label is freed whenever it exists.
		/// </summary>
		internal virtual void FreeDrawData(bool releaseAll = false)
		{
			m_rectSymbolPage0 = RectangleRD.Empty;
			m_rectSymbolPage1 = RectangleRD.Empty;
			if (releaseAll)
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_dd);
			}
			else if (m_dd != null)
			{
				m_dd.MarkVertexDataDirty();
			}
			if (m_symbol is IDDContainer)
			{
				(m_symbol as IDDContainer).FreeDrawData();
			}
			if (releaseAll)
			{
				// The helper takes the index by ref, and its resulting value is written back
				// through SymbolTextureID.
				if (0 <= SymbolTextureID)
				{
					int index = SymbolTextureID;
					ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref index);
					SymbolTextureID = index;
				}
			}
			if (m_label != null)
			{
				m_label.FreeDrawData();
			}
		}

		/// <summary>
		/// Disposes the previous label unless it is the same instance, stores and publishes the new
		/// one, and re-parents it to this marker. A null label is first published as null
		/// (OnLabelChanged sees it equal) and then replaced by CreateLabel, so m_label is never
		/// null afterwards.
		/// </summary>
		internal void anekw(EventMarkerTitle label)
		{
			if (m_label != null && m_label != label)
			{
				m_label.Dispose();
			}
			m_label = label;
			SetCurrentValue(LabelProperty, m_label);
			if (m_label != null)
			{
				m_label.SetSubNodeOwners(this);
				return;
			}
			CreateLabel();
		}

		/// <summary>
		/// Same ownership rule as anekw, but there is no property to publish. A null symbol falls
		/// back to CreateSymbol, which is empty in this class, so m_symbol stays null unless a
		/// subclass fills it.
		/// </summary>
		internal void anekx(SYMBOL symbol)
		{
			if (m_symbol != null && m_symbol != symbol)
			{
				m_symbol.Dispose();
			}
			m_symbol = symbol;
			if (m_symbol != null)
			{
				m_symbol.SetSubNodeOwners(this);
				return;
			}
			CreateSymbol();
		}

		/// <summary>
		/// Same pattern as anekw for the offset; a null offset ends up replaced by a new zero
		/// offset from CreateOffset.
		/// </summary>
		internal void amzgs(PointIntXY offset)
		{
			if (m_offset != null && m_offset != offset)
			{
				m_offset.Dispose();
			}
			m_offset = offset;
			SetCurrentValue(OffsetProperty, m_offset);
			if (m_offset != null)
			{
				m_offset.SetSubNodeOwners(this);
				return;
			}
			CreateOffset();
		}

		internal bool andbs(bool clipInsideGraph)
		{
			if (m_bClipInsideGraph != clipInsideGraph)
			{
				m_bClipInsideGraph = clipInsideGraph;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds state that is not serialized: it clears both page rectangles and recomputes the
		/// label's rendering color from its serialized WPF color. This requires m_label to be
		/// non-null.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_rectSymbolPage0 = default(RectangleRD);
			m_rectSymbolPage1 = default(RectangleRD);
			m_label.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_label.m_colorUI);
		}

		/// <summary>
		/// These three defaults, like angox, post a missing-implementation message and return false
		/// or 0, so drag offsets are only meaningful when a subclass overrides them.
		/// </summary>
		internal virtual bool IsSymbolFlag()
		{
			m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, global::tastd.anfys(34308), new StackTrace().ToString());
			return false;
		}

		internal virtual float SymbolWidth()
		{
			m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, global::tastd.anfys(34397), new StackTrace().ToString());
			return 0f;
		}

		internal virtual float SymbolHeight()
		{
			m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, global::tastd.anfys(34701), new StackTrace().ToString());
			return 0f;
		}

		/// <summary>
		/// The base result is discarded. DIP input is converted to pixels, and the point hits if it
		/// lies in either page rectangle, with points on the edges counting as inside.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			base.IsPositionOver(x, y, useDIP);
			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			}
			return (m_rectSymbolPage0.X <= x && x <= m_rectSymbolPage0.Right && m_rectSymbolPage0.Y <= y && y <= m_rectSymbolPage0.Bottom) || (m_rectSymbolPage1.X <= x && x <= m_rectSymbolPage1.Right && m_rectSymbolPage1.Y <= y && y <= m_rectSymbolPage1.Bottom);
		}

		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus objectType, bool firstFlag, bool secondFlag, bool thirdFlag)
		{
			// Hidden markers and markers with user interaction off ignore device events; otherwise
			// the object type is replaced with Unknown before the event is forwarded.
			if (!m_bVisible || !m_bUserInteraction)
			{
				return false;
			}
			return base.InteractiveDeviceStateChanged(args, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, firstFlag, secondFlag, thirdFlag);
		}

		/// <summary>
		/// Example for a non-flag symbol: m_iX=100, mouse-down X=96 and width 9 give anbyn =
		/// (int)(4 + 4.5) = 8, and m_iY=50, mouse-down Y=52 and height 8 give anbyo = -2 + 4 = 2. A
		/// flag symbol instead adds the full height vertically and no width. The int casts truncate
		/// toward zero.
		/// </summary>
		protected override void SetItemDragStartPosition()
		{
			base.SetItemDragStartPosition();
			m_iDragStartItemPositionX = m_iMouseDownX;
			m_iDragStartItemPositionY = m_iMouseDownY;
			if (IsSymbolFlag())
			{
				anbyn = m_iX - m_iMouseDownX;
				anbyo = (int)((float)(m_iY - m_iMouseDownY) + SymbolHeight());
			}
			else
			{
				anbyn = (int)((float)(m_iX - m_iMouseDownX) + SymbolWidth() / 2f);
				anbyo = (int)((float)(m_iY - m_iMouseDownY) + SymbolHeight() / 2f);
			}
			if (m_dd != null)
			{
				m_dd.MarkVertexDataDirty();
			}
		}

		/// <summary>
		/// Each drag position is shifted by the offsets captured at drag start before the base
		/// class handles it.
		/// </summary>
		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			base.SetItemDragPosition(x + anbyn, y + anbyo, FinalPosition);
		}

		/// <summary>
		/// Re-parents the label, symbol and offset to this marker and ORs their change flags
		/// together; a missing symbol triggers CreateSymbol instead, and that call does not affect
		/// the result.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			bool changed = base.SetSubNodeOwners(owner);
			if (m_label != null)
			{
				changed |= m_label.SetSubNodeOwners(this);
			}
			if (m_symbol != null)
			{
				changed |= m_symbol.SetSubNodeOwners(this);
			}
			else
			{
				CreateSymbol();
			}
			if (m_offset != null)
			{
				changed |= m_offset.SetSubNodeOwners(this);
			}
			return changed;
		}

		/// <summary>
		/// Any child change marks the vertex data dirty, and the change is forwarded with this
		/// marker, not the child, as the sender.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object value, uint flags, string propertyName)
		{
			if (m_dd != null)
			{
				m_dd.MarkVertexDataDirty();
			}
			base.ChildPropertyChanged(this, value, flags, propertyName);
		}
	}
}
