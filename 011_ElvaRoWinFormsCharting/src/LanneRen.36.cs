/*
 * Part of the chart control that turns Windows touch and gesture messages into zoom and pan of the
 * view chosen by ActiveView, and holds the designer-visible properties for the views, scroll bars,
 * title, theme and output. HandleTouchMessage reads the touch points and classifies the message as
 * down, move or up. For two-finger moves it derives pan deltas and pinch ratios from three point
 * arrays: current (oapgy), previous step (oapgx) and gesture start (oapgz), at most one step per
 * 16 ms. HandleGesture keeps its own last location and argument between calls. Property setters
 * pass values on, then request a redraw through qbtwm or qbtwq.
 */
using ElvaRo.Licensing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.ChartManager;
using ElvaRo.WinForms.Charting.Geometry2D;
using ElvaRo.WinForms.Charting.GraphicLines;
using ElvaRo.WinForms.Charting.Internal;
using ElvaRo.WinForms.Charting.LEDShape;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TransformationRound;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewBar3D;
using ElvaRo.WinForms.Charting.Views.ViewBarArea;
using ElvaRo.WinForms.Charting.Views.ViewBox;
using ElvaRo.WinForms.Charting.Views.ViewFunnel;
using ElvaRo.WinForms.Charting.Views.ViewMap;
using ElvaRo.WinForms.Charting.Views.ViewMap3D;
using ElvaRo.WinForms.Charting.Views.ViewParliament;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewPyramid;
using ElvaRo.WinForms.Charting.Views.ViewRadar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewSpider;
using ElvaRo.WinForms.Charting.Views.ViewSurface3D;
using ElvaRo.WinForms.Charting.Views.ViewSurfaceData;
using ElvaRo.WinForms.Charting.Views.ViewVolume;
using ElvaRo.WinForms.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
namespace ElvaRo.WinForms.Charting
{
  /// <summary>
  /// Chart control.
  /// </summary>
  public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, System.IDisposable
  {
    /// <summary>
    /// Touch input flag bits tested against each input's pmyiy field; their values match the
    /// Windows touch event flags for move, down and up.
    /// </summary>
    private const int TouchEventMove = 1;
    private const int TouchEventDown = 2;
    private const int TouchEventUp = 4;

    /// <summary>
    /// Gesture identifiers compared with the gesture's wiyok field; their values match the Windows
    /// gesture ids for begin, end, zoom, pan, two-finger tap and press-and-tap.
    /// </summary>
    private const int GestureIdBegin = 1;
    private const int GestureIdEnd = 2;
    private const int GestureIdZoom = 3;
    private const int GestureIdPan = 4;
    private const int GestureIdTwoFingerTap = 6;
    private const int GestureIdPressAndTap = 7;

    /// <summary>
    /// Returns true when the message was consumed as a multi-touch action and false otherwise, so
    /// single-finger down and up messages and the later steps of single touches are reported as not
    /// handled.
    /// </summary>
    private bool HandleTouchMessage(ref Message message)
    {
      // The touch count comes from the message's WParam; qbtpx fills the array from LParam, and
      // qbtpy is called with LParam on every path once the read has been attempted.
      int inputCount = qbtqc(message.WParam.ToInt32());
      tcwzs[] inputs;
      try
      {
        // A bad count can make the allocation throw; that case releases LParam and reports the
        // message as not handled.
        inputs = new tcwzs[inputCount];
      }
      catch (Exception)
      {
        qbtpy(message.LParam);
        return false;
      }
      if (!qbtpx(message.LParam, inputCount, inputs, oapkt))
      {
        qbtpy(message.LParam);
        return false;
      }
      qbtpy(message.LParam);

      int touchMessage = message.Msg;
      bool singleTouch = false;
      if (inputCount > 0)
      {
        // Only the first input decides the message kind, unless it is a plain move and a second
        // finger exists.
        tcwzs input = inputs[0];
        if (inputCount == 1)
        {
          // Coordinates are divided by 100 to turn hundredths into pixels; unlike
          // UpdateTouchPoints, this single-touch path stores them without PointToClient.
          oapgy[0].X = input.pmyiu / 100f;
          oapgy[0].Y = input.pmyiv / 100f;
          oapgx[0] = oapgy[0];
          oapgx[1] = oapgy[1];
          singleTouch = true;
        }
        if ((input.pmyiy & TouchEventDown) != 0)
        {
          touchMessage = WM_TOUCHDOWN;
        }
        else if ((input.pmyiy & TouchEventUp) != 0)
        {
          touchMessage = WM_TOUCHUP;
        }
        else if ((input.pmyiy & TouchEventMove) != 0)
        {
          touchMessage = WM_TOUCHMOVE;
        }
        // A second finger going down or up overrides a move of the first, so adding or lifting a
        // finger is seen as a down or up event.
        if (touchMessage == WM_TOUCHMOVE && inputCount > 1)
        {
          input = inputs[1];
          if ((input.pmyiy & TouchEventDown) != 0)
          {
            touchMessage = WM_TOUCHDOWN;
          }
          else if ((input.pmyiy & TouchEventUp) != 0)
          {
            touchMessage = WM_TOUCHUP;
          }
        }
      }

      if (touchMessage == WM_TOUCHDOWN)
      {
        // Starting a multi-touch gesture resets its state: oapha false means no move step has run
        // yet, oaphe true makes the polar/Smith zoom take a new baseline, and the accumulated pan
        // oaphi/oaphj returns to zero.
        if (!singleTouch)
        {
          oaphd = true;
          oapha = false;
          oaphe = true;
          oaphf = 0f;
          oaphg = 1f;
          oaphi = 0f;
          oaphj = 0f;
        }
        if (m_chartType == ActiveView.ViewXY)
        {
          m_viewXY.rovom();
          m_viewXY.sdrmm();
        }
        UpdateTouchPoints(inputs);
        // Restarting the stopwatch on down makes the first move wait out the 16 ms throttle below.
        oaphh.Stop();
        oaphh.Reset();
        oaphh.Start();
        if (!singleTouch && MultiTouchDown != null)
        {
          MultiTouchEventArgs args = new MultiTouchEventArgs();
          args.Chart = this;
          MultiTouchDown(this, args);
        }
        return !singleTouch;
      }

      if (touchMessage == WM_TOUCHUP)
      {
        // Lifting a finger always ends the move sequence, so the next move step takes new start
        // points.
        oapha = false;
        oaphh.Stop();
        if (!singleTouch)
        {
          qbtqx();
          if (oapbh != null)
          {
            oapbh.sdrmm();
          }
          if (m_chartType == ActiveView.ViewXY)
          {
            m_viewXY.rovom();
            m_viewXY.sdrmm();
          }
        }
        if (!singleTouch && MultiTouchUp != null)
        {
          MultiTouchEventArgs args = new MultiTouchEventArgs();
          args.Chart = this;
          MultiTouchUp(this, args);
        }
        return !singleTouch;
      }

      if (singleTouch)
      {
        return false;
      }

      int panButtons = 2;
      bool handled = false;
      bool hasPoints = UpdateTouchPoints(inputs);
      // Throttle: move steps that arrive less than 16 ms after the last processed step are
      // swallowed (returned as handled) without updating the view.
      if (oaphh.ElapsedMilliseconds < 16L)
      {
        return true;
      }
      if (hasPoints)
      {
        bool changed = false;
        // The angle of the line between the two fingers; NaN occurs when no direction can be
        // found, for example when both points coincide, and then the step only updates the
        // previous points.
        double angle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(tcwxo.hqdng(oapgy[0]), tcwxo.hqdng(oapgy[1])));
        if (double.IsNaN(angle))
        {
          oapgx[0] = oapgy[0];
          oapgx[1] = oapgy[1];
          return true;
        }
        List<AxisX> xAxes = new List<AxisX>(1);
        List<AxisY> yAxes = new List<AxisY>(1);
        bool panEnabledXY = m_chartType == ActiveView.ViewXY && m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;
        // First move step of a gesture: previous and start points are set to the current points,
        // so the first deltas are zero.
        if (!oapha)
        {
          oapha = true;
          oapgx[0] = oapgy[0];
          oapgx[1] = oapgy[1];
          oapgz[0] = oapgy[0];
          oapgz[1] = oapgy[1];
          // The cast applies to the sum before the integer division: fingers at X 101.6 and 200.2
          // give (int)301.8 = 301, then 301 / 2 = 150.
          oapgi = (int)(oapgy[0].X + oapgy[1].X) / 2;
          oapgj = (int)(oapgy[0].Y + oapgy[1].Y) / 2;
          if (panEnabledXY)
          {
            m_viewXY.rovnu(xAxes, yAxes, true, (int)oapgi, (int)oapgj);
          }
        }
        else if (panEnabledXY)
        {
          m_viewXY.rovnu(xAxes, yAxes, false, 0, 0);
        }
        oapgk = (int)(oapgy[0].X + oapgy[1].X) / 2;
        oapgl = (int)(oapgy[0].Y + oapgy[1].Y) / 2;

        double sensitivity = 2d;
        if (m_chartType == ActiveView.ViewXY)
        {
          sensitivity = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
        }
        // Dead band: the sum of both fingers' movement since the last processed step must reach
        // oaphc times the sensitivity (2 unless the XY view sets its own), otherwise the step is
        // dropped and the previous points stay put so movement can build up.
        if (MathRoutines.kjlcs(oapgy[0], oapgx[0]) + MathRoutines.kjlcs(oapgy[1], oapgx[1]) < oaphc * sensitivity)
        {
          return true;
        }

        // Pan is the average movement of both fingers, with X taken as previous minus current and
        // Y as current minus previous. Fingers moving from X 100 and 200 to 110 and 210 give panX
        // = (100-110+200-210)/2 = -10.
        float panX = (oapgx[0].X - oapgy[0].X + oapgx[1].X - oapgy[1].X) / 2f;
        float panY = (oapgy[0].Y - oapgx[0].Y + oapgy[1].Y - oapgx[1].Y) / 2f;
        oapgx[0] = oapgy[0];
        oapgx[1] = oapgy[1];

        bool zoom = false;
        bool pan = false;
        int previousUpdateLevel = oapfx;
        // qbtyh decides whether this step zooms, pans or both; false ends the step as handled
        // without changes.
        if (!qbtyh(ref zoom, ref pan))
        {
          return true;
        }
        uint updateFlags = 0u;

        if (zoom)
        {
          // The update level oapfx is raised under the oapen lock while zooming and set back to
          // its saved value afterwards on both the changed and unchanged paths.
          lock (oapen)
          {
            oapfx++;
          }
          // Ratio of the gesture-start finger distance to the current one; spreading the fingers
          // makes it less than 1 and selects direction -1 for the 3D and pie views.
          double distanceRatio = MathRoutines.kjlcs(oapgz[0], oapgz[1]) / MathRoutines.kjlcs(oapgy[0], oapgy[1]);
          if (m_chartType == ActiveView.ViewXY)
          {
            qbtyg(ref changed, angle, ref pan);
          }
          else if (m_chartType == ActiveView.View3D)
          {
            // 3D and pie views use only the direction of the pinch; the step size is the
            // configured zoom factor raised to 0.7.
            m_view3D.kisou(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), distanceRatio < 1d ? -1 : 1);
            changed = true;
          }
          else if (m_chartType == ActiveView.ViewPie3D)
          {
            m_viewPie3D.kisou(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), distanceRatio < 1d ? -1 : 1);
            changed = true;
          }
          else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
          {
            ViewRoundBase roundView;
            if (m_chartType != ActiveView.ViewPolar)
            {
              roundView = m_viewSmith;
            }
            else
            {
              roundView = m_viewPolar;
            }
            float newScale = float.NaN;
            PointInt zoomCenter = default(PointInt);
            ElvaRo.RenderingDefinitions.PointFloat[] points = oapgy;
            // Polar and Smith zoom is absolute rather than step-wise: the first step records the
            // finger distance oaphf and current scale oaphg, and later steps set scale = distance
            // / oaphf * oaphg. Starting at 100 px and scale 1.5, fingers 150 px apart give 2.25.
            if (points.Length > 1)
            {
              oapgz[0] = points[0];
              oapgz[1] = points[1];
              if (oaphe)
              {
                oaphe = false;
                oaphf = (float)Math.Sqrt(tcwxo.hqdnt(oapgz[0], oapgz[1]));
                oaphg = (float)roundView.m_dZoomScale;
              }
              else
              {
                float distance = (float)Math.Sqrt(tcwxo.hqdnt(oapgz[0], oapgz[1]));
                // Distance changes of 2 px or less from the baseline leave newScale as NaN, so no
                // zoom is applied.
                if (Math.Abs(distance - oaphf) > 2f)
                {
                  zoomCenter = new PointInt((int)((points[0].X + points[1].X) / 2f), (int)((points[0].Y + points[1].Y) / 2f));
                  newScale = (float)(distance / oaphf * oaphg);
                }
              }
            }
            if (!float.IsNaN(newScale) && roundView != null)
            {
              roundView.eacld(zoomCenter, newScale);
              roundView.ujtvj = rqlxg.alfdl;
              changed = true;
            }
          }
        }

