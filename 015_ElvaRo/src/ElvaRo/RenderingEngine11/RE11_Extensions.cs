/*
 * Static extension helpers for the rendering engine that convert between WPF `Rect`, the engine's
 * `RectangleRD`/`PointFloat` types, SharpDX vectors and `RawRectangleF`, and that scale values
 * between DIPs and pixels. Scaling uses either a factor passed in or the `DpiHelper` global
 * factors, which are the only outside state read here. Text helpers derive a layout's visible ink
 * box by adding DirectWrite overhang metrics to the layout size. Further helpers compare arrays,
 * rectangles, fonts and depth-stencil descriptions, dispose objects that may be null, and read COM
 * reference counts. Every method is independent, so calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using Device11 = SharpDX.Direct3D11.Device;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Set of extension methods for RenderingEngine 11. Used internally.
    /// </summary>
    internal static class RE11_Extensions
    {

        /// <summary>
        /// If either array is null the result is false, even when both are null; two empty arrays
        /// are equal, and otherwise elements are compared in order with `Equals`.
        /// </summary>
        public static bool ConsecutiveCompare<T>(this T[] a, T[] b) where T :  IEquatable<T> {
            if (a == null || b == null) return false;
            if (a.Length != b.Length) return false;
            for (int i=0;i<a.Length; i++) {
                if (!a[i].Equals(b[i])) return false;
            }
            return true;
        }
        public static Vector2 ToVector2(this PointFloat src) {
            return new Vector2(src.X, src.Y);
        }
        public static PointFloat ToPointFloat(this Vector2 src) {
            return new PointFloat(src.X, src.Y);
        }

        /// <summary>
        /// Maps each quality level to a Direct2D antialias mode; any enum value outside the three
        /// cases throws.
        /// </summary>
        public static SharpDX.Direct2D1.TextAntialiasMode ToTextAliasMode(this FontsRenderingQuality quality) {
            switch (quality) {
                case FontsRenderingQuality.High:
                    return SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
                case FontsRenderingQuality.Mid:
                    return SharpDX.Direct2D1.TextAntialiasMode.Default;
                case FontsRenderingQuality.Low:
                    return SharpDX.Direct2D1.TextAntialiasMode.Aliased;
                default:
                    throw new NotImplementedException("Unknown FontsRenderingQuality value encountered.");
            }
        }

        public static bool FuzzyEquals(this RectangleRD a, RectangleRD b) {
            // Each of the four components may differ by less than this, so a width of 10.00005
            // matches 10.0.
            const float Epsilon = 1e-4f;
            return
                Math.Abs(a.Width - b.Width) < Epsilon &&
                Math.Abs(a.Height - b.Height) < Epsilon &&
                Math.Abs(a.X - b.X) < Epsilon &&
                Math.Abs(a.Y - b.Y) < Epsilon;
        }


        public static float GetVisibleHeight(this TextLayout layout, bool UseDip = true) {
            // Overhangs are added to the layout height, so layout 20, top 2 and bottom -3 give 19;
            // when `UseDip` is false the sum is scaled to pixels.
            return (layout.Metrics.LayoutHeight + layout.OverhangMetrics.Top + layout.OverhangMetrics.Bottom) * (UseDip ? 1 : DpiHelper.DpiXFactor);
        }
        public static float GetVisibleWidth(this TextLayout layout, bool UseDip = true) {
            return (layout.Metrics.LayoutWidth + layout.OverhangMetrics.Left + layout.OverhangMetrics.Right) * (UseDip ? 1 : DpiHelper.DpiYFactor);
        }
        public static Vector2 GetVisibleOffset(this TextLayout layout, bool UseTextDip = true) {
            // Negating the left and top overhangs gives where the visible ink starts relative to
            // the layout origin; pixel output uses the `DpiHelper` global factors.
            var result = new Vector2(-layout.OverhangMetrics.Left, -layout.OverhangMetrics.Top);
            if (UseTextDip) return result;
            else return result.ToPix();
        }
        public static Vector2 GetVisibleCenter(this TextLayout layout, bool UseTextDip = true) {
            // Built from DIP values, offset plus half the visible size, and converted only at the
            // end, so the two outputs always differ by exactly the global factors.
            var result = new Vector2(
                -layout.OverhangMetrics.Left + layout.GetVisibleWidth(true) / 2f,
                -layout.OverhangMetrics.Top + layout.GetVisibleHeight(true) / 2f);

            if (UseTextDip) return result;
            else return result.ToPix();
        }

        public static RectangleRD ToRectF(this Rect src) {
            return new RectangleRD((float)src.X, (float)src.Y, (float)src.Width, (float)src.Height);
        }

        public static RawRectangleF ToRawRectF(this Rect src) {
            // Right and Bottom come from the WPF `Rect` properties, so the raw rectangle spans the
            // same edges.
            return new RawRectangleF() { Left = (float)src.X, Right = (float)src.Right, Bottom = (float)src.Bottom, Top = (float)src.Top };
        }

        public static Vector2 BottomRight(this Rect src) {
            // Returns the width and height as a vector, without adding the rectangle's X or Y.
            return new Vector2((float)src.Width, (float)src.Height);
        }

        public static RectangleRD ToDip(this RectangleRD src, PointFloat DpiFactor) {
            // Pixels are divided by the per-axis factor, so with a factor of 1.5, 150 px becomes
            // 100 DIP.
            return new RectangleRD(
                src.X / DpiFactor.X,
                src.Y / DpiFactor.Y,
                src.Width / DpiFactor.X,
                src.Height / DpiFactor.Y);
        }

        public static RectangleRD ToPix(this RectangleRD src, PointFloat DpiFactor) {
            return new RectangleRD(
                src.X * DpiFactor.X,
                src.Y * DpiFactor.Y,
                src.Width * DpiFactor.X,
                src.Height * DpiFactor.Y);
        }

        /// <param name="X">true - use X DPI factor, false - use Y DPI factor</param>
        public static float ToPix(this float dip, PointFloat DpiFactor, bool X = true) {
            return dip * (X ? DpiFactor.X : DpiFactor.Y);
        }


        /// <summary>
        /// Same as ToPix() version with DPI factors, but gives minor speed improvement. Use standard ToPicx overload for readability 
        /// </summary>
        /// <param name="Factor">X dpi factor is usually used</param>
        public static float ToPix(this float dip, float Factor) {
            return dip * Factor;
        }


        /// <param name="X">true - use X DPI factor, false - use Y DPI factor</param>
        public static float ToDIP(this float px, PointFloat DpiFactor, bool X = true) {
            // A factor of 1.5 turns 150 px into 100 DIP.
            return px / (X ? DpiFactor.X : DpiFactor.Y);
        }

        /// <summary>
        /// Same as ToDIP() version with DPI factors, but gives minor speed improvement. Use standard ToDIP overload for readability 
        /// </summary>
        /// <param name="Factor">X dpi factor is usually used</param>
        public static float ToDIP(this float px, float Factor) {
            return px / Factor;
        }

        /// <param name="DpiFactor">ignored. DpiHelper global factors are used</param>
        public static Vector2 ToDIP(this Vector2 pix, PointFloat DpiFactor) {
            return new Vector2(pix.X / DpiHelper.DpiXFactor, pix.Y / DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Converts using the DpiHelper global factors.
        /// </summary>
        public static Vector2 ToPix(this Vector2 Dpi) {
            return new Vector2(Dpi.X * DpiHelper.DpiXFactor, Dpi.Y * DpiHelper.DpiYFactor);
        }


        //======================================================================

        public static RawRectangleF ToRawRectF(this TextMetrics src) {
            // Right and bottom edges are computed as left plus width and top plus height.
            return new RawRectangleF() { Left = src.Left, Right = src.Left + src.Width, Bottom = src.Top + src.Height, Top = src.Top };
        }

        public static RawRectangleF ToRawRectF(this OverhangMetrics src) {
            return new RawRectangleF() { Left = src.Left, Right = src.Right, Bottom = src.Bottom, Top = src.Top };
        }

        public static RawRectangleF ToRawRectF(this RectangleRD src) {
            return new RawRectangleF() { Left = src.X, Right = src.X + src.Width, Bottom = src.Y + src.Height, Top = src.Y };
        }

        public static bool IsEmpty(this SharpDX.Mathematics.Interop.RawRectangleF src) {
            // Only edges that are exactly equal count as empty, so an inverted rectangle with Top
            // greater than Bottom is not empty.
            return Math.Abs(src.Top - src.Bottom) <= 0f || Math.Abs(src.Left - src.Right) <= 0f;
        }

        public static Vector2 BottomRight(this RectangleRD src) {
            // As with the `Rect` overload, this gives the size, not the corner position.
            return new Vector2((float)src.Width, (float)src.Height);
        }

        public static int GetSettingsHashCode(this SharedFont font) {
            if (font == null) throw new ArgumentException("Requesting Hash code for null font!");
            // Sums the parts, with the size scaled by 10000 and truncated, so 10.5 contributes
            // 105000 and size differences below 0.0001 do not change the result.
            return font.Family.GetHashCode() + (int)font.Style + (int)(font.Size * 10000) + (int)font.Weight;
        }

        /// <summary>
        /// TextFormat font size is in DIPs, font size is in points.
        /// </summary>
        public static bool IsFontEqual(this TextFormat format, SharedFont font) {
            // `TextFormat` sizes are in DIPs, so the font's point size is scaled by 96/72: 12 pt
            // becomes 16 DIP, matched within 0.01.
            return format.FontFamilyName == font.Family &&                                                  // string
                Math.Abs(format.FontSize - font.Size * 96f / 72f) < 0.01 &&    // float
                (int)format.FontStyle == (int)font.Style &&
                (int)format.FontWeight == (int)font.Weight;
        }

        public static void DisposeNullSafe(this IDisposable obj) {
            if (obj != null)
                obj.Dispose();
        }

        public static void DisposeNullSafe(this DrawData11 obj) {
            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// Returns COM reference count
        /// NOTE: temporarily increases COM ref count on stack, returns real count 
        /// </summary>
		/// <returns>real ref count</returns>
        internal static int GetRefCount(this ComObject co) {
            // A negative sentinel is returned for a missing object or pointer, so it cannot be
            // mistaken for a real count.
            if (co == null || co.NativePointer == System.IntPtr.Zero) {
                return -666;
            }

            // AddRef followed by Release leaves the count unchanged, and Release returns the count
            // as it was before the call.
            Marshal.AddRef(co.NativePointer);
            int result = Marshal.Release(co.NativePointer);
            return result;
        }

        internal static DepthStencilStateDescription NullSafeDescription(this DepthStencilState StencilState) {
            // A null state yields a default description, so callers can compare descriptions
            // without checking for null.
            if (StencilState == null)
                return new DepthStencilStateDescription();
            return StencilState.Description;
        }

        internal static bool CheckDublicates(this List<object> list) {
            // Pairwise check over every i<j; on `object`, `==` is reference equality, so only the
            // same instance listed twice counts, and a list of zero or one item returns false.
            for (int i = 0; i < list.Count - 1; ++i) {
                for (int j = i + 1; j < list.Count; ++j) {
                    if (list[i] == list[j])
                        return true;
                }
            }
            return false;
        }

        internal static ulong toULong(this PointerSize size) {
            // A negative signed value is mapped to `Int32.MaxValue`; any other value is returned
            // unchanged as unsigned.
            Int64 actual = ((IntPtr)size).ToInt64();
            return (ulong)(actual < 0 ? Int32.MaxValue : actual);
        }

        internal static T[] Copy<T>(this T[] array) {
            // A null or empty input gives null rather than an empty array; the copy is shallow, so
            // reference elements are shared.
            if (array != null && array.Length > 0) {
                T[] new_array = new T[array.Length];
                Array.Copy(array, new_array, array.Length);
                return new_array;
            }
            return null;
        }

        /// <summary>
        /// When `QA_CHECKS` is not defined, calls to this method and the evaluation of their
        /// arguments are removed at build time.
        /// </summary>
        [Conditional("QA_CHECKS")]
        internal static void AssertDifferentDevices(this DeviceChild item, DeviceChild correct) {
            Diag.Asserts.AssertDifferentDevices(item, correct);
        }

        internal static bool IsEqual(this DepthStencilOperationDescription desc1, DepthStencilOperationDescription desc2) {
            // Equal only when the comparison function and all three stencil operations match.
            return desc1.Comparison == desc2.Comparison && desc1.DepthFailOperation == desc2.DepthFailOperation && desc1.FailOperation == desc2.FailOperation && desc1.PassOperation == desc2.PassOperation;
        }
        internal static bool IsEqual(this DepthStencilStateDescription desc1, DepthStencilStateDescription desc2) {
            // Compares both faces with the overload above, plus the depth and stencil enable
            // flags, the depth comparison and write mask, and the stencil read and write masks.
            return desc1.BackFace.IsEqual(desc2.BackFace) && desc1.FrontFace.IsEqual(desc2.FrontFace) && desc1.DepthComparison == desc2.DepthComparison && desc1.DepthWriteMask == desc2.DepthWriteMask && desc1.IsDepthEnabled == desc2.IsDepthEnabled && desc1.IsStencilEnabled == desc2.IsStencilEnabled && desc1.StencilReadMask == desc2.StencilReadMask && desc1.StencilWriteMask == desc2.StencilWriteMask;
        }

    }
}
