// IntensityGridSeries. Names: ChildPropertyChanged = ExecPropertyChanged, AxisX m_activeAxisRange = navbu (an Lcal:
// Minimum/Maximum/LogMinimum/LogMaximum/DrawRectangle = oqoio/oqoip/oqoiq/oqoir/oqoit), m_activePageSettings.XFactor = m_activeFormatInfo.wpasf, ValueToCoordNonDPId
// = AxisX.ValueToCoordConversion (same 8 arguments), m_iVisibleRangeIndex0 = navbn, CoordToValueNonDPI = AxisX.CoordToValuePx / AxisY.CoordToValue,
// GetSweepPageIndexFromCoordinate = GetAreaIndexOfCoordF, IsClipAreaOverlapping / GetAxisRange = IsPointInClipArea / TryGetScaleBreakPartInfo,
// m_aHasPointsChangedSinceLastDrawdataUpdate = naucn, GetEngine() = m_Chart.m_rd.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.SeriesXY {
	[Serializable()]
	[Description( "Intensity grid series." )]
	public class IntensityGridSeries : IntensitySeriesBase, IDataCursor<PointDouble2D> {
		public IntensityGridSeries() : base() {
			Construct();
		}

		public IntensityGridSeries( ViewXY owner, AxisX axisX, AxisY axisY ) : base( owner ) {
			m_axisY = axisY;
			m_axisX = axisX;
			UpdateAxisIndexes( owner );
			Construct();
		}

		protected override void Construct() {
			base.Construct();
			m_title.m_strTitleText = "Intensity grid";
		}

		[NonSerialized]
		internal bool m_bRecalcXYOnBuildDrawData = false;

		[NonSerialized]
		internal DrawData m_ddPixelMap0;
		[NonSerialized]
		internal DrawData m_ddPixelMap1;
		[NonSerialized]
		internal DrawDataGdi m_ddGDIPixelMap0;
		[NonSerialized]
		internal DrawDataGdi m_ddGDIPixelMap1;
		[NonSerialized]
		internal float m_fPixelMapMinValue;
		[NonSerialized]
		internal float m_fPixelMapMaxValue;
		[NonSerialized]
		byte[] m_aBitmapBytes = null;

		// Mouse detect coordinates (calculated in RebuildDrawData):
		[NonSerialized]
		internal List<RectangleRD> m_rectBoundsCoords0 = new List<RectangleRD>();
		[NonSerialized]
		internal RectangleRD m_rectBoundsCoords1;


		internal double m_dXMax = 100, m_dYMax = 100;
		internal double m_dXMin = 0, m_dYMin = 0;

		// Rendering as bitmap.
		internal bool m_bPixelRendering = false;


		[OnDeserialized]
		protected void OnDeserialized( StreamingContext context ) {
			m_rectBoundsCoords0 = new List<RectangleRD>();
		}


		/// <summary>
		/// Reversed bounds are swapped, so min is never greater than max afterwards. Example:
		/// SetRangesXY(10, 0, 5, -5) stores X 0..10 and Y -5..5.
		/// </summary>
		public void SetRangesXY( double minX, double maxX, double minY, double maxY ) {
			if( minX > maxX ) {
				double dTempValue = maxX; maxX = minX; minX = dTempValue;
			}
			m_dXMin = minX;
			m_dXMax = maxX;

			if( minY > maxY ) {
				double dTempValue = maxY; maxY = minY; minY = dTempValue;
			}
			m_dYMin = minY;
			m_dYMax = maxY;

			// SetCurrentValue keeps any bindings on the range properties. The change callbacks see
			// values equal to the fields already set and return early, so recalculation and
			// notification happen once below.
			SetCurrentValue( RangeMinXProperty, m_dXMin );
			SetCurrentValue( RangeMaxXProperty, m_dXMax );

			SetCurrentValue( RangeMinYProperty, m_dYMin );
			SetCurrentValue( RangeMaxYProperty, m_dYMax );

			// In pixel mode cell positions come from the texture rectangle, so per-point X and Y
			// are not rewritten.
			if( m_bPixelRendering == false ) 
				RecalcXYValues();

			ExecPropertyChanged( this, this, PropLevels.ChartElementData, "" );
		}
		/// <summary>
		/// The X and Y bounds come from the set ranges, not from the points. minValue and maxValue
		/// stay 0 and the method returns false when m_data is null; only m_data is scanned, never
		/// the fast lists.
		/// </summary>
		public override bool GetMinimumsAndMaximums( out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue ) {
			minX = m_dXMin;
			maxX = m_dXMax;
			minY = m_dYMin;
			maxY = m_dYMax;
			minValue = maxValue = 0;

			if( m_data == null ) {
				return false;
			}

			int iGridSizeX = m_data.GetLength( 0 );
			int iGridSizeY = m_data.GetLength( 1 );

			// The extremes start inverted so the first point sets both of them.
			minValue = double.MaxValue;
			maxValue = double.MinValue;

			for( int i = 0; i < iGridSizeX; i++ ) {
				for( int j = 0; j < iGridSizeY; j++ ) {
					var point = m_data[i, j];
					if( point.Value > maxValue )
						maxValue = point.Value;
					if( point.Value < minValue )
						minValue = point.Value;
				}
			}

			return true;
		}

		// Define public properties to aid component users to build meaningful Bindings and Styles.
		public static readonly DependencyProperty RangeMaxXProperty = DependencyProperty.Register( "RangeMaxX", typeof( double ), typeof( IntensityGridSeries ),
			new PropertyMetadata( 100.0d, new PropertyChangedCallback( RangeMaxXChanged ) ) );
		[Description( "Gets or sets maximum X range value. This is a dependency property." )]
		public double RangeMaxX {
			get { return (double)GetValue( RangeMaxXProperty ); }
			set { SetValue( RangeMaxXProperty, value ); }
		}

		public static readonly DependencyProperty RangeMinXProperty = DependencyProperty.Register( "RangeMinX", typeof( double ), typeof( IntensityGridSeries ),
			new PropertyMetadata( 0.0d, new PropertyChangedCallback( RangeMinXChanged ) ) );
		[Description( "Gets or sets minimum X range value. This is a dependency property." )]
		public double RangeMinX {
			get { return (double)GetValue( RangeMinXProperty ); }
			set { SetValue( RangeMinXProperty, value ); }
		}

		public static readonly DependencyProperty RangeMaxYProperty = DependencyProperty.Register( "RangeMaxY", typeof( double ), typeof( IntensityGridSeries ),
			new PropertyMetadata( 100.0d, new PropertyChangedCallback( RangeMaxYChanged ) ) );
		[Description( "Gets or sets maximum Y range value. This is a dependency property." )]
		public double RangeMaxY {
			get { return (double)GetValue( RangeMaxYProperty ); }
			set { SetValue( RangeMaxYProperty, value ); }
		}

		public static readonly DependencyProperty RangeMinYProperty = DependencyProperty.Register( "RangeMinY", typeof( double ), typeof( IntensityGridSeries ),
			new PropertyMetadata( 0.0d, new PropertyChangedCallback( RangeMinYChanged ) ) );
		[Description( "Gets or sets minimum Y range value. This is a dependency property." )]
		public double RangeMinY {
			get { return (double)GetValue( RangeMinYProperty ); }
			set { SetValue( RangeMinYProperty, value ); }
		}

		public static readonly DependencyProperty PixelRenderingProperty = DependencyProperty.Register( "PixelRendering", typeof( bool ), typeof( IntensityGridSeries ),
			new PropertyMetadata( false, new PropertyChangedCallback( PixelRenderingChanged ) ) );
		[Description( "Gets or sets if render as non-interpolated bitmap, data point in the middle of each cell. This is a dependency property." )]
		public bool PixelRendering {
			get { return (bool)GetValue( PixelRenderingProperty ); }
			set { SetValue( PixelRenderingProperty, value ); }
		}


		internal override void FreeDrawData( bool engineChanged = false ) {
			if( engineChanged ) {
				DrawData.DisposeAndNull( ref m_ddPixelMap0 );
				DrawData.DisposeAndNull( ref m_ddPixelMap1 );
				if( m_ddGDIPixelMap0 != null ) {
					m_ddGDIPixelMap0.Dispose();
				}
				// The first GDI pixel map is checked and disposed twice; neither GDI field is set
				// to null afterwards.
				if( m_ddGDIPixelMap0 != null ) {
					m_ddGDIPixelMap0.Dispose();
				}
				if( m_ddGDIPixelMap1 != null ) {
					m_ddGDIPixelMap1.Dispose();
				}
				// -1 marks that no texture exists, so the next pixel rebuild creates one.
				m_iLastTexture = -1;
			}
			base.FreeDrawData( engineChanged );
		}

		/// <summary>
		/// Pixel mode builds a texture rectangle; interpolated mode drops that page's pixel draw
		/// data and lets the base class build the interpolated mesh. Both modes then store the
		/// mouse detection rectangle.
		/// </summary>
		internal override void RebuildDrawData( double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight ) { // Calculating drawdata.

			if( m_bPixelRendering ) 
				RebuildPixelsDrawData( xAxisMin, xAxisMax, sweepPageIndex, graphSegmentTop, graphSegmentHeight );
			else {
				m_iLastTexture = -1;
				if( sweepPageIndex == 0 )
					DrawData.DisposeAndNull( ref m_ddPixelMap0 );
				else
					DrawData.DisposeAndNull( ref m_ddPixelMap1 );

				// XY positions are recomputed once, after a switch of rendering mode, because
				// positions are not kept up to date while in pixel mode.
				if( m_bRecalcXYOnBuildDrawData )
					RecalcXYValues(); 

				base.RebuildDrawData( xAxisMin, xAxisMax, sweepPageIndex, graphSegmentTop, graphSegmentHeight );
			}

			StoreMouseDetectBoundsRect( graphSegmentTop, graphSegmentHeight, xAxisMin, xAxisMax, sweepPageIndex );
			m_bRecalcXYOnBuildDrawData = false;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				DrawData.DisposeAndNull( ref m_ddPixelMap0 );
				DrawData.DisposeAndNull( ref m_ddPixelMap1 );
			}
			// The fields are cleared even when not disposing, so a finalizer path drops the
			// references without disposing.
			m_ddPixelMap0 = null;
			m_ddPixelMap1 = null;
			m_iLastTexture = -1;

			base.Dispose( disposing );
		}

		internal unsafe void RebuildPixelsDrawData( double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight ) { // Calculating drawdata.

			// Nothing is drawn when there is no data source at all or when any source present is
			// empty.
			if( ( ( m_data == null && m_aFastValuesData == null && m_aFastColorsData == null ) || ( m_data != null && m_data.Length == 0 ) ||
				( m_aFastValuesData != null && m_aFastValuesData.Count == 0 ) || ( m_aFastColorsData != null && m_aFastColorsData.Length == 0 ) ) )
				return;

			if( m_Chart == null || m_Chart.m_rd == null || m_Chart.m_viewXY == null )
				return;

			int iLastTextureUnit = m_iLastTexture;
			int iTextureUnit = iLastTextureUnit;
			// The texture is rebuilt only when pixel data is marked stale or no texture exists
			// yet; otherwise the last texture unit is reused and only the rectangle is recomputed.
			if( m_bPixelDDNeedUpdate || iLastTextureUnit < 0 ) { // To avoid recalculation.
				m_bPixelDDNeedUpdate = false;
				int iGridSizeX = 0;
				int iGridSizeY = 0;
				// Pixel rendering reads the grid size only from m_aFastValuesData; if that list is
				// missing or empty nothing is drawn.
				if( m_aFastValuesData != null && m_aFastValuesData.Count > 0 ) {
					if( m_fastDataOrder == IntensityGridValuesDataOrder.RowsColumns ) {
						iGridSizeY = m_aFastValuesData.Count;
						if( iGridSizeY > 0 )
							iGridSizeX = m_aFastValuesData[ 0 ].Count;
					} else {
						iGridSizeX = m_aFastValuesData.Count;
						if( iGridSizeX > 0 )
							iGridSizeY = m_aFastValuesData[ 0 ].Count;
					}
				} else
					return;
				int iPaletteStepCount = m_palette.m_listSortedScaledPaletteSteps.Count;

				int[] aPaletteColors = new int[ iPaletteStepCount ];
				for( int i = 0; i < iPaletteStepCount; i++ ) {
					aPaletteColors[ i ] = m_palette.m_listSortedScaledPaletteSteps[ i ].m_colorRD.ToArgb();
				}

				// Four bytes per cell: every texel holds one 32-bit ARGB colour or palette index.
				int iRGBAChannelsTextureSize = 4 * iGridSizeY * iGridSizeX;
				// The byte buffer is reused while the grid size stays the same, to avoid
				// allocating on every rebuild.
				if( m_aBitmapBytes == null || m_aBitmapBytes.Length != iRGBAChannelsTextureSize ) {
					m_aBitmapBytes = new byte[ iRGBAChannelsTextureSize ];
				}
				// The previous orientation is kept when no branch below sets it, for example the
				// Toned fill, so texture size and draw data stay consistent with the last upload.
				bool bTransponedBitmapData = m_bLastTransponedBitmapData;
				if( m_fillStyle == IntensityFillStyle.FromSurfacePoints ) {
					if( m_aFastColorsData != null ) {
						if( m_fastDataOrder == IntensityGridValuesDataOrder.ColumnsRows ) {
							for( int j = 0; j < iGridSizeX; j++ ) {
								fixed( byte* dstPointer = &m_aBitmapBytes[ 0 ] ) {
									// In ColumnsRows order each colour list is one column and is
									// copied as a contiguous block of iGridSizeY ints, so the
									// bitmap is laid out transposed (rows of the texture are
									// columns of the grid). Marshal.Copy counts ints here, while
									// the pointer offset counts bytes, hence the 4 *.
									Marshal.Copy( m_aFastColorsData[ j ], 0, (IntPtr)( dstPointer + ( 4 * ( iGridSizeY * j ) ) ), iGridSizeY );
								}
							}
							// A transposed bitmap swaps width and height in every texture call
							// below and is passed on to the rectangle draw data so it can be
							// mapped back.
							bTransponedBitmapData = true;
						} else {
							for( int j = 0; j < iGridSizeY; j++ ) {
								fixed( byte* dstPointer = &m_aBitmapBytes[ 0 ] ) {
									Marshal.Copy( m_aFastColorsData[ j ], 0, (IntPtr)( dstPointer + ( 4 * ( iGridSizeX * j ) ) ), iGridSizeX );
								}
							}
							bTransponedBitmapData = false;
						}
					} else {
						for( int x = 0; x < iGridSizeX; x++ ) {
							fixed( byte* dstPointer = &m_aBitmapBytes[ 0 ] ) {
								int idx;
								for( int y = 0; y < iGridSizeY; y++ ) {
									idx = 4 * ( y * iGridSizeX + x );
									if( m_fastDataOrder == IntensityGridValuesDataOrder.ColumnsRows ) {
										*(int*)( dstPointer + idx ) = m_aFastValuesData[ x ][ y ].Color.ToArgb();
									} else {
										*(int*)( dstPointer + idx ) = m_aFastValuesData[ y ][ x ].Color.ToArgb();
									}
								}
							}
						}
						bTransponedBitmapData = false;
					}
				} else if( m_fillStyle == IntensityFillStyle.Paletted && m_palette.m_listSortedScaledPaletteSteps.Count > 0 ) {
					// Each palette step stores its upper bound in m_dMaxValue, so the first and
					// last steps give the value span that the texture encodes.
					m_fPixelMapMinValue = (float)m_palette.m_listSortedScaledPaletteSteps[ 0 ].m_dMaxValue;
					m_fPixelMapMaxValue = (float)m_palette.m_listSortedScaledPaletteSteps[ m_palette.m_listSortedScaledPaletteSteps.Count - 1 ].m_dMaxValue;
					// fPalCount is 2^24 - 1 = 16777215, so a scaled value fits the low three bytes
					// of each 32-bit texel; the value is written into the texel as an int, not as
					// a palette colour.
					float fPalCount = 256.0f * 256.0f * 256.0f - 1f;

					ComputePalettePixelColors( m_aBitmapBytes, m_fPixelMapMinValue, m_fPixelMapMaxValue, fPalCount, iGridSizeX, iGridSizeY );
					bTransponedBitmapData = false;

				} else if( m_fillStyle == IntensityFillStyle.Toned ) {
					fixed( byte* pBitmapPtr = &m_aBitmapBytes[ 0 ] ) {
						int iArgbColor = m_toneColor.ToArgb();
						for( int i = 0; i < iRGBAChannelsTextureSize; i += 4 ) {
							*(int*)( pBitmapPtr + i ) = iArgbColor;
						}
					}
				}

				if( sweepPageIndex == 0 ) {
					if( bTransponedBitmapData == true ) {
						m_Chart.m_rd.UpdateIntensityGridPixelTexture( m_ddPixelMap0, out iTextureUnit, iGridSizeY, iGridSizeX );
					} else {
						m_Chart.m_rd.UpdateIntensityGridPixelTexture( m_ddPixelMap0, out iTextureUnit, iGridSizeX, iGridSizeY );
					}
				} else {
					if( bTransponedBitmapData == true ) {
						m_Chart.m_rd.UpdateIntensityGridPixelTexture( m_ddPixelMap1, out iTextureUnit, iGridSizeY, iGridSizeX );
					} else {
						m_Chart.m_rd.UpdateIntensityGridPixelTexture( m_ddPixelMap1, out iTextureUnit, iGridSizeX, iGridSizeY );
					}
				}

				// A non-negative unit means the existing texture was updated in place and only its
				// bytes are replaced; otherwise a new texture is created.
				if( 0 <= iTextureUnit ) {
					if( bTransponedBitmapData == true ) {
						m_Chart.m_rd.SetTextureBytes( iTextureUnit, m_aBitmapBytes, iGridSizeY, iGridSizeX );
					} else {
						m_Chart.m_rd.SetTextureBytes( iTextureUnit, m_aBitmapBytes, iGridSizeX, iGridSizeY );
					}
					iLastTextureUnit = iTextureUnit;
				} else if( bTransponedBitmapData == true ) {
					iLastTextureUnit = m_Chart.m_rd.CreateTexture( m_aBitmapBytes, iGridSizeY, iGridSizeX );
				} else {
					iLastTextureUnit = m_Chart.m_rd.CreateTexture( m_aBitmapBytes, iGridSizeX, iGridSizeY );
				}
				m_iLastTexture = iLastTextureUnit;
				m_bLastTransponedBitmapData = bTransponedBitmapData;
			}
			if( m_axisX != null && m_axisY != null && m_axisX.m_activeFormatInfo != null && m_axisX.navbu != null ) {

				// Rectangle round so that text on top or right doesn't stay behind rectangle (antialiasing).
				float left = (float)Math.Floor( m_axisX.ValueToCoordConversion( xAxisMin, m_axisX.navbu.oqoiq, m_axisX.navbu.oqoir, m_dXMin, m_axisX.m_activeFormatInfo.wpasf, m_axisX.navbu.oqoit.Width, m_axisX.navbu.oqoit.Left, m_axisX.navbu.oqoit.Right ) + 0.5 );
				float right = (float)Math.Floor( m_axisX.ValueToCoordConversion( xAxisMin, m_axisX.navbu.oqoiq, m_axisX.navbu.oqoir, m_dXMax, m_axisX.m_activeFormatInfo.wpasf, m_axisX.navbu.oqoit.Width, m_axisX.navbu.oqoit.Left, m_axisX.navbu.oqoit.Right ) + 0.5 );
				float top = (float)Math.Floor( m_axisY.ValueToCoordNonDPI( m_dYMin ) + 0.5f );
				float bottom = (float)Math.Floor( m_axisY.ValueToCoordNonDPI( m_dYMax ) + 0.5f );

				// The triangle edge increment is added to the far edge in the drawing direction,
				// which depends on whether each axis is reversed.
				if( m_axisX.m_bReversed == true ) {
					left += LightningChart.m_fTriangleEdgeInc;
				} else {
					right += LightningChart.m_fTriangleEdgeInc;
				}
				if( m_axisY.m_bReversed == true ) {
					bottom += LightningChart.m_fTriangleEdgeInc;
				} else {
					top += LightningChart.m_fTriangleEdgeInc;
				}

				if( sweepPageIndex == 0 ) {
					m_Chart.m_rd.MakeRectangleTextureDrawData( ref m_ddPixelMap0, iLastTextureUnit, left, right, top, bottom, m_axisX.m_bReversed, m_axisY.m_bReversed, m_bLastTransponedBitmapData );
				} else {
					m_Chart.m_rd.MakeRectangleTextureDrawData( ref m_ddPixelMap1, iLastTextureUnit, left, right, top, bottom, m_axisX.m_bReversed, m_axisY.m_bReversed, m_bLastTransponedBitmapData );
				}
			}

			// A texture was created in this call rather than updated in place; it is freed through
			// the engine here, after the draw data has used it.
			if( 0 <= iLastTextureUnit && iTextureUnit < 0 ) { // Texture was not updated but created => free it. 

				m_Chart.m_rd.DisposeTexture( iLastTextureUnit );
			}

			// The page's change flag is cleared only after draw data for that sweep page has been
			// rebuilt.
			naucn[ sweepPageIndex ] = false;
			return;
		}


		private unsafe void ComputePalettePixelColors( byte[] aBitmapBytes, float pixelMapMinValue, float pixelMapMaxValue, float rangeMax, int columns, int rows ) {

			if( m_Chart == null )
				return;

			// The scale ratio maps the palette span onto 0..rangeMax. Example: min 0, max 100,
			// rangeMax 16777215 gives about 167772 per unit, so value 50 becomes about 8388607. If
			// min equals max the divisor is zero and the float ratio becomes infinity or NaN.
			float paletteScaleRatio = rangeMax / ( pixelMapMaxValue - pixelMapMinValue );

			if( m_aFastValuesData != null ) {

				// Float rounding can put the top value a little above rangeMax, so it is clamped
				// here before being written for values at or above the maximum.
				int iMaxPaletteValue = (int)( ( pixelMapMaxValue - pixelMapMinValue ) * paletteScaleRatio );
				if( rangeMax < iMaxPaletteValue )
					iMaxPaletteValue = (int)rangeMax;

				if( m_fastDataOrder == IntensityGridValuesDataOrder.ColumnsRows ) {
					for( int x = 0; x < columns; x++ ) {
						fixed( byte* pBitmapPtr = &aBitmapBytes[ 0 ] ) {
							for( int y = 0; y < rows; y++ ) {
								float pointValue = (float)m_aFastValuesData[ x ][ y ].Value;
								// Texels are always stored row by row (y * columns + x), whatever
								// the order of the source lists, so the texture is columns wide
								// and rows high.
								int index = 4 * ( y * columns + x );
								// Values at or above the top palette step get the full range,
								// values at or below the bottom step get 0, and only those
								// strictly between are scaled.
								if( pixelMapMaxValue <= pointValue ) {
									*(int*)( pBitmapPtr + index ) = iMaxPaletteValue;
								} else if( pointValue <= pixelMapMinValue ) {
									*(int*)( pBitmapPtr + index ) = 0;
								} else {
									pointValue -= pixelMapMinValue;
									pointValue *= paletteScaleRatio;
									if( rangeMax < pointValue )
										pointValue = rangeMax;
									*(int*)( pBitmapPtr + index ) = (int)pointValue;
								}
							}
						}
					}
				} else {
					for( int y = 0; y < rows; y++ ) {
						fixed( byte* pBitmapPtr = &aBitmapBytes[ 0 ] ) {
							// This is the byte offset of the start of row y; each texel takes 4
							// bytes.
							int idy = 4 * y * columns;
							for( int x = 0; x < columns; x++ ) {
								float pointValue = (float)m_aFastValuesData[ y ][ x ].Value;
								if( pixelMapMaxValue <= pointValue ) {
									*(int*)( pBitmapPtr + idy + ( 4 * x ) ) = iMaxPaletteValue;
								} else if( pointValue <= pixelMapMinValue ) {
									*(int*)( pBitmapPtr + idy + ( 4 * x ) ) = 0;
								} else {
									pointValue -= pixelMapMinValue;
									pointValue *= paletteScaleRatio;
									if( rangeMax < pointValue )
										pointValue = rangeMax;
									*(int*)( pBitmapPtr + idy + ( 4 * x ) ) = (int)pointValue;
								}
							}
						}
					} // Rows.
				}
			} else {
				// Here the 2D point array m_data is read, indexed [column, row]; values are
				// clamped to the palette span first, so the result is always within 0..rangeMax.
				for( int i = 0; i < columns; i++ ) {
					fixed( byte* pBitmapPtr = &aBitmapBytes[ 0 ] ) {
						for( int j = 0; j < rows; j++ ) {
							var point = m_data[ i, j ];
							float pointValue = (float)point.Value;
							int index = 4 * ( j * columns + i );
							if( pointValue > pixelMapMaxValue )
								pointValue = pixelMapMaxValue;
							else if( pointValue < pixelMapMinValue )
								pointValue = pixelMapMinValue;
							float scaledValue = ( pointValue - pixelMapMinValue ) * paletteScaleRatio;
							if( scaledValue > rangeMax )
								scaledValue = rangeMax;
							*(int*)( pBitmapPtr + index ) = (int)scaledValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Points are spread evenly across the range, with the first and last columns on the edges.
		/// Example: X 0..100 with 5 columns gives 0, 25, 50, 75, 100. A single column or row sits
		/// at the minimum so the divisor is never zero. The outer list is treated as X here
		/// whatever the data order.
		/// </summary>
		internal void RecalcXYValues() {

			int iGridSizeX = 0;
			int iGridSizeY = 0;

			if( m_aFastValuesData != null && m_aFastValuesData.Count > 0 ) {

				iGridSizeX = m_aFastValuesData.Count;
				iGridSizeY = m_aFastValuesData[ 0 ].Count;

				for( int j = 0; j < iGridSizeY; j++ ) {
					for( int i = 0; i < iGridSizeX; i++ ) {
						// The WinForms IntensityPoint is a struct: each cell is read, updated and stored back.
						IntensityPoint cell = m_aFastValuesData[ i ][ j ];
						if( iGridSizeX > 1 ) {
							cell.X = m_dXMin + i * ( m_dXMax - m_dXMin ) / ( iGridSizeX - 1 );
						} else {
							cell.X = m_dXMin;
						}
						if( iGridSizeY > 1 ) {
							cell.Y = m_dYMin + j * ( m_dYMax - m_dYMin ) / ( iGridSizeY - 1 );
						} else {
							cell.Y = m_dYMin;
						}
						m_aFastValuesData[ i ][ j ] = cell;
					}
				}
			}
		}

		/// <summary>
		/// The rectangle is normalised so left is less than right and top less than bottom,
		/// whatever the axis directions.
		/// </summary>
		void StoreMouseDetectBoundsRect( float graphSegmentTop, float graphSegmentHeight, double xAxisMin, double xAxisMax, int sweepPageIndex ) { // Storing mouse detect coordinates.

			if( m_Chart == null || m_Chart.m_viewXY == null || m_axisX == null || m_axisY == null )
				return;

			var screenMin = m_Chart.m_viewXY.LocationToValueCoord( m_dXMin, m_dYMin, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY );
			var screenMax = m_Chart.m_viewXY.LocationToValueCoord( m_dXMax, m_dYMax, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY );

			float left = screenMin.X;
			if( screenMax.X < left )
				left = screenMax.X;
			float right = screenMin.X;
			if( screenMax.X > right )
				right = screenMax.X;
			float top = screenMin.Y;
			if( screenMax.Y < top )
				top = screenMax.Y;
			float bottom = screenMin.Y;
			if( screenMax.Y > bottom )
				bottom = screenMax.Y;

			RectangleRD rectBoundsCoords = new RectangleRD( left, top, right - left, bottom - top );

			if( sweepPageIndex == 0 ) {
				if( m_rectBoundsCoords0 == null )
					return;
				var list = m_rectBoundsCoords0;
				// Page 0 keeps one rectangle per visible range index and appends while the list is
				// still shorter than that index; page 1 keeps a single rectangle.
				if( list.Count < m_axisX.navbn + 1 ) {
					list.Add( rectBoundsCoords );
				} else {
					list[ m_axisX.navbn ] = rectBoundsCoords;
				}
			} else {
				m_rectBoundsCoords1 = rectBoundsCoords;
			}
		}

		/// <summary>
		/// Cursor column and row must already be set by GetNearestDataPoint; a negative index means
		/// nothing is cursored.
		/// </summary>
		private void UpdateCursoredValue() {

			if( m_iCursoredCol < 0 || m_iCursoredRow < 0 )
				return;

			if( m_bPixelRendering ) {
				int col = m_iCursoredCol;
				int row = m_iCursoredRow;
				// In RowsColumns order the outer list is the row, so column and row are swapped
				// before indexing.
				if( m_fastDataOrder == IntensityGridValuesDataOrder.RowsColumns ) {
					col = m_iCursoredRow;
					row = m_iCursoredCol;
				}
				if( m_aFastValuesData != null ) {
					if( m_fillStyle == IntensityFillStyle.FromSurfacePoints ) {
						if( m_aFastColorsData != null )
							m_colorCursored = ColorRD.FromArgb(m_aFastColorsData[col][row]);
					} else {
						m_dCursoredValue = m_aFastValuesData[col][row].Value;
						m_colorCursored = ChartExtensions.ColorToRD(m_aFastValuesData[col][row].Color);
					}
				} else if( m_data != null ) {
					m_dCursoredValue = m_data[col, row].Value;
					m_colorCursored = ChartExtensions.ColorToRD(m_data[col, row].Color);
				} else if( m_aFastColorsData != null )
					m_colorCursored = ColorRD.FromArgb(m_aFastColorsData[col][row]);
				return;
			} // Pixel rendering ends.

			// In interpolated mode the cell is split into triangles and the value and colour are
			// blended with barycentric weights from the cursor offset within the cell.
			int iv0x = m_iCursoredCol;     // Vertex for which we want to calculate the color. X
			int iv0y = m_iCursoredRow + 1; // Vertex for which we want to calculate the color. Y
			int iv1x = m_iCursoredCol + 1; // Vertex 1 for triangle.
			int iv1y = m_iCursoredRow;     // Vertex 1 for triangle.
			float lengthx = m_fCursoredCellWidth;   // We assume all triangles have same size so we just need one height and width.
			float lengthy = m_fCursoredCellHeight;
			float f0px = m_fCursoredCellWidth * m_fColorInterpolationOffsetX;  // Location of point P0 within the triangle. X
			float f0py = m_fCursoredCellHeight * m_fColorInterpolationOffsetY; // Location of point P0 within the triangle. Y
			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;
			// X: 1 is either right/bottom
			if( m_axisX.m_bReversed ) {
				iv0x = m_iCursoredCol + 1;
				iv1x = m_iCursoredCol;
				f0px = m_fCursoredCellWidth * ( 1f - m_fColorInterpolationOffsetX );
			}
			if( m_axisY.m_bReversed ) {
				iv0y = m_iCursoredRow;
				iv1y = m_iCursoredRow + 1;
				f0py = m_fCursoredCellHeight * ( 1f - m_fColorInterpolationOffsetY );
			}

			// Vertex indices are clamped to the last grid index so the cell at the edge does not
			// read past the grid.
			if( m_iSizeX <= iv0x )
				iv0x = m_iSizeX - 1;
			if( m_iSizeY <= iv0y )
				iv0y = m_iSizeY - 1;
			if( m_iSizeX <= iv1x )
				iv1x = m_iSizeX - 1;
			if( m_iSizeY <= iv1y )
				iv1y = m_iSizeY - 1;

			int vertex0idx = -1;
			int vertex1idx = -1;
			int vertex2idx = -1;
			int vertex3idx = -1;
			int vertex4idx = -1;
			int vertex5idx = -1;

			double p0x = -1;
			double p0y = -1;
			double p0z = -1;

			ChartTools.CalculateBarycentricCoeffs( iv0x, iv0y, iv1x, iv1y, 0f, 0f, 0f, lengthy, lengthx, lengthy, lengthx, 0f, f0px, f0py, out p0x, out p0y, out p0z, out vertex0idx, out vertex1idx, out vertex2idx, out vertex3idx, out vertex4idx, out vertex5idx );
			// A negative vertex index means no triangle was found, so the value is NaN and the
			// colour is left as it was.
			if( 0 <= vertex0idx ) {
				m_dCursoredValue =
					p0x * m_aFastValuesData[ vertex0idx ][ vertex3idx ].Value +
					p0y * m_aFastValuesData[ vertex1idx ][ vertex4idx ].Value +
					p0z * m_aFastValuesData[ vertex2idx ][ vertex5idx ].Value;
				m_colorCursored =
					p0x * m_aFastValuesData[ vertex0idx ][ vertex3idx ].Color.ToColorRD() +
					p0y * m_aFastValuesData[ vertex1idx ][ vertex4idx ].Color.ToColorRD() +
					p0z * m_aFastValuesData[ vertex2idx ][ vertex5idx ].Color.ToColorRD();
			} else
				m_dCursoredValue = double.NaN;
		}

		PointDouble2D IDataCursor<PointDouble2D>.ycqvk( PointFloat refPos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance ) {
			closestDistance = float.MaxValue;
			PointDouble2D ret = new PointDouble2D( double.NaN, double.NaN );
			PointFloat screenPos = new PointFloat( float.NaN, float.NaN );

			screenCoordinates = screenPos;
			if( m_renderingPoints == null && m_bPixelRendering == false )
				return ret;

			ClipArea clipArea = default(ClipArea);
			bool overlapping = IsPointInClipArea( refPos.PointToPointRD(), out clipArea );
			if( overlapping ) {
				return ret;
			}


			// Sweep page 1 is the second page of a sweeping axis; pixel mode moves its rectangle
			// by one graph width to line up with it.
			int sweepPageIndex = m_axisX.GetAreaIndexOfCoordF( refPos.X );
			if( sweepPageIndex < 0 )  // Test if ref point not begin/has.
				return ret;

			Lcal axisRange = null;
			bool grapAreaFound = TryGetScaleBreakPartInfo( refPos.X, sweepPageIndex, out axisRange );
			if( grapAreaFound == false ) // Test if ref point not in any graph area.
				return ret;

			// ref point may lie between segments, fix refPos and axisRange if necessary:
			GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary( axisRange, ref refPos );

			RectangleRD graphArea = axisRange.oqoit;

			int columns = m_iSizeX;
			int rows = m_iSizeY;

			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;

			// Snapping turns off colour interpolation; otherwise the value under the cursor is
			// blended.
			m_bColorInterpolation = !cursor.m_bSnapToNearestDataPoint;

			if( m_bPixelRendering ) {
				float left = m_axisX.ValueToCoordF( m_dXMin, false, axisRange );
				float right = m_axisX.ValueToCoordF( m_dXMax, false, axisRange );
				float top = m_axisY.ValueToCoordNonDPI( m_dYMin );
				float bottom = m_axisY.ValueToCoordNonDPI( m_dYMax );

				// The cursor is skipped when the series lies wholly outside the visible graph area
				// on either axis.
				if( left <= graphArea.X && right <= graphArea.X ) { // Test inside axis visible range X.
					return ret;
				} else if( graphArea.Right <= left && graphArea.Right <= right ) {
					return ret;
				}
				if( graphArea.Bottom <= top && graphArea.Bottom <= bottom ) { // Test inside axis visible range Y.
					return ret;
				} else if( bottom <= graphArea.Y && top <= graphArea.Y ) {
					return ret;
				}

				if( sweepPageIndex == 1 ) {
					var view = m_Parent;
					float diff = m_Chart.lmtct - m_Chart.lmtkp - m_Chart.lmtkr; // GraphWidth = client width less the margins
					if( xReversed ) {
						left += diff;
						right += diff;
					} else {
						left -= diff;
						right -= diff;
					}
				}

				if( xReversed ) {
					m_fCursoredCellWidth = ( left - right ) / m_iSizeX;
					// In pixel mode there are columns cells between the edges, so the position is
					// divided by the cell count and the marker goes to the cell centre. Example:
					// 10 columns over 200 px with the cursor at 45 px gives column 2, centred at
					// 50 px.
					m_iCursoredCol = (int)( ( left - refPos.X ) * columns / ( left - right ) );
					if( columns <= m_iCursoredCol )
						m_iCursoredCol = columns - 1;
					if( m_iCursoredCol < 0 )
						m_iCursoredCol = 0;
					screenCoordinates.X = left - ( m_fCursoredCellWidth * m_iCursoredCol ) - ( m_fCursoredCellWidth / 2 );
				} else {
					m_fCursoredCellWidth = ( right - left ) / m_iSizeX;
					m_iCursoredCol = (int)( ( refPos.X - left ) * columns / ( right - left ) );
					if( columns <= m_iCursoredCol )
						m_iCursoredCol = columns - 1;
					if( m_iCursoredCol < 0 )
						m_iCursoredCol = 0;
					screenCoordinates.X = left + ( m_fCursoredCellWidth * m_iCursoredCol ) + ( m_fCursoredCellWidth / 2 );
				}

				if( yReversed ) {
					m_fCursoredCellHeight = ( bottom - top ) / m_iSizeY;
					m_iCursoredRow = (int)( ( refPos.Y - top ) * rows / ( bottom - top ) );
					if( rows <= m_iCursoredRow )
						m_iCursoredRow = rows - 1;
					if( m_iCursoredRow < 0 )
						m_iCursoredRow = 0;
					screenCoordinates.Y = top + ( m_fCursoredCellHeight * m_iCursoredRow ) + ( m_fCursoredCellHeight / 2 );
				} else {
					m_fCursoredCellHeight = ( top - bottom ) / m_iSizeY;
					m_iCursoredRow = (int)( ( top - refPos.Y ) * rows / ( top - bottom ) );
					if( rows <= m_iCursoredRow )
						m_iCursoredRow = rows - 1;
					if( m_iCursoredRow < 0 )
						m_iCursoredRow = 0;
					screenCoordinates.Y = top - ( m_fCursoredCellHeight * m_iCursoredRow ) - ( m_fCursoredCellHeight / 2 );
				}

				// After clamping the index is at most columns - 1 and rows - 1, so these
				// adjustments do not take effect.
				if( m_iCursoredCol == columns )
					screenCoordinates.X -= m_fCursoredCellWidth;
				if( m_iCursoredRow == rows )
					screenCoordinates.Y += m_fCursoredCellHeight;

				// Return Cursored Value +X and Y Values.
				if( cursor.m_bSnapToNearestDataPoint ) {
					double value;
					m_axisX.CoordToValuePx( (int)screenCoordinates.X, out value, false );
					ret.m_X = value;
					m_axisY.CoordToValue( screenCoordinates.Y, out value );
					ret.m_Y = value;
				} else {
					double value;
					m_axisX.CoordToValuePx( (int)screenCoordinates.X, out value, false );
					ret.m_X = value;
					m_axisY.CoordToValue( screenCoordinates.Y, out value );
					ret.m_Y = value;
				}
			} // Pixel rendering ends.

			else { // Interpolated, non pixel rendering:
				float left = xReversed ? m_renderingPoints[ columns - 1 ][ 0 ].X : m_renderingPoints[ 0 ][ 0 ].X;
				float right = xReversed ? m_renderingPoints[ 0 ][ 0 ].X : m_renderingPoints[ columns - 1 ][ 0 ].X;
				float top = yReversed ? m_renderingPoints[ 0 ][ 0 ].Y : m_renderingPoints[ 0 ][ rows - 1 ].Y;
				float bottom = yReversed ? m_renderingPoints[ 0 ][ rows - 1 ].Y : m_renderingPoints[ 0 ][ 0 ].Y;

				if( left <= graphArea.X && right <= graphArea.X ) { // Test inside axis visible range X.
					return ret;
				} else if( graphArea.Right <= left && graphArea.Right <= right ) {
					return ret;
				}
				if( graphArea.Bottom <= top && graphArea.Bottom <= bottom ) { // Test inside axis visible range Y.
					return ret;
				} else if( bottom <= graphArea.Y && top <= graphArea.Y ) {
					return ret;
				}

				// In interpolated mode data points sit on the cell corners, so there are columns -
				// 1 spans. Example: 5 columns over 200 px with the cursor at 120 px gives column
				// 2.
				m_iCursoredCol = xReversed ? (int)( ( right - refPos.X ) * ( columns - 1 ) / ( right - left ) ) : (int)( ( refPos.X - left ) * ( columns - 1 ) / ( right - left ) );
				m_iCursoredRow = yReversed ? (int)( ( refPos.Y - top ) * ( rows - 1 ) / ( bottom - top ) ) : (int)( ( bottom - refPos.Y ) * ( rows - 1 ) / ( bottom - top ) );
				// Forcing to valid data area to avoid NullException below.
				if( m_iCursoredCol < 0 )
					m_iCursoredCol = 0;
				if( m_iCursoredRow < 0 )
					m_iCursoredRow = 0;
				// Same for >= cases.
				if( columns <= m_iCursoredCol )
					m_iCursoredCol = columns - 1;
				if( rows <= m_iCursoredRow )
					m_iCursoredRow = rows - 1;


				// Fewer than two points on an axis makes this a division by zero.
				m_fCursoredCellWidth = ( right - left ) / ( m_iSizeX - 1 );
				m_fCursoredCellHeight = ( bottom - top ) / ( m_iSizeY - 1 );

				// Convert screen coordinates to curved values, assign this value to screen X and Y coordinates.
				double dCursoredValue;
				if( xReversed ) {
					m_axisX.CoordToValuePx( (int)( right - m_iCursoredCol * m_fCursoredCellWidth ), out dCursoredValue, false );
				} else {
					m_axisX.CoordToValuePx( (int)( m_iCursoredCol * m_fCursoredCellWidth + left ), out dCursoredValue, false );
				}
				double dCursoredValue1;
				if( yReversed ) {
					m_axisY.CoordToValue( top + ( m_iCursoredRow * m_fCursoredCellHeight ), out dCursoredValue1 );
				} else {
					m_axisY.CoordToValue( bottom - ( m_iCursoredRow * m_fCursoredCellHeight ), out dCursoredValue1 );
				}

				screenCoordinates.X = m_axisX.ValueToCoordNonDPI( dCursoredValue );
				screenCoordinates.Y = m_axisY.ValueToCoordNonDPI( dCursoredValue1 );

				// Return Cursored Value +X and Y Values.
				if( cursor.m_bSnapToNearestDataPoint ) {
					double value;
					m_axisX.CoordToValuePx( (int)screenCoordinates.X, out value, false );
					ret.m_X = value;
					m_axisY.CoordToValue( screenCoordinates.Y, out value );
					ret.m_Y = value;
				} else {

					if( xReversed ) {
						// The offset is the fractional position within the cell, from 0 to 1, used
						// as the barycentric location.
						m_fColorInterpolationOffsetX = ( right - refPos.X ) % m_fCursoredCellWidth / m_fCursoredCellWidth;
					} else {
						m_fColorInterpolationOffsetX = ( refPos.X - left ) % m_fCursoredCellWidth / m_fCursoredCellWidth;
					}
					if( yReversed ) {
						m_fColorInterpolationOffsetY = ( refPos.Y - top ) % m_fCursoredCellHeight / m_fCursoredCellHeight;
					} else {
						m_fColorInterpolationOffsetY = ( bottom - refPos.Y ) % m_fCursoredCellHeight / m_fCursoredCellHeight;
					}

					// If the mouse is outside the bounds, limit the position to the bounds.
					float _x = refPos.X;
					float _y = refPos.Y;
					if( refPos.X < left ) {
						_x = left;
					}
					if( refPos.Y < top ) {
						_y = top;
					}
					if( right < refPos.X ) {
						_x = right;
					}
					if( bottom < refPos.Y ) {
						_y = bottom;
					}
					screenCoordinates.X = _x;
					screenCoordinates.Y = _y;

					// Return Cursored Value +X and Y Values.
					double posx;
					m_axisX.CoordToValuePx( (int)screenCoordinates.X, out posx, false );
					ret.m_X = posx;
					double posy;
					m_axisY.CoordToValue( screenCoordinates.Y, out posy );
					ret.m_Y = posy;
				}
			}

			UpdateCursoredValue();
			return ret;
		}

		protected override Freezable CreateInstanceCore() {
			return new IntensityGridSeries();
		}


		/// <summary>
		/// The range callbacks return early when the value equals the field, which is also what
		/// happens when SetRangesXY has just set it. Only the X callbacks mark both pages as
		/// changed.
		/// </summary>
		internal static void RangeMaxXChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			IntensityGridSeries ser = (IntensityGridSeries)d;

			double newValue = (double)e.NewValue;
			if( ser.m_dXMax == newValue )
				return;

			ser.m_dXMax = newValue;

			if( ser.m_data != null ) {
				if( ser.m_bPixelRendering == false )
					ser.RecalcXYValues();
				ser.naucn[ 0 ] = true;
				ser.naucn[ 1 ] = true;
				ser.InvalidateChart( PropLevels.ChartElementData );
			}
			ser.InvalidateChart( PropLevels.None );
		}

		internal static void RangeMinXChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			IntensityGridSeries ser = (IntensityGridSeries)d;

			double newValue = (double)e.NewValue;
			if( ser.m_dXMin == newValue )
				return;

			ser.m_dXMin = newValue;

			if( ser.m_data != null ) {
				if( ser.m_bPixelRendering == false )
					ser.RecalcXYValues();
				ser.naucn[ 0 ] = true;
				ser.naucn[ 1 ] = true;
				ser.InvalidateChart( PropLevels.ChartElementData );
			}
			ser.InvalidateChart( PropLevels.None );
		}

		internal static void RangeMaxYChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			IntensityGridSeries ser = (IntensityGridSeries)d;

			double newValue = (double)e.NewValue;
			if( ser.m_dYMax == newValue )
				return;

			ser.m_dYMax = newValue;

			if( ser.m_data != null ) {
				if( ser.m_bPixelRendering == false )
					ser.RecalcXYValues();
				ser.InvalidateChart( PropLevels.ChartElementData );
			}
			ser.InvalidateChart( PropLevels.None );
		}

		internal static void RangeMinYChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			IntensityGridSeries ser = (IntensityGridSeries)d;

			double newValue = (double)e.NewValue;
			if( ser.m_dYMin == newValue )
				return;

			ser.m_dYMin = newValue;

			if( ser.m_data != null ) {
				if( ser.m_bPixelRendering == false )
					ser.RecalcXYValues();
				ser.InvalidateChart( PropLevels.ChartElementData );
			}
			ser.InvalidateChart( PropLevels.None );
		}

		/// <summary>
		/// Switching mode marks the pixel texture stale and asks the next rebuild to recompute XY
		/// positions.
		/// </summary>
		internal static void PixelRenderingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			IntensityGridSeries ser = (IntensityGridSeries)d;

			bool newValue = (bool)e.NewValue;
			if( ser.m_bPixelRendering == newValue )
				return;

			ser.m_bPixelDDNeedUpdate = true;
			ser.m_bPixelRendering = newValue;
			ser.m_bRecalcXYOnBuildDrawData = true;

			ser.InvalidateChart( PropLevels.ChartElementData );
		}
	}
}
