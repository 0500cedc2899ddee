// Out of the build: members of ConversionExtensions.cs that nothing calls under any name and whose bodies need types
// declared nowhere (more than small mends); moved here verbatim.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using SharpDX;
using Forms = System.Windows.Forms;
using PointRD = ElvaRo.RenderingDefinitions.PointFloat;
using PointWpf = ElvaRo.WPF.ChartingMVVM.PointFloat;
using PointDoubleRD = ElvaRo.RenderingDefinitions.PointDouble2D;
using PointDoubleWpf = ElvaRo.WPF.ChartingMVVM.PointDouble2D;
using SizeRD = ElvaRo.RenderingDefinitions.SizeFloat;
using SizeWpf = ElvaRo.WPF.ChartingMVVM.SizeFloat;
using Point3DRD = ElvaRo.RenderingDefinitions.PointFloat3D;
using Point3DWpf = ElvaRo.WPF.ChartingMVVM.PointFloat3D;

namespace ElvaRo.WPF.ChartingMVVM.Extensions
{
	internal static partial class ConversionExtensions
	{
		internal static LinePattern2 Convert(this LinePattern @this)
		{
			return (LinePattern2)@this;
		}

		internal static LinePattern Convert(this LinePattern2 @this)
		{
			return (LinePattern)@this;
		}

		internal static int ToInverseIndex(this AxisOrientation2 this_)
		{
			// Vertical gives 0 and every other value gives 1.
			return this_ != AxisOrientation2.Vertical ? 1 : 0;
		}

		internal static int ToIndex(this AxisOrientation2 this_)
		{
			// Only the underlying value 0 gives index 0; all other values give 1.
			return (int)this_ != 0 ? 1 : 0;
		}

		internal static AxisOrientation2 Invert(this AxisOrientation2 this_)
		{
			return this_ != AxisOrientation2.Vertical ? AxisOrientation2.Vertical : AxisOrientation2.Horizontal;
		}

		internal static RendererParameters ToRendererParameters(this RenderOptionsCommon this_)
		{
			return new RendererParameters()
			{
				AntiAliasLevel = (uint) this_.AntiAliasLevel,
				D2DEnabled = this_.m_bD2DEnabled,
				FontQuality = (FontQualityRD) this_.m_fontsQuality,
				ForceDeviceCreateOnResize = this_.m_bForceDeviceCreateOnResize,
				GpuPreference = this_.m_gpuPreference,
				HeadlessMode = this_.HeadlessMode,
				VSync = this_.m_bVSync
			};
		}

		internal static RendererShadeMode ToRendererShadeMode(this ShadeMode @this)
		{
			switch(@this)
			{
				case ShadeMode.Flat:
					return RendererShadeMode.Flat;
				case ShadeMode.Gouraud:
				default:
					return RendererShadeMode.Gouraud;
			}
		}

		internal static FontDescriptor Copy(this FontDescriptor @this)
		{
			var copyOf = new FontDescriptor(@this.FamilyName, @this.Size, @this.Style, @this.Weight, @this.Height)
			{
				Underline = @this.Underline,
				Strikethrough = @this.Strikethrough
			};
			return copyOf;
		}

		internal static bool AreEqual(this FontDescriptor @this, FontDescriptor other)
		{
			// Returns true whenever either side is null. Fields are compared only when both sides
			// are set.
			if(@this == null && other == null)
				return true;
			if(@this == null && other != null)
				return true;
			if(@this != null && other == null)
				return true;
			return string.Equals(@this.FamilyName, other.FamilyName) && @this.Height == other.Height
			       && @this.Size == other.Size && @this.Underline == other.Underline
			       && other.Style == @this.Style && @this.Strikethrough == other.Strikethrough
			       && @this.Weight == other.Weight;
		}

