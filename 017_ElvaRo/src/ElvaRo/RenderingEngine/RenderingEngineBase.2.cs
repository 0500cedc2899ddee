/*
 * Partial base of a DirectX rendering engine that keeps engine state, raises main-loop and
 * device-lifecycle events, and reports engine messages. Messages raised before anyone subscribes
 * to rvhfg are queued and later replayed by muefn. A D3DImageCopy attached through muefe is
 * watched for front-buffer availability, and each change can raise an information message. Static
 * helpers split an item count into contiguous ranges and build triangle-list vertices for filled
 * outlines and elliptical rings. Many virtual members return empty defaults for derived engines to
 * override, and Dispose releases tracked resources and detaches the image.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Threading;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// Class containing interface to LightningChart DirectX rendering engine underneath.
	/// </summary>
	abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {

        /// <summary>
        /// Holds messages reported through mttun while no rvhfg handler is attached. muefn replays
        /// and then clears them, and muefm hands out this same live list rather than a copy.
        /// </summary>
        private List<ElvaRo.WPF.ChartingMVVM.EngineWarning> m_lInitEngineWarnings =
            new List<ElvaRo.WPF.ChartingMVVM.EngineWarning>();
        /// <summary>
        /// Runs mttwn first, then mudva with a 1 by 1 value and the current m_bDpiAware flag, and
        /// only then creates the mtqfq object, so mttwn and mudva must not depend on mtqfq.
        /// </summary>
        public RenderingEngineBase()
        {
            mttwn();

            mudva(
                1f,
                1f,
                m_bDpiAware);

            mtqfq = new object();
        }

        protected jjklz m_fontsQuality = jjklz.mtsfv;
        protected String m_DebugInfo = "";

        /// <summary>
        /// Rendering flag written by muebd and read back by muefk; it starts true, both here and
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        protected bool mtttx = true;
        /// <summary>
        /// Matrix stored by muecv; OnDeserialized puts it back to identity.
        /// </summary>
        [NonSerialized]
        protected Matrix mttty = Matrix.Identity;
        [NonSerialized]
        protected Matrix mtttz = Matrix.Identity;

        /// <summary>
        /// Exceptions and notices gathered while the engine runs (mttul appends blacklist entries
        /// here). muefl returns this list itself, so callers see later additions.
        /// </summary>
        [NonSerialized]
        protected List<System.Exception> mttua = new List<Exception>();

        /// <summary>
        /// Resource container: Dispose calls mtsbk on it, muegc calls mttqu(false), and mttkn and
        /// mtqhx pass handles to it. Dispose sets it to null.
        /// </summary>
        [NonSerialized]
        protected jjksg<jjksx> mttfk = new jjksg<jjksx>();

        /// <summary>
        /// Fields marked NonSerialized come back as null or default after deserialization. This
        /// callback rebuilds them with the same starting values as the field initializers, so
        /// members that dereference mttua, mttfk or mtqfq don't fail. m_DebugInfo is serialized but
        /// is reset here as well.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_DebugInfo = "";
            mtttx = true;
            mttty = Matrix.Identity;
            mtttz = Matrix.Identity;
            mttua = new List<Exception>();
            mttfk = new jjksg<jjksx>();
            mtqfq = new object();
        }

        /// <summary>
        /// Lock-free add: read the current delegate, build the combined list, and publish it with
        /// CompareExchange only if the field still holds the value that was read. Otherwise retry
        /// from the value another thread stored.
        /// </summary>
        public virtual event System.EventHandler rvhfb
        {
            add
            {
                System.EventHandler current = MainLoop;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
                    // If another thread adds a handler between the read and this exchange,
                    // CompareExchange returns that thread's delegate, which differs from previous.
                    // The loop then combines again on top of it instead of overwriting the other
                    // subscription.
                    current = Interlocked.CompareExchange(ref MainLoop, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                System.EventHandler current = MainLoop;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value and leaves the list
                    // unchanged when value isn't in it. Removing the only handler leaves null,
                    // which the raisers below treat as no subscribers.
                    System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref MainLoop, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as rvhfb, applied to the DeviceCreated delegate.
        /// </summary>
        public virtual event System.EventHandler rvhfc
        {
            add
            {
                System.EventHandler current = DeviceCreated;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceCreated, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                System.EventHandler current = DeviceCreated;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceCreated, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to the DeviceDestroyed delegate.
        /// </summary>
        public virtual event System.EventHandler rvhfd
        {
            add
            {
                System.EventHandler current = DeviceDestroyed;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceDestroyed, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                System.EventHandler current = DeviceDestroyed;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceDestroyed, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to the DeviceLost delegate.
        /// </summary>
        public virtual event System.EventHandler rvhfe
        {
            add
            {
                System.EventHandler current = DeviceLost;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceLost, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                System.EventHandler current = DeviceLost;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceLost, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to the DeviceReset delegate.
        /// </summary>
        public virtual event System.EventHandler rvhff
        {
            add
            {
                System.EventHandler current = DeviceReset;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceReset, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                System.EventHandler current = DeviceReset;
                System.EventHandler previous;
                do
                {
                    previous = current;
                    System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref DeviceReset, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// This raiser and the four after it each invoke one event with this engine as sender, and
        /// do nothing while the event has no handler.
        /// </summary>
        protected virtual void mudup(System.EventArgs e)
        {
            if (this.MainLoop != null)
            {
                this.MainLoop(this, e);
            }
        }

        protected virtual void muduq(System.EventArgs e)
        {
            if (this.DeviceCreated != null)
            {
                this.DeviceCreated(this, e);
            }
        }

        protected virtual void mudur(EventArgs e)
        {
            if (this.DeviceDestroyed != null)
            {
                this.DeviceDestroyed(this, e);
            }
        }

        protected virtual void mudus(EventArgs e)
        {
            if (this.DeviceLost != null)
            {
                this.DeviceLost(this, e);
            }
        }

        protected virtual void mudut(EventArgs e)
        {
            if (this.DeviceReset != null)
            {
                this.DeviceReset(this, e);
            }
        }

        /// <summary>
        /// EngineMessage event notifies about some error that has happened in the rendering engine.
        /// </summary>
        [Description("EngineMessage event notifies about some error that has happened in the rendering engine.")]
        public virtual event xwbzb rvhfg
        {
            // Same compare-and-swap loop over mttfl, the delegate that mttun, muefn and the mttww
            // setter invoke.
            add
            {
                xwbzb current = mttfl;
                xwbzb previous;
                do
                {
                    previous = current;
                    xwbzb combined = (xwbzb)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref mttfl, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                xwbzb current = mttfl;
                xwbzb previous;
                do
                {
                    previous = current;
                    xwbzb reduced = (xwbzb)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref mttfl, reduced, previous);
                }
                while ((object)current != previous);
            }
        }

        /// <summary>
        /// Set to true on each real change of mttww and starts true; nothing in this file sets it
        /// back to false.
        /// </summary>
        internal protected bool m_bFrontBufferAvailableChanged = true;

        /// <summary>
        /// The setter acts only when the value really changes: it stores the value, marks the
        /// change, and raises an Information message of type WPFFrontBufferAvailable or
        /// WPFFrontBufferUnavailable.
        /// </summary>
        protected bool mttww
        {
            get
            {
                return m_bFrontBufferAvailable;
            }
            set
            {
                if (m_bFrontBufferAvailable != value)
                {
                    this.m_bFrontBufferAvailable = value;
                    m_bFrontBufferAvailableChanged = true;
                    // Unlike mttun, this message is dropped, not queued, when no handler exists.
                    // It is also dropped while muefe has turned m_bNotifyBufferChanges off.
                    if (mttfl != null && m_bNotifyBufferChanges)
                    {
                        mttfl(new xwbyx(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Information,
                            (m_bFrontBufferAvailable? 
                            ElvaRo.WPF.ChartingMVVM.EngineMessageType.WPFFrontBufferAvailable:
                            ElvaRo.WPF.ChartingMVVM.EngineMessageType.WPFFrontBufferUnavailable), global::jjkxj.mudtt(1668), global::jjkxj.mudtt(1669), this, this, System.DateTime.Now));

                    }
                }
            }
        }
        /// <summary>
        /// Sends a message straight to the rvhfg handlers when any exist, and otherwise queues it
        /// as an EngineWarning. The engine and sender arguments are not kept in the queue; muefn
        /// puts this engine in both places when replaying.
        /// </summary>
        protected void mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity severity, ElvaRo.WPF.ChartingMVVM.EngineMessageType messageType, string description, string details, IRenderingEngine engine, object sender, System.DateTime timeStamp)
        {
            if (mttfl != null)
            {
                mttfl(new xwbyx(severity, messageType, description, details, engine, sender, timeStamp));
            }
            else
            {
                if (m_lInitEngineWarnings != null)
                {
                    m_lInitEngineWarnings.Add(
                        new ElvaRo.WPF.ChartingMVVM.EngineWarning()
                        {
                            MessageSeverity = severity,
                            MessageType = messageType,
                            Description = description,
                            Details = details,
                            TimeStamp = timeStamp
                        });
                }
            }
        }

        /// <summary>
        /// Looks the adapter up with mttuk. On a match it reports a RenderingDeviceBlacklisted
        /// message through mttun and also adds a jjksl entry to mttua, so the event shows in both
        /// channels. It returns the lookup result.
        /// </summary>
        protected bool mttul(int vendorId, int deviceId, string details)
        {
            string adapterDescription = "";
            var isAdapterBlacklisted = mttuk(vendorId, deviceId, out adapterDescription);
            if (isAdapterBlacklisted)
            {
                mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Information, ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderingDeviceBlacklisted,
                    global::jjkxj.mudtt(20399), string.Format(global::jjkxj.mudtt(20452), adapterDescription, vendorId, deviceId, details), this, this, DateTime.Now);
                mttua.Add(new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.RenderingDeviceBlacklisted,
                    adapterDescription, DateTime.Now, null));
            }
            return isAdapterBlacklisted;
        }

        protected bool mttuk(int vendorId, int deviceId, out string adapterDescription)
        {
            // Find returns the first entry whose mttze and mttzf match the vendor and device ids,
            // or the element type's default when none do. mtsam on the result decides whether it
            // counts as a hit.
            var blackListed = m_listBlacklistedAdapters.Find(b => b.mttze == vendorId && b.mttzf == deviceId);
            if (blackListed.mtsam)
            {
                adapterDescription = blackListed.mttwy;
                return true;
            }
            adapterDescription = "";
            return false;
        }

        /// <summary>
        /// Returns false and leaves the queue untouched if nothing is subscribed to rvhfg.
        /// Otherwise it replays each queued warning in order, keeping its original timestamp, then
        /// empties the queue. Call it after subscribing so early messages are not lost.
        /// </summary>
        public bool muefn()
        {
            if (mttfl == null)
            {
                return false;
            }
            foreach (var warning in m_lInitEngineWarnings)
            {
                 mttfl(new xwbyx(warning.MessageSeverity, warning.MessageType, warning.Description,
                    warning.Details, this, this, warning.TimeStamp));
            }
            m_lInitEngineWarnings.Clear();
            return true;
        }


        public void muefw(PointFloat start, PointFloat end)
        {
            // Splits the two points into coordinates for the float overload.
            muefw(start.X,start.Y,end.X,end.Y);
        }

        public void muefw(float x1, float y1, float x2, float y2)
        {
            
        }

        protected bool m_ZoomRectEnabled = true;
        /// <summary>
        /// ZoomRect rendering specifies the zoom rectangle visibility status.
        /// </summary>
        public virtual bool ZoomRectEnabled
        {
            get
            {
                return m_ZoomRectEnabled;
            }
            set
            {
                m_ZoomRectEnabled = value;
            }
        }

        /// <summary>
        /// Reads m_uiFrameCount; this property gives no way to set it.
        /// </summary>
        public uint FrameCount 
        { 
            get 
            { 
                return m_uiFrameCount; 
            } 
        }

        /// <summary>
        /// Splits count items into at most maxParts contiguous ranges of near-equal size, giving
        /// the remainder one extra item per part to the first parts. Example: count 10, maxParts 4
        /// gives baseSize 2 and remainder 2, so sizes 3,3,2,2 at offsets 0,3,6,8. With count below
        /// maxParts, each part holds one item. count and maxParts must be positive, since a zero
        /// part count makes the division throw.
        /// </summary>
        protected static xwbza[] mttuo(int count, int maxParts)
        {
            int partCount = maxParts;
            if (count < partCount)
            {
                partCount = count;
            }
            int baseSize = count / partCount;
            int remainder = count - partCount * baseSize;
            xwbza[] parts = new xwbza[partCount];
            int offset = 0;
            for (int i = 0; i < partCount; i++)
            {
                parts[i].mtqrn = baseSize;
                if (remainder > 0)
                {
                    parts[i].mtqrn++;
                    remainder--;
                }
                parts[i].mttza = offset;
                offset += parts[i].mtqrn;
            }
            return parts;
        }

        /// <summary>
        /// Block-aligned split. count is rounded down to a multiple of blockSize, the whole blocks
        /// are split with the overload above, and then sizes are converted back to items. Example:
        /// count 23, maxParts 2, blockSize 4 gives 20 items, or 5 blocks, split 3 and 2, which
        /// becomes 12 items at 0 and 8 at 12. The 3 leftover items belong to no part.
        /// </summary>
        internal static xwbza[] mttuo(int count, int maxParts, int blockSize)
        {
            count -= count % blockSize;
            if (count <= 0)
            {
                // Fewer items than one block gives an empty array rather than a single short part.
                return new xwbza[0];
            }
            xwbza[] parts = mttuo(count / blockSize, maxParts);
            int partCount = parts.Length;
            // Offsets are rebuilt as sizes are scaled, because offsets counted in blocks no longer
            // match item positions. The first offset is 0 from the overload above.
            int offset = parts[0].mttza;
            for (int i = 0; i < partCount; i++)
            {
                parts[i].mttza = offset;
                parts[i].mtqrn *= blockSize;
                offset += parts[i].mtqrn;
            }
            return parts;
        }

        private object m_texturedisposeLock = new object();

        private object m_lockListDeviceTextures = new object();

        [NonSerialized]
        private object mtqfq = new object();

		protected bool m_bVSync = true;
		/// <summary>
		/// Turned off by muefe while it swaps images, so the detach and attach steps don't raise
		/// front-buffer messages.
		/// </summary>
		private bool m_bNotifyBufferChanges = true;
		protected SizeFloat m_sizeDpiFactor = new SizeFloat(1f, 1f);
		protected IntPtr m_parentHandle = IntPtr.Zero;
        protected bool m_bDPIChanged = true;

		/// <summary>
		/// Removes muegb before adding it, so repeated attaches leave exactly one subscription
		/// (removing an absent handler does nothing). It then syncs mttww with the image's current
		/// state. With no image, the buffer counts as unavailable.
		/// </summary>
		private void AttachFrontBufferHandler()
		{
			if (mttuc != null)
			{
				mttuc.IsFrontBufferAvailableChanged -= muegb;
				mttuc.IsFrontBufferAvailableChanged += muegb;
				mttww = mttuc.IsFrontBufferAvailable;
			}
			else
			{
				this.mttww = false;
			}
		}

		/// <summary>
		/// Unsubscribes from the current image if there is one, and always marks the front buffer
		/// unavailable.
		/// </summary>
		private void DetachFrontBufferHandler()
		{
			if (mttuc != null)
			{
				mttuc.IsFrontBufferAvailableChanged -= muegb;
			}
			this.mttww = false;
		}

		/// <summary>
		/// Availability is true only when the event's new value is true and an image is still
		/// attached. In that case the image's own flag is re-read rather than trusting the event
		/// value.
		/// </summary>
		public virtual void muegb(object sender, DependencyPropertyChangedEventArgs e)
        {
            mttww = (bool)e.NewValue && mttuc != null ? mttuc.IsFrontBufferAvailable : false;
        }
        public virtual bool mttdc(object sender, jjknr settings)
        {
            // Applies the settings through mudva and HeadlessMode before returning.
            mudva(settings.mtsmc.Width, settings.mtsmc.Width, settings.mtsmd);
            HeadlessMode = settings.mtsmh;

            return false; // Don't ask for re-initialization
        }

        /// <summary>
        /// Disposes item if it implements IDisposable, then sets the caller's variable to default
        /// in every case. A second call finds default, disposes nothing and does no harm.
        /// </summary>
        public static void mttqz<T>(ref T item)
        {
            var disposable = item as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            item = default(T);
        }

        /// <summary>
        /// Returns a list of exceptions that occured in the engine during the method execution.
        /// </summary>
        public List<System.Exception> muefl()
        {
            // Returns the live list, so a caller that clears it also clears the engine's record.
            return mttua;
        }

        public List<ElvaRo.WPF.ChartingMVVM.EngineWarning> muefm()
        {
            return m_lInitEngineWarnings;
        }

        public virtual bool muefo()
        {
            return m_bIsWPFControl;
        }
        /// <summary>
        /// Property that indicates whether an auxiliary surface is used to help generating the high quality frame buffer image.
        /// </summary>
        public bool muefr()
        {
            return m_bUseAuxSurface;
        }

        public bool muefs()
        {
            return m_bUseSaveSurface;
        }
        /// <summary>
        /// Needed for WPF. Sets margins in control
        /// </summary>
        public void muefu(int left, int top, int right, int bottom)
        {
            m_iMarginLeft = left;
            m_iMarginTop = top;
            m_iMarginRight = right;
            m_iMarginBottom = bottom;
        }
        /// <summary>
        /// Sets D3DImageCopy for WPF.
        /// </summary>
        public void muefe(object image)
        {
            // Re-attaching the same object is a no-op. Otherwise notifications are suppressed for
            // the swap, the old image is detached and its back buffer is cleared, the new object
            // is stored, and mudvd attaches to it. An object that is not a D3DImageCopy ends up as
            // null, which leaves the buffer unavailable.
            if (mttuc == image)
            {
                return;
            }
            m_bNotifyBufferChanges = false;
            if (mttuc != null)
            {
				this.DetachFrontBufferHandler();
                if (mttuc.mttqf() != null)
                {
                    mttuc.Lock();
                    // SetBackBuffer with IntPtr.Zero detaches the surface from the old image.
                    // D3DImage needs Lock before this call and Unlock after it.
                    mttuc.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
                    mttuc.Unlock();
                }
            }
            mttuc = image as D3DImageCopy;
            mudvd();
            // Turned back on only after mudvd, so the swap emits no message, even though
            // m_bFrontBufferAvailableChanged may have been set to true.
            m_bNotifyBufferChanges = true;
        }
        /// <summary>
        /// Hook run each time muefe stores a new image. An override that skips the base call leaves
        /// muegb unsubscribed and mttww not synced.
        /// </summary>
        protected virtual void mudvd()
		{
			AttachFrontBufferHandler();
        }
        public virtual bool muduv()
        {
            return false;
        }
        public virtual void muebd(bool render)
        {
            mtttx = render;
        }
        public bool muefk()
        {
            return mtttx;
        }

        public virtual bool mttem()
        {
            // True only when m_AntiAliasState equals mttyw; any other state reads as false.
            return this.m_AntiAliasState == RenderingEngineBase.xwbyy.mttyw;
        }
        public uint mueff()
        {
            return m_uiAntiAliasFactor;
        }
        public jjklz muefj()
        {
            return m_fontsQuality;
        }
        public virtual bool mueft()
        {
            return m_bVSync;
        }
		/// <summary>
		/// This member and the stubs that follow return -1, default, null or false in the base
		/// class. Callers get these empty results unless a derived engine overrides them.
		/// </summary>
		public virtual int muduz(int index, SamplerState samplerState)
		{
			return -1;
		}
		public virtual jjkoe mudvh()
        {
            return default(jjkoe);
        }
        public virtual object mudvi()
        {
            return null;
        }
        public virtual bool muebe()
        {
            return false;
        }
        public virtual object mudvl(ElvaRo.RenderingDefinitions.EffectFlags flags, params int[] parameters)
        {
            return null;
        }

        /// <summary>
        /// Stores the matrix as given.
        /// </summary>
        public virtual void muecv(Matrix matrix)
        {
            mttty = matrix;
        }
		#region IDisposable Members
		/// <summary>
		/// Sets mtqwi before running the shared cleanup, and suppresses finalization because that
		/// cleanup runs now.
		/// </summary>
		public void Dispose()
		{
			mtqwi = true;
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// With disposing true, it empties mttfk and detaches the image through muefe(null), which
		/// also clears the back buffer and unsubscribes. In both modes it drops mttfk, passes the
		/// user32 handle to mttui, zeroes that handle, and forgets the image.
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mttfk != null)
                {
                    mttfk.mtsbk();
                }
                muefe(null);
            }
            mttfk = null;
            mttui(m_pToLibraryUser32);
            m_pToLibraryUser32 = IntPtr.Zero;
            mttuc = null;
        }
		#endregion
		public virtual RectangleRD mttdu()
        {
            return default(RectangleRD);
        }

        protected virtual void muegc()
        {
            // Checks for null because Dispose leaves mttfk null.
            if (mttfk != null)
            {
                mttfk.mttqu(false);
            }
        }
        /// <summary>
        /// Base version writes null to all three outputs.
        /// </summary>
        public virtual void mudwf(int x, int y, int width, int height, bool flag, out jjksk first, out jjksk second, out jjksk third)
        {
            first = null;
            second = null;
            third = null;
        }

        public virtual jjksk mudwv(float width, float height, float depth, int slices, int stacks, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 first, out Vector3 second, out Vector3 third)
        {
            first = default(Vector3);
            second = default(Vector3);
            third = default(Vector3);
            return null;
        }

        public virtual jjksk mudww(float width, float height, float depth, float size, int slices, int stacks, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 first, out Vector3 second, out Vector3 third)
        {
            first = default(Vector3);
            second = default(Vector3);
            third = default(Vector3);
            return null;
        }

        /// <summary>
        /// Builds a filled polygon as a triangle list with three vertices per outline point: the
        /// center, the point, and the next point. Outline entries are offsets from center. Example:
        /// 4 points give 12 vertices, and the last triangle closes the shape with outline[3] and
        /// outline[0]. An empty outline gives an empty array.
        /// </summary>
        public static jjknv[] mtqhk(PointFloat center, jjksx owner, bool flag, float width, float height, float thickness, float angle, Vector2[] outline, int innerColor, int outerColor, jjkms fillStyle)
        {
            int count = outline.Length;
            jjknv[] vertices = new jjknv[count * 3];
            int centerColor = innerColor;
            int edgeColor = outerColor;
            // With fill style mtsng, the edges take the center color, giving a flat fill instead
            // of a gradient from innerColor to outerColor.
            if (fillStyle == jjkms.mtsng)
            {
                edgeColor = centerColor;
            }
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                vertices[index].mtpzo = center.X;
                vertices[index].mtpzp = center.Y;
                vertices[index].mtpzj = centerColor;
                index++;
                vertices[index].mtpzo = center.X + outline[i].X;
                vertices[index].mtpzp = center.Y + outline[i].Y;
                vertices[index].mtpzj = edgeColor;
                index++;
                int next = i + 1;
                if (i == count - 1)
                {
                    next = 0;
                }
                vertices[index].mtpzo = center.X + outline[next].X;
                vertices[index].mtpzp = center.Y + outline[next].Y;
                vertices[index].mtpzj = edgeColor;
                index++;
            }
            return vertices;
        }

        public static jjknv[] mtqhj(PointFloat center, jjksx owner, bool flag, float width, float height, float thickness, float angle, out Vector2[] innerOutline, int color)
        {
            // Segment count grows with size. Example: width 30 and height 20 give sqrt(50) ≈ 7.07,
            // truncated to 7, so 4 + 14 = 18 segments.
            int segmentCount = 4 + 2 * (int)System.Math.Sqrt(height + width);
            int ringColor = color;
            Vector2[] outer = new Vector2[segmentCount];
            Vector2[] inner = new Vector2[segmentCount];
            float halfWidth = width / 2f;
            float halfHeight = height / 2f;
            // The inner ellipse shrinks each half-axis by thickness, so the ring is thickness wide
            // on every side.
            float innerHalfWidth = (width - thickness * 2f) / 2f;
            float innerHalfHeight = (height - thickness * 2f) / 2f;
            float pi = 3.14159274f;
            float currentAngle = 0f;
            for (int i = 0; i < segmentCount; i++)
            {
                // Shifting by pi keeps t in [-pi, pi), where the truncated series below are used.
                // Since sin(a−pi) = −sin a and cos(a−pi) = −cos a, the first point lies at
                // (−halfWidth, 0).
                float t = currentAngle - pi;
                // Taylor series for sine with odd terms up to t^11; the next line does cosine with
                // even terms up to t^10.
                float sin = t - t * t * t / 6f + t * t * t * t * t / 120f - t * t * t * t * t * t * t / 5040f + t * t * t * t * t * t * t * t * t / 362880f - t * t * t * t * t * t * t * t * t * t * t / 3.99168E+07f;
                float cos = 1f - t * t * 0.5f + t * t * t * t / 24f - t * t * t * t * t * t / 720f + t * t * t * t * t * t * t * t / 40320f - t * t * t * t * t * t * t * t * t * t / 3628800f;
                inner[i].X = cos * innerHalfWidth;
                inner[i].Y = sin * innerHalfHeight;
                outer[i].X = cos * halfWidth;
                outer[i].Y = sin * halfHeight;
                // Each angle is computed from its index instead of being added up step by step, so
                // rounding error doesn't build up around the ring.
                currentAngle = (float)(i + 1) * 2f * 3.14159274f / (float)segmentCount;
            }
            // The inner points are handed back as offsets from center, the same form that mtqhk
            // takes as its outline.
            innerOutline = inner;
            // Six vertices per segment: triangles (inner i, outer i, inner next) and (outer i,
            // outer next, inner next) fill the quad between the two ellipses. next wraps to 0 so
            // the ring closes.
            jjknv[] vertices = new jjknv[segmentCount * 3 * 2];
            int index = 0;
            for (int i = 0; i < segmentCount; i++)
            {
                int next = i + 1;
                if (i == segmentCount - 1)
                {
                    next = 0;
                }
                vertices[index].mtpzo = center.X + inner[i].X;
                vertices[index].mtpzp = center.Y + inner[i].Y;
                vertices[index].mtpzj = ringColor;
                index++;
                vertices[index].mtpzo = center.X + outer[i].X;
                vertices[index].mtpzp = center.Y + outer[i].Y;
                vertices[index].mtpzj = ringColor;
                index++;
                vertices[index].mtpzo = center.X + inner[next].X;
                vertices[index].mtpzp = center.Y + inner[next].Y;
                vertices[index].mtpzj = ringColor;
                index++;
                vertices[index].mtpzo = center.X + outer[i].X;
                vertices[index].mtpzp = center.Y + outer[i].Y;
                vertices[index].mtpzj = ringColor;
                index++;
                vertices[index].mtpzo = center.X + outer[next].X;
                vertices[index].mtpzp = center.Y + outer[next].Y;
                vertices[index].mtpzj = ringColor;
                index++;
                vertices[index].mtpzo = center.X + inner[next].X;
                vertices[index].mtpzp = center.Y + inner[next].Y;
                vertices[index].mtpzj = ringColor;
                index++;
            }
            return vertices;
        }


        public virtual jjksk muefp(RectangleRD rect, bool filled, float lineWidth, jjkmw lineStyle, int color, jjkmx pattern, int patternColor, jjkna options)
        {
            // Five points for four corners. The first corner is repeated at the end so the outline
            // closes when mudwd draws it as a polyline.
            PointFloat[] corners = new PointFloat[5];
                corners[0].X = rect.X;
                corners[0].Y = rect.Y;
                corners[1].X = rect.X + rect.Width;
                corners[1].Y = rect.Y;
                corners[2].X = rect.X + rect.Width;
                corners[2].Y = rect.Y + rect.Height;
                corners[3].X = rect.X;
                corners[3].Y = rect.Y + rect.Height;
                corners[4].X = rect.X;
                corners[4].Y = rect.Y;
            return mudwd(corners, false, lineWidth, lineStyle, color, pattern, patternColor, options, true, false, true);
        }

        public virtual void mttkn(int handle)
        {
            // Negative handles are ignored, and so is any call after Dispose has set mttfk to
            // null.
            if (0 <= handle && mttfk != null)
            {
                mttfk.mttqz(handle);
            }
        }

        public void mtqhx(int handle, int count = 1)
        {
            // Negative handles are ignored; count defaults to 1.
            if (0 <= handle)
            {
                mttfk.mttqw(handle, count);
            }
        }

        public virtual jjksk mudxb(jjksk primitive)
        {
            return null;
        }

        public virtual jjksp muefi(ref byte[] data, string name, ref int[] indices, ref xwbyz[] materials, bool flag)
        {
            try
            {
                // The bytes are decoded as ASCII text and parsed. Any exception during parsing or
                // in mudxc gives null, so callers must check for null.
                jjkst parser = new jjkst(1);
                jjksp mesh = parser.mtttl(Encoding.ASCII.GetString(data), name, flag);
                mudxc(mesh);
                return mesh;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public virtual jjksp muefi(Vector3[] positions, Vector3[] normals, int[] indices, int[] materialIndices, Vector2[] texCoords, jjknp material)
        {
            try
            {
                // Builds the mesh from the arrays, sets mtsfs, runs mttsy and then the mudxc hook,
                // and applies the material only when one is given. A failure anywhere, including
                // null arrays, returns null.
                jjksp mesh = new jjksp(positions.Length, jjksm.mttsa, true);
                mesh.mttta(positions, normals, indices, materialIndices, texCoords, material);
                mesh.mtsfs = true;
                mesh.mttsy(mesh.mttsp);
                mudxc(mesh);
                if (material != null)
                {
                    mtthd(mesh, material);
                }
                return mesh;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Hook that both muefi overloads call with each newly built mesh; the base version does
        /// nothing.
        /// </summary>
        public virtual void mudxc(jjksp mesh)
        {

        }

        public static xwbyz mttus()
        {
            // Creates a new instance on every call, so callers can change their copy without
            // affecting others.
            return new xwbyz
            {
                mtsqk = new ColorRD(0),
                mtsql = ColorRD.DarkGray,
                mttyy = ColorRD.Black,
                mtsqm = ColorRD.Black,
                mttyz = 16f
            };
        }

        public virtual bool muefq(object target, ref Ray ray, out float value)
        {
            value = float.NaN;
            return false;
        }

        /// <summary>
        /// Scales each dimension to the next power of two. Example: 300 by 256 rounds to 512 and
        /// 256, so scaleX is 300/512 = 0.5859375 and scaleY is 1. Both stay 1 when both sizes are
        /// already powers of two. Sizes must be positive for the logarithm.
        /// </summary>
        public static void mttut(int width, int height, out float scaleX, out float scaleY)
        {
            scaleX = 1f;
            scaleY = 1f;
            int powerWidth = (int)System.Math.Pow(2.0, (double)(int)System.Math.Ceiling(System.Math.Log(width, 2.0)));
            int powerHeight = (int)System.Math.Pow(2.0, (double)(int)System.Math.Ceiling(System.Math.Log(height, 2.0)));
            if (powerWidth != width || powerHeight != height)
            {
                scaleX = (float)width / (float)powerWidth;
                scaleY = (float)height / (float)powerHeight;
            }
        }

        /// <summary>
        /// Moves each point distance units along the unit vector toward target, and a negative
        /// distance moves it away. Example: point (0,0,0), target (10,0,0), distance 2 gives
        /// (2,0,0). The distance is not clamped, so a large value carries a point past the target.
        /// </summary>
        protected Vector3[] mttuu(Vector3 target, Vector3[] points, float distance)
        {
            Vector3[] moved = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 direction = target - points[i];
                direction.Normalize();
                moved[i] = points[i] + direction * distance;
            }
            return moved;
        }

        public jjksk muefy(PointFloat center, float width, float height, jjkmn shape, ColorRD color)
        {
            // Maps the shape to a jjkmo kind for mudxq. Shapes mtsig and unmatched values use
            // mtsim, and mtsih and mtsil both use mtsil. mtsik instead calls mudxx over 0 to 2π
            // with width/2 and width/5, and returns the primitive it writes into poly.
            switch (shape)
            {
                default:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsim, color);
                case jjkmn.mtsii:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsii, color);
                case jjkmn.mtsig:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsim, color);
                case jjkmn.mtsih:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsil, color);
                case jjkmn.mtsik:
                    {
                        PointFloat[] oute = null;
                        RectangleRD rectangle = default(RectangleRD);
                        jjksk poly = null;
                        mudxx(center, 0.0, 6.2831853071795862, 0.0, 0.0, width / 2f, color, color, width / 5f, ref oute, ref rectangle, ref poly);
                        return poly;
                    }
                case jjkmn.mtsij:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsij, color);
                case jjkmn.mtsil:
                    return mudxq(center, new SizeFloat(width, height), jjkmo.mtsil, color);
            }
        }

        public virtual void mtteb(ref jjksk primitive, PointFloat[] points, int color, bool closed)
        {
            // Unpacks the int color with ColorRD.FromArgb and forwards it to the ColorRD overload.
            mtteb(ref primitive, points, ColorRD.FromArgb(color), closed);
        }
    }
}
