/*
 * Implements the rendering-engine interface by forwarding 2D drawing to a root object (m_root),
 * which is built over a context (m_context) that holds the engine name and mode. Geometry arrives
 * as jjksk values, and only jjkqy instances are drawn; list-shaped geometry is flattened
 * recursively before each leaf goes to the root. Several builders compute point data here (arcs,
 * ring segments, checkboxes, triangle fans, anchored rectangles) and then hand the points to the
 * root or wrap them in a new jjkqy. Mode, offset, viewport size and background color meet in
 * UpdateTransform, which either translates the root's drawing surface or resets it. The
 * constructor must run before any member that touches m_root or m_context, and Dispose nulls both,
 * while many interface members do nothing or return fixed values.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    [Description("GDI Rendering engine for LightningChart.")]
    internal class jjkrd : IRenderingEngine, IDisposable
    {
        #region Members

        /// <summary>
        /// Current antialiasing setting, true from construction; the mtthg setter copies each
        /// change to m_root.mttcs so the engine and the root agree.
        /// </summary>
        private bool m_antialiasing;

        // Root visual object for GDI trees.
        private jjkrb m_root;

        /// <summary>
        /// Holds the engine name (mttbe) and mode (mttbd) that mtthi and mtthj read and write. The
        /// root is built on top of it, so the constructor must create it first.
        /// </summary>
        private jjkqx m_context;

        /// <summary>
        /// Set only as the last step of the constructor and cleared by Dispose; mtthh combines it
        /// with the two disposal flags.
        /// </summary>
        private bool m_initialized;

        /// <summary>
        /// Raised as the first step of Dispose, before anything is released, so mtthh reports false
        /// and IsDisposing true throughout teardown. It is volatile, so a reader on another thread
        /// sees the write without a cached value.
        /// </summary>
        private volatile bool m_disposing;

        /// <summary>
        /// Set as the last step of Dispose, after every reference has been cleared.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Translation that UpdateTransform applies to the root surface, but only while the mode is
        /// jjkrr.mttnh; in any other mode it is stored and ignored.
        /// </summary>
        [NonSerialized]
        private PointFloat m_offset = new PointFloat();
        /// <summary>
        /// Background color packed as an int, starting as SharpDX black. UpdateTransform passes it
        /// to m_root.mtsre whenever the mode is not jjkrr.mttnh.
        /// </summary>
        [NonSerialized]
        private int m_backgroundColor;
        /// <summary>
        /// Only Width and Height are ever written, by mudvv, which compares against them to detect
        /// a size change.
        /// </summary>
        [NonSerialized]
        private RectangleRD m_viewport;
        const bool UnusedFlag = false;

        /// <summary>
        /// Texture store. mtqig adds converted images through mttqv, and mttdy looks up bitmap data
        /// for point shapes through mttqx using the style's mtsri value. It is released through
        /// mtsbk when Dispose runs with disposing true.
        /// </summary>
        private jjksg<jjkre> m_textureBank;

        /// <summary>
        /// Backing delegates for the rvhfc, rvhfd, rvhfe, rvhff and rvhfg events, in that order;
        /// each one is written only by the compare-and-swap loops in its event accessors.
        /// </summary>
        private EventHandler m_firstHandler;

        private EventHandler m_secondHandler;

        private EventHandler m_thirdHandler;

        private EventHandler m_fourthHandler;

        private RenderingEngineBase.xwbzb m_engineHandler;

        /// <summary>
        /// Counts mudyg calls since construction or since the last mttdc or Dispose, both of which
        /// reset it to zero; FrameCount exposes it.
        /// </summary>
        private uint m_frameCount;

        private bool m_unusedState;

        /// <summary>
        /// 2π radians. mttft compares arc sweeps against it to detect full circles.
        /// </summary>
        private static double FullCircle = 6.283185307179586;

        #endregion

        /// <summary>
        /// Order matters: the root is built from the context, so the context comes first, and
        /// m_initialized is set last so that mtthh turns true only once both exist. m_framePending
        /// starts true, the same value mudyg sets after each frame.
        /// </summary>
        internal jjkrd(LightningChart chart, jjkrr mode, string name)
        {
            m_antialiasing = true;

            // Opaque black packs to 0xFF000000 whether the channel order is ABGR or ARGB, so this
            // starting value reads as the same color in either layout.
            m_backgroundColor = SharpDX.Color.Black.ToAbgr();

            m_textureBank = new jjksg<jjkre>();

            m_framePending = true;

            m_context = new jjkqx(chart, mode, name);

            m_root = new jjkrb(m_context, chart);
            m_initialized = true;
        }

        #region Properties

        /// <summary>
        /// Suppresses finalization and then tears down with disposing true, which releases the
        /// texture bank and the root before every reference is nulled.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Set before anything else so that readers of mtthh and IsDisposing see the engine as
            // unusable before any field is released or nulled.
            m_disposing = true;

            // Only this path calls into other objects. With disposing false the references below
            // are still cleared, but nothing is released explicitly.
            if (disposing)
            {
                m_textureBank.mtsbk();

                if (m_root != null)
                {
                    m_root.Dispose();
                }
            }

            // After these assignments, members that read m_root, m_context or m_textureBank must
            // not be called, because all three are null. Only the flags and FrameCount (now zero)
            // stay meaningful.
            m_textureBank = null;
            m_frameCount = 0;
            m_context = null;
            m_root = null;
            m_initialized = false;
            m_disposed = true;
        }

        /// <summary>
        /// Antialiasing switch. Writing the current value returns early, so the root is touched
        /// only on a real change; the null check on m_root keeps the setter usable after Dispose
        /// has cleared it.
        /// </summary>
        public bool mtthg
        {
            get { return m_antialiasing; }
            set
            {
                if (m_antialiasing == value)
                {
                    return;
                }
                m_antialiasing = value;
                if (m_root != null)
                {
                    m_root.mttcs = value;
                }
            }
        }

        /// <summary>
        /// Gets boolean value that indicates if rendering engine is initialized.
        /// </summary>
        public bool mtthh
        {
            // True only from the end of construction until Dispose begins: m_initialized must be
            // set, and neither disposal flag may be raised.
            get { return m_initialized && (m_disposing == false && m_disposed == false); }
        }

        /// <summary>
        /// Gets string value that indicates the name of the rendering engine.
        /// </summary>
        public string mtthi
        {
            // The name is kept on the context rather than in a field here, so the getter returns
            // whatever m_context currently holds.
            get { return m_context.mttbe; }
            set
            {
                // A different name invalidates the root through mttdd, the same call the engine's
                // own mttdd makes; writing the same name does nothing.
                if (m_context.mttbe != value)
                {
                    m_context.mttbe = value;
                    m_root.mttdd();
                }
            }
        }

        internal jjkrr mtthj
        {
            get { return m_context.mttbd; }
            set
            {
                // The second test makes a write always take effect while the current mode is
                // jjkrr.mttnh, even if the value is unchanged. That re-runs UpdateTransform and so
                // reapplies m_offset. Writing an unchanged value in any other mode does nothing.
                if (m_context.mttbd != value || m_context.mttbd == jjkrr.mttnh)
                {
                    m_context.mttbd = value;
                    m_root.mttdd();
                    // Must follow the mode write, because UpdateTransform branches on
                    // m_context.mttbd.
                    UpdateTransform();
                }
            }
        }

        internal int mtthk
        {
            get { return m_backgroundColor; }
            set
            {
                // Storing a new color neither redraws nor calls UpdateTransform. The color takes
                // effect the next time UpdateTransform runs outside jjkrr.mttnh mode, for example
                // after a mtthj write, mttdd or a viewport resize.
                if (m_backgroundColor != value)
                {
                    m_backgroundColor = value;
                }
            }
        }

        internal PointFloat mtthl
        {
            get { return m_offset; }
            set
            {
                // Every write, even of the same value, runs UpdateTransform, so the root surface
                // picks up the new offset at once when the mode is jjkrr.mttnh.
                m_offset = value;
                UpdateTransform();
            }
        }

        public void mueal(bool xhamp)
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Brings the root surface into line with the current mode. In jjkrr.mttnh mode it
        /// translates by m_offset; otherwise it hands the background color to m_root.mtsre and
        /// removes any translation. It is called from the mode, offset and viewport setters and
        /// from mttdd.
        /// </summary>
        private void UpdateTransform()
        {
            if (m_context.mttbd == jjkrr.mttnh)
            {
                // mttcj and mttck are null-checked separately because the root may hold either one
                // without the other.
                if (m_root.mttcj != null)
                {
                    // Replacing the transform with a new identity matrix before translating makes
                    // the result depend only on m_offset, not on whatever transform was there
                    // before.
                    m_root.mttcj.Transform = new System.Drawing.Drawing2D.Matrix();
                    m_root.mttcj.TranslateTransform(m_offset.X, m_offset.Y);
                }
                if (m_root.mttck != null)
                {
                    // mttck receives the same X and Y through mueds, so both objects held by the
                    // root are shifted alike.
                    m_root.mttck.mueds(m_offset.X, m_offset.Y);
                }
            }
            else
            {
                // Outside jjkrr.mttnh mode the offset plays no part: the background color goes to
                // the root first, and then both transforms are reset.
                m_root.mtsre(m_backgroundColor);
                if (m_root.mttcj != null)
                {
                    m_root.mttcj.ResetTransform();
                }
                if (m_root.mttck != null)
                {
                    m_root.mttck.muedq();
                }
            }
        }

        /// <summary>
        /// Mark the visual to be written on screen next time an OnRender event occurs.
        /// </summary>
        internal void mttdd()
        {
            // Also re-runs UpdateTransform after invalidating, so pending mode, offset and
            // background changes are applied together with the redraw request.
            m_root.mttdd();
            UpdateTransform();
        }

        #endregion

        /// <summary>
        /// Lock-free add and remove. Each pass reads the field, builds a new delegate with
        /// Delegate.Combine or Delegate.Remove, and CompareExchange stores it only if the field
        /// still holds the value that was read. If another thread changed the field in between,
        /// CompareExchange returns that newer value and the loop retries from it, so no concurrent
        /// subscription is lost.
        /// </summary>
        public event System.EventHandler rvhfc
        {
            add
            {
                System.EventHandler original;

                System.EventHandler current = this.m_firstHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(original, value);

                    // The casts to object in the loop test force a reference comparison. Delegate
                    // == compares invocation lists by value, so it could end the loop after an
                    // equal but different delegate had been swapped in, and this change would be
                    // lost.
                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_firstHandler, combined, original);

                } while ((object)current != (object)original);

            }
            remove
            {
                System.EventHandler original;

                System.EventHandler current = this.m_firstHandler;

                do
                {
                    original = current;

                    // Delegate.Remove drops the last occurrence of value's invocation list. If
                    // value was never added, it returns original unchanged, so the swap succeeds
                    // on the first pass and nothing changes; removing the only handler leaves the
                    // field null.
                    System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_firstHandler, combined, original);

                } while ((object)current != (object)original);

            }
        }

        /// <summary>
        /// Same compare-and-swap subscription pattern as rvhfc, applied to m_secondHandler.
        /// </summary>
        public event System.EventHandler rvhfd
        {
            add
            {
                System.EventHandler original;

                System.EventHandler current = this.m_secondHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_secondHandler, combined, original);

                } while ((object)current != (object)original);

            }
            remove
            {
                System.EventHandler original;

                System.EventHandler current = this.m_secondHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_secondHandler, combined, original);

                } while ((object)current != (object)original);

            }
        }

        /// <summary>
        /// Same compare-and-swap subscription pattern as rvhfc, applied to m_thirdHandler.
        /// </summary>
        public event System.EventHandler rvhfe
        {
            add
            {
                System.EventHandler original;

                System.EventHandler current = this.m_thirdHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_thirdHandler, combined, original);

                } while ((object)current != (object)original);

            }
            remove
            {
                System.EventHandler original;

                System.EventHandler current = this.m_thirdHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_thirdHandler, combined, original);

                } while ((object)current != (object)original);

            }
        }

        /// <summary>
        /// Same compare-and-swap subscription pattern as rvhfc, applied to m_fourthHandler.
        /// </summary>
        public event System.EventHandler rvhff
        {
            add
            {
                System.EventHandler original;

                System.EventHandler current = this.m_fourthHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_fourthHandler, combined, original);

                } while ((object)current != (object)original);

            }
            remove
            {
                System.EventHandler original;

                System.EventHandler current = this.m_fourthHandler;

                do
                {
                    original = current;

                    System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(original, value);

                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.m_fourthHandler, combined, original);

                } while ((object)current != (object)original);

            }
        }

        /// <summary>
        /// Same compare-and-swap subscription pattern, here with the RenderingEngineBase.xwbzb
        /// delegate type over m_engineHandler.
        /// </summary>
        public event RenderingEngineBase.xwbzb rvhfg
        {
            add
            {
                RenderingEngineBase.xwbzb original;

                RenderingEngineBase.xwbzb current = this.m_engineHandler;

                do
                {
                    original = current;

                    RenderingEngineBase.xwbzb combined = (RenderingEngineBase.xwbzb)System.Delegate.Combine(original, value);

                    current = System.Threading.Interlocked.CompareExchange<RenderingEngineBase.xwbzb>(ref this.m_engineHandler, combined, original);

                } while ((object)current != (object)original);
            }
            remove
            {
                RenderingEngineBase.xwbzb original;

                RenderingEngineBase.xwbzb current = this.m_engineHandler;

                do
                {
                    original = current;

                    RenderingEngineBase.xwbzb combined = (RenderingEngineBase.xwbzb)System.Delegate.Remove(original, value);

                    current = System.Threading.Interlocked.CompareExchange<RenderingEngineBase.xwbzb>(ref this.m_engineHandler, combined, original);

                } while ((object)current != (object)original);
            }
        }

        #region Methods

        /// <summary>
        /// Translates engine-level line settings into a LineStyle. The enum casts keep the
        /// underlying numbers, so jjkmx and jjkmw must number their members the same way as
        /// LineAntialias and LinePattern; the color int goes through jjkrc.mttfd. mtteg and the
        /// mudwd builders share it, so every line gets its style the same way.
        /// </summary>
        private LineStyle CreateLineStyle(jjkmx antialias, int color, jjkmw pattern, int patternScale, float width)
        {
            return new LineStyle(null)
            {
                AntiAliasing = (LineAntialias)antialias,
                Color = jjkrc.mttfd(color),
                Pattern = (LinePattern)pattern,
                PatternScale = patternScale,
                Width = width
            };
        }

        /// <summary>
        /// Returns points along a circular arc around center, or null when radius is below 1 or
        /// when the arc needs fewer than 1 or more than 20000 segments. Screen Y grows downward, so
        /// Y subtracts the sine, which makes increasing angles turn counterclockwise on screen.
        /// mudxw uses it to build arc lines.
        /// </summary>
        protected PointFloat[] mttft(PointFloat center, double radius, double startAngle = 0, double endAngle = 0)
        {
            if (radius < 1)
            {
                return null;
            }

            double start = startAngle;
            double end = endAngle;
            bool closed = false;
            // C# % keeps the sign of the dividend, so sweep lies strictly between -2π and 2π, and
            // a negative value walks the angle clockwise. Example: start 0 and end 3π give π; end
            // -π/2 gives -π/2.
            double sweep = (end - start) % FullCircle;

            // A sweep of zero or of one full turn, within 0.00001, is treated as a whole circle.
            // So start 0 with end 2π or end 4π draws a closed ring rather than nothing.
            if (System.Math.Abs(sweep) < 0.00001 || System.Math.Abs(sweep - FullCircle) < 0.00001)
            {
                sweep = FullCircle;
                closed = true;
            }

            // sweep·radius / √(2·radius) equals |sweep|·√(radius/2), so larger circles get more
            // segments but fewer per unit of arc length. Example: a full circle of radius 50 gives
            // 6.2832·50/10 = 31.4, truncated to 31; radius 8 over a quarter turn gives 1.5708·8/4
            // = 3.14, so 3.
            int segmentCount = (int)System.Math.Abs(sweep * radius / Math.Sqrt(2 * radius));

            if (segmentCount < 1)
            {
                return null;
            }

            if (segmentCount > 20000)
            {
                return null;
            }

            // One slot more than the segment count. An open arc fills all segmentCount+1 points; a
            // closed one computes segmentCount points and copies the first into the last slot.
            PointFloat[] points = new PointFloat[segmentCount + 1];

            float centerX = center.X;
            float centerY = center.Y;
            double angle = start;
            float cos = (float)System.Math.Cos(angle);
            float sin = (float)System.Math.Sin(angle);
            float x = (float)(centerX + (cos * radius));
            float y = (float)(centerY - (sin * radius));

            // The step keeps the sign of the sweep. For the radius-8 quarter turn the step is
            // 1.5708/3 ≈ 0.5236, and points fall at 0, 0.5236, 1.0472 and 1.5708 radians.
            double step = sweep / segmentCount;

            int count = closed ? segmentCount : segmentCount + 1;
            for (int index = 0; index < count; index++)
            {
                x = (float)(centerX + (Math.Cos(angle) * radius));
                y = (float)(centerY - (Math.Sin(angle) * radius));
                points[index] = new PointFloat();
                points[index].X = x;
                points[index].Y = y;
                angle += step;
            }
            // Copying point 0 instead of computing the final angle again makes the ring close
            // exactly despite float rounding. For radius 50 the array holds 32 points, and
            // points[31] equals points[0].
            if (closed)
            {
                points[segmentCount] = new PointFloat();
                points[segmentCount].X = points[0].X;
                points[segmentCount].Y = points[0].Y;
            }
            return points;
        }

        /// <summary>
        /// Starts a new frame count and reports success; neither argument is used.
        /// </summary>
        public bool mttdc(object xhamp, jjknr xhamq)
        {
            m_frameCount = 0;
            return true;
        }

        public void mudzp()
        {
        }

        public void mudwg(int xhamp, jjkmv xhamq, ref jjksk geometry)
        {
            geometry = null;
        }

        public void mudwf(int xhamp, int xhamq, int xhamr, int xhams, bool xhamt, out jjksk first, out jjksk second, out jjksk third)
        {
            first = null;
            second = null;
            third = null;
        }

        /// <summary>
        /// Only the color is used. It is packed to an int with mtssf and given to the root, the
        /// same call UpdateTransform makes with the background color.
        /// </summary>
        public void mtsre(ColorRD color, float xhamq = 1, int xhamr = 0)
        {
            m_root.mtsre(color.mtssf());
        }

        /// <summary>
        /// Accepts a single jjkqy or an IList of geometry, recursing through nested lists, and
        /// calls m_root.mttdj and then m_root.mttdi for each leaf. Null is ignored, and any other
        /// leaf type raises ArgumentException. Unlike mttdg, mttdi runs once per leaf rather than
        /// once per call.
        /// </summary>
        public void mtteq(jjksk geometry)
        {
            if (geometry == null)
            {
                return;
            }
            if (geometry is IList)
            {
                // The foreach casts each element to jjksk, so a list holding other types throws
                // InvalidCastException before the type check below is reached.
                foreach (jjksk item in geometry as IList)
                {
                    mtteq(item);
                }
                return;
            }
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry == null)
            {
                throw new System.ArgumentException(jjkxj.mudtt(23948));
            }
            m_root.mttdj(gdiGeometry);
            m_root.mttdi();
        }

        /// <summary>
        /// Both arguments are ignored; the root's mttdh takes none.
        /// </summary>
        public void mttdh(ColorRD xhamp, int xhamq = 0)
        {
            m_root.mttdh();
        }

        public void mueap(jjksk xhamp, float xhamq)
        {
        }

        public void mueaq(jjksk xhamp, float xhamq)
        {
        }

        /// <summary>
        /// Each element of a List&lt;jjkqy&gt; or List&lt;jjksk&gt; goes to the static jjksk.mtsbk,
        /// while a lone jjkqy goes to m_root.mtqio instead. Anything else, including null, is
        /// ignored without error.
        /// </summary>
        public void mttdm(object geometry)
        {
            if (geometry is List<jjkqy>)
            {
                foreach (jjkqy item in geometry as List<jjkqy>)
                {
                    jjksk.mtsbk(item);
                }
                return;
            }
            // Both list checks are needed because List<T> is invariant: a List<jjkqy> is not a
            // List<jjksk>, so this second test alone would miss it.
            if (geometry is List<jjksk>)
            {
                foreach (jjksk item in geometry as List<jjksk>)
                {
                    jjksk.mtsbk(item);
                }
                return;
            }
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry != null)
            {
                m_root.mtqio(gdiGeometry);
            }
        }

        public void mtthe(ref object xhamp)
        {
        }

        public void mtqiu(ref object xhamp)
        {
        }

        public void mueaj(object xhamp)
        {
        }

        public void mttkn(int xhamp)
        {
        }

        public void mtqit(ref object xhamp)
        {

        }

        public void mudzq()
        {
        }

        /// <summary>
        /// Counts a frame, lets the root run mtrse, and marks a frame as pending; mudye clears that
        /// flag again. The returned jjkmf.mtryy does not depend on the arguments.
        /// </summary>
        public jjkmf mudyg(bool xhamp, bool xhamq = false)
        {
            m_frameCount++;
            m_root.mtrse();
            m_framePending = true;
            return jjkmf.mtryy;
        }

        public void mudzk(int xhamp, int xhamq)
        {
        }

        public double mudve(out double first, out double second, out double third)
        {
            first = 0;
            second = 0;
            third = 0;
            return 0;
        }

        public void mudyf()
        {
        }

        public void mudvf()
        {
        }

        public void mudvg()
        {
        }

        public void mtten(bool xhamp)
        {
        }

        public void mudzf()
        {
        }

        public void mttdk()
        {
            m_root.mttdk();
        }

        /// <summary>
        /// Draws a checkbox at (x, y) with side length size. The frame is four filled strips of
        /// width border, built as eight triangles (24 points) in backColor and drawn in one call;
        /// the inside of the box is not painted. When isChecked is true, the same geometry object
        /// is refilled with the mark's four triangles (12 points) in checkColor and drawn again,
        /// then disposed.
        /// </summary>
        public void mttec(int x, int y, int size, int border, bool isChecked, ColorRD backColor, ColorRD checkColor,
            CheckmarkStyle style)
        {
            int boxPointCount = 24;
            int checkPointCount = 12;

            float left = x;
            float top = y;
            float boxSize = size;
            float frame = border;
            PointFloat[] points = new PointFloat[boxPointCount];

            int index = 0;

            int backArgb = backColor.mtssf();
            int checkArgb = checkColor.mtssf();

            // Top strip: two triangles covering x from left to left+size and y from top to
            // top+border. Example with x=10, y=10, size=20, border=2: the rectangle from (10,10)
            // to (30,12).
            points[index].X = left;
            points[index++].Y = top;
            points[index].X = left + boxSize;
            points[index++].Y = top + frame;
            points[index].X = left;
            points[index++].Y = top + frame;

            points[index].X = left + boxSize;
            points[index++].Y = top;
            points[index].X = left + boxSize;
            points[index++].Y = top + frame;
            points[index].X = left;
            points[index++].Y = top;

            // Bottom strip, the same shape as the top one but spanning top+size-border to
            // top+size; with the example values, y runs from 28 to 30.
            points[index].X = left;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left + boxSize;
            points[index++].Y = top + boxSize;
            points[index].X = left;
            points[index++].Y = top + boxSize;

            points[index].X = left + boxSize;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left + boxSize;
            points[index++].Y = top + boxSize;
            points[index].X = left;
            points[index++].Y = top + boxSize - frame;

            // Left strip, border wide, spanning only the height between the top and bottom strips
            // so the corners are not painted twice; in the example, x runs 10 to 12 and y runs 12
            // to 28.
            points[index].X = left;
            points[index++].Y = top + frame;
            points[index].X = left + frame;
            points[index++].Y = top + frame;
            points[index].X = left;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left + frame;
            points[index++].Y = top + frame;
            points[index].X = left + frame;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left;
            points[index++].Y = top + boxSize - frame;

            // Right strip, mirroring the left one at left+size-border to left+size; in the
            // example, x runs 28 to 30.
            points[index].X = left + boxSize - frame;
            points[index++].Y = top + frame;
            points[index].X = left + boxSize;
            points[index++].Y = top + frame;
            points[index].X = left + boxSize - frame;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left + boxSize;
            points[index++].Y = top + frame;
            points[index].X = left + boxSize;
            points[index++].Y = top + boxSize - frame;
            points[index].X = left + boxSize - frame;
            points[index++].Y = top + boxSize - frame;

            // Kind jjkqy.frjww.mtsli is also used by the fan and ring builders, which likewise
            // supply their points in groups of three.
            jjkqy geometry = new jjkqy(jjkqy.frjww.mtsli);
            geometry.mttbr(points);

            // The brush set on mttbl colors all of the frame triangles; its ARGB value comes from
            // backColor.mtssf().
            geometry.mttbl = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(backArgb));
            mttde(geometry);
            if (isChecked)
            {
                index = 0;
                points = new PointFloat[checkPointCount];

                // Every mark is given as fractions of size so that it scales with the box. Example
                // for Thin with x=10, y=10, size=20: the first triangle is (13,17), (19,23),
                // (19,27).
                if (style == CheckmarkStyle.Thin)
                {
                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.35f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.65f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;

                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.35f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.55f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.65f;

                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.2f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.2f;
                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.4f;
                }
                else if (style == CheckmarkStyle.Default)
                {
                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.25f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.55f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;

                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.25f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.15f;
                    points[index++].Y = top + boxSize * 0.55f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.55f;

                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.1f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.45f;
                    points[index++].Y = top + boxSize * 0.85f;
                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.1f;
                    points[index].X = left + boxSize * 0.85f;
                    points[index++].Y = top + boxSize * 0.4f;
                }
                else if (style == CheckmarkStyle.XMark)
                {
                    points[index].X = left + boxSize * 0.093f;
                    points[index++].Y = top + boxSize * 0.207f;
                    points[index].X = left + boxSize * 0.207f;
                    points[index++].Y = top + boxSize * 0.093f;
                    points[index].X = left + boxSize * 0.907f;
                    points[index++].Y = top + boxSize * 0.793f;

                    points[index].X = left + boxSize * 0.093f;
                    points[index++].Y = top + boxSize * 0.207f;
                    points[index].X = left + boxSize * 0.907f;
                    points[index++].Y = top + boxSize * 0.793f;
                    points[index].X = left + boxSize * 0.793f;
                    points[index++].Y = top + boxSize * 0.907f;
                    points[index].X = left + boxSize * 0.207f;
                    points[index++].Y = top + boxSize * 0.907f;

                    points[index].X = left + boxSize * 0.093f;
                    points[index++].Y = top + boxSize * 0.793f;
                    points[index].X = left + boxSize * 0.793f;
                    points[index++].Y = top + boxSize * 0.093f;
                    points[index].X = left + boxSize * 0.207f;
                    points[index++].Y = top + boxSize * 0.907f;
                    points[index].X = left + boxSize * 0.793f;
                    points[index++].Y = top + boxSize * 0.093f;
                    points[index].X = left + boxSize * 0.907f;
                    points[index++].Y = top + boxSize * 0.207f;
                }

                // Clearing the point list before adding the mark keeps the frame triangles from
                // being drawn a second time in checkColor.
                geometry.mttbf.Clear();
                geometry.mttbr(points);
                geometry.mttbl = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(checkArgb));
                mttde(geometry);
            }

            // Disposed once drawing is done, whether or not a mark was added.
            geometry.Dispose();
        }

        public bool mueba(jjksk xhamp)
        {
            return false;
        }

        /// <summary>
        /// Public entry point; it commits once after all leaves are added, as described on the
        /// private overload.
        /// </summary>
        public void mttdg(jjksk geometry)
        {
            mttdg(geometry, true);
        }

        /// <summary>
        /// Adds a single jjkqy, or every leaf of an IList (recursively), to the root through mttdf.
        /// Nested calls pass commit false, so m_root.mttdi runs only for the outermost call: a list
        /// of three geometries gives three mttdf calls followed by one mttdi. Null returns before
        /// any commit, and a leaf that is not a jjkqy raises ArgumentException.
        /// </summary>
        private void mttdg(jjksk geometry, bool commit)
        {
            if (geometry == null)
            {
                return;
            }
            if (geometry is IList)
            {
                foreach (jjksk item in geometry as IList)
                {
                    mttdg(item, false);
                }
            }
            else
            {
                jjkqy gdiGeometry = geometry as jjkqy;
                if (gdiGeometry == null)
                {
                    throw new System.ArgumentException(jjkxj.mudtt(77973));
                }
                m_root.mttdf(gdiGeometry);
            }
            if (commit)
            {
                m_root.mttdi();
            }
        }

        public void mtthf(object xhamp)
        {

        }

        public void mudxk(jjksp xhamp, jjksp xhamq, bool xhamr, bool xhams, jjkly xhamt, jjklx xhamu, ColorRD xhamv)
        {

        }

        public void mudyr(PointFloat[] xhamp, float xhamq, jjkmw xhamr, int xhams, jjkmx xhamt, int xhamu, jjkna xhamv)
        {

        }

        public void mttdw(RectangleRD xhamp, ColorRD xhamq)
        {
        }

        public RectangleRD mttdx(RectangleRD bounds, PointFloat position, double angle, jjknb fill, float borderWidth, ColorRD color, ColorRD borderColor)
        {
            // Forwards to the root, converting the fill enum with jjkrc.mttfb; the returned
            // rectangle is whatever the root reports.
            return m_root.mttdx(bounds, position, angle, jjkrc.mttfb(fill), borderWidth, color, borderColor);
        }

        /// <summary>
        /// Draws through the root with a freshly constructed BitmapFill and 0 as the last argument;
        /// of the parameters, only anchor, position, size and angle are passed on. The returned
        /// rectangle is built from position and size alone.
        /// </summary>
        public RectangleRD mudyq(PointFloat anchor, PointFloat position, SizeFloat size, ColorRD xhams, ColorRD xhamt, jjkmp xhamu, double angle, jjknb xhamw, float xhamx, ColorRD xhamy, ColorRD xhamz)
        {
            BitmapFill bitmapFill = new BitmapFill();

            m_root.mtteh(anchor, position, size, bitmapFill, angle, 0f);

            return new RectangleRD(position.X, position.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Wraps the text settings in a jjkoa item and draws it through mttdt. The bounds filled in
        /// by the jjkoa constructor are not returned to the caller.
        /// </summary>
        public void mudyj(string text, PointFloat position, jjkol font, ColorRD color, jjkmq horizontalAlignment, jjkmq verticalAlignment)
        {
            RectangleRD bounds = new RectangleRD();

            jjkoa textItem = new jjkoa(null, null, text, position, font, color, horizontalAlignment, verticalAlignment, 0, ref bounds);

            mttdt(textItem);
        }

        /// <summary>
        /// Puts the single item into a one-element array, so it takes the same m_root.mttdr path as
        /// the list overloads.
        /// </summary>
        public void mttdt(jjkoa textItem)
        {
            jjkoa[] items = new jjkoa[1];
            items[0] = textItem;
            m_root.mttdr(items);
        }

        /// <summary>
        /// Both alignments are fixed to jjkmq.mtsix. bounds is passed by reference, so the root can
        /// report the drawn area back to the caller.
        /// </summary>
        public void mttdt(string text, PointFloat position, PointFloat anchor, jjkol font, ColorRD color, double angle,
            ref RectangleRD bounds)
        {
            m_root.mttds(text, position, anchor, jjkmq.mtsix, jjkmq.mtsix, font, color, angle, ref bounds);
        }

        /// <summary>
        /// mttdr and mudyp are interchangeable here: both pass the list straight to m_root.mttdr
        /// and ignore the flag.
        /// </summary>
        public void mttdr(List<jjkoa> items, bool xhamq = false)
        {
            m_root.mttdr(items);
        }

        public void mudyp(List<jjkoa> items, bool xhamq = false)
        {
            m_root.mttdr(items);
        }

        public bool mtteh(PointFloat xhamp, PointFloat xhamq, SizeFloat xhamr, int xhams, jjkmz xhamt, int xhamu, int xhamv, ColorRD xhamw, double xhamx, float xhamy)
        {
            return false;
        }
        public bool mtteh(RectangleRD xhamp, RectangleRD xhamq, int xhamr, jjkmz xhams, int xhamt, int xhamu, ColorRD xhamv, double xhamw, float xhamx)
        {
            return false;
        }
        public void mtqhs(int xhamp, int xhamq, int xhamr, int xhams, int xhamt)
        {
        }

        public void mtqhs(int xhamp, int xhamq, int xhamr, int xhams, int xhamt, bool xhamu, bool xhamv)
        {
        }

        public bool mudxm(int xhamp, int xhamq, int xhamr, int xhams, int xhamt, ref RectangleRD xhamu)
        {
            return false;
        }

        public void mudxl(jjksz xhamp, bool xhamq)
        {
        }

        public void mudyc(jjksk xhamp)
        {

        }

        /// <summary>
        /// Draw geometry to rendered surface.
        /// </summary>
        /// <param name="geometry">
        /// Object to draw.
        /// </param>
        public void mttde(object geometry)
        {
            // A List<jjkqy> is drawn element by element; each element comes back through this
            // object overload and then moves on to the jjksk one. Any other value is tried as a
            // jjksk, and one that is not a jjksk becomes null there and is skipped without error.
            if (geometry is List<jjkqy>)
            {
                foreach (object item in geometry as List<jjkqy>)
                {
                    mttde(item);
                }
            }
            else
            {
                // The cast selects the jjksk overload at compile time. Passing geometry uncast
                // would call this method again and recurse without end.
                mttde(geometry as jjksk);
            }
        }

        /// <summary>
        /// Draw geometry to rendered surface.
        /// </summary>
        /// <param name="geometry">
        /// Object to draw.
        /// </param>
        public void mttde(jjksk geometry)
        {
            // Null is ignored, and a jjksk that is not a jjkqy raises ArgumentException. A jjkqy
            // is drawn by the root with false as its second argument.
            if (geometry == null)
            {
                return;
            }
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry == null)
            {
                throw new System.ArgumentException(jjkxj.mudtt(78035));
            }
            m_root.mttde(gdiGeometry, false);
        }

        public void mudvz(float[] xhamp, int[] xhamq)
        {
        }

        public bool mudyu(object xhamp, object xhamq, int xhamr, int xhams)
        {
            return false;
        }

        public bool mudyv(jjksk xhamp)
        {
            return false;
        }

        public bool mtqij(object xhamp, jjksk xhamq, int xhamr)
        {
            return false;
        }

        public bool mudyw(object xhamp, jjkmv xhamq)
        {
            return false;
        }

        public void mudvw(ref uint xhamp)
        {
        }

        public void mudzg(int xhamp, SharpDX.Mathematics.Interop.RawVector4 xhamq)
        {
        }

        public void mttdv(RectangleRD bounds)
        {
            m_root.mttdv(bounds);
        }

        public void mudyo(object xhamp)
        {

        }

        public void mtxli(jjklz xhamp)
        {
        }

        public void muebd(bool xhamp)
        {
        }

        public void mudze(RDLight3DList xhamp, Vector3 xhamq)
        {
        }

        public void mtyqq(RenderingEngineBase.xwbyz xhamp)
        {
        }

        public void mudzo(int xhamp)
        {
        }

        public void mtter(jjklw xhamp, bool xhamq)
        {

        }

        public void mtter(jjklw xhamp, int xhamq)
        {

        }

        public void mtter(jjklw xhamp, float xhamq)
        {

        }

        public void mtter<T>(jjklw xhamp, T xhamq) where T : struct, IConvertible
        {

        }

        public void mtrqk(int xhamp, ref int xhamq, bool xhamr = false)
        {

        }

        public void mudvb(int xhamp, RenderingDefinitions.SamplerState xhamq, jjkma xhamr)
        {
        }

        public void mudvb(int xhamp, SamplerState xhamq, TextureFilter xhamr)
        {
        }

        public void mudvb(int xhamp, SamplerState xhamq, int xhamr)
        {
        }

        public void mudzd(bool xhamp)
        {
        }

        public void mudvy(int xhamp, int xhamq)
        {
        }

        public void mtqky(int xhamp, byte[] xhamq, int xhamr, int xhams)
        {
        }

        public void mudvt(jjkmb xhamp, Matrix xhamq)
        {

        }

        public void mttfu(object xhamp)
        {
        }

        public void muecv(Matrix xhamp)
        {

        }
        public void muefe(object xhamp)
        {

        }

        public void mudvx(bool xhamp)
        {
        }

        public bool mudzc()
        {
            return true;
        }

        public string mtthm
        {
            get { return ""; }
        }

        /// <summary>
        /// Number of mudyg calls since construction, the last mttdc, or Dispose.
        /// </summary>
        public uint FrameCount
        {
            get
            {
                return m_frameCount;
            }
        }

        public bool mttem()
        {
            return false;
        }

        public uint mueff()
        {
            return 0;
        }

        public void mudvc(int xhamp, int xhamq)
        {

        }

        public RectangleRD muefg(SizeFloat size, double angle, PointFloat position, PointFloat anchor)
        {
            // Delegates to the shared RenderingEngineBase.mttuy, so this engine derives rotated
            // bounds the same way as that helper.
            return RenderingEngineBase.mttuy(size, angle, position, anchor);
        }

        public float mudwz(jjksk xhamp, ref Vector3 xhamq, ref float xhamr)
        {
            return 0;
        }
        public jjknp mudzb(int xhamp = -1)
        {
            return null;
        }
        public jjknp mudyz(BitmapAntialiasOptions xhamp)
        {
            return null;
        }

        /// <summary>
        /// Reports width and height of -1, PixelFormat.None and a null buffer, so no pixel data can
        /// be read back from this engine.
        /// </summary>
        public byte[] mudza(out int width, out int height, out PixelFormat format)
        {
            width = -1;
            height = -1;
            format = PixelFormat.None;
            return null;
        }

        public bool mttfv(string xhamp, System.Drawing.Imaging.ImageFormat xhamq, BitmapAntialiasOptions xhamr)
        {
            return false;
        }

        /// <summary>
        /// Changes the color of the specified geometry.
        /// </summary>
        /// <param name="geometry">
        /// Geometry whose color is changed.
        /// </param>
        /// <param name="color">
        /// New color as ARGB integer.
        /// </param>
        /// <returns>
        /// Old color as ARGB integer.
        /// </returns>
        public int mudzh(jjksk geometry, int color)
        {
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry == null)
            {
                return 0;
            }
            // Read before the pen is replaced, so the returned value is the old color; mttbk must
            // already hold a pen.
            int oldColor = gdiGeometry.mttbk.Color.ToArgb();

            gdiGeometry.mttbk = new Pen(System.Drawing.Color.FromArgb(color));
            // A geometry without a color list gets only the pen change.
            if (gdiGeometry.mttbh != null)
            {
                int index = 0;
                while (index < gdiGeometry.mttbh.Count)
                {
                    gdiGeometry.mttbh[index] = (ColorRD)color;
                    index++;
                }
            }
            return oldColor;
        }

        public int mtqil(object xhamp, ColorRD xhamq)
        {
            return 0;
        }

        public object mtthb(object xhamp)
        {
            return null;
        }

        /// <summary>
        /// Merges a list of jjkqy into the first one: mttbr appends each later geometry's points,
        /// and AddRange appends each later non-empty color list. The first element is modified in
        /// place and returned; the others are left as they are and stay with the caller. Null or
        /// empty input gives null, and a one-element list returns that element unchanged.
        /// </summary>
        public jjksk mtqhv(List<jjksk> geometries, bool xhamq = false, bool xhamr = true)
        {
            if (geometries == null || geometries.Count < 1)
            {
                return null;
            }
            jjkqy merged = geometries[0] as jjkqy;
            for (int index = 1; index < geometries.Count; index++)
            {
                jjkqy part = geometries[index] as jjkqy;
                merged.mttbr(part.mttbf);
                // Missing or empty color lists are skipped. Example: if the second part has 3
                // colors and the third has none, 3 entries are appended to the first part's list.
                if (part.mttbh != null && 0 < part.mttbh.Count)
                {
                    merged.mttbh.AddRange(part.mttbh);
                }
            }
            return merged;
        }

        public jjksk mtqhv(List<jjkqy> xhamp, bool xhamq = false, bool xhamr = true)
        {
            return null;
        }

        public jjksk mtqhv(List<jjksk> xhamp, float xhamq, bool xhamr = true)
        {
            return null;
        }

        public void mudxj(object xhamp)
        {
        }

        public object mttfw(jjksk xhamp, bool xhamq)
        {
            return null;
        }

        public object mttfw(jjksk xhamp)
        {
            return null;
        }

        public bool[] muefh(PointFloat[] xhamp, int xhamq, RectangleRD xhamr)
        {
            return null;
        }

        public System.Drawing.Bitmap mttfx(int xhamp)
        {
            return null;
        }

        public object mttfy(float xhamp, float xhamq, float xhamr)
        {
            return null;
        }

        public void mudxe(ref jjksk xhamp, ref jjksk xhamq, jjkni xhamr, bool xhams, Vector3 xhamt, Vector3 xhamu, int xhamv, jjkmw xhamw, int xhamx, jjkmx xhamy, int xhamz, jjknh xhana)
        {
        }

        public jjksp muefi(ref byte[] xhamp, string xhamq, ref int[] xhamr, ref RenderingEngineBase.xwbyz[] xhams, bool xhamt)
        {
            return null;
        }

        public jjksp muefi(Vector3[] xhamp, Vector3[] xhamq, int[] xhamr, int[] xhams, Vector2[] xhamt, jjknp xhamu)
        {
            return null;
        }

        public void mtthc(object xhamp, Matrix xhamq, out float[] first, out float[] second, out float[] third)
        {
            first = null;
            second = null;
            third = null;
        }

        public void mttfz(object xhamp, int[] xhamq)
        {
        }

        public void mtthd(jjksp xhamp, jjknp xhamq)
        {
        }

        public void mudxc(jjksp xhamp)
        {
        }

        public int mudyk(int xhamp, int xhamq)
        {
            return -1;
        }

        public int mudyl(int xhamp, int xhamq)
        {
            return -1;
        }

        public object mttga(float xhamp, int xhamq, int xhamr)
        {
            return null;
        }

        public object mtqhp(float xhamp, float xhamq, float xhamr, int xhams, int xhamt)
        {
            return null;
        }

        public object mttgb(float xhamp, float xhamq, int xhamr, int xhams)
        {
            return null;
        }

        public int mtqig(bool[] xhamp, ColorRD xhamq, RectangleRD xhamr)
        {
            return -1;
        }

        public int mtqig(byte[] xhamp, int xhamq, int xhamr)
        {
            return -1;
        }

        /// <summary>
        /// Converts the image with jjkse.mttpu, wraps it in a jjkre and stores it in m_textureBank.
        /// The returned int comes from the bank's mttqv, and mttdy later looks bitmaps up in the
        /// same bank by pointStyle.mtsri.
        /// </summary>
        public int mtqig(jjknp image, int xhamq)
        {
            return m_textureBank.mttqv(new jjkre(jjkse.mttpu(image)), true);
        }

        public void mudvm()
        {
        }

        public void mudvo(int xhamp)
        {
        }

        public void mudvs()
        {
        }

        public void mudvn()
        {
        }

        public void mudvp()
        {
        }

        public bool muebe()
        {
            return false;
        }

        public void mudvj(object xhamp)
        {
        }

        public void mudvq(string xhamp)
        {
        }

        public void mtqgz(string xhamp, int xhamq)
        {
        }

        public void mudvr(string xhamp, Matrix xhamq)
        {
        }

        public void mudvr(string xhamp, Vector3 xhamq)
        {
        }

        public void mudvr(string xhamp, bool xhamq)
        {
        }

        public void mudvr(string xhamp, int xhamq)
        {
        }

        public void mudvr(string xhamp, float xhamq)
        {
        }

        public void mudvr(string xhamp, Color4 xhamq)
        {
        }

        public void mudvr<T>(string xhamp, T xhamq) where T : struct
        {
        }

        public void mttgc(object xhamp, ref Matrix xhamq)
        {
        }

        public System.Lazy<uint> mudym()
        {
            return new System.Lazy<uint>(() => 0u);
        }

        public jjklz muefj()
        {
            return jjklz.mtsfu;
        }

        public bool muefk()
        {
            return false;
        }

        public List<Exception> muefl()
        {
            return new List<Exception>();
        }

        public List<EngineWarning> muefm()
        {
            return new List<EngineWarning>();
        }

        public bool muefn()
        {
            return true;
        }

        public jjkmv mttgd(jjksk xhamp)
        {
            return jjkmv.mtqbv;
        }

        public RectangleRD mttdu()
        {
            return m_root.mttdu();
        }

        public object mudyn()
        {
            return null;
        }

        public object mudvi()
        {
            return null;
        }

        public SharpDX.Result mudyh()
        {
            return new SharpDX.Result(0);
        }

        public int muduu()
        {
            return 0;
        }

        public bool muebc(jjksk xhamp, out float value)
        {
            value = 0f;
            return false;
        }

        /// <summary>
        /// Builds a new descriptor on each call. Its two strings come from jjkxj.mudtt, and every
        /// other flag and counter is a fixed value.
        /// </summary>
        public jjkoe mudvh()
        {
            return new jjkoe()
            {
                mtsqe = jjkxj.mudtt(78744),
                mtsps = false,
                mtsqb = false,
                mtsqc = false,
                mtqzd = jjkxj.mudtt(78746),
                mtspq = false,
                mtspr = false,
                mtspv = 0,
                mtspu = false,
                mtsqd = 0L,
                mtspp = false,
                mtsqa = DXFeatureLevel.Unknown,
                mtspt = false,
                mtspz = 0,
                mtspy = 0,
                mtspx = true,
                mtspw = 0
            };
        }

        public int mudzi()
        {
            return -1;
        }

        public int muduz(int xhamp, SamplerState xhamq)
        {
            return 0;
        }

        public PointInt mueak(object xhamp)
        {
            return default(PointInt);
        }

        public int mtspv()
        {
            return 0;
        }

        public void mudwh(ref jjksk xhamp, ref int xhamq, ref Vector3 xhamr, ref Vector3 xhams, ref Vector3 xhamt, ref Vector3 xhamu, ref Vector3 xhamv, bool xhamw)
        {
        }

        public void mudwi(ref jjksk xhamp, ref int xhamq, ref Vector3 xhamr, ref Vector3 xhams, ref Vector3 xhamt, ref Vector3 xhamu, ref Vector3 xhamv, bool xhamw)
        {
        }

        public void mudwj(ref jjksk xhamp, ref int xhamq, ref Vector3 xhamr, int xhams)
        {
        }

        /// <summary>
        /// Builds a single-point marker at (x, y). A geometry that is not a jjkqy is disposed here.
        /// The jjkqy view, which is null in that case, goes to m_root.mtqio, the call mttdm uses
        /// for a lone jjkqy, and then mttdy replaces geometry with the new marker.
        /// </summary>
        public void mudxa(ref jjksk geometry, int x, int y, jjkok pointStyle)
        {
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry == null && geometry != null)
            {
                geometry.Dispose();
            }
            m_root.mtqio(gdiGeometry);
            PointFloat[] points = new PointFloat[] { new PointFloat(x, y) };
            mttdy(ref geometry, points, pointStyle, false, false, null, PointColoringTarget.Off);
        }

        public void mueaw(jjksk xhamp, int xhamq, int xhamr, int xhams, bool xhamt, bool xhamu, ref float[] xhamv)
        {
        }

        public void mueax(jjksk xhamp, int xhamq, int xhamr, int xhams, bool xhamt, bool xhamu, int xhamv, float[] xhamw, ref float[] xhamx)
        {
        }

        public bool mudux()
        {
            return false;
        }

        public bool muebb(jjksk xhamp)
        {
            return false;
        }

        public bool mudys(jjksk xhamp)
        {
            return false;
        }

        public bool mudzm()
        {
            return false;
        }

        public float mttge(bool xhamp, Vector3 xhamq, object xhamr, ref Ray xhams, Vector3 xhamt, out Vector3 hitPoint, out float distance)
        {
            hitPoint = default(Vector3);
            distance = 0f;
            return 0f;
        }

        public bool mueay(jjksk xhamp, float xhamq, float xhamr)
        {
            return false;
        }

        public bool mueaz(jjksk xhamp, float xhamq, float xhamr, Ray xhams, Vector3[] xhamt, Vector3[] xhamu, out float distance, out Vector3 hitPoint, bool xhamx)
        {
            distance = 0f;
            hitPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        public void mueao(jjksk xhamp, int xhamq, int xhamr, Ray xhams, int xhamt, out float distance, out int first, out int second)
        {
            distance = 0f;
            first = 0;
            second = 0;
        }

        public bool mueam(jjksk xhamp, float xhamq, float xhamr, float xhams, out int index)
        {
            index = 0;
            return false;
        }

        public bool mttgf(jjksk xhamp, float xhamq, float xhamr, Ray xhams, Vector3[] xhamt, Vector3[] xhamu, out float distance, bool xhamw)
        {
            distance = 0f;
            return false;
        }

        public bool muean(jjksp xhamp, float xhamq, float xhamr, Ray xhams, out float distance, out jjksp hit)
        {
            distance = 0f;
            hit = null;
            return false;
        }

        public bool mtrqc(int xhamp)
        {
            return false;
        }

        public bool mudzl()
        {
            return false;
        }

        public bool muduv()
        {
            // Reports the same state as mtthh.
            return mtthh;
        }

        public bool muefo()
        {
            return false;
        }

        public object mudvl(EffectFlags xhamp, params int[] xhamq)
        {
            return null;
        }

        public jjksk mttgg(PointFloat xhamp, SizeFloat xhamq, jjkmo xhamr, ColorRD xhams)
        {
            return null;
        }

        public jjksk mudwt(float xhamp, float xhamq, float xhamr, float xhams, Vector3 xhamt, ColorRD xhamu)
        {
            return null;
        }

        public jjksk muefp(RectangleRD bounds, bool xhamq, float xhamr, jjkmw xhams, int xhamt, jjkmx xhamu, int color, jjkna xhamw)
        {
            // Only bounds and color are used: the root builds the rectangle with angle 0 and uses
            // color for both the fill and the border.
            return m_root.mttdq(bounds, 0d, ColorRD.FromArgb(color), ColorRD.FromArgb(color), 0d);
        }

        public jjksk mttgh(float xhamp, float xhamq, float xhamr, Vector3 xhams, ColorRD xhamt)
        {
            return null;
        }

        /// <summary>
        /// Builds a triangle fan around center. For each consecutive pair of points, one triangle
        /// (center, p[i], p[i+1]) is written at slots 3i to 3i+2 through mttbw; when clockwise is
        /// false, the pair is swapped to reverse the winding. Example: 4 points give 3 triangles in
        /// slots 0 to 8, and fewer than 2 points give none.
        /// </summary>
        public jjksk mttgi(PointFloat center, PointFloat[] points, ColorRD color, bool clockwise)
        {
            jjkqy geometry = new jjkqy(jjkqy.frjww.mtsli);
            int pointCount = points.Length;
            geometry.mttbv(pointCount);
            color.mtssf();
            if (clockwise)
            {
                for (int index = 0; index < pointCount - 1; index++)
                {
                    geometry.mttbw(index * 3, center, color);
                    geometry.mttbw(index * 3 + 1, points[index], color);
                    geometry.mttbw(index * 3 + 2, points[index + 1], color);
                }
            }
            else
            {
                for (int index = 0; index < pointCount - 1; index++)
                {
                    geometry.mttbw(index * 3, center, color);
                    geometry.mttbw(index * 3 + 1, points[index + 1], color);
                    geometry.mttbw(index * 3 + 2, points[index], color);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Builds an arc as a polyline. mttft supplies the points, with the sign of radius dropped;
        /// any existing geometry is disposed first, and the line is built through mudwd with
        /// antialias jjkmx.mtpzm and mode jjkna.mtskj. When mttft returns null (radius below 1, or
        /// too few or too many segments), geometry ends up null.
        /// </summary>
        public void mudxw(PointFloat center, double startAngle, double endAngle, double xhams, double xhamt, double radius, ColorRD color, ColorRD xhamw, double thickness, bool closed, jjkmw pattern, int patternScale, ref PointFloat[] xhanb, ref RectangleRD xhanc, ref jjksk geometry)
        {
            PointFloat[] arcPoints = mttft(new PointFloat(center.X, center.Y), System.Math.Abs(radius), startAngle, endAngle);
            if (geometry != null)
            {
                geometry.Dispose();
                geometry = null;
            }
            if (arcPoints != null)
            {
                jjksk line = mudwd(arcPoints, closed, (float)thickness, pattern, patternScale, jjkmx.mtpzm, color.mtssf(), jjkna.mtskj, false, false, true);
                geometry = line;
                return;
            }
            geometry = null;
        }

        /// <summary>
        /// Builds a filled ring segment between radius and radius-thickness as pairs of triangles.
        /// It also fills outline with the closed border and bounds with the extent of all vertices.
        /// An existing jjkqy is reused and its lists resized; null creates a new one with an
        /// innerColor brush; any other geometry type raises ArgumentException. The angle offsets
        /// pull the inner and outer edges in from both ends of the angle range.
        /// </summary>
        public void mudxx(PointFloat center, double startAngle, double endAngle, double innerAngleOffset, double outerAngleOffset, double radius, ColorRD innerColor, ColorRD outerColor, double thickness, ref PointFloat[] outline, ref RectangleRD bounds, ref jjksk geometry)
        {
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry == null)
            {
                if (geometry != null)
                {
                    throw new System.ArgumentException(jjkxj.mudtt(78354));
                }
                gdiGeometry = new jjkqy(jjkqy.frjww.mtsli);
                geometry = gdiGeometry;
                gdiGeometry.mttbl = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(innerColor.mtssf()));
            }
            // A radius below 1 hands the geometry to jjksk.mttrk, the call other builders here
            // make on a geometry they are about to replace, and leaves outline and bounds
            // untouched.
            if (radius < 1)
            {
                jjksk.mttrk(ref geometry);
                return;
            }
            float centerX = center.X;
            float centerY = center.Y;
            double fullCircle = 6.283185307179586;
            double start = startAngle;
            // Same sweep rules and segment formula as mttft. Only segmentCount is taken from the
            // sweep; the vertex angles below come straight from startAngle and endAngle.
            double sweep = (endAngle - start) % fullCircle;
            if (System.Math.Abs(sweep) < 0.00001 || System.Math.Abs(sweep - fullCircle) < 0.00001)
            {
                sweep = fullCircle;
            }
            int segmentCount = (int)System.Math.Abs(sweep * radius / System.Math.Sqrt(2 * radius));
            // A count outside 1 to 20000 returns with outline and bounds unchanged, keeping any
            // geometry that was created above.
            if (segmentCount < 1)
            {
                return;
            }
            if (segmentCount > 20000)
            {
                return;
            }
            segmentCount = System.Math.Min(segmentCount, 50000);
            // & -2 clears the lowest bit, rounding the count down to an even number. Example: 31
            // becomes 30 and 12 stays 12. A count of 1 becomes 2, not 0.
            segmentCount = System.Math.Max(segmentCount & -2, 2);

            // Each edge has segmentCount sample angles, from its own start to its own end. The
            // first loop pass uses the start angle for both ends of its segment, so the angles
            // advance segmentCount-1 times, matching the divisor. Example: startAngle 0, endAngle
            // π/2, innerAngleOffset 0.1 and 30 segments give innerStep = (1.4708 - 0.1)/29 ≈
            // 0.0472.
            double innerStart = startAngle + innerAngleOffset;
            double innerEnd = endAngle - innerAngleOffset;
            double innerStep = (innerEnd - innerStart) / (segmentCount - 1);
            double outerStart = startAngle + outerAngleOffset;
            double outerEnd = endAngle - outerAngleOffset;
            double outerStep = (outerEnd - outerStart) / (segmentCount - 1);

            // Six vertices per segment form two triangles: (previous inner, inner, previous outer)
            // and (inner, outer, previous outer). A full circle of radius 50 has 30 segments, so
            // 180 vertices.
            int vertexCount = segmentCount * 6;
            // When the lists must shrink, both are cleared first so that the Capacity assignments
            // below are never smaller than Count, which List<T> rejects with
            // ArgumentOutOfRangeException. When they grow, existing entries are kept and
            // placeholders appended. Either way both lists end with exactly vertexCount entries,
            // and the loop overwrites them by index.
            if (gdiGeometry.mttbf.Count > vertexCount)
            {
                gdiGeometry.mttbf.Clear();
                gdiGeometry.mttbh.Clear();
            }
            gdiGeometry.mttbf.Capacity = vertexCount;
            gdiGeometry.mttbh.Capacity = vertexCount;
            for (int index = gdiGeometry.mttbf.Count; index < vertexCount; index++)
            {
                gdiGeometry.mttbf.Add(new PointFloat());
                gdiGeometry.mttbh.Add(new ColorRD());
            }

            // Room for segmentCount inner points, the final inner point, segmentCount outer points
            // written backwards, and a closing copy of the first inner point: 2·segmentCount + 2
            // in total.
            outline = new PointFloat[segmentCount * 2 + 2];

            double outerRadius = radius;
            // A thickness at or above the radius clamps the inner edge to the center, which turns
            // the ring into a pie slice.
            double innerRadius = outerRadius - thickness;
            if (innerRadius < 0)
            {
                innerRadius = 0;
            }

            double innerAngle = innerStart;
            double outerAngle = outerStart;
            float previousOuterX = (float)(centerX + System.Math.Cos(outerAngle) * outerRadius);
            float previousOuterY = (float)(centerY - System.Math.Sin(outerAngle) * outerRadius);
            float previousInnerX = (float)(centerX + System.Math.Cos(innerAngle) * innerRadius);
            float previousInnerY = (float)(centerY - System.Math.Sin(innerAngle) * innerRadius);
            int backIndex = segmentCount * 2;
            float outerX = 0f;
            float outerY = 0f;
            float innerX = 0f;
            float innerY = 0f;
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            for (int segment = 0; segment < segmentCount; segment++)
            {
                // The last pass snaps both angles to their exact end values, so rounding from the
                // repeated additions leaves no gap at the end of the segment.
                if (segment == segmentCount - 1)
                {
                    innerAngle = innerEnd;
                    outerAngle = outerEnd;
                }
                outerX = (float)(centerX + System.Math.Cos(outerAngle) * outerRadius);
                outerY = (float)(centerY - System.Math.Sin(outerAngle) * outerRadius);
                innerX = (float)(centerX + System.Math.Cos(innerAngle) * innerRadius);
                innerY = (float)(centerY - System.Math.Sin(innerAngle) * innerRadius);

                int vertex = segment * 6;
                // Inner vertices take innerColor and outer ones outerColor, so the color list
                // pairs each point with the edge it lies on.
                gdiGeometry.mttbf[vertex] = new PointFloat(previousInnerX, previousInnerY);
                gdiGeometry.mttbh[vertex] = innerColor;
                gdiGeometry.mttbf[vertex + 1] = new PointFloat(innerX, innerY);
                gdiGeometry.mttbh[vertex + 1] = innerColor;
                gdiGeometry.mttbf[vertex + 2] = new PointFloat(previousOuterX, previousOuterY);
                gdiGeometry.mttbh[vertex + 2] = outerColor;
                gdiGeometry.mttbf[vertex + 3] = new PointFloat(innerX, innerY);
                gdiGeometry.mttbh[vertex + 3] = innerColor;
                gdiGeometry.mttbf[vertex + 4] = new PointFloat(outerX, outerY);
                gdiGeometry.mttbh[vertex + 4] = outerColor;
                gdiGeometry.mttbf[vertex + 5] = new PointFloat(previousOuterX, previousOuterY);
                gdiGeometry.mttbh[vertex + 5] = outerColor;

                // outline is filled from both ends: inner points forward from index 0, outer
                // points backward from index 2·segmentCount. The first pass also writes the
                // starting outer point and a copy of the starting inner point into the last two
                // slots, which closes the polygon. With 30 segments: inner points at 0 to 30,
                // outer points at 31 to 60, and the closing point at 61.
                outline[segment].X = previousInnerX;
                outline[segment].Y = previousInnerY;
                outline[backIndex].X = outerX;
                outline[backIndex].Y = outerY;
                if (segment == 0)
                {
                    outline[segmentCount * 2].X = previousOuterX;
                    outline[segmentCount * 2].Y = previousOuterY;
                    outline[segmentCount * 2 + 1].X = previousInnerX;
                    outline[segmentCount * 2 + 1].Y = previousInnerY;
                }
                backIndex--;

                // The min and max scan covers the previous and current inner and outer corners of
                // every segment, so bounds encloses every vertex written to the geometry.
                if (previousOuterX < minX)
                {
                    minX = previousOuterX;
                }
                if (previousOuterY < minY)
                {
                    minY = previousOuterY;
                }
                if (outerX < minX)
                {
                    minX = outerX;
                }
                if (outerY < minY)
                {
                    minY = outerY;
                }
                if (previousInnerX < minX)
                {
                    minX = previousInnerX;
                }
                if (previousInnerY < minY)
                {
                    minY = previousInnerY;
                }
                if (innerX < minX)
                {
                    minX = innerX;
                }
                if (innerY < minY)
                {
                    minY = innerY;
                }
                if (maxX < previousOuterX)
                {
                    maxX = previousOuterX;
                }
                if (maxY < previousOuterY)
                {
                    maxY = previousOuterY;
                }
                if (maxX < outerX)
                {
                    maxX = outerX;
                }
                if (maxY < outerY)
                {
                    maxY = outerY;
                }
                if (maxX < previousInnerX)
                {
                    maxX = previousInnerX;
                }
                if (maxY < previousInnerY)
                {
                    maxY = previousInnerY;
                }
                if (maxX < innerX)
                {
                    maxX = innerX;
                }
                if (maxY < innerY)
                {
                    maxY = innerY;
                }

                previousOuterX = outerX;
                previousOuterY = outerY;
                previousInnerX = innerX;
                previousInnerY = innerY;
                innerAngle += innerStep;
                outerAngle += outerStep;
            }
            // Index segmentCount receives the inner end point, joining the forward run of inner
            // points to the backward run of outer points.
            outline[segmentCount].X = innerX;
            outline[segmentCount].Y = innerY;
            // Width and height come from the extremes. For example, a full ring of radius 50
            // centered at (100, 100) spans roughly 50 to 150 on both axes, giving about (50, 50,
            // 100, 100).
            bounds = new RectangleRD(minX, minY, maxX - minX, maxY - minY);
        }

        public jjksk mttgj(float xhamp, float xhamq, int xhamr, Vector3 xhams, ColorRD xhamt, bool xhamu)
        {
            return null;
        }

        public jjksk mttgj(float xhamp, float xhamq, int xhamr, Matrix xhams, ColorRD xhamt)
        {
            return null;
        }

        public void mudxv(PointFloat xhamp, PointFloat xhamq, float xhamr, float xhams, float xhamt, ColorRD xhamu, ColorRD xhamv, ColorRD xhamw, ref jjksk geometry)
        {
            geometry = null;
        }

        public jjksk mttgk(float xhamp, float xhamq, int xhamr, Vector3 xhams, ColorRD xhamt)
        {
            return null;
        }

        public void mudxy(PointFloat xhamp, double xhamq, double xhamr, double xhams, float xhamt, float xhamu, ColorRD xhamv, ColorRD xhamw, float xhamx, ref jjksk geometry)
        {
            geometry = null;
        }

        public jjksk mttgl(jjksk geometry, ColorRD color, double xhamr)
        {
            jjkqy gdiGeometry = geometry as jjkqy;
            if (gdiGeometry != null)
            {
                int pointCount = gdiGeometry.mttbf.Count;
                PointFloat[] points = new PointFloat[gdiGeometry.mttbf.Count];
                for (int index = 0; index < pointCount; index++)
                {
                    points[index] = new PointFloat(gdiGeometry.mttbf[index].X, gdiGeometry.mttbf[index].Y);
                }
                jjksk result = gdiGeometry;
                mtteb(ref result, points, color, true);
                return result;
            }
            if (geometry != null)
            {
                throw new System.ArgumentException(jjkxj.mudtt(78925));
            }
            return null;
        }

        public void mttea(ref jjksk xhamp, jjkob[] xhamq, float xhamr, float xhams, bool xhamt, bool xhamu, ColorRD xhamv, ColorRD xhamw, ref jjksk geometry)
        {
            geometry = null;
        }

        public void mueau(double xhamp, double xhamq, bool xhamr, int xhams, float xhamt, float xhamu, int xhamv, int xhamw, out jjksk first, out jjksk second, out jjksk third, int xhana, int xhanb, out int count, bool xhand, jjknd xhane, jjkmm xhanf, jjkmi xhang, jjkmk xhanh, bool xhani, bool xhanj, bool xhank, int xhanl, jjkof[][] xhanm, ref object xhann, ref object xhano, ref object xhanp, ref object xhanq, ref object xhanr, ref object xhans, ref int xhant, ref bool xhanu)
        {
            first = null;
            second = null;
            third = null;
            count = 0;
        }

        public jjksx muebf(int xhamp, int xhamq, int xhamr, jjkmm xhams, bool xhamt, int xhamu, ref int[][] xhamv, ref int[,] xhamw, ref float xhamx, ref float xhamy, out jjksx result)
        {
            result = null;
            return null;
        }

        /// <summary>
        /// Builds a line with optional arrowheads through the root, which returns one list for the
        /// line and one for each arrow. The three old geometries go through jjksk.mttrk before they
        /// are replaced. Only the first entry of each list is kept, and a null list leaves the
        /// matching output null.
        /// </summary>
        public void mtteg(PointFloat[] points, float width, jjkmw pattern, int patternScale, jjkmx antialias, jjkna xhamu, int color, jjkmh startArrow, float startArrowSize, jjkmh endArrow, float endArrowSize, float arrowScale, ref jjksk lineGeometry, ref jjksk startGeometry, ref jjksk endGeometry)
        {
            LineStyle lineStyle = CreateLineStyle(antialias, color, pattern, patternScale, width);
            List<jjkqy> lineParts;
            List<jjkqy> startParts;
            List<jjkqy> endParts;
            m_root.mtteg(points, lineStyle, (ArrowStyle)startArrow, startArrowSize, (ArrowStyle)endArrow, endArrowSize, arrowScale, out lineParts, out startParts, out endParts);
            jjksk.mttrk(ref lineGeometry);
            jjksk.mttrk(ref startGeometry);
            jjksk.mttrk(ref endGeometry);
            lineGeometry = lineParts != null ? lineParts[0] : null;
            startGeometry = startParts != null ? startParts[0] : null;
            endGeometry = endParts != null ? endParts[0] : null;
        }

        public List<jjksk> mttdo(jjkob[] xhamp, bool xhamq, bool xhamr, bool xhams, float xhamt, jjkmw xhamu, int xhamv, jjkmx xhamw, jjkna xhamx, int xhamy, float xhamz, jjkmw xhana, int xhanb, jjkmx xhanc, jjkna xhand, int xhane, int xhanf)
        {
            return null;
        }
        #endregion

        void IRenderingEngine.muebk(ColorRD[] xhamp, float[][] xhamq)
        {
            System.Diagnostics.Debugger.Break();
        }

        void IRenderingEngine.muebl(ref jjksk xhamp, double[][,] xhamq, float[][][] xhamr, double[][][,] xhams, jjkod xhamt)
        {
            System.Diagnostics.Debugger.Break();
        }

        void IRenderingEngine.muebm(jjksk xhamp, jjkod xhamq, int xhamr)
        {
            System.Diagnostics.Debugger.Break();
        }

        void IRenderingEngine.muecx()
        {
            System.Diagnostics.Debugger.Break();
        }

        void IRenderingEngine.muecy(List<double[,]> xhamp, List<ColorRD> xhamq, List<double[]> xhamr, List<jjknj[]> xhams, List<RectangleRD> xhamt, List<jjksk> xhamu, ColorRD xhamv, jjksk xhamw, ref jjksk xhamx, int xhamy)
        {
            System.Diagnostics.Debugger.Break();
        }

        void IRenderingEngine.muebo(jjksk xhamp, Vector3 xhamq)
        {
            System.Diagnostics.Debugger.Break();

        }

        void IRenderingEngine.muebq(RectangleRD xhamp, bool xhamq)
        {

        }

        void IRenderingEngine.muebs(RectangleRD xhamp)
        {

        }

        void IRenderingEngine.muebu()
        {

        }

        public jjknk muebv(jjksk xhamp)
        {
            return jjknk.mtsld;
        }

        public void muebw(ref jjksk xhamp, double[,] xhamq, uint xhamr, uint xhams, uint xhamt, uint xhamu)
        {
            System.Diagnostics.Debugger.Break();
        }

        public void muebx(ref jjksk xhamp, double[,] xhamq)
        {
            System.Diagnostics.Debugger.Break();
        }

        public void mueby(ref jjksk xhamp, PointFloat xhamq, float xhamr, float xhams, float xhamt, float xhamu)
        {
            System.Diagnostics.Debugger.Break();
        }

        public void muefz(bool xhamp)
        {
            System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Creates a triangle fan from a center point to the given points.
        /// </summary>
        jjksk IRenderingEngine.mudxr(PointFloat center, PointFloat[] points, ColorRD color, bool clockwise)
        {
            jjkqy geometry = new jjkqy(jjkqy.frjww.mtsli);
            int pointCount = points.Length;
            PointFloat[] triangles = new PointFloat[pointCount * 3];
            int argb = color.mtssf();
            if (clockwise)
            {
                for (int index = 0; index < pointCount - 1; index++)
                {
                    triangles[index * 3] = new PointFloat(center.X, center.Y);
                    triangles[index * 3 + 1] = new PointFloat(points[index].X, points[index].Y);
                    triangles[index * 3 + 2] = new PointFloat(points[index + 1].X, points[index + 1].Y);
                }
            }
            else
            {
                for (int index = 0; index < pointCount - 1; index++)
                {
                    triangles[index * 3] = new PointFloat(center.X, center.Y);
                    triangles[index * 3 + 1] = new PointFloat(points[index + 1].X, points[index + 1].Y);
                    triangles[index * 3 + 2] = new PointFloat(points[index].X, points[index].Y);
                }
            }
            geometry.mttbr(triangles);
            geometry.mttbl = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(argb));
            return geometry;
        }

        /// <summary>
        /// Returns the object produced by source.mtrdr() with every point shifted by (offsetX,
        /// offsetY), or null when geometry is not a jjkqy. A zero offset skips the loop. Example:
        /// an offset of (5, -2) moves a point at (10, 10) to (15, 8).
        /// </summary>
        jjksk IRenderingEngine.mudxo(jjksk geometry, float offsetX, float offsetY)
        {
            jjkqy source = geometry as jjkqy;
            jjkqy copy = source != null ? source.mtrdr() as jjkqy : null;
            if (copy != null)
            {
                if (offsetX != 0f || offsetY != 0f)
                {
                    for (int index = 0; index < copy.mttbf.Count; index++)
                    {
                        copy.mttbf[index] = new PointFloat(copy.mttbf[index].X + offsetX, copy.mttbf[index].Y + offsetY);
                    }
                }
            }
            return copy;
        }

        #region mudwd

        /// <summary>
        /// Disposes any previous geometry and builds a new line from a copy of points made by
        /// ToArray, so the root does not receive the caller's array. A lineMode equal to
        /// jjkna.mtski reaches the root as a true flag, and any other mode as false. The result is
        /// always jjknk.mtsld.
        /// </summary>
        public jjknk mudwd(jjknk xhamp, ref jjksk geometry, RenderingDefinitions.PointFloat[] points, bool closed, float width, jjkmw pattern, int patternScale, jjkmx antialias, int color, jjkna lineMode,
            bool xhamz, bool xhana, int[] xhanb, bool xhanc)
        {
            if (geometry != null)
            {
                geometry.Dispose();
            }
            PointFloat[] pointArray = points.ToArray();

            LineStyle lineStyle = CreateLineStyle(antialias, color, pattern, patternScale, width);

            jjkqy line = m_root.mttdo(pointArray, closed, lineStyle, lineMode == jjkna.mtski);
            geometry = line;
            return jjknk.mtsld;
        }

        public jjknk mudwd(jjknk xhamp, ref jjksk geometry, RenderingDefinitions.PointFloat[] points, bool closed, float width, jjkmw pattern, int patternScale, jjkmx antialias, int color, jjkna lineMode,
            bool first, bool second, bool xhanb)
        {
            // This overload and the next release the old geometry through jjksk.mttrk instead of
            // Dispose, then defer to the core builder below, which passes points on without
            // copying.
            jjksk.mttrk(ref geometry);
            geometry = mudwd(points, closed, width, pattern, patternScale, antialias, color, lineMode, first, second, true);

            return jjknk.mtsld;
        }

        public void mudwd(ref jjksk geometry, RenderingDefinitions.PointFloat[] points, bool closed, float width, jjkmw pattern, int patternScale, jjkmx antialias, int color, jjkna lineMode,
            bool first, bool second, float[] xhana)
        {
            jjksk.mttrk(ref geometry);
            geometry = mudwd(points, closed, width, pattern, patternScale, antialias, color, lineMode, first, second, true);
        }

        /// <summary>
        /// Every line overload ends here: the style comes from CreateLineStyle, and then
        /// m_root.mttdo receives the points, the closed flag and the jjkna.mtski test.
        /// </summary>
        public jjksk mudwd(RenderingDefinitions.PointFloat[] points, bool closed, float width, jjkmw pattern, int patternScale,
            jjkmx antialias, int color, jjkna lineMode, bool xhamx, bool xhamy, bool xhamz)
        {
            LineStyle lineStyle = CreateLineStyle(antialias, color, pattern, patternScale, width);
            return m_root.mttdo(points, closed, lineStyle, lineMode == jjkna.mtski);
        }

        /// <summary>
        /// Always builds a closed line in jjkna.mtski mode. The float array argument is not passed
        /// on.
        /// </summary>
        public void mudwc(ref jjksk geometry, PointFloat[] points, float[] xhamr, float width, jjkmw pattern, int patternScale, jjkmx antialias, int color)
        {
            geometry = mudwd(points, true, width, pattern, patternScale, antialias, color, jjkna.mtski, false, false, true);
        }
        #endregion

        public void mudwm()
        {
        }

        public jjksk mtqip(Vector3[] xhamp, bool xhamq, float xhamr, jjkmy xhams, jjkmw xhamt, int xhamu, jjkmx xhamv, ColorRD xhamw, jjkna xhamx)
        {
            return null;
        }

        public void mudwl(ref jjksk xhamp, Vector3[] xhamq, bool xhamr, float xhams, jjkmy xhamt, jjkmw xhamu, int xhamv, jjkmx xhamw, ColorRD xhamx, jjkna xhamy)
        {

        }

        public jjksk mtqip(Vector3[] xhamp, bool xhamq, float xhamr, jjkmy xhams, jjkmw xhamt, int xhamu, jjkmx xhamv, ColorRD[] xhamw, jjkna xhamx)
        {
            return null;
        }

        public void mudwo(ref jjksk xhamp, Vector3[] xhamq, int[] xhamr, Vector2[] xhams, Vector3[] xhamt, jjkok xhamu, bool xhamv)
        {
        }

        public void mudwn(double xhamp, double xhamq, int xhamr, bool xhams, jjkmz xhamt, int xhamu, int xhamv, jjknp xhamw,
            int xhamx, int xhamy, RenderingEngineBase.xwbyz xhamz, Vector3 xhana, ref int xhanb,
            ref jjksk xhanc)
        {
        }

        public jjksk mttej(PointFloat[] xhamp, float xhamq, float xhamr, float xhams, float xhamt, jjkmt xhamu, jjkms xhamv, jjkmp xhamw,
            ColorRD xhamx, ColorRD xhamy, ColorRD xhamz, ColorRD xhana, int[] xhanb)
        {
            return null;
        }

        public jjksk mttgm(float xhamp, float xhamq, float xhamr, int xhams, int xhamt, double xhamu, double xhamv, Vector3 xhamw, ColorRD xhamx,
            out Vector3 first, out Vector3 second, out Vector3 third)
        {
            first = new Vector3();
            second = new Vector3();
            third = new Vector3();

            return null;
        }

        public jjksk mttgn(float xhamp, float xhamq, float xhamr, float xhams, int xhamt, int xhamu, double xhamv, double xhamw,
            Vector3 xhamx, ColorRD xhamy, out Vector3 first, out Vector3 second, out Vector3 third)
        {
            first = new Vector3();
            second = new Vector3();
            third = new Vector3();

            return null;
        }

        public jjksk mttek(PointFloat[] xhamp, ColorRD[] xhamq)
        {
            return null;
        }

        public jjksk mttgo(PointFloat3DWithIndex[] xhamp, ColorRD xhamq, int xhamr)
        {
            return null;
        }

        public jjksk mttgo(PointFloat3DWithIndex[] xhamp, ColorRD[] xhamq, int xhamr)
        {
            return null;
        }

        public void muecu(ref jjksk geometry, PointFloat3DWithIndex[] xhamq, object xhamr, ColorRD xhams, bool xhamt, bool xhamu)
        {
            jjksk.mttrk(ref geometry);
        }

        public object mttgp(PointDouble3D[] xhamp, int xhamq, RenderingEngineBase.xwbyz xhamr, out jjksk geometry)
        {
            geometry = null;
            return null;
        }

        public jjksk mttgq(float xhamp, float xhamq, float xhamr, Vector3 xhams, ColorRD xhamt, bool xhamu)
        {
            return null;
        }

        #region mttdq

        /// <summary>
        /// Places a width×height rectangle so that anchor, given as fractions of the size, lands on
        /// position. The offsets reduce to left = position.X - anchor.X·width and top = position.Y
        /// - (1 - anchor.Y)·height, so anchor.Y is measured from the bottom edge. Example with
        /// position (100, 100), width 40, height 20: anchor (0, 0) gives left 100, top 80; (0.5,
        /// 0.5) gives 80, 90; (1, 1) gives 60, 100.
        /// </summary>
        public void mttdq(PointFloat anchor, PointFloat position, float width, float height, float angle, ColorRD fillColor,
            ColorRD borderColor, ref jjksk geometry)
        {
            jjksk.mttrk(ref geometry);

            float anchorOffsetX = (0.5f - anchor.X) * width;
            float anchorOffsetY = (anchor.Y - 0.5f) * height;
            float offsetX = -width / 2 + anchorOffsetX;
            float offsetY = -height / 2 + anchorOffsetY;

            RectangleRD bounds = new RectangleRD(position.X + offsetX, position.Y + offsetY, width, height);
            geometry = m_root.mttdq(bounds, angle, fillColor, borderColor, 0);
        }

        /// <summary>
        /// Unlike the anchored overload, this one disposes the old geometry directly rather than
        /// through jjksk.mttrk, and it passes bounds to the root unchanged.
        /// </summary>
        public void mttdq(RectangleRD bounds, double angle, ColorRD fillColor, ColorRD borderColor, ref jjksk geometry)
        {
            if (geometry != null)
            {
                geometry.Dispose();
            }
            geometry = m_root.mttdq(bounds, angle, fillColor, borderColor, 0);
        }
        #endregion

        public jjksk mttgr(StockSeriesPointCoordinates[] xhamp, ColorRD xhamq, ColorRD xhamr, ColorRD xhams, ColorRD xhamt, jjkmr xhamu, jjkmr xhamv)
        {
            return null;
        }

        public jjksk mttgs(RectangleRD xhamp, double xhamq, ColorRD xhamr)
        {
            return null;
        }

        public jjksk mttgt(ref jjksk xhamp, int xhamq, float xhamr, float xhams, float xhamt, float xhamu, bool xhamv, bool xhamw, bool xhamx = false)
        {
            return null;
        }

        public jjksk mttdz(RenderingDefinitions.RectangleRD[] xhamp, RenderingDefinitions.ColorRD xhamq, RenderingDefinitions.ColorRD xhamr, jjkmp xhams, float xhamt, RenderingDefinitions.ColorRD xhamu)
        {
            return null;
        }

        public jjksk mttgu(float xhamp, float xhamq, float xhamr, int xhams, int xhamt, Vector3 xhamu, ColorRD xhamv)
        {
            return null;
        }

        public jjksk mttgv(PointFloat xhamp, float xhamq, float xhamr, jjkmn xhams, ColorRD xhamt)
        {
            return null;
        }

        /// <summary>
        /// Builds point markers. The PointShapeStyle converts the style's integer colors with
        /// jjkrc.mttfd and is consulted only for the shape kind and, for bitmaps, the marker size.
        /// Shapes other than Bitmap are described by a jjkuw and built by m_root.mttdy, with
        /// indices and coloringTarget passed along. Bitmap shapes become a jjkqy of kind mtqag that
        /// holds the points, the size and the bitmap data from the texture bank entry chosen by
        /// mtsri.
        /// </summary>
        public void mttdy(ref jjksk geometry, PointFloat[] points, jjkok pointStyle, bool xhams, bool xhamt,
            int[] indices = null, PointColoringTarget coloringTarget = PointColoringTarget.Off)
        {
            PointShapeStyle shapeStyle = new PointShapeStyle(null, (Shape)pointStyle.mtsrh, jjkrc.mttfd(pointStyle.mtsrl), jjkrc.mttfd(pointStyle.mtsrm), jjkrc.mttfd(pointStyle.mtsrn), jjkrc.mttfd(pointStyle.mtsrr), pointStyle.mtqmj,
                   pointStyle.mtsrk, pointStyle.mtsrq, pointStyle.mtsrs, pointStyle.mtsru, (GradientFillPoint)pointStyle.mtsro, (Direction)pointStyle.mtsrp, null)
            {
                Antialiasing = pointStyle.mtsrj,
                BitmapImageTintColor = jjkrc.mttfd(pointStyle.mtsrt),
            };

            // The previous geometry is released before either branch builds its replacement.
            jjksk.mttrk(ref geometry);
            if (shapeStyle.m_enumShape != Shape.Bitmap)
            {
                jjkuw shapeDescriptor = new jjkuw(pointStyle.mtqmj,
                    pointStyle.mtsrk, ColorRD.FromArgb(pointStyle.mtsrl),
                    ColorRD.FromArgb(pointStyle.mtsrm), ColorRD.FromArgb(pointStyle.mtsrn),
                    pointStyle.mtsrs, (Direction)pointStyle.mtsrp, (GradientFillPoint)pointStyle.mtsro,
                    pointStyle.mtsrq, ColorRD.FromArgb(pointStyle.mtsrr), (Shape)pointStyle.mtsrh,
                    null, 255, ColorRD.White, false, false, pointStyle.mtsru);
                geometry = m_root.mttdy(points, shapeDescriptor, coloringTarget, indices);
            }
            else
            {
                jjkqy bitmapGeometry = new jjkqy(jjkqy.frjww.mtqag);
                bitmapGeometry.mttbr(points);
                bitmapGeometry.mttbo = (float)shapeStyle.m_dWidth;
                bitmapGeometry.mttbp = (float)shapeStyle.m_dHeight;
                bitmapGeometry.mttbm = m_textureBank.mttqx(pointStyle.mtsri).mttbm;
                geometry = bitmapGeometry;
            }
        }

        public void mudzr(ref jjksk xhamp, ref jjksk xhamq,
          RenderingEngineBase.xwbyv xhamr,
          int xhams,
          ColorRD xhamt,
          jjknp xhamu,
          int xhamv,
          bool xhamw,
          bool xhamx,
          int xhamy,
          int xhamz,
          ref Vector3[][] xhana,
          ref int[] xhanb,
          Vector2[][] xhanc,
          int xhand,
          bool xhane,
          ref int xhanf,
          ref int xhang,
          ref int xhanh,
          ref int xhani,
          bool xhanj,
          bool xhank,
          bool xhanl,
          bool xhanm,
          bool xhann,
          bool xhano,
          ref object xhanp,
          ref object xhanq,
          ref jjkmv xhanr,
          float[,] xhans)
        {

        }

        public void mudzs(int xhamp, int xhamq, ref jjksk xhamr, ref Vector3[][] xhams, ref int[] xhamt,
            jjkmy xhamu,
            int xhamv,
            float xhamw,
            jjkmw xhamx,
            int xhamy,
            Vector3 xhamz, bool xhana, bool xhanb, float[,] xhanc)
        {

        }

        public void mudzt(ref jjksk xhamp, int xhamq, List<Vector3[]> xhamr, int xhams,
            double xhamt, Vector3 xhamu, double xhamv = 0)
        {

        }

        public void mudzu(ref jjksk xhamp, ref jjksk xhamq, ref jjksk xhamr,
            RenderingEngineBase.xwbyv xhams, jjkng xhamt, bool xhamu, bool xhamv, int xhamw,
            float xhamx, jjkmw xhamy, int xhamz, Vector3 xhana, jjkmy xhanb, int xhanc, int xhand, ref Vector3[][] xhane, ref Vector3[][] xhanf, ref PointDouble3DColored[,] xhang, double xhanh, ColorRD xhani, bool xhanj, bool xhank, ref object xhanl, ref object xhanm, ref jjkmv xhann)
        {

        }

        public void mtteb(ref jjksk geometry, PointFloat[] xhamq, ColorRD xhamr, bool xhams)
        {
            geometry = null;
        }

        public void mtteb(ref jjksk geometry, PointFloat[] xhamq, ColorRD[] xhamr, bool xhams)
        {
            geometry = null;
        }

        /// <summary>
        /// mudxs relies on this overload: the root builds the geometry from points, with the int
        /// color converted by ColorRD.FromArgb.
        /// </summary>
        public void mtteb(ref jjksk geometry, PointFloat[] points, int color, bool xhams)
        {
            geometry = m_root.mtteb(points, ColorRD.FromArgb(color), true);
        }

        /// <summary>
        /// Splits points into consecutive triples, builds one geometry per triple through mtteb,
        /// and merges them with mtqhv, so the first triangle's geometry comes back holding all the
        /// points. The length must be a multiple of 3, or ArgumentException is raised: 9 points
        /// make 3 triangles, and 10 points throw. An empty array produces no triangles, and
        /// geometry becomes null.
        /// </summary>
        public void mudxs(ref jjksk geometry, PointFloat[] points, int color)
        {
            int pointCount = points.Length;
            int triangleCount = points.Length / 3;
            if (triangleCount * 3 != pointCount)
            {
                throw new System.ArgumentException(jjkxj.mudtt(79040));
            }
            List<jjksk> triangles = new List<jjksk>(triangleCount);
            for (int index = 0; index < pointCount; index += 3)
            {
                jjksk triangle = null;
                mtteb(ref triangle, new PointFloat[] { points[index], points[index + 1], points[index + 2] }, color, true);
                triangles.Add(triangle);
            }
            geometry = mtqhv(triangles, false, true);
        }

        public void mudxt(ref jjksk geometry, PointFloat[] points, int color)
        {
            System.Diagnostics.Debugger.Break();
            int pointCount = points.Length;
            int triangleCount = points.Length / 3;
            if (triangleCount * 3 != pointCount)
            {
                throw new System.ArgumentException(jjkxj.mudtt(79623));
            }
            List<jjksk> triangles = new List<jjksk>(triangleCount);
            for (int index = 0; index < pointCount; index += 3)
            {
                jjksk triangle = null;
                mtteb(ref triangle, new PointFloat[] { points[index], points[index + 1], points[index + 2] }, color, true);
                triangles.Add(triangle);
            }
            geometry = mtqhv(triangles, false, true);
        }

        public void mudxt(ref jjksk xhamp, PointFloat3D[] xhamq, int xhamr)
        {
        }

        public object mttgw(PointFloat3DNormal[] xhamp, PointFloat3DNormal[] xhamq)
        {
            return null;
        }

        public RectangleRD mudyi(string text, jjkol font)
        {
            // mudyi and mttee both measure text through the root's mttee, so they return identical
            // rectangles.
            return m_root.mttee(text, font);
        }

        public RectangleRD mttee(string text, jjkol font)
        {
            return m_root.mttee(text, font);
        }

        public void mttgz(jjksk xhamp, ref Matrix xhamq, ref Vector3[] xhamr, ref Vector3[] xhams)
        {

        }

        public void mttgz(object xhamp, ref Matrix xhamq, ref Vector3[] xhamr, ref Vector3[] xhams)
        {

        }

        public void mttha(ref object xhamp, ref object xhamq, ref object xhamr, ref object xhams, ref object xhamt, ref float[] xhamu, ref jjkmv xhamv, ref float[,] xhamw, int xhamx, int xhamy, int xhamz, bool xhana, bool xhanb, bool xhanc, bool xhand)
        {

        }

        public void mudzw(object xhamp, int xhamq, int xhamr, bool xhams, ref double[][] xhamt, ref float[,] xhamu)
        {

        }

        public jjksz mudxi(byte[] xhamp, int xhamq, int xhamr, int xhams)
        {
            return null;
        }

        public void mudzy(jjksz xhamp, float xhamq)
        {

        }

        public void mudzx(jjksz xhamp, byte[] xhamq, int xhamr, int xhams, int xhamt)
        {

        }

        public void mudzz(jjksz xhamp, int xhamq)
        {

        }

        public void mueaa(jjksz xhamp, float xhamq, float xhamr, float xhams)
        {

        }

        public void mueab(jjksz xhamp, float xhamq, float xhamr, float xhams)
        {

        }

        public void mueac(jjksz xhamp, float xhamq, float xhamr, float xhams, float xhamt, float xhamu, float xhamv)
        {

        }

        public void muead(jjksz xhamp, float xhamq, float xhamr, float xhams, float xhamt, float xhamu, float xhamv)
        {

        }

        public void mueaf(jjksz xhamp, bool xhamq, int xhamr, int xhams, int xhamt, int xhamu, int xhamv)
        {

        }

        public void mueag(jjksz xhamp, RayFunction xhamq)
        {

        }

        public void mueah(jjksz xhamp, float xhamq)
        {

        }

        /// <summary>
        /// Builds a line whose pattern scale is derived from scale according to the pattern kind:
        /// mtsiy keeps scale, mtska divides it by 3, mtsjy by 5, mtskd by 7 and mtskb by 2.4; any
        /// other kind leaves 0. Null or empty points give null.
        /// </summary>
        public jjksk mttel(int scale, PointFloat[] points, bool closed, float width, jjkmw pattern, jjkmx antialias, int color, jjkna lineMode, bool first, bool second)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }

            jjkmw linePattern = jjkmw.mtskd;
            int patternScale = 0;
            if (pattern == jjkmw.mtsiy)
            {
                patternScale = scale;
            }
            else if (pattern == jjkmw.mtska)
            {
                // Math.Round rounds halves to even by default. With scale 12: 12/3 = 4, 12/5 = 2.4
                // → 2, 12/7 ≈ 1.71 → 2, 12/2.4 = 5. With scale 6, 6/2.4 = 2.5 rounds to 2.
                patternScale = (int)System.Math.Round(scale / 3.0);
            }
            else if (pattern == jjkmw.mtsjy)
            {
                patternScale = (int)System.Math.Round(scale / 5.0);
            }
            else if (pattern == jjkmw.mtskd)
            {
                patternScale = (int)System.Math.Round(scale / 7.0);
            }
            else if (pattern == jjkmw.mtskb)
            {
                patternScale = (int)System.Math.Round(scale / 2.4);
            }
            jjksk geometry = null;

            mudwd(jjknk.mtsld, ref geometry, points, closed, width, linePattern, patternScale, antialias, color, lineMode, first, second, true);
            return geometry;
        }

        public bool muefq(object xhamp, ref Ray xhamq, out float distance)
        {
            distance = 0;
            return false;
        }

        public int mudzv()
        {
            return 0;
        }

        public bool muefr()
        {
            return false;
        }

        public bool muefs()
        {
            return false;
        }

        public bool mueft()
        {
            return false;
        }

        public void muefu(int xhamp, int xhamq, int xhamr, int xhams)
        {

        }

        public void muefv(int xhamp, System.IO.Stream xhamq)
        {

        }

        public bool ZoomRectEnabled
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
        public void muefw(RenderingDefinitions.PointFloat xhamp, RenderingDefinitions.PointFloat xhamq)
        {

        }
        public void muefw(float xhamp, float xhamq, float xhamr, float xhams)
        { }

        public void mudva(float xhamp, float xhamq, bool xhamr)
        {
        }

        public bool muefx(int xhamp, int xhamq, int xhamr)
        {
            return false;
        }

        public void mtvpe(jjksk xhamp, float xhamq, float xhamr)
        {
        }

        public void mudvu(bool xhamp)
        {

        }

        public void mudzj(int xhamp, int xhamq)
        {

        }

        public jjksk mttgx(jjkof[][] xhamp, int xhamq, int xhamr, jjkmk xhams, ColorRD xhamt, float xhamu, jjkmw xhamv, int xhamw, jjkmx xhamx)
        {
            return null;
        }

        public void mudyd(int xhamp, int xhamq, bool xhamr)
        {

        }

        public PointFloat[] muebg(PointFloat[] xhamp)
        {
            return null;
        }

        /// <summary>
        /// Stores the new viewport size and, only when the width or height actually changed,
        /// invalidates the root and re-runs UpdateTransform. It returns false either way. Example:
        /// 800×600 followed by 800×600 does nothing the second time, while 800×600 followed by
        /// 1024×600 triggers one update.
        /// </summary>
        public bool mudvv(int width, int height, bool xhamr)
        {
            bool changed = false;
            if (m_viewport.Width != width)
            {
                m_viewport.Width = width;
                changed = true;
            }
            if (m_viewport.Height != height)
            {
                changed = true;
                m_viewport.Height = height;
            }

            if (changed)
            {
                m_root.mttdd();
                UpdateTransform();
            }
            return false;
        }

        public bool muduy()
        {
            return false;
        }

        /// <summary>
        /// Set to true by the constructor and by mudyg, and back to false by mudye.
        /// </summary>
        private bool m_framePending;

        public void mudye(bool xhamp)
        {
            m_framePending = false;
        }

        public bool mudzn()
        {
            return false;
        }

        public bool HasRenderedImage
        {
            get { return false; }
        }

        public object mttgy(object xhamp, jjksk xhamq, bool xhamr)
        {
            return null;
        }

        public object mudyx(object xhamp, jjksk xhamq, bool xhamr)
        {
            return null;
        }

        public object mudyt(object xhamp, jjksk xhamq, bool xhamr, out int count)
        {
            count = 0;
            return null;
        }

        public bool muduw()
        {
            return false;
        }

        public void mueat(object xhamp, int[][] xhamq, int xhamr, int xhams, bool xhamt, int[,] xhamu)
        {

        }

        public void mueav(jjksk xhamp, out int index, int xhamr, int xhams)
        {
            index = -1;
        }

        public bool IsDisposing
        {
            // Turns true as soon as Dispose starts and stays true afterwards; reading the volatile
            // field gives the latest value written on any thread.
            get { return m_disposing; }
        }

        public bool HeadlessMode
        {
            get
            {
                return m_headlessMode;
            }
            set
            {
                m_headlessMode = value;
            }
        }
        bool m_headlessMode;

        public bool ServiceMode
        {
            get
            {
                // Windows runs services in session 0, so the engine reports service mode when the
                // current process is in that session. The process is queried again on every read.
                return System.Diagnostics.Process.GetCurrentProcess().SessionId == 0;
            }
        }


        public RectangleRD muebi(RectangleRD bounds)
        {
            return bounds;
        }

        public void mueai(ref jjksk[] xhamp, ref jjksk[] xhamq)
        {

        }

        public double FPS
        {
            get
            {
                return -1;
            }
        }

        public bool IsQLAASupported
        {
            get
            {
                return false;
            }
        }

        public bool QLAA
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
    }
}
