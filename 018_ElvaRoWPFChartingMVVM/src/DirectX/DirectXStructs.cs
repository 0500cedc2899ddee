/*
 * Defines value types whose fields mirror shader variable blocks: shared colors, per-frame zoom
 * factors, per-view transform and lighting values, per-shape colors, palette arrays and
 * pixel-shader colors. In the fixed-size blocks, private dummy fields pad the size to a multiple
 * of 16 bytes. Field order and size therefore set the byte offsets the shader reads.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.DirectX {
	/// <summary>
	/// Four 16-byte colors (64 bytes) plus space1 (4) plus the 12-byte dummy1 give 80 bytes, five
	/// 16-byte rows.
	/// </summary>
	struct CommonVars {
		public SharpDX.Mathematics.Interop.RawColor4 viewPortColor;
		public SharpDX.Mathematics.Interop.RawColor4 colorDarkEffect;
		public SharpDX.Mathematics.Interop.RawColor4 color3DAmbient;
		public SharpDX.Mathematics.Interop.RawColor4 color3DDefuse;
		public float space1;
		private SharpDX.Vector3 dummy1;
	}
	/// <summary>
	/// Four floats make exactly 16 bytes, so no padding field is needed.
	/// </summary>
	struct PerFrameVars {
		public float zoomFactor;
		public float zoomFactorInv;
		public float zoomFactorAnnotationHoriz;
		public float zoomFactorAnnotationVert;
	}
	/// <summary>
	/// Matrix (64) plus six colors (96) plus nineteen 4-byte scalars (76) plus the 8-byte dummy2
	/// and the 12-byte dummy3 gives 256 bytes. Reordering fields shifts every offset the shader reads.
	/// </summary>
	struct PerViewVars {
		public Matrix transformationViewport;
		public SharpDX.Mathematics.Interop.RawColor4 colorView;
		public SharpDX.Mathematics.Interop.RawColor4 colorGradView1;
		public SharpDX.Mathematics.Interop.RawColor4 colorGradView2;
		public SharpDX.Mathematics.Interop.RawColor4 color3DMonochrome;
		public SharpDX.Mathematics.Interop.RawColor4 color3DGradFill1;
		public SharpDX.Mathematics.Interop.RawColor4 color3DGradFill2;
		public float view3DLightViewportY;
		public float view3DLightViewportZ;
		public float view3DMonochromeInfluence;
		public float view3DPalettedInfluence;
		public float view3DShadingStrength;
		public float view3DGamma;
		public float viewZoomAnnotationFactor;
		public float viewZoomFactor;
		public float viewZoomFactorInv;
		public float viewParam1;
		public float viewParam2;
		public float viewParam3;
		public int view3DParallelLight;
		public int viewFlags;
		public int viewGradFillMode;
		public int viewEffectDark;
		public int viewParam4;
		public int viewParam5;
		public float rotCenterX;
		private Vector2 dummy2;
		private Vector3 dummy3;
	}
	/// <summary>
	/// Six 16-byte Vector4 fields make 96 bytes with no padding; SeriesCommonPixelShaderVariables
	/// has the same shape.
	/// </summary>
	struct PerShapeVars {
		public Vector4 shapeColorMainMGChart;
		public Vector4 shapeColorEffectMGChart;
		public Vector4 shapeColorMainCanvas;
		public Vector4 shapeColorEffectCanvas;
		public Vector4 shapeColorMainAnnotation;
		public Vector4 shapeColorShadowAnnotation;
	}
	/// <summary>
	/// Holds a managed array reference, so it is not blittable and its bytes cannot be copied as
	/// one block. stepCount is stored apart from steps.Length, and nothing in this struct keeps the
	/// two equal.
	/// </summary>
	struct PaletteStepsData {
		public int stepCount;
		public Vector3 colorRange;
		public Vector2[] steps;
	}
	struct PaletteColorsData {
		public SharpDX.Mathematics.Interop.RawColor4[] colors;
	}
	struct PaletteVectorsData {
		public Vector4[] values;
	}
	interface PalettedColorsVertexShaderVariables {
		Vector3 palettedColorRange {
			get;
			set;
		}
	}
	interface LogScaleVertexShaderVariables {
		float logScaleBase {
			get;
			set;
		}
	}
	struct SeriesCommonPixelShaderVariables {
		public Vector4 view3DSpecularReflexColor;
		public Vector4 shapeColorSurface;
		public Vector4 shapeColorLighting;
		public Vector4 shapeColorAnnotation;
		public Vector4 shapeColorAnnotationShadow;
		public Vector4 view3DAmbientDefuseColor;
	}
}
