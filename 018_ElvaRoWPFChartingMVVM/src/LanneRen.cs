#pragma warning disable RCS1102

using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using SharpDX.Mathematics.Interop;
using SharpDX;
using System.Drawing;
using System.Windows.Media.Converters;
using System.Drawing.Imaging;
using System.ComponentModel;
using SharpDX.DXGI;
using System.Drawing.Drawing2D;

using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo;
using System.Threading;
using System.Diagnostics;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.ComponentModel.Design;
using System.Windows.Automation.Provider;
using IContainer = System.ComponentModel.IContainer;
using System.Linq.Expressions;
using ElvaRo.WPF.ChartingMVVM.Maps;


namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private fields & properties

        //Timer - Other than the data update related variables.
        private DispatcherPriority m_priorityTimer = DispatcherPriority.Normal;

        /// <summary>
        /// Starts true on every new instance. Like most fields in this region it is tagged
        /// [NonSerialized], which tells serializers that honour the attribute to skip the field.
        /// </summary>
        [NonSerialized]
        private bool m_bFirstUpdate = true;
        /// <summary>
        /// Also starts true, so a new chart begins with a size change flagged before any size has
        /// been measured.
        /// </summary>
        [NonSerialized]
        private bool m_bSizeChanged = true;
        /// <summary>
        /// The highlight fill and border, the hover fill and border, and the selection fill all
        /// start from the same value, FromArgb(128, White). They are internal, so other types in
        /// the assembly can read or replace them.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorHighlightFill = ColorRD.FromArgb(128, ColorRD.White);
        [NonSerialized]
        internal ColorRD m_colorHighlightBorder = ColorRD.FromArgb(128, ColorRD.White);
        [NonSerialized]
        internal ColorRD m_colorHoverFill = ColorRD.FromArgb(128, ColorRD.White);
        [NonSerialized]
        internal ColorRD m_colorHoverBorder = ColorRD.FromArgb(128, ColorRD.White);
        [NonSerialized]
        internal ColorRD m_colorSelectionFill = ColorRD.FromArgb(128, ColorRD.White);
        /// <summary>
        /// Both render scale factors start at 1; as ints they can only hold whole-number multiples.
        /// </summary>
        [NonSerialized]
        internal int m_iRenderScaleX = 1;
        [NonSerialized]
        internal int m_iRenderScaleY = 1;
        /// <summary>
        /// -1 is a value no measured pixel width or height can take, so it stands for "no size
        /// recorded yet"; the height below uses the same convention.
        /// </summary>
        [NonSerialized]
        private int m_iLastWidth = -1;
        [NonSerialized]
        private int m_iLastHeight = -1;
        /// <summary>
        /// double.MinValue is the most negative finite double, far outside any real scroll
        /// position, so it marks that no position has been stored on either axis.
        /// </summary>
        [NonSerialized]
        internal double m_dLastScrollPositionX = double.MinValue;
        [NonSerialized]
        internal double m_dLastScrollPositionY = double.MinValue;
        /// <summary>
        /// Unlike its neighbours this field is not tagged [NonSerialized]. It holds
        /// DefaultColors.Background packed into one ARGB int by ExtensionsClass.ToArgb.
        /// </summary>
        private int m_iColorRenderDeviceClear = ExtensionsClass.ToArgb(DefaultColors.Background);
        /// <summary>
        /// Starts at 1 and is excluded from serialization like the fields around it.
        /// </summary>
        [NonSerialized]
        private int m_iFrameSkipCount = 1;
        /// <summary>
        /// First-in, first-out: requests leave the queue in the order they were added. Each chart
        /// gets its own empty queue.
        /// </summary>
        [NonSerialized]
        private Queue<RenderRequest> m_queueRenderRequests = new Queue<RenderRequest>();
        /// <summary>
        /// IntPtr.Zero is the null handle, so no window handle is held when the chart is created.
        /// </summary>
        [NonSerialized]
        private IntPtr m_hWnd = IntPtr.Zero;
        /// <summary>
        /// Each chart owns a separate Random, built with the parameterless constructor.
        /// </summary>
        [NonSerialized]
        private Random m_random = new Random();
        /// <summary>
        /// An empty message paired with the code -1 below is the starting state, before any error
        /// has been stored.
        /// </summary>
        [NonSerialized]
        private string m_strLastError = "";
        [NonSerialized]
        private int m_iLastErrorCode = -1;
        [NonSerialized]
        private bool m_bRenderEnabled = true;
        /// <summary>
        /// A plain object that exists only to be locked on. Keeping it private means code outside
        /// the class cannot take the same lock.
        /// </summary>
        [NonSerialized]
        private object m_lockRender = new object();
        [NonSerialized]
        private string m_strRendererInfo = "";
        [NonSerialized]
        private string m_strRendererName = "";
        /// <summary>
        /// A second lock object, internal rather than private, so types elsewhere in the assembly
        /// can lock on the same instance.
        /// </summary>
        [NonSerialized]
        internal object m_lockState = new object();
        [NonSerialized]
        internal bool m_bAllowRender = true;
        /// <summary>
        /// Built from the int 0 as the starting value of the last clear colour.
        /// </summary>
        [NonSerialized]
        private ColorRD m_colorLastClear = new ColorRD(0);
        /// <summary>
        /// The scale factor point and both DPI scales start at 1f, meaning no scaling until real
        /// values are assigned.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pointScaleFactor = new PointFloat(1f, 1f);
        [NonSerialized]
        internal float m_fDpiScaleX = 1f;
        [NonSerialized]
        internal float m_fDpiScaleY = 1f;
        /// <summary>
        /// Serialized, unlike the flag below; it starts at 0 x 0 while the changed flag starts
        /// true.
        /// </summary>
        private SizeInt m_lastOutputStreamSize = new SizeInt(0, 0);
        [NonSerialized]
        private bool m_bOutputStreamSizeChanged = true;
        /// <summary>
        /// NaN compares unequal to every value, itself included, so any == test against a real
        /// mouse position reports a difference.
        /// </summary>
        [NonSerialized]
        private PointFloat m_pointLastMouse = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// Starts true, alongside adapter index -1, device type None and state NotCreated below.
        /// Together they describe a chart whose rendering device has not been created yet.
        /// </summary>
        [NonSerialized]
        private bool m_bRecreateDevice = true;
        [NonSerialized]
        internal int m_iAdapterIndex = -1;
        [NonSerialized]
        internal RendererDeviceType m_rendererDeviceType = RendererDeviceType.None;
        /// <summary>
        /// NaN again, so the last recorded DPI is unequal under == to any real DPI, including the
        /// first one read.
        /// </summary>
        [NonSerialized]
        private float m_fLastDpi = float.NaN;
        [NonSerialized]
        internal DeviceState m_deviceState = DeviceState.NotCreated;
        /// <summary>
        /// All four margins start at -1f, a value no laid-out margin can have, standing for "not
        /// yet computed".
        /// </summary>
        [NonSerialized]
        internal float m_fMarginLeft = -1f;
        [NonSerialized]
        internal float m_fMarginTop = -1f;
        [NonSerialized]
        internal float m_fMarginRight = -1f;
        [NonSerialized]
        internal float m_fMarginBottom = -1f;
        /// <summary>
        /// -1 is not a valid list index, so no item is active when the chart starts.
        /// </summary>
        [NonSerialized]
        internal int m_iActiveItemIndex = -1;
        /// <summary>
        /// Three two-element point buffers, allocated once per chart so they can be refilled
        /// without allocating new arrays.
        /// </summary>
        [NonSerialized]
        private PointFloat[] m_tempLinePoints1 = new PointFloat[2];
        [NonSerialized]
        private PointFloat[] m_tempLinePoints2 = new PointFloat[2];
        [NonSerialized]
        private PointFloat[] m_tempLinePoints3 = new PointFloat[2];
        /// <summary>
        /// Evaluated once per instance at construction: Math.Sqrt(2) is about 1.41421.
        /// </summary>
        [NonSerialized]
        private double m_dSqrt2 = Math.Sqrt(2d);
        /// <summary>
        /// Starts true, so the first layout pass is flagged before any layout has run.
        /// </summary>
        [NonSerialized]
        private bool m_bFirstLayout = true;
        /// <summary>
        /// A new Stopwatch is stopped and reads zero until Start is called on it.
        /// </summary>
        [NonSerialized]
        private Stopwatch m_stopwatchRender = new Stopwatch();
        /// <summary>
        /// Starts true, as does m_bAllowRender above.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateEnabled = true;
        [NonSerialized]
        [System.ComponentModel.Description("Used to check the status if chart has recovered from the error caused by delay during rendering.")]
        private bool m_bRecoveredFromRenderDelay = true;
        /// <summary>
        /// Empty until a message is stored; it pairs with m_bRecoveredFromRenderDelay above, which
        /// starts true.
        /// </summary>
        [NonSerialized]
        private string m_strRenderDelayMessage = "";

        #region Single instance global theme

        /// <summary>
        /// An instance field, not a static one, so every chart builds its own copy of all seven
        /// themes and their palettes, and because field initializers run before the constructor
        /// body the themes already exist when InitializeChart runs. Most colours are parsed from
        /// AxesTheme strings by ChartTools.ConvertFromString. The palette starts at MinValue 0 and
        /// has six steps with upper bounds 1, 20, 35, 50, 80 and 100, while customPaletteSteps adds
        /// three colours from ChartTools.ColorHSVA.
        /// </summary>
        internal LightningChart.ThemeBasics RedMagmaTheme = new LightningChart.ThemeBasics()
        {

            MasterHueDeg = 0,
            SliceHueStep = 111,
            ForceLabelsWhite = false,
            DynamicBackgroundImage = DynamicBackgroundImage.Magma,
            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.BackgroundGradientColor),

            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.GraphBackgroundGradientColor),

            AxisTitleColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.AxisTitleColor),
            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.RedMagma.ChartTitleColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),

            View3DWallsColoring = new Wall3DColors()
            {
                Diffuse = ChartTools.ConvertFromString(AxesTheme.RedMagma.Wall3DDiffuse),
                Emissive = ChartTools.ConvertFromString(AxesTheme.RedMagma.Wall3DEmissive),
                Specular = ChartTools.ConvertFromString(AxesTheme.RedMagma.Wall3DSpecular),
                GridStrip1 = ChartTools.ConvertFromString(AxesTheme.RedMagma.Wall3DGridStrip1),
                GridStrip2 = ChartTools.ConvertFromString(AxesTheme.RedMagma.Wall3DGridStrip2)
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep20), MaxValue = 20 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep35), MaxValue = 35 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep50), MaxValue = 50 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep80), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedMagma.CustomPaletteStep95), MaxValue = 100 }
}
            },
            customPaletteSteps = new System.Windows.Media.Color[] { ChartTools.ColorHSVA(60,0.8,0.9,1), ChartTools.ColorHSVA(1, 0, 1, 1), ChartTools.ColorHSVA(30, 1.0, 1.0, 1.0) }

        };
        /// <summary>
        /// Uses master hue 180, slice step 54, alpha 140 and the Fit background layout. Its six
        /// palette steps are built directly with ColorHSVA, the first argument rising from 165 to
        /// 278 as the bounds go 1, 20, 40, 60, 80, 100. AxisLabelColor is parsed from the same
        /// AxisTitleColor string as the axis title, and the 3D walls set only Diffuse.
        /// </summary>
        internal LightningChart.ThemeBasics TurquoiseHexagon = new LightningChart.ThemeBasics()
        {
            MasterHueDeg = 180,
            SliceHueStep = 54,
            AlphaLevel = 140,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,

            GridColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.GridColor),
            ZoomRectcolor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.ZoomRectColor),
            ColorToGradient = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.ColorToGradient),
            GradientStrength = 60,

            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.BackgroundGradientColor),
            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.GraphBackgroundGradientColor),
            LegendFillColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.LegendFillColor),
            LegendFillGradientColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.LegendFillGradientColor),

            AxisTitleColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.AxisTitleColor),
            AxisLabelColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.AxisTitleColor),
            AxisColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.AxisColor),

            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.ChartTitleColor),
            LegendTextColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.LegendTextColor),

            AnnotationTextColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.AnnotationTextColor),
            AnnotationBorderColor = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.AnnotationBorderColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),

            View3DWallsColoring = new Wall3DColors() { Diffuse = ChartTools.ConvertFromString(AxesTheme.TurquoiseHexagon.View3DWall1Diffuse)},
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { MaxValue = 1, Color = ChartTools.ColorHSVA(165,0.3,0.5,0.5) },
                    new PaletteStep() { Color = ChartTools.ColorHSVA(186,0.4,0.65,0.5), MaxValue = 20 },
                    new PaletteStep() { Color = ChartTools.ColorHSVA(201,0.5,0.75,1), MaxValue = 40 },
                    new PaletteStep() { Color = ChartTools.ColorHSVA(223,0.65,0.85,1), MaxValue = 60 },
                    new PaletteStep() { Color = ChartTools.ColorHSVA(249,0.75,0.95,1), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ColorHSVA(278,1.0,1.0,1), MaxValue = 100 }
                }
            },
            customPaletteSteps = new System.Windows.Media.Color[] { ChartTools.ColorHSVA(180, 1.0, 1.0, 1.0), ChartTools.ColorHSVA(240, 0.7, 1.0, 1.0), ChartTools.ColorHSVA(300, 0.9, 1.0, 1.0) }

        };

        /// <summary>
        /// Has nine palette steps with bounds 1, 10, 25, 40, 55, 70, 80, 90 and 100, and no
        /// customPaletteSteps. AxisLabelColor and AxisColor are both parsed from the AxisTitleColor
        /// string. The walls set six colours plus SpecularPower 4.
        /// </summary>
        internal LightningChart.ThemeBasics Auroras = new LightningChart.ThemeBasics()
        {

            MasterHueDeg = 140,
            SliceHueStep = 52,
            ColorStrength = 0.8,
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
            BorderColor = ChartTools.ConvertFromString(AxesTheme.Auroras.BorderColor),
            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.Auroras.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.Auroras.BackgroundGradientColor),

            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.Auroras.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.Auroras.GraphBackgroundGradientColor),
            AxisTitleColor = ChartTools.ConvertFromString(AxesTheme.Auroras.AxisTitleColor),
            AxisLabelColor = ChartTools.ConvertFromString(AxesTheme.Auroras.AxisTitleColor),
            AxisColor = ChartTools.ConvertFromString(AxesTheme.Auroras.AxisTitleColor),
            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.Auroras.ChartTitleColor),
            AnnotationTextColor = ChartTools.ConvertFromString(AxesTheme.Auroras.AnnotationTextColor),
            AnnotationBorderColor = ChartTools.ConvertFromString(AxesTheme.Auroras.AnnotationBorderColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),
            View3DWallsColoring = new Wall3DColors()
            {
                GridStrip1 = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DGridStrip1),
                GridStrip2 = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DGridStrip2),
                Ambient = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DAmbient),
                Diffuse = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DDiffuse),
                Specular = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DSpecular),
                Emissive = ChartTools.ConvertFromString(AxesTheme.Auroras.Wall3DEmissive),
                SpecularPower = 4d
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep20), MaxValue = 10 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep35), MaxValue = 25 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep50), MaxValue = 40 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep65), MaxValue = 55 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep80), MaxValue = 70 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep95), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep110), MaxValue = 90 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Auroras.CustomPaletteStep125), MaxValue = 100 }
                }
            }
        };

        /// <summary>
        /// Has ten palette steps: a first bound of 1, then 20 to 100 in tens. MultiColorAxis is on,
        /// and neither View3DWallsColoring nor customPaletteSteps is set.
        /// </summary>
        internal LightningChart.ThemeBasics BrushedMetal = new LightningChart.ThemeBasics()
        {
            MasterHueDeg = 0,
            SliceHueStep = 67,
            ColorStrength = 0.75d,
            DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,

            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.BackgroundGradientColor),
            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.GraphBackgroundGradientColor),

            AnnotationTextColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.AnnotationTextColor),
            AnnotationBorderColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.AnnotationBorderColor),

            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.ChartTitleColor),
            ZoomRectcolor = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.ZoomRectColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep20), MaxValue = 20 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep35), MaxValue = 30 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep50), MaxValue = 40 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep65), MaxValue = 50 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep80), MaxValue = 60 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep95), MaxValue = 70 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep110), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep125), MaxValue = 90 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.BrushedMetal.CustomPaletteStep140), MaxValue = 100 }
                }
            }
        };
        /// <summary>
        /// Shares slice step 67, colour strength 0.75, gradient strength 60, alpha 160 and
        /// MultiColorAxis with BrushedMetal, but uses hue 45. Its seven palette steps end at a
        /// bound of 110, where every other theme here ends at 100.
        /// </summary>
        internal LightningChart.ThemeBasics Paper = new LightningChart.ThemeBasics()
        {
            MasterHueDeg = 45,
            SliceHueStep = 67,
            ColorStrength = 0.75d,
            DynamicBackgroundImage = DynamicBackgroundImage.Paper,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,

            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.Paper.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.Paper.BackgroundGradientColor),
            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.Paper.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.Paper.GraphBackgroundGradientColor),

            AnnotationTextColor = ChartTools.ConvertFromString(AxesTheme.Paper.AnnotationTextColor),
            AnnotationBorderColor = ChartTools.ConvertFromString(AxesTheme.Paper.AnnotationBorderColor),

            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.Paper.ChartTitleColor),
            ZoomRectcolor = ChartTools.ConvertFromString(AxesTheme.Paper.ZoomRectColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),
            View3DWallsColoring = new Wall3DColors()
            {
                GridStrip1 = ChartTools.ConvertFromString(AxesTheme.Paper.Wall3DGridStrip1),
                GridStrip2 = ChartTools.ConvertFromString(AxesTheme.Paper.Wall3DGridStrip2),
                Diffuse = ChartTools.ConvertFromString(AxesTheme.Paper.Wall3DDiffuse),
                SpecularPower = 1d
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep20), MaxValue = 10 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep35), MaxValue = 30 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep50), MaxValue = 50 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep65), MaxValue = 70 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep80), MaxValue = 90 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.Paper.CustomPaletteStep95), MaxValue = 110 }
                }
            }
        };
        /// <summary>
        /// The only theme here with a negative master hue (-10) and with both MultiColorAxis and
        /// MultiColorSeries on. ForceLabelsWhite is true and gradient strength is 25. The walls set
        /// only Specular, and the six palette bounds are 1, then 20 to 100 in twenties.
        /// </summary>
        internal LightningChart.ThemeBasics RedCarbon = new LightningChart.ThemeBasics()
        {
            MasterHueDeg = -10,
            SliceHueStep = 82,
            ColorStrength = 0.9,
            MultiColorAxis = true,
            MultiColorSeries = true,


            AlphaLevel = 160,
            ForceLabelsWhite = true,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.RedCarbon,
            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.BackgroundGradientColor),
            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.GraphBackgroundGradientColor),
            GridColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.GridColor),
            ZoomRectcolor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.ZoomRectColor),

            ColorToGradient = ChartTools.ConvertFromString(AxesTheme.RedCarbon.ColorToGradient),
            GradientStrength = 25,

            BorderColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.BorderColor),
            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.RedCarbon.ChartTitleColor),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),
            View3DWallsColoring = new Wall3DColors()
            {
                Specular = ChartTools.ConvertFromString(AxesTheme.RedCarbon.Wall3DSpecular)
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep20), MaxValue = 20 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep35), MaxValue = 40 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep50), MaxValue = 60 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep65), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.RedCarbon.CustomPaletteStep80), MaxValue = 100 }
                }
            },
            customPaletteSteps = new System.Windows.Media.Color[] { ChartTools.ColorHSVA(-5, 0.8, 1.0, 1.0), ChartTools.ColorHSVA(90, 0, 1, 1), ChartTools.ColorHSVA(60, 1.0, 1, 1.0) }

        };
        /// <summary>
        /// Uses hue 280, with ColorStrength and ColorSaturation both 1. Its
        /// DataCursorResultTableTextColor string is the one every theme above also reads, so
        /// changing that string affects all seven themes.
        /// </summary>
        internal LightningChart.ThemeBasics WorldCyberSpace = new LightningChart.ThemeBasics()
        {
            MasterHueDeg = 280,
            SliceHueStep = 62,
            ColorStrength = 1,
            ColorSaturation = 1,
            ForceLabelsWhite = false,
            ChartTitleColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.ChartTitleColor),

            AlphaLevel = 150,

            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.WorldCyberSpace,
            BackgroundColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.BackgroundColor),
            BackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.BackgroundGradientColor),

            GraphBackgroundColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.GraphBackgroundColor),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.GraphBackgroundGradientColor),

            DataCursorResultTableTextColor = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.DataCursorResultTableTextColor),
            View3DWallsColoring = new Wall3DColors()
            {
                Diffuse = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.Wall3DDiffuse),
                Emissive = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.Wall3DEmissive)
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0,
                Steps = new PaletteStepList()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep3point25), MaxValue = 1 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep20), MaxValue = 20 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep35), MaxValue = 40 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep50), MaxValue = 60 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep65), MaxValue = 80 },
                    new PaletteStep() { Color = ChartTools.ConvertFromString(AxesTheme.WorldCyberSpace.CustomPaletteStep80), MaxValue = 100 }
                }
            },
            customPaletteSteps = new System.Windows.Media.Color[] { ChartTools.ColorHSVA(300, 0.8, 1.0, 1.0), ChartTools.ColorHSVA(180, 1.0, 1.0, 1.0), ChartTools.ColorHSVA(240, 0.9, 1, 1.0) }

        };

        #endregion

        /// <summary>
        /// The three SharpDX matrices start as identity. Like the themes, they carry no
        /// [NonSerialized] tag.
        /// </summary>
        private SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
        private SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
        private SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;
        /// <summary>
        /// The last zoom and the last view width and height start at -1, a negative value no real
        /// zoom or view size takes.
        /// </summary>
        [NonSerialized]
        private float m_fLastZoom = -1f;
        [NonSerialized]
        private double m_dLastViewWidth = -1d;
        [NonSerialized]
        private double m_dLastViewHeight = -1d;
        /// <summary>
        /// This flag and the X and Y axis layout flags below all start true, so a new chart begins
        /// with its layout marked dirty.
        /// </summary>
        [NonSerialized]
        internal bool m_bLayoutDirty = true;
        /// <summary>
        /// Four label lists, each created empty for every chart instance.
        /// </summary>
        [NonSerialized]
        private List<RectangleRD> m_listLabelRects = new List<RectangleRD>();
        [NonSerialized]
        private List<double> m_listLabelValues = new List<double>();
        [NonSerialized]
        private List<TextShadow> m_listLabelShadows = new List<TextShadow>();
        [NonSerialized]
        private List<int> m_listLabelIndices = new List<int>();
        [NonSerialized]
        private List<MapItemTitle> m_listMapItemTitles = new List<MapItemTitle>();
        /// <summary>
        /// These annotation and rectangle lists are internal, so other types in the assembly can
        /// fill or read them.
        /// </summary>
        [NonSerialized]
        internal List<AnnotationXY> m_listAnnotationsToRender = new List<AnnotationXY>();
        [NonSerialized]
        internal List<RectangleRD> m_listReservedRects = new List<RectangleRD>();
        [NonSerialized]
        internal List<RectangleRD> m_listOccupiedRects = new List<RectangleRD>();
        [NonSerialized]
        private List<AnnotationXY> m_listAnnotationsBehind = new List<AnnotationXY>();
        [NonSerialized]
        private List<AnnotationXY> m_listAnnotationsAbove = new List<AnnotationXY>();
        /// <summary>
        /// One AnnotationXY is created up front for each chart, held in an internal field.
        /// </summary>
        [NonSerialized]
        internal AnnotationXY m_annotationTemp = new AnnotationXY();
        /// <summary>
        /// Per-axis lists for the X side: visible axes, positions, alignments and title and label
        /// alignments, each starting empty.
        /// </summary>
        [NonSerialized]
        private List<AxisX> m_listVisibleXAxes = new List<AxisX>();
        [NonSerialized]
        private List<float> m_listXAxisPositions = new List<float>();
        [NonSerialized]
        private List<Alignment> m_listXAxisAlignments = new List<Alignment>();
        [NonSerialized]
        private List<XAxisTitleAlignmentVertical> m_listXAxisTitleAlignments = new List<XAxisTitleAlignmentVertical>();
        /// <summary>
        /// Has the same element type as the list above, so current and earlier title alignments can
        /// be kept side by side.
        /// </summary>
        [NonSerialized]
        private List<XAxisTitleAlignmentVertical> m_listXAxisTitleAlignmentsPrev = new List<XAxisTitleAlignmentVertical>();
        [NonSerialized]
        private List<AlignmentVertical> m_listXAxisLabelAlignments = new List<AlignmentVertical>();
        [NonSerialized]
        private List<Alignment> m_listYAxisAlignments = new List<Alignment>();
        [NonSerialized]
        private List<Alignment> m_listYAxisTitleAlignments = new List<Alignment>();
        [NonSerialized]
        private bool m_bXAxesLayoutDirty = true;
        /// <summary>
        /// The Y side keeps its own visible-axis, position and alignment lists and its own dirty
        /// flag.
        /// </summary>
        [NonSerialized]
        private List<AxisY> m_listVisibleYAxes = new List<AxisY>();
        [NonSerialized]
        private List<float> m_listYAxisPositions = new List<float>();
        [NonSerialized]
        private bool m_bYAxesLayoutDirty = true;
        /// <summary>
        /// Starts empty; a list rather than a single string, so it can hold several messages at
        /// once.
        /// </summary>
        [NonSerialized]
        private List<string> m_listErrorMessages = new List<string>();
        /// <summary>
        /// Serialized, and starts as an empty name.
        /// </summary>
        internal string m_strChartName = "";
        /// <summary>
        /// WPF's Brushes.Black is a shared, frozen brush; it serves as the background brush until
        /// another one is assigned.
        /// </summary>
        internal System.Windows.Media.Brush m_backgroundBrush = System.Windows.Media.Brushes.Black;
        /// <summary>
        /// The DPI scale vector starts at (1, 1), matching the float DPI scales above.
        /// </summary>
        [NonSerialized]
        private System.Windows.Vector m_vectorDpiScale = new System.Windows.Vector(1d, 1d);

        #endregion

        /// <summary>
        /// The only constructor here. It passes the RenderingSettings straight to InitializeChart,
        /// and raises m_bConstructorRunning for the length of that call so any code reached from
        /// InitializeChart can tell it is running during construction.
        /// </summary>
        public LightningChart(RenderingSettings renderingSettings)
        {
            m_bConstructorRunning = true;
            InitializeChart(renderingSettings);
            // Cleared as soon as InitializeChart returns.
            m_bConstructorRunning = false;
        }

        /// <summary>
        /// A public, static read of m_iTotalChartCount, the value that SetTotalChartCount writes.
        /// </summary>
        public static int GetTotalChartCount()
        {
            return m_iTotalChartCount;
        }

        /// <summary>
        /// Counts the logical processors this process may run on by counting the set bits in its
        /// affinity mask. For example, a mask of 0b1011 (11) yields bits 1, 1, 0, 1 from lowest up,
        /// giving a count of 3; a mask of 0 returns 0.
        /// </summary>
        internal static int GetProcessorCount()
        {
            int iCount = 0;
            // GetCurrentProcess returns a disposable Process object; the using block disposes it
            // once the mask has been read.
            using (Process process = Process.GetCurrentProcess())
            {
                // Casting to ulong keeps the bit pattern. If the top bit is set, a signed long
                // would be negative, fail the mask > 0 test at once and return 0, whereas the
                // unsigned value still counts every bit.
                ulong mask = (ulong)process.ProcessorAffinity.ToInt64();
                while (mask > 0)
                {
                    // Masking with 1 tests only the lowest bit.
                    if ((mask & 1) != 0)
                        iCount++;
                    // A right shift on a ulong fills with zeros, so the mask reaches 0 after at
                    // most 64 passes and the loop ends.
                    mask = mask >> 1;
                }
            }
            return iCount;
        }

        /// <summary>
        /// Static read of the created-charts counter.
        /// </summary>
        internal static int GetCreatedChartCount()
        {
            return m_iCreatedChartsCount;
        }

        /// <summary>
        /// Static read of the disposed-charts counter.
        /// </summary>
        internal static int GetDisposedChartCount()
        {
            return m_iDisposedChartsCount;
        }

        /// <summary>
        /// Stores the new total in the static field before anything else, so event handlers and
        /// GetTotalChartCount both see the updated value.
        /// </summary>
        private void SetTotalChartCount(int count, bool raiseEvent)
        {
            m_iTotalChartCount = count;
            // The event fires only when the caller asks for it and at least one handler is
            // attached; otherwise only the stored count changes.
            if (raiseEvent && TotalChartCountChanged != null)
            {
                TotalChartCountChangedEventArgs args = new TotalChartCountChangedEventArgs();
                // Copied from the field just written, so it always equals the count argument.
                args.Count = m_iTotalChartCount;
                // The sender is this chart instance, even though the count it reports is the
                // static total shared across charts.
                TotalChartCountChanged(this, args);
            }
        }
    }
}
