/*
 * Adds a closed-line option, units and format text to a polar point-line series, and an event that
 * lets handlers recolor or move the drawn points. When the event has subscribers,
 * fireCustomLinePointColorUpdaterAndLineShaping converts the pixel points to DPI-independent
 * coordinates and fills a color array with the line color. It then raises the event, scales
 * whatever coordinates the handlers left back to pixels and returns their colors. With no
 * subscribers, it returns null and leaves the points unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Renderer;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Models;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Threading;
using ElvaRo.WPF.Charting.Foundations.FormatText;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Tools.Collections;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.Axes;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting.SeriesPolar
{
    /// <summary>
    /// Point line series for polar chart.
    /// </summary>
    [DescriptionAttribute("Point line series for polar chart.")]
    [Serializable()]
    public class PointLineSeriesPolar : SeriesBasePolar
    {
        internal bool m_bClosedLine;

        #region Constructor

        public PointLineSeriesPolar()
        {
            Construct();
        }

        public PointLineSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
            : base(owner, axisPolar)
        {
            Construct();
        } 
        #endregion // Constructor

        #region Events

        /// <summary>
        /// Backing delegate for the event; the attribute keeps subscribers out of serialization.
        /// </summary>
        [field: NonSerializedAttribute()]
        private CustomLinePointColoringAndShapingEventHandler m_customLinePointColorsAndShaping;

        /// <summary>
        /// The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.
        /// </summary>
        [DescriptionAttribute("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
        public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);

        /// <summary>
        /// Custom line coloring and shaping.
        /// </summary>
        [DescriptionAttribute("Custom line coloring and shaping.")]
        public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
        {
            add
            {
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // value read. If another thread changed it in between, the loop retries with the
                // newer value, so no concurrent subscription is lost.
                CustomLinePointColoringAndShapingEventHandler a;
                CustomLinePointColoringAndShapingEventHandler b = m_customLinePointColorsAndShaping;
                do
                {
                    a = b;
                    CustomLinePointColoringAndShapingEventHandler c = (CustomLinePointColoringAndShapingEventHandler)Delegate.Combine(a, value);
                    b = System.Threading.Interlocked.CompareExchange(
                        ref m_customLinePointColorsAndShaping, c, a);
                } while (b != a);
            }
            remove
            {
                // Same retry scheme as add, using Delegate.Remove.
                CustomLinePointColoringAndShapingEventHandler a;
                CustomLinePointColoringAndShapingEventHandler b = m_customLinePointColorsAndShaping;
                do
                {
                    a = b;
                    CustomLinePointColoringAndShapingEventHandler c = (CustomLinePointColoringAndShapingEventHandler)Delegate.Remove(a, value);
                    b = System.Threading.Interlocked.CompareExchange(
                        ref m_customLinePointColorsAndShaping, c, a);
                } while (b != a);
            }
        } 
        #endregion // Events

        #region Public

        /// <summary>
        /// Determines whether series is drawn as closed polyline, i.e. line is drawn from last point to first.
        /// </summary>
        [DescriptionAttribute("Determines whether series is drawn as closed polyline, i.e. line is drawn from last point to first.")]
        public bool ClosedLine
        {
            get
            {
                return m_bClosedLine;
            }
            set
            {
                m_bClosedLine = value;
                // Changing the closed flag changes the polyline's shape, so it is sent with the
                // same rendering-event arguments that Data uses in the intensity series.
                fireRenderingEvent(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Palette value units texts.
        /// </summary>
        [DescriptionAttribute("Palette value units texts.")]
        public string UnitsText
        {
            get
            {
                return m_strUnitsText;
            }
            set
            {
                m_strUnitsText = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Palette value LegendBox format string.
        /// </summary>
        [DescriptionAttribute("Palette value LegendBox format string.")]
        public string PaletteValueFormat
        {
            get
            {
                return m_strLegendBoxValuesFormat;
            }
            set
            {
                m_strLegendBoxValuesFormat = value;
                fireRenderingEvent(this, this);
            }
        }
        #endregion // Public

        #region Internal
        protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
        {
            return m_customLinePointColorsAndShaping != null;
        }

        internal override int[] fireCustomLinePointColorUpdaterAndLineShaping(ref PointFloat[] pointsXY, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndicesInDraw)
        {
            // Null or empty input returns null, the same result as having no subscribers.
            if (pointsXY == null || pointsXY.Length == 0)
                return null;

            if (m_customLinePointColorsAndShaping != null)
            {
                int count = pointsXY.Length;
                var colors = new int[count];
                var coords = new PointFloat[count];
                // A factor of 1 is used when no layout is attached. Otherwise handlers see
                // coordinates divided by the DPI factors: with a factor of 1.5, pixel 150 becomes
                // 100, and a handler value of 120 is written back as 180.
                float dpiFactorX = 1;
                float dpiFactorY = 1;

                if(m_legendBoxLayout != null)
                {
                    dpiFactorX = DpiHelper.DpiXFactor;
                    dpiFactorY = DpiHelper.DpiYFactor;
                }

                for (int i = 0; i < count; ++i)
                {
                    coords[i].X = pointsXY[i].X / dpiFactorX;
                    coords[i].Y = pointsXY[i].Y / dpiFactorY;
                    // Every point starts with the series line color, so handlers that only move
                    // points still return a full color array.
                    colors[i] = LineStyle.m_lineColor;
                }

                var args = new CustomLinePointColoringAndShapingPolarEventArgs();

                args.CanModifyColors = canModifyColors;
                args.CanModifyCoords = canModifyCoords;
                args.Colors = colors;
                args.Coords = coords;

                args.Series = this;
                // Draw-to-data index mapping is passed through as it is; the flag records whether
                // a mapping exists.
                args.DataPointIndices = dataPointIndicesInDraw;
                args.HasDataPointIndices = dataPointIndicesInDraw != null;

                m_customLinePointColorsAndShaping(this, args);

                // Handlers may replace the arrays. If the coordinate count changes, a new pixel
                // array of that length replaces the caller's array through the ref.
                coords = args.Coords;
                colors = args.Colors;
                int newCount = coords.Length;
                if (count != newCount)
                    pointsXY = new PointFloat[newCount];

                for (int i = 0; i < newCount; ++i)
                {
                    pointsXY[i].X = coords[i].X * dpiFactorX;
                    pointsXY[i].Y = coords[i].Y * dpiFactorY;
                }

                // The color array the handlers left is returned for per-point coloring.
                return colors;
            }

            return null;
        }     
        #endregion //Internal

        #region Protected
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }    
        #endregion //Protected

        public override string ToString()
        {
            return "";
        }
    }   
}
