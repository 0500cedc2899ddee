// ILegendBoxItem: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/ILegendBoxItem.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ILegendBoxItem: declared nowhere in the repository; written from its implementers' explicit members
// in 008_ElvaRo and 011_ElvaRoWinFormsCharting.
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
	internal interface ILegendBoxItem
	{
		void AppendLegendBoxItemPalette(int columns, int column, int row, int rows, Font2 font, LegendBoxBase legendBox);
		void AppendLegendBoxItemText(int columns, int column, int row, int rows, bool legendBoxScaleStyleOn, IRenderingEngine re, LegendBoxBase legendBox);
		ColorRD ContourLineColor { get; set; }
		double ContourLineWidth { get; set; }
		void Draw(int nLeft, int nTop, int nWidth, int nHeight, GraphicsMetafile graphicsMetafile, LegendBoxBase legendBox);
		void Draw(int nLeft, int nTop, int nWidth, int nHeight, bool bFirstTimeOrResized, IRenderingEngine renderingEngine, LegendBoxBase legendBox);
		void DrawLegendBoxScaledSymbol(int pictureAreaX, int pictureAreaY, int pictureAreaWidthX, int pictureAreaWidthY, ScaledSymbolParameters symbolParameters, LegendBoxBase lb);
		void DrawLegendBoxSymbol(int LogoLeftX, int LogoTopY, int LogoWidthX, int iLogoWidthY, bool bUpdate, RenderingEngine.IRenderingEngine rendeng, LegendBoxBase lb);
		void DrawLegendIcon(int x, int centerY, int legendTextsWidth, int iconsHeight, bool resetStoredData, ElvaRo.RenderingEngine.IRenderingEngine renderingEngine, LegendBoxBase legendBox);
		void DrawLegendIconCustom(int x, int centerY, int legendTextsWidth, int iconsHeight, CustomLegendBoxRenderer xCustomLegendBox, LegendBoxBase legendBox);
		bool HasWireframeEnabled { get; set; }
		UserInteractiveObject.InteractionState InteractionState { get; }
		bool IsHighlighted { get; }
		bool IsPaletted { get; }
		bool IsShownInLegendBox { get; }
		bool IsValid { get; }
		bool IsVisible { get; }
		int LegendBoxIndex { get; }
		void LegendBoxItemRender(int x, int y, int width, int height, bool draw, ElvaRo.RenderingEngine.IRenderingEngine gs, ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox);
		void LegendBoxItemRenderEx(int x, int y, int width, int height, GraphicsContext gs, ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox);
		int LegendBoxOrderIndex { get; }
		void Legend_Draw(int left, int top, int width, int height, bool bAllowUpdateDrawData, IRenderingEngine rd, LegendBoxBase ownerLegendBox);
		void Legend_DrawSymbol(int x1, int y1, int width, int height, bool bDirtyLook, IRenderingEngine rd, LegendBoxBase legendBase);
		void Legend_DrawTitle(int x1, int y1, int width, int height, HorizontalAlignmentRD halign, LegendBoxBase legendBase);
		void Legend_SetRecGraphAreaFloat(RectangleRD rec);
		void Legend_SetRectTitle(RectangleRD rec);
		void Legend_ShadeArea(int left, int top, int width, int height, LegendPathExporter exporter, LegendBoxBase ownerLegendBox);
		void OnRenderLegendBox(int x, int y, int width, int height, bool seriesTypeChanged, IRenderingEngine renderingEngine, LegendBoxBase lightningGauge);
		void PaintLegendBox(RectangleRD rc);
		void PaintLegendBoxPalette(RectangleRD rc);
		void PaintLegendBoxText(RectangleRD rc);
		ValueRangePalette Palette { get; }
		void RenderLegendBoxPart(int T0, int T1, int T2, int T3, bool T4, IRenderingEngine T5, LegendBoxBase T6);
		bool RenderWithScale { get; set; }
		void SetIconRect(RectangleRD T0);
		void SetImageRect(RectangleRD rect);
		void SetItemRect(RectangleRD rect);
		void SetLegendBorderDimensions(RectangleRD rec);
		void SetLegendBoxBoundsRect( RectangleRD rect );
		void SetLegendBoxSampleRect( RectangleRD rect );
		void SetLegendBoxTextRect( RectangleRD rect );
		void SetLegendBoxTitlePointer(ElvaRo.RenderingDefinitions.RectangleRD rd);
		void SetLegendBoxUnitLabelPointer(ElvaRo.RenderingDefinitions.RectangleRD rd);
		void SetLegendBoxUnitPointer(ElvaRo.RenderingDefinitions.RectangleRD rd);
		void SetTextRect(RectangleRD rect);
		void SetTitleRect(RectangleRD T0);
		void SetUnitsRect(RectangleRD T0);
		SurfaceFillStyle SurfaceFillStyle { get; }
		ElvaRo.WPF.Charting.Titles.BorderedFilledTitle Title { get; }
		ColorRD ToneColor { get; }
		string UnitsText { get; }
		void UpdateLegendPositionData(int x0, int y0, int x, int y, CoordTransformer ctrans, LegendBoxBase legend);
		ColorRD WireframeLineColor { get; }
		LinePattern WireframeLinePattern { get; set; }
		double WireframeLineWidth { get; }
		SurfaceWireframeType3D WireframeType3D { get; }
		ElvaRo.WPF.Charting.Titles.BorderedFilledTitle YAxisUnits { get; }
		void whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox);
		void whdey(int x, int y, int width, int height, ElvaRo.RenderingEngines.Gdi.RenderDeviceGDIPlus graphics, Views.LegendBoxBase legendBox);
	}
}
