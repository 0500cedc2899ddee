/*
 * Provides the shared base for a chart event marker that owns three child nodes: a label title, an
 * offset point and a symbol of type SYMBOL. Dependency-property callbacks compare each new value
 * with a mirror field, hand it to SetLabel, SetOffset or SetClipInsideGraph, and then call
 * NotifyDirty. The constructor builds the children in a fixed order, and subclasses supply symbol
 * shape and size through virtual members. Cached pixel rectangles serve hit testing, and drag
 * start records the distance from mouse to symbol anchor so dragging keeps that distance.
 * FreeDrawData clears the caches; its final form also frees the buffer and releases the resource
 * index.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;

using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using POINTRDF = ElvaRo.RenderingDefinitions.PointRDF;

using static StringTable;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Event marker common base class.
    /// </summary>
    [Serializable]
    [Description("Event marker common base class.")]
    public abstract class EventMarkerCommonBase<SYMBOL> :
        DraggableObject,
        IDDContainer
        where SYMBOL : ChartNode
    {
        #region Properties
        /// <summary>
        /// Gets or sets is event marker visible or not. This is a dependency property.
        /// </summary>
        [Description("Gets or sets is event marker visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets label. This is a dependency property.
        /// </summary>
        [Description("Gets or sets label. This is a dependency property.")]
        public Titles.EventMarkerTitle Label
        {
            get { return (Titles.EventMarkerTitle)this.GetValue(LabelProperty); }
            set { this.SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets symbol offset from it's designated position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets symbol offset from it's designated position. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)this.GetValue(OffsetProperty); }
            set { this.SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets if Marker is clipped inside graph area. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Marker is clipped inside graph area. This is a dependency property.")]
        public bool ClipInsideGraph
        {
            get { return (bool)GetValue(ClipInsideGraphProperty); }
            set { SetValue(ClipInsideGraphProperty, value); }
        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// You can use this dependency property to bind any object property to <seealso cref="Visible"/> property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(__DEF(80139),
            typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>),
            new PropertyMetadata(true, Visible_PropertyChanged));

        /// <summary>
        /// Mirrors the value into m_bVisible, which HandleDeviceEvent reads; an unchanged value
        /// returns early so no needless NotifyDirty is raised.
        /// </summary>
        internal static void Visible_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarker = (EventMarkerCommonBase<SYMBOL>)d;
            bool newValue = (bool)e.NewValue;
            if (EventMarker.m_bVisible == newValue)
                return;

            EventMarker.m_bVisible = newValue;
            EventMarker.NotifyDirty(0, null);
        }


        /// <summary>
        /// You can use this dependency property to bind any object property to <seealso cref="Label"/> property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(__DEF(80133),
            typeof(Titles.EventMarkerTitle), typeof(EventMarkerCommonBase<SYMBOL>),
            new PropertyMetadata(null, Label_PropertyChanged));

        /// <summary>
        /// CreateLabel and SetLabel set m_label before writing LabelProperty, so when that write
        /// re-enters this callback the comparison finds them equal and returns without disposing or
        /// re-notifying.
        /// </summary>
        internal static void Label_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarker = (EventMarkerCommonBase<SYMBOL>)d;
            var NewLabel = (Titles.EventMarkerTitle)e.NewValue;
            if (EventMarker.m_label == NewLabel)
                return;

            EventMarker.SetLabel(NewLabel);
            EventMarker.NotifyDirty(0, null);
        }

        /// <summary>
        /// You can use this dependency property to bind any object property to <seealso cref="Offset"/> property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(__DEF(80207),
            typeof(PointIntXY), typeof(EventMarkerCommonBase<SYMBOL>),
            new PropertyMetadata(null, Offset_PropertyChanged));

        /// <summary>
        /// Works like the label callback; SetOffset disposes the old point unless it is the same
        /// instance, and replaces a null offset with a fresh (0,0) point.
        /// </summary>
        internal static void Offset_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarker = (EventMarkerCommonBase<SYMBOL>)d;
            var NewOffset = (PointIntXY)e.NewValue;
            if (EventMarker.m_offset == NewOffset)
                return;

            EventMarker.SetOffset(NewOffset);
            EventMarker.NotifyDirty(0, null);
        }

        /// <summary>
        /// You can use this dependency property to bind any object property to <seealso cref="ClipInsideGraph"/> property.
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register(__DEF(80198),
            typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>),
            new PropertyMetadata(true, ClipInsideGraph_PropertyChanged));

        /// <summary>
        /// Notifies only when SetClipInsideGraph reports that the stored flag actually changed.
        /// </summary>
        private static void ClipInsideGraph_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarker = (EventMarkerCommonBase<SYMBOL>)d;
            if (EventMarker.SetClipInsideGraph((bool)e.NewValue))
                EventMarker.NotifyDirty(0, null);
        }
        #endregion

        [NonSerialized]
        internal RenderItem m_renderItem;
        /// <summary>
        /// Holds -1 while no chart resource index is held; the final FreeDrawData releases it only
        /// when it is 0 or more.
        /// </summary>
        int m_resourceIndex = -1;

        internal CenterClipping m_CenterClipping = CenterClipping.Center;
        /// <summary>
        /// Mirrors ClipInsideGraphProperty; its starting value true matches that property's
        /// metadata default.
        /// </summary>
        internal bool m_bClipInsideGraph = true;

        /// <summary>
        /// Serialized child nodes owned by this marker; each is disposed when replaced through its
        /// setter or when the marker is disposed.
        /// </summary>
        internal Titles.EventMarkerTitle m_label;
        internal PointIntXY m_offset;
        internal SYMBOL m_symbol;

        /// <summary>
        /// Pixel rectangles used by IsPositionOver; they are reset to empty by FreeDrawData and to
        /// default after deserialization.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_innerArea;

        [NonSerialized]
        internal RectangleRD m_outerArea;

        /// <summary>
        /// Distance from mouse to symbol anchor, computed in SetItemDragStartPosition and added to
        /// every drag position.
        /// </summary>
        [NonSerialized]
        internal int m_dragOffsetX;

        [NonSerialized]
        internal int m_dragOffsetY;

        /// <summary>
        /// Symbol position read at drag start to compute the drag offset.
        /// </summary>
        [NonSerialized]
        internal int m_symbolX;

        [NonSerialized]
        internal int m_symbolY;

        /// <summary>
        /// Cached drawing data; it is cleared whenever the marker or a child changes and freed only
        /// by the final FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal DrawBuffer? m_drawData;

        [NonSerialized]
        internal PointBuffer? m_points;

        [NonSerialized]
        internal int m_drawX;

        [NonSerialized]
        internal int m_drawY;

        [NonSerialized]
        protected Cursor m_cursorDragging = MouseCursors.SizeWE; //Cursor to be used for dragging actions.

        /// <summary>
        /// Creates a new instance EventMarkerCommonBase.
        /// </summary>
        public EventMarkerCommonBase() : base()
        {
            Construct();
        }

        /// <summary>
        /// Creates a new instance EventMarkerCommonBase with owner.
        /// </summary>
        public EventMarkerCommonBase(IChartNode owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Builds the label first, then the symbol hook, then the offset; each Create method also
        /// writes its dependency property so the getters return the new objects.
        /// </summary>
        void Construct()
        {
            CreateLabel();
            CreateSymbol();
            CreateOffset();
        }

        /// <summary>
        /// Returns null in this base class; subclasses may override it.
        /// </summary>
        internal virtual RenderItem ActiveRenderItem
        {
            get { return null; }
        }

        internal virtual Shape GetShape() //Just in case. Should be overwritten in subclasses.
        {
            // Raises an informational missing-implementation assert with the current stack trace
            // rather than throwing, then falls back to a bitmap shape.
            m_chart.Assert(MessageSeverity.Information, MessageType.MissingImplementation, this, __DEF(79787), new System.Diagnostics.StackTrace().ToString());
            return Shape.Bitmap;
        }

        internal virtual int ResourceIndex
        {
            get { return m_resourceIndex; }
            set
            {
                m_resourceIndex = value;
            }
        }

        /// <summary>
        /// Disposes any existing label and builds a default one aligned right-bottom, colored white
        /// and with no shadow. Each field value is then pushed into the title's dependency
        /// properties so field and property agree, and the label is published through
        /// LabelProperty.
        /// </summary>
        protected virtual void CreateLabel()
        {
            if (m_label != null)
            {
                m_label.Dispose();
            }

            m_label = new Titles.EventMarkerTitle((IChartNode)this, FragmentAligns.Right_Bottom);
            ChartTools.SetColorFromUI(ref m_label.m_colorUI, System.Windows.Media.Colors.White, ref m_label.m_colorRD);
            m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_label.m_enumVertAlign = AlignmentVertical.Bottom;
            m_label.m_shadow.m_style = TextShadowStyle.Off;
            m_label.SetCurrentValue(Titles.TitleBase.ColorProperty, m_label.m_colorUI);
            m_label.SetCurrentValue(Titles.EventMarkerTitle.HorizontalAlignProperty, m_label.m_enumHorizAlign);
            m_label.SetCurrentValue(Titles.EventMarkerTitle.VerticalAlignProperty, m_label.m_enumVertAlign);
            m_label.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_label.m_shadow.m_style);
            SetCurrentValue(LabelProperty, m_label);
        }

        /// <summary>
        /// Does nothing here, so m_symbol stays null unless a subclass overrides this;
        /// ConstructChildrenNodes and SetSymbol call it again whenever the symbol is null.
        /// </summary>
        protected virtual void CreateSymbol()
        {}

        /// <summary>
        /// Replaces any existing offset with a new point at (0,0) owned by this marker.
        /// </summary>
        protected virtual void CreateOffset()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }

            m_offset = new PointIntXY((IChartNode)this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// Children are disposed only when disposing is true, but the references are cleared in
        /// both cases before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs the final free first, while symbol and label are still referenced, so their
                // draw data and the resource index are released.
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
            m_symbol = null!;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The interface path does a non-final free: the buffer is cleared for reuse, and the
        /// resource index is kept.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(false);
        }

        internal virtual void FreeDrawData(bool final = false)
        {
            m_innerArea = RectangleRD.Empty;
            m_outerArea = RectangleRD.Empty;

            // A final free releases the buffer; otherwise it is only cleared so it can be refilled
            // on the next draw.
            if (final)
                DrawBuffer.Free(ref m_drawData);
            else if (m_drawData != null)
                m_drawData.Clear();

            // The symbol's draw data is freed only when its type implements IDDContainer.
            if (m_symbol is IDDContainer)
                (m_symbol as IDDContainer).FreeDrawData();

            if (final && 0 <= ResourceIndex)
            {
                // ReleaseIndex takes the index by reference, so the updated value is written back
                // through the virtual ResourceIndex setter.
                int index = ResourceIndex;
                ChartHelper.ReleaseIndex(m_chart, ref index);
                ResourceIndex = index;
            }

            if (m_label != null)
                m_label.FreeDrawData();
        }


        /// <summary>
        /// Disposes the previous label unless it is the same instance, stores and publishes the new
        /// one, and attaches it to this node. A null argument is replaced by a fresh default label,
        /// so this path never leaves m_label null.
        /// </summary>
        internal void SetLabel(Titles.EventMarkerTitle FragmentTitle)
        {
            if (m_label != null && m_label != FragmentTitle)
            {
                m_label.Dispose();
            }

            m_label = FragmentTitle;
            SetCurrentValue(LabelProperty, m_label);
            if (m_label != null)
            {
                m_label.ConstructChildrenNodes(this);
            }
            else
            {
                CreateLabel();
            }
        }

        /// <summary>
        /// Follows the same replace-and-attach pattern as SetLabel but writes no dependency
        /// property; a null symbol falls back to CreateSymbol, which in this base class leaves it
        /// null.
        /// </summary>
        internal void SetSymbol(SYMBOL symbol)
        {
            if (m_symbol != null && m_symbol != symbol)
            {
                m_symbol.Dispose();
            }

            m_symbol = symbol;
            if (m_symbol != null)
            {
                m_symbol.ConstructChildrenNodes(this);
            }
            else
            {
                CreateSymbol();
            }
        }

        internal void SetOffset(PointIntXY offset)
        {
            if (m_offset != null && m_offset != offset)
            {
                m_offset.Dispose();
            }

            m_offset = offset;
            SetCurrentValue(OffsetProperty, m_offset);

            if (m_offset != null)
            {
                m_offset.ConstructChildrenNodes(this);
            }
            else
            {
                CreateOffset();
            }
        }

        /// <summary>
        /// Returns true only when the flag changed, letting the caller decide whether to notify.
        /// </summary>
        internal bool SetClipInsideGraph(bool clip)
        {
            if (m_bClipInsideGraph != clip)
            {
                m_bClipInsideGraph = clip;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the unserialized hit rectangles and rebuilds the label's rendering color from its
        /// UI color.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_innerArea = default(RectangleRD);
            m_outerArea = default(RectangleRD);
            m_label.m_colorRD = ColorRD.FromArgb(m_label.m_colorUI.A, m_label.m_colorUI.R, m_label.m_colorUI.G, m_label.m_colorUI.B);
        }

        /// <summary>
        /// Like the other geometry fallbacks below, this asserts at information level and returns a
        /// neutral value (false or 0) until a subclass overrides it.
        /// </summary>
        internal virtual bool UsesCornerAnchor()
        {
            m_chart.Assert(MessageSeverity.Information, MessageType.MissingImplementation, this, __DEF(79845), new System.Diagnostics.StackTrace().ToString());
            return false;
        }
        internal virtual float GetSymbolWidth()
        {
            m_chart.Assert(MessageSeverity.Information, MessageType.MissingImplementation, this, __DEF(79523), new System.Diagnostics.StackTrace().ToString());
            return 0;
        }

        internal virtual float GetSymbolHeight()
        {
            m_chart.Assert(MessageSeverity.Information, MessageType.MissingImplementation, this, __DEF(79586), new System.Diagnostics.StackTrace().ToString());
            return 0;
        }



        /// <inheritdoc/>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            base.IsPositionOver(x, y, useDIP);

            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

            return (m_innerArea.X <= x && x <= m_innerArea.Right && m_innerArea.Y <= y && y <= m_innerArea.Bottom) ||
                (m_outerArea.X <= x && x <= m_outerArea.Right && m_outerArea.Y <= y && y <= m_outerArea.Bottom);
        }


        /// <summary>
        /// Hidden or non-interactive markers report the event as unhandled; otherwise the event is
        /// forwarded with the TopLevelItem cursor in place of inCursor.
        /// </summary>
        internal override bool HandleDeviceEvent(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType deviceEventType, InteractionCursor inCursor, bool mouseInside, bool processed, bool isMouseDevice)
        {
            if (!m_bVisible || !m_bUserInteraction)
                return false;

            return base.HandleDeviceEvent(args, deviceEventType, InteractionCursor.TopLevelItem, mouseInside, processed, isMouseDevice);
        }


        /// <summary>
        /// For a corner anchor with the symbol at (100,50), height 10 and the mouse at (104,58),
        /// the offset is (-4, 2). For a center anchor with width 20, the offset is (6, -3). The
        /// float-to-int casts truncate toward zero.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();

            m_dragStartX = m_mouseX;
            m_dragStartY = m_mouseY;

            if (UsesCornerAnchor())
            {
                m_dragOffsetX = m_symbolX - m_mouseX;
                m_dragOffsetY = (int)(m_symbolY - m_mouseY + GetSymbolHeight());
            }
            else
            {
                m_dragOffsetX = (int)(m_symbolX - m_mouseX + GetSymbolWidth() / 2);
                m_dragOffsetY = (int)(m_symbolY - m_mouseY + GetSymbolHeight() / 2);
            }

            // Clearing cached drawing data makes the marker rebuild its geometry at the dragged
            // position.
            if (m_drawData != null)
                m_drawData.Clear();
        }

        /// <summary>
        /// Adds the stored drag offset so the base receives the anchor position rather than the raw
        /// mouse position.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            base.SetItemDragPosition(x + m_dragOffsetX, y + m_dragOffsetY, FinalPosition);
        }

        /// <summary>
        /// Combines every child's result with OR. A missing symbol is created instead of attached,
        /// and the new symbol's result is not included.
        /// </summary>
        internal override bool ConstructChildrenNodes(IChartNodeInt? owner)
        {
            bool result = base.ConstructChildrenNodes(owner);

            if (m_label != null)
                result |= m_label.ConstructChildrenNodes(this);

            if (m_symbol != null)
                result |= m_symbol.ConstructChildrenNodes(this);
            else
                CreateSymbol();

            if (m_offset != null)
                result |= m_offset.ConstructChildrenNodes(this);

            return result;
        }

        /// <summary>
        /// Drops cached drawing data and forwards the change with this marker as sender in place of
        /// the original sender.
        /// </summary>
        internal override void OnChildNodeChanged(object? sender, object? childObject, uint dirtyFlagBits, string? propertyChanged)
        {
            if (m_drawData != null)
                m_drawData.Clear();

            base.OnChildNodeChanged(this, childObject, dirtyFlagBits, propertyChanged);
        }
    }
}
