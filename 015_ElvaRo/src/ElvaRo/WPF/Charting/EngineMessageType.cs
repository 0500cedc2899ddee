using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{ 

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting one shifts every
    /// later value; add new members at the end.
    /// </summary>
    [Description("Detailed information about the error messages type.")]
    public enum EngineMessageType
    {
        /// <summary>
        /// Unknown is 0, the value an EngineWarning's MessageType holds when never set.
        /// </summary>
        [Description("Unknown message type.")]
        Unknown,

        [Description("Render device is not available anymore.")]
        RenderDeviceIsLost,

        [Description("Rendering caused invalid call exception.")]
        RenderInvalidCall,

        [Description("The renderer created a drawing surface whose size does not match the parent control's client size.")]
        RenderDeviceSurfaceHasWrongSize,

        [Description("Unable to create texture")]
        TextureCreateError,

        [Description("Fast vertices data is tried to be used, but current graphics adapter does not support them.")]
        FastVertexFormatIsNotSupported,

        [Description("Rendering performance warning.")]
        PerformanceWarning,

        /// <summary>
        /// FrontBufferAvailable and FrontBufferNotAvailable form a pair reporting that presentation
        /// can resume or must stop.
        /// </summary>
        [Description("Fast WPF presentation element has retrieved the front buffer, and normal presentation of the LC can continue.")]
        FrontBufferAvailable,

        [Description("Fast WPF presentation element has lost the front buffer, and LC cannot be presented using it.")]
        FrontBufferNotAvailable,

        [Description("SharpDX Buffer Creation Error.")]
        SharpDXBufferCreationError,
        
        [Description("Some of the requirements are not met. Details might present more information.")]
        RequirementsNotMet,

        [Description("Problem on handling resources on rendering engine.")]
        ResourceHandlingError,

        [Description("Presentation of image has encountered a timeout problem.")]
        ImagePresentationTimeout,

        [Description("Use of the detected GPU has been blacklisted for the given purpose.")]
        RenderingDeviceBlacklisted,

        [Description("Render device create failed.")]
        RenderDeviceCreateFailed,

        [Description("Information about available multisampling quality levels.")]
        MultisamplingQualityLevels,

        /// <summary>
        /// The member name is spelled as shown; renaming it breaks every caller that uses it.
        /// </summary>
        [Description("Initializing engine without any reported adapters in the system.")]
        IntializingEngineWithoutAdapters,

        [Description("Shader loading failed.")]
        ShaderLoadingFailed,

        [Description("Unable to allocate memory for operation.")]
        MemoryAllocationError,

        [Description("Invalid property value has been set.")]
        InvalidPropertySetting,

        [Description("Invalid save file format. E.g. one can only save XY graph as vector.")]
        InvalidSaveFileFormat,

        [Description("Failed to init D3D image.")]
        D3DImageInitFailed,
        
        [Description("Failed to shutdown worker thread.")]
        WorkerThreadShutdownFailure,

        [Description("Error originated from SharpDX.")]
        SharpDXError,

        [Description("Error with concurrency control.")]
        LockError
    }
}
