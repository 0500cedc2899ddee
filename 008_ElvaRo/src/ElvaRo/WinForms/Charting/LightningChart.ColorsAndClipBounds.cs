using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Printing;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.Licensing;

using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region combine annotations
		/// <summary>
		/// Rebuilds the three per-render annotation lists from the XY view. Annotations that are
		/// visible and marked both behind and render-behind-axes go to the behind-axis list, all
		/// other visible ones go to the front list, and the back list then gathers those from
		/// either list that pass the pre-axes visibility test, behind-axis ones first.
		/// </summary>
		void RefreshAnnotations()
		{
			// The lists are cleared first so that repeated calls do not accumulate duplicates from
			// earlier renders.
			m_listAnnotationsBack.Clear();
			m_listAnnotationsFront.Clear();
			m_listAnnotationsBehindAxis.Clear();

			if (m_viewXY.m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
				{
					// Check that annotations have axes assigned to them
					if (annotation.natkp == null)
					{
						// An annotation whose axis reference is null is bound again by its stored
						// index before any visibility test, because the sweeping test below reads
						// AxisX.
						annotation.ancwu(annotation.m_iAssignXAxisIndex);
					}
					if (annotation.natkq == null)
					{
						annotation.ancwt(annotation.m_iAssignYAxisIndex);
					}
					
					// Invisible annotations are left out of every list, whatever their axis
					// assignment.
					if (annotation.m_bVisible)
					{
						// Both flags must be set for an annotation to render behind the axes; an
						// annotation with only one of them set is put in the front list.
						if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
						{
							m_listAnnotationsBehindAxis.Add(annotation);
						}
						else
						{
							m_listAnnotationsFront.Add(annotation);
						}
					}
				}
			}

			if (m_listAnnotationsBehindAxis != null && m_listAnnotationsBehindAxis.Count > 0)
			{
				foreach (AnnotationXY annotation in m_listAnnotationsBehindAxis)
				{
					// Behind-axis annotations are added to the back list first, so they come
					// before front annotations in it.
					if (IsPreAxesAnnotationsVisible(annotation))
					{
						m_listAnnotationsBack.Add(annotation);
					}
				}
			}

			// The guard tests the behind-axis list for null but counts the front list; both lists
			// are cleared above, so both are expected to exist here.
			if (m_listAnnotationsBehindAxis != null && m_listAnnotationsFront.Count > 0)
			{
				foreach (AnnotationXY annotation in m_listAnnotationsFront)
				{
					if (IsPreAxesAnnotationsVisible(annotation))
					{
						m_listAnnotationsBack.Add(annotation);
					}
				}
			}
		}

		/// <summary>
		/// Test whether this annotation is visible in the scroll area and belongs to opened broken axis part.
		/// This needs to be done prior to axes rendering, because more will be invisible after the test.
		/// </summary>
		private bool IsPreAxesAnnotationsVisible(AnnotationXY annotation)
		{
			// In sweeping mode the X axis shows two segments, so visibility is tested for each
			// segment against each region.
			if (annotation.natkp != null && annotation.natkp.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				Axes.AxisX axisX = annotation.natkp;
				double axisWidth = axisX.m_dMaximum - axisX.m_dMinimum;
				// The gap is a percentage of the axis span. For example, with minimum 0, maximum
				// 100 and 10 percent, the gap is 10 axis units.
				double gap = axisX.m_dSweepingGapPercents * axisWidth / 100;
				int testSeg = 1;
				// Once the scroll position is inside the last gap width of the axis, the second
				// segment also has to be tested. With the numbers above, that happens when the
				// scroll position is above 90.
				if (axisX.m_dScrollPos > (axisX.m_dMaximum - gap))
				{
					testSeg = 2;
				}
				for (int i0 = 0; i0 < axisX.navbq.vumsz.Count; i0++)
				{
					Lcal region = axisX.navbq.vumsz[i0];
					if (annotation.anfxm(0, testSeg, region))
					{
						return true;
					}
				}
				// Regions of the second list are tested only when testSeg is 2; otherwise this
				// loop does not run.
				for (int i0 = 0; testSeg > 1 && i0 < axisX.navbq.vumta.Count; i0++)
				{
					Lcal region = axisX.navbq.vumta[i0];
					if (annotation.anfxm(1, testSeg, region))
					{
						return true;
					}
				}
			}
			//General handling works even with no axes: (-1, -1, null) are dummy arguments for them:
			else if (annotation.anfxm(-1, -1, null))
			{
				return true;
			}
			return false;
		}
		#endregion

		#region ChartSupportMain: functions for axes
		/* function for making straight lines across Y-axis
		 */
		#endregion

		#region functions for rendering of all views include support functions for
		/// <summary>
		/// The returned array holds every view field, whether or not it is set.
		/// </summary>
		ViewBase[] GetArrayOfNoneNullViews()
		{
			return new ViewBase[] {m_viewXY,
										   m_viewSmith,
										   m_viewPolar,
										   m_viewPie3D,
										   m_view3D};

		}


		#endregion

		/// <summary>
		/// Returns size of actual rendered image in windows forms version without using the Image property.
		/// </summary>
		public System.Drawing.Size GetLastOutputStreamSize()
		{
			return m_lastOutputStreamSize.ToPlatSize();
		}

		/// <summary>
		/// Returns format of last actual rendered image in windows forms version without using the Image property.
		/// </summary>
		public PixelFormat GetLastOutputStreamFormat()
		{
			return m_lastOutputStreamFormat.ToImagingPixelFormat();
		}

		/// <summary>
		/// Get version of LightningChart Ultimate.
		/// </summary>
		/// <param name="version">Version number out parameter</param>
		/// <param name="revision">Build number out parameter</param>
		public void GetVersion(out string version, out string revision)
		{
			string versionText;
			ChartTools.GetAssemblyInfo(this, out versionText, out version);
			// Only the version is filled in; revision is always an empty string.
			revision = "";
		}

		#region Events declaration
		[Category("Chart")]
		[Description("Occurs right after the chart has been rendered.")]
		public event AfterRenderingEventHandler AfterRendering;
		public static event TotalChartCountChangedEventHandler TotalChartCountChanged;
        [Category("Chart")]
        [Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
		public event BeforeRenderingEventHandler BeforeRendering;

		[Category("Chart")]
		[Description("Raises before new Size is drawn")]
		public event EventHandler ChartSizeChanging;

		[Category("Chart")]
		[Description("F1 was pressed in the print preview")]
		public event EventHandler PrintPreviewF1Pressed;
		internal bool OnPrintPreviewF1Pressed(Charting.Printing.Preview printForm)
		{
			if (PrintPreviewF1Pressed != null)
			{
				PrintPreviewF1Pressed(printForm, new EventArgs());
				return true;
			}
			return false;
		}

		[Category("Chart")]
		[Description("Occurs right after the chart has been captured.")]
		public event CaptureEventHandler Captured;
		#endregion

		#region Licensing
		/// <summary>
		/// Sets the deployment key used by all charts.
		/// </summary>
		/// <param name="deploymentKey">Deployment key</param>
		public static void SetDeploymentKey(string deploymentKey)
		{
			// A null or empty key is accepted without validation and is stored, which clears the
			// key. Any other key must pass the deployability check first, or nothing changes.
			if (!string.IsNullOrEmpty(deploymentKey) && !ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey))
			{
				throw new ArgumentException("Invalid deployment key.");
			}
			lock (DeploymentKeyLock)
			{
				// The counter grows only on a real change, so setting the same key again does not
				// count. It is incremented atomically so it can be read outside the lock.
				if (DeploymentKey != deploymentKey)
				{
					Interlocked.Increment(ref nChangeDeploymentKeyCntr);
				}
				DeploymentKey = deploymentKey;
				// The changed flag is set on every call, even when the key is the same.
				HasDeploymentKeyChanged = true;
			}
		}

		internal static bool HasDeploymentKeyBeenSet()
		{
			// This is true once any call has changed the key at least once, including a change to
			// null.
			return nChangeDeploymentKeyCntr > 0;
		}
		#endregion

		#region check for license
		#endregion

		#region Utility methods

		internal Color MixColorAndAlpha(Color color, int alpha)
		{
			// The alpha is cast to byte, so out-of-range values wrap, not clamp. For example, 256
			// becomes 0 and -1 becomes 255.
			return Color.FromArgb((int)(byte)alpha, (int)color.R, (int)color.G, (int)color.B);
		}

		internal ElvaRo.RenderingDefinitions.ColorRD MixColorAndAlpha(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
		{
			return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, color.R, color.G, color.B);
		}

		/// <summary>
		/// Gets an inverted color.
		/// </summary>
		/// <param name="color">Any color</param>
		/// <param name="alpha">Desired transparency {0 - fully transparent, 255 - fully opaque}</param>
		/// <returns>The inverted color of the input color </returns>
		internal static ElvaRo.RenderingDefinitions.ColorRD GetInvertedColor(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
		{
			// Each channel is subtracted from 255. For example, R 200 becomes 55. The alpha wraps
			// like above.
			return new ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
		}

		/// <summary>
		/// Gets an inverted color.
		/// </summary>
		/// <param name="color">Any color</param>
		/// <returns>The inverted color of the input color </returns>
		public static System.Drawing.Color Invert(System.Drawing.Color color)
		{
			return System.Drawing.Color.FromArgb((int)color.A, (int)(byte)(255 - color.R), (int)(byte)(255 - color.G), (int)(byte)(255 - color.B));
		}
		internal static System.Drawing.Color GetColor(byte r, byte g, byte b, double brightness = 1.0)
		{
			// brightness sets the alpha, not the RGB values. For example, 0.5 gives alpha 127.
			// Values above 1 wrap on the byte cast.
			return System.Drawing.Color.FromArgb((int)(byte)(brightness * 255), r, g, b);
		}


		internal Color[] GenerateColorsByTheme(ThemeBasics theme, int count, ColorRD customMasterColor)
		{
			Color[] retVal = new Color[count];

			for (int i = 0; i < count; ++i)
			{
				// Each colour steps the hue by SliceHueStep from the master hue and is then
				// blended toward the custom master colour with a factor of 30. A count of 0
				// returns an empty array, and a negative count throws.
				retVal[i] = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i, theme.ColorSaturation, theme.ColorStrength, 1), customMasterColor.ToColor(), 30);
			}

			return retVal;
		}

		internal Color[] GenerateColorsLikeOfficeTheme(ThemeBasics theme, int arraySize)
		{
			Color[] retVal = new Color[arraySize];

			for (int i = 0; i < arraySize; ++i)
			{
				retVal[i] = GetOfficeColorValueAndFactor(i, 0, theme);
			}

			return retVal;
		}

		internal Color GetOfficeColorValueAndFactor(int i, double temp, ThemeBasics theme)
		{
			// Negative hues are first shifted into the positive range by whole turns. For example,
			// -30 gets index 1 + 1 = 2 and becomes 690, which the modulo then turns into 330.
			double hue = i * theme.SliceHueStep + temp;

			double index = 0;

			if (hue < 0)
			{
				index = 1 + Math.Abs(Math.Floor(hue / 360));
				hue = hue + index * 360;
			}

			hue = hue % 360;

			// An empty customPaletteSteps makes length 0, and the integer division 360 / length
			// then throws DivideByZeroException.
			int length = theme.customPaletteSteps.Count;

			// 360 / length is integer division, so each palette step covers a whole number of
			// degrees. For example, with 6 steps each covers 60 degrees, and hue 330 gives from 5
			// and to 0, which wraps to the first step.
			int from = (int)Math.Floor((hue % 360) / (360 / length));
			if (from >= length)
			{
				from = length - 1;
			}
			int to = from + 1;

			if (to >= length)
			{
				to = 0;
			}

			// shine is the fraction of the way between the two steps. With 60-degree steps, hue
			// 330 gives 30 / 60 = 0.5.
			double shine = hue % (360 / length) / (360 / length);

			Color A = CalculateColorGradient(theme.customPaletteSteps[from], theme.customPaletteSteps[to], shine);

			// The master colour is first mixed 20 percent toward the dark/light blend colour, and
			// the result is then mixed 60 percent toward the palette colour.
			return CalculateColorGradient(CalculateColorGradient(theme.masterColor, theme.darkLightBlendColor, 0.2), A, 0.6);

		}
		internal Color[] GenerateColorsByPaletteLikeOfficeTheme(ThemeBasics theme, int arraySize)
		{
			Color[] retVal = new Color[arraySize];

			for (int i = 0; i < arraySize; ++i)
			{
				// The hue is offset by a further 20 degrees from the master hue compared with
				// GenerateColorsByTheme.
				retVal[i] = ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i + 20, theme.ColorSaturation, theme.ColorStrength, 1);
			}

			return retVal;
		}
		internal static Color CalculateColorGradient(Color c1, Color c2, double blend)
		{
			double red, alpha, green, blue;

			// Blend values outside 0 to 1 return an input colour unchanged instead of
			// extrapolating.
			if (blend < 0)
			{
				return c1;
			}
			else if (blend > 1)
			{
				return c2;
			}
			else
			{
				red = c1.R + blend * (c2.R - c1.R);
				green = c1.G + blend * (c2.G - c1.G);
				blue = c1.B + blend * (c2.B - c1.B);
				alpha = c1.A + blend * (c2.A - c1.A);
			}
			// The byte casts truncate the fractional part. For example, blending 0 and 255 at 0.5
			// gives 127.
			return Color.FromArgb((byte)alpha, (byte)red, (byte)green, (byte)blue);
		}

		public event EventHandler<ColorThemeChangedEvent> ThemeColorChanged;
		internal ColorTheme ThemeChanged
		{
			get
			{
				return _ThemeChanged;
			}
			set
			{
				_ThemeChanged = value;
				// Every assignment raises the event, even when the theme is unchanged.
				OnRaiseThemeChangedEvent(new ColorThemeChangedEvent(_ThemeChanged));
			}

		}

		protected void OnRaiseThemeChangedEvent(ColorThemeChangedEvent e)
		{
			EventHandler<ColorThemeChangedEvent> handler = ThemeColorChanged;
			if (handler != null)
			{
				// The handler is copied to a local first, so a handler removed during the check
				// cannot cause a null call. The sender is always null.
				handler(null, e);
			}
		}
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// LightningChart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "LightningChart";
			this.Size = new System.Drawing.Size(338, 237);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Sets up a section-specific bounds checking filter
		/// for clipping a <see cref="PointLineSeries3D" />
		/// against its own axes. If such a filter has been
		/// set up, some parts of the data outside it
		/// will be dropped and not rendered anymore.
		/// The filter's bounds depend on the series' own axes.
		/// </summary>
		/// <param name="minX">
		/// Left bound of the planes.
		/// </param>
		/// <param name="maxX">
		/// Right bound of the planes.
		/// </param>
		/// <param name="minY">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxY">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		/// <param name="minZ">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxZ">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		public void SetSectionClipBounds3D(PointLineSeries3D series,
			double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			// Checks come first, so a null or foreign series, missing axes, or a NaN or infinite
			// bound throws before any filter is stored.
			VerifySeriesBelongsToAndSetUpCachedAxesIfNeeded(series, nameof(series));
			VerifySectionBounds(minX, maxX, minY, maxY, minZ, maxZ);
			PutSectionClipBounds(series, minX, maxX, minY, maxY, minZ, maxZ);
		}

		/// <summary>
		/// Sets up a section-specific bounds checking filter
		/// for clipping a <see cref="PointLineSeries3D" />
		/// against its own axes. If such a filter has been
		/// set up, some parts of the data outside it
		/// will be dropped and not rendered anymore.
		/// The filter's bounds depend on the series' own axes.
		/// </summary>
		/// <param name="minX">
		/// Left bound of the planes.
		/// </param>
		/// <param name="maxX">
		/// Right bound of the planes.
		/// </param>
		/// <param name="minY">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxY">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		/// <param name="minZ">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxZ">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		public void SetSectionClipBounds3D(MeshModel meshModel,
			double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			VerifyModelBelongsToAndSetUpCachedAxesIfNeeded(meshModel, nameof(meshModel));
			VerifySectionBounds(minX, maxX, minY, maxY, minZ, maxZ);
			PutSectionClipBounds(meshModel, minX, maxX, minY, maxY, minZ, maxZ);
		}

		/// <summary>
		/// Tries to retrieve the coordinates of a section-specific bounds checking filter
		/// for clipping a <see cref="PointLineSeries3D" />.
		/// If such a filter has been set up, some parts of the data outside it were dropped and not rendered.
		/// The filter's bounds depend on the series' own axes.
		/// <para />If successful, # returns <see langword="true" /> and min/max coordinate out parameters
		/// are initialized with the section's real coordinates.
		/// <para />If unsuccessful, # returns <see langword="false" /> and all coordinate out parameters are
		/// reset to <c>0</c> (zero).
		/// </summary>
		/// <param name="minX">
		/// Left bound of the planes.
		/// </param>
		/// <param name="maxX">
		/// Right bound of the planes.
		/// </param>
		/// <param name="minY">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxY">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		/// <param name="minZ">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxZ">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		public bool TryGetSectionClipBounds3D(PointLineSeries3D series,
			out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
		{
			// The out values are zeroed first, so every false return leaves them at 0.
			minX = maxX = minY = maxY = minZ = maxZ = 0;
			if (!VerifySeriesBelongsToAndOptionallySetUpCachedAxesIfNeeded(series))
			{
				return false;
			}
			dgjtc clipFilter;
			if (!TryGetSectionClipBounds3D(series, out clipFilter))
			{
				return false;
			}
			// Finite sections return the stored axis-value bounds as they were set. Other filters
			// are converted through the axes to world coordinates, so the two cases return values
			// in different units.
			if (clipFilter.dpult)
			{
				ExtractSectionClipBounds(clipFilter, out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
				return true;
			}
			CalculateSectionClipBounds(clipFilter, series.m_XAxis, series.m_YAxis, series.m_ZAxis, out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
			return true;
		}

		/// <summary>
		/// Tries to retrieve the coordinates of a section-specific bounds checking filter
		/// for clipping a <see cref="MeshModel" />.
		/// If such a filter has been set up, some parts of the data outside it were dropped and not rendered.
		/// The filter's bounds depend on the series' own axes.
		/// <para />If successful, # returns <see langword="true" /> and min/max coordinate out parameters
		/// are initialized with the section's real coordinates.
		/// <para />If unsuccessful, # returns <see langword="false" /> and all coordinate out parameters are
		/// reset to <c>0</c> (zero).
		/// </summary>
		/// <param name="minX">
		/// Left bound of the planes.
		/// </param>
		/// <param name="maxX">
		/// Right bound of the planes.
		/// </param>
		/// <param name="minY">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxY">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		/// <param name="minZ">
		/// Lower bound of the bounding box to clip against.
		/// </param>
		/// <param name="maxZ">
		/// Upper bound of the bounding box to clip against.
		/// </param>
		public bool TryGetSectionClipBounds3D(MeshModel meshModel,
			out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
		{
			minX = maxX = minY = maxY = minZ = maxZ = 0;
			if (!VerifyModelBelongsToAndOptionallySetUpCachedAxesIfNeeded(meshModel))
			{
				return false;
			}
			dgjtc clipFilter;
			if (!TryGetSectionClipBounds3D(meshModel, out clipFilter))
			{
				return false;
			}
			if (clipFilter.dpult)
			{
				ExtractSectionClipBounds(clipFilter, out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
				return true;
			}
			CalculateSectionClipBounds(clipFilter, meshModel.m_xAxis, meshModel.m_yAxis, meshModel.m_zAxis, out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
			return true;
		}

		/// <summary>
		/// Clears the section bounding bounds checking filter
		/// to clip a <see cref="PointLineSeries3D" />.
		/// </summary>
		public void ClearSectionClipBounds3D(PointLineSeries3D series)
		{
			VerifySeriesBelongsToAndSetUpCachedAxesIfNeeded(series, nameof(series));
			RemoveSectionClipBounds3D(series);
		}

		/// <summary>
		/// Clears the section bounding bounds checking filter
		/// to clip a <see cref="MeshModel" />.
		/// </summary>
		public void ClearSectionClipBounds3D(MeshModel meshModel)
		{
			VerifyModelBelongsToAndSetUpCachedAxesIfNeeded(meshModel, nameof(meshModel));
			RemoveSectionClipBounds3D(meshModel);
		}

		private bool VerifySeriesBelongsToAndOptionallySetUpCachedAxesIfNeeded(PointLineSeries3D series)
		{
			if (series == null || series.m_Chart != this)
			{
				return false;
			}

			if ((series.m_XAxis == null) || (series.m_YAxis == null) || (series.m_ZAxis == null))
			{
				// Axis bindings are refreshed only when a cached axis is missing; the result is
				// false if any axis is still null afterwards.
				series.PullNodesViewInL();
			}
			return (series.m_XAxis != null) && (series.m_YAxis != null) && (series.m_ZAxis != null);
		}
		private bool VerifyModelBelongsToAndOptionallySetUpCachedAxesIfNeeded(MeshModel meshModel)
		{
			if (meshModel == null || meshModel.m_Chart != this)
			{
				return false;
			}

			if (meshModel.m_xAxis == null)
			{
				// Missing mesh axes are taken from the 3D view's primary or secondary axis set,
				// according to the binding.
				meshModel.m_xAxis = meshModel.m_xAxisBinding == Axis3DBinding.Primary ? m_view3D.m_XAxisPrimary3D : m_view3D.m_XAxisSecondary3D;
			}
			if (meshModel.m_yAxis == null)
			{
				meshModel.m_yAxis = meshModel.m_yAxisBinding == Axis3DBinding.Primary ? m_view3D.m_YAxisPrimary3D : m_view3D.m_YAxisSecondary3D;
			}
			if (meshModel.m_zAxis == null)
			{
				meshModel.m_zAxis = meshModel.m_zAxisBinding == Axis3DBinding.Primary ? m_view3D.m_ZAxisPrimary3D : m_view3D.m_ZAxisSecondary3D;
			}
			return (meshModel.m_xAxis != null) && (meshModel.m_yAxis != null) && (meshModel.m_zAxis != null);
		}


		private void VerifySeriesBelongsToAndSetUpCachedAxesIfNeeded(PointLineSeries3D series, string paramName)
		{
			if (series == null)
			{
				throw new ArgumentNullException(paramName);
			}
			// A series with no chart, or with a different chart, gives an ArgumentException, not
			// an ArgumentNullException.
			if (!VerifySeriesBelongsToAndOptionallySetUpCachedAxesIfNeeded(series))
			{
				throw new ArgumentException("Section-specific bounds checking can only be changed on such a series that belongs to this chart.", paramName);
			}
		}
		private void VerifyModelBelongsToAndSetUpCachedAxesIfNeeded(MeshModel meshModel, string paramName)
		{
			if (meshModel == null)
			{
				throw new ArgumentNullException(paramName);
			}
			if (!VerifyModelBelongsToAndOptionallySetUpCachedAxesIfNeeded(meshModel))
			{
				throw new ArgumentException("Section-specific bounds checking can only be changed on such a model that belongs to this chart.", paramName);
			}
		}

		private static void VerifySectionBounds(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			VerifySectionCoordinate(minX, nameof(minX));
			VerifySectionCoordinate(maxX, nameof(maxX));
			VerifySectionCoordinate(minY, nameof(minY));
			VerifySectionCoordinate(maxY, nameof(maxY));
			VerifySectionCoordinate(minZ, nameof(minZ));
			VerifySectionCoordinate(maxZ, nameof(maxZ));
		}
		private static void VerifySectionCoordinate(double coordinate, string paramName)
		{
			// Only NaN and infinity are rejected. Bounds in reversed order are accepted and put in
			// order when stored.
			if (double.IsNaN(coordinate) || double.IsInfinity(coordinate))
			{
				throw new ArgumentOutOfRangeException(paramName, "Value can not be NaN or Infinity.");
			}
		}

		private void PutSectionClipBounds(object key, double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			if (lmtjj == null)
			{
				lmtjj = new Dictionary<object, dgjtc>();
			}
			// Setting bounds again for the same series or model replaces its earlier filter. Each
			// minimum/maximum pair is put in order, so passing 5 and 1 stores 1 to 5.
			lmtjj[key] = new dgjtc
			{
				dpult = true,
				dpuma = Math.Min(minX, maxX),
				dpumb = Math.Max(minX, maxX),
				dpumc = Math.Min(minY, maxY),
				dpumd = Math.Max(minY, maxY),
				dpume = Math.Min(minZ, maxZ),
				dpumf = Math.Max(minZ, maxZ)
			};
			// The cached values are refreshed after every change, so rendering uses the new
			// bounds.
			RefreshCallback(this);
		}

		private static void ExtractSectionClipBounds(dgjtc clipFilter,
			out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
		{
			minX = clipFilter.dpuma;
			maxX = clipFilter.dpumb;
			minY = clipFilter.dpumc;
			maxY = clipFilter.dpumd;
			minZ = clipFilter.dpume;
			maxZ = clipFilter.dpumf;
		}

		private void CalculateSectionClipBounds(dgjtc clipFilter,
			Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis,
			out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
		{
			double world0x = xAxis.AxisValueToCoord(clipFilter.dpulu, m_view3D.m_dimensions.m_dWidth);
			double world1x = xAxis.AxisValueToCoord(clipFilter.dpulv, m_view3D.m_dimensions.m_dWidth);
			double world0y = yAxis.AxisValueToCoord(clipFilter.dpulw, m_view3D.m_dimensions.m_dHeight);
			double world1y = yAxis.AxisValueToCoord(clipFilter.dpulx, m_view3D.m_dimensions.m_dHeight);
			double world0z = zAxis.AxisValueToCoord(clipFilter.dpuly, m_view3D.m_dimensions.m_dDepth);
			double world1z = zAxis.AxisValueToCoord(clipFilter.dpulz, m_view3D.m_dimensions.m_dDepth);
			// The pairs are ordered again after the conversion because an axis can map values in
			// reverse, so a higher value may give a lower world coordinate.
			minX = Math.Min(world0x, world1x);
			maxX = Math.Max(world0x, world1x);
			minY = Math.Min(world0y, world1y);
			maxY = Math.Max(world0y, world1y);
			minZ = Math.Min(world0z, world1z);
			maxZ = Math.Max(world0z, world1z);
		}
	}
}