		internal static PointInt ToPointInt(this ElvaRo.RenderingDefinitions.Double2 this_, RoundingMode rounding)
		{
			// Truncate cuts toward zero: -2.7 becomes -2. Round uses Math.Round's default
			// round-half-to-even: 2.5 becomes 2 and 3.5 becomes 4. Any other mode throws.
			if(rounding == RoundingMode.Truncate)
				return new PointInt((int) this_.X, (int) this_.Y);
			if(rounding == RoundingMode.Round)
				return new PointInt((int) Math.Round(this_.X), (int) Math.Round(this_.Y));
			throw new ArgumentOutOfRangeException(nameof(rounding), StringTable.Get(15158));
		}

		internal static PointStyleParameters ToPointStyleParameters(this PointShapeStyle this_)
		{
			var parameters = new PointStyleParameters()
			{
				Angle = (float) this_.m_dAngle,
				Antialiasing = this_.m_bAntialiasing,
				BodyThickness = (float) this_.m_dBodyThickness,
				BorderWidth = (float) this_.m_dBorderWidth,
				Color1 = this_.Color1RD.D3D(),
				Color2 = this_.Color2RD.D3D(),
				Color3 = this_.Color3RD.D3D(),
				ColorBorder = this_.ColorBorderRD.D3D(),
				ColorBitmapImageTint = this_.ColorBitmapImageTintRD.D3D(),
				GradientDirection = (GradientDirectionRD) this_.m_enumLinearGradientDirection,
				GradientFill = (GradientFillRD) this_.m_enumGradientFill,
				Height = (float) this_.m_dHeight,
				Shape = (PointShapeRD) this_.m_enumShape,
				BitmapImageKey = this_.BitmapImageKey,
				Width = (float) this_.m_dWidth
			};
			// With UseImageSize on and a valid image key (0 or above), the image's own dimensions
			// replace the configured width and height.
			if(this_.m_bUseImageSize && 0 <= parameters.BitmapImageKey)
			{
				parameters.Width = this_.ImageWidth;
				parameters.Height = this_.ImageHeight;
			}
			return parameters;
		}

		internal static PointStyleParameters ToPointStyleParameters(this PointStyle3D this_)
		{
			// Without a 2D shape, the parameters start from the zeroed default, so all 2D fields
			// stay zero.
			var parameters = default(PointStyleParameters);
			if(this_.m_shape2D != null)
				parameters = ToPointStyleParameters(this_.m_shape2D);
			parameters.DetailLevel = this_.m_iDetailLevel;
			parameters.Shape3D = (PointShape3DRD) this_.m_shape;
			parameters.ShapeType = (PointStyle3DTypeRD) this_.m_shapeType;
			if(this_.m_size != null)
				parameters.Size = new SizeFloat3D((float) this_.m_size.m_dWidth, (float) this_.m_size.m_dHeight, (float) this_.m_size.m_dDepth);
			parameters.RotationX = this_.m_rotation.m_dX;
			parameters.RotationY = this_.m_rotation.m_dY;
			parameters.RotationZ = this_.m_rotation.m_dZ;
			return parameters;
		}

		internal static PointStyleParameters ToPointStyleParameters(this PointStyleBasic3D this_)
		{
			// 2D fields stay at their zeroed defaults. Only the 3D shape, size and rotation are
			// set.
			var parameters = default(PointStyleParameters);
			parameters.DetailLevel = this_.m_iDetailLevel;
			parameters.Shape3D = (PointShape3DRD) this_.m_shape;
			parameters.ShapeType = PointStyle3DTypeRD.Shape3D;
			if(this_.m_size != null)
				parameters.Size = new SizeFloat3D((float) this_.m_size.m_dWidth, (float) this_.m_size.m_dHeight, (float) this_.m_size.m_dDepth);
			parameters.RotationX = this_.m_rotation.m_dX;
			parameters.RotationY = this_.m_rotation.m_dY;
			parameters.RotationZ = this_.m_rotation.m_dZ;
			return parameters;
		}

