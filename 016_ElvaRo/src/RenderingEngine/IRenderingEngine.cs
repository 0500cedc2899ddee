using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.IslandSpikeInterval;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using Color=ElvaRo.RenderingDefinitions.ColorRD;
using RectangleF=System.Drawing.RectangleF;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Rendering engine interface.
    /// </summary>
    /// <exclude />
    [Description("Rendering engine for LightningChart.")]
    internal interface IRenderingEngine : IDisposable
    {
        /// <exclude />
        void AddEntry(PixelCircleMarkerTracker p);
        /// <exclude />
        void SetSize(SizeFloat size);
        /// <exclude />
        void SetPixelawareSize(SizeFloat size);
        /// <exclude />
        void SetPixelawareViewport(float minY, float maxY);
        /// <exclude />
        void SetPixelawareViewport(RectangleF viewportRect);
        /// <exclude />
        void SetDragTreshold(int val);
        /// <exclude />
        void AddRectangle(RectLayered r, IIslandSpikeIntervalData data);
        /// <exclude />
        void SetClipRectangle(RectangleF r);
        /// <exclude />
        void ClearCircleMarkers();
        /// <exclude />
        void AddRectangles(RectLayered[] array, IIslandSpikeIntervalData data);
        /// <exclude />
        void SetBoxDragState(MarkerDragState state);
        /// <exclude />
        void ClearBoxMarkers();
        /// <exclude />
        bool HasBoxMarkers();
        /// <exclude />
        void Clear();
        /// <exclude />
        void ClearRectangles();
        /// <exclude />
        void SetPixelOffsets(int offsetX, int offsetY);
        /// <exclude />
        void BitBlt(int pLeft, int pTop, int width, int height, IIslandSpikeIntervalData data);
        /// <exclude />
        void Render();
        /// <exclude />
        IBitmapData GetBitmapData();
        /// <exclude />
        void DrawToWindow(System.Drawing.Graphics graphics, EventArgs ev);
        /// <exclude />
        void DrawToD2DRenderTarget(RenderTarget graphics, RectangleF r);
        /// <exclude />
        int HitTest(PointFloat point);
        /// <exclude />
        bool StartDragging(PointFloat mousePoint);
        /// <exclude />
        bool StopDragging();
        /// <exclude />
        bool MouseMove(int pX, int pY);
        /// <exclude />
        PointFloat[] GetPositionsOfSelectedMarker();
        /// <exclude />
        PlaneEventInformationInternal GetMouseInformation { get; }
        /// <exclude />
        D3DProvider GetD3DProvider { get; }
        /// <exclude />
        bool UseDirectXRendering { get; set; }
        /// <exclude />
        SpikeListGPURenderer GetSpikeListGPURendererForExport { get; }
        /// <exclude />
        void OnExportCompleted(int width, int height);
        /// <exclude />
        bool IsHitTestedMarkerSupported(HitTestingSupportMode hitTestMode);
        /// <exclude />
        int GetAccumulationBufferLengthForCallback(bool horizontal);
        /// <exclude />
        ColorRD GetPixelColorForCallback(bool horizontal, int direction, int index, HitTestColorBuffer dataSet);
        /// <exclude />
        void OnIndex(int samples, int pixelIndex, int dir);
        /// <exclude />
        void OffScreenCacheRecreated();
        /// <exclude />
        void OffScreenPropertyModified();
        /// <exclude />
        void SetRenderBuffers(int hitTestingEffectBuffer, int accumulationEffectBuffer, int texture2DHitTestBuffer, int texture2DAccumulationBuffer, int horizontalAccumulationCallbackBuffer, int getPixelColorForCallbackBuffer, int loadResourcesStart, int loadResourcesEnd, int BindableSpectrogram3DGPUAccBufferStart, int BindableSpectrogram3DGPUAccBufferEnd, int BindableSpectrogram3DGPUAccTempBuffer, int RenderAccumulationCallbackBuffer, int BindableAmplitudeSpectrum3DGPUAccBufferStart, int BindableAmplitudeSpectrum3DGPUAccBufferEnd, int maximumLineBuffers, int maximumFillBuffers, int maximumTextSpaces, int maximumBoxBuffers, uint maximumCircleBuffers, int spectrogram3DExportBufferStart, int spectrogram3DExportBufferEnd, int surface3DTemplateBuffer, int aggregationTemporaryBuffer, int maximumTextureDataWidth, int maximumTextureDataHeight, int maximumEffectUserDataLength);
    }
}
