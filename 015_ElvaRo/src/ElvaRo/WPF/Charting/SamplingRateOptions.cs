/*
 * Holds the settings for sampling-rate management: an on/off flag, a manual rate, a target frame
 * rate, a min/max rate range and an inertness value. Each setter stores its value and raises
 * OnPropertyChanged. The RangeInt child is tied to this node's lifetime: it is reparented here
 * when assigned or when this node moves, and it is disposed along with this node.
 */
using System;
using System.ComponentModel;

#nullable disable
namespace ElvaRo.WPF.Charting
{
  [Serializable]
  [Description("Sampling Rate Manager Options.")]
  public class SamplingRateOptions : ChartNode
  {
    internal bool m_enabled;
    internal int m_manualSamplingRate;
    internal int m_inerthness;
    internal int m_targetFPS;
    /// <summary>
    /// The range is the only child node held here, so it is the only one reparented and disposed by
    /// this class.
    /// </summary>
    internal RangeInt m_samplingRateRange;

    public SamplingRateOptions(IChartNode owner)
      : base(owner)
    {
      this.SetDefaults();
    }

    public SamplingRateOptions()
      : base((IChartNode) null)
    {
      this.SetDefaults();
    }

    /// <summary>
    /// Both constructors call this, so an instance with no owner starts from the same values as one
    /// with an owner, for example a range of 128 to 512.
    /// </summary>
    private void SetDefaults()
    {
      this.m_enabled = true;
      this.m_manualSamplingRate = 256;
      this.m_targetFPS = 25;
      this.m_samplingRateRange = new RangeInt(128, 512);
      this.m_inerthness = 200;
    }

    protected override void Dispose(bool disposing)
    {
      // The range is disposed only on an explicit dispose, but the reference is cleared in both
      // cases before the base class runs.
      if (disposing && this.m_samplingRateRange != null)
        this.m_samplingRateRange.Dispose();
      this.m_samplingRateRange = (RangeInt) null;
      base.Dispose(disposing);
    }

    internal override bool SetNewParent(IChartNodeInt owner)
    {
      bool changed = base.SetNewParent(owner);
      if (this.m_samplingRateRange != null)
        changed |= this.m_samplingRateRange.SetNewParent(this);
      return changed;
    }

    public override string ToString() => "";

    [Description("Enable sampling rate")]
    public bool Enabled
    {
      get => this.m_enabled;
      set
      {
        this.m_enabled = value;
        // Every setter sends the same notification with an empty name, so listeners cannot tell
        // from it which property changed.
        this.OnPropertyChanged(this, this, 0U, "");
      }
    }

    [Description("Enable sampling rate")]
    public int ManualSamplingRate
    {
      get => this.m_manualSamplingRate;
      set
      {
        this.m_manualSamplingRate = value;
        this.OnPropertyChanged(this, this, 0U, "");
      }
    }

    [Description("Target FPS the of Volume rendering visualisation.")]
    public int TargetFPS
    {
      get => this.m_targetFPS;
      set
      {
        this.m_targetFPS = value;
        this.OnPropertyChanged(this, this, 0U, "");
      }
    }

    [Description("Settings for minimal and maximal sampling rate of the volume model")]
    public RangeInt SamplingRateRange
    {
      get => this.m_samplingRateRange;
      set
      {
        this.m_samplingRateRange = value;
        // A null range is accepted, and only a non-null range is attached to this node.
        if (this.m_samplingRateRange != null)
          this.m_samplingRateRange.SetNewParent(this);
        this.OnPropertyChanged(this, this, 0U, "");
      }
    }

    [Description("Inertness rate for the sampling rate.")]
    public int Inerthness
    {
      get => this.m_inerthness;
      set
      {
        this.m_inerthness = value;
        this.OnPropertyChanged(this, this, 0U, "");
      }
    }
  }
}
