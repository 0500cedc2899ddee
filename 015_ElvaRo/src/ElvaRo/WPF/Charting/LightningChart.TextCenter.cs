using System;

namespace ElvaRo.WPF.Charting
{
  // CalcCenterPointOfBatchTextDrawItem, under the name its callers use (rbjol: axis, unit and series title placement).
  public sealed partial class LightningChart
  {
    internal ElvaRo.RenderingDefinitions.PointFloat rbjol(
      ElvaRo.RenderingDefinitions.BatchTextDrawItem btdi, MeasureTextHandler measureString)
    {      
      // The measured size is cached on the item; only an empty rectangle triggers a new measure.
      if (btdi.m_rectFTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
      {
        btdi.m_rectFTextMeasured =  measureString(btdi.m_strText, btdi.m_font);
      }

      ElvaRo.RenderingDefinitions.PointFloat p;
      // Without rotation, the centre is found by shifting the anchor half the text size; Near
      // means the anchor is on the far side of the centre, so it moves back.
      if (btdi.m_dAngle == 0)
      {
        p = new ElvaRo.RenderingDefinitions.PointFloat(btdi.m_pnLocation.X, btdi.m_pnLocation.Y);
        if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
          p.X -= btdi.m_rectFTextMeasured.Width / 2;
        else if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
          p.X += btdi.m_rectFTextMeasured.Width / 2;

        if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
          p.Y -= btdi.m_rectFTextMeasured.Height / 2;
        else if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
          p.Y += btdi.m_rectFTextMeasured.Height / 2;        

        return p;
      }
      else
      {
        float w = btdi.m_rectFTextMeasured.Width;
        float h = btdi.m_rectFTextMeasured.Height;

        // The angle is negated so that positive angles turn the way the screen's downward Y axis
        // expects.
        SharpDX.Matrix matRotation = SharpDX.Matrix.RotationZ(-(float)(Math.PI / 180.0 * btdi.m_dAngle));

        int c = 4; //Corners count in the box
        SharpDX.Vector2[] corners = new SharpDX.Vector2[c];
        corners[0].X = -w / 2;
        corners[0].Y = -h / 2;

        corners[1].X = w / 2;
        corners[1].Y = -h / 2;

        corners[2].X = w / 2;
        corners[2].Y = h / 2;

        corners[3].X = -w / 2;
        corners[3].Y = h / 2;

        // The rotated corners of the text box, centred on the origin, give the axis-aligned bounds
        // of the turned text.
        SharpDX.Vector2.TransformCoordinate(corners, ref matRotation, corners);

        float XMax = float.MinValue;
        float XMin = float.MaxValue;
        float YMax = float.MinValue;
        float YMin = float.MaxValue;
        for (int i = 0; i < c; i++)
        {
          if (corners[i].X > XMax)
            XMax = corners[i].X;
          if (corners[i].X < XMin)
            XMin = corners[i].X;
          if (corners[i].Y > YMax)
            YMax = corners[i].Y;
          if (corners[i].Y < YMin)
            YMin = corners[i].Y;
        }

        float x = 0, y = 0;
        // Near alignment puts the box's largest X at the anchor, so the centre lies -XMax from it;
        // Centre leaves the offset at 0.
        if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
          x = -XMax;
        else if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
          x = -XMin;


        if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
          y = -YMax;
        else if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
          y = -YMin;

        return new ElvaRo.RenderingDefinitions.PointFloat(btdi.m_pnLocation.X + x, btdi.m_pnLocation.Y + y);
      }
    }
  }
}
