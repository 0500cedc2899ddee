using System;
using System.ComponentModel;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.Common.InternalEnums {

    #region Commmon

    /// <summary>
    /// The first three values reuse Alignment's numbers (1 to 3), so casting between the two enums
    /// keeps their meaning. ToValue and GravityCenter follow, as 4 and 5.
    /// </summary>
    internal enum AlignmentValues {
        [Description("Towards negative.")]
        Near = Alignment.Near,
        [Description("Centered.")]
        Center = Alignment.Center,
        [Description("Towards positive.")]
        Far = Alignment.Far,
        [Description("Towards specified value.")]
        ToValue,
        [Description("Center axis with series gravity center.")]
        GravityCenter
    };

    /// <summary>
    /// Common keyboard key codes for engines and components. 
    /// Non-common keys between different API languages are 'None'.
    /// </summary>
    internal enum CommonKey {
        None,
        G,
        X,
        Y,

        Left,
        Right,
        Up,
        Down,

        PageDown,
        PageUp,

        Tab,

        System, // the system key
        Alt,
        Control,
        Shift,
        LeftAlt,
        LeftCtrl,
        LeftShift,
        RightAlt,
        RightCtrl,
        RightShift,

        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        OemPlus
    };

    /// <summary>
    /// The values are implicit, from 0 (None) to 7 (No).
    /// </summary>
    internal enum DialogResultCommon {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }

    /// <summary>
    /// Keyboard event types.
    /// </summary>
    [Description("Keyboard event types.")]
    internal enum KeyEventType {
        /// <summary>
        /// Key has been pressed down.
        /// </summary>
        [Description("Key has been pressed down.")]
        Down = 0,
        /// <summary>
        /// Key has been released.
        /// </summary>
        [Description("Key has been released.")]
        Up = 1,
        /// <summary>
        /// Key has been pressed.
        /// </summary>
        [Description("Key has been pressed.")]
        Press = 2
    }

    /// <summary>
    /// Modifiers keys that shall be pressed when manipulating with the view.
    /// </summary>
    [Flags]
    internal enum ModKeys {
        /// <summary>No key.</summary>
        None = 0,
        /// <summary>The ALT modifier key (ALT).</summary>
        Alt = 1,
        /// <summary>The CTRL modifier key (CONTROL).</summary>
        Control = 2,
        /// <summary>The SHIFT modifier key (SHIFT).</summary>
        Shift = 4,
        /// <summary>The Windows Logo key (Microsoft Natural Keyboard).</summary>
        Windows = 8
    }

    /// <summary>
    /// Series drawing filter/order options.
    /// </summary>
    [Description("Series drawing filter/order options.")]
    internal enum SeriesDrawingOrderFilter {
        /// <summary>
        /// Draw series that are behind the data series.
        /// </summary>
        [Description("Draw series that are behind the data series.")]
        Behind = 0,
        /// <summary>
        /// Draw series that are on front of the data series.
        /// </summary>
        [Description("Draw series that are on front of the data series.")]
        OnFront = 1
    }
    /// <summary>
    /// Polyline joints drawing style.
    /// </summary>
    [Description("Polyline joints drawing style.")]
    internal enum LineJointMitering {
        /// <summary>
        /// Polyline joints are connected with circles.
        /// </summary>
        [Description("Polyline joints are connected with circles.")]
        Rounded = 0,
        /// <summary>
        /// Polyline joints are connected with simple triangles.
        /// </summary>
        [Description("Polyline joints are connected with simple triangles.")]
        Mitered = 1
    }

    /// <summary>
    /// Values are implicit, from 0 (Direct) to 3 (Closest).
    /// </summary>
    internal enum RoundingType {
        Direct,
        Floor,
        Ceiling,
        Closest
    }
    
    /// <summary>
    /// Both = 3 equals Dim1 | Dim2, so the members combine like bits.
    /// </summary>
    internal enum WallGridStrip
    {
        None = 0,
        Dim1 = 1,
        Dim2 = 2,
        Both = 3
    }

    internal enum FreeDrawDataReason
    {
        None = 0,
        EngineChanged = 1,
        Disposing = 2,
        PageChanged = 3,
        PropertyChanged = 4,
        AxisPropertyChanged = 5,
        MouseEvent = 6,
        Resize = 7
    }

    /// <summary>
    /// Flags; Series | LegendBoxIcon = 3 targets both.
    /// </summary>
    [Flags]
    internal enum FreeDrawDataTypeTarget
    {
        None = 0,
        Series = 1,
        LegendBoxIcon = 2
    }

    #endregion

    #region ControlAndIO
    /// <summary>
    /// Manipulation status
    /// </summary>
    internal enum ManipulationState {
        Idle,
        Starting,
        Started,
        Running,
        Completed
    }

    /// <summary>
    /// Mouse event target in last time. This is just for event loop
    /// preventing reasons.
    /// </summary>
    internal enum EnumLastMouseEvent {
        None = 0,
        Down = 1,
        Move = 2,
        Up = 3
    }

    /// <summary>
    /// The values are set explicitly, so stored numbers keep their meaning.
    /// </summary>
    internal enum FRLimitTypesInt
    {
        Off = 0,
        AsyncTimer = 1,
        Sync = 2        
    }

    #region Common UDCs

    /// <summary>
    /// The values are numbered 0 to 5 explicitly, so their numbers stay fixed.
    /// </summary>
    internal enum MessageBoxButtonsCommon {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5
    }

    /// <summary>
    /// Several names share one value, so converting a value to text returns only one of them.
    /// </summary>
    internal enum MessageBoxIconCommon {
        None = 0,
        Hand = 0x10,
        Stop = 0x10,
        Error = 0x10,
        Question = 0x20,
        Exclamation = 0x30,
        Warning = 0x30,
        Asterisk = 0x40,
        Information = 0x40
    }

    #endregion

    #endregion

    #region Output enums

    /// <summary>
    /// The numbers are set explicitly, so stored values stay stable.
    /// </summary>
    enum Destination
    {
      Form = 0,
      Print = 1,
      ClipboardEMF = 2,
      FileImage = 3,
      FileEMF = 4,
      FileSVG = 5,
      FileWMF = 6
    }

    #endregion

    enum PositionOverStatus
    {
      IsOver = 0,
      NotOver = 1,
      Unknown = 2
    }

    #region Title own code
    /// <summary>
    /// Implicit values from 0; the order of the members decides their numbers.
    /// </summary>
    internal enum RenderTitleState {
        DoNotRender,
        MovedByUser,
        Location,
        AutolabelLocked,
        AutolabelFree
    }

    #endregion
}
