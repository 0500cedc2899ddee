using System;

namespace ElvaRo.Common.InternalEnums
{
    internal enum PositionOverStatus
    {
        IsOver,
        NotOver,
        Unknown,
        Over = IsOver,
        Take = IsOver,
    }

    /// <summary>
    /// Marked [Flags], but the values are implicit: None = 0, Series = 1, LegendBoxIcon = 2. Any
    /// new member needs an explicit power of two, because the next implicit value, 3, would equal
    /// Series | LegendBoxIcon.
    /// </summary>
    [Flags]
    internal enum FreeDrawDataTypeTarget
    {
        // The enablebility of the data type has changed (series/LBIcon)
        None,
        Series,
        LegendBoxIcon
    }

    internal enum FRLimitTypesInt
    {
        /// <summary>
        /// Off is 0, so a default or unset value means no limit.
        /// </summary>
        Off,
        AsyncTimer,
        Sync
    }

    /// <summary>
    /// Tells the receiver why draw data is being rebuilt. Disposing means references must be
    /// dropped rather than refreshed.
    /// </summary>
    internal enum FreeDrawDataReason
    {
        // Drawdata reason
        None,               // Unspecified
        EngineChanged,      // Engine changed -> update
        Disposing,          // Disposing, remove referemces
        PageChanged,        // Page number changed
        PropertyChanged,    // Property value changed
        AxisPropertyChanged,// Axis property changed
        MouseEvent,         // Mouse down/move/up event
        Resize,             // Size size changed
        NeedsUpdateData,    // Data must be rebuilt
        RenderingEngineChanged = EngineChanged,
        SizeChanged = Resize,
        // The names ViewSmith passes for EngineChanged and None.
        ControlRecreation = EngineChanged,
        EngineCountChange = None,
    }

    /// <summary>
    /// Describes how a title is placed. MovedByUser means the position the user dragged to is kept,
    /// rather than placement from Index/Span settings.
    /// </summary>
    internal enum RenderTitleState
    {
        DoNotRender,        // Title state is set off
        MovedByUser,        // Title has been dragged
        Location,           // Using Index/Span settings
        AutolabelLocked,    // Auto label locked over axis and graph
        AutolabelFree,      // AutoLabel free
    }

    /// <summary>
    /// Closest picks whichever of floor and ceiling is nearer.
    /// </summary>
    internal enum RoundingType
    {
        // Rounding Type
        Direct,     // Do not any round values
        Floor,      // rounding to lower
        Ceiling,    // rounding to higher
        Closest     // Rounding to closer value regardless it is up or down
    }

    // Scroll to value
    internal enum ManipulationState
    {
        Idle,       // Do not scroll
        Starting,   // Mouse has been down - not moved
        Started,    // Mouse has been down and mouse has been moved
        Running,    // Mouse has been released and scrolling (timer clock counting) going on
        Completed   // Scrolling has been finished
    }

    // Used by Zooming routine
    internal enum EnumLastMouseEvent
    {
        None, Down, Move, Up
    }

    // Flags for wall grid line strip
    internal enum WallGridStrip
    {
        // Default values White
        None, Dim1, Dim2, Both
    }

    /// <summary>
    /// The members are sequential ordinals from 0, not virtual-key codes. The hex values in the
    /// comments after G, X and Y are not the enum values (G is 1), so mapping from platform keys
    /// must be explicit.
    /// </summary>
    internal enum CommonKey
    {
        // Keyboard flags
        None,       //  The key code is unknown -> None == 0 -> default;

        G,//0x47  /* G  */
        X,//0x58  /* X  */
        Y,//0x59  /* Y  */

        Left,       // cursor left
        Right,      // cursor right
        Up,         // cursor up
        Down,       // cursor down
        PageDown,   //  Scroll up
        PageUp,     //  Scroll down
        Tab,        //  The TAB key.
        System,     //  The SYSTEM key.
        Alt,        //  The Alt key.
        Control,    //  The Ctrl key.
        Shift,      //  The Shift key.
        LeftAlt,    //  The left Alt key. (WPF use only)
        LeftCtrl,   //  The left Ctrl key. (WPF use only)
        LeftShift,  // The left Shift key. (WPF use only)
        RightAlt,   // The right Alt key WPF use only
        RightCtrl,  // The right Ctrl key. WPF use only
        RightShift, // The right Shift key. WPF use only

        //  F keys.
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,

        //  The key to right of the 0 key. The + key.
        OemPlus,
    }

    /// <summary>
    /// Starts at 1, so default(AlignmentValues), 0, is not a named member. Near to Far share their
    /// numbers with RenderingDefinitions.Alignment, which allows a cast between the two for those
    /// three values.
    /// </summary>
    internal enum AlignmentValues { Near = 1, Center = 2, Far = 3, ToValue = 4, GravityCenter = 5 }

