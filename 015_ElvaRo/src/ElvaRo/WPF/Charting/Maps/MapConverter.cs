using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.IO.Compression;
 
namespace ElvaRo.WPF.Charting.Maps
{
    #region Map conversion...

    /// <summary>
    /// Map container.
    /// </summary>
    [Description( "Map container." )]
    public partial class MapConverter
    {
        #region Private members...

        #region Properties...

        private bool               mWaitConversion;      // flag if converting is syncronized or not with thread
        [NonSerialized]        private int mConversionCounter;                     // conversion counter for progress
        /// <summary>
        /// Reset at the start of every Encoder call. The progress check in Triangulate compares
        /// against this value.
        /// </summary>
        [NonSerialized]        private long mStartTick = DateTime.Now.Ticks;       // tick when conversion started for progress
        [NonSerialized]        private string mStreamFileName;                     // file where the converted map is written

        internal ConversionResult mFinalResult = ConversionResult.OK; //conversion result
        internal string mErrorMessage = "";                           // ex error message
        internal string          mConfigFile;          // used configuration file for encoding

        internal bool            mCleanFile;           //tells if internal configuration file is created 
                                                          //by software so it needs to be cleaned after use
                                                          //or it is given to software by user

        #endregion
        #endregion


        #region Public members...
        [Description("Map conversion progress indication.")]
        public enum ConversionProgress
        {
            [Description("Map conversion is running.")]
            Running,
            [Description("Map conversion is done.")]
            Done,
            [Description("Map conversion was canceled.")]
            Canceled,
            [Description("Map conversion is aborted. See Status field in the event for more details.")]
            Aborted
        }
        [Description("Map conversion result.")]
        public enum ConversionResult
        {
            [Description("OK.")]
            OK,
            [Description("Canceled by user from wizard.")]
            Canceled,
            [Description("Invalid layer index.")]
            InvalidLayerIndex,
            [Description("SHP file not found.")]
            SHPFileNotFound,
            [Description("XML configuration file not found.")]
            ConfigurationFileNotFound,
            [Description("SHP file empty.")]
            SHPFileEmpty,
            [Description("SHP file content and XML configuration file does not match.")]
            SHPConfigurationMismatch,
            [Description("Unauthorized access.")]
            SHPUnauthorizedAccess,
            [Description("Access limited to file.")]
            SHPAccessLimited,
            [Description("User has not selected any files from file selection dialog.")]
            NoSelectedFiles,
            [Description("Map file not compatible with this version of control.")]
            FileVersionNotSupported
        }
        public delegate void ConversionStateChangedEventHandler( object sender, ConversionStateChangedEventArgs e );

        #region Events...
        [Description("Occurs when the state of the map conversion changes.")]
        [field: NonSerialized]
        public event ConversionStateChangedEventHandler ConversionStateChanged;
        #endregion

        /// <summary>
        /// Map layer subtype.
        /// </summary>
        [Description( "Map layer subtype." )]
        internal enum MapLayerSubtype : int
        {
            /// <summary>
            /// Point data.
            /// </summary>
            [Description( "Point data." )]
            Point,

            /// <summary>
            /// Line data.
            /// </summary>
            [Description( "Line data." )]
            Line,

            /// <summary>
            /// Area data.
            /// </summary>
            [Description( "Area data." )]
            Area,
        }

        /// <summary>
        /// Bundles everything ConvertLayers needs, because a thread start takes a single object.
        /// </summary>
        private struct ConversionArguments
        {
            public string[] FileNames;
            public string[] LayerNames;
            public MapLayer.LayerType[] LayerTypes;
            public int EncodingSelectionIndex;
            public System.IO.Stream OutputStream;
            public string EncodingName;
            public System.Xml.XmlWriter ConfigurationWriter;
        }

        #region Map conversion...        
          /// <summary>
          /// When waitConversion is true, each conversion thread is joined before the call returns.
          /// </summary>
          public MapConverter(bool waitConversion)
        {
            mWaitConversion = waitConversion;
        }

