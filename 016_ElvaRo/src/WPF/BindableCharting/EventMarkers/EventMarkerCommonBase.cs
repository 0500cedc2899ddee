using System;
using System.Windows;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Input;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using InternalEnums = ElvaRo.Common.InternalEnums;
namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
	/// <summary>
	/// Event marker common base class.
	/// </summary>
	/// <typeparam name="SYMBOL">Symbol type, e.g. <see cref="PointShapeStyle"/></typeparam>
	[Serializable]
	[Description("Event marker common base class.")]
    public abstract class EventMarkerCommonBase<SYMBOL> : DraggableObject, IDDContainer where SYMBOL: ChartNode
    {
        /// <summary>
        /// The VisualObjectParts data.
        /// </summary>
        [NonSerialized]
        internal MarkerSymbolData m_symbolData;
        private int m_zIndex;

        /// <summary>
        /// Title label, that is placed on left, right, under, or above the marker, depending on the <see cref="UserInteractiveObject.m_enumHorizAlign"/> and <see cref="UserInteractiveObject.m_enumVertAlign"/> values.
        /// </summary>
        internal EventMarkerTitle m_label;

        /// <summary>
        /// Offset position of the marker in pixels.
        /// </summary>
        internal PointIntXY m_offset;        

        /// <summary>
        /// Defines the appearance of the marker.
        /// </summary>		
        internal SYMBOL m_symbol;

        /// <summary>
        /// The symbol hit rectangle on sweep page 0.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectSymbolPage0;

        /// <summary>
        /// The symbol hit rectangle on sweep page 1.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectSymbolPage1;

        /// <summary>
        /// The X-coordinate difference when some draggable object has been moved by mouse dragging.
        /// </summary>		
        [NonSerialized]
        internal int rbnat;

        /// <summary>
        /// The Y-coordinate difference when some draggable object has been moved by mouse dragging.
        /// </summary>		
        [NonSerialized]
        internal int rbnau;

        /// <summary>
        /// The graph X-coordinate of the marker position.
        /// </summary>
        [NonSerialized]
        internal int m_iX;

        /// <summary>
        /// The graph Y-coordinate of the marker position.
        /// </summary>
        [NonSerialized]
        internal int m_iY;

        /// <summary>
        /// The name the chart's marker drawing (LanneRen.PolarAndRound, LightningChart.EventMarkers/.SmithView) and
        /// ChartEventMarker use for the marker's graph coordinates: the same fields as m_iX/m_iY.
        /// </summary>
        internal int m_iNonBindXCoordinate { get { return m_iX; } set { m_iX = value; } }
        internal int m_iNonBindYCoordinate { get { return m_iY; } set { m_iY = value; } }

        /// <summary>
        /// The automatic binding data.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_dd;

        [NonSerialized]
        internal PointShapeData m_ddPSD;

        [NonSerialized]
        internal int rbpia;

        [NonSerialized]
        internal int rbpib;

        internal CenterClipping m_CenterClipping = CenterClipping.Center;

        internal bool m_bClipInsideGraph = true;

        [NonSerialized]
        protected Cursor m_cursorDragging = MouseCursors.SizeWE;

        /// <summary>
        /// Initializes a new instance of the event marker.
        /// </summary>
        public EventMarkerCommonBase()
        {
            // Creates the label, symbol and offset before any derived constructor body runs, so
            // subclasses can assume these members exist unless they replace them.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the event marker.
        /// </summary>
        /// <param name="owner">Owner of this instance.</param>
        public EventMarkerCommonBase(IChartNode owner) : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            // The order sets what exists first: the label, then the symbol (the base version
            // creates none), then the offset.
            CreateLabel();
            CreateSymbol();
            CreateOffset();
        }

        /// <summary>
        /// The base class returns null, and derived markers that have parts data override this.
        /// </summary>
        internal virtual MarkerSymbolData SymbolData { get { return null; } }

        /// <summary>
        /// Fallback for markers that do not override it: it reports a missing implementation as an
        /// information message and returns Bitmap.
        /// </summary>
        internal virtual Shape GetBasicShape()
        {
            m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, StringTable.Get(55745), new System.Diagnostics.StackTrace().ToString(), false);
            return Shape.Bitmap;
        }

        /// <summary>
        /// Z index of event marker on mouse dragging or device scrolling.
        /// </summary>
        internal virtual int SymbolTextureID
        {
            get { return m_zIndex; }
            set { m_zIndex = value; }
        }

        protected virtual void CreateLabel()
        {
            // Any previous label is disposed before it is replaced, so calling this again does not
            // leave the old label still attached.
            if (m_label != null)
                m_label.Dispose();

            m_label = new EventMarkerTitle(this, FontUsage.Default);
            // Sets the UI colour and its rendering copy together, so the two stay in step.
            ChartTools.SetColorAndUpdateColorRD(ref m_label.m_colorUI, System.Windows.Media.Colors.White, ref m_label.m_color);
            m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_label.m_enumVertAlign = AlignmentVertical.Bottom;
            m_label.m_shadow.m_style = TextShadowStyle.Off;
        }

        protected virtual void CreateSymbol() { }

        protected virtual void CreateOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();

            m_offset = new PointIntXY(this,0,0);
        }

        /// <summary>
        /// Child parts are disposed only on an explicit dispose. The fields are cleared on both
        /// paths so no references stay alive after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Draw data is freed first with disposing set, so the binding data and z index are
                // released while the symbol and label still exist.
                FreeDrawData(true);
                if (m_symbol != null)
                    m_symbol.Dispose();

                if (m_label != null)
                    m_label.Dispose();

                if (m_offset != null)
                    m_offset.Dispose();
            }

            m_label = null;
            m_offset = null;
            m_cursorDragging = null;
            m_symbol = null;
            base.Dispose(disposing);
        }

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

		/// <summary>
		/// Clears both cached bounding boxes, so IsPositionOver returns false for them until they
		/// are computed again. With disposing set, the binding data is released; otherwise it is
		/// only marked invalid and is kept.
		/// </summary>
		internal virtual void FreeDrawData(bool disposing = false)
		{
			m_rectSymbolPage0 = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			m_rectSymbolPage1 = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			if (disposing)
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_dd);
			else
				if (m_dd != null)
				m_dd.MarkVertexDataDirty();
			if (m_symbol is IDDContainer)
				(m_symbol as IDDContainer).FreeDrawData();
			// The z index is handed back only on final disposal and only when it is non-negative.
			// A negative value means there is no symbol or no index was assigned.
			if (disposing && 0<= SymbolTextureID)
			{
				int zIndex = SymbolTextureID;
				 m_chart.DisposeTexture(ref zIndex);
				SymbolTextureID = zIndex;
			}
			if (m_label != null)
				m_label.FreeDrawData();
		}

		/// <summary>
		/// Replaces the label. A different previous label is disposed, while assigning the same
		/// instance again only re-parents it. Null creates a default label, so m_label is never
		/// left null.
		/// </summary>
		internal void SetLabel(EventMarkerTitle label)
        {
            if (m_label != null && m_label != label)
                m_label.Dispose();

            m_label = label;
            if (m_label != null)
                m_label.SetSubNodeOwners(this);
            else
                CreateLabel();
        }

        /// <summary>
        /// Same rules as the label setter. Null calls CreateSymbol, which in the base class creates
        /// nothing.
        /// </summary>
        internal void SetSymbol(SYMBOL symbol)
        {
            if (m_symbol != null && m_symbol != symbol)
                m_symbol.Dispose();

            m_symbol = symbol;
            if (m_symbol != null)
                m_symbol.SetSubNodeOwners(this);
            else
                CreateSymbol();
        }

        /// <summary>
        /// Same rules as the label setter. Null creates a fresh zero offset.
        /// </summary>
        internal void SetOffset(PointIntXY offset)
        {
            if (m_offset != null && m_offset != offset)
                m_offset.Dispose();

            m_offset = offset;
            if (m_offset != null)
                m_offset.SetSubNodeOwners(this);
            else
                CreateOffset();
        }

        /// <summary>
        /// Returns true only when the value actually changed, so the caller raises a change
        /// notification only on a real change.
        /// </summary>
        internal bool SetClipInsideGraph(bool clipInsideGraph)
        {
            if (m_bClipInsideGraph != clipInsideGraph)
            {
                m_bClipInsideGraph = clipInsideGraph;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bounding boxes and the rendering colour are not serialized, so they are rebuilt after
        /// loading. This assumes a label was deserialized, because m_label is used without a null
        /// check.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_rectSymbolPage0 = default(ElvaRo.RenderingDefinitions.RectangleRD);
            m_rectSymbolPage1 = default(ElvaRo.RenderingDefinitions.RectangleRD);
            m_label.m_color = m_label.m_colorUI.ToColorRD();
        }

        /// <summary>
        /// True when the symbol is anchored like a flag. The base class reports that it is not
        /// implemented and returns false.
        /// </summary>
        internal virtual bool IsSymbolFlag()
        {
            m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, StringTable.Get(55706), new System.Diagnostics.StackTrace().ToString(), false);
            return false;
        }

        internal virtual float SymbolWidth()
        {
            m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, StringTable.Get(55347), new System.Diagnostics.StackTrace().ToString(), false);
            return 0.0f;
        }

        internal virtual float SymbolHeight()
        {
            m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, StringTable.Get(55246), new System.Diagnostics.StackTrace().ToString(), false);
            return 0.0f;
        }

        /// <summary>
        /// Is mouse position over this EventMarker.
        /// </summary>
        /// <param name="x">Horizontal position on screen in pixels</param>
        /// <param name="y">Vertical position on screen in pixels</param>
        /// <param name="useDIP">Is position given as DIPs</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base call is made for its side effects only, and its result is not used.
            base.IsPositionOver(x, y ,useDIP);
            // Converts DIP coordinates to pixels so they match the cached pixel rectangles.
            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            // The edges are inclusive, and a hit counts if the point is inside either the symbol
            // box or the full symbol-and-label box.
            return m_rectSymbolPage0.X <= x && x <= m_rectSymbolPage0.Right && m_rectSymbolPage0.Y <= y && y <= m_rectSymbolPage0.Bottom
                || m_rectSymbolPage1.X <= x && x <= m_rectSymbolPage1.Right && m_rectSymbolPage1.Y <= y && y <= m_rectSymbolPage1.Bottom;
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs deviceArgs, UserInteractiveDeviceEventType eventType, InternalEnums.PositionOverStatus interactionKind, bool option1, bool option2, bool option3)
        {
            // Hidden or non-interactive markers ignore device events. Otherwise the interaction
            // kind is always forced to IsOver.
            if (!m_bVisible || !m_bUserInteraction)
                return false;
            return base.InteractiveDeviceStateChanged(deviceArgs, eventType, InternalEnums.PositionOverStatus.IsOver, option1, option2, option3);
        }


        /// <summary>
        /// Stores drag start position X-coordinate subtracted from marker position X-coordinate.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // Keeps the initial drag coordinates as the reference for later moves.
            m_iDragStartItemPositionX = m_iMouseDownX;
            m_iDragStartItemPositionY = m_iMouseDownY;
            // Flag-like symbols keep X at the anchor and shift Y by the full height. Other symbols
            // use the centre. Example: a 10×10 rectangle at (100,50) grabbed at (96,47) gives
            // (4+5, 3+5) = (9, 8).
            if (IsSymbolFlag())
            {
                m_iDraggedOffsetStartX = m_iX - m_iMouseDownX;
                m_iDraggedOffsetStartY = (int)(m_iY - m_iMouseDownY + SymbolHeight());
            }
            else
            {
                m_iDraggedOffsetStartX = (int)(m_iX - m_iMouseDownX + SymbolWidth() / 2);
                m_iDraggedOffsetStartY = (int)(m_iY - m_iMouseDownY + SymbolHeight() / 2);
            }

            //Sets binding collection invalid
            if (m_dd != null)
                m_dd.MarkVertexDataDirty();
        }

        /// <summary>
        /// Moves marker position and recalculates metaposition if needed.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Adds the grab offset so the marker keeps its position relative to the cursor instead
            // of jumping to it.
            base.SetItemDragPosition(x + rbnat, y + rbnau, FinalPosition);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool changed = base.SetSubNodeOwners(owner);
            if (m_label != null)
                changed |= m_label.SetSubNodeOwners(this);

            if (m_symbol != null)
                changed |= m_symbol.SetSubNodeOwners(this);
            else
                CreateSymbol();

            if (m_offset != null)
               changed |= m_offset.SetSubNodeOwners(this);

            return changed;
        }

		internal override void ChildPropertyChanged(object sender, object changedObject, uint changeFlags, string info = null)
		{
			// Any change makes the cached binding data invalid before the change is passed on.
			if (m_dd != null)
				m_dd.MarkVertexDataDirty();
			base.ChildPropertyChanged(this,changedObject, changeFlags, info);
		}

        /// <summary>
        /// Defines if event marker is visible or not.
        /// </summary>
        [Description("Defines if event marker is visible or not.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>Dependency property for <see cref="Visible"/> (the subclasses set it in Construct).</summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool),
            typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(true, OnVisibleChanged));

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> marker = (EventMarkerCommonBase<SYMBOL>)d;
            marker.m_bVisible = (bool)e.NewValue;
            marker.ChildPropertyChanged(marker, marker, 0u, "");
        }

        /// <summary>
        /// Title label, that is placed on left, right, under, or above the marker, depending on the <see cref="UserInteractiveObject.m_enumHorizAlign"/> and <see cref="UserInteractiveObject.m_enumVertAlign"/> values.
        /// </summary>
        [Description("Event marker title label.")]
        public EventMarkerTitle Label
        {
            get { return (EventMarkerTitle)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>Dependency property for <see cref="Label"/> (the subclasses set it in Construct).</summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(EventMarkerTitle),
            typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(null, OnLabelChanged));

        internal static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> marker = (EventMarkerCommonBase<SYMBOL>)d;
            EventMarkerTitle label = (EventMarkerTitle)e.NewValue;
            // Set again by SetCurrentValue with the label just stored: nothing changes.
            if (marker.m_label == label && label != null)
                return;
            marker.SetLabel(label);
            marker.ChildPropertyChanged(marker, marker, 0u, "");
        }

        /// <summary>
        /// Defines the appearance of the marker.
        /// </summary>		
        [Description("Marker symbol.")]
        public SYMBOL Symbol
        {
            get { return m_symbol; }
            set
            {
                SetSymbol(value);
				ChildPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Offset position of the marker in pixels.
        /// </summary>
        [Description("Symbol offset from it's designated position.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            set
            {
                SetOffset(value);
				ChildPropertyChanged(this, this, 0u, "");
            }
        }
        
        [Description("Marker is clipped inside graph area.")]
        public bool ClipInsideGraph
        {
            get { return m_bClipInsideGraph; }
            // Notifies only when the clipping value actually changes.
            set { if (SetClipInsideGraph(value)) ChildPropertyChanged(this, this, 0u, ""); }
        }
    }


}