        if (pan)
        {
          if (panX != 0f || panY != 0f)
          {
            if (m_chartType == ActiveView.ViewXY)
            {
              qbtyd(panButtons, ref changed, panX, panY);
            }
            else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
            {
              // Centre of the two fingers for 3D and pie panning; count is always 2 here because
              // the loop runs exactly twice.
              bool multiplePoints = true;
              double sumX = 0d;
              double sumY = 0d;
              double count = 0d;
              for (int i = 0; i < 2; i++)
              {
                ElvaRo.RenderingDefinitions.PointFloat point = oapgy[i];
                sumX += point.X;
                sumY += point.Y;
                count++;
              }
              PointInt center = new PointInt((int)(sumX / count), (int)(sumY / count));
              if (count < 2d)
              {
                multiplePoints = false;
              }
              qbtye(ref changed, center, multiplePoints);
            }
            else
            {
              // Other views get the pan accumulated since the gesture started, not the delta of
              // this step.
              oaphi += panX;
              oaphj += panY;
              qbtyf(ref changed, (float)oaphi, (float)oaphj);
            }
          }
        }

        // Only a step that changed the view triggers a redraw, the MultiTouchMove event and qbtrx;
        // in both branches the stopwatch then restarts the throttle window.
        if (changed)
        {
          qbtwq(this, this, updateFlags, "");
          lock (oapen)
          {
            oapfx = previousUpdateLevel;
          }
          if (MultiTouchMove != null)
          {
            MultiTouchEventArgs args = new MultiTouchEventArgs();
            args.Chart = this;
            MultiTouchMove(this, args);
          }
          qbtrx();
        }
        else
        {
          lock (oapen)
          {
            oapfx = previousUpdateLevel;
          }
        }
        oaphh.Stop();
        oaphh.Reset();
        oaphh.Start();
      }
      return handled;
    }

    /// <summary>
    /// Copies the inputs into oapgy as client coordinates, storing no more points than oapgy can
    /// hold; it returns false only when there were no inputs.
    /// </summary>
    private bool UpdateTouchPoints(tcwzs[] inputs)
    {
      int count = inputs.Length;
      if (oapgy.Length < count)
      {
        count = oapgy.Length;
      }
      for (int i = 0; i < count; i++)
      {
        tcwzs input = inputs[i];
        Point clientPoint = PointToClient(new Point(input.pmyiu / 100, input.pmyiv / 100));
        oapgy[i] = new ElvaRo.RenderingDefinitions.PointFloat(clientPoint.X, clientPoint.Y);
      }
      return count > 0;
    }

    /// <summary>
    /// Three tcwyc members are matched against the modifier keys Alt, Control and Shift; any other
    /// member must equal the key code converted by tcwxo.hqdsw.
    /// </summary>
    private bool IsKeyMatch(KeyEventArgs e, tcwyc key)
    {
      switch (key)
      {
        case tcwyc.bdpyg:
          return e.Modifiers.HasFlag(Keys.Alt);
        case tcwyc.bdpyh:
          return e.Modifiers.HasFlag(Keys.Control);
        case tcwyc.bdpyi:
          return e.Modifiers.HasFlag(Keys.Shift);
        default:
          return key == tcwxo.hqdsw(e.KeyCode);
      }
    }

    /// <summary>
    /// Lower 32 bits of a 64-bit value: 0x0000000500000140 gives 0x140 (320), and HighDWord gives
    /// 5.
    /// </summary>
    internal static uint LowDWord(ulong value)
    {
      return (uint)(value & 0xFFFFFFFFul);
    }

    internal static uint HighDWord(ulong value)
    {
      return (uint)(value >> 32 & 0xFFFFFFFFul);
    }

    /// <summary>
    /// The arithmetic shift keeps the sign: an int with bits 0xFFFF0010 gives -1.
    /// </summary>
    internal static short HighWord(int value)
    {
      return (short)(value >> 16);
    }

    /// <summary>
    /// Maps the range -2π..2π linearly onto 0..65535; an input of 0 gives (2π / 4π) * 65535 =
    /// 32767.5, truncated to 32767.
    /// </summary>
    internal static ushort AngleToUShort(ushort angle)
    {
      return (ushort)((angle + 2 * Math.PI) / (4 * Math.PI) * 65535d);
    }

    /// <summary>
    /// Inverse of that mapping: 0 gives -2π and 65535 gives 2π.
    /// </summary>
    internal static double UShortToAngle(ushort value)
    {
      return value / 65535d * 4d * Math.PI - 2 * Math.PI;
    }

    /// <summary>
    /// Gesture messages carry a screen location, converted to client coordinates first. State kept
    /// between calls: the zoom and pan flags captured at begin, the start and last locations, and
    /// the last low argument word used as the zoom reference.
    /// </summary>
    private void HandleGesture(tcwzq gesture)
    {
      Point location = PointToClient(new Point((int)gesture.wiyom.hflyw, (int)gesture.wiyom.hflyx));
      switch (gesture.wiyok)
      {
        case GestureIdBegin:
          // Enabled flags are captured only for the XY, 3D and pie views; with other views they
          // keep the values from an earlier gesture.
          if (m_chartType == ActiveView.ViewXY)
          {
            m_bWasZoomEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
            m_bWasPanEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;
          }
          else if (m_chartType == ActiveView.View3D)
          {
            m_bWasZoomEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
            m_bWasPanEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
          }
          else if (m_chartType == ActiveView.ViewPie3D)
          {
            m_bWasZoomEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
            m_bWasPanEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
          }
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          m_pointGestureStartLocation = new Point(location.X, location.Y);
          m_pointIntGestureStartLocation = new PointInt(location.X, location.Y);
          m_dwLastArguments = LowDWord(gesture.wiyop);
          // (-1000, -1000) is a sentinel for no step processed yet; zoom and pan test it to treat
          // their first message differently.
          m_pointGestureLastLocation.X = -1000;
          m_pointGestureLastLocation.Y = -1000;
          m_lastArguments = (ushort)gesture.wiyop;
          return;

        case GestureIdEnd:
          qbtqx();
          return;

        case GestureIdZoom:
          if (m_bWasZoomEnabledOnGestureGegin)
          {
            Point current = new Point(location.X, location.Y);
            // Zoom centre is midway between the start point and the current point; on the first
            // step it is the current point alone.
            PointInt zoomCenter = new PointInt((current.X + m_pointGestureStartLocation.X) / 2, (current.Y + m_pointGestureStartLocation.Y) / 2);
            bool firstStep = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
            if (firstStep)
            {
              zoomCenter = new PointInt(current.X, current.Y);
            }
            if (m_dwLastArguments != 0u && !firstStep)
            {
              // Zoom factor is the ratio of this message's low argument word to the previous one,
              // e.g. 300 / 250 = 1.2. The first step is skipped because it only sets the
              // reference.
              double zoomFactor = (double)LowDWord(gesture.wiyop) / (double)m_dwLastArguments;
              if (m_chartType == ActiveView.ViewXY)
              {
                m_viewXY.rovoq(zoomCenter, zoomFactor, true, true, false, false);
              }
              else if (m_chartType == ActiveView.View3D)
              {
                // Factors between 0.99 and 1.01 are ignored for the 3D views; outside that band
                // only the direction is used, stepping by the square root of the configured zoom
                // factor.
                if (zoomFactor < 0.99)
                {
                  m_view3D.kisou(Math.Sqrt(m_view3D.m_zoomPanOptions.m_dZoomFactor), -1);
                }
                else if (zoomFactor > 1.01)
                {
                  m_view3D.kisou(Math.Sqrt(m_view3D.m_zoomPanOptions.m_dZoomFactor), 1);
                }
              }
              else if (m_chartType == ActiveView.ViewPie3D)
              {
                if (zoomFactor < 0.99)
                {
                  m_viewPie3D.kisou(Math.Sqrt(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor), -1);
                }
                else if (zoomFactor > 1.01)
                {
                  m_viewPie3D.kisou(Math.Sqrt(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor), 1);
                }
              }
              m_dLastZoomFactor3DView = zoomFactor;
              qbtwq(this, this, 0u, "");
            }
          }
          // The reference and last location are updated even when zoom is disabled, so a later
          // step always compares against the previous message.
          m_dwLastArguments = LowDWord(gesture.wiyop);
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          return;

        case GestureIdPan:
          if (m_bWasPanEnabledOnGestureGegin)
          {
            bool firstStep = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
            // Offset since the last pan message, zero on the first one.
            Size offset = firstStep ? new Size(0, 0) : new Size(location.X - m_pointGestureLastLocation.X, location.Y - m_pointGestureLastLocation.Y);
            // The high 32 bits of the argument are split into two parts with qbtqc and HighWord
            // and kept in m_panVelocity.
            uint velocity = HighDWord(gesture.wiyop);
            m_panVelocity = new Size((int)qbtqc((int)velocity), (int)HighWord((int)velocity));
            if (m_chartType == ActiveView.ViewXY)
            {
              // X is negated and Y passed as is: a finger moving 20 px right and 5 px down gives
              // Pan(-20, 5).
              m_viewXY.Pan(-offset.Width, offset.Height);
              qbtwq(this, this, 0u, "");
            }
            else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
            {
              // 3D panning starts with urszz in Pan mode on the first step and continues with
              // kispe on later ones.
              if (firstStep)
              {
                oapbh.urszz(location.X, location.Y, UserInteractiveDeviceButtonAction3D.Pan);
              }
              else
              {
                oapbh.kispe(location.X, location.Y);
              }
              qbtwq(this, this, 0u, "");
            }
          }
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          return;

        case GestureIdTwoFingerTap:
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          return;

        case GestureIdPressAndTap:
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          return;

        default:
          // Unknown gesture ids clear the zoom reference, so the next zoom message only sets a new
          // reference and does not apply a ratio.
          m_dwLastArguments = 0u;
          m_pointGestureLastLocation = new Point(location.X, location.Y);
          return;
      }
    }

    /// <summary>
    /// Acts only in state uestn: it switches to uestm, sets oapes and invalidates the control so it
    /// is painted again; in any other state it does nothing.
    /// </summary>
    private void ResumeRendering()
    {
      if (oapet == LanneRen.kerws.uestn)
      {
        oapet = LanneRen.kerws.uestm;
        oapes = true;
        Invalidate();
      }
    }

    /// <summary>
    /// Returns null when qbtxh fails or m_rd is not set. The caller's antialias options are copied
    /// field by field into a new object before being passed to m_rd.mcrge.
    /// </summary>
    public Bitmap CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
    {
      if (!qbtxh())
      {
        return null;
      }
      if (m_rd != null)
      {
        if (aaOptions != null)
        {
          BitmapAntialiasOptions options = new BitmapAntialiasOptions();
          options.ActualPixelWeight = aaOptions.ActualPixelWeight;
          options.BlurRadius = aaOptions.BlurRadius;
          options.ResolutionDivider = aaOptions.ResolutionDivider;
          return tcwxo.hqdsq(m_rd.mcrge(options));
        }
        return tcwxo.hqdsq(m_rd.mcrge(null));
      }
      return null;
    }

    /// <summary>
    /// Returns false when no bitmap could be captured; otherwise it saves the capture to the given
    /// path and disposes it.
    /// </summary>
    private bool SaveToFile(string fileName, BitmapAntialiasOptions aaOptions)
    {
      Bitmap bitmap = CaptureToBitmap(aaOptions);
      if (bitmap == null)
      {
        return false;
      }
      bitmap.Save(fileName);
      bitmap.Dispose();
      return true;
    }

    [Category("Chart")]
    [Description("Color theme.")]
    [DefaultValue(ColorTheme.Dark)]
    public ColorTheme ColorTheme
    {
      get
      {
        return m_colorTheme;
      }
      set
      {
        // After storing and applying the theme, the redraw request carries flag 1024 rather than
        // the 0 used by the other setters that call qbtwq.
        m_colorTheme = value;
        qbtxq(value);
        qbtwq(this, this, 1024u, "");
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Chart")]
    [Description("Horizontal scroll bars.")]
    public List<HorizontalScrollBar> HorizontalScrollBars
    {
      get
      {
        return m_listHorizontalScrollBars;
      }
      set
      {
        // A null list is replaced by an empty one, so after any set the getter never returns null.
        // Each non-null bar in the list is given this chart through ysrit before the redraw
        // request.
        m_listHorizontalScrollBars = value;
        if (m_listHorizontalScrollBars != null)
        {
          foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
          {
            if (scrollBar != null)
            {
              scrollBar.ysrit(this);
            }
          }
        }
        else
        {
          m_listHorizontalScrollBars = new List<HorizontalScrollBar>();
        }
        qbtwm(this);
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Chart")]
    [Description("Vertical scroll bars.")]
    public List<VerticalScrollBar> VerticalScrollBars
    {
      get
      {
        return m_listVerticalScrollBars;
      }
      set
      {
        // Same handling as the horizontal list: null becomes an empty list and each non-null bar
        // receives this chart through ysrit.
        m_listVerticalScrollBars = value;
        if (m_listVerticalScrollBars != null)
        {
          foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
          {
            if (scrollBar != null)
            {
              scrollBar.ysrit(this);
            }
          }
        }
        else
        {
          m_listVerticalScrollBars = new List<VerticalScrollBar>();
        }
        qbtwm(this);
      }
    }

    /// <summary>
    /// Hidden from the property grid; the override only forwards the base getter.
    /// </summary>
    [Browsable(false)]
    [Description("Background image. It has no meaning in this control.")]
    public override Image BackgroundImage
    {
      get
      {
        return base.BackgroundImage;
      }
    }

    [Browsable(false)]
    [Description("BackColor image. It has no meaning in this control. Use Background property.")]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
    }

    [Category("Chart")]
    [Description("Manages charts cooperation and memory freeing")]
    public ChartManager.ChartManager ChartManager
    {
      get
      {
        return m_chartManager;
      }
      // Setting a manager registers this chart with it through eynmn. Setting null unregisters
      // from the current manager through eynmo before clearing the field.
      set
      {
        if (value != null)
        {
          m_chartManager = value;
          if (m_chartManager != null)
          {
            m_chartManager.eynmn(this);
          }
        }
        else
        {
          if (m_chartManager != null)
          {
            m_chartManager.eynmo(this);
          }
          m_chartManager = null;
        }
      }
    }

    [Browsable(false)]
    [Description("Hide BackgroundImageLayout from VS property editor, because it has no meaning")]
    public override ImageLayout BackgroundImageLayout
    {
      get
      {
        return base.BackgroundImageLayout;
      }
      set
      {
        base.BackgroundImageLayout = value;
      }
    }

    [Category("Chart")]
    [Description("Background fill")]
    public Fill Background
    {
      get
      {
        return m_fillBackground;
      }
      set
      {
        qbtrc(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("Title of the chart")]
    public ChartTitle Title
    {
      get
      {
        return m_title;
      }
      set
      {
        // A non-null title is given this chart through ysrit, while null calls qbtqs; either way
        // qbtrr runs before the redraw request.
        m_title = value;
        if (m_title != null)
        {
          m_title.ysrit(this);
        }
        else
        {
          qbtqs();
        }
        qbtrr();
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("3D chart view")]
    public Views.View3D.View3D View3D
    {
      get
      {
        return m_view3D;
      }
      // Each view setter passes the value to its own qbtr* routine, then asks for a redraw through
      // qbtwm.
      set
      {
        qbtrh(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("XY graph view")]
    public Views.ViewXY.ViewXY ViewXY
    {
      get
      {
        return m_viewXY;
      }
      set
      {
        qbtre(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("Polar chart view")]
    public Views.ViewPolar.ViewPolar ViewPolar
    {
      get
      {
        return m_viewPolar;
      }
      set
      {
        qbtrf(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("Smith chart view")]
    public Views.ViewSmith.ViewSmith ViewSmith
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return m_viewSmith;
      }
      set
      {
        qbtrg(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("3D pie chart view")]
    public Views.ViewPie3D.ViewPie3D ViewPie3D
    {
      get
      {
        return m_viewPie3D;
      }
      set
      {
        qbtri(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("The active view selection")]
    [DefaultValue(ActiveView.ViewXY)]
    public ActiveView ActiveView
    {
      // This value decides which view touch and gesture input is sent to.
      get
      {
        return m_chartType;
      }
      set
      {
        qbtrj(value);
        qbtwm(this);
      }
    }

    [Category("Chart")]
    [Description("Effect animation controller")]
    public System.Windows.Forms.Timer EffectAnimator
    {
      get
      {
        return m_effectControllerTimer;
      }
      set
      {
        // Clearing the timer also calls qbtqt.
        m_effectControllerTimer = value;
        if (m_effectControllerTimer == null)
        {
          qbtqt();
        }
      }
    }

    [Category("Chart")]
    [Description("Rendering options.")]
    public RenderOptionsCommon RenderOptions
    {
      get
      {
        return m_renderOptions;
      }
      // Rendering and chart options request the redraw through qbtwq with flag 0 instead of qbtwm.
      set
      {
        qbtrl(value);
        qbtwq(this, this, 0u, "");
      }
    }

    [Category("Chart")]
    [Description("Generic chart options.")]
    public ChartOptions Options
    {
      get
      {
        return m_chartOptions;
      }
      set
      {
        qbtrk(value);
        qbtwq(this, this, 0u, "");
      }
    }

    [Category("Chart")]
    [Description("Stream to write the rendered frame bitmaps to.")]
    public Stream OutputStream
    {
      get
      {
        return m_streamOutput;
      }
      // The stream is handed to qbtyl; the field is not set directly here.
      set
      {
        qbtyl(value);
      }
    }

    internal bool IsChartFocused
    {
      get
      {
        return Focused;
      }
    }

    internal void InvalidateChart()
    {
      Invalidate();
    }

    /// <summary>
    /// Raised only for multi-finger touch; single-finger touches never raise the three multi-touch
    /// events.
    /// </summary>
    [Category("Chart")]
    [Description("Occurs when multi-touch is starting.")]
    public event MultiTouchDownEventHandler MultiTouchDown;

    /// <summary>
    /// Raised only after a move step that actually changed the view.
    /// </summary>
    [Category("Chart")]
    [Description("Occurs during multi-touch moving.")]
    public event MultiTouchMoveEventHandler MultiTouchMove;

    [Category("Chart")]
    [Description("Occurs when multi-touch ends.")]
    public event MultiTouchUpEventHandler MultiTouchUp;

    private void RequestUpdate()
    {
      qbtrw();
    }

    private void StartRefreshTimer()
    {
      oapdf.Start();
    }

    /// <summary>
    /// These wrappers give access to the UserControl mouse handlers; DebuggerHidden keeps the
    /// debugger from stepping into them.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    private void BaseOnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
    }

    [System.Diagnostics.DebuggerHidden]
    private void BaseOnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    [System.Diagnostics.DebuggerHidden]
    private void BaseOnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
    }

    [System.Diagnostics.DebuggerHidden]
    private void BaseOnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
    }
  }
}
