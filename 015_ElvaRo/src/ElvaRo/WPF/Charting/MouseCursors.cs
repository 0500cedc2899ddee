using System.Windows.Input;
using System.ComponentModel;
namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// LightningChart specific mouse cursors.
	/// </summary>
	/// <remarks>
	/// <para>Note: Some of these cursors are loaded from .CUR files embedded as resources in this library.
	/// If such a resource cannot be loaded, the cursor is null.</para>
	/// </remarks>
	[Description("LightningChart specific mouse cursors.")]
	public class MouseCursors
	{
		#region Fields (12) 

		private static readonly Cursor _customCursorDragDrop;
		private static readonly Cursor _customCursorDragDropAdd;
		private static readonly Cursor _customCursorZoomX;
		private static readonly Cursor _customCursorZoomY;
		private static readonly Cursor _customCursorZoomXY;
		private static readonly Cursor _customCursorPan;
		private static readonly Cursor _customCursorPanX;
		private static readonly Cursor _customCursorPanY;
		private static readonly Cursor _customCursorRotate;
		private static readonly Cursor _customCursorVSplit;
		private static readonly Cursor _customCursorHSplit;
		private static readonly Cursor _customCursorScroll3DMode;

		#endregion Fields 

		#region Constructors (1) 

		static MouseCursors()
		{
			// The namespace is taken from a type in this assembly, so the resource names follow
			// that namespace; renaming it or moving the .cur files breaks every lookup, and the
			// affected cursors become null.
			string nameSpace = new PointDouble().GetType().Namespace;
			// Each custom cursor is loaded once in the static constructor. A cursor that fails to
			// load stays null for the lifetime of the process and is never retried.
			_customCursorDragDrop = LoadCursor(nameSpace + ".Resources.Cursors.DragDrop.cur");
			_customCursorDragDropAdd = LoadCursor(nameSpace + ".Resources.Cursors.DragDropAdd.cur");
			_customCursorZoomX = LoadCursor(nameSpace + ".Resources.Cursors.ZoomX.cur");
			_customCursorZoomY = LoadCursor(nameSpace + ".Resources.Cursors.ZoomY.cur");
			_customCursorZoomXY = LoadCursor(nameSpace + ".Resources.Cursors.ZoomXY.cur");
			_customCursorPan = LoadCursor(nameSpace + ".Resources.Cursors.Pan.cur");
			_customCursorPanX = LoadCursor(nameSpace + ".Resources.Cursors.PanX.cur");
			_customCursorPanY = LoadCursor(nameSpace + ".Resources.Cursors.PanY.cur");
			_customCursorRotate = LoadCursor(nameSpace + ".Resources.Cursors.Rotate.cur");
			_customCursorVSplit = LoadCursor(nameSpace + ".Resources.Cursors.VSplit.cur");
			_customCursorHSplit = LoadCursor(nameSpace + ".Resources.Cursors.HSplit.cur");
			_customCursorScroll3DMode = LoadCursor(nameSpace + ".Resources.Cursors.Scrolling.cur");
		}

		/// <summary>
		/// Creates cursor from embedded .CUR file.
		/// Returns null if the resource does not exist or cannot be loaded.
		/// </summary>
		private static Cursor LoadCursor(string resID)
		{
			Cursor cursor = null;
			System.Reflection.Assembly resourceAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			try
			{
				// The name must match the manifest resource name exactly, including case. When no
				// resource has that name, the stream is null and the method returns null without
				// throwing.
				System.IO.Stream stream = resourceAssembly.GetManifestResourceStream(resID);
				if (stream != null)
				{
					// The stream is closed only after the Cursor constructor returns. If the
					// constructor throws, the empty catch swallows the exception and the stream is
					// left unclosed.
					cursor = new Cursor(stream);
					stream.Close();
				}
			}
			catch
			{
			}
			// Null means no custom cursor. Callers that assign this value leave the element using
			// its default cursor.
			return cursor;
		}

		#endregion Constructors 

		#region Cursors 

		/// <summary>
		/// Drag'n'drop cursor.
		/// </summary>
		[Description("Drag'n'drop cursor.")]
		public static Cursor DragDrop
		{
			get { return _customCursorDragDrop; }
		}

		/// <summary>
		/// Drag'n'drop cursor with plus sign.
		/// </summary>
		[Description("Drag'n'drop cursor with plus sign.")]
		public static Cursor DragDropAdd
		{
			get { return _customCursorDragDropAdd; }
		}

		/// <summary>
		/// Cross.
		/// </summary>
		[Description("Cross.")]
		public static Cursor Cross
		{
			get { return Cursors.Cross; }
		}


		/// <summary>
		/// ScrollNS.
		/// </summary>
		[Description("ScrollNS.")]
		public static Cursor ScrollNS
		{
			// ScrollNS and SizeNS return the same system cursor.
			get { return Cursors.SizeNS; }
		}

		/// <summary>
		/// SizeWE.
		/// </summary>
		[Description("SizeWE.")]
		public static Cursor SizeWE
		{
			get { return Cursors.SizeWE; }
		}
		/// <summary>
		/// SizeNS.
		/// </summary>
		[Description("SizeNS.")]
		public static Cursor SizeNS
		{
			get { return Cursors.SizeNS; }
		}
		/// <summary>
		/// SizeNESW.
		/// </summary>
		[Description("SizeNESW.")]
		public static Cursor SizeNESW
		{
			get { return Cursors.SizeNESW; }
		}
		/// <summary>
		/// SizeNWSE.
		/// </summary>
		[Description("SizeNWSE.")]
		public static Cursor SizeNWSE
		{
			get { return Cursors.SizeNWSE; }
		}
		/// <summary>
		/// NoMoveHoriz.
		/// </summary>
		[Description("NoMoveHoriz.")]
		public static Cursor NoMoveHoriz
		{
			// NoMoveHoriz maps to the system ScrollWE cursor.
			get { return Cursors.ScrollWE; }
		}
		/// <summary>
		/// No.
		/// </summary>
		[Description("No.")]
		public static Cursor No
		{
			get { return Cursors.No; }
		}

		/// <summary>
		/// VSplit cursor.
		/// </summary>
		[Description("VSplit cursor.")]
		public static Cursor VSplit
		{
			get { return _customCursorVSplit; }
		}
		/// <summary>
		/// HSplit cursor.
		/// </summary>
		[Description("HSplit cursor.")]
		public static Cursor HSplit
		{
			get { return _customCursorHSplit; }
		}
		/// <summary>
		/// Default cursor.
		/// </summary>
		[Description("Default cursor.")]
		public static Cursor Default
		{
			// Null clears any cursor override, so the element falls back to the cursor it
			// inherits.
			get { return null; }
		}
		/// <summary>
		/// Hand.
		/// </summary>
		[Description("Hand.")]
		public static Cursor Hand
		{
			get { return Cursors.Hand; }
		}
		/// <summary>
		/// Zoom in X dimension.
		/// </summary>
		[Description("Zoom in X dimension.")]
		public static Cursor ZoomX
		{
			get { return _customCursorZoomX; }
		}
		/// <summary>
		/// Zoom in Y dimension.
		/// </summary>
		[Description("Zoom in Y dimension.")]
		public static Cursor ZoomY
		{
			get { return _customCursorZoomY; }
		}
		/// <summary>
		/// Zoom in bot X and Y dimension.
		/// </summary>
		[Description("Zoom in bot X and Y dimension.")]
		public static Cursor ZoomXY
		{
			get { return _customCursorZoomXY; }
		}
		/// <summary>
		/// Pan cursor.
		/// </summary>
		[Description("Pan cursor.")]
		public static Cursor Pan
		{
			get { return _customCursorPan; }
		}

		/// <summary>
		/// Pan X cursor.
		/// </summary>
		[Description("Pan Y cursor.")]
		public static Cursor PanX
		{
			get { return _customCursorPanX; }
		}

		/// <summary>
		/// Pan Y cursor.
		/// </summary>
		[Description("Pan Y cursor.")]
		public static Cursor PanY
		{
			get { return _customCursorPanY; }
		}
		/// <summary>
		/// Rotation cursor.
		/// </summary>
		[Description("Rotation cursor.")]
		public static Cursor Rotate
		{
			get { return _customCursorRotate; }
		}

		/// <summary>
		/// 3D scrolling cursor.
		/// </summary>
		[Description("3D scrolling cursor.")]
		public static Cursor Scroll3D
		{
			get { return _customCursorScroll3DMode; }
		}

		/// <summary>
		/// SizeAll cursor. Used for round view angle dragging.
		/// </summary>
		[Description("SizeAll cursor. Used for round view angle dragging.")]
		public static Cursor SizeAll
		{
			get { return Cursors.SizeAll; }
		}

		#endregion Cursors 
	}

}
