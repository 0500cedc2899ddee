// TextMeasureInfo: the X axis's measured layout, used in AxisX.cs (and LanneRen.23, which reads it
// as nvkuc): the axis areas of the main layer and of a split axis's second layer, the label format
// of each layer, and the pan state across scale breaks. The chart (LightningChart.XAxisDrawing) names the
// label-format type gtayv.
global using gtayv = ElvaRo.WinForms.Charting.Axes.TextMeasureInfo.MeasGroupFormatInfo;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Axes
{
    internal class TextMeasureInfo
    {
        /// <summary>Areas of the main layer.</summary>
        internal List<Lcal> vumsz = new List<Lcal>();

        /// <summary>Areas of a split axis's second layer.</summary>
        internal List<Lcal> vumta = new List<Lcal>();
        // The chart reads the two lists as yxkhn and yxkho.
        internal List<Lcal> yxkhn { get { return vumsz; } }
        internal List<Lcal> yxkho { get { return vumta; } }
        // ... and the main layer's label format as yxkhp (the member after the two lists; PageSettings0).
        internal MeasGroupFormatInfo yxkhp { get { return vumtb; } }

        /// <summary>Label format of the main layer.</summary>
        internal MeasGroupFormatInfo vumtb = new MeasGroupFormatInfo();

        /// <summary>Label format of the second layer.</summary>
        internal MeasGroupFormatInfo vumtc = new MeasGroupFormatInfo();

        /// <summary>A pan has passed the break at the axis's start.</summary>
        internal bool vumtd;

        /// <summary>A pan has passed the break at the axis's end.</summary>
        internal bool vumte;

        /// <summary>Coordinate where the pan passed the start break.</summary>
        internal int vumtf;

        /// <summary>Coordinate where the pan passed the end break.</summary>
        internal int vumtg;

        /// <summary>
        /// Clears the areas of both layers before the axis measures them again (AxisX.CalculateAreas
        /// fills vumsz and adds to vumta without clearing it).
        /// </summary>
        internal void lhcuz()
        {
            vumsz.Clear();
            vumta.Clear();
        }

        /// <summary>Label format of one layer.</summary>
        internal class MeasGroupFormatInfo
        {
            /// <summary>Format that the division spacing suggests.</summary>
            internal string wpasb;

            /// <summary>Number format of the labels.</summary>
            internal string wpasc;

            /// <summary>Time format of the labels.</summary>
            internal string wpasd;

            /// <summary>Division spacing in axis values.</summary>
            internal double wpase;

            /// <summary>Pixels per axis value.</summary>
            internal double wpasf;
            // The chart reads the pixels per value as vuomg (LightningChart.XAxisDrawing hands it to ValueToCoordConversion; PageSettings0.XFactor).
            internal double vuomg { get { return wpasf; } }
        }
    }
}