        private PointDouble2D[] FilterSamePoints(PointDouble2D[] points)
        {
            if (points == null)
                return null;

            int pointCount = points.Length;
            // Fewer than 3 points are returned as the same array, unfiltered.
            if (pointCount < 3)
                return points;

            PointDouble2D[] filtered = new PointDouble2D[pointCount];
            filtered[0] = points[0];
            int last = 0;
            for (int i = 1; i < pointCount; i++)
            {
                // Only consecutive duplicates are removed. A first point repeated at the end
                // stays, because it is compared only with its predecessor. Example: A,A,B,B,A
                // becomes A,B,A.
                if (filtered[last].X != points[i].X || filtered[last].Y != points[i].Y)
                {
                    last++;
                    filtered[last] = points[i];
                }
            }
            // last + 1 is the number of kept points. filtered[0] is always kept, so at least 1
            // remains.
            Array.Resize<PointDouble2D>(ref filtered, last + 1);
            return filtered;
        }

        private double CalcSignedArea(PointDouble2D[] polygon)
        {
            // get the number of points in the polygon
            int pointCount = polygon.Length;

            // sum all used points
            double sum = 0;
            // Shoelace sum starting with the closing edge from the last point to the first.
            // Example: (0,0),(1,0),(1,1),(0,1) gives sum 2 and area +1. The same points in reverse
            // give -1.
            int previous = pointCount - 1;
            int current = 0;
            while (current < pointCount)
            {
                sum += polygon[previous].X * polygon[current].Y - polygon[current].X * polygon[previous].Y;
                previous = current++;
            }

            return (sum * 0.5);
        }

        private bool IsPointInTriangle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
        {
            // triangle edges
            double cbX = cx - bx;
            double cbY = cy - by;
            double acX = ax - cx;
            double acY = ay - cy;
            double baX = bx - ax;
            double baY = by - ay;

            // vectors to the point
            double apX = px - ax;
            double apY = py - ay;
            double bpX = px - bx;
            double bpY = py - by;
            double cpX = px - cx;
            double cpY = py - cy;

            double crossB = cbX * bpY - cbY * bpX;
            double crossA = baX * apY - baY * apX;
            double crossC = acX * cpY - acY * cpX;

            // All three cross products are tested with >= 0, so points on an edge or corner also
            // count as inside. For a positively oriented triangle this means "inside or on the
            // border".
            return (crossB >= 0 && crossC >= 0 && crossA >= 0);
        }

