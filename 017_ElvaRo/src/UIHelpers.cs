using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using static jjkxj;
using Color = SharpDX.Color;

internal static class UIHelpers
{
    /// <summary>
    /// Simple array equality check.
    /// </summary>
    public static bool ArrayEquals<T>(this T[] item, T[] array) where T : IEquatable<T>
    {
        // Two null arrays are reported as unequal, as is a null against any array.
        if (item == null || array == null)
            return false;

        if (item.Length != array.Length)
            return false;

        for (int n = 0; n < item.Length; n++)
        {
            // Calls Equals on the element, so a null element in item throws for reference types.
            if (!item[n].Equals(array[n]))
                return false;

        }

        return true;

    }

    /// <summary>
    /// Conversion method of PointFloat to SharpDX.Vector2 equivalent.
    /// </summary>
    /// <returns>SharpDX.Vector2</returns>
    public static SharpDX.Vector2 ToVector2(this PointFloat item)
    {
        return new SharpDX.Vector2(item.X, item.Y);
    }

    /// <summary>
    /// Conversion method of Vector2 to PointFloat equivalent.
    /// </summary>
    /// <returns>ElvaRo.RenderingDefinitions.PointFloat</returns>
    public static PointFloat ToPointFloat(this SharpDX.Vector2 item)
    {
        return new PointFloat(item.X, item.Y);
    }

    /// <summary>
    /// Conversion method between TextRenderingMode and TextAntialiasMode
    /// </summary>
    public static TextAntialiasMode ToTextAntialiasMode(this jjklz renderingMode)
    {
        switch (renderingMode)
        {
            case jjklz.mtsfw:
                return TextAntialiasMode.Cleartype;
            case jjklz.mtsfv:
                return TextAntialiasMode.Default;
            case jjklz.mtsfu:
                return TextAntialiasMode.Aliased;
            default:
                // Any value besides the three mapped rendering modes throws, so new modes must be
                // added here.
                throw new NotImplementedException(mudtt(6193));
        }
    }

    /// <summary>
    /// Equality check for rectangles
    /// </summary>
    public static bool IsEqualTo(this RectangleRD item, RectangleRD rect)
    {
        // Absolute tolerance of 0.0001 per field; for large coordinates this is below float
        // precision and the check becomes exact equality.
        float eps = 0.0001f;
        return (Math.Abs(item.Width - rect.Width) < eps &&
            Math.Abs(item.Height - rect.Height) < eps &&
            Math.Abs(item.X - rect.X) < eps &&
            Math.Abs(item.Y - rect.Y) < eps);
    }

    public static float GetTextHeight(this TextLayout textLayout, bool dipDpi = true)
    {
        // Layout height plus top and bottom overhang gives the full ink extent, including glyph
        // parts outside the layout box. The height is scaled with the X factor.
        return (textLayout.Metrics.LayoutHeight + textLayout.OverhangMetrics.Top + textLayout.OverhangMetrics.Bottom) * (dipDpi ? 1 : DpiHelper.DpiXFactor);
    }

    public static float GetTextWidth(this TextLayout textLayout, bool dipDpi = true)
    {
        // The width is scaled with the Y factor, the reverse of the height above; with unequal
        // axis factors the results differ.
        return (textLayout.Metrics.LayoutWidth + textLayout.OverhangMetrics.Left + textLayout.OverhangMetrics.Right) * (dipDpi ? 1 : DpiHelper.DpiYFactor);
    }

    // Calculates text offset for Clear Type rendering based on TextLayout.
    public static SharpDX.Vector2 GetTextOffset(this TextLayout textLayout, bool dipDpi = true)
    {
        // Negating the overhang moves the drawing origin so that ink spilling past the top-left
        // edge stays visible.
        var textVector = new SharpDX.Vector2(-textLayout.OverhangMetrics.Left, -textLayout.OverhangMetrics.Top);

        if (dipDpi)
        {
            return textVector;
        }
        else
        {
            return ApplyDpi(textVector);
        }
    }

