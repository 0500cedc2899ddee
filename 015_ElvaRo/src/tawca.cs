using System;
using System.Diagnostics;

/// <summary>
/// Abstract graphics resource holding two position values, an engine reference and an optional tag.
/// It offers virtual hooks that do nothing by default for subclasses to override. The engine set
/// through rbiip is released in Dispose.
/// </summary>
internal abstract class tawca : tawbi
{

    #region Trace
    public System.Diagnostics.StackTrace rbiih;

    public System.Diagnostics.StackTrace rbiii;
    #endregion

    public int rbiil;

    public int rbiim;

    #region Fields

    public int[] rbiin;

    internal ElvaRo.RenderingEngine.IRenderingEngine rbejw;

    [NonSerialized]
    protected System.Object rbiio;
    #endregion

    #region Implementation of IRenderingEngine

    #region Properties 

    #region ViewArea
    /// <summary>
    /// Read-only view of rbiil; rbreq sets it back to zero.
    /// </summary>
    public int rbgfl
    {
        get
        {
            return rbiil;
        }
    }
    #endregion
    #region ScrollReferenceCoord
    public int rbgfm
    {
        get
        {
            return rbiim;
        }
    }
    #endregion

    #endregion

    #region Methods

    #region Operator
    /// <summary>
    /// Subclasses return a tawca instance; the base class puts no rule on whether it is new.
    /// </summary>
    public abstract tawca rbrem();
    #endregion

    #region Save
    public virtual void rbreo(System.IO.Stream stream)
    {
    }
    #endregion



    #region SVG
    public virtual void rbrfv(string text, int value)
    {
    }

    #endregion

    #region Clear
    /// <summary>
    /// Resets both position values; overrides should call the base to keep that reset.
    /// </summary>
    public virtual void rbreq()
    {
        rbiil = 0;
        rbiim = 0;
    }
    #endregion


    #region Effects
    public virtual object rbren()
    {
        return null;
    }

    public virtual void rbrep()
    {
    }

    #endregion


    #endregion

    #region IGraphicsResource Members

    internal void rbiip(ElvaRo.RenderingEngine.IRenderingEngine engine)
    {
        rbejw = engine;
    }

    #endregion


    #region Resources allocation for multithreading

    /// <summary>
    /// Both factors start at 1.
    /// </summary>
    public float rbiij = 1;

    public float rbiik = 1;


    public tawca()
    {
    }

    public tawca(System.Object tag)
    {
        this.rbiio = tag;
    }
    #endregion


    #region UnmanagedDispose

    /// <summary>
    /// The engine call runs only when disposing and an engine was set; the references are cleared
    /// in both paths before the base class runs its own disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        {
            if (disposing)
            {
                if (rbejw != null) rbejw.rbhtj(rbhzb);
            }
            rbejw = null;
            rbiio = null;
        }
        base.Dispose(disposing);

    }
    #endregion

    #endregion
}
