using ElvaRo.RenderingEngine;
using System;
using System.Diagnostics;
using System.IO;

internal abstract class RenderingResource : gtanq
{
    public StackTrace StackTraceAtCreation;
    public StackTrace StackTraceAtUpload;
    public int UploadCount; // How many times the item has been uploaded
    public int LengthOfLastUpload;  // Length of the last block that was uploaded
    public int[] iaUploadID;

    internal IRenderingEngine OwnerEngine;

    [NonSerialized]
    internal object SourceObject;

    public abstract RenderingResource CreateCopy();

    /// <summary>
    /// Count of uploads.
    /// </summary>
    public int UploadCount_
    {
        get
        {
            return UploadCount;
        }
    }

    /// <summary>
    /// Length of last uploaded block.
    /// </summary>
    public int LengthOfLastUpload_
    {
        get
        {
            return LengthOfLastUpload;
        }
    }

    public float GetScaleX = 1.0f;
    public float GetScaleY = 1.0f;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public RenderingResource() {}

    /// <summary>
    /// Constructor to store objects reference.
    /// </summary>
    /// <param name="_obj"></param>
    public RenderingResource(object _obj)
    {
        SourceObject = _obj;
    }

    /// <summary>
    /// Returns the object source.
    /// </summary>
    /// <returns></returns>
    public virtual object GetSource()
    {
        return null;
    }

    public virtual void Refresh() { }

    /// <summary>
    /// Sets the rendering engine to which this object belongs.
    /// </summary>
    /// <param name="engine"></param>
    internal void SetEngine(IRenderingEngine engine)
    {
        OwnerEngine = engine;
    }

    /// <summary>
    /// The engine releases krved only during explicit disposal. The references are cleared in both
    /// cases so the object holds nothing after disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && OwnerEngine != null)
        {
            OwnerEngine.xwzco(krved);
        }
        OwnerEngine = null;
        SourceObject = null;
        base.Dispose(disposing);
    }

    public virtual void InitialImagesFromFiles(string iconURI, int scaleOnDPIChange) {}

    public virtual void WriteToStream(Stream stream)
    {
    }

    public virtual void ResetUploadStatistics()
    {
        // Clears both upload counters; the upload ID array and the stack traces are kept.
        UploadCount = LengthOfLastUpload = 0;
    }
}
