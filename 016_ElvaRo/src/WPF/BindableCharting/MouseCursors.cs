using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using System.IO;


namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Set of LanneRen specific mouse cursors.
	/// </summary>
	[Description("LanneRen specific mouse cursors.")]
	public class MouseCursors
	{
		/// <summary>
		/// m_cursorDefault is never assigned, so it stays null.
		/// </summary>
		private static readonly Cursor
			m_cursorDragDrop,
			m_cursorDragDropAdd,
			m_cursorZoomX,
			m_cursorZoomY,
			m_cursorZoomXY,
			m_cursorPan,
			m_cursorPanX,
			m_cursorPanY,
			m_cursorRotation,
			m_cursorSplitX,
			m_cursorSplitY,
			m_cursorScroll3D,
			m_cursorDefault;


		/// <summary>
		/// Cursors are loaded once, when any member of this class is first touched, so every chart
		/// shares the same Cursor instances.
		/// </summary>
		static MouseCursors()
		{
			// Resource names are built from the namespace of PointDouble, so moving that type to
			// another namespace breaks every lookup below.
			string strCursorLibraryNamespace = typeof(PointDouble).Namespace;

			// A missing or unreadable resource leaves the field null rather than throwing, so a
			// property below can return null.
			m_cursorDragDrop = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.DragDrop.cur");
			m_cursorDragDropAdd = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.DragDropAdd.cur");
			m_cursorZoomX = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.ZoomX.cur");
			m_cursorZoomY = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.ZoomY.cur");
			m_cursorZoomXY = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.ZoomXY.cur");
			m_cursorPan = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.Pan.cur");
			m_cursorPanX = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.PanX.cur");
			m_cursorPanY = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.PanY.cur");
			m_cursorRotation = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.Rotation.cur");
			m_cursorSplitX = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.SplitX.cur");
			m_cursorSplitY = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.SplitY.cur");
			m_cursorScroll3D = CreateCursorFromResource(strCursorLibraryNamespace + ".Resources.AxisScroll3D.cur");

		}

		#region Public cursors

		/// <summary>
		/// Custom drag-and-drop cursor. Used for moving UI-objects.
		/// </summary>
		[Description("Drag'n'drop cursor.")]
		public static Cursor DragDrop
		{
			get
			{
				return m_cursorDragDrop;
			}
		}

		/// <summary>
		/// Custom drag-and-drop cursor, showing plus sign. Used for moving UI-objects.
		/// </summary>
		[Description("Drag'n'drop cursor with plus sign.")]
		public static Cursor DragDropAdd
		{
			get
			{
				return m_cursorDragDropAdd;
			}
		}

		/// <summary>
		/// Standard cross cursor.
		/// </summary>
		[Description("Cross.")]
		public static Cursor Cross
		{
			get
			{
				return Cursors.Cross;
			}
		}

		/// <summary>
		/// Standard ScrollNS cursor.
		/// </summary>
		[Description("ScrollNS.")]
		public static Cursor ScrollNS
		{
			get { return Cursors.SizeNS; }
		}

		/// <summary>
		/// Standard SizeWE cursor.
		/// </summary>
		[Description("SizeWE.")]
		public static Cursor SizeWE
		{
			get { return Cursors.SizeWE; }
		}

		/// <summary>
		/// Standard SizeNS cursor.
		/// </summary>
		[Description("SizeNS.")]
		public static Cursor SizeNS
		{
			get { return Cursors.SizeNS; }
		}

		/// <summary>
		/// Standard SizeNESW cursor.
		/// </summary>
		[Description("SizeNESW.")]
		public static Cursor SizeNESW
		{
			get { return Cursors.SizeNESW; }
		}

		/// <summary>
		/// Standard SizeNWSE cursor.
		/// </summary>
		[Description("SizeNWSE.")]
		public static Cursor SizeNWSE
		{
			get { return Cursors.SizeNWSE; }
		}

		/// <summary>
		/// Standard NoMoveHoriz cursor.
		/// </summary>
		[Description("NoMoveHoriz.")]
		public static Cursor NoMoveHoriz
		{
			get { return Cursors.ScrollWE; }
		}

		/// <summary>
		/// Standard "no-go" cursor.
		/// </summary>
		[Description("No.")]
		public static Cursor No
		{
			get { return Cursors.No; }
		}

		/// <summary>
		/// Custom vertical split cursor.
		/// </summary>
		[Description("VSplit cursor.")]
		public static Cursor VSplit
		{
			// VSplit maps to the X split resource; swapping it with HSplit would flip the cursors
			// shown.
			get { return m_cursorSplitX; }
		}

		/// <summary>
		/// Custom horizontal split cursor.
		/// </summary>
		[Description("HSplit cursor.")]
		public static Cursor HSplit
		{
			get { return m_cursorSplitY; }
		}

		/// <summary>
		/// No cursor. Uses ie. default cursor.
		/// </summary>
		[Description("Default cursor.")]
		public static Cursor Default
		{
			// Returning null lets the element fall back to its inherited or system cursor instead
			// of forcing one.
			get { return null; }
		}

		/// <summary>
		/// Standard hand cursor.
		/// </summary>
		[Description("Hand.")]
		public static Cursor Hand
		{
			get
			{
				return Cursors.Hand;
			}
		}


		/// <summary>
		/// Custom zoom X dimension cursor.
		/// </summary>
		[Description("Zoom in X dimension.")]
		public static Cursor ZoomX
		{
			get
			{
				return m_cursorZoomX;
			}
		}

		/// <summary>
		/// Custom zoom Y dimension cursor.
		/// </summary>
		[Description("Zoom in Y dimension.")]
		public static Cursor ZoomY
		{
			get
			{
				return m_cursorZoomY;
			}
		}

		/// <summary>
		/// Custom zoom X and Y dimension cursor.
		/// </summary>
		[Description("Zoom in bot X and Y dimension.")]
		public static Cursor ZoomXY
		{
			get
			{
				return m_cursorZoomXY;
			}
		}

		/// <summary>
		/// Custom pan cursor.
		/// </summary>
		[Description("Pan cursor.")]
		public static Cursor Pan
		{
			get
			{
				return m_cursorPan;
			}
		}

		/// <summary>
		/// Custom pan cursor.
		/// </summary>
		[Description("Pan Y cursor.")]
		public static Cursor PanX
		{
			get
			{
				return m_cursorPanX;
			}
		}

		/// <summary>
		/// Custom pan cursor.
		/// </summary>
		[Description("Pan Y cursor.")]
		public static Cursor PanY
		{
			get
			{
				return m_cursorPanY;
			}
		}

		/// <summary>
		/// Custom rotation cursor.
		/// </summary>
		[Description("Rotation cursor.")]
		public static Cursor Rotate
		{
			get
			{
				return m_cursorRotation;
			}
		}

		/// <summary>
		/// Custom 3D scrolling cursor.
		/// </summary>
		[Description("3D scrolling cursor.")]
		public static Cursor Scroll3D
		{
			get
			{
				return m_cursorScroll3D;
			}
		}

		/// <summary>
		/// Standard cursor that is used for round view angle dragging.
		/// </summary>
		[Description("SizeAll cursor. Used for round view angle dragging.")]
		public static Cursor SizeAll
		{
			get
			{
				return Cursors.SizeAll;
			}
		}
		#endregion Public cursors

		/// <summary>
		/// Returns null when the resource is absent or cannot be parsed as a cursor; any exception
		/// is swallowed.
		/// </summary>
		private static Cursor CreateCursorFromResource(string resourceName)
		{
			Cursor c = null;
			// The resources are looked up in the assembly holding this class, so the .cur files
			// must be embedded there.
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			Stream stream = null;
			try
			{
				stream = executingAssembly.GetManifestResourceStream(resourceName);
				if (stream !=null)	
				{
					// The stream is read by the Cursor constructor and is closed only after that
					// succeeds; if it throws, the stream is left open.
					c = new Cursor(stream);
					stream.Close();
				}
			}
			catch
			{
				// ignore
			}
			return c;
		}
	}
}
