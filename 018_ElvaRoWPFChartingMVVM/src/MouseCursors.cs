/*
 * Supplies the mouse cursors a chart uses for dragging, zooming, panning, splitting, rotating and
 * 3D scrolling, all as static read-only properties. The static constructor builds a resource name
 * for each custom cursor from the namespace of PointDouble and loads it once from resources
 * embedded in this assembly. The other properties pass through stock WPF cursors. A custom cursor
 * whose resource is missing or fails to load stays null, so callers of those properties must cope
 * with null, and Default returns null outright.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.IO;


using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{  /// <summary>
 /// LightningChart specific mouse cursors.
 /// </summary>
    [Description("LightningChart specific mouse cursors.")]
    public class MouseCursors 
        {
            /// <summary>
            /// Runs once, before any static member is first used, and is the only place the
            /// readonly cursor fields can be set. Each field is loaded here and never reloaded, so
            /// a failed load stays null for the life of the process.
            /// </summary>
            static MouseCursors()
            {
                // The resource names are this namespace plus a file name, for example
                // "<namespace>.ZoomXAxis.cur". A cursor is found only if it is embedded under
                // exactly that name; an embedded file whose manifest name differs loads as null
                // without any error.
                string dd = (new PointDouble()).GetType().Namespace;
                _DragDrop = LoadCursor(dd + ".DragDrop.cur");
                _DragDropAdd = LoadCursor(dd + ".DragDropAdd.cur");
                _ZoomX = LoadCursor(dd + ".ZoomXAxis.cur");
                _ZoomY = LoadCursor(dd + ".ZoomYAxis.cur");
                _ZoomXY = LoadCursor(dd + ".Zoom.cur");
                _Pan = LoadCursor(dd + ".Hand.cur");
                _PanX = LoadCursor(dd + ".MoveHoriz.cur");
                _PanY = LoadCursor(dd + ".MoveVert.cur");
                _VSplit = LoadCursor(dd + ".ResizeV.cur");
                _HSplit = LoadCursor(dd + ".ResizeH.cur");
                _Rotate = LoadCursor(dd + ".Rotate.cur");
                _Scroll3D = LoadCursor(dd + ".Scroll3D.cur");

            }

            /// <summary>
            /// Returns the cursor built from the named embedded resource, or null when no such
            /// resource exists or loading throws.
            /// </summary>
            private static Cursor LoadCursor(string name)
            {
                Cursor c = null;
              
                try
                {
                    // The executing assembly is the one holding this class, so the cursor files
                    // must be embedded here, not in the calling application.
                    System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    

                    // GetManifestResourceStream returns null for an unknown name, and the check
                    // below turns that into a null cursor instead of an exception.
                    System.IO.Stream myStream = myAssembly.GetManifestResourceStream(name);
                    if (myStream != null)
                    {
                        c = new Cursor(myStream);
                        myStream.Close();
                    }
                }
                catch {}
                return c;
            }
           
            /// <summary>
            /// Drag'n'drop cursor.
            /// </summary>
            [Description("Drag'n'drop cursor.")]
            public static Cursor DragDrop
            {
                get
                {
                    // Null if DragDrop.cur could not be loaded.
                    return _DragDrop;
                }
            } static readonly Cursor _DragDrop;
        
            /// <summary>
            /// Drag'n'drop cursor with plus sign.
            /// </summary>
            [Description("Drag'n'drop cursor with plus sign.")]
            public static Cursor DragDropAdd
            {
                get
                {
                    return _DragDropAdd;
                }
            } static readonly Cursor _DragDropAdd;

        
            /// <summary>
            /// Cross.
            /// </summary>
            [Description("Cross.")]
            public static Cursor Cross
            {
                get
                {
                    // Unlike the custom cursors, this and the other stock properties never return
                    // null, because they read shared instances from System.Windows.Input.Cursors.
                    return Cursors.Cross;
                }
            }

        
            /// <summary>
            /// ScrollNS.
            /// </summary>
            [Description("ScrollNS.")]
            public static Cursor ScrollNS
            {
                get
                {
                    // Returns the same stock cursor as SizeNS.
                    return Cursors.SizeNS;
                }
            }

        
               
            /// <summary>
            /// SizeWE.
            /// </summary>
            [Description("SizeWE.")]
            public static Cursor SizeWE
            {
                get
                {
                    return Cursors.SizeWE;
                }
            }
         
            /// <summary>
            /// SizeNS.
            /// </summary>
            [Description("SizeNS.")]
            public static Cursor SizeNS
            {
                get
                {
                    return Cursors.SizeNS;
                }
            }

            /// <summary>
            /// SizeNESW.
            /// </summary>
            [Description("SizeNESW.")]
            public static Cursor SizeNESW
            {
                get
                {
                    return Cursors.SizeNESW;
                }
            }
            
            /// <summary>
            /// SizeNWSE.
            /// </summary>
            [Description("SizeNWSE.")]
            public static Cursor SizeNWSE
            {
                get
                {
                    return Cursors.SizeNWSE;
                }
            }
 
            /// <summary>
            /// NoMoveHoriz.
            /// </summary>
            [Description("NoMoveHoriz.")]
            public static Cursor NoMoveHoriz
            {
                get
                {
                    // Maps to the stock ScrollWE cursor.
                    return Cursors.ScrollWE;
                }
            }

            /// <summary>
            /// No.
            /// </summary>
            [Description("No.")]
            public static Cursor No
            {
                get
                {
                    return Cursors.No;
                }
            }

            /// <summary>
            /// VSplit cursor.
            /// </summary>
            [Description("VSplit cursor.")]
            public static Cursor VSplit
            {
                get
                {
                    // Loaded from ResizeV.cur, and null if that failed.
                    return _VSplit;
                }
            } static readonly Cursor _VSplit;

            /// <summary>
            /// HSplit cursor.
            /// </summary>
            [Description("HSplit cursor.")]
            public static Cursor HSplit
            {
                get
                {
                    // Loaded from ResizeH.cur, and null if that failed.
                    return _HSplit;
                }
            } static readonly Cursor _HSplit;
        
        /// <summary>
            ///Default cursor.
            /// </summary>
            [Description("Default cursor.")]
            public static Cursor Default
            {
                get
                {
                    // Null on a WPF element's Cursor property means the element sets no cursor of
                    // its own, so the one inherited from its parent or the system default is
                    // shown.
                    return null;
                }
            }


            /// <summary>
            ///Hand.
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
            ///Zoom in X dimension.
            /// </summary>
            [Description("Zoom in X dimension.")]
            public static Cursor ZoomX
            {
                get
                {
                    // Loaded from ZoomXAxis.cur, and null if that failed.
                    return _ZoomX;
                }
            } static readonly Cursor _ZoomX;




        /// <summary>
            ///Zoom in Y dimension.
            /// </summary>
            [Description("Zoom in Y dimension.")]
            public static Cursor ZoomY
            {
                get
                {
                    // Loaded from ZoomYAxis.cur, and null if that failed.
                    return _ZoomY;
                }
            } static readonly Cursor _ZoomY;

            /// <summary>
            /// Zoom in bot X and Y dimension.
            /// </summary>
            [Description("Zoom in bot X and Y dimension.")]
            public static Cursor ZoomXY
            {
                get
                {
                    // Loaded from Zoom.cur, and null if that failed.
                    return _ZoomXY;
                }
            } static readonly Cursor _ZoomXY;
            
            /// <summary>
            /// Pan cursor.
            /// </summary>
            [Description("Pan cursor.")]
            public static Cursor Pan
            {
                get
                {
                    // Loaded from the custom Hand.cur resource, which is a separate cursor from
                    // the stock one returned by Hand.
                    return _Pan;
                }
            } static readonly Cursor _Pan;


            /// <summary>
            /// Pan X cursor.
            /// </summary>
            [Description("Pan Y cursor.")]
            public static Cursor PanX
            {
                get
                {
                    // Loaded from MoveHoriz.cur, and null if that failed.
                    return _PanX;
                }
            } static readonly Cursor _PanX;

            /// <summary>
            /// Pan Y cursor.
            /// </summary>
            [Description("Pan Y cursor.")]
            public static Cursor PanY
            {
                get
                {
                    // Loaded from MoveVert.cur, and null if that failed.
                    return _PanY;
                }
            } static readonly Cursor _PanY;


            /// <summary>
            /// Rotation cursor.
            /// </summary>
            [Description("Rotation cursor.")]
            public static Cursor Rotate
            {
                get
                {
                    // Loaded from Rotate.cur, and null if that failed.
                    return _Rotate;
                }
            } static readonly Cursor _Rotate;

            /// <summary>
            /// 3D scrolling cursor.
            /// </summary>
            [Description("3D scrolling cursor.")]
            public static Cursor Scroll3D
            {
                get
                {
                    return _Scroll3D;
                }
            }
            /// <summary>
            /// Set only in the static constructor from Scroll3D.cur, and null if that resource was
            /// missing or unreadable.
            /// </summary>
            static readonly Cursor _Scroll3D;


            /// <summary>
            /// SizeAll cursor.
            /// Used for round view angle dragging.
            /// </summary>
            [Description("SizeAll cursor. Used for round view angle dragging.")]
            public static Cursor SizeAll
            {
                get
                {
                    // Stock four-way arrow cursor, never null.
                    return Cursors.SizeAll;
                }
            }


       
    }
}
