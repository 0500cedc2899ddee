/*
 * Groups two parallel sets of statistics-tool settings, primary and secondary, each with a list of
 * tcxab items, an option object, an enabled flag and an offset. The constructor calls InitLists,
 * so lists and options exist from the start. Clone builds a new instance and fills it part by
 * part.
 */
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;
using tcxab = global::Lcal;

namespace ElvaRo.WinForms.Charting.Internal
{
  internal class StatisticsToolOptions
  {
    public System.Collections.Generic.List<tcxab> PrimaryTools;
    public System.Collections.Generic.List<tcxab> SecondaryTools;
    public StatisticsToolOption PrimaryOption;
    public StatisticsToolOption SecondaryOption;
    public bool PrimaryEnabled;
    public bool SecondaryEnabled;
    public float PrimaryOffset;
    public float SecondaryOffset;

    /// <summary>
    /// Replaces both lists and both options with new, empty or default ones and drops what they
    /// held before; the flags and offsets are left unchanged.
    /// </summary>
    public void InitLists()
    {
      PrimaryTools = new System.Collections.Generic.List<tcxab>();
      SecondaryTools = new System.Collections.Generic.List<tcxab>();
      PrimaryOption = new StatisticsToolOption();
      SecondaryOption = new StatisticsToolOption();
    }

    public StatisticsToolOptions()
    {
      InitLists();
    }

    internal StatisticsToolOptions Clone()
    {
      // The new instance already has empty lists from its constructor, so the loops below only
      // append to them.
      StatisticsToolOptions results = new StatisticsToolOptions();

      // A PrimaryTools or SecondaryTools field set to null after construction makes this foreach
      // throw.
      foreach (tcxab origTool in PrimaryTools)
      {
        results.PrimaryTools.Add(origTool.Clone());
      }

      foreach (tcxab origTool in SecondaryTools)
      {
        results.SecondaryTools.Add(origTool.Clone());
      }

      results.PrimaryOption = PrimaryOption.Clone();
      results.SecondaryOption = SecondaryOption.Clone();
      results.PrimaryEnabled = PrimaryEnabled;
      results.SecondaryEnabled = SecondaryEnabled;
      results.PrimaryOffset = PrimaryOffset;
      results.SecondaryOffset = SecondaryOffset;

      return results;
    }
  }
}