    /// <summary>
    /// Keyboard event types.
    /// </summary>
    /// 
    [System.ComponentModel.Description("Keyboard event types.")]
    internal enum KeyEventType
    {
        /// <summary>
        /// Key has been pressed down.
        /// </summary>
        [System.ComponentModel.Description("Key has been pressed down.")]
        Down,
        /// <summary>
        /// Key has been released.
        /// </summary>
        [System.ComponentModel.Description("Key has been released.")]
        Up,
        /// <summary>
        /// Key has been pressed.
        /// </summary>
        [System.ComponentModel.Description("Key has been pressed.")]
        Press,
    }

    /// <summary>
    /// Mouse wheel modifier buttons.
    /// </summary>
    [Flags]
    internal enum ModKeys
    {
        /// <summary>
        /// No modifier.
        /// </summary>
        None = 0,

        /// <summary>
        /// Alt key.
        /// </summary>
        Alt = 1,

        /// <summary>
        /// Control key.
        /// </summary>
        Control = 2,

        /// <summary>
        /// Shift key.
        /// </summary>
        Shift = 4,

        /// <summary>
        /// Windows key.
        /// </summary>
        Windows = 8,
    }

    /// <summary>
    /// Series drawing filter/order options.
    /// </summary>
    /// 
    [System.ComponentModel.Description("Series drawing filter/order options.")]
    internal enum SeriesDrawingOrderFilter
    {
        /// <summary>
        /// Draw series that are behind the data series.
        /// </summary>
        [System.ComponentModel.Description("Draw series that are behind the data series.")]
        Behind,
        /// <summary>
        /// Draw series that are on front of the data series.
        /// </summary>
        [System.ComponentModel.Description("Draw series that are on front of the data series.")]
        OnFront,
        // The name the GDI pass uses for Behind (its Direct3D twin passes Behind at the same place).
        OnlyBackgroundObjects = Behind,
        // Other passes' names for the behind pass (LightningChart.MapTilesAndPolygons / .25).
        Default = Behind,
        DrawFirst = Behind
    }

    /// <summary>
    /// Show button on message screen.
    /// </summary>
    internal enum MessageBoxButtonsCommon
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
    }

    /// <summary>
    /// Message box button press result.
    /// </summary>
    internal enum DialogResultCommon
    {
        /// <summary>
        /// None = 0, so a default value means no button was pressed.
        /// </summary>
        None, OK, Cancel, Abort, Retry, Ignore, Yes, No
    }

    /// <summary>
    /// Polyline joints drawing style.
    /// </summary>
    [System.ComponentModel.Description("Polyline joints drawing style.")]
    internal enum LineJointMitering
    {
        /// <summary>
        /// Polyline joints are connected with circles.
        /// </summary>
        [System.ComponentModel.Description("Polyline joints are connected with circles.")]
        Rounded,
        /// <summary>
        /// Polyline joints are connected with simple triangles.
        /// </summary>
        [System.ComponentModel.Description("Polyline joints are connected with simple triangles.")]
        Mitered,
    }

    /// <summary>
    /// Show icon on message screen.
    /// </summary>
    internal enum MessageBoxIconCommon
    {
        /// <summary>
        /// The aliases share values, so Stop, Error and Hand are the same value and cannot be told
        /// apart. Enum.ToString may return any of the names for that value.
        /// </summary>
        None = 0,
        Hand = 0x10, Stop = Hand, Error = Hand,
        Question = 0x20,
        Exclamation = 0x30, Warning = Exclamation,
        Asterisk = 0x40, Information = Asterisk,
    }
    /// <summary>
    /// Destination of a render pass: the screen, the printer, the clipboard, or a file format.
    /// </summary>
    internal enum Destination { Form, Print, ClipboardEMF, FileImage, FileEMF, FileSVG, FileWMF }

    /// <summary>
    /// Change flags that a round view's ChildPropertyChanged tests.
    /// </summary>
    [Flags]
    internal enum PropertyApplyFlags : uint
    {
        NONE = 0,
        CHART_STATE_NORMAL = 1,
        DRAWPROPS_CHANGED = 2,
        LEGENDBOX_CHANGED = 16,
        MARGINS_CHANGED = 32,
        SERIES_CHANGED = 64,
        DRAWDATA_CHANGED = 128,
        CHART_STATE_AXIS = 1024,
        CHILD_ORDER_CHANGED = 8192,
    }

    /// <summary>
    /// Indexes into the chart's licensed feature counts (_featureNumbers).
    /// </summary>
    internal enum FeatureFamilyNumbers
    {
        Surface = 10,
        VolumeModel = 17,
    }

    /// <summary>
    /// Invalidation flags that chart items pass to InvalidateChart.
    /// </summary>
    [Flags]
    internal enum InvalidationFlags : uint
    {
        None = 0,
        /// <summary>
        /// 3D data is dirty (a pie slice's legend visibility change).
        /// </summary>
        Data3DDirty = 16,
    }
}
