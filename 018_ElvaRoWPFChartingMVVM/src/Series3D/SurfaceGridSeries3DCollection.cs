/*
 * Defines a 3D surface mesh series whose appearance is driven by WPF dependency properties, plus
 * two collection types for grid and mesh series. Each property-changed callback compares the new
 * value with a cached field, stores it, and calls InvalidateChart so the chart redraws. The
 * internal predicate overrides read those cached fields, not the dependency properties. Grid data
 * lives in the two-dimensional m_data array indexed [x, z]. InsertColumnBack and InsertRowBack
 * scroll that grid by one step and mark the min/max and draw data as stale, while
 * findSurfacePointCoordinates reads one cell's four corners for rendering.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	/// <summary>
	/// A collection of SurfaceGridSeries3D objects.
	/// </summary>
	public class SurfaceGridSeries3DCollection: ChildObjectCollection<SurfaceGridSeries3D>
	{
		public SurfaceGridSeries3DCollection() 
		{
		}
	}

}

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	/// <summary>
	/// Represents series, that is consisting of filled triangles.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Surface mesh series.")]
	public class SurfaceMeshSeries3D : SurfaceSeries3DBase
	{
		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.LightedSurface dependency property.
		/// </summary>
		public static readonly DependencyProperty LightedSurfaceProperty = 
			DependencyProperty.Register(global::tastd.anfys(90922), typeof(LightedSurfaceSide), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(LightedSurfaceSide.Top, new PropertyChangedCallback(OnLightedSurfaceChanged)));
		/// <summary>
		/// Gets or sets surface side which is being lit. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets surface side which is being lit. This is a dependency property.")]
		public LightedSurfaceSide LightedSurface
		{
			// Each CLR wrapper in this class only forwards to GetValue/SetValue. Any reaction to a
			// new value happens in the matching static On...Changed callback, so logic added here
			// would be bypassed by bindings and styles.
			get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
			set { SetValue(LightedSurfaceProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.ContourLineWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty ContourLineWidthProperty = 
			DependencyProperty.Register(global::tastd.anfys(90969), typeof(double), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(1.0, new PropertyChangedCallback(OnContourLineWidthChanged)));
		/// <summary>
		/// Gets or sets contour line width. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets contour line width. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(double), "1")]
		public double ContourLineWidth
		{
			get { return (double)GetValue(ContourLineWidthProperty); }
			set { SetValue(ContourLineWidthProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.ContourLineType dependency property.
		/// </summary>
		public static readonly DependencyProperty ContourLineTypeProperty = 
			DependencyProperty.Register(global::tastd.anfys(90954), typeof(ContourLineType3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(ContourLineType3D.FastColorZones, new PropertyChangedCallback(OnContourLineTypeChanged)));
		/// <summary>
		/// Gets or sets contour line type. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets contour line type. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(ContourLineType3D.FastColorZones)]
		public ContourLineType3D ContourLineType
		{
			get { return (ContourLineType3D)GetValue(ContourLineTypeProperty); }
			set { SetValue(ContourLineTypeProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.WireframeType dependency property.
		/// </summary>
		public static readonly DependencyProperty WireframeTypeProperty = 
			DependencyProperty.Register(global::tastd.anfys(91002), typeof(SurfaceWireframeType3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(SurfaceWireframeType3D.Wireframe, new PropertyChangedCallback(OnWireframeTypeChanged)));
		/// <summary>
		/// Gets or sets wireframe type. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets wireframe type. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(SurfaceWireframeType3D.Wireframe)]
		public SurfaceWireframeType3D WireframeType
		{
			get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
			set { SetValue(WireframeTypeProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.SmoothShading dependency property.
		/// </summary>
		public static readonly DependencyProperty SmoothShadingProperty = 
			DependencyProperty.Register(global::tastd.anfys(90984), typeof(bool), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(true, new PropertyChangedCallback(OnSmoothShadingChanged)));
		/// <summary>
		/// Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool SmoothShading 
		{
			get { return (bool)GetValue(SmoothShadingProperty); }
			set { SetValue(SmoothShadingProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.DrawWireframeThrough dependency property.
		/// </summary>
		public static readonly DependencyProperty DrawWireframeThroughProperty = 
			DependencyProperty.Register(global::tastd.anfys(90270), typeof(bool), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(false, new PropertyChangedCallback(OnDrawWireframeThroughChanged)));
		/// <summary>
		/// Gets or sets if draws wireframe through the filled surface. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool DrawWireframeThrough
		{
			get { return (bool)GetValue(DrawWireframeThroughProperty); }
			set { SetValue(DrawWireframeThroughProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.Fill dependency property.
		/// </summary>
		public static readonly DependencyProperty FillProperty = 
			DependencyProperty.Register(global::tastd.anfys(90251), typeof(SurfaceFillStyle), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(SurfaceFillStyle.PalettedByY, new PropertyChangedCallback(OnFillChanged)));
		/// <summary>
		/// Gets or sets surface fill. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets surface fill. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(SurfaceFillStyle), "PalettedByY")]
		public SurfaceFillStyle Fill 
		{
			get { return (SurfaceFillStyle)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		/// <summary>
		/// Identifies the SurfaceMeshSeries3D.BitmapFill dependency property.
		/// </summary>
		public static readonly DependencyProperty BitmapFillProperty = 
			DependencyProperty.Register(global::tastd.anfys(90288), typeof(BitmapFill3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnBitmapFillChanged)));
		/// <summary>
		/// Gets or sets surface Bitmap fill style fill. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
		public BitmapFill3D BitmapFill
		{
			get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
			set { SetValue(BitmapFillProperty, value); }
		}


		/// <summary>
		/// These cached copies start at the same values as the ContourLineType (FastColorZones) and
		/// SmoothShading (true) property defaults. That keeps isContourLinesOn and
		/// needDataAdjustOnAxisChange consistent with the properties before any change callback has
		/// fired.
		/// </summary>
		internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
		internal bool m_bSmoothShading = true;

		#region --- Constructors ---

		/// <summary>
		/// Parameterless form with no owning view and all three axes bound to Primary.
		/// CreateInstanceCore uses it when WPF clones this Freezable.
		/// </summary>
		public SurfaceMeshSeries3D()
			:base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
			// Both constructors finish with Init, so the title text and the BitmapFill property
			// are set up the same way whichever one is used.
			Init();
		}

		public SurfaceMeshSeries3D(ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			:base(owner, xAxis, yAxis, zAxis)
		{
			Init();
		}

		#endregion

		/// <summary>
		/// Adds nothing to the base disposal; it only passes disposing through.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void Init()
		{
			// The title text field is set first because the SetCurrentValue call below copies this
			// same field into the title's TextProperty.
			m_title.m_strTitleText = global::tastd.anfys(90917);
			// Pushes the inherited m_bitmapFill into the BitmapFill property. If that field is
			// non-null, OnBitmapFillChanged sees the same reference and returns early, so no
			// redraw is requested during construction.
			SetCurrentValue(BitmapFillProperty, m_bitmapFill);
			m_title.SetCurrentValue(Titles.TitleBase.TextProperty, this.m_title.m_strTitleText);
		}

		/// <summary>
		/// Stores the new fill and, when it is non-null, hands this series to it as owner of its
		/// sub-nodes. A null fill is stored without any owner call.
		/// </summary>
		private void SetBitmapFill(BitmapFill3D fill)
		{
			m_bitmapFill = fill;
			if (m_bitmapFill != null)
			{
				m_bitmapFill.SetSubNodeOwners(this);
			}
		}


		/// <summary>
		/// True whenever smooth shading is on, as cached in m_bSmoothShading.
		/// </summary>
		internal override bool needDataAdjustOnAxisChange()
		{
			return this.m_bSmoothShading;
		}
		/// <summary>
		/// True for the four wireframe line styles: plain, paletted by Y, source-point coloured and
		/// paletted by value. The Dots styles are reported separately by surfaceHasWireframeDots.
		/// </summary>
		internal override bool surfaceHasWireframe()
		{
			return (m_wireframeType == SurfaceWireframeType3D.Wireframe || 
				m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
				m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
				m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue);
		}
		/// <summary>
		/// True when either the wireframe lines or the dots take their colours from the source
		/// points.
		/// </summary>
		internal override bool surepeHasWireframeDotSourcePointColored()
		{
			return (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || 
				m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored);
		}
		internal override bool surfaceHasWireframeDots()
		{
			return (m_wireframeType == SurfaceWireframeType3D.Dots ||
				m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
				m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored ||
				m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue);
		}
		/// <summary>
		/// True only for the two fast zone types. The line-based contour types are reported by
		/// isContourLinesOnNonFast, so any value falls into at most one of the two groups.
		/// </summary>
		internal override bool isContourLinesOn()
		{
			return (m_contourLineType == ContourLineType3D.FastColorZones ||
				m_contourLineType == ContourLineType3D.FastPalettedZones);
		}
		internal override bool isContourLinesOnNonFast()
		{
			return (m_contourLineType == ContourLineType3D.ColorLineByY ||
				m_contourLineType == ContourLineType3D.PalettedLineByY ||
				m_contourLineType == ContourLineType3D.ColorLineByValue ||
				m_contourLineType == ContourLineType3D.PalettedLineByValue);
		}
		/// <summary>
		/// A subset of the non-fast types: the colour and paletted lines that follow Y rather than
		/// value.
		/// </summary>
		internal override bool isContourLinesNonFastColoredByY()
		{
			return (m_contourLineType == ContourLineType3D.ColorLineByY ||
				m_contourLineType == ContourLineType3D.PalettedLineByY);
		}
		/// <summary>
		/// True for every contour type that draws from a palette. Despite the method name, this
		/// includes the fast type FastPalettedZones.
		/// </summary>
		internal override bool usesPaletteForContourLinesNonFast()
		{
			return (m_contourLineType == ContourLineType3D.FastPalettedZones ||
				m_contourLineType == ContourLineType3D.PalettedLineByY ||
				m_contourLineType == ContourLineType3D.PalettedLineByValue);
		}

		/// <summary>
		/// Scrolls the grid along x. Column j takes the contents of column j+1 for every z, column
		/// 0 is dropped, and the new points are written into the last column. Example: with four
		/// columns c0..c3, the result is c1, c2, c3, new. Returns false and changes nothing when no
		/// data is assigned.
		/// </summary>
		public bool InsertColumnBack(SurfacePoint[] columnPoints)
		{
			if (m_data == null)
			{
				return false;
			}
			int iSaveSize = this.m_iSizeX;
			int iSizeZ = this.m_iSizeZ;
			// Extra points beyond the grid's z size are ignored. If fewer points are given, the
			// remaining z entries of the last column keep the values left there by the shift.
			int iSaveZ = columnPoints.Length;
			if (iSizeZ < iSaveZ)
			{
				iSaveZ = iSizeZ;
			}
			for (int j = 0; j < iSaveSize - 1; j++)
			{
				for (int i = 0; i < iSizeZ; i++)
				{
					this.m_data[j, i] = this.m_data[j + 1, i];
				}
			}
			for (int i = 0; i < iSaveZ; i++)
			{
				this.m_data[iSaveSize - 1, i] = columnPoints[i];
			}
			// Writes the array back through the Data property, then clears m_bMinMaxCalculated and
			// sets m_bIsDrawDataDirty. This makes the value range and the drawing data be rebuilt
			// on the next use.
			base.SetCurrentValue(SurfaceMeshSeries3D.DataProperty, this.m_data);
			this.m_bMinMaxCalculated = false;
			this.m_bIsDrawDataDirty = true;
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				this.m_chart._MessageCountDeploymentKeyUpdate();
			}
			return true;
		}

		/// <summary>
		/// The same scroll as InsertColumnBack, but along the second index (z). Each row j takes
		/// row j+1 for every x, the first row is dropped, and the new points fill the last row,
		/// clamped to the x size.
		/// </summary>
		public bool InsertRowBack(SurfacePoint[] rowPoints)
		{
			if (m_data == null)
			{
				return false;
			}
			int iSizeX = this.m_iSizeX;
			int iSizeZ = this.m_iSizeZ;
			int iSaveX = rowPoints.Length;
			if (iSizeX < iSaveX)
			{
				iSaveX = iSizeX;
			}
			if (this.m_data != null)
			{
				for (int j = 0; j < iSizeZ - 1; j++)
				{
					for (int i = 0; i < iSizeX; i++)
					{
						this.m_data[i, j] = this.m_data[i, j + 1];
					}
				}
				for (int i = 0; i < iSaveX; i++)
				{
					this.m_data[i, iSizeZ - 1] = rowPoints[i];
				}
				base.SetCurrentValue(SurfaceMeshSeries3D.DataProperty, this.m_data);
			}
			this.m_bMinMaxCalculated = false;
			this.m_bIsDrawDataDirty = true;
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				this.m_chart._MessageCountDeploymentKeyUpdate();
			}
			return true;
		}

		/// <summary>
		/// Returns an empty string when there is no title object, otherwise the raw title text
		/// field.
		/// </summary>
		internal override string GetDescriptionText()
		{
			if (m_title == null)
				return "";
			return m_title.m_strTitleText;
		}

		/// <summary>
		/// Reads the four corners of grid cell (iX, iZ) from m_data, using iX, iX+1, iZ and iZ+1.
		/// The caller must keep iX below the x size minus one and iZ below the z size minus one,
		/// otherwise the array access throws.
		/// </summary>
		internal override void findSurfacePointCoordinates(int iX, int iZ, 
			out double sV00X, out double sV00Y, out double sV00Z,
			out double sV10X, out double sV10Y, out double sV10Z,
			out double sV01X, out double sV01Y, out double sV01Z ,
			out double sV11X, out double sV11Y, out double sV11Z,
			out double sV00Val, out double sV10Val, out double sV01Val, out double sV11Val)
		{
			SurfacePoint point00 = this.m_data[iX, iZ];
			SurfacePoint point10 = this.m_data[iX, iZ + 1];
			SurfacePoint point11 = this.m_data[iX + 1, iZ + 1];
			SurfacePoint point01 = this.m_data[iX + 1, iZ];
			sV00Val = point00.Value;
			sV10Val = point10.Value;
			sV01Val = point11.Value;
			sV11Val = point01.Value;

			sV00X = point00.X;
			sV00Y = point00.Y;
			sV00Z = point00.Z;
			sV10X = point10.X;
			sV10Y = point10.Y;
			sV10Z = point10.Z;
			sV01X = point01.X;
			sV01Y = point01.Y;
			sV01Z = point01.Z;
			sV11X = point11.X;
			sV11Y = point11.Y;
			sV11Z = point11.Z;
		}

		/// <summary>
		/// Always returns an empty string, so debugger views and string conversions show nothing
		/// for this series.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Required by Freezable: WPF calls it when cloning, and it must return a new instance of
		/// this exact type.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new SurfaceMeshSeries3D();
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnLightedSurfaceChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			// Every side other than Top maps to false. The early return means switching between
			// two non-Top sides requests no redraw.
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			bool bTop = (LightedSurfaceSide)e.NewValue == LightedSurfaceSide.Top;
			if (s.m_bSurfaceLightedFromTop == bTop)
			{
				return;
			}
			s.m_bSurfaceLightedFromTop = bTop;
			s.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnContourLineWidthChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			double newVal = (double)e.NewValue;
			// Exact double comparison with the cached width; a value identical to the cached one
			// skips the redraw.
			if (s.m_dContourLineWidth == newVal)
			{
				return;
			}
			s.m_dContourLineWidth = newVal;
			s.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnContourLineTypeChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			ContourLineType3D newVal = (ContourLineType3D)e.NewValue;
			if (s.m_contourLineType == newVal)
			{
				return;
			}
			s.m_contourLineType = newVal;
			// Contour type and wireframe type changes both pass 64 to InvalidateChart, while the
			// lighting and width changes pass 32.
			s.InvalidateChart(64u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnWireframeTypeChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			SurfaceWireframeType3D newVal = (SurfaceWireframeType3D)e.NewValue;
			if (s.m_wireframeType == newVal)
			{
				return;
			}
			s.m_wireframeType = newVal;
			s.InvalidateChart(64u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnSmoothShadingChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			bool newVal = (bool)e.NewValue;
			if (s.m_bSmoothShading == newVal)
			{
				return;
			}
			s.m_bSmoothShading = newVal;
			// Passes 96, the bitwise union of the 32 and 64 values used by the other callbacks,
			// because smooth shading also decides needDataAdjustOnAxisChange.
			s.InvalidateChart(96u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnDrawWireframeThroughChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			bool newVal = (bool)e.NewValue;
			if (s.m_bSmoothShading == newVal)
			{
				return;
			}
			s.m_bSmoothShading = newVal;
			s.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnFillChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			SurfaceFillStyle newVal = (SurfaceFillStyle)e.NewValue;
			if (s.m_fillStyle == newVal)
			{
				return;
			}
			s.m_fillStyle = newVal;
			// Fill and BitmapFill changes both pass 0 to InvalidateChart.
			s.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Dependency property callback.
		/// </summary>
		internal static void OnBitmapFillChanged(DependencyObject dpOwner, DependencyPropertyChangedEventArgs e)
		{
			SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)dpOwner;
			BitmapFill3D newVal = (BitmapFill3D)e.NewValue;
			// Compares by reference, so assigning an equal but distinct BitmapFill3D object still
			// replaces the fill, re-owns it and redraws.
			if (ReferenceEquals(s.m_bitmapFill, newVal))
			{
				return;
			}
			s.SetBitmapFill(newVal);
			s.InvalidateChart(0u, null);
		}


	}


	
}

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	/// <summary>
	/// Typed ChildObjectCollection that holds SurfaceMeshSeries3D items. Like the grid collection,
	/// it only supplies a parameterless constructor.
	/// </summary>
	public class SurfaceMeshSeries3DCollection:ChildObjectCollection<SurfaceMeshSeries3D>
	{
		public SurfaceMeshSeries3DCollection() 
		{
		}
	}

}