		internal static PointStyleParameters ToPointStyleParameters(this PointStyleSettings @this, PointShapeRD shape, int imgKey)
		{
			return new PointStyleParameters()
			{
				Angle = (float) @this.Angle,
				Antialiasing = @this.Antialiasing,
				BodyThickness = (float) @this.BodyThickness,
				BorderWidth = (float) @this.BorderWidth,
				Color1 = @this.Color1RD.D3D(),
				Color2 = @this.Color2RD.D3D(),
				Color3 = @this.Color3RD.D3D(),
				ColorBorder = @this.ColorBorderRD.D3D(),
				ColorBitmapImageTint = @this.ColorBitmapImageTintRD.D3D(),
				GradientDirection = (GradientDirectionRD) @this.LinearGradientDirection,
				GradientFill = (GradientFillRD) @this.GradientFill,
				Height = (float) @this.Height,
				Shape = shape,
				BitmapImageKey = imgKey,
				Width = (float) @this.Width
			};
		}

		internal static RendererImageFormat ToRendererImageFormat(this TargetImageFormat imageFormat)
		{
			switch(imageFormat)
			{
				case TargetImageFormat.Bmp:
				{
					return RendererImageFormat.Bmp;
				}
				case TargetImageFormat.Gif:
				{
					return RendererImageFormat.Gif;
				}
				case TargetImageFormat.Jpg:
				{
					return RendererImageFormat.Jpg;
				}
				case TargetImageFormat.Png:
				{
					return RendererImageFormat.Png;
				}
				case TargetImageFormat.Tif:
				{
					return RendererImageFormat.Tif;
				}
				// Breaks into the debugger, then still maps to Emf.
				case TargetImageFormat.Emf:
				{
					Debugger.Break();
					return RendererImageFormat.Emf;
				}
				case TargetImageFormat.Svg:
				{
					// SVG is produced as PNG.
					Debugger.Break();
					return RendererImageFormat.Png;
				}
				case TargetImageFormat.Wmf:
				{
					// WMF is produced as EMF. Unknown formats fall back to BMP.
					return RendererImageFormat.Emf;
				}
				default:{
					return RendererImageFormat.Bmp;
				}
			}
		}

		internal static PointStyleSettings ToPointStyleSettings(this PointShapeStyle this_)
		{
			var settings = new PointStyleSettings();
			ToPointStyleSettings(this_, ref settings);
			return settings;
		}

		internal static void ToPointStyleSettings(this PointShapeStyle this_, ref PointStyleSettings settings)
		{
			// Allocates settings when the caller passes null, so the reference parameter always
			// ends up set.
			if (settings == null)
				settings = new PointStyleSettings();
			settings.Antialiasing = this_.m_bAntialiasing;
			settings.ImageTexture = this_.ImageTexture;
			settings.BitmapAlphaLevel = this_.m_iBitmapAlphaLevel;
			settings.UseImageSize = this_.m_bUseImageSize;
			settings.Color1RD = this_.Color1RD;
			settings.Color1 = this_.m_color1UI;
			settings.Color2RD = this_.Color2RD;
			settings.Color2 = this_.m_color2UI;
			settings.Color3RD = this_.Color3RD;
			settings.Color3 = this_.m_color3UI;
			settings.ColorBorderRD = this_.ColorBorderRD;
			settings.ColorBitmapImageTint = this_.m_colorBitmapImageTintUI;
			settings.ColorBitmapImageTintRD = this_.ColorBitmapImageTintRD;
			settings.ColorBorder = this_.m_colorBorderUI;
			settings.GradientFill = this_.m_enumGradientFill;
			settings.LinearGradientDirection = this_.m_enumLinearGradientDirection;
			settings.Shape = this_.m_enumShape;
			settings.Angle = this_.m_dAngle;
			settings.BodyThickness = this_.m_dBodyThickness;
			settings.BorderWidth = this_.m_dBorderWidth;
			settings.Height = this_.m_dHeight;
			settings.Width = this_.m_dWidth;
			settings.ImageWidth = this_.ImageWidth;
			settings.ImageHeight = this_.ImageHeight;
		}