        private bool IsEar(PointDouble2D[] polygon, int u, int v, int w, int n, int[] indices)
        {
            double ax = polygon[indices[u]].X;
            double ay = polygon[indices[u]].Y;
            double bx = polygon[indices[v]].X;
            double by = polygon[indices[v]].Y;
            double cx = polygon[indices[w]].X;
            double cy = polygon[indices[w]].Y;

            double cross = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            // Below double.Epsilon means zero or negative, so collinear and reflex corners are
            // never clipped. This relies on the orientation chosen in Triangulate.
            if (double.Epsilon > cross)
                return false;

            for (int p = 0; p < n; p++)
            {
                double px = polygon[indices[p]].X;
                double py = polygon[indices[p]].Y;
                // Points equal to a corner by coordinates are skipped, so repeated corner points,
                // such as a closing point, cannot block the ear.
                if (px != ax || py != ay)
                {// not a vertex of the triangle
                    if (px != bx || py != by)
                    {//not a vertex of the triangle
                        if (px != cx || py != cy)
                        {//not a vertex of the triangle
                            if (IsPointInTriangle(ax, ay, bx, by, cx, cy, px, py))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        private bool IsEar(PointDouble2D[] polygon, LinkedListNode<int> u, LinkedListNode<int> v, LinkedListNode<int> w, LinkedList<int> vertices)
        {
            double ax = polygon[u.Value].X;
            double ay = polygon[u.Value].Y;
            double bx = polygon[v.Value].X;
            double by = polygon[v.Value].Y;
            double cx = polygon[w.Value].X;
            double cy = polygon[w.Value].Y;

            double cross = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            if (double.Epsilon > cross)
                return false;

            LinkedListNode<int> node = vertices.First;

            while (node != null)
            {
                double px = polygon[node.Value].X;
                double py = polygon[node.Value].Y;
                node = node.Next;

                // The node is advanced before the tests, because an early return false would
                // otherwise leave nothing to advance.
                if (px != ax || py != ay)
                {// not a vertex of the triangle
                    if (px != bx || py != by)
                    {//not a vertex of the triangle
                        if (px != cx || py != cy)
                        {//not a vertex of the triangle
                            if (IsPointInTriangle(ax, ay, bx, by, cx, cy, px, py))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        internal bool TriangulatePolygon(PointDouble2D[] polygon, List<PointDouble2D> triangles, out bool clockwise)
        {
            int pointCount = polygon.Length;
            clockwise = false;

            if (pointCount < 3)
                return false;

            int[] indices = new int[pointCount];
            int remaining, watchDog;

            LinkedList<int> vertices;
            LinkedListNode<int> u, v, w;

            // Orientation is normalised here. A positive signed area keeps the vertex order and is
            // reported as clockwise; otherwise the indices run backwards. After this, every vertex
            // that can be clipped gives a positive cross product in IsEar.
            if (0.0 < CalcSignedArea(polygon))
            {
                clockwise = true; // case: Clockwise orientation
                for (int i = 0; i < pointCount; i++)
                {
                    indices[i] = i;
                }
            }
            else
            {
                for (int i = 0; i < pointCount; i++)
                {
                    indices[i] = (pointCount - 1) - i; // Counter clock
                }
            }

            remaining = pointCount;      // remaining vertice count

            // watch dog counter
            watchDog = 2 * remaining;

            vertices = new LinkedList<int>(indices);

            u = null;
            v = vertices.Last;  //with wrap
            w = null;

            // Each pass tests one vertex. If 2 * remaining passes in a row clip no ear (for
            // example 20 passes with 10 vertices left), the loop falls into the fallback below
            // instead of spinning forever.
            while (remaining > 2)
            {
                //counter
                if (0 >= watchDog--)
                {
                    // no ear found, check what is left
                    u = vertices.First;
                    v = u.Next;
                    w = v.Next;

                    // Fallback when no ear is found. Three vertices whose first and third points
                    // coincide are a degenerate sliver, so they count as success with nothing
                    // added. Four vertices whose first and last points coincide (a closing
                    // duplicate) yield one final triangle. Any other leftover returns false, and
                    // the triangles already clipped stay in the list.
                    if (vertices.Count == 3)
                    {
                        if (polygon[u.Value].X == polygon[w.Value].X && polygon[u.Value].Y == polygon[w.Value].Y)
                            return true;
                    }
                    else if (vertices.Count == 4)
                    {
                        if (polygon[u.Value].X == polygon[w.Next.Value].X && polygon[u.Value].Y == polygon[w.Next.Value].Y)
                        {
                            triangles.Add(polygon[u.Value]);
                            triangles.Add(polygon[v.Value]);
                            triangles.Add(polygon[w.Value]);
                            return true;
                        }
                    }

                    return false;
                }

                // next three consecutive vertices
                u = v;
                // The linked list is walked as a ring. A null Next wraps to First, so the last and
                // first vertices can form a triangle.
                if (u == null)
                    u = vertices.First;
                v = u.Next;
                if (v == null)
                    v = vertices.First;
                w = v.Next;
                if (w == null)
                    w = vertices.First;

                if (IsEar(polygon, u, v, w, vertices))
                {// Clip the ear
                    triangles.Add(polygon[u.Value]);
                    triangles.Add(polygon[v.Value]);
                    triangles.Add(polygon[w.Value]);

                    vertices.Remove(v);
                    remaining--;
                    watchDog = 2 * remaining; // Reset the counter
                    // The 5000000 threshold is in ticks of 100 ns, so progress is raised at most
                    // about every 0.5 s. The counter is the total number of ears clipped since
                    // Encoder reset it.
                    mConversionCounter++;

                    // update progress every half second
                    if (mStartTick + 5000000 <= DateTime.Now.Ticks && ConversionStateChanged != null)
                    {
                        ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                        args.ConversionCounter = mConversionCounter;
                        args.Progress = ConversionProgress.Running;
                        ConversionStateChanged(this, args);
                        mStartTick = DateTime.Now.Ticks;
                    }

                    // The cursor steps back to u, so the next pass tests u's vertex again with its
                    // new neighbour after v was removed.
                    v = u;
                }
            }

            return true;
        }
        #endregion
        #endregion
    }// end class...

    #endregion
}//end namespace...
