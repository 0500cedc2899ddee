/*
 * Hands out the chart's mouse cursors as static properties: twelve are built once from cursor
 * resources embedded in the executing assembly, and the rest forward to the stock
 * System.Windows.Forms.Cursors. The static constructor loads the twelve custom cursors through
 * LoadCursor and stores them in readonly fields, and the matching properties just return those
 * fields. LoadCursor turns a missing resource or any load error into null, so any custom cursor
 * property may return null. Callers that assign one to a control should be ready for that.
 */
namespace ElvaRo.WinForms.Charting
{
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using System.Reflection;

    [Description("LanneRen specific mouse cursors.")]
    public class MouseCursors
    {
        /// <summary>
        /// Each of these twelve fields is assigned once, in the static constructor. A field holds
        /// null when its resource was not found or failed to load.
        /// </summary>
        static readonly Cursor m_cursorDragDrop;
        static readonly Cursor m_cursorDragDropAdd;
        static readonly Cursor m_cursorZoomX;
        static readonly Cursor m_cursorZoomY;
        static readonly Cursor m_cursorZoomXY;
        static readonly Cursor m_cursorPan;
        static readonly Cursor m_cursorPanX;
        static readonly Cursor m_cursorPanY;
        static readonly Cursor m_cursorRotate;
        static readonly Cursor m_cursorVSplit;
        static readonly Cursor m_cursorHSplit;
        static readonly Cursor m_cursorScroll3D;

        /// <summary>
        /// Runs once, before the first use of any static member, so even reading a stock-cursor
        /// property such as Cross loads all twelve resources. Each resource name is the namespace
        /// of PointDouble followed by the string gtbbp.ljpln returns for the given number. The
        /// embedded cursor files must sit under that namespace for the lookup to succeed.
        /// </summary>
        static MouseCursors()
        {
            string strNamespace = new PointDouble().GetType().Namespace;
            m_cursorDragDrop = LoadCursor(strNamespace + global::gtbbp.ljpln(2020));
            m_cursorDragDropAdd = LoadCursor(strNamespace + global::gtbbp.ljpln(2012));
            m_cursorZoomX = LoadCursor(strNamespace + global::gtbbp.ljpln(1851));
            m_cursorZoomY = LoadCursor(strNamespace + global::gtbbp.ljpln(1836));
            m_cursorZoomXY = LoadCursor(strNamespace + global::gtbbp.ljpln(1793));
            m_cursorPan = LoadCursor(strNamespace + global::gtbbp.ljpln(1915));
            m_cursorPanX = LoadCursor(strNamespace + global::gtbbp.ljpln(1902));
            m_cursorPanY = LoadCursor(strNamespace + global::gtbbp.ljpln(1858));
            m_cursorRotate = LoadCursor(strNamespace + global::gtbbp.ljpln(1718));
            m_cursorVSplit = LoadCursor(strNamespace + global::gtbbp.ljpln(1710));
            m_cursorHSplit = LoadCursor(strNamespace + global::gtbbp.ljpln(1664));
            m_cursorScroll3D = LoadCursor(strNamespace + global::gtbbp.ljpln(1786));
        }

        [Description("Drag'n'drop cursor.")]
        public static Cursor DragDrop => m_cursorDragDrop;

        [Description("Drag'n'drop cursor with plus sign.")]
        public static Cursor DragDropAdd => m_cursorDragDropAdd;

        [Description("Cross.")]
        public static Cursor Cross => Cursors.Cross;

        /// <summary>
        /// Returns the same stock cursor as SizeNS.
        /// </summary>
        [Description("ScrollNS.")]
        public static Cursor ScrollNS => Cursors.SizeNS;

        [Description("SizeWE.")]
        public static Cursor SizeWE => Cursors.SizeWE;

        [Description("SizeNS.")]
        public static Cursor SizeNS => Cursors.SizeNS;

        [Description("SizeNESW.")]
        public static Cursor SizeNESW => Cursors.SizeNESW;

        [Description("SizeNWSE.")]
        public static Cursor SizeNWSE => Cursors.SizeNWSE;

        [Description("NoMoveHoriz.")]
        public static Cursor NoMoveHoriz => Cursors.NoMoveHoriz;

        [Description("No.")]
        public static Cursor No => Cursors.No;

        [Description("VSplit cursor.")]
        public static Cursor VSplit => m_cursorVSplit;

        [Description("HSplit cursor.")]
        public static Cursor HSplit => m_cursorHSplit;

        [Description("Default cursor.")]
        public static Cursor Default => Cursors.Default;

        [Description("Hand.")]
        public static Cursor Hand => Cursors.Hand;

        [Description("Zoom in X dimension.")]
        public static Cursor ZoomX => m_cursorZoomX;

        [Description("Zoom in Y dimension.")]
        public static Cursor ZoomY => m_cursorZoomY;

        [Description("Zoom in bot X and Y dimension.")]
        public static Cursor ZoomXY => m_cursorZoomXY;

        [Description("Pan cursor.")]
        public static Cursor Pan => m_cursorPan;

        [Description("Pan Y cursor.")]
        public static Cursor PanX => m_cursorPanX;

        [Description("Pan Y cursor.")]
        public static Cursor PanY => m_cursorPanY;

        [Description("Rotation cursor.")]
        public static Cursor Rotate => m_cursorRotate;

        [Description("3D scrolling cursor.")]
        public static Cursor Scroll3D => m_cursorScroll3D;

        [Description("SizeAll cursor. Used for round view angle dragging.")]
        public static Cursor SizeAll => Cursors.SizeAll;

        /// <summary>
        /// Looks the name up with GetManifestResourceStream, which needs the full name including
        /// the namespace prefix, then builds a Cursor from the stream and closes it. A missing
        /// resource gives a null stream and so a null result. Any exception from the lookup or from
        /// the Cursor constructor is swallowed and also yields null.
        /// </summary>
        private static Cursor LoadCursor(string resourceName)
        {
            Cursor cOut = null;
            Assembly ass = Assembly.GetExecutingAssembly();
            try
            {
                Stream stream = ass.GetManifestResourceStream(resourceName);
                if (stream != null)
                {
                    cOut = new Cursor(stream);
                    stream.Close();
                }
            }
            catch
            {

            }
            return cOut;
        }
    }
}
