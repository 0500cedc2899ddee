/*
 * Applies one shared material and two grid-strip colors to the six walls of a 3D view, finds the
 * center point of a text item from its anchor, alignment and rotation, and lays out vertical bar
 * groups in pixels. The bar layout makes two passes over the same list of BarGroupData.
 * CalculateBarSeriesGroupWidthVertical sorts the list when grouping by location, sets the groups'
 * m_iCenterCoord and returns the group width. CalculateBarSeriesGroupDataVertical then reads those
 * centers and that width and appends a rectangle, value and data index per series to each series'
 * rendering data. Grouping mode, stacking mode, spacing and base-level handling all come from the
 * XY view's bar options.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using MathRD = ElvaRo.WPF.BindableCharting.MathRoutines;
using BarGroupData = ElvaRo.WPF.BindableCharting.SeriesXY.BarGroupData;

using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Annotations;

namespace ElvaRo.WPF.BindableCharting
{
  public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener , IChartNode, IChartNodeInt, IDisposable
    {
    /// <summary>
    /// Every wall's material gets the same ambient, diffuse, emissive and specular settings.
    /// gridStrip1 goes to the strip color of the first axis in the wall type's name (X on back,
    /// front, top and bottom, Y on left and right) and gridStrip2 to the second (Y, Z, Z).
    /// SetCurrentValue changes the effective value without replacing an existing binding on the
    /// property.
    /// </summary>
    internal void SetWallMaterials(View3D v, Color ambient, Color diffuse, Color emissive, Color specular, float specularPower, Color gridStrip1, Color gridStrip2)
    {
      v.m_wallBack.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty, gridStrip2.ToCurrentPlat());
      v.m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallFront.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty, gridStrip2.ToCurrentPlat());
      v.m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallLeft.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorYProperty, gridStrip1.ToCurrentPlat());

      v.m_wallRight.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorYProperty, gridStrip1.ToCurrentPlat());

      v.m_wallTop.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallBottom.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorXProperty, gridStrip1.ToCurrentPlat());
    }


    internal ElvaRo.RenderingDefinitions.PointFloat CalcCenterPointOfBatchTextDrawItem(
      ElvaRo.RenderingDefinitions.BatchTextDrawItem btdi, delegateMeasureString measureString)
    {      
      // Measuring happens only while no measured rectangle is set, and the result is written into
      // the item's m_rectFTextMeasured.
      if (btdi.m_rectFTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
      {
        btdi.m_rectFTextMeasured =  measureString(btdi.m_strText, btdi.m_font);
      }

      ElvaRo.RenderingDefinitions.PointFloat p;
      // Without rotation the offset is half the measured size: Near moves the coordinate back and
      // Far moves it forward, and any other alignment leaves it on the anchor. Example: anchor
      // (100, 50) and text 40 by 10, with horizontal Near and vertical Far, gives (80, 55).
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

        // The angle is in degrees and is converted to radians, and its sign is negated before
        // building the Z rotation.
        SharpDX.Matrix matRotation = SharpDX.Matrix.RotationZ(-(float)(Math.PI / 180.0 * btdi.m_dAngle));

        int c = 4; //Corners count in the box
        // The corners of a w by h box centered on the origin are rotated in place below and give
        // the extent of the rotated text around its own center.
        SharpDX.Vector2[] corners = new SharpDX.Vector2[c];
        corners[0].X = -w / 2;
        corners[0].Y = -h / 2;

        corners[1].X = w / 2;
        corners[1].Y = -h / 2;

        corners[2].X = w / 2;
        corners[2].Y = h / 2;

        corners[3].X = -w / 2;
        corners[3].Y = h / 2;

        SharpDX.Vector2.TransformCoordinate(corners, ref matRotation, corners);

        // These are the axis-aligned bounds of the rotated corners. The corner set is symmetric
        // about the origin, so XMin is -XMax, and at angle 0 XMax is w / 2, which matches the
        // unrotated branch.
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

        // Near shifts the anchor by -XMax and Far by -XMin, that is by half the rotated bounding
        // size. Example: 40 by 10 text at 90 degrees has X bounds of about -5..5 and Y bounds of
        // about -20..20, so Near and Near move the anchor by about (-5, -20).
        float x = 0, y = 0;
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


    /// <summary>
    /// Builds the pixel rectangles of the bars in the first iGroupCount groups. Y coordinates come
    /// from axisY.ValueToCoord inside the segment given by fSegmentTop and fSegmentHeight. X
    /// positions come from each group's m_iCenterCoord. The three appended lists stay
    /// index-aligned.
    /// </summary>
    private void CalculateBarSeriesGroupDataVertical(AxisX axisX, float fSegmentTop, float fSegmentHeight, AxisY axisY, int iGroupW, int iGroupCount, float fCoordYOfZero, List<BarGroupData> listGroups)
    {
      ElvaRo.RenderingDefinitions.RectangleRD r = new ElvaRo.RenderingDefinitions.RectangleRD();
      // Counts the groups already processed. Together with z, it makes the fit-width bar thickness
      // come from the first group and be reused for the later groups.
      int iGroupW2 = 0;
      int z = 0;      
      for (int j = 0; j < iGroupCount; j++)
      {
        BarGroupData gd = listGroups[j];
        int iS = gd.m_listBarSeries.Count;

        if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && iGroupW2 == 0)
        {
          // The group width minus the gaps between bars is split evenly using integer division.
          // Example: iGroupW 100, three series and spacing 5 give z = 90 / 3 = 30 and a thickness
          // sum of 90.
          z = (iGroupW - (iS - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / iS;
          gd.m_iBarsThicknessSum = z * iS;
        }

        if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Plane)
        {
          int iPosX;
          if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
          {
            // iPosX is the left edge of the first bar. Example: center 200, z 30, three series and
            // spacing 5 give a 100-pixel group with bars at 150, 185 and 220. On a reversed axis
            // the start is 200 + 50 - 30 = 220, and the loop steps left to 185 and 150.
            if (axisX.m_bReversed)
              iPosX = gd.m_iCenterCoord + ((iS * z + (iS - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2) - z;
            else
              iPosX = gd.m_iCenterCoord - (iS * z + (iS - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
          }
          else
          {
            // The span here uses the group's m_iBarsThicknessSum. On a reversed axis iPosX starts
            // at the right edge, and each bar's thickness is subtracted before its rectangle is
            // made.
            if (axisX.m_bReversed)
              iPosX = gd.m_iCenterCoord + (gd.m_iBarsThicknessSum + (iS - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
            else
              iPosX = gd.m_iCenterCoord - (gd.m_iBarsThicknessSum + (iS - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
          }


          // With KeepAxisAtMinimum every bar rises from the Y axis minimum. Otherwise each series
          // uses the coordinate of its own base level, which overwrites the parameter
          // fCoordYOfZero.
          float fCoordYOfZeroOriginal = fCoordYOfZero;
          if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
            fCoordYOfZeroOriginal = axisY.ValueToCoord(axisY.m_dMinimum, fSegmentTop, fSegmentHeight);
          for (int i = 0; i < iS; i++)
          {
            if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
              fCoordYOfZero = fCoordYOfZeroOriginal;
            else
              fCoordYOfZero = axisY.ValueToCoord(gd.m_listBarSeries[i].m_dBaseLevel, fSegmentTop, fSegmentHeight);

            // In Plane mode the drawn and stored value is the data value plus the series base
            // level.
            double dValue = gd.m_listValues[i].Value + gd.m_listBarSeries[i].m_dBaseLevel;
            float fCoordY = axisY.ValueToCoord(dValue, fSegmentTop, fSegmentHeight);
            int barW;
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
              barW = z;
            }
            else
            {
              barW = gd.m_listBarSeries[i].m_iBarThickness;
              if (axisX.m_bReversed)
                iPosX -= barW;
            }

            float t, h;
            // The smaller of fCoordY and fCoordYOfZero becomes the top, and the height reaches the
            // other coordinate plus padding: 1, or 1.5 when the top is fCoordY.
            if (dValue < 0)
            {
              if (fCoordY > fCoordYOfZero)
              {
                t = fCoordYOfZero - 0.5f;
                h = fCoordY - fCoordYOfZero + 1;
              }
              else
              {
                t = fCoordY - 0.5f;
                h = fCoordYOfZero - fCoordY + 1 + 0.5f;
              }

              // A raw value of exactly zero gives a zero-height bar even when the base level is
              // not zero.
              if (gd.m_listValues[i].Value == 0)
                h = 0;
              r = new ElvaRo.RenderingDefinitions.RectangleRD(iPosX, t, barW, h);
            }
            else
            {
              // In this branch the names are swapped: h holds the top and t the height. Example:
              // zero at 300 and value at 200 give a top of 199.5 and a height of 101.5.
              if (fCoordY > fCoordYOfZero)
              {
                h = fCoordYOfZero - 0.5f;
                t = fCoordY - fCoordYOfZero + 1;
              }
              else
              {
                h = fCoordY - 0.5f;
                t = fCoordYOfZero - fCoordY + 1 + 0.5f;
              }
              // A zero value collapses only when bars stand on their own base levels. With
              // KeepAxisAtMinimum it still spans from the axis minimum.
              if (gd.m_listValues[i].Value == 0 && !this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                t = 0;
              r = new ElvaRo.RenderingDefinitions.RectangleRD(iPosX, h, barW, t);
            }

            // On a reversed axis the step is the spacing, plus z in fit-width mode, because the
            // other mode already subtracted the thickness. Otherwise the step is the spacing plus
            // the thickness, moving rightward.
            if (axisX.m_bReversed)
            {
              iPosX -= this.m_viewXY.m_barViewOptions.m_iBarSpacing;
              if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                iPosX -= z;
            }
            else
            {
              iPosX += this.m_viewXY.m_barViewOptions.m_iBarSpacing + barW;
            }
            // A series without rendering data ends the loop for this group, so the series after it
            // get no entry for the group.
            if (gd.m_listBarSeries[i].m_barRenderingData == null)
              break;
            gd.m_listBarSeries[i].m_barRenderingData.m_rectangles.Add(r);
            gd.m_listBarSeries[i].m_barRenderingData.m_values.Add(dValue);
            gd.m_listBarSeries[i].m_barRenderingData.m_dataIndexs.Add(gd.m_listValueIndexes[i]);
          }
        }
        else if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
        {
          // Positive and negative values stack on opposite sides of zero, each from its own moving
          // base that starts at the truncated zero coordinate. Each segment ends at ValueToCoord
          // of the running sum rather than of its single value, so segments join end to end.
          float iCoordYOfZero1 = (int)fCoordYOfZero;
          double standingHeightSum = 0;
          float iCoordYOfZero2 = (int)fCoordYOfZero;
          double hangingHeightSum = 0;

          for (int i = 0; i < iS; i++)
          {
            float iPosX;
            int barW;
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
              // In fit-width mode every series fills the whole group width, and a reversed axis
              // shifts the column one pixel left.
              iPosX = gd.m_iCenterCoord - iGroupW / 2f;
              if (axisX.m_bReversed)
                iPosX -= 1;
              barW = iGroupW;
            }
            else
            {
              // A reversed axis places the column one pixel right. For thickness 10 the left edge
              // is center - 4 instead of center - 5, and for thickness 9 it is center - 3 instead
              // of center - 4.
              if (axisX.m_bReversed)
                iPosX = gd.m_iCenterCoord - (int)(gd.m_listBarSeries[i].m_iBarThickness / 2f - 1f);
              else
                iPosX = gd.m_iCenterCoord - (int)(gd.m_listBarSeries[i].m_iBarThickness / 2);
              barW = gd.m_listBarSeries[i].m_iBarThickness;
            }
            // Stacked values are measured from the series base level, and this difference is what
            // gets stored.
            double value = gd.m_listValues[i].Value - gd.m_listBarSeries[i].m_dBaseLevel;

            if (value < 0)
            {
              hangingHeightSum += value;

              float t = iCoordYOfZero2;
              int h;
              if (!axisY.m_bReversed)
              {
                // The segment runs from the current base to the running negative sum's coordinate.
                // The base then moves on by h, so the next negative segment starts where this one
                // ends.
                h = (int)(axisY.ValueToCoord(hangingHeightSum, fSegmentTop, fSegmentHeight) - t + 1);
                iCoordYOfZero2 += h;
              }
              else
              {
                // On a reversed Y axis the segment runs from the sum's coordinate to the base, and
                // the base moves back by h.
                t = (int)axisY.ValueToCoord(hangingHeightSum, fSegmentTop, fSegmentHeight);
                h = (int)(iCoordYOfZero2 - t + 1);
                iCoordYOfZero2 -= h;
              }
              r = new ElvaRo.RenderingDefinitions.RectangleRD(iPosX, t, barW, h);
            }
            else
            {
              standingHeightSum += value;

              int h;
              // The top is the running sum's coordinate less half a pixel, and the base then moves
              // to just past it. Example: base 300 and sum coordinate 250 give a top of 249.5, a
              // height of 51 and a new base of 249.
              float t = axisY.ValueToCoord(standingHeightSum, fSegmentTop, fSegmentHeight);
              if (!axisY.m_bReversed)
              {
                t -= 0.5f;
                h = (int)(iCoordYOfZero1 - t + 1);
                iCoordYOfZero1 -= h;
              }
              else
              {
                // On a reversed Y axis positive segments start at the base and extend to the
                // running sum's coordinate.
                t = iCoordYOfZero1;
                h = (int)(axisY.ValueToCoord(standingHeightSum, fSegmentTop, fSegmentHeight) - t + 1);
                iCoordYOfZero1 += h;
              }

              r = new ElvaRo.RenderingDefinitions.RectangleRD(iPosX, t, barW, h);
            }
            gd.m_listBarSeries[i].m_barRenderingData.m_rectangles.Add(r);
            gd.m_listBarSeries[i].m_barRenderingData.m_values.Add(value);
            gd.m_listBarSeries[i].m_barRenderingData.m_dataIndexs.Add(gd.m_listValueIndexes[i]);
          }
        }
        else if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
        {          
          // Each group is scaled so its absolute values add up to m_dStackSum. The base starts at
          // (int)(fCoordYOfZero + 1), one less on a reversed axis.
          float iCoordYOfZero1 = (int)(fCoordYOfZero + 1);
          if (axisY.m_bReversed)
            iCoordYOfZero1 -= 1;
          double valueRelative = 0;
          double valueSum = 0;

          for (int i = 0; i < iS; i++)
          {
            int iPosX;
            int barW;
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
              iPosX = gd.m_iCenterCoord - (int)(iGroupW / 2);
              if (axisX.m_bReversed)
                iPosX -= 1;
              barW = iGroupW;
            }
            else
            {
              if (axisX.m_bReversed)
                iPosX = gd.m_iCenterCoord - (int)(gd.m_listBarSeries[i].m_iBarThickness / 2f - 1f);
              else
                iPosX = gd.m_iCenterCoord - (int)(gd.m_listBarSeries[i].m_iBarThickness / 2);
              barW = gd.m_listBarSeries[i].m_iBarThickness;
            }
            double value = gd.m_listValues[i].Value - gd.m_listBarSeries[i].m_dBaseLevel;

            // Negative values count by magnitude, so they stack on the same side as positive ones,
            // and the magnitude is stored.
            if (value < 0)
            {
              value = -value;
            }
            valueSum += value;

            // The cumulative share, scaled to m_dStackSum, gives the segment's far edge, and a sum
            // at most double.Epsilon maps to 0 instead of dividing. Example: values 2, -3 and 5
            // with m_dAbsValuesSum 10 and m_dStackSum 100 give levels 20, 50 and 100.
            if (gd.m_dAbsValuesSum <= double.Epsilon)
              valueRelative = 0;
            else
              valueRelative = valueSum * this.m_viewXY.m_barViewOptions.m_dStackSum / gd.m_dAbsValuesSum;

            int h;
            float t;
            if (!axisY.m_bReversed)
            {
              // The top is rounded by adding 0.5 and truncating. The base then moves to the top,
              // so the next segment continues from it.
              t = (int)(axisY.ValueToCoord(valueRelative, fSegmentTop, fSegmentHeight) + 0.5f);
              h = (int)(iCoordYOfZero1 - t + 1);
              iCoordYOfZero1 -= h;
            }
            else
            {
              t = iCoordYOfZero1;
              h = (int)(axisY.ValueToCoord(valueRelative, fSegmentTop, fSegmentHeight) - t + 1.5f);
              iCoordYOfZero1 += h;
            }

            r = new ElvaRo.RenderingDefinitions.RectangleRD(iPosX, t, barW, h);
            gd.m_listBarSeries[i].m_barRenderingData.m_rectangles.Add(r);
            gd.m_listBarSeries[i].m_barRenderingData.m_values.Add(value);
            gd.m_listBarSeries[i].m_barRenderingData.m_dataIndexs.Add(gd.m_listValueIndexes[i]);
          }          
        }
        iGroupW2++;
      }
    }

    /// <summary>
    /// Lays out group centers along X and returns the common group width, or -1 for ByLocation or
    /// when there are no groups. A given axisRange's draw-rectangle right edge replaces the client
    /// width less the right margin.
    /// </summary>
    private int CalculateBarSeriesGroupWidthVertical(AxisX axisX, int iGroupCount, List<BarGroupData> listGroups, AxisRange axisRange = null)
    {
      int iGroupW = -1;

      int iChartRight = this.m_iClientSizeW - this.m_viewXY.m_iMarginRight;
      if (axisRange != null)
      {
        iChartRight = (int)axisRange.DrawRectangle.Right;
      }

      // ByLocation sorts the caller's list in place with CompareBarGroupData, so later index-based
      // passes see the sorted order. It then maps each m_dLocation through the X axis, rounding to
      // whole pixels.
      if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
      {
        System.Comparison<BarGroupData> compBar = new System.Comparison<BarGroupData>(CompareBarGroupData);
        listGroups.Sort(compBar);
        if (axisRange != null)
        {
          double factor = axisX.m_drawingSettings.PageSettings0.XFactor;

          for (int i = 0; i < iGroupCount; i++)
          {

            listGroups[i].m_iCenterCoord = MathRD.RoundToInt(
              axisX.ValueToCoordNonDPId(
              axisRange.Minimum,
              axisX.LogClamp(axisRange.Minimum),
              axisX.LogClamp(axisRange.Maximum),
              listGroups[i].m_dLocation,
              factor, 
              axisRange.DrawRectangle.Width,
              axisRange.DrawRectangle.Left,
              axisRange.DrawRectangle.Right));
          }
        }
        else
        {
          for (int i = 0; i < iGroupCount; i++)
          {
            listGroups[i].m_iCenterCoord = MathRD.RoundToInt(axisX.ValueToCoordNonDPI(listGroups[i].m_dLocation, false, null));
          }
        }
        
      }
      else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByName)
      {
        if (iGroupCount > 0)
        {
          // Integer division splits the width between the margins evenly. Centers are counted from
          // the left margin, or from iChartRight on a reversed axis. Example: client 1000, margins
          // 50 and 50, and four groups give width 225 and centers 162, 387, 612 and 837.
          iGroupW = (this.m_iClientSizeW - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) / iGroupCount;
          for (int i = 0; i < iGroupCount; i++)
          {
            if (axisX.m_bReversed)
              listGroups[i].m_iCenterCoord = iChartRight - (i * iGroupW + iGroupW / 2);
            else
              listGroups[i].m_iCenterCoord = this.m_viewXY.m_iMarginLeft + i * iGroupW + iGroupW / 2;
          }
        }
      }
      else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
      {
        if (iGroupCount > 0)
        {
          // The gaps and both side margins are removed before dividing, and one more pixel is
          // taken off, which the walk adds back per step. Example: client 1000, margins 50 and 50,
          // distance 10, side margins 20 and four groups give 206 and centers 173, 390, 607 and
          // 824.
          iGroupW = (this.m_iClientSizeW - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight -
                    this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (iGroupCount - 1) -
                    this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / iGroupCount - 1;
          // The walk starts inside the left side margin, or inside the right one measured from
          // iChartRight on a reversed axis.
          int iSt = this.m_viewXY.m_iMarginLeft + this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
          if (axisX.m_bReversed)
            iSt = iChartRight - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
          for (int i = 0; i < iGroupCount; i++)
          {
            if (axisX.m_bReversed)
            {
              listGroups[i].m_iCenterCoord = iSt - iGroupW / 2;
              iSt = iSt - (iGroupW + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
            }
            else
            {
              listGroups[i].m_iCenterCoord = iSt + iGroupW / 2;
              iSt = iSt + (iGroupW + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
            }
          }
        }
      }
      return iGroupW;
    }
  }
}
