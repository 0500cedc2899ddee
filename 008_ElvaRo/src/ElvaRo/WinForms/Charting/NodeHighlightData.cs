/*
 * Holds the render data for a highlighted chart node: title and axis texts, their render objects
 * and rectangles, a colour, and outline and fill point arrays. The 3D subclass adds a Z text, a
 * line object and PointFloat3D arrays that hide the 2D arrays of the same names. The point and
 * mesh subclasses add only a position. Dispose disposes the owned render objects and nulls them.
 * Each override releases its own objects first and then calls the base.
 */
using System;
using ElvaRo.RenderingDefinitions;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  #region class NodeHighlightData.
  /// <summary>
  /// Render data of a highlighted chart node.
  /// </summary>
  internal class NodeHighlightData
  {
    internal ChartNode m_node;
    internal string m_title;
    internal string m_textX;
    internal string m_textY;
    internal RenderObject m_titleObject;
    internal RenderObject m_textXObject;
    internal RenderObject m_textYObject;
    internal RenderObject m_frameObject;
    internal RD.RectangleRD m_titleRect;
    internal RD.RectangleRD m_textRect;
    internal RD.ColorRD m_color;
    internal RD.PointFloat[] m_outlinePoints;
    internal RD.PointFloat[] m_fillPoints;
    internal RD.PointFloat[] m_markerOutlinePoints;
    internal RD.PointFloat[] m_markerFillPoints;

    public NodeHighlightData()
    {
      m_node = null;
      m_title = "";
      m_textX = "";
      m_textY = "";
      m_titleObject = null;
      m_textXObject = null;
      m_textYObject = null;
      m_frameObject = null;
      m_titleRect = default(RD.RectangleRD);
      m_textRect = default(RD.RectangleRD);
      m_color = RD.ColorRD.White;
      // Outline and fill arrays hold 12 points and marker arrays hold 8. The base constructor runs
      // before a subclass constructor, so these 2D arrays exist in every subclass too.
      m_outlinePoints = new RD.PointFloat[12];
      m_fillPoints = new RD.PointFloat[12];
      m_markerOutlinePoints = new RD.PointFloat[8];
      m_markerFillPoints = new RD.PointFloat[8];
    }

    /// <summary>
    /// Calls the virtual Dispose(true), so a subclass override releases its own render objects
    /// before the base ones.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
      Dispose(true);
    }

    protected virtual void Dispose(bool explicitDisposing)
    {
      if (explicitDisposing)
      {
        if (m_titleObject != null)
          m_titleObject.Dispose();
        if (m_textXObject != null)
          m_textXObject.Dispose();
        if (m_textYObject != null)
          m_textYObject.Dispose();
        if (m_frameObject != null)
          m_frameObject.Dispose();
      }
      m_titleObject = null;
      m_textXObject = null;
      m_textYObject = null;
      m_frameObject = null;
    }
  }
  #endregion

  #region class NodeHighlightData3D.
  internal class NodeHighlightData3D : NodeHighlightData
  {
    internal PointDouble3D m_position;
    internal string m_textZ;
    internal RenderObject m_textZObject;
    internal RenderObject m_lineObject;
    internal RD.RectangleRD m_textZRect;
    /// <summary>
    /// These fields hide the base arrays with `new`. Code that holds a base-typed reference reads
    /// the 2D arrays, and code that holds a 3D reference reads these. The constructor sets only the
    /// marker arrays and line end points, so the outline, fill and line point arrays start null and
    /// must be assigned before use.
    /// </summary>
    internal new RD.PointFloat3D[] m_outlinePoints;
    internal new RD.PointFloat3D[] m_markerOutlinePoints;
    internal new RD.PointFloat3D[] m_fillPoints;
    internal new RD.PointFloat3D[] m_markerFillPoints;
    internal RD.PointFloat3D[] m_linePoints;
    internal RD.PointFloat3D[] m_lineEndPoints;

    public NodeHighlightData3D()
    {
      m_textZ = "";
      m_textZObject = null;
      m_lineObject = null;
      m_textZRect = default(RD.RectangleRD);
      m_markerOutlinePoints = new RD.PointFloat3D[3];
      m_markerFillPoints = new RD.PointFloat3D[3];
      m_lineEndPoints = new RD.PointFloat3D[3];
    }

    /// <summary>
    /// Disposes and nulls the Z text and line objects, then lets the base release the title, axis
    /// text and frame objects.
    /// </summary>
    protected override void Dispose(bool explicitDisposing)
    {
      if (explicitDisposing)
      {
        if (m_textZObject != null)
          m_textZObject.Dispose();
        if (m_lineObject != null)
          m_lineObject.Dispose();
      }
      m_textZObject = null;
      m_lineObject = null;
      base.Dispose(explicitDisposing);
    }
  }
  #endregion

  #region class NodeHighlightDataPoint3D.
  internal class NodeHighlightDataPoint3D : NodeHighlightData
  {
    internal PointDouble3D m_position;

    public NodeHighlightDataPoint3D()
    {
    }

    /// <summary>
    /// Has no render objects of its own, so it passes straight to the base.
    /// </summary>
    protected override void Dispose(bool explicitDisposing)
    {
      base.Dispose(explicitDisposing);
    }
  }
  #endregion

  #region class NodeHighlightDataMesh3D.
  internal class NodeHighlightDataMesh3D : NodeHighlightData
  {
    internal PointDouble3D m_position;

    public NodeHighlightDataMesh3D()
    {
    }

    protected override void Dispose(bool explicitDisposing)
    {
      base.Dispose(explicitDisposing);
    }
  }
  #endregion
}