    /// <summary>
    /// Calculates text offset for Clear Type rendering based on TextLayout.
    /// When only applicable TextLayout is for TickMarker, it pivots by center (based on bounding box). 
    /// For all other uses, we use pivot by top-left .
    /// </summary>
    public static SharpDX.Vector2 GetTextPivotOffset(this TextLayout textLayout, string text, bool dipDpi = true)
    {
        SharpDX.Vector2 textVector;

        // Texts with either prefix pivot on the centre of the laid-out box; all other texts pivot
        // on the centre of the ink box corrected by the overhang.
        if (text.StartsWith(mudtt(6242)) || text.StartsWith(mudtt(6259)))
        {
            textVector = new SharpDX.Vector2(textLayout.Metrics.Width /2, textLayout.Metrics.Height / 2);
        }
        else
        {
            // Overhang Left/Top are negative when ink lies inside the layout box, so subtracting
            // shifts the pivot toward the visible ink.
            textVector = new SharpDX.Vector2(-textLayout.OverhangMetrics.Left + textLayout.GetTextWidth() / 2, -textLayout.OverhangMetrics.Top + textLayout.GetTextHeight() / 2);
        }

        if (dipDpi)
        {
            return textVector;
        }
        else
        {
            return ApplyDpi(textVector);
        }
    }

    /// <summary>
    /// Converts to System.Windows.Rect to ElvaRo.RenderingDefinitions.RectangleRD
    /// </summary>
    public static ElvaRo.RenderingDefinitions.RectangleRD ToRectangleRD(this System.Windows.Rect item)
    {
        return new ElvaRo.RenderingDefinitions.RectangleRD((float)item.X, (float)item.Y, (float)item.Width, (float)item.Height);
    }

    /// <summary>
    /// Converts to System.Windows.Rect RawRectangleF
    /// </summary>
    public static RawRectangleF ToRawRectangleF(this System.Windows.Rect item)
    {
        // Top/Bottom come straight from Rect, so an empty Rect with infinite bounds gives infinite
        // edges.
        return new RawRectangleF() { Left = (float)item.X, Right = (float)item.Right, Bottom = (float)item.Bottom, Top = (float)item.Top };
    }

    /// <summary>
    /// Conversion method of System.Windows.Rect to SharpDX.Vector2 equivalent.
    /// </summary>
    /// <returns>SharpDX.Vector2</returns>
    public static SharpDX.Vector2 ToSizeVector(this System.Windows.Rect item)
    {
        return new SharpDX.Vector2((float)item.Width, (float)item.Height);
    }

    /// <summary>
    /// Divides RectangleRD position and size by the given DPI factors.
    /// </summary>
    /// <returns>ElvaRo.RenderingDefinitions.RectangleRD</returns>
    public static ElvaRo.RenderingDefinitions.RectangleRD ToDipRectangle(this ElvaRo.RenderingDefinitions.RectangleRD item, PointFloat dpi)
    {
        // Dividing by zero in either factor gives infinity or NaN, not an exception, since these
        // are floats.
        return new RectangleRD(item.X / dpi.X, item.Y / dpi.Y, item.Width / dpi.X, item.Height / dpi.Y);
    }

    public static ElvaRo.RenderingDefinitions.RectangleRD ApplyDpi(this ElvaRo.RenderingDefinitions.RectangleRD item, PointFloat dpi)
    {
        return new RectangleRD(item.X * dpi.X, item.Y * dpi.Y, item.Width * dpi.X, item.Height * dpi.Y);
    }

    public static float ApplyDpi(this float item, PointFloat dpi, bool isX = true)
    {
        return item * (isX ? dpi.X : dpi.Y);
    }

    public static float ApplyDpi(this float item, float dpi)
    {
        return item * dpi;
    }

    public static float RemoveDpi(this float item, PointFloat dpi, bool isX = true)
    {
        return item / (isX ? dpi.X : dpi.Y);
    }

    public static float RemoveDpi(this float item, float dpi)
    {
        return item / dpi;
    }

