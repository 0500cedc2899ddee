namespace ElvaRo.WPF.ChartingMVVM
{
    using System;

    /// <summary>
    /// Points movement dimension flags.
    /// </summary>
    [Flags]
    [System.ComponentModel.Description("Flags specifying point movement dimension.")]
    public enum MovementDimension
    {
        /// <summary>
        /// Movement on X dimension.
        /// </summary>
        [System.ComponentModel.Description("Move on X dimension.")]
        X = 1,

        /// <summary>
        /// Movement on Y dimension.
        /// </summary>
        [System.ComponentModel.Description("Move on Y dimension.")]
        Y = 2,

        /// <summary>
        /// Movement on Z dimension.
        /// </summary>
        [System.ComponentModel.Description("Move on Z dimension.")]
        Z = 4
    }

    /// <summary>
    /// Describes highlight type.
    /// </summary>
    [System.ComponentModel.Description("User-over highlighting")]
    public enum Highlight
    {
        /// <summary>
        /// No highlight.
        /// </summary>
        [System.ComponentModel.Description("No highlight.")]
        None = 0,
        /// <summary>
        /// Highlight selected item with brighter color there is mouse cursor over.
        /// </summary>
        [System.ComponentModel.Description("Highlight with brighter color, and possibly thicker object.")]
        Simple = 1,
        /// <summary>
        /// Highlight selected item with blinking color there is mouse cursor over.
        /// </summary>
        [System.ComponentModel.Description("Highlight with blinking color, and possibly thicker object.")]
        Blink = 2
    }

    /// <summary>
    /// Reason/source for highlighting event. 
    /// </summary>
    [System.ComponentModel.Description("Reason/source for highlighting event. ")]
    public enum HighlightStateSource
    {
        /// <summary>
        /// Mouse over.
        /// </summary>
        Hover = 0,

        /// <summary>
        /// Highlighted by legend box.
        /// </summary>
        LegendBox = 1,

        /// <summary>
        /// Highlight set by user code.
        /// </summary>
        UserSet = 2
    }

    /// <summary>
    /// Order change action.
    /// </summary>
    [System.ComponentModel.Description("Order change action.")]
    public enum OrderChangeAction
    {
        /// <summary>
        /// Bring object to front.
        /// </summary>
        [System.ComponentModel.Description("Bring object to front.")]
        BringToFront = 0,
        /// <summary>
        /// Order in background.
        /// </summary>
        [System.ComponentModel.Description("Send to back.")]
        SendToBack = 1,
        /// <summary>
        /// Bring object one step backwards.
        /// </summary>
        [System.ComponentModel.Description("Move one step backwards.")]
        MoveBack = 2,
        /// <summary>
        /// Bring object one step forward.
        /// </summary>
        [System.ComponentModel.Description("Move one step forward.")]
        MoveFront = 3
    }

    /// <summary>
    /// Axis related segment type.
    /// </summary>
    public enum LimitYToSegment
    {
        /// <summary>
        /// No action.
        /// </summary>
        None = 0,
        /// <summary>
        /// Clip, nothing is drawn outside segment.
        /// </summary>
        Clip = 1,
        /// <summary>
        /// Clamp points to segment area.
        /// </summary>
        ClampToSegment = 2
    }

    /// <summary>
    /// Image type.
    /// </summary>
    [System.ComponentModel.Description("Image type.")]
    public enum ImageType
    {
        /// <summary>
        /// Raster image, composed from pixels, e.g. Windows bitmap.
        /// </summary>
        [System.ComponentModel.Description("Raster image, composed from pixels, e.g. Windows bitmap.")]
        Raster = 0,
        /// <summary>
        /// Vector image, elements composed from graphics instructions, e.g. Enhanced metafile.
        /// </summary>
        [System.ComponentModel.Description("Vector image, elements composed from graphics instructions, e.g. Enhanced metafile.")]
        Vector = 1
    }

    /// <summary>
    /// Line patterns.
    /// </summary>
    [System.ComponentModel.Description("Line patterns.")]
    public enum LinePattern
    {
        /// <summary>
        /// Solid line.
        /// </summary>
        [System.ComponentModel.Description("Solid line.")]
        Solid = -1,
        /// <summary>
        /// Dot line.
        /// </summary>
        [System.ComponentModel.Description("Dot line.")]
        Dot = 0x0F0F0F0F,
        /// <summary>
        /// Dash line.
        /// </summary>
        [System.ComponentModel.Description("Dash line.")]
        Dash = 0x0000FFFF,
        /// <summary>
        /// Dash-dot line.
        /// </summary>
        [System.ComponentModel.Description("Dash-dot line.")]
        DashDot = 0x03FFC030,
        /// <summary>
        /// Small dot line.
        /// </summary>
        [System.ComponentModel.Description("Small dot line.")]
        SmallDot = 0x55555555,
    }

    /// <summary>
    /// Legend label step showing mode.
    /// </summary>
    public enum LegendLabelShowMode
    {
        /// <summary>Label appear according to the step of the series amplitude value.</summary>
        [System.ComponentModel.Description("Depends on step values (linear).")]
        ValueDepended = 0,
        /// <summary>Label appear according to the logarithmic step of the series amplitude value.</summary>
        [System.ComponentModel.Description("Depends on logarithmical step values.")]
        ValueDependedLogarithmical = 1,
        /// <summary>Labels appear so that all are equally apportioned on a rank, so numerical value of a step and distance between labels can vary.</summary>
        [System.ComponentModel.Description("Steps are allocated equally.")]
        EquidistantAllocation = 2
    }

    /// <summary>
    /// Enhanced antialiasing options.
    /// </summary>
    [System.ComponentModel.Description("Enhanced anti-aliasing. Anti-aliasing is made in GPU shader.")]
    public enum EnhancedAntiAliasing
    {
        /// <summary>
        /// Enable enhanced antialiasing.
        /// </summary>
        [System.ComponentModel.Description("Use enhanced anti-aliasing.  ")]
        On = 0,
        /// <summary>
        /// Use only if antialiasing is not supported in hardware.
        /// </summary>
        [System.ComponentModel.Description("Use only if anti-aliasing is not supported in hardware.")]
        IfNotSupportedByHardware = 1,
        /// <summary>
        /// Disable.
        /// </summary>
        [System.ComponentModel.Description("Don't use enhanced anti-aliasing. Anti-aliasing in hardware is used, if it's supported and enabled in object's settings.")]
        Off = 2
    }

    /// <summary>
    /// Image layer rendering order.
    /// </summary>
    public enum ImageLayerRenderingOrder
    {
        /// <summary>
        /// Render behind axis grid.
        /// </summary>
        BeforeAxisGrid = 0,
        /// <summary>
        /// Render after axis grid, over the series.
        /// </summary>
        AfterAxisGrid = 1
    }

    /// <summary>
    /// Fill styles in image layer.
    /// </summary>
    [System.ComponentModel.Description("Fill layout.")]
    public enum FillLayout
    {
        /// <summary>
        /// Stretch image to cover draw area. Aspect ratio might change.
        /// </summary>
        [System.ComponentModel.Description("Stretch layout. Image is stretched to rectangle draw area.")]
        Stretch = 0,
        /// <summary>
        /// Tile image to cover draw area.
        /// </summary>
        [System.ComponentModel.Description("Tile. Use also tile count properties.")]
        Tile = 1
    }

    /// <summary>
    /// Fonts rendering quality.
    /// </summary>
    [System.ComponentModel.Description("Fonts rendering quality.")]
    public enum FontsRenderingQuality
    {
        /// <summary>
        /// No antialiasing when rendering fonts. Gives best performance.
        /// </summary>
        [System.ComponentModel.Description("No anti-aliasing, best performance.")]
        Low = 0,
        /// <summary>
        /// Anti-aliasing used.
        /// </summary>
        [System.ComponentModel.Description("Anti-aliased fonts.")]
        Mid = 1,
        /// <summary>
        /// Best anti-aliasing with given performance.
        /// </summary>
        [System.ComponentModel.Description("Best anti-aliasing, lowest performance.")]
        High = 2
    }

    /// <summary>
    /// GPU preference setting.
    /// </summary>
    [System.ComponentModel.Description("GPU preference. Is only applicable with D11 device.")]
    public enum GPUPreference
    {
        /// <summary>
        /// Uses system setting.
        /// </summary>
        [System.ComponentModel.Description("Use default GPU.")]
        SystemSetting = 0,
        /// <summary>
        /// Prefers high performance graphics, if there is more than one GPU in system.
        /// </summary>
        [System.ComponentModel.Description("Try to select high performance GPU.")]
        PreferHighPerformanceGraphics = 1,
        /// <summary>
        /// Prefers low power graphics, e.g. GPU at motherboard which should use less power, if there is more than one GPU in system.
        /// </summary>
        [System.ComponentModel.Description("Try to select GPU at CPU/Motherboard, which usually uses less power than separate GPU.")]
        PreferLowPowerGraphics = 2
    }

    /// <summary>
    /// Intensity series value optimization.
    /// </summary>
    [System.ComponentModel.Description("Intensity series performance optimization.")]
    public enum IntensitySeriesOptimization
    {
        /// <summary>
        /// Optimize for dynamic data: positions, colors, intensity values change frequently.
        /// </summary>
        [System.ComponentModel.Description("Optimize series to give better performance with data changing frequently (node positions, colors and intensity values).")]
        DynamicData = 0,
        /// <summary>
        /// Optimize for dynamic data (intensity values only):  positions, colors change frequently, intensity values do not change.
        /// </summary>
        [System.ComponentModel.Description("Optimize series to give better performance with data changing frequently (intensity values only).")]
        DynamicValuesData = 1,
        /// <summary>
        /// Optimize for static data: positions, colors, intensity values do not change frequently.
        /// </summary>
        [System.ComponentModel.Description("Optimize series to give better performance with data that is not changed frequently.")]
        StaticData = 2
    }

    /// <summary>
    /// Describes message type.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Detailed information about the type of the ChartMessage event")]
    public enum MessageType
    {
        /// <summary>
        /// Unknown error.  This error is not expected.
        /// </summary>
        [System.ComponentModel.Description("Unknown message type")]
        Unknown = 0,
        /// <summary>
        /// Unable to allocate memory for operation.
        /// </summary>
        [System.ComponentModel.Description("Unable to allocate memory for operation")]
        MemoryAllocationError = 1,
        /// <summary>
        /// Invalid property setting error.
        /// </summary>
        [System.ComponentModel.Description("Invalid property value has been set")]
        InvalidPropertySetting = 2,
        /// <summary>
        /// Series data X coordinate to Y coordinate resolver data has become invalid, because points have been added.
        /// </summary>
        [System.ComponentModel.Description("Series data X coordinate to Y coordinate resolver data has become invalid, because points have been added")]
        InvalidSeriesResolverDataWithSeriesEventMarker = 3,
        /// <summary>
        /// User attempted to apply tracking on a non trackable series, i.e. the series does not implement the ITrackable interface.
        /// </summary>
        [System.ComponentModel.Description("You are requesting a tracking operation on a series, that is not trackable (does not implement ITrackable)")]
        SeriesIsNotTrackable = 4,
        /// <summary>
        /// Samples use different format than you try to use.
        /// </summary>
        [System.ComponentModel.Description("Samples use different format than you try to use")]
        SampleFormatMismatch = 5,
        /// <summary>
        /// Data point type mismatch.
        /// </summary>
        [System.ComponentModel.Description("Data point type mismatch")]
        DataPointTypeMismatch = 6,
        /// <summary>
        /// Unlike its neighbours, this value has no summary text, so tooling that reads XML docs
        /// shows nothing for it and only the Description attribute explains it.
        /// </summary>
        [System.ComponentModel.Description("The selected feature can't be used with logarithmic axis")]
        InvalidLogAxisOperation = 7,
        /// <summary>
        /// Shader model 3 is not supported by the GPU. Some parts of the chart cannot be drawn as intended.
        /// </summary>
        [System.ComponentModel.Description("Shader model 3 is not supported by the GPU. Some parts of the chart cannot be drawn as intended")]
        ShaderModel3NotSupported = 8,
        /// <summary>
        /// Render device create failed.
        /// </summary>
        [System.ComponentModel.Description("Render device create failed.")]
        RenderDeviceCreateFailed = 9,
        /// <summary>
        /// Failed to save to file.
        /// </summary>
        [System.ComponentModel.Description("Saving to file failed.")]
        SaveToFileFailed = 10,
        /// <summary>
        /// Cancelled svg rendering.
        /// </summary>
        [System.ComponentModel.Description("Canceled svg rendering.")]
        CancelSVGRendering = 11,
        /// <summary>
        /// EndUpdate is called more often than BeginUpdate.
        /// </summary>
        [System.ComponentModel.Description("EndUpdate() is called more often than BeginUpdate().")]
        BeginUpdateEndUpdateCallCountMismatch = 12,
        /// <summary>
        /// Copying to clipboard failed due to for example missing write-permission.
        /// </summary>
        [System.ComponentModel.Description("Copying to clipboard failed.")]
        CopyToClipboardFailed = 13,
        /// <summary>
        /// Invalid save file format.
        /// </summary>
        [System.ComponentModel.Description("Invalid save file format. E.g. one can't save 3D graph as vector.")]
        InvalidSaveFileFormat = 14,
        /// <summary>
        /// Failed to load external libaries.
        /// </summary>
        [System.ComponentModel.Description("Assembly not found.")]
        AssemblyNotFound = 15,
        /// <summary>
        /// Using non-bindable object collections while IsBindableDataUsed is true.
        /// </summary>
        [System.ComponentModel.Description("IsBindableDataUsed is 'true' but non-bindable data collection (e.g. PointLineSeries.Points) is modified instead of bindable data collection (e.g. PointLineSeries.PointsWpf).")]
        DataBindingCollectionMisuse = 16,
        /// <summary>
        /// Related item's owner axis index is not valid.
        /// </summary>
        [System.ComponentModel.Description("Axis index for axis related item is invalid.")]
        InvalidAxisIndexForSeries = 17,
        /// <summary>
        /// Reported when a Y-axis refers to a segment, or a segment index, that does not match the
        /// chart's segments; compare InvalidAxisIndexForSeries, which covers the owner axis index
        /// of an axis related item.
        /// </summary>
        [System.ComponentModel.Description("Segment or segment index for y-axis is invalid.")]
        InvalidSegmentForYAxis = 18,
        /// <summary>
        /// Reported when an item's owner view differs from the view that is drawing it;
        /// ParentSharingError covers the related case of one object being shared between parents.
        /// </summary>
        [System.ComponentModel.Description("Item view differs from drawing view.")]
        InvalidOwnerViewForItem = 19,
        /// <summary>
        /// The member name speaks of a general volume model error while the description only says
        /// the model is too big; callers should not assume size is the only cause.
        /// </summary>
        [System.ComponentModel.Description("Volume Model is too big.")]
        VolumeModelError = 20,
        /// <summary>
        /// Volume model loading failed.
        /// </summary>
        [System.ComponentModel.Description("Volume model is not found.")]
        VolumeModelNotFound = 21,
        /// <summary>
        /// The numeric values of this enum are part of its public contract and it is marked
        /// Serializable, so existing members must keep their numbers and new members should be
        /// appended after the highest value.
        /// </summary>
        [System.ComponentModel.Description("License error")]
        LicensingError = 22,
        /// <summary>
        /// Event delivering problem/error, or client side event handling code exception.
        /// </summary>
        [System.ComponentModel.Description("Problem delivering or calling client side event handlers.")]
        EventSystemError = 23,
        /// <summary>
        /// An error occurred when graphics object tried to draw the image.
        /// </summary>
        [System.ComponentModel.Description("Problem occurred when graphics object tried to draw the image.")]
        DrawingOfImageFailed = 24,
        /// <summary>
        /// A feature lacks implementation.
        /// </summary>
        [System.ComponentModel.Description("Missing implementation error.")]
        MissingImplementation = 25,
        /// <summary>
        /// Activity on a disposed object was detected.
        /// </summary>
        [System.ComponentModel.Description("Illegal action on a disposed object detected.")]
        DisposedObjectAction = 26,
        /// <summary>
        /// Object's parent and engine view differs.
        /// </summary>
        [System.ComponentModel.Description("Chart objects parent changed. This could indicate sharing chart's object between multiple parents which is not supported.")]
        ParentSharingError = 27,
        /// <summary>
        /// Requested camera orientation is problematic and might result in different result than expected. 
        /// </summary>
        [System.ComponentModel.Description("Requested camera orientation is problematic and might result in different result than expected. ")]
        ProblematicCameraOrientation = 28,
        /// <summary>
        /// Broader than ProblematicCameraOrientation: this covers failure to position the 3D camera
        /// or any other viewpoint or view area, not just a doubtful orientation.
        /// </summary>
        [System.ComponentModel.Description("Some problem appeared with positioning 3D camera or some other viewpoint / view area. ")]
        CameraPositioningFailed = 29,
        /// <summary>
        /// Engine has reinitialized, due to many reasons, e.g. display card queued drawing too slowly.
        /// </summary>
        [System.ComponentModel.Description("Something caused the rendering engine to reinitialize.")]
        EngineReinitialization = 30,
        /// <summary>
        /// Null reference has been catched.
        /// </summary>
        [System.ComponentModel.Description("Catched a null reference exception.")]
        NullReference = 31,
        /// <summary>
        /// Rendering device lost.  This error is not expected, but might occur, if user doesn't initialize rendering device with SetRenderingDevice before any drawing occurs.
        /// </summary>
        [System.ComponentModel.Description("Missing rendering device.")]
        MissingRenderDevice = 32,
        /// <summary>
        /// Shader loading failed, this indicates that most probably LCDataEngine.dll file is corrupted, missing, or isn't found. 
        /// </summary>
        [System.ComponentModel.Description("Shader loading failed.")]
        ShaderLoadingFailed = 33,
        /// <summary>
        /// Render device is not available anymore.  This error is not expected, but might occur, if user doesn't initialize rendering device with SetRenderingDevice before any drawing occurs.
        /// </summary>
        [System.ComponentModel.Description("Render device is not available anymore")]
        RenderDeviceIsLost = 34,
        /// <summary>
        /// Rendering caused invalid call exception.
        /// </summary>
        [System.ComponentModel.Description("Rendering caused invalid call exception")]
        RenderInvalidCall = 35,
        /// <summary>
        /// Unable to create texture.
        /// </summary>
        [System.ComponentModel.Description("Unable to create texture.")]
        TextureCreateError = 36,
        /// <summary>
        /// Members from here to RequirementsNotMet mirror EngineMessageType members of the same
        /// name, but their numbers differ between the two enums, so convert by name and never by
        /// casting the integer.
        /// </summary>
        [System.ComponentModel.Description("Rendering performance warning.")]
        PerformanceWarning = 37,
        /// <summary>
        /// Paired with FrontBufferNotAvailable; together they report the front buffer being lost
        /// and regained by the fast WPF presentation element.
        /// </summary>
        [System.ComponentModel.Description("Fast WPF presentation element has retrieved the front buffer, and normal presentation of the LC can continue.")]
        FrontBufferAvailable = 38,
        [System.ComponentModel.Description("Fast WPF presentation element has lost the front buffer, and LC cannot be presented using it.")]
        FrontBufferNotAvailable = 39,
        /// <summary>
        /// Buffer creation failure from the SharpDX library; EngineMessageType also has a broader
        /// SharpDXError for other SharpDX exceptions.
        /// </summary>
        [System.ComponentModel.Description("SharpDX Buffer Creation Error.")]
        SharpDXBufferCreationError = 40,
        /// <summary>
        /// Only the Details text tells which requirement was not met, so handlers should log it
        /// rather than the type alone.
        /// </summary>
        [System.ComponentModel.Description("Some of the requirements are not met. Details might present more information.")]
        RequirementsNotMet = 41,
        [System.ComponentModel.Description("Problem on handling resources on rendering engine.")]
        ResourceHandlingError = 42,
        [System.ComponentModel.Description("Presentation of image has encountered a timeout problem.")]
        ImagePresentationTimeout = 43,
        /// <summary>
        /// The GPU was detected but refused for the given purpose, which is a different case from
        /// RenderDeviceCreateFailed.
        /// </summary>
        [System.ComponentModel.Description("Use of the detected GPU has been blacklisted for the given purpose.")]
        RenderingDeviceBlacklisted = 44,
        /// <summary>
        /// A general code for messages forwarded from the rendering engine; the specific engine
        /// code travels as EngineMessageType, for example in EngineWarning.MessageType.
        /// </summary>
        [System.ComponentModel.Description("Engine warning message.")]
        EngineMessage = 45,
        [System.ComponentModel.Description("Load from a file operation failed.")]
        LoadingFromFileFailed = 46,
        /// <summary>
        /// Unlike the failure codes, this signals that the requested operation did not finish, not
        /// that a specific step failed.
        /// </summary>
        [System.ComponentModel.Description("Requested operation was not finished.")]
        CantCompleteOperation = 47,
        /// <summary>
        /// Same meaning as EngineMessageType.D3DImageInitFailed, but with value 48 here and 21
        /// there.
        /// </summary>
        [System.ComponentModel.Description("Problems initializing D3DImage.")]
        D3DImageInitFailed = 48
    }

    /// <summary>
    /// Describes more detailed information about the message.
    /// </summary>
    [System.ComponentModel.Description("Detailed information about the error messages type.")]
    public enum EngineMessageType
    {
        /// <summary>
        /// Its numbering is independent of MessageType: for example RenderDeviceIsLost is 1 here
        /// and 34 there, so never cast one enum to the other.
        /// </summary>
        [System.ComponentModel.Description("Unknown message type.")]
        Unknown = 0,
        [System.ComponentModel.Description("Render device is not available anymore.")]
        RenderDeviceIsLost = 1,
        [System.ComponentModel.Description("Rendering caused invalid call exception.")]
        RenderInvalidCall = 2,
        /// <summary>
        /// The renderer's drawing surface size does not match the parent control's client size.
        /// </summary>
        [System.ComponentModel.Description("The renderer created a drawing surface whose size does not match the parent control's client size.")]
        RenderDeviceSurfaceHasWrongSize = 3,
        [System.ComponentModel.Description("Unable to create texture")]
        TextureCreateError = 4,
        /// <summary>
        /// Fast vertices format is tried to be used, but current graphics adapter does not support them.
        /// </summary>
        [System.ComponentModel.Description("Fast vertices data is tried to be used, but current graphics adapter does not support them.")]
        FastVertexFormatIsNotSupported = 5,
        /// <summary>
        /// Same meaning as MessageType.PerformanceWarning, which has value 37.
        /// </summary>
        [System.ComponentModel.Description("Rendering performance warning.")]
        PerformanceWarning = 6,
        [System.ComponentModel.Description("Fast WPF presentation element has retrieved the front buffer, and normal presentation of the LC can continue.")]
        FrontBufferAvailable = 7,
        [System.ComponentModel.Description("Fast WPF presentation element has lost the front buffer, and LC cannot be presented using it.")]
        FrontBufferNotAvailable = 8,
        [System.ComponentModel.Description("SharpDX Buffer Creation Error.")]
        SharpDXBufferCreationError = 9,
        [System.ComponentModel.Description("Some of the requirements are not met. Details might present more information.")]
        RequirementsNotMet = 10,
        /// <summary>
        /// Tried to use resource, which is not available on rendering engine side.
        /// </summary>
        [System.ComponentModel.Description("Problem on handling resources on rendering engine.")]
        ResourceHandlingError = 11,
        /// <summary>
        /// Rendering of last image are was not completed in time.
        /// </summary>
        [System.ComponentModel.Description("Presentation of image has encountered a timeout problem.")]
        ImagePresentationTimeout = 12,
        /// <summary>
        /// Graphics card is in blacklist e.g. because of known bugs / drawing errors.
        /// </summary>
        [System.ComponentModel.Description("Use of the detected GPU has been blacklisted for the given purpose.")]
        RenderingDeviceBlacklisted = 13,
        /// <summary>
        /// Placed much later in this enum than in MessageType, where it is 9; the orders of the two
        /// enums do not match.
        /// </summary>
        [System.ComponentModel.Description("Render device create failed.")]
        RenderDeviceCreateFailed = 14,
        /// <summary>
        /// Unlike the other members this is informational, reporting the available multisampling
        /// quality levels rather than an error.
        /// </summary>
        [System.ComponentModel.Description("Information about available multisampling quality levels.")]
        MultisamplingQualityLevels = 15,
        /// <summary>
        /// Raised when the engine initializes while the system reports no graphics adapters at all.
        /// </summary>
        [System.ComponentModel.Description("Initializing engine without any reported adapters in the system.")]
        IntializingEngineWithoutAdapters = 16,
        [System.ComponentModel.Description("Shader loading failed.")]
        ShaderLoadingFailed = 17,
        /// <summary>
        /// Memory allocation failed.
        /// </summary>
        [System.ComponentModel.Description("Unable to allocate memory for operation.")]
        MemoryAllocationError = 18,
        /// <summary>
        /// Invalid property set.
        /// </summary>
        [System.ComponentModel.Description("Invalid property value has been set.")]
        InvalidPropertySetting = 19,
        /// <summary>
        /// The two enums describe this case differently: this description says only XY graphs can
        /// be saved as vector, while MessageType's says a 3D graph cannot be.
        /// </summary>
        [System.ComponentModel.Description("Invalid save file format. E.g. one can only save XY graph as vector.")]
        InvalidSaveFileFormat = 20,
        [System.ComponentModel.Description("Failed to init D3D image.")]
        D3DImageInitFailed = 21,
        /// <summary>
        /// Failed to stop/deinitialize worker thread.
        /// </summary>
        [System.ComponentModel.Description("Failed to shutdown worker thread.")]
        WorkerThreadShutdownFailure = 22,
        /// <summary>
        /// Exception occurred while trying to use SharpDX library.
        /// </summary>
        [System.ComponentModel.Description("Error originated from SharpDX.")]
        SharpDXError = 23,
        /// <summary>
        /// Internal error related to concurrency.
        /// </summary>
        [System.ComponentModel.Description("Error with concurrency control.")]
        LockError = 24,
        /// <summary>
        /// OK is the highest value here rather than 0; Unknown holds 0, so a default EngineWarning
        /// reads as Unknown, not OK.
        /// </summary>
        [System.ComponentModel.Description("All ok.")]
        OK = 25
    }

    /// <summary>
    /// Grid mode for a Smith chart, chosen either by spacing between lines or by the number of
    /// divisions.
    /// </summary>
    public enum GridTypeSmith
    {
        Distance = 0,
        DivCount = 1,
    }

    /// <summary>
    /// Controls when hints are shown: never, only at design time, or always.
    /// </summary>
    public enum HintsVisible
    {
        Never = 0,
        DesignTime = 1,
        Always = 2
    }

    /// <summary>
    /// The two modes can give different results for the same X, Y and Z rotation values, because
    /// the order of applying the rotations differs.
    /// </summary>
    public enum OrientationModes
    {
        /// <summary>
        /// Orientation is handled as mix of X, Y and Z rotations applied to Model in order of X, then Y and finally Z. This mode is compatible with LC version 6 and older.
        /// </summary>
        XYZ_Mixed = 0,
        /// <summary>
        /// Orientation is handled as Extrinsic, rotations applied to reference frame (model itself is not rotated during rotation operation) in order of Z, then X and finally Y.
        /// </summary>
        ZXY_Extrinsic = 1
    }

    /// <summary>
    /// Point location on wall.
    /// </summary>
    public enum WallPoint
    {
        /// <summary>
        /// First point.
        /// </summary>
        First = 0,
        /// <summary>
        /// Second point.
        /// </summary>
        Second = 1,
        /// <summary>
        /// Third point.
        /// </summary>
        Third = 2,
        /// <summary>
        /// Fourth point.
        /// </summary>
        Fourth = 3
    }

    /// <summary>
    /// Grid source axis for wall.
    /// </summary>
    [System.ComponentModel.Description("Grid source axis for wall.")]
    public enum GridAxis
    {
        /// <summary>
        /// No grid.
        /// </summary>
        [System.ComponentModel.Description("No grid.")]
        None = 0,
        /// <summary>
        /// Primary axis.
        /// </summary>
        [System.ComponentModel.Description("Primary axis.")]
        Primary = 1,
        /// <summary>
        /// Secondary axis.
        /// </summary>
        [System.ComponentModel.Description("Secondary axis.")]
        Secondary = 2
    }

    /// <summary>
    /// Source of rendered grid lines.
    /// </summary>
    [Flags]
    public enum GridLineSource
    {
        /// <summary>
        /// Custom items are rendered.
        /// </summary>
        [System.ComponentModel.Description("Custom items are rendered.")]
        Custom = 1,
        /// <summary>
        /// Normal items are rendered.
        /// </summary>
        [System.ComponentModel.Description("Normal items are rendered.")]
        Normal = 2,
        /// <summary>
        /// Both custom and normal items are rendered.
        /// </summary>
        [System.ComponentModel.Description("Rendering both custom and normal items.")]
        Both = 3
    }

    /// <summary>
    /// Grid visibility order.
    /// </summary>
    [System.ComponentModel.Description("Grid visibility order")]
    public enum GridVisibilityOrder
    {
        /// <summary>
        /// Grid lines behind series.
        /// </summary>
        [System.ComponentModel.Description("Grid lines behind series.")]
        BehindSeries = 0,
        /// <summary>
        /// Grid lines in front of series.
        /// </summary>
        [System.ComponentModel.Description("Grid lines in front of series.")]
        FrontOfSeries = 1
    }

    /// <summary>
    /// Line anti-aliasing.
    /// </summary>
    [System.ComponentModel.Description("Line anti-aliasing.")]
    public enum LineAntialias
    {
        /// <summary>
        /// No anti-aliasing.
        /// </summary>
        [System.ComponentModel.Description("No anti-aliasing.")]
        None = 0,
        /// <summary>
        /// Normal anti-aliasing, quality determined by chart's anti-alias level.
        /// </summary>
        [System.ComponentModel.Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
        Normal = 1
    }

    /// <summary>
    /// Logarithmic axis labels type.
    /// </summary>
    [System.ComponentModel.Description("Logarithmic axis labels type.")]
    public enum LogLabelsType
    {
        /// <summary>
        /// No special formatting.
        /// </summary>
        [System.ComponentModel.Description("No special formatting.")]
        Regular = 0,
        /// <summary>
        /// Exponential labels with base 10.
        /// </summary>
        [System.ComponentModel.Description("When LogBase is 10, shows the labels like 1.0E-3, 1.0E-2 1.0E-1, 1.0E0, 1.0E1, 1.0E2 etc. ")]
        Log10Exponential = 1,
        /// <summary>
        /// Labels as multiples of neper.
        /// </summary>
        [System.ComponentModel.Description("When LogBase is Math.E (neper), shows the labels like 1e, 2e, 3e...")]
        LogE_MultiplesOfNeper = 2
    }

    /// <summary>
    /// Palette type.
    /// </summary>
    [System.ComponentModel.Description("Palette type.")]
    public enum PaletteType
    {
        /// <summary>
        /// Uniform colored palette.
        /// </summary>
        [System.ComponentModel.Description("Uniform colored palette, clear steps.")]
        Uniform = 0,
        /// <summary>
        /// Gradient palette.
        /// </summary>
        [System.ComponentModel.Description("Gradient palette, smooth steps.")]
        Gradient = 1
    }

    /// <summary>
    /// Light type.
    /// </summary>
    [System.ComponentModel.Description("Light type.")]
    public enum LightType
    {
        /// <summary>
        /// Directional light with parallel beams.
        /// </summary>
        [System.ComponentModel.Description("Directional with parallel light beams.")]
        Directional = 0,
        /// <summary>
        /// Point of light.
        /// </summary>
        [System.ComponentModel.Description("Point of light, like sun.")]
        PointOfLight = 1
    }

    /// <summary>
    /// Predefined lighting schemes for 3D view.
    /// </summary>
    [System.ComponentModel.Description("Predefined cameras for 3D view.")]
    public enum LightingScheme
    {
        [System.ComponentModel.Description("Default lighting scheme, with one point of light and one directional light from camera direction.")]
        Default = 0,
        [System.ComponentModel.Description("Dark lighting scheme, with one point of light and one directional light from camera direction.")]
        DarkPointOfLightAndDirectionalFromCamera = 1,
        [System.ComponentModel.Description("One directional light from camera direction.")]
        DirectionalFromCamera = 2,
        [System.ComponentModel.Description("3 point of lights, red, green, blue.")]
        DiscoRGB = 3,
        [System.ComponentModel.Description("3 point of lights, cyan, magenta, yellow.")]
        DiscoCMY = 4
    }
}
