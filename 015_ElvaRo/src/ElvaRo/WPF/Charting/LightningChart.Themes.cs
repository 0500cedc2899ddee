// The chart's built-in dynamic themes (LightningChart.TickOffsets3D GetTheme*, LanneRen.ThemeBasics SetDynamicTheme and LanneRen.ColorThemes's SetTheme read
// them), with the CustomDynamicTheme property and its two theme objects. Colour strings carry the '#' that the WPF
// ColorConverter behind ChartTools.ConvertFromString needs.
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // The user's dynamic theme and the applied one, both created with the chart (ThemeBasics.tag = colorTheme here).
        internal ThemeBasics m_CustomDynamicTheme = new ThemeBasics();
        internal ThemeBasics m_DynamicTheme = new ThemeBasics();

        public ThemeBasics CustomDynamicTheme
        {
            set
            {
                m_CustomDynamicTheme = value;
                // The assigned theme and the dynamic theme are both tagged as custom, so a null
                // value throws here.
                m_CustomDynamicTheme.colorTheme = ColorTheme.CustomDynamicTheme;
                m_DynamicTheme.colorTheme = ColorTheme.CustomDynamicTheme;
            }
            get
            {
                return m_CustomDynamicTheme;
            }
        }

        #region --- Dynamic chart themes ---
        /// <summary>
        /// The themes are instance fields, so every chart builds its own copies and changing one
        /// chart's theme leaves other charts untouched. Colour strings are six hex digits of red,
        /// green and blue. Palette steps rise from MinValue 0 through MaxValue 1, 20, 35, 50, 80
        /// and 100, so keep them in ascending order when editing. In ColorHSVA(1, 0, 1, 1) the
        /// saturation is 0, so the hue has no effect and the colour is white at full value.
        /// </summary>
        internal ThemeBasics RedMagmaTheme = new ThemeBasics
        {
            MasterHueDeg = 000,

            // Colors - chart background
            SliceHueStep = 111,
            ForceLabelsWhite = false,
            DynamicBackgroundImage = DynamicBackgroundImage.Magma,
            BackgroundColor = ChartTools.ConvertFromString("#22486E"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#22486E"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#98ABC5"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#8a05a5"),
            AxisTitleColor = ChartTools.ConvertFromString("#5d52d5"),
            ChartTitleColor = ChartTools.ConvertFromString("#5d52d5"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("#1614cc"),
                Emissive = ChartTools.ConvertFromString("#16147E"),
                Specular = ChartTools.ConvertFromString("#a614cc"),
                GridStrip1 = ChartTools.ConvertFromString("#521425"),
                GridStrip2 = ChartTools.ConvertFromString("#52142e"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#1614cc"), MaxValue = 1 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#8614cc"), MaxValue = 20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#74148a"), MaxValue = 35},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#910099"), MaxValue = 50 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#c4149e"), MaxValue = 80   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#cc1447"), MaxValue = 100 },
                },
            },
            customPaletteSteps =new ColorList()
            {
                ChartTools.ColorHSVA(60, 0.8, 0.9,1),
                ChartTools.ColorHSVA(1, 0, 1,1),
                ChartTools.ColorHSVA(30, 1, 1,1)
            }
        };

        /// <summary>
        /// The first two palette steps use alpha 0.5, so they are drawn half transparent. The upper
        /// four are opaque. Hues climb from 165 to 278 degrees as MaxValue rises from 1 to 100.
        /// </summary>
        internal ThemeBasics TurquoiseHexagon = new ThemeBasics
        {
            MasterHueDeg = 180,

            // Colors - chart
            SliceHueStep = 54,
            AlphaLevel = 140,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,
            GridColor = ChartTools.ConvertFromString("#005b7f"),
            ZoomRectcolor = ChartTools.ConvertFromString("#005b7f"),
            ColorToGradient =  ChartTools.ConvertFromString("#005b7f"),
            GradientStrength = 60,
            BackgroundColor = ChartTools.ConvertFromString("#005b9f"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#005b8f"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#005b8e"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#008abf"),
            LegendFillColor = ChartTools.ConvertFromString("#005b7f"),
            LegendFillGradientColor = ChartTools.ConvertFromString("#008abf"),
            AxisTitleColor = ChartTools.ConvertFromString("#008abf"),
            AxisLabelColor = ChartTools.ConvertFromString("#008abf"),
            AxisColor = ChartTools.ConvertFromString("#005b7f"),
            ChartTitleColor = ChartTools.ConvertFromString("#008abf"),
            LegendTextColor = ChartTools.ConvertFromString("#5d52d5"),
            AnnotationTextColor = ChartTools.ConvertFromString("#00edff"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#005b7f"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("#0075b9"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep(){ MaxValue = 1, Color=ChartTools.ColorHSVA(165, 0.3, 0.5,0.5) },
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(186, 0.4, 0.65,0.5),MaxValue = 20},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(201, 0.5, 0.75,1.0),MaxValue = 40},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(223, 0.65, 0.85,1.0),MaxValue = 60 },
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(249, 0.75, 0.95,1),MaxValue = 80   },
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(278, 1, 1,1),MaxValue = 100 },
                },
            },
            customPaletteSteps =new ColorList()
            {
                ChartTools.ColorHSVA(180,1,1,1),
                ChartTools.ColorHSVA(240,0.7,1,1),
                ChartTools.ColorHSVA(300,0.9,1,1)
            }
        };

        /// <summary>
        /// This theme sets no customPaletteSteps, so that member keeps whatever ThemeBasics
        /// initialises it to. Its nine palette steps run 1, 10, 25, 40, 55, 70, 80, 90, 100.
        /// </summary>
        internal ThemeBasics Auroras = new ThemeBasics
        {
            MasterHueDeg = 140,

            // Colors - chart
            SliceHueStep = 52,
            ColorStrength = 0.8,
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
            BorderColor = ChartTools.ConvertFromString("#009abf"),
            BackgroundColor = ChartTools.ConvertFromString("#008abf"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#0075b9"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#004587"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#5d0079"),
            AxisTitleColor = ChartTools.ConvertFromString("#6d008a"),
            AxisLabelColor = ChartTools.ConvertFromString("#6d008a"),
            AxisColor= ChartTools.ConvertFromString("#6d008a"),
            ChartTitleColor= ChartTools.ConvertFromString("#6d007a"),
            AnnotationTextColor= ChartTools.ConvertFromString("#6d00ca"),
            AnnotationBorderColor= ChartTools.ConvertFromString("#6d00aa"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                GridStrip1 = ChartTools.ConvertFromString("#6d00ae"),
                GridStrip2 = ChartTools.ConvertFromString("#6d00be"),
                Ambient = ChartTools.ConvertFromString("#6d00ea"),
                Diffuse = ChartTools.ConvertFromString("#6d00ca"),
                Specular = ChartTools.ConvertFromString("#6d00cc"),
                Emissive = ChartTools.ConvertFromString("#6d00e4"),
                SpecularPower = 4.0,
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00da"), MaxValue = 1 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00d0"), MaxValue = 10},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00ee"), MaxValue = 25},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00e4"), MaxValue = 40 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00d2"), MaxValue = 55   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00cc"), MaxValue = 70   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00ca"), MaxValue = 80 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00c4"), MaxValue = 90 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00fa"), MaxValue = 100 },
                },
            }
        };

        /// <summary>
        /// Like Auroras, this theme sets no View3DWallsColoring and no customPaletteSteps, so both
        /// keep the ThemeBasics defaults. It has ten palette steps, from 1 up to 100 in steps of
        /// ten after 20.
        /// </summary>
        internal ThemeBasics BrushedMetal = new ThemeBasics
        {
            MasterHueDeg = 000,

            // Colors - chart
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("#6d00e0"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#6d00de"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#6d00d4"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#6d00c2"),
            AnnotationTextColor = ChartTools.ConvertFromString("#6d00b8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#6d00b6"),
            ChartTitleColor = ChartTools.ConvertFromString("#5d52d5"),
            ZoomRectcolor = ChartTools.ConvertFromString("#00b1ee"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                  new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00b6"), MaxValue = 1 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00b0"), MaxValue = 20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00be"), MaxValue = 30},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00b4"),MaxValue = 40 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00a2"),MaxValue = 50   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00ca"),MaxValue = 60   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00c8"),MaxValue = 70 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00c4"),MaxValue = 80 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00aa"),MaxValue = 90 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#6d00a6"),MaxValue = 100 },
                },
            }
        };

        /// <summary>
        /// The top palette step here ends at 110, while the other themes stop at 100. The steps run
        /// 1, 10, 30, 50, 70, 90, 110.
        /// </summary>
        internal ThemeBasics Paper = new ThemeBasics
        {
            MasterHueDeg = 45,

            // Colors - chart
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.Paper,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("#9d009e"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#9d008e"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#008abf"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#9d00ac"),
            AnnotationTextColor = ChartTools.ConvertFromString("#6d00b8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#6d00b6"),
            ChartTitleColor = ChartTools.ConvertFromString("#9d00a6"),
            ZoomRectcolor = ChartTools.ConvertFromString("#00b1ee"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                GridStrip1 = ChartTools.ConvertFromString("#9d00a4"),
                GridStrip2 = ChartTools.ConvertFromString("#9d0094"),
                Diffuse = ChartTools.ConvertFromString("#5d52d5"),
                SpecularPower = 1,
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep(){ Color = ChartTools.ConvertFromString("#9d0092"), MaxValue = 1 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d0090"),MaxValue = 10},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d00a6"),MaxValue = 30},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d009c"),MaxValue = 50 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d008a"), MaxValue = 70},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d0084"),MaxValue = 90 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#9d007e"), MaxValue = 110},
                },
            }
        };

        /// <summary>
        /// The master hue and the first custom step use negative hues (-10 and -5), and they are
        /// passed to the theme as they stand. ColorHSVA(90, 0.0, 1, 1) has zero saturation, so it
        /// is white regardless of its hue.
        /// </summary>
        internal ThemeBasics RedCarbon = new ThemeBasics
        {
            MasterHueDeg = -10,

            // Colors - chart
            SliceHueStep = 82,
            ColorStrength = 0.90,
            MultiColorAxis = true,
            MultiColorSeries = true,
            AlphaLevel = 160,
            ForceLabelsWhite = true,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.RedCarbon,
            BackgroundColor = ChartTools.ConvertFromString("#9d0074"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#9d0064"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#6d0066"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#5d0079"),
            GridColor = ChartTools.ConvertFromString("#6d00e6"),
            ZoomRectcolor = ChartTools.ConvertFromString("#00d1ee"),
            ColorToGradient = ChartTools.ConvertFromString("#00d1ee"),
            GradientStrength = 25,
            BorderColor = ChartTools.ConvertFromString("#6d0052"),
            ChartTitleColor = ChartTools.ConvertFromString("#d00052"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Specular = ChartTools.ConvertFromString("#6d00ec"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                  new PaletteStep(){ Color=ChartTools.ConvertFromString("#b0003a"), MaxValue = 1 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#b00040"), MaxValue = 20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#b0003e"), MaxValue = 40},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#b00034"),MaxValue = 60 },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#b00022"),MaxValue = 80   },
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#b00048"),MaxValue = 100 },
                },
            },
            customPaletteSteps = new ColorList()
            {
                ChartTools.ColorHSVA(-5,0.8,1,1),
                ChartTools.ColorHSVA(90,0.0,1,1),
                ChartTools.ColorHSVA(60,1,1,1)
            }
        };

        /// <summary>
        /// Saturation and strength are both at their full value of 1. Each palette step is written
        /// out in expanded form, with the same rising MaxValue order from 1 to 100.
        /// </summary>
        internal ThemeBasics WorldCyberSpace = new ThemeBasics
        {
            MasterHueDeg = 280,

            // Colors - chart
            SliceHueStep = 62,
            ColorStrength = 1,
            ColorSaturation = 1,
            ForceLabelsWhite = false,
            ChartTitleColor = ChartTools.ConvertFromString("#5d00cc"),
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.WorldCyberSpace,
            BackgroundColor = ChartTools.ConvertFromString("#5d00dc"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#22486E"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#5d00ee"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#5d0079"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("#0075b9"),
                Emissive = ChartTools.ConvertFromString("#5d00cc"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00ca"),
                     MaxValue = 1
                    },
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00cc"),
                     MaxValue = 20
                    },
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00da"),
                     MaxValue = 40
                    },
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00d0"),
                     MaxValue = 60
                    },
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00ce"),
                     MaxValue = 80
                    },
                    new PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("#5d00c4"),
                     MaxValue = 100
                    },
                },
            },
            customPaletteSteps=new ColorList()
            {
                ChartTools.ColorHSVA(300,0.8,1,1),
                ChartTools.ColorHSVA(180,1,1,1),
                ChartTools.ColorHSVA(240,0.9,1,1)
            }
        };
        #endregion --- Dynamic chart themes ---
    }
}
