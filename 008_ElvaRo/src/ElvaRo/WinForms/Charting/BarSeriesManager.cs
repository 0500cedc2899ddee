/*
 * Keeps per-bar render data in four parallel lists: the rectangle, the original position, the fill
 * and the source data index. AddData appends one entry to every list, so index i refers to the
 * same bar in all four. ClearData empties the lists and disposes the fills, which the manager
 * owns. Dispose does the same and then drops the lists. The rectangle list is rebuilt empty after
 * deserialization.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace ElvaRo.WinForms.Charting
{
  #region class BarSeriesManager.
  internal class BarSeriesManager : IDisposable
  {
    #region Data.
    BarSeries m_owner;
    // Rectangles are not serialized.
    [NonSerialized()]
    internal List<RectangleRD> m_rectangles = new List<RectangleRD>();
    internal List<double> m_orgPositions = new List<double>();
    internal List<Fill> m_colors = new List<Fill>();
    internal List<int> m_originalDataIndices = new List<int>();
    #endregion

    /// <summary>
    /// The rectangle list is marked NonSerialized, so it comes back null after deserialization;
    /// recreating it here lets AddData and ClearData run without a null check.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized()]
    private void FixNonSerializedObjects(System.Runtime.Serialization.StreamingContext context)
    {
      m_rectangles = new List<RectangleRD>();
    }

    public BarSeriesManager(BarSeries owner)
    {
      m_owner = owner;
      m_rectangles = new List<RectangleRD>();
      m_orgPositions = new List<double>();
      m_colors = new List<Fill>();
      m_originalDataIndices = new List<int>();
    }



    #region Dispose.
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// When called explicitly, the fills are disposed and every list is cleared. All four lists are
    /// then set to null in either case, so ClearData and AddData must not be called after Dispose
    /// because they use the lists without checks.
    /// </summary>
    private void Dispose(bool explicitDisposing)
    {
      if (explicitDisposing)
      {
        // Release managed resources.
        if (m_colors != null)
          m_colors.DisposeAllAndClear();
        if (m_orgPositions != null)
          m_orgPositions.Clear();
        if (m_originalDataIndices != null)
          m_originalDataIndices.Clear();
        if (m_rectangles != null)
          m_rectangles.Clear();
      }
      // Release unmanaged resources.
      m_colors = null;
      m_orgPositions = null;
      m_originalDataIndices = null;
      m_rectangles = null;
    }
    #endregion

    #region ClearData.
    public void ClearData()
    {
      m_rectangles.Clear();
      m_orgPositions.Clear();
      // Fills are owned here, so each is disposed before the list is cleared; the other lists hold
      // values or plain data and are only cleared.
      foreach (Fill tmpFill in m_colors)
      {
        tmpFill.Dispose();
      }
      m_colors.Clear();
      m_originalDataIndices.Clear();
    }
    #endregion

    #region AddData.
    /// <summary>
    /// Returns the bar count after the add, one more than the new bar's index: the first call
    /// returns 1 and the third returns 3.
    /// </summary>
    public int AddData(RectangleRD stockRectangle, double orgPosition, Fill colorFill, int originalDataIndex)
    {
      m_rectangles.Add(stockRectangle);
      m_orgPositions.Add(orgPosition);
      m_colors.Add(colorFill);
      m_originalDataIndices.Add(originalDataIndex);

      return m_rectangles.Count;
    }
    #endregion
  }
  #endregion
}