		internal static KeyModifiers ToKeyModifiers(this ModifierKeys @this)
		{
			KeyModifiers result = KeyModifiers.None;
			// Each flag is copied on its own, so any combination of modifiers survives.
			if(@this.HasFlag(ModifierKeys.Alt))
				result |= KeyModifiers.Alt;
			if(@this.HasFlag(ModifierKeys.Control))
				result |= KeyModifiers.Control;
			if(@this.HasFlag(ModifierKeys.Shift))
				result |= KeyModifiers.Shift;
			if(@this.HasFlag(ModifierKeys.Windows))
				result |= KeyModifiers.Windows;
			return result;
		}

		internal static KeyCode ToKeyCode(this Key @this)
		{
			switch(@this)
			{
				case Key.G:
					return KeyCode.G;
				case Key.X:
					return KeyCode.X;
				case Key.Y:
					return KeyCode.Y;
				case Key.Left:
					return KeyCode.Left;
				case Key.Right:
					return KeyCode.Right;
				case Key.PageDown:
					return KeyCode.PageDown;
				case Key.PageUp:
					return KeyCode.PageUp;
				case Key.Up:
					return KeyCode.Up;
				case Key.Down:
					return KeyCode.Down;
				// Left and right modifier keys collapse into a single code each. Keys not listed
				// map to None.
				case Key.LeftAlt:
					return KeyCode.Alt;
				case Key.LeftCtrl:
					return KeyCode.Control;
				case Key.LeftShift:
					return KeyCode.Shift;
				case Key.RightAlt:
					return KeyCode.Alt;
				case Key.RightCtrl:
					return KeyCode.Control;
				case Key.RightShift:
					return KeyCode.Shift;
				case Key.F1:
					return KeyCode.F1;
				case Key.F2:
					return KeyCode.F2;
				case Key.F3:
					return KeyCode.F3;
				case Key.F4:
					return KeyCode.F4;
				case Key.F5:
					return KeyCode.F5;
				case Key.F6:
					return KeyCode.F6;
				case Key.F7:
					return KeyCode.F7;
				case Key.F8:
					return KeyCode.F8;
				case Key.F9:
					return KeyCode.F9;
				case Key.F10:
					return KeyCode.F10;
				case Key.F11:
					return KeyCode.F11;
				case Key.F12:
					return KeyCode.F12;
				case Key.System:
					return KeyCode.System;
				default:
					return KeyCode.None;
			}
		}

		internal static ITextureImage ToTextureImage(this System.Drawing.Image @this)
		{
			// The cast throws if the image is not a Bitmap, for example a metafile.
			return new BitmapTextureImage((System.Drawing.Bitmap)@this);
		}

		internal static System.Drawing.Bitmap ToBitmap(this ITextureImage this_)
		{
			return BitmapTextureImage.GetBitmap(this_);
		}

		internal static FontDescriptor ToFontDescriptor(this System.Drawing.Font this_)
		{
			if(this_ == null)
				return null;
			// Multiplying by 72/96 converts pixels at 96 DPI to points. Example: 16 px becomes 12
			// pt.
			return new FontDescriptor(this_.FontFamily.Name, this_.Size * 72f / 96f,
				this_.Italic ? FontStyleRD.Italic : FontStyleRD.Normal,
				this_.Bold ? FontWeightRD.Bold : FontWeightRD.Normal, (float) this_.Height);
		}

		internal static FontDescriptor ToFontDescriptor(this WpfFont this_)
		{
			if(this_ == null)
				return null;
			// Same 72/96 scale as the Drawing overload: a 16 px WPF size becomes 12 pt. The raw
			// size is passed as the last argument.
			return new FontDescriptor(this_.Family.Source, (float) this_.Size * 72f / 96f,
				this_.Italic ? FontStyleRD.Italic : FontStyleRD.Normal,
				this_.Bold ? FontWeightRD.Bold : FontWeightRD.Normal, (float) this_.Size);
		}