    public static SharpDX.Vector2 RemoveDpi(this SharpDX.Vector2 item, PointFloat dpi)
    {
        // Divides by the global factors from DpiHelper, not by the dpi argument, which is ignored.
        return new SharpDX.Vector2(item.X / DpiHelper.DpiXFactor, item.Y / DpiHelper.DpiYFactor);
    }

    public static SharpDX.Vector2 ApplyDpi(this SharpDX.Vector2 vector2)
    {
        return new SharpDX.Vector2(vector2.X * DpiHelper.DpiXFactor, vector2.Y * DpiHelper.DpiYFactor);
    }

    public static RawRectangleF ToRawRectangleF(this TextMetrics metrics)
    {
        return new RawRectangleF() { Left = metrics.Left, Right = metrics.Left + metrics.Width, Bottom = metrics.Top + metrics.Height, Top = metrics.Top };
    }

    public static RawRectangleF ToRawRectangleF(this OverhangMetrics metrics)
    {
        return new RawRectangleF() { Left = metrics.Left, Right = metrics.Right, Bottom = metrics.Bottom, Top = metrics.Top };
    }

    public static RawRectangleF ToRawRectangleF(this RectangleRD item)
    {
        return new RawRectangleF() { Left = item.X, Right = item.X + item.Width, Bottom = item.Y + item.Height, Top = item.Y };
    }

    public static bool IsEmpty(this RawRectangleF item)
    {
        // Catches zero width or height only; inverted rectangles with negative extent are not
        // reported as empty.
        return (Math.Abs(item.Top - item.Bottom) <= 0 || Math.Abs(item.Left - item.Right) <= 0);
    }

    public static SharpDX.Vector2 ToSizeVector(this ElvaRo.RenderingDefinitions.RectangleRD item)
    {
        return new SharpDX.Vector2((float)item.Width, (float)item.Height);
    }

    public static int GetFontHash(this jjkol fMtr)
    {
        // Uses the type's own equality operator through the cast, so a null font fails here
        // instead of inside the hash.
        if (fMtr == (jjkol)null)
        {
            throw new ArgumentException(mudtt(6378));
        }

        // Hash is a plain sum, so different fonts can collide; size is scaled by 10000 so that
        // sizes like 10.5 and 10.4 still differ after the int cast.
        return fMtr.mtssp.GetHashCode() + (int)fMtr.mtssq + (int)(fMtr.mtpwr * 10000) +
            (int)fMtr.mtssr;
    }

    public static bool MatchesFont(this TextFormat textFormat, jjkol font)
    {
        return textFormat.FontFamilyName == font.mtssp &&
            Math.Abs(textFormat.FontSize - font.mtpwr * 72 / 54) < 0.01 &&  // DirectWrite/DirectX supports font height, not font size. 
            textFormat.FontStyle == (SharpDX.DirectWrite.FontStyle)font.mtssq &&
            textFormat.FontWeight == (SharpDX.DirectWrite.FontWeight)font.mtssr;
    }

    public static void SafeDispose(this IDisposable item)
    {
        item?.Dispose();
    }

    public static void SafeDispose(this jjklc item)
    {
        item?.Dispose();
    }

    /// <summary>
    /// Gets the current reference count of the underlying Direct3D11 object inside this wrapper.  This number and its meaning have very little practical use for the library presently, but it can be useful for debugging purposes. Whenever a new managed SharpDX wrapper gets created, internal reference count of internal Direct3D11 object is increased by 1, and whenever a managed object refcount reaches 0's value (between AddRef and Release), it becomes candidate for GC collection, and DX11 internal object reference counter gets decreased by 1. Every Release call must also follow AddRef call
    /// </summary>
    internal static int GetReferenceCount(this SharpDX.ComObject item)
    {
        if (item == null || item.NativePointer == IntPtr.Zero)
        {
            // A negative sentinel marks a null wrapper or a released native pointer, so callers
            // can tell it from any real count.
            return -666;
        }
        // AddRef then Release leaves the native count unchanged and yields the count as it stood
        // before the call, without disposing or keeping the object alive.
        Marshal.AddRef(item.NativePointer);
        return Marshal.Release(item.NativePointer);
    }

