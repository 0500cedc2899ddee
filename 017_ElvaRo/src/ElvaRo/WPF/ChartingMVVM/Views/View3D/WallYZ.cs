/*
 * Describes one wall in the YZ plane of a 3D chart view and computes the grid line segments drawn
 * on it. Five dependency properties choose the Y and Z source axes, the strips shown and the two
 * strip colors. Their change callbacks copy each new value into a cached field, set mtyin and call
 * mtvhe. mueid later reads those cached fields, looks up the chosen axes on the View3D reached
 * through mtucu, and turns each in-range major and minor tick into a pair of Vector3 end points.
 * The wall's first coordinate is minus or plus half the view width, for Left or Right walls.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using Axes;

    /// <summary>
    /// YZ plane wall.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("YZ plane wall.")]
    public class WallYZ : WallBase
    {
        #region Construction, disposal, invalidates
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WallYZ"/> class.
        /// </summary>
        public WallYZ(IChartNode owner, WallType type)
            : base(owner, type)
        {
            // The base constructor stores the owner and wall type first, so Construct runs with
            // both already set.
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WallYZ"/> class.
        /// </summary>
        public WallYZ()
        {
            // Construct is still called here, so an instance created without an owner, including
            // one made by CreateInstanceCore, gets the same setup as one created with an owner.
            Construct();            
        }

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        /// <param name="disposing">Indicates if method was called by user code or by finalizer.</param>
        protected override void Dispose(bool disposing)
        {           
            // Adds no cleanup of its own; all release work is left to WallBase.
            base.Dispose(disposing);   
        }
        #endregion

        #region Members

        /// <summary>
        /// Cached copy of YGridAxis that mueid reads instead of calling GetValue. It starts at
        /// Primary to match the property's default metadata. The change callback does not run for
        /// the default value, so a different starting value would leave the cache out of step until
        /// the property changed.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary;
        /// <summary>
        /// Cached copy of ZGridAxis, kept in step with ZGridAxisProperty by OnZGridAxisChanged. Its
        /// starting value must match the default metadata for the same reason as m_yGridAxis.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Defines the <see cref="YGridAxis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty = DependencyProperty.Register(
            nameof(YGridAxis),
            typeof(GridAxis),
            typeof(WallYZ),
            new PropertyMetadata(GridAxis.Primary, OnYGridAxisChanged));

        /// <summary>
        /// Defines the <see cref="ZGridAxis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty = DependencyProperty.Register(
            nameof(ZGridAxis),
            typeof(GridAxis),
            typeof(WallYZ),
            new PropertyMetadata(GridAxis.Primary, OnZGridAxisChanged));

        /// <summary>
        /// Defines the <see cref="GridStrips"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty = DependencyProperty.Register(
            nameof(GridStrips),
            typeof(WallGridStripYZ),
            typeof(WallYZ),
            new PropertyMetadata(WallGridStripYZ.Both, OnGridStripsChanged));

        /// <summary>
        /// Defines the <see cref="GridStripColorY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty = DependencyProperty.Register(
            nameof(GridStripColorY),
            typeof(Color),
            typeof(WallYZ),
            new PropertyMetadata(DefaultColors.mtukq, OnGridStripColorYChanged));

        /// <summary>
        /// Defines the <see cref="GridStripColorZ"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty = DependencyProperty.Register(
            nameof(GridStripColorZ),
            typeof(Color),
            typeof(WallYZ),
            new PropertyMetadata(DefaultColors.mtukr, OnGridStripColorZChanged));

        /// <summary>
        /// Static callback registered in the YGridAxis metadata. It stays static and casts d to
        /// WallYZ because WPF calls it with the object whose value changed.
        /// </summary>
        internal static void OnYGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis value = (GridAxis)e.NewValue;
            // Returns early when the cache already holds the value, so setting the same axis again
            // does not set mtyin or call mtvhe.
            if (wall.m_yGridAxis == value)
            {
                return;
            }
            wall.m_yGridAxis = value;
            wall.mtyin = true;
            // The cache and mtyin are written before this call, so mtvhe runs with the new axis
            // choice already in place.
            wall.mtvhe(0u, null);
        }

        internal static void OnZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis value = (GridAxis)e.NewValue;
            // Same early return as the Y handler. Each handler guards and updates only its own
            // cached field.
            if (wall.m_zGridAxis == value)
            {
                return;
            }
            wall.m_zGridAxis = value;
            wall.mtyin = true;
            wall.mtvhe(0u, null);
        }

        internal static void OnGridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The incoming WallGridStripYZ is cast to jjkrk so it can be compared with and stored
            // in m_wallGridStrips, which holds the jjkrk form.
            global::jjkrk value = (global::jjkrk)(WallGridStripYZ)e.NewValue;
            if (wall.m_wallGridStrips == value)
            {
                return;
            }
            wall.m_wallGridStrips = value;
            wall.mtyin = true;
            wall.mtvhe(0u, null);
        }

        internal static void OnGridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The WPF Color is converted through jjkrh.mttis to a ColorRD. The comparison and the
            // stored value mtzki both use that converted form, not the Color itself.
            ElvaRo.RenderingDefinitions.ColorRD value = global::jjkrh.mttis((Color)e.NewValue);
            if (wall.mtzki == value)
            {
                return;
            }
            wall.mtzki = value;
            wall.mtyin = true;
            wall.mtvhe(0u, null);
        }

        internal static void OnGridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // Same conversion as the Y color handler, but the result is checked against and stored
            // in mtzkj.
            ElvaRo.RenderingDefinitions.ColorRD value = global::jjkrh.mttis((Color)e.NewValue);
            if (wall.mtzkj == value)
            {
                return;
            }
            wall.mtzkj = value;
            wall.mtyin = true;
            wall.mtvhe(0u, null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets source axis for Y grid.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        public GridAxis YGridAxis
        {
            get { return (GridAxis)GetValue(YGridAxisProperty); }
            // Setting through SetValue is what triggers OnYGridAxisChanged. Writing m_yGridAxis
            // directly would skip mtyin and mtvhe and leave the property value different from the
            // cache.
            set { SetValue(YGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets source axis for Z grid.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        public GridAxis ZGridAxis
        {
            get { return (GridAxis)GetValue(ZGridAxisProperty); }
            set { SetValue(ZGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid color strips.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        public WallGridStripYZ GridStrips
        {
            get { return (WallGridStripYZ)GetValue(GridStripsProperty); }
            set { SetValue(GridStripsProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color for Y dimension.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public Color GridStripColorY
        {
            get { return (Color)GetValue(GridStripColorYProperty); }
            set { SetValue(GridStripColorYProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color for Z dimension.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            get { return (Color)GetValue(GridStripColorZProperty); }
            set { SetValue(GridStripColorZProperty, value); }
        }
        #endregion

        #region Freezable implementation

        /// <summary>
        /// Creates new instance of the freezable.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning and freezing need a fresh instance of the exact derived type, so
            // this returns a WallYZ built with the parameterless constructor.
            return new WallYZ();
        }

        #endregion

        /// <summary>
        /// Returns a string that represents this wall.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string whatever the wall's state.
            return "";
        }

        #region Internal

        /// <summary>
        /// Calculate wall grids.
        /// </summary>
        [Description("Calculate wall grids.")]
        internal override void mueid(out int[] customTickIndicesY, out int[] customTickIndicesZ,
            out SharpDX.Vector3[] majorPointsY, out SharpDX.Vector3[] minorPointsY,
            out SharpDX.Vector3[] majorPointsZ, out SharpDX.Vector3[] minorPointsZ)
        {
            // Set to null first because out parameters must be assigned on every path. They stay
            // null if the matching axis branch below is skipped.
            customTickIndicesY = null;
            customTickIndicesZ = null;

            AxisY3D axisY = null;
            AxisZ3D axisZ = null;

            // The owning node is expected to be a View3D; its axes and dimensions supply all the
            // geometry below.
            View3D view3D = mtucu as View3D;

            // Primary or secondary axis reference
            if (m_yGridAxis == GridAxis.Primary)
            {
                // The choice comes from the cached m_yGridAxis, not from YGridAxis. If the cache
                // holds neither Primary nor Secondary, axisY stays null and every Y output stays
                // null.
                axisY = view3D.m_YAxisPrimary3D;
            }
            else if (m_yGridAxis == GridAxis.Secondary)
            {
                axisY = view3D.m_YAxisSecondary3D;
            }

            // Primary or secondary axis reference
            if (m_zGridAxis == GridAxis.Primary)
            {
                axisZ = view3D.m_ZAxisPrimary3D;
            }
            else if (m_zGridAxis == GridAxis.Secondary)
            {
                axisZ = view3D.m_ZAxisSecondary3D;
            }

            SharpDX.Vector3[] pointsYMajor = null;
            SharpDX.Vector3[] pointsYMinor = null;

            SharpDX.Vector3[] pointsZMajor = null;
            SharpDX.Vector3[] pointsZMinor = null;


            // Calculate X position                       
            float mydZ = 0;

            if (m_wallType == WallType.Left)
            {
                // For example, a width of 100 puts a Left wall at -50 and a Right wall at 50. Any
                // other wall type leaves the first coordinate at 0.
                mydZ = -(float)(view3D.m_dimensions.m_dWidth / 2);
            }
            else if (m_wallType == WallType.Right)
            {
                mydZ = (float)(view3D.m_dimensions.m_dWidth / 2);
            }

            #region axisY

            // Y grid lines are built only when the axis exists and its mucrn is set. Otherwise
            // pointsYMajor, pointsYMinor and customTickIndicesY keep their null values.
            if (axisY != null && axisY.mucrn != null)
            {
                // Major ticks
                double[] majorTicks = axisY.m_bCustomTicksEnabled ? mtzkz(axisY.m_listSortedCustomGrids) : mtzky(axisY); 

                // Major tick values come from mtzkz over the sorted custom grids when custom ticks
                // are enabled, and from mtzky otherwise.
                int majors = majorTicks.Length;
                // Allocate calculation arrays
                mtzkf = mtzkv(axisY, majors, global::jjkrk.mttmp);
                // Sized for the worst case of every tick in range, at two end points each. For
                // example, 5 ticks reserve 10 slots.
                pointsYMajor = new SharpDX.Vector3[majors * 2];
                // Holds at most one entry per major tick. If custom ticks are off, mt stays 0 and
                // the resize below leaves this as an empty array, not null.
                customTickIndicesY = new int[majors];
                int posMaj = 0;

                float yVal = 0;

                float mydY = (float)view3D.m_dimensions.m_dHeight;
                // Y lines run across the wall's depth. With a depth of 40, each line spans from
                // -20 to 20 in the third coordinate.
                float myX1 = -(float)(view3D.m_dimensions.m_dDepth / 2);
                float myX2 = -myX1;

                int mt = 0;

                // Z lines
                for (int i = 0; i < majors; i++)
                {
                    double dVal = majorTicks[i];

                    // If tick inside Y range            
                    if (axisY.m_dMinimum <= dVal && dVal <= axisY.m_dMaximum)
                    {
                        // The Y coordinate is what axisY.mucqf returns for the tick value and the
                        // full view height.
                        yVal = axisY.mucqf(dVal, mydY);

                        // Add render point pair.                                        
                        pointsYMajor[posMaj++] = new SharpDX.Vector3(mydZ, yVal, myX1);
                        pointsYMajor[posMaj++] = new SharpDX.Vector3(mydZ, yVal, myX2);

                        if(axisY.m_bCustomTicksEnabled)
                        {
                            // mt is passed by reference, so UpdateCustomTickIndex decides whether
                            // an entry is written and how far the count moves. It is called only
                            // for ticks that passed the range test.
                            UpdateCustomTickIndex(customTickIndicesY, ref mt, dVal, axisY.m_listCustomAxisTicks);
                        }                        
                    }
                }

                // Resize arrays.
                if (pointsYMajor.Length >= posMaj)
                {
                    // Trims the unused slots. For example, 5 ticks with 3 in range shrink the
                    // array from 10 to 6 points, so every pair in the result is a real segment.
                    Array.Resize<SharpDX.Vector3>(ref pointsYMajor, posMaj);
                }
                // Trims the index array to the count UpdateCustomTickIndex reached, which can be
                // fewer than the in-range ticks.
                if(customTickIndicesY.Length != mt)
                {
                    Array.Resize<int>(ref customTickIndicesY, mt);
                }

                // Minor ticks
                if (axisY.mucpg != null)
                {
                    // Minor ticks come straight from axisY.mucpg without going through mtzkz or
                    // mtzky. When mucpg is null, pointsYMinor stays null.
                    int minors = axisY.mucpg.Length;
                    // Allocate calculation arrays
                    pointsYMinor = new SharpDX.Vector3[minors * 2];
                    // posMaj is reused as the write position for the minor array and counts end
                    // points, two per in-range minor tick.
                    posMaj = 0;

                    for (int i = 0; i < minors; i++)
                    {
                        double dVal = axisY.mucpg[i];
                        // If tick inside Y range            
                        if (axisY.m_dMinimum <= dVal && dVal <= axisY.m_dMaximum)
                        {
                            // Minor lines use the same mapping and the same depth span as major
                            // lines, so they lie parallel to them on the wall.
                            yVal = axisY.mucqf(dVal, mydY);

                            // Add render point pair.                                        
                            pointsYMinor[posMaj++] = new SharpDX.Vector3(mydZ, yVal, myX1);
                            pointsYMinor[posMaj++] = new SharpDX.Vector3(mydZ, yVal, myX2);
                        }
                    }

                    // Resize arrays.
                    if (pointsYMinor.Length >= posMaj)
                    {
                        Array.Resize<SharpDX.Vector3>(ref pointsYMinor, posMaj);
                    }
                }
            }

            #endregion


            #region axisZ

            // The Z block mirrors the Y block, with depth and height swapped in the roles they
            // play.
            if (axisZ != null && axisZ.mucrn != null)//calculate ticks only for view3d space
            {                 
                // Major ticks
                double[] majorTicks = axisZ.m_bCustomTicksEnabled ? mtzkz(axisZ.m_listSortedCustomGrids) : mtzky(axisZ);
 
                int majors = majorTicks.Length;
                // Allocate calculation arrays
                mtzkg = mtzkv(axisZ, majors, global::jjkrk.mttmq);
                // Same worst-case sizing as on the Y side: two end points per major Z tick.
                pointsZMajor = new SharpDX.Vector3[majors * 2];
                customTickIndicesZ = new int[majors];
                int posMaj = 0;

                float zVal = 0;

                // Z ticks are mapped against the full view depth, and that result becomes the
                // third coordinate of each point.
                float mydDepth = (float)view3D.m_dimensions.m_dDepth;
                // Z lines run up the wall's height. With a height of 60, each line spans from 30
                // to -30 in the second coordinate.
                float myY1 = (float)(view3D.m_dimensions.m_dHeight / 2);
                float myY2 = -myY1;
                int mt = 0;

                // Y lines
                for (int i = 0; i < majors; i++)
                {
                    double dVal = majorTicks[i];

                    // If tick inside Z range            
                    if (axisZ.m_dMinimum <= dVal && dVal <= axisZ.m_dMaximum)
                    {
                        // The Z coordinate is what axisZ.mucqf returns for the tick value and the
                        // depth. Both end points share it, so each line is vertical on the wall.
                        zVal = axisZ.mucqf(dVal, mydDepth);

                        // Add render point pair.                                        
                        pointsZMajor[posMaj++] = new SharpDX.Vector3(mydZ, myY1, zVal);
                        pointsZMajor[posMaj++] = new SharpDX.Vector3(mydZ, myY2, zVal);

                        if(axisZ.m_bCustomTicksEnabled)
                        {
                            // Custom tick indices for Z are collected the same way as for Y, in
                            // their own array with their own counter.
                            UpdateCustomTickIndex(customTickIndicesZ, ref mt, dVal, axisZ.m_listCustomAxisTicks);
                        }
                    }
                }

                // Resize arrays.
                if (pointsZMajor.Length >= posMaj)
                {
                    Array.Resize<SharpDX.Vector3>(ref pointsZMajor, posMaj);
                }
                // As on the Y side, this shrinks to the count reached, so the array is empty when
                // custom ticks are disabled.
                if(customTickIndicesZ.Length != mt)
                {
                    Array.Resize<int>(ref customTickIndicesZ, mt);
                }
                
                // Minor ticks
                if (axisZ.mucpg != null)
                {
                    int minors = axisZ.mucpg.Length;
                    // Allocate calculation arrays
                    pointsZMinor = new SharpDX.Vector3[minors * 2];
                    // posMaj is reset before the minor pass so minor points start at index 0 of
                    // their own array.
                    posMaj = 0;

                    for (int i = 0; i < minors; i++)
                    {
                        double dVal = axisZ.mucpg[i];

                        // If tick inside Z range            
                        if (axisZ.m_dMinimum <= dVal && dVal <= axisZ.m_dMaximum)
                        {
                            zVal = axisZ.mucqf(dVal, mydDepth);

                            // Add render point pair.                                        
                            pointsZMinor[posMaj++] = new SharpDX.Vector3(mydZ, myY1, zVal);
                            pointsZMinor[posMaj++] = new SharpDX.Vector3(mydZ, myY2, zVal);
                        }
                    }

                    // Resize arrays.
                    if (pointsZMinor.Length >= posMaj)
                    {
                        // After trimming, the length equals twice the number of minor Z ticks
                        // inside the axis range.
                        Array.Resize<SharpDX.Vector3>(ref pointsZMinor, posMaj);
                    }
                }
            }

            #endregion


            #region Return values

            // Results are assigned only at the end. An output is null when its axis was not used,
            // or, for minor points, when that axis has no mucpg.
            majorPointsY = pointsYMajor;
            minorPointsY = pointsYMinor;

            majorPointsZ = pointsZMajor;
            minorPointsZ = pointsZMinor;

            #endregion
        }

        #endregion
    }
}
