using DrawingColor = System.Drawing.Color;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using Microsoft.Win32;
using PointF = System.Windows.Point;
using RectangleF = System.Windows.Rect;
using SizeF = System.Windows.Size;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Detailed information about the type of the ChartMessage event
    /// </summary>
    [Serializable]
    [Description("Detailed information about the type of the ChartMessage event")]
    public enum MessageType
    {
        /// <summary>
        /// Unknown message type
        /// </summary>
        [Description("Unknown message type")]
        Unknown,

        /// <summary>
        /// Unable to allocate memory for operation
        /// </summary>
        [Description("Unable to allocate memory for operation")]
        MemoryAllocationError,

        /// <summary>
        /// Invalid property value has been set
        /// </summary>
        [Description("Invalid property value has been set")]
        InvalidPropertySetting,

        /// <summary>
        /// Series data X coordinate to Y coordinate resolver data has become invalid, because points have been added
        /// </summary>
        [Description("Series data X coordinate to Y coordinate resolver data has become invalid, because points have been added")]
        InvalidSeriesResolverDataWithSeriesEventMarker,
        /// <summary>
        /// You are requesting a tracking operation on a series, that is not trackable (does not implement ITrackable)
        /// </summary>
        [Description("You are requesting a tracking operation on a series, that is not trackable (does not implement ITrackable)")]
        SeriesIsNotTrackable,

        /// <summary>
        /// Samples use different format than you try to use
        /// </summary>
        [Description("Samples use different format than you try to use")]
        SampleFormatMismatch,

        /// <summary>
        /// Data point type mismatch
        /// </summary>
        [Description("Data point type mismatch")]
        DataPointTypeMismatch,

        /// <summary>
        /// The selected feature can't be used with logarithmic axis
        /// </summary>
        [Description("The selected feature can't be used with logarithmic axis")]
        InvalidLogAxisOperation,

        /// <summary>
        /// Shader model 3 is not supported by the GPU.
        /// Some parts of the chart cannot be drawn as intended
        /// </summary>
        [Description("Shader model 3 is not supported by the GPU. Some parts of the chart cannot be drawn as intended")]
        ShaderModel3NotSupported,

        /// <summary>
        /// Render device create failed.
        /// </summary>
        [Description("Render device create failed.")]
        RenderDeviceCreateFailed,

        /// <summary>
        /// Saving to file failed.
        /// </summary>
        [Description("Saving to file failed.")]
        SaveToFileFailed,
        /// <summary>
        /// Canceled svg rendering.
        /// </summary>
        [Description("Canceled svg rendering.")]
        CancelSVGRendering,

        /// <summary>
        /// EndUpdate() is called more often than BeginUpdate().
        /// </summary>
        [Description("EndUpdate() is called more often than BeginUpdate().")]
        BeginUpdateEndUpdateCallCountMismatch,

        /// <summary>
        /// Copying to clipboard failed.
        /// </summary>
        [Description("Copying to clipboard failed.")]
        CopyToClipboardFailed,

        /// <summary>
        /// Invalid save file format.
        /// E.g. one can't save 3D graph as vector.
        /// </summary>
        [Description("Invalid save file format. E.g. one can't save 3D graph as vector.")]
        InvalidSaveFileFormat,

        /// <summary>
        /// Assembly not found.
        /// </summary>
        [Description("Assembly not found.")]
        AssemblyNotFound,
        /// <summary>
        /// IsBindableDataUsed is 'true' but non-bindable data collection 
        /// (e.g. PointLineSeries.Points) is modified instead of bindable data collection
        /// (e.g. PointLineSeries.PointsWpf). 
        /// </summary>
        [Description("IsBindableDataUsed is 'true' but non-bindable data collection (e.g. PointLineSeries.Points) is modified instead of bindable data collection (e.g. PointLineSeries.PointsWpf).")]
        DataBindingCollectionMisuse,

        /// <summary>
        /// Axis index for axis related item is invalid.
        /// </summary>
        [Description("Axis index for axis related item is invalid.")]
        InvalidAxisIndexForSeries,

        /// <summary>
        /// Segment or segment index for y-axis is invalid.
        /// </summary>
        [Description("Segment or segment index for y-axis is invalid.")]
        InvalidSegmentForYAxis,

        /// <summary>
        /// Item view differs from drawing view.
        /// </summary>
        [Description("Item view differs from drawing view.")]
        InvalidOwnerViewForItem,

        /// <summary>
        /// Volume Model is too big.
        /// </summary>
        [Description("Volume Model is too big.")]
        VolumeModelError,

        /// <summary>
        /// Volume model is not found.
        /// </summary>
        [Description("Volume model is not found.")]
        VolumeModelNotFound,

        /// <summary>
        /// License error
        /// </summary>
        [Description("License error")]
        LicensingError,

        /// <summary>
        /// Problem when delivering or calling event handlers.
        /// </summary>
        [Description("Problem delivering or calling client side event handlers.")]
        EventSystemError,

        /// <summary>
        /// Problem occurred when graphics object tried to draw the image.
        /// </summary>
        [Description("Problem occurred when graphics object tried to draw the image.")]
        DrawingOfImageFailed,

        /// <summary>
        /// Missing implementation error.
        /// </summary>
        [Description("Missing implementation error.")]
        MissingImplementation,

        /// <summary>
        /// Illegal action on a disposed object detected.
        /// </summary>
        [Description("Illegal action on a disposed object detected.")]
        DisposedObjectAction,

        /// <summary>
        /// Chart objects parent changed. This could indicate sharing chart's object between
        /// multiple parents which is not supported.
        /// </summary>
        [Description("Chart objects parent changed. This could indicate sharing chart's object between multiple parents which is not supported.")]
        ParentSharingError,

        /// <summary>
        /// Requested camera orientation is problematic and might result in different result than expected. 
        /// </summary>
        [Description("Requested camera orientation is problematic and might result in different result than expected. ")]
        ProblematicCameraOrientation,

        /// <summary>
        /// Some problem appeared with positioning 3D camera or some other viewpoint / view area. 
        /// </summary>
        [Description("Some problem appeared with positioning 3D camera or some other viewpoint / view area. ")]
        CameraPositioningFailed,

        /// <summary>
        /// Something caused the rendering engine to reinitialize.
        /// </summary>
        [Description("Something caused the rendering engine to reinitialize.")]
        EngineReinitialization,

        /// <summary>
        /// Catched a null reference exception.
        /// </summary>
        [Description("Catched a null reference exception.")]
        NullReference,

        /// <summary>
        /// Missing rendering device.
        /// </summary>
        [Description("Missing rendering device.")]
        MissingRenderDevice,

        /// <summary>
        /// Shader loading failed.
        /// </summary>
        [Description("Shader loading failed.")]
        ShaderLoadingFailed,

        /// <summary>
        /// Render device is not available anymore
        /// </summary>
        [Description("Render device is not available anymore")]
        RenderDeviceIsLost,

        /// <summary>
        /// Rendering caused invalid call exception
        /// </summary>
        [Description("Rendering caused invalid call exception")]
        RenderInvalidCall,

        /// <summary>
        /// Unable to create texture.
        /// </summary>
        [Description("Unable to create texture.")]
        TextureCreateError,

        /// <summary>
        /// Rendering performance warning.
        /// </summary>
        [Description("Rendering performance warning.")]
        PerformanceWarning,
        /// <summary>
        /// FastWPF presentation element has retrieved the front buffer,
        /// and normal presentation of the LC can continue.
        /// </summary>
        [Description("Fast WPF presentation element has retrieved the front buffer, and normal presentation of the LC can continue.")]
        FrontBufferAvailable,

        /// <summary>
        /// FastWPF presentation element has lost the front buffer,
        /// and LC cannot be presented using it.
        /// </summary>
        [Description("Fast WPF presentation element has lost the front buffer, and LC cannot be presented using it.")]
        FrontBufferNotAvailable,


        /// <summary>
        /// SharpDX Buffer Creation Error.
        /// </summary>
        [Description("SharpDX Buffer Creation Error.")]
        SharpDXBufferCreationError,

        /// <summary>
        /// Some of the requirements are not met. Details might present more information.
        /// </summary>
        [Description("Some of the requirements are not met. Details might present more information.")]
        RequirementsNotMet,

        /// <summary>
        /// Problem on handling resources on rendering engine.
        /// </summary>
        [Description("Problem on handling resources on rendering engine.")]
        ResourceHandlingError,

        /// <summary>
        /// Presentation of image has encountered a timeout problem.
        /// </summary>
        [Description("Presentation of image has encountered a timeout problem.")]
        ImagePresentationTimeout,

        /// <summary>
        /// Use of the detected GPU has been blacklisted for the given purpose.
        /// </summary>
        [Description("Use of the detected GPU has been blacklisted for the given purpose.")]
        RenderingDeviceBlacklisted,


        /// <summary>
        /// Engine warning message.
        /// </summary>
        [Description("Engine warning message.")]
        EngineMessage,

        /// <summary>
        /// Load from a file operation failed.
        /// </summary>
        [Description("Load from a file operation failed.")]
        LoadingFromFileFailed,

        /// <summary>
        /// Requested operation was not finished.
        /// </summary>
        [Description("Requested operation was not finished.")]
        CantCompleteOperation,
        /// <summary>
        /// The engine's D3DImageInitFailed (LanneRen.ViewsAndUpdates's engine-message switch): the member after CantCompleteOperation, value 48.
        /// </summary>
        [Description("Problems initializing D3DImage.")]
        D3DImageInitFailed = 48,
        DisposedObjectUsage = DisposedObjectAction,
        /// <summary>Alias (ChartNode.Lifetime's invalid-reference report).</summary>
        InvalidReference = NullReference
    }
}