    /// <summary>
    /// safely returns default(DepthStencilStateDescription) if DepthStencilState is null. Otherwise, returns Description value
    /// </summary>
    internal static SharpDX.Direct3D11.DepthStencilStateDescription GetDescriptionSafe(this SharpDX.Direct3D11.DepthStencilState item)
    {
        // A null state yields an all-zero description, which compares equal only to another zeroed
        // description.
        if (item == null)
        {
            return default;
        }
        return item.Description;
    }


    /// <summary>
    /// Goes through the list and checks for duplicates (checks type reference object, not the value content)
    /// </summary>
    /// <param name="list">List that should be checked for duplicates</param>
    /// <returns>False if list does not contain duplicate elements</returns>
    internal static bool ContainsDuplicates(this System.Collections.Generic.List<object> list)
    {
        for (int i = 0; i < list.Count - 1; i++)
        {
            for (int k = i + 1; k < list.Count; k++)
            {
                if (list[i] == list[k])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Converts IntPtr-stored value to ulong. If existing value is negative, it returns max int value
    /// </summary>
    internal static ulong ToULong(this PointerSize item)
    {
        long value = item;
        // A negative pointer-sized value clamps to int.MaxValue, not ulong.MaxValue.
        if (value < 0)
        {
            return int.MaxValue;
        }
        else
        {
            return (ulong)value;
        }
    }

    /// <summary>
    /// Copies the elements of an array into a new array.
    /// Returns null if the array is null or empty.
    /// </summary>
    internal static T[] DeepCopy<T>(this T[] item)
    {
        // An empty array is returned as null, so callers cannot tell empty from null afterwards.
        if (item == null || item.Length == 0)
        {
            return null;
        }
        
        T[] destinationArray = new T[item.Length];
        // Array.Copy is shallow: reference-type elements are shared with the source.
        System.Array.Copy(item, destinationArray, item.Length);
        return destinationArray;
    }

    /// <summary>
    /// Attempts to assign a debug name to a device resource.  This is only done on QA_CHECKS builds.
    /// </summary>
    /// <param name="item">The device resource to name.</param>
    /// <param name="name">The device resource the name is taken from.</param>
    [Conditional("QA_CHECKS")]
    internal static void SetDebugName(this SharpDX.Direct3D11.DeviceChild item, SharpDX.Direct3D11.DeviceChild name)
    {
        jjklq.mtrds(item, name);
    }

    /// <summary>
    /// Returns true if stencil description is equal for two instances of DepthStencilOperationDescription
    /// </summary>
    internal static bool IsEqual(this SharpDX.Direct3D11.DepthStencilOperationDescription item, SharpDX.Direct3D11.DepthStencilOperationDescription secondDesc)
    {
        return (item.Comparison == secondDesc.Comparison &&
            item.DepthFailOperation == secondDesc.DepthFailOperation &&
            item.FailOperation == secondDesc.FailOperation &&
            item.PassOperation == secondDesc.PassOperation);
    }
    /// <summary>
    /// Returns true if the depth stencil state descriptions are equal.
    /// </summary>
    internal static bool IsEqual(this SharpDX.Direct3D11.DepthStencilStateDescription item, SharpDX.Direct3D11.DepthStencilStateDescription secondDesc)
    {
        // Both face descriptions are compared field by field, since the nested structs are checked
        // through IsEqual above.
        return item.BackFace.IsEqual(secondDesc.BackFace) &&
            item.FrontFace.IsEqual(secondDesc.FrontFace) &&
            item.DepthComparison == secondDesc.DepthComparison &&
            item.DepthWriteMask == secondDesc.DepthWriteMask &&
            item.IsDepthEnabled == secondDesc.IsDepthEnabled &&
            item.IsStencilEnabled == secondDesc.IsStencilEnabled &&
            item.StencilReadMask == secondDesc.StencilReadMask &&
            item.StencilWriteMask == secondDesc.StencilWriteMask;
    }
}