		internal static WpfFont ToWpfFont(this FontDescriptor this_, IChartNodeInt owner = null)
		{
			if(this_ == null)
				return null;
			// Dividing by 0.75 reverses the 72/96 scale: 12 pt becomes 16.
			var font = new WpfFont(this_.FamilyName, (double) (this_.Size / 0.75f), this_.Weight == FontWeightRD.Bold, this_.Style == FontStyleRD.Italic);
			if(owner != null)
				font.SetSubNodeOwners(owner);
			return font;
		}

		internal static System.Drawing.Font ToDrawingFont(this FontDescriptor this_)
		{
			if(this_ == null)
				return null;
			// Every style other than Normal maps to Italic. Weight is not carried over.
			return new System.Drawing.Font(this_.FamilyName, (float) this_.Size,
				this_.Style != FontStyleRD.Normal ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular);
		}

	
		internal static RectangleRD Normalized(this RectangleRD @this)
		{
			MathRoutines.NormalizeRect(ref @this);
			return @this;
		}

		/// <summary>
		/// Moves the rectangle so that its center is at the given point.
		/// </summary>
		internal static RectangleRDD CenterAtDouble(this RectangleRDD @this, PointDoubleRD center)
		{
			// Example: a 4x2 rectangle centered at (10,10) gets its top-left at (8,9). The
			// caller's rectangle is not changed.
			PointDoubleRD topLeft = center - SizeVectorDouble(@this) / 2d;
			@this.X = topLeft.X;
			@this.Y = topLeft.Y;
			return @this;
		}

		internal static List<PointRD> Intersections(this RectangleRD @this, PointRD point, double r)
		{
			return MathRoutines.IntersectionsCircumferences(point, r, @this);
		}

		internal static List<PointRD> Intersections(this RectangleRD @this, PointRD point, double r1, double r2,
			double angleInRad)
		{
			return MathRoutines.IntersectionsCircumferences(point, r1, @this, r2, angleInRad);
		}

		internal static List<PointRD> LineIntersections(this RectangleRD @this, PointRD p1, PointRD p2)
		{
			return MathRoutines.GetIntersection(@this, p1, p2);
		}

		internal static double AngleInDegrees(this Vector3 left, Vector3 right)
		{
			return Extensions.RadToDeg(MathRoutines.Angle(left, right));
		}

		internal static double AngleInRad(this Vector3 left, Vector3 right)
		{
			return MathRoutines.Angle(left, right);
		}

		internal static bool IsEqualTo(this Vector3 left, Vector3 right)
		{
			return MathRoutines.AreEqual(left, right);
		}

		internal static Vector3 CrossProduct(this Vector3 left, Vector3 right)
		{
			return MathRoutines.Cross(left, right);
		}

		internal static void Increase(this LightningChart @this)
		{
			// A null instance is ignored, so callers do not need to check before counting.
			if(@this != null)
				@this.m_iReferenceCounter++;
		}

		internal static void Decrease(this LightningChart @this)
		{
			if(@this != null)
				@this.m_iReferenceCounter--;
		}

		/// <summary>
		/// Releases the renderer resource with the given key and resets the key.
		/// </summary>
		internal static void ReleaseResource(this LightningChart @this, ref int key)
		{
			// Negative keys mean that no resource is held. The key is reset to -1 even when
			// nothing is released, so a second call does nothing.
			if(0 <= key && @this != null && @this.m_rd != null)
				@this.m_rd.ReleaseResource(key);
			key = -1;
		}

		/// <summary>
		/// Copies the list into a typed array, converting each item; large lists are converted in parallel.
		/// </summary>
		internal static T[] ToTypedArray<T>(this IList @this)
		{
			if(@this == null)
				return new T[0];

			int count = @this.Count;
			var result = new T[count];
			if(count > 1000000)
			{
				Parallel.For(0, count, ParallelSettings.Options, i => result[i] = (T)(dynamic)@this[i]);
			}
			else
			{
				for(int i = 0; i < count; i++)
					result[i] = (T)(dynamic)@this[i];
			}
			return result;
		}
}
}
