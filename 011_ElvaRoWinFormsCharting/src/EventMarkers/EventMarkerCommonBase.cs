/*
 * Holds the state and behavior shared by chart event markers, plus a rectangle fill node used with
 * them. EventMarkerCommonBase builds its label, symbol and offset children in its constructor
 * through virtual create methods and keeps them parented to itself; the setters replace a child
 * set to null with a fresh default. Rendering state is not serialized: the value and amplitude
 * rectangles, the draw points and the symbol's screen position. FreeDrawData and deserialization
 * reset that state. Hit tests use the two rectangles, and a drag adds a cursor offset measured at
 * drag start so the symbol keeps the point where it was grabbed. EventMarkerFill keeps each color
 * twice, a serialized UI color and a non-serialized rendering color, and resyncs them on every set
 * and after deserialization.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    /// <summary>Event marker common base class.</summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Event marker common base class.")]
    public abstract class EventMarkerCommonBase<SYMBOL> : DraggableObject, IDDContainer where SYMBOL : ChartNode
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual bool ycjuq() { return false; }

        #region --Fields
        /// <summary>
        /// Cached symbol description, not serialized. The base UniformData returns null and leaves
        /// it unused; a subclass can create it lazily and refill it on each read.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.MarkerSymbolData m_uniformData;

        /// <summary>
        /// Renderer object index; -1 means none. FreeDrawData releases a renderer object only when
        /// Index is 0 or more.
        /// </summary>
        private int m_iIndex = -1;

        /// <summary>Event marker title label.</summary>
        internal EventMarkerTitle m_label;

        /// <summary>Symbol offset.</summary>
        internal PointIntXY m_offset;

        /// <summary>Marker symbol.</summary>
        internal SYMBOL m_symbol;

        /// <summary>
        /// Screen rectangle of the marker's value area. IsPositionOver tests it, and FreeDrawData
        /// and deserialization reset it.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_valueRect;

        /// <summary>
        /// Screen rectangle of the amplitude area; a hit in it counts the same as a hit in the
        /// value rectangle.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_amplitudeRect;

        /// <summary>Drag offset of the symbol.</summary>
        [NonSerialized]
        internal int m_iDragOffsetX;

        /// <summary>Drag offset of the symbol.</summary>
        [NonSerialized]
        internal int m_iDragOffsetY;

        /// <summary>Symbol position on screen.</summary>
        [NonSerialized]
        internal int m_iSymbolX;

        /// <summary>Symbol position on screen.</summary>
        [NonSerialized]
        internal int m_iSymbolY;

        /// <summary>
        /// Engine vertex data. Property changes, drag start and non-disposing frees only mark it
        /// dirty so it gets rebuilt; only FreeDrawData(true) disposes it.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_drawPoints;

        /// <summary>
        /// Shape data for drawing the symbol; not serialized, so it must be rebuilt after loading.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointShapeData m_symbolDrawData;

        /// <summary>
        /// Symbol size on screen, transient like the symbol position fields above.
        /// </summary>
        [NonSerialized]
        internal int m_iSymbolWidth;

        [NonSerialized]
        internal int m_iSymbolHeight;

        /// <summary>
        /// Center clipping mode, serialized with the marker; PolarEventMarker exposes it through
        /// its CenterClipping property.
        /// </summary>
        internal CenterClipping m_CenterClipping = CenterClipping.Center;
        /// <summary>
        /// Defaults to clipping inside the graph; ClipInsideGraph changes it only through
        /// SetMarkerToBeClippedInsideViewXY.
        /// </summary>
        internal bool m_bClipInsideGraph = true;

        /// <summary>Mouse cursor for dragging.</summary>
        protected System.Windows.Forms.Cursor m_cursorDragging = MouseCursors.SizeWE;

        #endregion

        #region --Constructors
        /// <summary>Default constructor.</summary>
        public EventMarkerCommonBase() : base()
        {
            // Runs the virtual create methods from the base constructor, so a subclass override
            // executes before that subclass's constructor body. An override must not rely on state
            // the derived constructor sets.
            ConstructEventMarkerCommonBase();
        }

        /// <summary>Creates an instance of this class.</summary>
        /// <param name="owner">Owner object.</param>
        public EventMarkerCommonBase(IChartNode owner) : base(owner)
        {
            ConstructEventMarkerCommonBase();
        }

        /// <summary>
        /// Order matters only in that every child exists before any setter or ChangeParentChartNode
        /// call; each create method disposes an existing child first, so calling them again is
        /// allowed.
        /// </summary>
        private void ConstructEventMarkerCommonBase()
        {
            // Create subitems.
            CreateLabel();
            CreateSymbol();
            CreateOffset();
        }
        #endregion

        #region --Methods

        /// <summary>
        /// Base returns null; a subclass supplies symbol data for uniform rendering.
        /// </summary>
        internal virtual ElvaRo.WinForms.Charting.MarkerSymbolData UniformData { get { return null; } }
        /// <summary>
        /// Engine texture index of the symbol's bitmap; -1 when none. The chart sets it when it loads
        /// the bitmap; the base keeps no texture, so reads give -1 and writes are ignored.
        /// </summary>
        internal virtual int srxsa { get { return -1; } set { } }
        /// <summary>The marker's owner (its parent node), as the markers name it.</summary>
        internal IChartNodeInt nvjep { get { return m_Parent; } }
        /// <summary>
        /// Fallback for subclasses that do not override it. It reports an information message of
        /// type MissingImplementation with the current stack trace and then returns Shape.Bitmap,
        /// so callers still get a usable value.
        /// </summary>
        internal virtual Shape GetShapeShape() { m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, tcxcn.pwimw(53328), new StackTrace().ToString()); return Shape.Bitmap; }

        /// <summary>
        /// Virtual so a subclass can keep the index elsewhere. FreeDrawData reads and writes it
        /// only through this property.
        /// </summary>
        internal virtual int Index
        {
            get { return m_iIndex; }
            set { m_iIndex = value; }
        }
        /// <summary>Creates a title label object.</summary>
        protected virtual void CreateLabel()
        {
            // Free resources.
            if (m_label != null)
            {
                // Disposes the previous label before replacing it, so a second call does not leave
                // an undisposed title behind.
                m_label.Dispose();
            }
            // Create object.
            m_label = new EventMarkerTitle(this, global::gtaxp.mytmt);
            // Gives the new title white text; AssignColorUI receives both the label's UI color
            // field and its rendering color field.
            ChartTools.AssignColorUI(ref m_label.m_colorUI, System.Drawing.Color.White, ref m_label.m_color);
            m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_label.m_enumVertAlign = AlignmentVertical.Bottom;
            // Defaults: title placed right and bottom, text shadow off.
            m_label.m_shadow.m_style = TextShadowStyle.Off;
        }
        /// <summary>Creates the symbol of this object.</summary>
        protected virtual void CreateSymbol() { }
        /// <summary>Creates the offset point object.</summary>
        protected virtual void CreateOffset()
        {
            // Free resources.
            if (m_offset != null) { m_offset.Dispose(); }
            // Create.
            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>Disposes the resources taken by this object.</summary>
        protected override void Dispose(bool disposing)
        {
            // Frees draw data first, while the symbol and label still exist, because FreeDrawData
            // forwards to both; disposing the children afterwards avoids calling into disposed
            // objects.
            if (disposing)
            {
                // Free managed resources.
                FreeDrawData(true);
                if (m_symbol != null) m_symbol.Dispose();
                if (m_label != null) m_label.Dispose();
                if (m_offset != null) m_offset.Dispose();
            }
            // Free unmanaged resources.
            m_label = null;
            // The references are cleared on both the disposing and non-disposing paths so the
            // marker no longer holds its children either way.
            m_offset = null;
            m_cursorDragging = null;
            m_symbol = null;

            base.Dispose(disposing);
        }


        /// <summary>
        /// Container-driven frees pass false, which keeps the draw points and renderer object alive
        /// and only marks them for rebuild.
        /// </summary>
        void IDDContainer.FreeDrawData() { FreeDrawData(false); }
        internal virtual void FreeDrawData(bool onDispose = false)
        {
            // Resetting both rectangles means IsPositionOver works from the reset values until the
            // next render fills them in again.
            m_valueRect = RectangleRD.Empty;
            m_amplitudeRect = RectangleRD.Empty;
            if (onDispose)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawPoints);
            }
            else if (m_drawPoints != null) { m_drawPoints.MarkVertexDataDirty(); }


            // The symbol is freed only when its type also implements IDDContainer.
            if (m_symbol is IDDContainer) { (m_symbol as IDDContainer).FreeDrawData(); }

            // Release happens only on dispose and only when an index is held. Index is a property,
            // so it is copied to a local to pass by ref and the value the release leaves behind is
            // written back, e.g. 5 may become -1.
            if (onDispose && 0 <= Index)
            {
                int tmpIndex = Index;
                ChartExtensions.ReleaseRendererObject(m_Chart, ref tmpIndex);
                Index = tmpIndex;
            }

            // The label's draw data is freed on both paths, dispose or not.
            if (m_label != null) { m_label.FreeDrawData(); }
        }

        /// <summary>
        /// Disposes the old label only when a different instance is given, so assigning the current
        /// label again keeps it alive. Null falls back to a new default label, so m_label is never
        /// left null here.
        /// </summary>
        internal void SetLabel(EventMarkerTitle eventMarker)
        {
            // Free resources.
            if (m_label != null && m_label != eventMarker) { m_label.Dispose(); }
            // Set object.
            m_label = eventMarker;
            if (m_label != null)
            {
                m_label.ChangeParentChartNode(this);
            }
            else { CreateLabel(); }
        }
        /// <summary>
        /// Same replace rules as SetLabel: the old symbol is disposed only if it differs, a
        /// non-null symbol is re-parented to this marker, and null makes CreateSymbol build a
        /// default.
        /// </summary>
        internal void SetSymbol(SYMBOL symbol)
        {
            // Free resources.
            if (m_symbol != null && m_symbol != symbol) { m_symbol.Dispose(); }
            // Set object.
            m_symbol = symbol;
            if (m_symbol != null)
            {
                m_symbol.ChangeParentChartNode(this);
            }
            else { CreateSymbol(); }
        }
        /// <summary>
        /// Same replace rules for the offset point; null recreates a (0,0) offset through
        /// CreateOffset.
        /// </summary>
        internal void SetOffset(PointIntXY offset)
        {
            // Free resources.
            if (m_offset != null && m_offset != offset) { m_offset.Dispose(); }
            // Set object.
            m_offset = offset;
            if (m_offset != null)
            {
                m_offset.ChangeParentChartNode(this);
            }
            else { CreateOffset(); }
        }

        /// <summary>
        /// Returns true only when the value actually changes, so ClipInsideGraph raises a property
        /// change only then.
        /// </summary>
        internal bool SetMarkerToBeClippedInsideViewXY(bool markerToBeClippedInsideViewXY)
        {
            if (m_bClipInsideGraph != markerToBeClippedInsideViewXY)
            {
                m_bClipInsideGraph = markerToBeClippedInsideViewXY;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region --IDeserializationCallback interface methods
        /// <summary>
        /// Fields marked NonSerialized come back with default values, so the rectangles are rebuilt
        /// here and the label's rendering color is derived again from its serialized UI color. This
        /// requires m_label to be non-null after loading.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_valueRect = new RectangleRD();
            m_amplitudeRect = new RectangleRD();
            m_label.m_color = ChartExtensions.ColorToRD(m_label.m_colorUI);
        }
        #endregion

        #region --ISeriesCommonNonOHLC Members

        /// <summary>
        /// Base fallbacks: each reports an information message with the stack trace and returns
        /// false or 0. With these fallbacks a drag start uses the non-amplitude branch with zero
        /// size.
        /// </summary>
        internal virtual bool IsUseAmplitudeForScaling() { m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, tcxcn.pwimw(53415), new StackTrace().ToString()); return false; }
        internal virtual float GetShapeWidth() { m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, tcxcn.pwimw(53482), new StackTrace().ToString()); return 0.0f; }
        internal virtual float GetShapeHeight() { m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.MissingImplementation, this, tcxcn.pwimw(53561), new StackTrace().ToString()); return 0.0f; }

        /// <summary>Checks if the given position is over the value or amplitude area of the marker.</summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Both rectangle tests include their edges, so a point exactly on Right or Bottom
            // still counts as a hit.
            base.IsPositionOver(x, y, useDIP);

            // DIP coordinates are converted to pixels before being compared with the stored
            // rectangles.
            if (useDIP) { UserInteractiveObject.DipToPixels(ref x, ref y); }
            bool blValueHit = (m_valueRect.X <= x && x <= m_valueRect.Right) && (m_valueRect.Y <= y && y <= m_valueRect.Bottom);
            bool blAmplitudeHit = (m_amplitudeRect.X <= x && x <= m_amplitudeRect.Right) && (m_amplitudeRect.Y <= y && y <= m_amplitudeRect.Bottom);

            return blValueHit || blAmplitudeHit;
        }


        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus isZ, bool dblclk, bool dblclkCatchExt, bool runScripts)
        {
            // Hidden markers and markers with user interaction turned off return false without
            // reaching the base handler. The base receives PositionOverStatus.Unknown in place of
            // the given isZ.
            if (!m_bVisible || !m_bUserInteraction) { return false; }
            return base.ProcessUserInteraction(e, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, dblclk, dblclkCatchExt, runScripts);
        }

        // Drag (Move)
        /// <summary>item DragStart position is relative to Value (shape) now, not reflective of item's [top-left] corner.</summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();

            // Records the cursor as the drag start. Example without amplitude scaling: symbol at
            // (100,50), cursor at (104,53), size 10x10 gives offsets 100-104+5=1 and 50-53+5=2.
            // Flag-like shapes use the amplitude branch: X offset -4 and Y offset 50-53+10=7. The
            // int cast truncates toward zero.
            m_iStartItemPaddleXPos = m_iMouseX;
            m_iStartItemPaddleYPos = m_iMouseY;
            if (IsUseAmplitudeForScaling())
            {
                m_iDragOffsetX = m_iSymbolX - m_iMouseX;
                m_iDragOffsetY = (int)(m_iSymbolY - m_iMouseY + GetShapeHeight());
            }
            else
            {
                m_iDragOffsetX = (int)(m_iSymbolX - m_iMouseX + GetShapeWidth() / 2.0f);
                m_iDragOffsetY = (int)(m_iSymbolY - m_iMouseY + GetShapeHeight() / 2.0f);
            }

            // The draw data is marked dirty so the marker is redrawn from its new drag state.
            if (m_drawPoints != null) { m_drawPoints.MarkVertexDataDirty(); }
        }

        /// <summary>item DragStart position is relative to Value (shape) now, not reflective of item's [top-left] corner.</summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Adds the drag-start offsets to the cursor, so the base sees the symbol's reference
            // point rather than the raw mouse position.
            base.SetItemDragPosition(x + m_iDragOffsetX, y + m_iDragOffsetY, FinalPosition);
        }

        #endregion

        #region --ChildrenToChain
        /// <summary>
        /// Re-parents the label, symbol and offset to this marker and ORs their results, so the
        /// method returns true if any node changed. A missing symbol is recreated in place of being
        /// re-parented.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool result = base.ChangeParentChartNode(parent);
            if (m_label != null)
                result |= m_label.ChangeParentChartNode(this);
            if (m_symbol != null)
                result |= m_symbol.ChangeParentChartNode(this);
            else
                CreateSymbol();
            if (m_offset != null)
                result |= m_offset.ChangeParentChartNode(this);
            return result;
        }
        #endregion
        #region --Dirtying

        /// <summary>
        /// Marks the vertex data dirty on every property change. It always passes this as the
        /// sender, whatever e was given.
        /// </summary>
        internal override void ExecPropertyChanged(object e, object m, uint e1, string st = "")
        {
            if (m_drawPoints != null) { m_drawPoints.MarkVertexDataDirty(); }
            base.ExecPropertyChanged(this, m, e1, st);
        }

        #endregion

        #region --Public properties.
        /// <summary>Defines if event marker is visible or not.</summary>
        [DefaultValue(true)]
        [Description("Defines if event marker is visible or not.")]
        public bool Visible { get { return m_bVisible; } set { m_bVisible = value; ExecPropertyChanged(this, this, 0); } }
        /// <summary>Event marker title label.</summary>
        [Description("Event marker title label.")]
        public EventMarkerTitle Label { get { return m_label; } set { SetLabel(value); ExecPropertyChanged(this, this, 0); } }
        /// <summary>Marker symbol.</summary>
        [Description("Marker symbol.")]
        public SYMBOL Symbol { get { return m_symbol; } set { SetSymbol(value); ExecPropertyChanged(this, this, 0); } }
        /// <summary>Symbol offset from it's designated position.</summary>
        [Description("Symbol offset from it's designated position.")]
        public PointIntXY Offset { get { return m_offset; } set { SetOffset(value); ExecPropertyChanged(this, this, 0); } }
        /// <summary>Marker is clipped inside graph area.</summary>
        [DefaultValue(true)]
        [Description("Marker is clipped inside graph area.")]
        public bool ClipInsideGraph { get { return m_bClipInsideGraph; } set { if (SetMarkerToBeClippedInsideViewXY(value)) { ExecPropertyChanged(this, this, 0); } } }
        #endregion
    }
    #region --Event marker fill class.
    /// <summary>Fill class that can be applied to a rectangle.</summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Fill class that can be applied to a rectangle.")]
    public class EventMarkerFill : ChartNode
    {
        // Primary properties.
        /// <summary>Fill style.</summary>
        internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;
        /// <summary>Gradient fill type.</summary>
        internal GradientFill m_enumGradientFillType = GradientFill.Linear;
        /// <summary>Gradient direction.</summary>
        internal Direction m_enumGradientDirection;
        /// <summary>Bitmap fill options.</summary>
        internal BitmapFill m_bitmapFill;
        /// <summary>
        /// The UI color is the serialized copy. m_colorRD is rebuilt from it after deserialization
        /// and whenever Color is set through setc.
        /// </summary>
        private Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.White;
        private Color m_colorGradientUI;
        [NonSerialized]
        internal ColorRD m_colorGradientRD = ColorRD.FromArgb(255, 140, 140, 140);

        /// <summary>Default constructor.</summary>
        public EventMarkerFill() : this(null) { }
        /// <summary>Initializes an instance of this class.</summary>
        /// <param name="owner">Owner object.</param>
        public EventMarkerFill(IChartNode owner)
            : base(owner)
        {
            Construct();
        }
        /// <summary>Creates the bitmap fill object.</summary>
        protected virtual void Construct()
        {
            CreateBitmapFill();
            // Copies the default rendering colors into their UI fields so both copies start equal
            // (white, and gray 140,140,140).
            ChartTools.AssignColor(ref this.m_colorRD, this.m_colorRD, ref this.m_colorUI);
            ChartTools.AssignColor(ref this.m_colorGradientRD, this.m_colorGradientRD, ref this.m_colorGradientUI);
        }

        /// <summary>Disposes the resources taken by this class.</summary>
        /// <param name="disposing">Performing disposal.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed resources.
                if (m_bitmapFill != null) m_bitmapFill.Dispose();
            }
            // Free unmanaged resources.
            m_bitmapFill = null;

            base.Dispose(disposing);
        }

        /// <summary>Creates a bitmap fill object for this instance.</summary>
        protected virtual void CreateBitmapFill()
        {
            // Free resources.
            if (m_bitmapFill != null) { m_bitmapFill.Dispose(); }
            // Create.
            m_bitmapFill = new BitmapFill(this);
        }
        // Copies the given fill.
        internal static EventMarkerFill Copy(EventMarkerFill f, bool forceInstantiate)
        {
            // A null source gives null. The copy shares the source's parent and gets a cloned
            // bitmap fill only when the source has one.
            if (f == null) { return null; }
            EventMarkerFill fill = new EventMarkerFill(f.m_Parent as IChartNode);
            if (f.m_bitmapFill != null) { fill.m_bitmapFill = BitmapFill.CloneForBitmapFill(f.m_bitmapFill, forceInstantiate); }
            ChartTools.AssignColor(ref fill.m_colorRD, f.m_colorRD, ref fill.m_colorUI);
            ChartTools.AssignColor(ref fill.m_colorGradientRD, ChartExtensions.ColorToRD(f.m_colorGradientUI), ref fill.m_colorGradientUI);
            fill.m_enumGradientFillType = f.m_enumGradientFillType;
            fill.m_enumGradientDirection = f.m_enumGradientDirection;
            fill.m_enumStyle = f.m_enumStyle;
            return fill;
        }

        /// <summary>
        /// Same replace rules as the marker setters: the old fill is disposed only if it differs,
        /// and null recreates a default BitmapFill.
        /// </summary>
        private void SetBitmapFill(BitmapFill f)
        {
            // Free resources.
            if (m_bitmapFill != null && m_bitmapFill != f) { m_bitmapFill.Dispose(); }
            // Set object.
            m_bitmapFill = f;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.ChangeParentChartNode(this);
            }
            else { CreateBitmapFill(); }
        }

        /// <summary>
        /// Keeps the UI color and rendering color in step; setr does the same for the gradient
        /// color.
        /// </summary>
        private void setc(System.Drawing.Color c)
        {
            m_colorUI = c;
            m_colorRD = ChartExtensions.ColorToRD(m_colorUI);
        }
        private void setr(System.Drawing.Color c)
        {
            m_colorGradientUI = c;
            m_colorGradientRD = ChartExtensions.ColorToRD(m_colorGradientUI);
        }

        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool result = base.ChangeParentChartNode(parent);
            // Re-parents the bitmap fill to this node; the result is true if either this node or
            // the fill changed parent.
            if (m_bitmapFill != null) { result |= m_bitmapFill.ChangeParentChartNode(this); }
            return result;
        }
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds both NonSerialized rendering colors from their serialized UI colors.
            m_colorRD = ChartExtensions.ColorToRD(m_colorUI);
            m_colorGradientRD = ChartExtensions.ColorToRD(m_colorGradientUI);
        }

        #region --Public properties.
        /// <summary>Fill style.</summary>
        [DefaultValue(RectFillStyle.ColorOnly)]
        [Description("Fill style.")]
        public RectFillStyle Style { get { return m_enumStyle; } set { m_enumStyle = value; ExecPropertyChanged(this, this, 0, null); } }
        /// <summary>Fill color.</summary>
        [DefaultValue(typeof(Color), "White")]
        [Description("Fill color.")]
        public System.Drawing.Color Color { get { return m_colorRD.ToColor(); } set { setc(value); ExecPropertyChanged(this, this, 0, null); } }
        /// <summary>Gradient color.</summary>
        [Description("Gradient color.")]
        public System.Drawing.Color GradientColor { get { return m_colorGradientUI; } set { setr(value); ExecPropertyChanged(this, this, 0, null); } }
        /// <summary>Gradient direction.</summary>
        [DefaultValue(Direction.None)]
        [Description("Gradient direction.")]
        public Direction GradientDirection { get { return m_enumGradientDirection; } set { m_enumGradientDirection = value; ExecPropertyChanged(this, this, 0, null); } }
        /// <summary>Gradient fill type.</summary>
        [DefaultValue(GradientFill.Linear)]
        [Description("Gradient fill type.")]
        public GradientFill GradientFill { get { return m_enumGradientFillType; } set { m_enumGradientFillType = value; ExecPropertyChanged(this, this, 0, null); } }
        /// <summary>Bitmap fill options.</summary>
        [Description("Bitmap fill options.")]
        public BitmapFill Bitmap { get { return m_bitmapFill; } set { SetBitmapFill(value); ExecPropertyChanged(this, this, 0, null); } }
        #endregion
    }
    #endregion
}
