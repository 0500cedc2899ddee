using Colors = System.Windows.Media.Colors;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;
using SharpDX;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>PointDouble (double x, double y) is used to store double coordinates.</summary>
    public struct PointDouble
    {
        /// <summary>Double X coordinate</summary>
        public double X;

        /// <summary>Double Y coordinate</summary>
        public double Y;

        /// <summary>Initializes a new instance of the PointDouble structure.</summary>
        public PointDouble(double x, double y)
        {
            X = x;
            Y = y;
        }

        // Equality (RenderOptionsCommon compares line offsets with !=).
        /// <summary>Coordinate-wise equality.</summary>
        public static bool operator ==(PointDouble a, PointDouble b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(PointDouble a, PointDouble b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PointDouble && this == (PointDouble)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 1);
        }
    }
}
