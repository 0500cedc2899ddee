/*
 * Abstract image base holding pixel size, scale factors, pixel data and the rendering engine it is
 * tied to. Its virtual hooks do nothing by default.
 */
using System;
using System.Diagnostics;
using System.IO;
using ElvaRo.RenderingEngine;

internal abstract class EngineImageBase : jjksf
{
    public StackTrace CreationStackTrace;

    public StackTrace DisposalStackTrace;

    public float ScaleX = 1f;

    public float ScaleY = 1f;

    public int PixelWidth;

    public int PixelHeight;

    public int[] PixelData;

    internal IRenderingEngine RenderingEngine;

    [NonSerialized]
    protected object Source;

    public int Width => PixelWidth;

    public int Height => PixelHeight;

    public EngineImageBase()
    {
    }

    public EngineImageBase(object source)
    {
        Source = source;
    }

    public abstract EngineImageBase Clone();

    public virtual object GetNativeObject()
    {
        return null;
    }

    public virtual void Refresh()
    {
    }

    internal void SetRenderingEngine(IRenderingEngine engine)
    {
        RenderingEngine = engine;
    }

    protected override void Dispose(bool disposing)
    {
        // The engine receives the inherited mttqh value only on explicit disposal with an engine
        // set. The engine and Source references are cleared in both cases.
        if (disposing && RenderingEngine != null)
        {
            RenderingEngine.mttkn(base.mttqh);
        }

        RenderingEngine = null;
        Source = null;
        base.Dispose(disposing);
    }

    public virtual void SaveToFile(string fileName, int format)
    {
    }

    public virtual void SaveToStream(Stream stream)
    {
    }

    /// <summary>
    /// Width and Height read these fields, so both report 0 afterwards.
    /// </summary>
    public virtual void ResetSize()
    {
        PixelWidth = 0;
        PixelHeight = 0;
    }
}
