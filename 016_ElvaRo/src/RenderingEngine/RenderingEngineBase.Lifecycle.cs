/*
 * Shared lifecycle and helper layer of the rendering engine. It raises the device and message
 * events, caches engine warnings until a message listener exists and then replays them, and tracks
 * whether the WPF front buffer is available by wiring a handler to the attached D3DImageCopy.
 * SetWPFImage swaps that image, clearing the old back buffer and re-subscribing with messages
 * muted. Dispose releases the texture container, detaches the image and frees the user32 handle.
 * Most device-bound members are virtual defaults returning null, false or empty values, while
 * static helpers split work across threads, build triangle lists for fans and rings, compute
 * texture limits for non-power-of-two sizes and supply a default material.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SharpDX;
using RDPointXY = ElvaRo.RenderingDefinitions.PointFloat;
using RectRD = ElvaRo.RenderingDefinitions.RectangleRD;
using WPFBindChart = ElvaRo.WPF.BindableCharting;
using System.Collections.Generic;
using System.Security;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingDefinitions;
using SharpDX.DXGI;

namespace ElvaRo.RenderingEngine
{
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        //cache for collecting warnings until something will receive these
        List<WPFBindChart.EngineWarning> m_lInitEngineWarnings = new List<WPFBindChart.EngineWarning>();

        /// <summary>
        /// Font quality reported by FontsQuality(); starts at Mid.
        /// </summary>
        protected FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;

        /// <summary>
        /// Cleared again by OnDeserialized even though this field is serialized.
        /// </summary>
        protected string m_DebugInfo = "";

        /// <summary>
        /// Read through ForceRecreateDeviceOnResize(); being non-serialized, OnDeserialized puts it
        /// back to true.
        /// </summary>
        [NonSerialized]
        protected bool m_bForceRecreateDeviceOnResize = true;

        /// <summary>
        /// View-projection and zoom matrices start as identity and return to identity after
        /// deserialization; SetViewAndProjectionMatrix replaces the first one.
        /// </summary>
        [NonSerialized]
        protected SharpDX.Matrix m_viewAndProjectionMatrix = SharpDX.Matrix.Identity;
        [NonSerialized]
        protected SharpDX.Matrix m_ZoomMatrix = SharpDX.Matrix.Identity;

        //WPF img page flip
        bool m_bNotifyBufferChanges = true;
        /// <summary>
        /// Set to true by the FrontBufferAvailable setter on every real change; nothing in this
        /// file clears it.
        /// </summary>
        protected internal bool m_bFrontBufferAvailableChanged = true;

        /// <summary>
        /// Backing field of the ZoomRectEnabled property.
        /// </summary>
        protected bool m_ZoomRectEnabled = true;

        /// <summary>
        /// Collects initialization failures, such as the blacklisted-adapter exceptions added by
        /// CheckGpuBlacklisted; GetInitException hands out this same list.
        /// </summary>
        [NonSerialized]
        protected List<Exception> m_InitException = new List<Exception>();

        /// <summary>
        /// Holds texture objects addressed by integer ID; Dispose sets it to null, and
        /// DisposeTexture and FreeTextures check for that before touching it.
        /// </summary>
        [NonSerialized]
        protected DisposableContainer<TextureUVBase> m_TextureUVContainer = new DisposableContainer<TextureUVBase>();

        private object m_texturedisposeLock = new object();

        protected object m_lockListDeviceTextures = new object();

        /// <summary>
        /// Recreated by the constructor and by OnDeserialized, because a non-serialized field comes
        /// back null after deserialization, without its initializer.
        /// </summary>
        [NonSerialized]
        protected object m_lockCreate = new object();

        /// <summary>
        /// Returned by VSync(); vertical sync defaults to on.
        /// </summary>
        protected bool m_bVSync = true;

        /// <summary>
        /// DPI scale, starting at 1 by 1 and later set through SetDpiFactor.
        /// </summary>
        protected SizeFloat m_sizeDpiFactor = new SizeFloat(1f, 1f);

        protected IntPtr m_parentHandle = IntPtr.Zero;

        protected bool m_bDPIChanged = true;

        public virtual event EventHandler MainLoop;
        public virtual event EventHandler DeviceCreated;
        public virtual event EventHandler DeviceDestroyed;
        public virtual event EventHandler DeviceLost;
        public virtual event EventHandler DeviceReset;

        /// <summary>
        /// Each On... method raises its event only when at least one handler is attached, so
        /// raising with no subscribers does nothing.
        /// </summary>
        protected virtual void OnMainLoop(EventArgs e)
        {
            if (MainLoop != null)
                MainLoop(this, e);
        }

        protected virtual void OnDeviceCreated(EventArgs e)
        {
            if (DeviceCreated != null)
                DeviceCreated(this, e);
        }

        protected virtual void OnDeviceDestroyed(EventArgs e)
        {
            if (DeviceDestroyed != null)
                DeviceDestroyed(this, e);
        }

        protected virtual void OnDeviceLost(EventArgs e)
        {
            if (DeviceLost != null)
                DeviceLost(this, e);
        }


        protected virtual void OnDeviceReset(EventArgs e)
        {
            if (DeviceReset != null)
                DeviceReset(this, e);
        }

        /// <summary>
        /// Field-level NonSerialized keeps subscribers out of the serialized graph; while no
        /// handler is attached, EmitEngineMessage caches messages instead.
        /// </summary>
        [Description("EngineMessage event notifies about some error that has happened in the rendering engine.")]
        [field: NonSerialized]
        public virtual event EngineMessageHandler EngineMessage;

        /// <summary>
        /// Setting this acts only on a real change: it stores the value, marks
        /// m_bFrontBufferAvailableChanged and reports FrontBufferAvailable or
        /// FrontBufferNotAvailable through EngineMessage, unless SetWPFImage has muted
        /// notifications during an image swap.
        /// </summary>
        protected bool FrontBufferAvailable
        {
            get
            {
                return m_bFrontBufferAvailable;
            }
            set
            {
                if (m_bFrontBufferAvailable != value)
                {
                    m_bFrontBufferAvailable = value;
                    m_bFrontBufferAvailableChanged = true;

                    if (EngineMessage != null && m_bNotifyBufferChanges == true)
                    {
                        EngineMessage(new EngineMessageInfo(MessageSeverity.Information,
                            m_bFrontBufferAvailable ? EngineMessageType.FrontBufferAvailable : EngineMessageType.FrontBufferNotAvailable,
                            "", "", this, this, DateTime.Now));
                    }
                }
            }
        }

        //for runtime notifications
        protected void EmitEngineMessage(WPFBindChart.MessageSeverity severity, WPFBindChart.EngineMessageType type, string Description, string Details, IRenderingEngine Sender, object Source, DateTime TimeStamp)
        {
            // A listener receives the message at once; otherwise it is stored as an EngineWarning
            // without sender or source, which ReEmitInitTimeWarnings later replays with this
            // engine as both.
            if (EngineMessage != null)
            {
                EngineMessage(new EngineMessageInfo(severity, type, Description, Details, Sender, Source, TimeStamp));
            }
            else if (m_lInitEngineWarnings != null) //no EngineMsg handler under Initialize() so cache it
            {
                m_lInitEngineWarnings.Add(new WPFBindChart.EngineWarning()
                {
                    MessageSeverity = severity,
                    MessageType = type,
                    Description = Description,
                    Details = Details,
                    TimeStamp = TimeStamp
                });
            }
        }

        //EngineControlWPF.OnInitialized() must call this if emitting messages happens before listener created
        public bool ReEmitInitTimeWarnings()
        {
            // With no listener the cache is kept intact and false tells the caller nothing was
            // delivered.
            if (EngineMessage == null) { return false; }
            // Replays in the order cached, keeping each original timestamp, then empties the
            // cache, so a second call delivers nothing again.
            foreach (WPFBindChart.EngineWarning warn in m_lInitEngineWarnings)
            {
                EngineMessage(new EngineMessageInfo(warn.MessageSeverity, warn.MessageType, warn.Description, warn.Details, this, this, warn.TimeStamp));
                
            }
            m_lInitEngineWarnings.Clear();
            return true;
        }

        public void SetZoomRect(RDPointXY Point, RDPointXY Scale)
        {
            // Passes the point as x and y and the scale as w and h to the four-float overload.
            SetZoomRect(Point.X, Point.Y, Scale.X, Scale.Y);
        }

        public void SetZoomRect(float x, float y, float w, float h)
        {
        }

        public virtual bool ZoomRectEnabled
        {
            get {return m_ZoomRectEnabled;}
            set { m_ZoomRectEnabled = value; }
        }

        /// <summary>
        /// Read-only view of m_uiFrameCount.
        /// </summary>
        public uint FrameCount
        {
            get {return m_uiFrameCount;}
        }

        /// <summary>
        /// Splits countItems into contiguous ranges, one per thread, with no more threads than
        /// items; the remainder adds one extra item to each of the first ranges. Example: 10 items
        /// over 4 threads gives 10 / 4 = 2 with remainder 2, so counts 3, 3, 2, 2 at starts 0, 3,
        /// 6, 8.
        /// </summary>
        protected static ArrayProcessThreadInfo[] DivideArrayForThreads(int countItems, int maxThreadCount)
        {
            // Divide into equal parts, at least one element per thread.
            int maxThreads = maxThreadCount;
            if (countItems < maxThreads)
            {
                maxThreads = countItems;
            }

            int countEqualPart = countItems / maxThreads;
            int countRest = countItems - maxThreads * countEqualPart;

            ArrayProcessThreadInfo[] aInfo = new ArrayProcessThreadInfo[maxThreads];
            int startIndex = 0;
            for (int i = 0; i < maxThreads; i++)
            {
                aInfo[i].Count = countEqualPart;
                if (countRest > 0)
                {
                    aInfo[i].Count++;
                    countRest--;
                }
                aInfo[i].StartIndex = startIndex;
                // Each range starts where the previous one ended, so the ranges cover every item
                // with no gap or overlap.
                startIndex += aInfo[i].Count;
            }

            return aInfo;
        }

        /// <summary>
        /// Divide the specified items into equal parts, each part's item count is multiple of the specified alignment.
        /// </summary>
        /// <param name="countItems"></param>
        /// <param name="maxThreadCount"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        internal static ArrayProcessThreadInfo[] DivideArrayForThreads(int countItems, int maxThreadCount, int alignment)
        {
            // Drops the trailing items that don't fill a whole alignment block, e.g. 23 items with
            // alignment 3 keeps 21.
            countItems -= countItems % alignment;
            if (countItems <= 0)
            {
                // Fewer items than one block leaves nothing to split, so an empty array is
                // returned.
                return new ArrayProcessThreadInfo[0];
            }

            // Splits in block units and scales back: 7 blocks over 4 threads give 2, 2, 2, 1
            // blocks, that is 6, 6, 6, 3 items at starts 0, 6, 12, 18; items 21 and 22 fall in no
            // range.
            ArrayProcessThreadInfo[] aInfo = DivideArrayForThreads(countItems / alignment, maxThreadCount);
            int maxThreads = aInfo.Length;

            // Starts must be recomputed because scaling the counts moves every later start; the
            // first start is 0 from the base split.
            int startIndex = aInfo[0].StartIndex;
            for (int i = 0; i < maxThreads; i++)
            {
                aInfo[i].StartIndex = startIndex;
                aInfo[i].Count *= alignment;

                startIndex += aInfo[i].Count;
            }

            return aInfo;
        }

        protected bool IsBlackListed(int VID, int PID, out string Reason)
        {
            // The first rule whose vendor matches wins, and a negative ProductID in a rule matches
            // every product of that vendor. A miss relies on Find's default result having Valid
            // false, and Reason is then empty.
            AdapterBlacklistInfo item = m_listBlacklistedAdapters.Find(p => p.VendorID == VID && (p.ProductID < 0 || p.ProductID == PID));
            if (item.Valid == true)
            {
                Reason = item.RuleDescription;
                return true;
            }

            Reason = "";
            return false;
        }

        /// <summary>
        /// A blacklisted adapter is both reported as an Information message and recorded in
        /// m_InitException; true means the adapter was rejected.
        /// </summary>
        protected bool CheckGpuBlacklisted(int vendorId, int deviceId, string description)
        {
            string reason;
            if (IsBlackListed(vendorId, deviceId, out reason) == true)
            {
                EmitEngineMessage(WPFBindChart.MessageSeverity.Information, EngineMessageType.RenderingDeviceBlacklisted,
                    "GPU not accepted to be used as rendering device due to blacklisting.",
                    string.Format("Adapter {3} with VID: {1} & PID: {2} not accepted to be used as rendering device due to blacklisting for the reason of '{0}'. " +
                    "This is reported for debug purposes, and should not cause any trouble.",
                    reason, vendorId, deviceId, description), this, this, DateTime.Now);

                m_InitException.Add(new EngineException(EngineMessageType.RenderingDeviceBlacklisted, reason, DateTime.Now));
                return true;
            }
            return false;
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_DebugInfo = "";
            m_bForceRecreateDeviceOnResize = true;
            m_viewAndProjectionMatrix = SharpDX.Matrix.Identity;
            m_ZoomMatrix = SharpDX.Matrix.Identity;
            m_InitException = new System.Collections.Generic.List<System.Exception>();
            m_TextureUVContainer = new DisposableContainer<TextureUVBase>();
            m_lockCreate = new object();
        }

        private void AddD3DImageEventHandler()
        {
            // Unsubscribing before subscribing means repeated calls leave exactly one
            // subscription; the current front-buffer state is then read from the image, or set
            // false with no image.
            if (m_d3dImageWPF != null)
            {
                ((D3DImageCopy)m_d3dImageWPF).IsFrontBufferAvailableChanged -= OnIsFrontBufferAvailableChanged;
                //should be the only one
                ((D3DImageCopy)m_d3dImageWPF).IsFrontBufferAvailableChanged += OnIsFrontBufferAvailableChanged;
                FrontBufferAvailable = m_d3dImageWPF.IsFrontBufferAvailable;
            }
            else
            {
                FrontBufferAvailable = false;
            }
        }

        /// <summary>
        /// Detaches the handler and marks the front buffer unavailable whether or not an image was
        /// attached.
        /// </summary>
        private void RemoveD3DImageEventHandler()
        {
            if (m_d3dImageWPF != null)
            {
                ((D3DImageCopy)m_d3dImageWPF).IsFrontBufferAvailableChanged -= OnIsFrontBufferAvailableChanged;
            }
            FrontBufferAvailable = false;
        }

        public virtual void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A false new value is taken as is; on true the state is re-read from the image, and
            // with no image it stays false.
            if((bool)e.NewValue == true && m_d3dImageWPF != null)
            {
                FrontBufferAvailable = m_d3dImageWPF.IsFrontBufferAvailable;
            }
            else
            {
                FrontBufferAvailable = false;
            }
        }

        public RenderingEngineBase()
        {
            // Environment detection runs first, then the DPI factor is reset to 1 by 1 with
            // m_bDpiAware as it stands after that detection.
            DetermineEnvironment();
            SetDpiFactor(1, 1, m_bDpiAware);
            m_lockCreate = new object();
        }

        /// <summary>
        /// Initializes the engine.
        /// </summary>
        /// <param name="parentControl">Control to render to.</param>
        /// <param name="initSettings">Engine initialization settings.</param>
        /// <returns>True this engine has better priority than the next most
        /// preferred engine.</returns>
        public virtual bool Initialize(object parentControl, EngineInitSettings initSettings)
        {
            // Base version only applies the DPI and headless settings and returns false; a derived
            // engine returns its own priority.
            SetDpiFactor(initSettings.sizeDPIFactor.Width, initSettings.sizeDPIFactor.Width, initSettings.DpiAware);

            HeadlessMode = initSettings.HeadlessMode;
            return false;
        }

        /// <summary>
        /// Disposes item when it implements IDisposable and always resets the caller's variable to
        /// default, so the same reference can't be disposed twice through it.
        /// </summary>
        public static void DisposeItem<T>(ref T item)
        {
            var objD = item as IDisposable;
            if (objD != null)
            {
                objD.Dispose();
            }
            item = default(T);

        }

        public void Dispose()
        {
            // m_bDisposing is set before cleanup starts, and the finalizer is suppressed because
            // the cleanup runs here.
            m_bDisposing = true;
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool Disposing)
        {

            if (Disposing)
            {
                if (m_TextureUVContainer != null)
                    m_TextureUVContainer.Dispose();

                // Passing null detaches the image handlers and releases its back buffer. Only an
                // engine holding an image calls it: its body names WPF types, which Mono (no
                // PresentationCore) cannot compile, and with no image it returns at once anyway.
                if (m_d3dImageWPF != null)
                    SetWPFImage(null);
            }
            // These are cleared whether Disposing is true or false, so a later call finds nothing
            // left to release.
            m_TextureUVContainer = null;

            // Explicitly release dynamic link library to specially prevent memory errors,
            // when trying to use same DLL for second time in same process
            // A zero handle was never loaded (under Mono, whose kernel32 has no FreeLibrary, it stays zero).
            if (m_pToLibraryUser32 != IntPtr.Zero)
                FreeLibrary(m_pToLibraryUser32);
            m_pToLibraryUser32 = IntPtr.Zero;
            m_d3dImageWPF = null;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers also see exceptions added later.
        /// </summary>
        public System.Collections.Generic.List<Exception> GetInitException()
        {
            return m_InitException;
        }
        /// <summary>
        /// Also the live list; it is empty again after a successful ReEmitInitTimeWarnings.
        /// </summary>
        public System.Collections.Generic.List<WPFBindChart.EngineWarning> GetInitWarnings()
        {
            return m_lInitEngineWarnings;
        }

        public virtual bool IsWPFControl()
        {
            return m_bIsWPFControl;
        }

        public bool UseAuxSurface()
        {
            return m_bUseAuxSurface;
        }

        public bool UseSaveSurface()
        {
            return m_bUseSaveSurface;
        }

        /// <summary>
        /// Sets the size of the margins on each edge of the drawing area.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        public void SetMargins(int left, int top, int right, int bottom)
        {
            // Values are only stored, with no range check, so negative margins pass through.
            m_iMarginLeft = left;
            m_iMarginTop = top;
            m_iMarginRight = right;
            m_iMarginBottom = bottom;
        }

        /// <summary>
        /// Sets the D3DImageWPF, which is the destination interface for rendering on WPF surface.
        /// </summary>
        /// <param name="image">The resultant image host.</param>
        public void SetWPFImage(Object image)
        {
            // Setting the same object again does nothing, leaving the handler and back buffer
            // untouched.
            if (m_d3dImageWPF == image)
                return;

            // Mutes FrontBufferAvailable messages while the old image is detached and the new one
            // attached, so the swap reports no transitions; the state and its change flag still
            // update.
            m_bNotifyBufferChanges = false;

            if (m_d3dImageWPF != null)
            {
                RemoveD3DImageEventHandler();
                // The old image's back buffer is set to zero inside Lock/Unlock, so that image no
                // longer refers to this engine's surface.
                if (m_d3dImageWPF.GetBackBuffer() != null)
                {
                    m_d3dImageWPF.Lock();
                    m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    m_d3dImageWPF.Unlock();
                }
            }
            // Anything that isn't a D3DImageCopy, including null, leaves the engine with no image
            // and the front buffer marked unavailable.
            m_d3dImageWPF = image as D3DImageCopy;
            OnWpfImageChange();

            m_bNotifyBufferChanges = true;
        }

        /// <summary>
        /// The base version only attaches the front-buffer handler, so an override that skips the
        /// base call loses front-buffer tracking.
        /// </summary>
        protected virtual void OnWpfImageChange()
        {
            AddD3DImageEventHandler();
        }



        /// <summary>
        /// Boolean for each of render feasibility, based on the availability of frontbuffer, valid device with/out reason..
        /// </summary>
        /// <returns>true if no-frontbuffer and device is lost but should reset this cycle</returns>
        public virtual bool IsValidDevice()
        {
            // Base default: no device exists, so false.
            return false;
        }


        /// <summary>
        /// Changes the behavior of the engine when resizing the graphics area.
        /// </summary>
        /// <param name="value">Recreate the device only when the width, height or background color is different, 
        /// or when there is no currently instantiated device.
        /// If false, just reset device on each resize</param>
        public virtual void SetForceRecreateDeviceOnResize(bool value)
        {
            m_bForceRecreateDeviceOnResize = value;
        }

        public bool ForceRecreateDeviceOnResize()
        {
            return m_bForceRecreateDeviceOnResize;
        }

        /// <summary>
        /// Deciphers the AA setting from UserPreference enum to boolean type
        /// </summary>
        /// <returns></returns>
        public virtual bool AntiAliasActive()
        {
            // Only the Enabled state counts; every other AntialiasState value reads as off.
            return (m_AntiAliasState == AntialiasState.Enabled);
        }

        public uint AntiAliasFactor()
        {
            return m_uiAntiAliasFactor;
        }


        public FontsRenderingQuality FontsQuality()
        {
            return m_fontsQuality;
        }


        public virtual bool VSync()
        {
            return m_bVSync;
        }

        public virtual int GetSamplerState(int slot, SamplerState ss)
        {
            // Base default of -1, with no sampler state to look up.
            return -1;
        }

        /// <summary>
        /// For extracting the device type (AMD/NVidia etc),driver, version,
        /// description... to the UI e.g. in TraceView to know what device 
        /// engine is using
        /// </summary>
        /// <returns></returns>
        public virtual RenderDeviceInfo GetRenderDeviceInfo()
        {
            return new RenderDeviceInfo();
        }

        public virtual Object GetDevice()
        {
            return null;
        }


        public virtual bool CurrentEffectLoaded()
        {
            return false;
        }


        public virtual Object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
        {
            return null;
        }



        public virtual void SetViewAndProjectionMatrix(SharpDX.Matrix matrix)
        {
            // Only stored; the base engine does not apply the matrix itself.
            m_viewAndProjectionMatrix = matrix;


        }

        public virtual RectRD GetClipRect()
        {
            return new RectRD();
        }

        protected virtual void FreeTextures()
        {
            // After Dispose has set the container to null, this does nothing.
            if (m_TextureUVContainer != null)
                m_TextureUVContainer.FreeItems(false);
        }


        public virtual DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            // Base version yields no draw data and zero vectors; the torus and axis variants below
            // do the same.
            vectorCenter = new Vector3();
            vectorDirectionStart = new Vector3();
            vectorDirectionEnd = new Vector3();
            return null;
        }

        public virtual DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height, float cornerRadiusOuter, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            vectorCenter = new Vector3();
            vectorDirectionStart = new Vector3();
            vectorDirectionEnd = new Vector3();
            return null;
        }

        public virtual void Initialize3DAxisDrawData(int iAxisColor, int iNibColorBegin, int iNibColorEnd, int iAxisVertexCount, bool reversed, out DrawData ddAxis, out DrawData ddNibBegin, out DrawData ddNibEnd)
        {
            ddAxis = null;
            ddNibBegin = null;
            ddNibEnd = null;
        }

        public static PointFloatColored[] TriangulateCircleList(PointFloat center, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, 
                                                                float angle, SharpDX.Vector2[] aEdge, int color1, int color2, GradientFillPoint gradientFill)
        {
            // Builds a triangle fan: for each edge offset, one triangle of the center, that edge
            // point and the next one, the last wrapping to the first, so n offsets give 3n
            // vertices. The center takes color1, rim points take color2, or color1 when
            // gradientFill is None.
            int triangleCount = aEdge.Length;

            PointFloatColored[] aPoint = new PointFloatColored[triangleCount * 3];


            int colorI = color1;
            int colorO = color2;
            if (gradientFill == GradientFillPoint.None)
                colorO = colorI;

            int index = 0;
            for (int i = 0; i < triangleCount; i++)
            {

                aPoint[index].X = center.X;
                aPoint[index].Y = center.Y;
                aPoint[index].Color = colorI;
                index++;
                aPoint[index].X = center.X + aEdge[i].X;
                aPoint[index].Y = center.Y + aEdge[i].Y;
                aPoint[index].Color = colorO;
                index++;
                int i2 = i + 1;
                // Wraps the last triangle back to the first edge point to close the fan.
                if (i == triangleCount - 1)
                    i2 = 0;
                aPoint[index].X = center.X + aEdge[i2].X;
                aPoint[index].Y = center.Y + aEdge[i2].Y;
                aPoint[index].Color = colorO;
                index++;
            }


            return aPoint;
        }

        public static PointFloatColored[] TriangulateSector(RDPointXY centerPoint, TextureUVBase texture, bool antialiasing, float width,
                                                            float height, float borderWidth, float angle, out SharpDX.Vector2[] edgePoints, int color1)
        {
            // Builds a ring between an outer ellipse of width by height and an inner one inset by
            // borderWidth, each segment split into two triangles. Segment count grows with the
            // square root of width plus height: width 40 and height 60 give 4 + 2 * 10 = 24
            // segments, so 144 vertices.
            int triangleCount = 4 + 2 * (int)Math.Sqrt((height + width));
            
            SharpDX.Vector2[] aPointOuter = new SharpDX.Vector2[triangleCount];
            SharpDX.Vector2[] aPointInner = new SharpDX.Vector2[triangleCount];
            float wHalf = width / 2.0f;
            float hHalf = height / 2.0f;
            float wInnerHalf = (width - borderWidth * 2) / 2.0f;
            float hInnerHalf = (height - borderWidth * 2) / 2.0f;
            float PI = 3.14159265f;
            float currentAngle = 0f;

            for (int i = 0; i < triangleCount; i++)
            {
                // a2 runs from -π up to just below π; cosAngle holds a Taylor polynomial for
                // sin(a2) and sinAngle one for cos(a2), so at a2 = -π the first point sits near
                // (-wHalf, 0).
                float a2 = currentAngle - PI;
                float cosAngle = (float)(a2 - a2 * a2 * a2 / 6 + a2 * a2 * a2 * a2 * a2 / 120 - a2 * a2 * a2 * a2 * a2 * a2 * a2 / 5040 + a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 / (362880) - a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 / (39916800));
                float sinAngle = (float)(1 - a2 * a2 / 2 + a2 * a2 * a2 * a2 / 24 - a2 * a2 * a2 * a2 * a2 * a2 / 720 + a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 / 40320 - a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 * a2 / 3628800);

                aPointInner[i].X = sinAngle * wInnerHalf;
                aPointInner[i].Y = cosAngle * hInnerHalf;
                aPointOuter[i].X = sinAngle * wHalf;
                aPointOuter[i].Y = cosAngle * hHalf;
                // Angle for the next point: point i lands at i / triangleCount of a full turn.
                currentAngle = (i + 1) * 2.0f * PI / triangleCount;
            }

            // Only the inner offsets are handed back, relative to centerPoint rather than
            // absolute.
            edgePoints = aPointInner;

            PointFloatColored[] aPoint = new PointFloatColored[triangleCount * 3 * 2]; //inner and outer border
            int index = 0;
            // Each segment emits inner, outer, next inner, then outer, next outer, next inner;
            // wrapping the last segment to index 0 closes the ring.
            for (int i = 0; i < triangleCount; i++)
            {
                int i2 = i + 1;
                if (i == triangleCount - 1)
                    i2 = 0;
                //inner
                aPoint[index].X = centerPoint.X + aPointInner[i].X;
                aPoint[index].Y = centerPoint.Y + aPointInner[i].Y;
                aPoint[index].Color = color1;
                index++;
                aPoint[index].X = centerPoint.X + aPointOuter[i].X;
                aPoint[index].Y = centerPoint.Y + aPointOuter[i].Y;
                aPoint[index].Color = color1;
                index++;
                aPoint[index].X = centerPoint.X + aPointInner[i2].X;
                aPoint[index].Y = centerPoint.Y + aPointInner[i2].Y;
                aPoint[index].Color = color1;
                index++;
                //outer
                aPoint[index].X = centerPoint.X + aPointOuter[i].X;
                aPoint[index].Y = centerPoint.Y + aPointOuter[i].Y;
                aPoint[index].Color = color1;
                index++;
                aPoint[index].X = centerPoint.X + aPointOuter[i2].X;
                aPoint[index].Y = centerPoint.Y + aPointOuter[i2].Y;
                aPoint[index].Color = color1;
                index++;
                aPoint[index].X = centerPoint.X + aPointInner[i2].X;
                aPoint[index].Y = centerPoint.Y + aPointInner[i2].Y;
                aPoint[index].Color = color1;
                index++;
            }


            return aPoint;
        }

        public virtual DrawData MakeBorderRectDrawData(RectRD rect, bool separateLines, float width, LinePattern linePattern,
            int patternScale, LineAntialias aa, int color, LineJointMitering jointMetering)
        {
            // Closed outline: (X, Y), (X + W, Y), (X + W, Y + H), (X, Y + H) and back to (X, Y),
            // the repeated fifth point closing the loop.
            RDPointXY[] a = new RDPointXY[5];

            a[0].X = rect.X;
            a[0].Y = rect.Y;
            a[1].X = rect.X + rect.Width;
            a[1].Y = rect.Y;
            a[2].X = rect.X + rect.Width;
            a[2].Y = rect.Y + rect.Height;
            a[3].X = rect.X;
            a[3].Y = rect.Y + rect.Height;
            a[4].X = rect.X;
            a[4].Y = rect.Y;
            return MakeLineDrawData(a, false, width, linePattern, patternScale, aa, color, jointMetering, true, false);
        }

        public virtual void DisposeTexture(int texture)
        {
            // Negative IDs are skipped, as is the call once Dispose has set the container to null.
            if (0 <= texture)
            {
                if (m_TextureUVContainer != null)
                    m_TextureUVContainer.DisposeItem(texture);
            }
        }

        public void AddReferenceToTexture(int textureID, int count = 1)
        {
            // Negative IDs are skipped; count adds that many references in one call.
            if (0 <= textureID)
                m_TextureUVContainer.AddRef(textureID, count);
        }

        public virtual DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData drawdata)
        {
            return null;
        }


        /// <summary>
        /// Loads a Mesh from stream(obj) and returns the pointer to it
        /// </summary>
        /// <param name="aStreamBytes"></param>
        /// <param name="strModelFileName"></param>
        /// <param name="textures"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public virtual EngineMesh CreateMesh(    ref byte[] aStreamBytes, string strModelFileName, ref int[] textures,
                                                            ref Material[] materials, bool clockwiseVertexWinding)
        {
            // The bytes are decoded as ASCII text and parsed as an object-file model; any
            // exception during parsing or the draw-data update makes the method return null
            // instead of throwing.
            try
            {
                ObjectFileDataBase ofd = new ObjectFileDataBase(1);
                var mesh = ofd.Parse(System.Text.Encoding.ASCII.GetString(aStreamBytes), strModelFileName, clockwiseVertexWinding);
                UpdateMeshDrawData(mesh);
                return mesh;
            }
            catch (Exception)
            {
            }
            return null;
        }



        /// <summary>
        /// Loads a Mesh from several components and returns the pointer to it
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="normals"></param>
        /// <param name="colors"></param>
        /// <param name="indices"></param>
        /// <param name="textureCoordinates"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public virtual EngineMesh CreateMesh(Vector3[] positions, Vector3[] normals, Int32[] colors, Int32[] indices,
             Vector2[] textureCoordinates, IBitmapData image)
        {
            // Any exception while building is caught and null returned; the bitmap step runs only
            // when an image is given.
            try
            {
                EngineMesh pMesh = new EngineMesh(positions.Length, MeshType.Face, true);
                pMesh.Create(positions, normals, colors, indices, textureCoordinates, image);
                pMesh.Clockwise = true;
                pMesh.UsePrecalculatedNormals(pMesh.ObjectFileData);
                UpdateMeshDrawData(pMesh);
                if (image != null)
                    UpdateMeshBitmap(pMesh, image);
                return pMesh;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Base version does nothing; both CreateMesh overloads call it on every mesh they build.
        /// </summary>
        public virtual void UpdateMeshDrawData(EngineMesh rootMesh)
        {


        }

        public static Material GetDefaultMaterial()
        {
            // Ambient from ColorRD(0), dark gray diffuse, black emissive and specular, specular
            // power 16; each call returns a new instance.
            Material mat = new Material();
            mat.m_ambientColor = new ColorRD(0);
            mat.m_diffuseColor = ColorRD.DarkGray;
            mat.m_emissiveColor = ColorRD.Black;
            mat.m_specularColor = ColorRD.Black;
            mat.m_fSpecularPower = 16;
            return mat;
        }

        public virtual bool MeshIntersects(Object mesh, ref SharpDX.Ray ray, out float distance)
        {
            // Base default: no hit, with the distance set to NaN.
            distance = float.NaN;
            return false;
        }


        public static void TextureCoordinateMaxForNonPow2(int width, int height, out float fTuMax, out float fTvMax)
        {
            // Defaults to full 1.0 coordinates when both sides are already powers of two. Example:
            // 300 by 256 rounds up to 512 by 256, giving fTuMax 300 / 512 ≈ 0.586 and fTvMax 1.0.
            fTuMax = 1.0f;
            fTvMax = 1.0f;

            // Rounds each side up to the next power of two through the base-2 logarithm.
            int scaledWidth = (int)Math.Pow(2, (int)Math.Ceiling(Math.Log(width, 2)));
            int scaledHeight = (int)Math.Pow(2, (int)Math.Ceiling(Math.Log(height, 2)));

            if (scaledWidth != width ||
                scaledHeight != height)
            {
                fTuMax = (float)width / scaledWidth;
                fTvMax = (float)height / scaledHeight;
            }
        }

        protected Vector3[] ShiftTowardsCameraRemoveZFight(Vector3 eyePos, Vector3[] sourceVectors, float amount)
        {
            // Moves each vertex amount units along the unit direction toward eyePos into a new
            // array, leaving sourceVectors unchanged.
            int vectorCount = sourceVectors.Length;
            Vector3[] vectors = new Vector3[vectorCount];

            for (int j = 0; j < vectorCount; j++)
            {
                Vector3 dirToCamera = eyePos - sourceVectors[j];
                dirToCamera.Normalize();
                vectors[j] = sourceVectors[j] + dirToCamera * amount;
            }
            return vectors;
        }

        public DrawData MakeShapeDrawData(RDPointXY centerPoint, float width, float height, PointShape3D shape, ColorRD color)
        {
            // Sphere and Ellipsoid both map to the Ellipsoid bar shape; height is passed on for
            // every shape except Torus.
            switch (shape)
            {
                case PointShape3D.Box:
                    return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Simple, color);
                case PointShape3D.Sphere:
                    return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Ellipsoid, color);
                case PointShape3D.Cylinder:
                    return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Cylinder, color);
                case PointShape3D.Cone:
                    return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Cone, color);
                case PointShape3D.Torus:
                    // A torus marker is drawn flat as a full 0 to 2π circle sector built from
                    // width alone, not as a bar shape.
                    RDPointXY[] aDrawDataBorderLinePoints = null;
                    RectRD drawArea = new RectRD();
                    DrawData drawData = null;
                    this.MakeCircleSectorDrawData(centerPoint, 0, 2 * Math.PI, 0, 0, width/2,
                        color, color, width / 5, ref aDrawDataBorderLinePoints, ref drawArea, ref drawData);
                    return drawData;
                case PointShape3D.Ellipsoid:
                    return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Ellipsoid, color);
            }
            // Any shape value not handled above falls back to a simple box.
            return Make3DBarShape2DDrawData(centerPoint, new SizeFloat(width, height), BarShape3D.Simple, color);
        }

        public virtual void MakeTriangleDrawData(ref DrawData ddRef, RDPointXY[] pf, int color, bool clockwise)
        {
            // Converts the packed ARGB integer to ColorRD and forwards to the ColorRD overload.
            MakeTriangleDrawData(ref ddRef, pf, ColorRD.FromArgb(color), clockwise);
        }
    }
}
