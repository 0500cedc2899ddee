namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.Resources;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    // this will override System.Drawing assembly's PointF, RectangleF, SizeF
    using PointF = System.Windows.Point;
    using RectangleF = System.Windows.Rect;
    using SizeF = System.Windows.Size;
    using DrawingColor = System.Drawing.Color;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using Microsoft.Win32;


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
        // The name ChartNode's CheckIfInvalidRefAndComplain reports a non-disposed null under.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        BugInternalChartCode = NullReference,
    }


    /// <summary>
    /// Flags specifying point movement dimension.
    /// </summary>
    [Flags]
    [Description("Flags specifying point movement dimension.")]
    public enum MovementDimension
    {
        /// <summary>
        /// Move on X dimension.
        /// </summary>
        [Description("Move on X dimension.")]
        X = 0x01,

        /// <summary>
        /// Move on Y dimension.
        /// </summary>
        [Description("Move on Y dimension.")]
        Y = 0x02,

        /// <summary>
        /// Move on Z dimension.
        /// </summary>
        [Description("Move on Z dimension.")]
        Z = 0x04
    }


    /// <summary>
    /// Touch zoom direction options.
    /// </summary>
    [Description("Touch zoom direction options.")]
    public enum MultiTouchZoomDirection
    {
        /// <summary>
        /// Zoom direction determined based on affine transformation, following cursor direction on screen.
        /// </summary>
        Rails,

        /// <summary>
        /// Zoom on x-Axis only.
        /// </summary>
        XAxis,

        /// <summary>
        /// Zoom on y-Axis only.
        /// </summary>
        YAxis,

        /// <summary>
        /// Zoom in free direction, always touch point distance corresponds to zoom amount.
        /// </summary>
        Free
    }


    /// <summary>
    /// Order change action.
    /// </summary>
    [Description("Order change action.")]
    public enum OrderChangeAction
    {
        /// <summary>
        /// Bring object to front.
        /// </summary>
        [Description("Bring object to front.")]
        BringToFront,

        /// <summary>
        /// Send to back.
        /// </summary>
        [Description("Send to back.")]
        SendToBack,

        /// <summary>
        /// Move one step backwards.
        /// </summary>
        [Description("Move one step backwards.")]
        MoveBack,

        /// <summary>
        /// Move one step forward.
        /// </summary>
        [Description("Move one step forward.")]
        MoveFront
    }


    /// <summary>
    /// Overlay elements horizontal alignment.
    /// </summary>
    [Description("Overlay elements horizontal alignment.")]
    public enum OverlayElementsHorizontalAlign
    {
        /// <summary>
        /// Align left.
        /// </summary>
        [Description("Align left.")]
        Left,

        /// <summary>
        /// Align to left margin.
        /// </summary>
        [Description("Align to left margin.")]
        LeftMargin,

        /// <summary>
        /// Centered align.
        /// </summary>
        [Description("Centered align.")]
        Center,

        /// <summary>
        /// Align right.
        /// </summary>
        [Description("Align right.")]
        Right,

        /// <summary>
        /// Align to right margin.
        /// </summary>
        [Description("Align to right margin.")]
        RightMargin
    }


    /// <summary>
    /// Palette type.
    /// </summary>
    [Description("Palette type.")]
    public enum PaletteType
    {
        /// <summary>
        /// Uniform colored palette, clear steps.
        /// </summary>
        [Description("Uniform colored palette, clear steps.")]
        Uniform,

        /// <summary>
        /// Gradient palette, smooth steps.
        /// </summary>
        [Description("Gradient palette, smooth steps.")]
        Gradient
    }


    /// <summary>
    /// Pan direction.
    /// </summary>
    [Description("Pan direction.")]
    public enum PanDirection
    {
        /// <summary>
        /// Horizontal pan only.
        /// </summary>
        [Description("Horizontal pan only.")]
        Horizontal,

        /// <summary>
        /// Vertical pan only.
        /// </summary>
        [Description("Vertical pan only.")]
        Vertical,

        /// <summary>
        /// Pan in horizontal and vertical direction.
        /// </summary>
        [Description("Pan in horizontal and vertical direction.")]
        Both
    }


    /// <summary>
    /// Result of a persistent rendering operation.
    /// </summary>
    public enum PersistentRenderingResult
    {
        /// <summary>
        /// Operation succeeded.
        /// </summary>
        Ok,

        /// <summary>
        /// X-axis scrolling mode of the series is not valid for the operation.
        /// </summary>
        InvalidXAxisScrollingModeInSeries,

        /// <summary>
        /// Owner view is not valid.
        /// </summary>
        InvalidOwnerView,

        /// <summary>
        /// X-axis is not valid.
        /// </summary>
        InvalidXAxis
    }


    /// <summary>
    /// 3D Pie style.
    /// </summary>
    [Description("3D Pie style.")]
    public enum PieStyle3D
    {
        /// <summary>
        /// Pie.
        /// </summary>
        [Description("Pie.")]
        Pie,

        /// <summary>
        /// Donut.
        /// </summary>
        [Description("Donut.")]
        Donut
    }


    /// <summary>
    /// Pie titles style.
    /// </summary>
    [Description("Pie titles style.")]
    public enum PieTitleStyle
    {
        /// <summary>
        /// Titles are on shown on top of the pie slices.
        /// </summary>
        [Description("Titles are on shown on top of the pie slices.")]
        Titles,

        /// <summary>
        /// Values are on shown on top of the pie slices.
        /// </summary>
        [Description("Values are on shown on top of the pie slices.")]
        Values,

        /// <summary>
        /// Percents are on shown on top of the pie slices.
        /// </summary>
        [Description("Percents are on shown on top of the pie slices.")]
        Percents
    }


    /// <summary>
    /// Describes a pixel format of an image or texture.
    /// </summary>
    [Description("Describes a pixel format of an image or texture.")]
    public enum PixelFormat
    {
        /// <summary>
        /// No format defined.
        /// </summary>
        [Description("No format defined.")]
        None,

        /// <summary>
        /// Byte order is ARGB.
        /// </summary>
        [Description("Byte order is ARGB.")]
        ARGB,

        /// <summary>
        /// Byte order is BGRA.
        /// </summary>
        [Description("Byte order is BGRA.")]
        BGRA,
    }


    /// <summary>
    /// 3D plane.
    /// </summary>
    [Description("3D plane.")]
    public enum Plane3D
    {
        /// <summary>
        /// Plane in X - Y direction.
        /// </summary>
        [Description("Plane in X - Y direction.")]
        XY,

        /// <summary>
        /// Plane in X - Z direction.
        /// </summary>
        [Description("Plane in X - Z direction.")]
        XZ,

        /// <summary>
        /// Plane in Y - Z direction.
        /// </summary>
        [Description("Plane in Y - Z direction.")]
        YZ
    }


    /// <summary>
    /// 3D plane orientation for X-axis.
    /// </summary>
    [Description("3D plane orientation for X-axis.")]
    public enum PlaneXAxis3D
    {
        /// <summary>
        /// Plane in X - Y direction.
        /// </summary>
        [Description("Plane in X - Y direction.")]
        XY,

        /// <summary>
        /// Plane in X - Z direction.
        /// </summary>
        [Description("Plane in X - Z direction.")]
        XZ
    }


    /// <summary>
    /// 3D plane orientation for Y-axis.
    /// </summary>
    [Description("3D plane orientation for Y-axis.")]
    public enum PlaneYAxis3D
    {
        /// <summary>
        /// Plane in X - Y direction.
        /// </summary>
        [Description("Plane in X - Y direction.")]
        XY,

        /// <summary>
        /// Plane in Y - Z direction.
        /// </summary>
        [Description("Plane in Y - Z direction.")]
        YZ
    }


    /// <summary>
    /// 3D plane orientation for Z-axis.
    /// </summary>
    [Description("3D plane orientation for Z-axis.")]
    public enum PlaneZAxis3D
    {
        /// <summary>
        /// Plane in X - Z direction.
        /// </summary>
        [Description("Plane in X - Z direction.")]
        XZ,

        /// <summary>
        /// Plane in Y - Z direction.
        /// </summary>
        [Description("Plane in Y - Z direction.")]
        YZ
    }


    /// <summary>
    /// Shape of a point's coloring target. Off is the first member, value 0, so an unset field or
    /// default(PointColoringTarget) means no color is targeted.
    /// </summary>
    public enum PointColoringTarget
    {
        /// <summary>
        /// None of the colors.
        /// </summary>
        [Description("None of the colors.")]
        Off,
        /// <summary>
        /// Target is point's Color1.
        /// </summary>
        [Description("Target is point's Color1.")]
        Color1,
        /// <summary>
        /// Target is point's Color2.
        /// </summary>
        [Description("Target is point's Color2.")]
        Color2,
        /// <summary>
        /// Target is point's Color3.
        /// </summary>
        [Description("Target is point's Color3.")]
        Color3,
        /// <summary>
        /// Target is Border color of the point.
        /// </summary>
        [Description("Target is Border color of the point.")]
        BorderColor
    }


    /// <summary>
    /// 3D point shapes. Box is the first member, value 0, so it is the shape of any unset field.
    /// Members have implicit values, so inserting one shifts every later value.
    /// </summary>
    public enum PointShape3D
    {
        /// <summary>
        /// Box.
        /// </summary>
        [Description("Box.")]
        Box,

        /// <summary>
        /// Sphere.
        /// </summary>
        [Description("Sphere.")]
        Sphere,

        /// <summary>
        /// Cylinder.
        /// </summary>
        [Description("Cylinder.")]
        Cylinder,

        /// <summary>
        /// Cone.
        /// </summary>
        [Description("Cone.")]
        Cone,

        /// <summary>
        /// Torus.
        /// </summary>
        [Description("Torus.")]
        Torus,

        /// <summary>
        /// Ellipsoid.
        /// </summary>
        [Description("Ellipsoid.")]
        Ellipsoid
    }


    /// <summary>
    /// Points rendering optimization.
    /// </summary>
    [Description("Points rendering optimization.")]
    public enum PointsRenderOptimization
    {
        /// <summary>
        /// No optimization, use point style.
        /// </summary>
        [Description("No optimization, use point style.")]
        None,

        /// <summary>
        /// Render points as pixels (1x1 points), to gain improvement in performance.
        /// </summary>
        [Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
        Pixels,

        /// <summary>
        /// Render points as pixels, best performance gain for large data sets.
        /// </summary>
        [Description("Render points as pixels, best performance gain for large data sets.")]
        LotsOfPixels,
    }

    /// <summary>
    /// Points rendering optimization.
    /// </summary>
    [Description("Points rendering optimization.")]
    public enum PointsRenderOptimization3D
    {
        /// <summary>
        /// No optimization, use point style.
        /// </summary>
        [Description("No optimization, use point style.")]
        None,

        /// <summary>
        /// Render points as pixels (1x1 points), to gain improvement in performance.
        /// </summary>
        [Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
        Pixels,
    }

    /// <summary>
    /// 2D point kinds. Points is value 0 and is what an unset field holds. ErrorPoints is 1.
    /// </summary>
    public enum PointsType
    {
        /// <summary>
        /// X-Y points.
        /// </summary>
        [Description("X-Y points.")]
        Points,

        /// <summary>
        /// X-Y points with error tolerance indicator.
        /// </summary>
        [Description("X-Y points with error tolerance indicator.")]
        ErrorPoints
    }


    /// <summary>
    /// 3D point storage kinds. Points is value 0 and is the default. The compact kinds follow it,
    /// so reordering would change which kind unset fields get.
    /// </summary>
    public enum PointsType3D
    {
        /// <summary>
        /// Points.
        /// </summary>
        [Description("Points.")]
        Points,

        /// <summary>
        /// Compact points, to save memory. Not applicable with fully bindable chart.
        /// </summary>
        [Description("Compact points, to save memory. Not applicable with fully bindable chart.")]
        CompactPoints,

        /// <summary>
        /// Colored compact points, to save memory. Not applicable with fully bindable chart.
        /// </summary>
        [Description("Colored compact points, to save memory. Not applicable with fully bindable chart.")]
        CompactPointsColor
    }

    /// <summary>
    /// Rotation order modes. The values 0 and 1 are set explicitly, so their numbers stay fixed if
    /// members are reordered. XYZ_Mixed, being 0, is what default(OrientationModes) gives.
    /// </summary>
    public enum OrientationModes
    {
        /// <summary>
        /// The only permitted value according to the standard. 
        /// Interpreneted as: first pitch around X, then yaw  around Y and then roll around Z.
        /// </summary>

        XYZ_Mixed = 0,
        /// <summary>
        /// Optional value, unavailable for CompPlot4D:
        /// first yaw around Z, then pitch around X and roll around Y.
        /// </summary>
        ZXY_Extrinsic = 1
    }


    /// <summary>
    /// Wheel action on polar circumference.
    /// </summary>
    [Description("Wheel action on polar circumference.")]
    public enum PolarAxisRotateAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        None,

        /// <summary>
        /// Rotate circumference.
        /// </summary>
        Rotate,

        /// <summary>
        /// Rotate entire polar chart.
        /// </summary>
        RotateAll
    }


    /// <summary>
    /// Polar line coloring style.
    /// </summary>
    [Description("Polar line coloring style.")]
    public enum PolarColorStyle
    {
        /// <summary>
        /// Colored by color from line style.
        /// </summary>
        [Description("Colored by color from line style.")]
        LineStyle,

        /// <summary>
        /// Paletted by Angle, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Angle, various colors set by the palette, applied over base color.")]
        PalettedByAngle,

        /// <summary>
        /// Paletted by Amplitude, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Amplitude, various colors set by the palette, applied over base color.")]
        PalettedByAmplitude,

        /// <summary>
        /// Paletted by Value, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Value, various colors set by the palette, applied over base color.")]
        PalettedByValue
    }


    /// <summary>
    /// Polar legend box items categorization.
    /// </summary>
    [Description("Polar legend box items categorization.")]
    public enum PolarLegendBoxCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [Description("No categorization.")]
        None,

        /// <summary>
        /// Categorization by axes.
        /// </summary>
        [Description("Categorization by axes.")]
        Axes,

        /// <summary>
        /// Categorization by series type.
        /// </summary>
        [Description("Categorization by series type.")]
        SeriesType
    }


    /// <summary>
    /// Polygon title horizontal alignment.
    /// </summary>
    [Description("Polygon title horizontal alignment.")]
    public enum PolygonTitleAlignmentHorizontal
    {
        /// <summary>
        /// Align left.
        /// </summary>
        [Description("Align left.")]
        Left = 1,

        /// <summary>
        /// Align center.
        /// </summary>
        [Description("Align center.")]
        Center = 2,

        /// <summary>
        /// Align to center of gravity.
        /// </summary>
        [Description("Align to center of gravity.")]
        CenterOfGravity = 5,

        /// <summary>
        /// Align right.
        /// </summary>
        [Description("Align right.")]
        Right = 3
    }


    /// <summary>
    /// Polygon title vertical alignment.
    /// </summary>
    [Description("Polygon title vertical alignment.")]
    public enum PolygonTitleAlignmentVertical
    {
        /// <summary>
        /// Align top.
        /// </summary>
        [Description("Align top.")]
        Top = 3,

        /// <summary>
        /// Align center.
        /// </summary>
        [Description("Align center.")]
        Center = 2,

        /// <summary>
        /// Align to center of gravity.
        /// </summary>
        [Description("Align to center of gravity.")]
        CenterOfGravity = 5,

        /// <summary>
        /// Align bottom.
        /// </summary>
        [Description("Align bottom.")]
        Bottom = 1
    }


    /// <summary>
    /// Predefined cameras for 3D view.
    /// </summary>
    [Description("Predefined cameras for 3D view.")]
    public enum PredefinedCamera
    {
        /// <summary>
        /// Default perspective camera, located in front of the model, and having some sideways offset.
        /// </summary>
        [Description("Default perspective camera, located in front of the model, and having some sideways offset.")]
        Default = 0,

        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopOrthographicXZ = 1,

        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopOrthographicZX = 2,

        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderOrthographicXZ = 3,

        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderOrthographicZX = 4,

        /// <summary>
        /// Orthographic camera, located in negative Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontOrthographic = 5,

        /// <summary>
        /// Orthographic camera, located in positive Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackOrthographic = 6,

        /// <summary>
        /// Orthographic camera, located in negative X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftOrthographic = 7,

        /// <summary>
        /// Orthographic camera, located in positive X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightOrthographic = 8,

        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopPerspectiveXZ = 9,

        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopPerspectiveZX = 10,

        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderPerspectiveXZ = 11,

        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderPerspectiveZX = 12,

        /// <summary>
        /// Perspective camera, located in negative Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontPerspective = 13,

        /// <summary>
        /// Perspective camera, located in positive Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackPerspective = 14,

        /// <summary>
        /// Perspective camera, located in negative X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftPerspective = 15,

        /// <summary>
        /// Perspective camera, located in positive X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightPerspective = 16,

        /// <summary>
        /// Perspective camera for 3D pie.
        /// </summary>
        [Description("Perspective camera for 3D pie.")]
        PiePerspective = 17,

        /// <summary>
        /// Orthographic top camera.
        /// </summary>
        [Description("Orthographic top camera.")]
        PieTop = TopOrthographicXZ
    }


    /// <summary>
    /// Projection kinds. Orthographic is the first member, value 0, so an unset ProjectionType
    /// means orthographic projection.
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>
        /// Default projection method.
        /// This method matches the projection used by the Open GL.
        /// </summary>
        Orthographic,


        /// <summary>
        /// OrthographicLegacy sits between the other two members. Because of that, Perspective has
        /// the implicit value 2, and moving or removing this member would change Perspective's
        /// stored number.
        /// </summary>
        [Description("Orthographic ")]
        OrthographicLegacy,

        /// <summary>
        /// Perspective projection method.
        /// This method has a perspective view towards the scene.
        /// </summary>
        Perspective
    }


    /// <summary>
    /// Rendering device type.
    /// </summary>
    [Description("Rendering device type.")]

    public enum RayFunction
    {
        /// <summary>
        /// Accumulation function combines the data from entire dataset and provides an opportunity 
        /// to control the opacity of the model.
        /// </summary>
        [Description("Accumulation function combines the data from entire dataset and provides an opportunity to control the opacity of the model.")]
        Accumulation,

        /// <summary>
        /// Isosurface rendering extracts normals from the dataset according to threshold settings and visualize 
        /// the surface of desirable tissue. 
        /// </summary>
        [Description("Isosurface rendering extracts normals from the dataset according to threshold settings and visualize the surface of desirable tissue.")]

        Isosurface,

        /// <summary> 
        /// MaximalIntensity rendering shows the most bright structures inside the dataset.
        /// </summary>
        [Description("MaximalIntensity rendering shows the most bright structures inside the dataset.")]
        MaximalIntensity
    }


    /// <summary>
    /// Rectangle fill style.
    /// </summary>
    [Description("Rectangle fill style.")]
    public enum RectFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [Description("No fill.")]
        None,

        /// <summary>
        /// Color, gradient or solid.
        /// </summary>
        [Description("Color, gradient or solid.")]
        ColorOnly,

        /// <summary>
        /// Bitmap is drawn op top of the gradient color. 
        /// </summary>
        [Description("Bitmap is drawn op top of the gradient color. ")]
        Bitmap,

        /// <summary>
        /// Gradient color is drawn on top of the Bitmap.
        /// </summary>
        [Description("Gradient color is drawn on top of the Bitmap.")]
        ColorOverBitmap
    }


    /// <summary>
    /// Zoom mode.
    /// </summary>
    [Description("Zoom mode.")]
    public enum RectangleZoomMode
    {
        /// <summary>
        /// Zooms on X-axis range. Y-axis range remain as is.
        /// </summary>
        [Description("Zooms on X-axis range. Y-axis range remain as is.")]
        Horizontal,

        /// <summary>
        /// Zooms on Y-axis range. X-axis range remain as is.
        /// </summary>
        [Description("Zooms on Y-axis range. X-axis range remain as is.")]
        Vertical,

        /// <summary>
        /// Zooms on X and Y-axis.
        /// </summary>
        [Description("Zooms on X and Y-axis.")]
        HorizontalAndVertical,

        /// <summary>
        /// Zooms on X-axis, around X-axis ZoomOrigin value. 
        /// Y-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [Description("Zooms on X-axis, around X-axis ZoomOrigin value. Y-axis range will be set by mouse start and end coordinates.")]
        AboutXAxisZoomOrigin,

        /// <summary>
        /// Zooms on Y-axis, around Y-axis ZoomOrigin value. 
        /// X-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [Description("Zooms on Y-axis, around Y-axis ZoomOrigin value. X-axis range will be set by mouse start and end coordinates.")]
        AboutYAxisZoomOrigin,

        /// <summary>
        /// Zooms on both X- and Y-axis about axes ZoomOrigin values.
        /// </summary>
        [Description("Zooms on both X- and Y-axis about axes ZoomOrigin values.")]
        AboutXYZoomOrigin
    }


    /// <summary>
    /// Regression type.
    /// </summary>
    [Description("Regression type.")]
    public enum Regression
    {
        /// <summary>
        /// No regression.
        /// </summary>
        [Description("No regression.")]
        None,

        /// <summary>
        /// Line fit.
        /// </summary>
        [Description("Line fit.")]
        LineFit,

        /// <summary>
        /// Polynomial fit.
        /// </summary>
        [Description("Polynomial fit.")]
        PolynomialFit
    }


    /// <summary>
    /// Rendering device type.
    /// </summary>
    [Description("Rendering device type.")]
    public enum RendererDeviceType
    {
        /// <summary>
        /// Auto is the first member, value 0, so an unset RendererDeviceType means automatic
        /// selection.
        /// </summary>
        Auto,
        AutoPreferD9,
        AutoPreferD11,
        HardwareOnlyD9,
        SoftwareOnlyD9,
        HardwareOnlyD11,
        SoftwareOnlyD11,
        /// <summary>
        /// None is the last member, value 7. Adding members before it would change its number.
        /// </summary>
        None
    }


    /// <summary>
    /// Right-to-left zoom operation.
    /// </summary>
    [Description("Right-to-left zoom operation.")]
    public enum RightToLeftZoomAction3D
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Zoom in.
        /// </summary>
        [Description("Zoom in.")]
        RectangleZoomIn,

        /// <summary>
        /// Zoom out.
        /// </summary>
        [Description("Zoom out.")]
        ZoomOut
    }


    /// <summary>
    /// Right-to-left zoom operation for Smith and Polar views.
    /// </summary>
    [Description("Right-to-left zoom operation for Smith and Polar views.")]
    public enum RightToLeftZoomActionRound
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Zoom to show all data
        /// </summary>
        [Description("Zoom to show all data")]
        ZoomToData,

        /// <summary>
        /// Zooming based on the default zoom and centering settings
        /// </summary>
        [Description("Zooming based on the default zoom and centering settings")]
        DefaultSettings,

        /// <summary>
        /// Zooming based on LabelsArea, showing the graph and the labels.
        /// </summary>
        [Description("Zooming based on LabelsArea, showing the graph and the labels.")]
        ZoomToLabelsArea,

        /// <summary>
        /// Zoom in.
        /// </summary>
        [Description("Zoom in.")]
        RectangleZoomIn,

        /// <summary>
        /// Zoom out.
        /// </summary>
        [Description("Zoom out.")]
        ZoomOut,

        /// <summary>
        /// Zoom to previous level.
        /// </summary>
        [Description("Zoom to previous level.")]
        PopFromZoomStack

    }


    /// <summary>
    /// Right-to-left zoom operation.
    /// </summary>
    [Description("Right-to-left zoom operation.")]
    public enum RightToLeftZoomActionXY
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off,

        /// <summary>
        /// Fit view.
        /// </summary>
        [Description("Fit view.")]
        ZoomToFit,

        /// <summary>
        /// Zoom in.
        /// </summary>
        [Description("Zoom in.")]
        RectangleZoomIn,

        /// <summary>
        /// Zoom out.
        /// </summary>
        [Description("Zoom out.")]
        ZoomOut,

        /// <summary>
        /// Revert axis ranges.
        /// </summary>
        [Description("Revert axis ranges.")]
        RevertAxisRanges,

        /// <summary>
        /// Zoom to previous level.
        /// </summary>
        [Description("Zoom to previous level.")]
        PopFromZoomStack
    }


    /// <summary>
    /// Round grid mark location in relation to circle.
    /// </summary>
    [Description("Round grid mark location in relation to circle.")]
    public enum RoundGridTickmarkLocation
    {
        /// <summary>
        /// Tick mark is outside circle
        /// </summary>
        [Description("Tick mark is outside circle")]
        Outside,

        /// <summary>
        /// Tick mark is inside circle
        /// </summary>
        [Description("Tick mark is inside circle")]
        Inside
    }


    /// <summary>
    /// Sample data line series sample storage format.
    /// </summary>
    [Description("Sample data line series sample storage format.")]
    public enum SampleFormat
    {
        /// <summary>
        /// Single floating point number. Use this to save memory.
        /// </summary>
        [Description("Single floating point number. Use this to save memory.")]
        SingleFloat,

        /// <summary>
        /// Double floating point number. Use this for better accuracy.
        /// </summary>
        [Description("Double floating point number. Use this for better accuracy.")]
        DoubleFloat
    }


    /// <summary>
    /// Scale multiple flags.
    /// </summary>
    [Description("Scale multiple flags.")]
    public enum ScaleMultipleFlags
    {
        /// <summary>
        /// Allow values that are 2-based, like 2, 0.2, 0.02...
        /// </summary>
        [Description("Allow values that are 2-based, like 2, 0.2, 0.02...")]
        Allow2 = 1,

        /// <summary>
        /// Allow values that are 5-based, like 5, 0.5, 0.05...
        /// </summary>
        [Description("Allow values that are 5-based, like 5, 0.5, 0.05...")]
        Allow5 = 2
    }


    /// <summary>
    /// Axis scale type.
    /// </summary>
    [Description("Axis scale type.")]
    public enum ScaleType
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [Description("Linear scale.")]
        Linear,

        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [Description("Logarithmic scale.")]
        Logarithmic
    }


    /// <summary>
    /// Scroll bar scrolling type.
    /// </summary>
    [Description("Scroll bar scrolling type.")]
    public enum ScrollBarScrollType
    {
        /// <summary>
        /// Small decrement.
        /// </summary>
        [Description("Small decrement.")]
        SmallDecrement,

        /// <summary>
        /// Small increment.
        /// </summary>
        [Description("Small increment.")]
        SmallIncrement,

        /// <summary>
        /// Large decrement.
        /// </summary>
        [Description("Large decrement.")]
        LargeDecrement,

        /// <summary>
        /// Large increment.
        /// </summary>
        [Description("Large increment.")]
        LargeIncrement,

        /// <summary>
        /// Scroll box is dragged.
        /// </summary>
        [Description("Scroll box is dragged.")]
        ScrollDrag,

        /// <summary>
        /// Device wheel has been scrolled down.
        /// </summary>
        [Description("Device wheel has been scrolled down.")]
        WheelDecrement,

        /// <summary>
        /// Device wheel has been scrolled up.
        /// </summary>
        [Description("Device wheel has been scrolled up.")]
        WheelIncrement
    }


    /// <summary>
    /// Scroll bar button style.
    /// </summary>
    [Description("Scroll bar button style.")]
    public enum ScrollButtonStyle
    {
        /// <summary>
        /// Rectangular shape.
        /// </summary>
        [Description("Rectangular shape.")]
        Rectangle,

        /// <summary>
        /// Oval shape.
        /// </summary>
        [Description("Oval shape.")]
        Oval
    }


    /// <summary>
    /// CSV file export separator.
    /// </summary>
    [Description("CSV file export separator.")]
    public enum SeparatorCSV
    {
        /// <summary>
        /// Use comma as value separator, and point as decimal separator.
        /// </summary>
        [Description("Use comma as value separator, and point as decimal separator.")]
        Comma,

        /// <summary>
        /// Use semicolon as value separator, and comma as decimal separator.
        /// </summary>
        [Description("Use semicolon as value separator, and comma as decimal separator.")]
        Semicolon,

        /// <summary>
        /// Decimal separator is detected from system settings. If it's comma, a semicolon
        /// is used as value separator. Else a comma is used as value separator.
        /// </summary>
        [Description("Decimal separator is detected from system settings. If it's comma, a semicolon is used as value separator. Else a comma is used as value separator.")]
        Auto
    }


    /// <summary>
    /// Series event marker horizontal position.
    /// </summary>
    [Description("Series event marker horizontal position.")]
    public enum SeriesEventMarkerHorizontalPosition
    {
        /// <summary>
        /// Snap to nearest data point.
        /// </summary>
        [Description("Snap to nearest data point.")]
        SnapToPoints,

        /// <summary>
        /// Position at given X value (series value, not coordinate).
        /// </summary>
        [Description("Position at given X value (series value, not coordinate).")]
        AtXValue
    }


    /// <summary>
    /// Series event marker vertical position.
    /// </summary>
    [Description("Series event marker vertical position.")]
    public enum SeriesEventMarkerVerticalPosition
    {
        /// <summary>
        /// Track the series. The Y value is solved from X value.
        /// </summary>
        [Description("Track the series. The Y value is solved from X value.")]
        TrackSeries,

        /// <summary>
        /// Position at given Y value (series value, not coordinate).
        /// </summary>
        [Description("Position at given Y value (series value, not coordinate).")]
        AtYValue,

        /// <summary>
        /// Position at zero level.
        /// </summary>
        [Description("Position at zero level.")]
        ZeroLevel,

        /// <summary>
        /// Position at Y-axis top.
        /// </summary>
        [Description("Position at Y-axis top.")]
        YAxisTop,

        /// <summary>
        /// Position at Y-axis center.
        /// </summary>
        [Description("Position at Y-axis center.")]
        YAxisCenter,

        /// <summary>
        /// Position at Y-axis bottom.
        /// </summary>
        [Description("Position at Y-axis bottom.")]
        YAxisBottom
    }
}
