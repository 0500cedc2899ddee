/*
 * Abstract base for the engine's draw data. Each instance takes a sequential ID from a static
 * counter, which also tracks how many are still undisposed. Dirty flags for vertex, instance and
 * index data are left for consumers to read and clear. Dispose() suppresses finalization and then
 * runs Dispose(bool), which calls the overridable DisposeTextures hook; UnDispose reverses that.
 * Static helpers dispose a DrawData, a list, or a mesh chain, and the DisposeAndNull overloads
 * clear the caller's reference first.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Windows.Threading;

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using Device = SharpDX.Direct3D11.Device;
using Buffer = SharpDX.Direct3D11.Buffer;
using DataBox = SharpDX.DataBox;
using DataStream = SharpDX.DataStream;
using System.Collections.Concurrent;

using RenderingEngineBase;

using ElvaRo.WPF.GDIplus;
using ElvaRo.WPF.ChartingForWPF.Views;
using ElvaRo.WPF.ChartingForWPF.Marker;
using ElvaRo.WPF.ChartingForWPF.Tools;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.GDIDrawer;
using ElvaRo.WPF.Instancing.MeshObjects;
using ElvaRo.WPF.ChartingForWPF.Forms;
using ElvaRo.WPF.Instancing;
using ElvaRo.RenderingDefinitions;

using ElvaRo.RenderingEngine.StateTree;
using ElvaRo.RenderingEngine.StateTree.v2;

namespace ElvaRo.RenderingEngine
{
    internal abstract class DrawData : IDDContainer, IDisposable
    {
        #region Private properties (for debugging)

        /// <summary>
        /// Only the constructor increments this, so it equals the ID of the newest instance; the
        /// third instance created gets ID 3.
        /// </summary>
        static ulong m_ulCountTotal = 0;
        /// <summary>
        /// Goes up in the constructor and down on each Dispose(bool) call.
        /// </summary>
        static ulong m_ulCountUndisposed = 0;

        #endregion

        #region Internal variables
        internal int
            LinePatternScale = 1; //Used with DashPattern.
        internal static readonly bool
            m_bDebugCreateStackEnabled = false; //! For debugging only, debug drawData creation and disposing
        internal string m_strDebugType;
        #endregion
        #region Protected variables
        protected string
            m_Name = "";
        #endregion
        #region Private variables
        private bool
            m_bDisposed = false,
            m_bFinalized = false;
        private ulong
            m_ID = 0;

        private static bool m_DebugBreakOnProblems = true;

        private bool m_VertexDataDirty = false;
        private bool m_bInstanceDataDirty = false;
        /// <summary>
        /// Starts true while the vertex and instance flags start false, so index data counts as
        /// changed until a consumer clears the flag.
        /// </summary>
        private bool m_bIndexDataDirty = true;


        #endregion

        /// <summary>
        /// Virtual so subclasses can extend it; the base sets only the vertex flag.
        /// </summary>
        public virtual void MarkVertexDataDirty() { m_VertexDataDirty = true; }

        public bool VertexDataDirty { get => m_VertexDataDirty; set => m_VertexDataDirty = value; }
        public bool InstanceDataDirty { get => m_bInstanceDataDirty; set => m_bInstanceDataDirty = value; }
        public bool IndexDataDirty { get => m_bIndexDataDirty; set => m_bIndexDataDirty = value; }

        #region Debug Stacks

        public System.Diagnostics.StackTrace m_DebugCreateStackTrace = null;
        public System.Diagnostics.StackTrace m_DebugDisposeStackTrace = null;

        #endregion

        #region Init
        /// <summary>
        /// Assigns a unique ID and updates the instance counters.
        /// </summary>
        protected DrawData()
        {
            // Pre-increment makes the first ID 1.
            m_ID = ++m_ulCountTotal;
            m_ulCountUndisposed += 1;
        }
        #endregion

        /// <summary>
        /// The base returns null; only subclasses that override this produce a copy.
        /// </summary>
        public virtual DrawData Copy()
        {
            return null;
        }

        #region Dispose
        public void Dispose()
        {
            // Finalization is suppressed before disposing; UnDispose re-registers it if the object
            // is revived.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        public virtual void UnDispose()
        {
            if (m_bDisposed)
            {
                m_bDisposed = false;
                // Needed because Dispose() suppressed finalization for this object.
                GC.ReRegisterForFinalize(this);
            }
            else
            {
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            m_ulCountUndisposed -= 1;
            m_bDisposed = true;

            // Textures are released only when disposing is true, while the counter and flag above
            // change in either case.
            if (disposing)
            {
                DisposeTextures();
            }
        }

        public bool Disposed
        {
            get { return m_bDisposed; }
        }

        public void DisposeDrawData()
        { Dispose(); }

        /// <summary>
        /// Empty hook that subclasses override to free their textures during Dispose(true).
        /// </summary>
        public virtual void DisposeTextures()
        {
        }

        #endregion

        #region Debug methods

        [System.Diagnostics.Conditional("DEBUG")]
        public void AssertIfInvalid()
        {
            bool shouldBeValid = !m_bDisposed && !m_bFinalized;
        }

        public virtual bool IsValid(bool verticeCheck = false)
        {
            return true;
        }

        /// <summary>
        /// False for NaN and for positive or negative infinity; for example 1f/0f gives false and
        /// 0.5f gives true.
        /// </summary>
        public static bool IsFloatValid(float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value)) { return false; }
            return true;
        }

        public void PrintDebugStacks()
        {
        }

        #endregion

        public static void Dispose(object dd)
        {
            if (dd == null) return;
            // The DrawData check comes first, so an object that is both DrawData and IList is
            // disposed as DrawData.
            if (dd is DrawData) (dd as DrawData).Dispose();
            else if (dd is IList)
            {
                foreach (object X in dd as IList)
                {
                    // A foreach variable cannot be passed by ref, hence the copy. Each element
                    // goes back through Dispose, so nested lists are emptied too and null elements
                    // are skipped.
                    object Y = X;
                    DisposeAndNull(ref Y);
                }
                (dd as IList).Clear();
            }
            else if (dd is EngineMesh)
            {
                // Follows Next through the chain, disposing and clearing each node's DrawData; the
                // nodes themselves are kept.
                for (EngineMesh me = dd as EngineMesh; me != null; me = me.Next)
                {
                    if (me.DrawData != null)
                    {
                        me.DrawData.Dispose();
                        me.DrawData = null;
                    }
                }
            }
            else
            {
                // Any other non-null type is rejected rather than ignored.
                throw new ArgumentException("Could not dispose the given object as it's type was not identified!");
            }
        }

        public static void DisposeAndNull(ref object dd)
        {
            // The caller's variable is cleared before disposing, so it ends up null even if
            // Dispose throws.
            object dd0 = dd;
            dd = null;
            Dispose(dd0);
        }

        public static void DisposeAndNull(ref DrawData dd)
        {
            DrawData dd0 = dd;
            dd = null;
            // The cast routes through the static object overload, which sends a DrawData to its
            // instance Dispose.
            Dispose((object)dd0);
        }

        /// <summary>
        /// Mainly used for debugging purposes.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                // NameChanged fires only on a real change; assigning the same name does nothing.
                if (m_Name != value)
                {
                    m_Name = value;
                    NameChanged();
                }
            }
        }

        /// <summary>
        /// Empty hook called by the Name setter after a change.
        /// </summary>
        protected virtual void NameChanged() { }
    }
}
