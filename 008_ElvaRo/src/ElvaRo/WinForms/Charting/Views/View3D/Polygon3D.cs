using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using SharpDX;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Polygon in 3D.
    /// </summary>
    [Serializable]
    [Description("Polygon in 3D.")]
    public class Polygon3D : TransparencyRenderItem, ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble3D>
    {
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(PointDoubleXYZ), typeof(Polygon3D), new PropertyMetadata(null, OnRotationChanged));
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register(nameof(XAxisBinding), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, OnXAxisBindingChanged));
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register(nameof(YAxisBinding), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, OnYAxisBindingChanged));
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register(nameof(ZAxisBinding), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, OnZAxisBindingChanged));
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(nameof (Material), typeof(Material3D), typeof(Polygon3D), new PropertyMetadata(null, OnMaterialChanged));
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(nameof (Points), typeof(Polygon3DPoint[]), typeof(Polygon3D), new PropertyMetadata(null, OnPointsChanged));
        public static readonly DependencyProperty YMinProperty = DependencyProperty.Register(nameof (YMin), typeof (double), typeof (Polygon3D), new PropertyMetadata(0.0, OnYMinChanged));
        public static readonly DependencyProperty YMaxProperty = DependencyProperty.Register(nameof (YMax), typeof (double), typeof (Polygon3D), new PropertyMetadata(50.0, OnYMaxChanged));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(Polygon3D), new PropertyMetadata(true, OnVisibleChanged));
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.RegisterDependencyProperty<bool, Polygon3D>(nameof(CursorTrackEnabled), true, new PropertyChangedCallback(UserInteractiveObject.CursorTrackEnabledChanged), null, null);
        internal PointDoubleXYZ m_rotation = null;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        internal Material3D m_material = null;
        [NonSerialized]
        internal Polygon3DPoint[] coords;
        /// <summary>
        /// These mirror the defaults of YMinProperty and YMaxProperty and must match them. Setting
        /// a property to the default it already has raises no change callback, so a differing field
        /// would never be updated.
        /// </summary>
        internal double m_dYMin = 0.0;
        internal double m_dYMax = 50.0;
        internal Polygon3DPoint[] m_aPoints = null;
        [NonSerialized]
        internal Axis3DBase mtywy = null;
        [NonSerialized]
        internal Axis3DBase mtywz = null;
        [NonSerialized]
        internal Axis3DBase mtyxa = null;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData mtqyh = null;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData mtyzm = null;
        [NonSerialized]
        internal Matrix natwi = Matrix.Identity;
        [NonSerialized]
        internal int m_iPointCount = 0;
        [NonSerialized]
        internal bool mtyin = true;
        [NonSerialized]
        internal Polygon3DPoint[] shapePoints;
        [NonSerialized]
        internal List<PointDouble2D> points = new List<PointDouble2D>();
        [NonSerialized]
        internal PointFloatXYZ printDocument = new PointFloatXYZ();
        [NonSerialized]
        private View3D m_ownerView = null;
        [NonSerialized]
        private Vector3 m_cameraVector;
        [NonSerialized]
        private Vector3[] m_hitTestPositions = new Vector3[0];
        [NonSerialized]
        private Vector3[] m_hitTestNormals = new Vector3[0];
        internal object m_lockDataPoints = new object();
        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon3D"/>.
        /// </summary>
        public Polygon3D()
        {
            // This constructor skips SetCurrentValue because the property defaults are already
            // Primary. Without an owner, UpdateAxes returns at once, and muegn resolves the axes
            // when the polygon is attached.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            InitializeDefaults();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon3D"/>.
        /// </summary>
        /// <param name="owner">Owner View3D.</param>
        public Polygon3D(View3D owner) : base(owner)
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            // The fields are assigned first so the change callbacks triggered here see equal
            // values and return without doing work.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            InitializeDefaults();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon3D"/>.
        /// </summary>
        /// <param name="owner">Owner View3D.</param>
        /// <param name="xAxis">X-axis binding.</param>
        /// <param name="yAxis">Y-axis binding.</param>
        /// <param name="zAxis">Z-axis binding.</param>
        public Polygon3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;

            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            InitializeDefaults();
        }
        private void InitializeDefaults()
        {
            CreateMaterial();
            CreateRotation();
            UpdateAxes();
        }
        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_material != null)
                {
                    m_material.Dispose();
                }
                if (printDocument != null)
                {
                    printDocument.Dispose();
                }
                mtuov();
            }
            // The references are cleared whether or not disposing is true; only the disposing path
            // calls Dispose on them.
            m_rotation = null;
            m_material = null;
            printDocument = null;
            base.Dispose(disposing);
        }
        private void CreateMaterial()
        {
            m_material = new Material3D(this);
            // m_material is assigned first so OnMaterialChanged, triggered by SetCurrentValue,
            // finds the same instance and returns instead of disposing it and creating another.
            SetCurrentValue(MaterialProperty, m_material);
        }
        private void CreateRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(RotationProperty, m_rotation);
        }
        private void SetRotation(PointDoubleXYZ rotation)
        {
            // The polygon owns its rotation. A replaced instance is disposed, and a null value is
            // replaced by a new zero rotation, so m_rotation is still set after any property
            // change.
            if (m_rotation != null && m_rotation != rotation)
            {
                m_rotation.Dispose();
            }
            m_rotation = rotation;
            if (m_rotation != null)
            {
                m_rotation.ChangeParentChartNode(this);
            }
            else
            {
                CreateRotation();
            }
        }
        private void SetXAxisBinding(Axis3DBinding binding)
        {
            m_xAxisBinding = binding;

            // Without an owner only the binding is stored, and UpdateAxes resolves the axis later.
            if (m_Parent == null)
            {
                return;
            }

            View3D owner = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                mtywy = owner.m_XAxisPrimary3D;
            }
            else
            {
                mtywy = owner.m_XAxisSecondary3D;
            }
        }
        private void SetYAxisBinding(Axis3DBinding binding)
        {
            m_yAxisBinding = binding;

            if (m_Parent == null)
            {
                return;
            }

            View3D owner = m_Parent as View3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                mtywz = owner.m_YAxisPrimary3D;
            }
            else
            {
                mtywz = owner.m_YAxisSecondary3D;
            }
        }
        internal override void ImplDispose(ChartNode node)
        {
            if (m_bIsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_view3D.m_listPolygons != null)
            {
                m_Parent.Chart.m_view3D.m_listPolygons.Remove(((Polygon3D)node));
            }
        }
        private void SetZAxisBinding(Axis3DBinding binding)
        {
            m_zAxisBinding = binding;

            if (m_Parent == null)
            {
                return;
            }

            View3D owner = m_Parent as View3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                mtyxa = owner.m_ZAxisPrimary3D;
            }
            else
            {
                mtyxa = owner.m_ZAxisSecondary3D;
            }
        }
        private void SetMaterial(Material3D material)
        {
            // This follows the same ownership rule as SetRotation: the old material is disposed
            // when replaced, and null falls back to a new default material.
            if (m_material != null && m_material != material)
            {
                m_material.Dispose();
            }
            m_material = material;
            if (m_material != null)
            {
                m_material.ChangeParentChartNode(this);
            }
            else
            {
                CreateMaterial();
            }
        }
        private void SetPoints(Polygon3DPoint[] points)
        {
            lock (m_lockDataPoints)
            {
                m_aPoints = points;
                RemoveDuplicatePoints();
                if (m_aPoints != null)
                {
                    // mtrbu holds the count after duplicate removal. The vertex builder,
                    // TriangulateCap and the cursor readout rely on it rather than on the length
                    // of the array that was passed in.
                    m_iPointCount = m_aPoints.Length;
                }
                else
                {
                    m_iPointCount = 0;
                }
                mtuov();
            }
        }
        /// <summary>
        /// Clear polygon.
        /// </summary>
        public void Clear()
        {
            // SetPoints does not push an empty array back to the property, so it is set here.
            // OnPointsChanged then finds the same reference and returns.
            SetPoints(new Polygon3DPoint[0]);
            SetCurrentValue(PointsProperty, m_aPoints);
        }
        /// <summary>
        /// Only consecutive points with equal X and Z are dropped. A repeat that is not adjacent is
        /// kept, and so is a last point equal to the first. For (0,0), (0,0), (1,0), (0,0) the
        /// result is (0,0), (1,0), (0,0).
        /// </summary>
        private void RemoveDuplicatePoints()
        {
            if (m_aPoints == null)
            {
                return;
            }
            if (m_aPoints.Length == 0)
            {
                return;
            }

            int iNumOfPoints = m_aPoints.Length;
            List<Polygon3DPoint> listPoints = new List<Polygon3DPoint>(iNumOfPoints);
            listPoints.Add(m_aPoints[0]);

            double prev_x = m_aPoints[0].m_X;
            double prev_z = m_aPoints[0].m_Z;

            for (int i = 1; i < iNumOfPoints; i++)
            {
                if (prev_x == m_aPoints[i].m_X && prev_z == m_aPoints[i].m_Z)
                {
                    continue;
                }
                prev_x = m_aPoints[i].m_X;
                prev_z = m_aPoints[i].m_Z;
                listPoints.Add(m_aPoints[i]);
            }

            // Whenever the input has points, m_aPoints is replaced by a new array, so Points then
            // returns the filtered copy and not the caller's array. Pushing it back with
            // SetCurrentValue re-enters OnPointsChanged, which returns at once because m_aPoints
            // already holds the same reference.
            m_aPoints = listPoints.ToArray();
            SetCurrentValue(PointsProperty, m_aPoints);
        }
        internal void mtuov()
        {
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtqyh);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtyzm);
            mtyin = true;
            shapePoints = null;
        }
        internal void mtyqa()
        {
            View3D view = m_Parent as View3D;
            if (view == null || view.m_Chart == null || view.m_Chart.m_rd == null)
            {
                return;
            }

            // Axis references stay null while the polygon has no owner, because UpdateAxes and the
            // axis setters return early then. They are filled here on the first build.
            if (mtywy == null || mtywz == null || mtyxa == null)
            {
                UpdateAxes();
            }

            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtqyh);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtyzm);
            // Fewer than three points cannot form a cap. The check comes after the mtqyh call so
            // that call happens even when no new mesh is built; mtyin is not cleared in that case.
            if (m_aPoints == null || m_aPoints.Length < 3)
            {
                return;
            }

            UpdateLocalPoints(view);
            bool triangulationIsFlipped = TriangulateCap();
            // Sized for the worst case. Each cap triangle is written twice, once at topY and once
            // at bottomY, giving 6 vertices per triangle, which is mtyzo.Length * 2 since mtyzo
            // holds 3 entries per triangle. Each outline edge becomes two wall triangles of 6
            // vertices, and there are at most mtrbu edges. An open square of 4 points with 2 cap
            // triangles needs 6 * 2 + 4 * 6 = 36 vertices.
            ElvaRo.RenderingDefinitions.PointDouble3D[] vertices = new ElvaRo.RenderingDefinitions.PointDouble3D[shapePoints.Length * 2 + m_iPointCount * 6];
            int vertexIndex = 0;
            // mtyzo holds three entries per triangle; the integer division drops any remainder.
            int triangleCount = shapePoints.Length / 3;
            float centerY = printDocument.m_fY;
            // Heights are taken relative to the center Y in mtyzp because mtqck translates the
            // mesh by mtyzp, so vertices are local to the polygon center. If YMin maps to 0 and
            // YMax to 40, the center is 20, bottomY is -20 and topY is 20.
            float bottomY = mtywz.AxisValueToCoord(m_dYMin, view.m_dimensions.m_dHeight) - centerY;
            float topY = mtywz.AxisValueToCoord(m_dYMax, view.m_dimensions.m_dHeight) - centerY;
            for (int i = 0; i < triangleCount; i++)
            {
                // The top cap takes each triangle in the order 0, 2, 1 and the bottom cap in the
                // order 0, 1, 2, so the two caps wind opposite ways and face away from each other.
                vertices[vertexIndex].X = shapePoints[i * 3].m_X;
                vertices[vertexIndex].Y = topY;
                vertices[vertexIndex].Z = shapePoints[i * 3].m_Z;
                vertexIndex++;

                vertices[vertexIndex].X = shapePoints[i * 3 + 2].m_X;
                vertices[vertexIndex].Y = topY;
                vertices[vertexIndex].Z = shapePoints[i * 3 + 2].m_Z;
                vertexIndex++;

                vertices[vertexIndex].X = shapePoints[i * 3 + 1].m_X;
                vertices[vertexIndex].Y = topY;
                vertices[vertexIndex].Z = shapePoints[i * 3 + 1].m_Z;
                vertexIndex++;

                vertices[vertexIndex].X = shapePoints[i * 3].m_X;
                vertices[vertexIndex].Y = bottomY;
                vertices[vertexIndex].Z = shapePoints[i * 3].m_Z;
                vertexIndex++;

                vertices[vertexIndex].X = shapePoints[i * 3 + 1].m_X;
                vertices[vertexIndex].Y = bottomY;
                vertices[vertexIndex].Z = shapePoints[i * 3 + 1].m_Z;
                vertexIndex++;

                vertices[vertexIndex].X = shapePoints[i * 3 + 2].m_X;
                vertices[vertexIndex].Y = bottomY;
                vertices[vertexIndex].Z = shapePoints[i * 3 + 2].m_Z;
                vertexIndex++;
            }

            for (int i = 0; i < m_iPointCount - 1; i++)
            {
                vertices[vertexIndex].X = coords[i].m_X;
                vertices[vertexIndex].Y = bottomY;
                vertices[vertexIndex].Z = coords[i].m_Z;
                vertexIndex++;

                // When TriangulateCap reports the outline as flipped, the second and third
                // vertices of each wall triangle are swapped. This keeps the walls wound the same
                // way as the caps whatever direction the input runs.
                if (triangulationIsFlipped)
                {
                    vertices[vertexIndex].X = coords[i].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[i].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;
                }
                else
                {
                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[i].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[i].m_Z;
                    vertexIndex++;
                }

                vertices[vertexIndex].X = coords[i].m_X;
                vertices[vertexIndex].Y = topY;
                vertices[vertexIndex].Z = coords[i].m_Z;
                vertexIndex++;

                if (triangulationIsFlipped)
                {
                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;
                }
                else
                {
                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[i + 1].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[i + 1].m_Z;
                    vertexIndex++;
                }
            }

            // The walls between consecutive points cover mtrbu - 1 edges. The edge from the last
            // point back to the first is added only when the outline is open; a closed outline
            // already ends on its starting point, so this edge would have zero length.
            if (m_aPoints[0].m_X != m_aPoints[m_iPointCount - 1].m_X || m_aPoints[0].m_Z != m_aPoints[m_iPointCount - 1].m_Z)
            {
                int lastIndex = m_iPointCount - 1;
                vertices[vertexIndex].X = coords[lastIndex].m_X;
                vertices[vertexIndex].Y = bottomY;
                vertices[vertexIndex].Z = coords[lastIndex].m_Z;
                vertexIndex++;

                if (triangulationIsFlipped)
                {
                    vertices[vertexIndex].X = coords[lastIndex].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[lastIndex].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;
                }
                else
                {
                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[lastIndex].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[lastIndex].m_Z;
                    vertexIndex++;
                }

                vertices[vertexIndex].X = coords[lastIndex].m_X;
                vertices[vertexIndex].Y = topY;
                vertices[vertexIndex].Z = coords[lastIndex].m_Z;
                vertexIndex++;

                if (triangulationIsFlipped)
                {
                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;
                }
                else
                {
                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = bottomY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;

                    vertices[vertexIndex].X = coords[0].m_X;
                    vertices[vertexIndex].Y = topY;
                    vertices[vertexIndex].Z = coords[0].m_Z;
                    vertexIndex++;
                }
            }

            // When the first and last points coincide no closing wall is written, so 6 slots stay
            // unused and are trimmed here; the renderer receives only written vertices.
            if (vertexIndex != vertices.Length)
            {
                Array.Resize(ref vertices, vertexIndex);
            }

            if (m_ownerView == null)
            {
                m_ownerView = m_Parent as View3D;
            }

            if (m_ownerView != null && m_ownerView.m_camera != null)
            {
                m_cameraVector = m_ownerView.m_camera.relativeViewPos;
            }

            int colorArgb = m_material.m_3DMaterial.m_diffuseColor.ToArgb();
            // RebuildDrawData: the material values are copied into the draw data.
            RenderingEngineBase.Material materialParams = new RenderingEngineBase.Material();
            materialParams.m_ambientColor = m_material.m_3DMaterial.m_ambientColor;
            materialParams.m_diffuseColor = m_material.m_3DMaterial.m_diffuseColor;
            materialParams.m_emissiveColor = m_material.m_3DMaterial.m_emissiveColor;
            materialParams.m_specularColor = m_material.m_3DMaterial.m_specularColor;
            materialParams.m_fSpecularPower = (float)m_material.SpecularPower;
            mtqyh = m_Chart.m_rd.MakePolygon3DDrawData(vertices, colorArgb, materialParams, out mtyzm);
            m_transparencyRenderpass = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles; // m_bRequireOrderingOfTriangles
            mtyin = false;
        }
        private void UpdateLocalPoints(View3DBase view)
        {
            int pointCount = m_aPoints != null ? m_aPoints.Length : 0;
            if (pointCount < 1)
            {
                coords = null;
            }
            if (view == null || pointCount < 1)
            {
                return;
            }
            PointDouble3D[] sourcePoints = new PointDouble3D[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                sourcePoints[i].X = m_aPoints[i].m_X;
                sourcePoints[i].Z = m_aPoints[i].m_Z;
            }

            Vector3[] transformed = view.PointArrayDoubleToCoordW(sourcePoints, mtywy, mtywz, mtyxa, pointCount);
            float minX = float.MaxValue;
            float minZ = float.MaxValue;
            float maxX = float.MinValue;
            float maxZ = float.MinValue;
            for (int i = 0; i < pointCount; i++)
            {
                if (transformed[i].X < minX)
                {
                    minX = transformed[i].X;
                }
                if (maxX < transformed[i].X)
                {
                    maxX = transformed[i].X;
                }
                if (transformed[i].Z < minZ)
                {
                    minZ = transformed[i].Z;
                }
                if (maxZ < transformed[i].Z)
                {
                    maxZ = transformed[i].Z;
                }
            }

            // Center of the bounding box in the X-Z plane. Points are stored relative to it so the
            // rotation in mtyzx turns the polygon about its own center. Transformed X values from
            // 10 to 30 give centerX 20 and local X from -10 to 10.
            float centerX = (minX + maxX) / 2;
            float centerZ = (minZ + maxZ) / 2;
            coords = new Polygon3DPoint[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                coords[i].m_X = transformed[i].X - centerX;
                coords[i].m_Z = transformed[i].Z - centerZ;
            }

            float centerY = (mtywz.AxisValueToCoord(m_dYMin, view.m_dimensions.m_dHeight) + mtywz.AxisValueToCoord(m_dYMax, view.m_dimensions.m_dHeight)) / 2;
            if (printDocument != null)
            {
                printDocument.Dispose();
            }

            // A new mtyzp is made on each call and the old one is disposed above. It is the
            // translation used by mtyzx and the offset added back in mtyxy.
            printDocument = new PointFloatXYZ(this, centerX, centerY, centerZ);
        }
        internal void mtyxy<TList>(ref TList list) where TList : IList<Vector3>
        {
            View3D owner = m_Parent as View3D;
            if (owner == null)
            {
                return;
            }

            UpdateLocalPoints(owner);
            if (coords == null)
            {
                return;
            }

            float bottomY = mtywz.AxisValueToCoord(m_dYMin, owner.m_dimensions.m_dHeight);
            float topY = mtywz.AxisValueToCoord(m_dYMax, owner.m_dimensions.m_dHeight);
            for (int i = 0; i < coords.Length; i++)
            {
                // Unlike mtyqa, this adds the center back and uses absolute heights, so the list
                // receives world positions of the unrotated outline: one top and one bottom vertex
                // per point.
                list.Add(new Vector3((float)(coords[i].m_X + printDocument.X), topY, (float)(coords[i].m_Z + printDocument.Z)));
                list.Add(new Vector3((float)(coords[i].m_X + printDocument.X), bottomY, (float)(coords[i].m_Z + printDocument.Z)));
            }
        }
        internal void mtyzx(View3D view)
        {
            if (printDocument != null)
            {
                // Rotation values are in degrees. Yaw comes from the Y component, pitch from X and
                // roll from Z. A Y rotation of 90 becomes PI / 2 radians of yaw.
                Matrix rotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));
                Matrix scaling = Matrix.Scaling(1f, 1f, 1f);
                // With SharpDX row-vector matrices this scales first, then rotates about the local
                // origin, which is the polygon center, then translates to the center position.
                // Swapping the order would rotate the polygon about the view origin instead.
                natwi = scaling * rotation * Matrix.Translation(printDocument.m_fX, printDocument.m_fY, printDocument.m_fZ);
            }
            // Runs after mtqck is rebuilt so mtyzz passes the current world matrix along with the
            // hit-test arrays.
            mtyzz();
        }
        private bool TriangulateCap()
        {
            PointDouble2D[] points2D = new PointDouble2D[m_iPointCount];
            for (int i = 0; i < m_iPointCount; i++)
            {
                points2D[i].m_X = coords[i].m_X;
                points2D[i].m_Y = coords[i].m_Z;
            }

            points.Clear();
            bool flipped = false;
            MapConverter mapConverter = new MapConverter(true);
            // Z is passed as the 2D Y coordinate and copied back into m_Z, so triangulation works
            // in the X-Z plane. mtyzn is a reused buffer and is emptied both before and after.
            mapConverter.Triangulate(points2D, points, out flipped); // TriangulatePolygon
            int count = points.Count;
            shapePoints = new Polygon3DPoint[count];
            for (int i = 0; i < count; i++)
            {
                shapePoints[i].m_X = points[i].m_X;
                shapePoints[i].m_Z = points[i].m_Y;
            }
            points.Clear();
            return flipped;
        }
        private void UpdateAxes()
        {
            if (m_Parent == null)
            {
                return;
            }

            View3D owner = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                mtywy = owner.m_XAxisPrimary3D;
            }
            else
            {
                mtywy = owner.m_XAxisSecondary3D;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                mtywz = owner.m_YAxisPrimary3D;
            }
            else
            {
                mtywz = owner.m_YAxisSecondary3D;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                mtyxa = owner.m_ZAxisPrimary3D;
            }
            else
            {
                mtyxa = owner.m_ZAxisSecondary3D;
            }
        }
        internal void mtyzz()
        {
            if (mtqyh == null || m_Chart == null || m_Chart.m_rd == null)
            {
                return;
            }

            m_Chart.m_rd.UpdatePolygon3DMousePoints(mtqyh, ref natwi, ref m_hitTestPositions, ref m_hitTestNormals);
        }
        /// <summary>
        /// Material values are read into the render call when the mesh is built, so a change
        /// reported by the material invalidates the mesh. The notification is then passed on with
        /// this polygon as sender.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object value, uint changeFlags, string propertyName)
        {
            if (sender is Material3D)
            {
                mtuov();
            }
            base.ExecPropertyChanged(this, value, changeFlags, propertyName);
        }

        /// <param name="owner">New owner node.</param>
        /// <returns><b>True</b> if changes were made.</returns>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            // A change of owner, or of the rotation's owner, marks the mesh for rebuild. Axes are
            // re-resolved every time because they are taken from the owning view.
            bool retVal = base.ChangeParentChartNode(owner);
            if (m_rotation != null)
            {
                retVal |= m_rotation.ChangeParentChartNode(this);
            }
            if (retVal)
            {
                mtyin = true;
            }
            UpdateAxes();
            return retVal;
        }
        /// <summary>
        /// Gets Position Over
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="useDIP">Coordinates are given in device independent pixels.</param>
        /// <returns><b>True</b> if the position is over the polygon.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_Chart == null)
                return false;
            if (!m_bUserInteraction)
                return false;
            if (m_Chart.lmtbs == null)
                return false;
            // The conversion must happen before the ray is built, because the ray uses the
            // converted x and y.
            if (useDIP)
                UserInteractiveObject.DipToPixels(ref x, ref y);

            Ray ray = m_Chart.lmtbs.CreatePickRay(new Vector2(x, y));
            float distance = 0f;
            Vector3 hitPoint;
            bool isOver = mtyxx(x, y, ray, out distance, out hitPoint);
            return isOver;
        }
        internal bool mtyxx(int x, int y, Ray ray, out float distance, out Vector3 hitPoint)
        {
            // On a miss, distance stays at float.MaxValue and hitPoint is all NaN, so callers must
            // rely on the return value.
            distance = float.MaxValue;
            hitPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            if (mtqyh == null)
            {
                return false;
            }
            // Hit testing runs when either user interaction or cursor tracking is on, so the data
            // cursor works even when IsPositionOver returns false because interaction is off.
            if (!m_bUserInteraction && !m_bEnableCursorTracking)
            {
                return false;
            }
            if (ChartExtensions.IsValid(m_Chart, false)) // IsValidRef(false)
            {
                if (m_Chart.m_rd != null && m_Chart.m_rd.IsPositionOverDrawData(mtqyh, x, y, ray, m_hitTestPositions, m_hitTestNormals, out distance, out hitPoint, false))
                {
                    return true;
                }
            }

            return false;
        }
        PointDouble3D ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble3D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat position, ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, out ElvaRo.WinForms.Charting.PointFloat nearestPosition, out float distanceSquared)
        {
            nearestPosition = ElvaRo.WinForms.Charting.PointFloat.NaN;
            distanceSquared = float.MaxValue;
            // A polygon with no points, a hidden one, or one with tracking off returns NaN. A
            // miss further down returns a NaN point instead.
            if (m_iPointCount < 1 || !m_bVisible || !m_bEnableCursorTracking)
            {
                return PointDouble3D.NaN;
            }

            View3D owner = m_Parent as View3D;
            Ray ray = m_Chart.lmtbs.CreatePickRay(new Vector2(position.X, position.Y));
            float distance;
            Vector3 hitPoint;
            if (mtyxx((int)position.X, (int)position.Y, ray, out distance, out hitPoint))
            {
                // The reported position is the query position itself, and distanceSquared is the
                // square of the distance returned by mtyxx.
                nearestPosition = position;
                distanceSquared = distance * distance;
                PointDouble3D value = owner.dgndu(mtywy as AxisX3D, mtywz as AxisY3D, mtyxa as AxisZ3D, hitPoint);
                return value;
            }
            return new PointDouble3D(double.NaN, double.NaN, double.NaN);
        }
        internal virtual bool HandleDeviceButtonUp(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray ray, ElvaRo.Common.InternalEnums.PositionOverStatus overState)
        {
            if (!m_bUserInteraction)
            {
                m_eInteraction = InteractionState.Idle;
                return false;
            }

            if (m_Parent == null || m_Chart == null || m_Chart.m_rd == null)
            {
                return false;
            }

            m_tievent = args;
            m_enumInputWhat = eventType;
            ElvaRo.RenderingDefinitions.Double2 mousePosition = m_Chart.lmtfd;
            int mouseX = (int)mousePosition.X;
            int mouseY = (int)mousePosition.Y;
            m_bFireUserInteractiveEvent = false;
            // For move events the current position also becomes the last position. For other
            // events the previous position is kept as the last one.
            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                m_iMouseXPrev = mouseX;
                m_iMouseYPrev = mouseY;
            }
            else
            {
                m_iMouseXPrev = m_iMouseX;
                m_iMouseYPrev = m_iMouseY;
            }
            m_iMouseX = mouseX;
            m_iMouseY = mouseY;
            m_eInteractionPrev = m_eInteraction;
            // Only ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown runs a hit test; the other two states set the over flag directly.
            if (overState == default(ElvaRo.Common.InternalEnums.PositionOverStatus))
            {
                m_bMouseOverItem = true;
            }
            if (overState == ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
            {
                m_bMouseOverItem = false;
            }
            if (overState == ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
            {
                float distance = 0f;
                Vector3 hitPoint;
                m_bMouseOverItem = mtyxx(m_iMouseX, m_iMouseY, ray, out distance, out hitPoint);
            }
            if (m_bMouseOverItem)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }
            // The return value and mtwly report whether HandleOver or HandleNotOver changed the
            // interaction state.
            m_bFireUserInteractiveEvent |= !(m_eInteractionPrev == m_eInteraction);
            return !(m_eInteractionPrev == m_eInteraction);
        }
        /// <summary>
        /// Returns string representation of the item.
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Gets or sets rotation of polygon. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotation of polygon. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            set
            {
                SetValue(RotationProperty, value);
            }
            get
            {
                return (PointDoubleXYZ)GetValue(RotationProperty);
            }
        }
        /// <summary>
        /// Gets or sets X axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        public Axis3DBinding XAxisBinding
        {
            set
            {
                SetValue(XAxisBindingProperty, value);
            }
            get
            {
                return (Axis3DBinding)GetValue(XAxisBindingProperty);
            }
        }
        /// <summary>
        /// Gets or sets Y axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        public Axis3DBinding YAxisBinding
        {
            set
            {
                SetValue(YAxisBindingProperty, value);
            }
            get
            {
                return (Axis3DBinding)GetValue(YAxisBindingProperty);
            }
        }
        /// <summary>
        /// Gets or sets Z axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        public Axis3DBinding ZAxisBinding
        {
            set
            {
                SetValue(ZAxisBindingProperty, value);
            }
            get
            {
                return (Axis3DBinding)GetValue(ZAxisBindingProperty);
            }
        }
        /// <summary>
        /// Gets or sets material. This is a dependency property.
        /// </summary>
        [Description("Gets or sets material. This is a dependency property.")]
        public Material3D Material
        {
            set
            {
                SetValue(MaterialProperty, value);
            }
            get
            {
                return (Material3D)GetValue(MaterialProperty);
            }
        }
        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public Polygon3DPoint[] Points
        {
            set
            {
                SetValue(PointsProperty, value);
            }
            get
            {
                return (Polygon3DPoint[])GetValue(PointsProperty);
            }
        }
        /// <summary>
        /// Gets or sets YMin. This is a dependency property.
        /// </summary>
        [Description("Gets or sets YMin. This is a dependency property.")]
        public double YMin
        {
            set
            {
                SetValue(YMinProperty, value);
            }
            get
            {
                return (double)GetValue(YMinProperty);
            }
        }
        /// <summary>
        /// Gets or sets YMax. This is a dependency property.
        /// </summary>
        [Description("Gets or sets YMax. This is a dependency property.")]
        public double YMax
        {
            set
            {
                SetValue(YMaxProperty, value);
            }
            get
            {
                return (double)GetValue(YMaxProperty);
            }
        }
        /// <summary>
        /// Gets or sets if polygon is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if polygon is visible. This is a dependency property.")]
        public bool Visible
        {
            set
            {
                SetValue(VisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
        }
        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            set
            {
                SetValue(CursorTrackEnabledProperty, value);
            }
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
        }
        internal static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
            if (polygon.m_rotation == newValue)
            {
                return;
            }

            polygon.SetRotation(newValue);
            polygon.InvalidateChart(0u);
        }
        internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            if (polygon.m_xAxisBinding == newValue)
            {
                return;
            }

            polygon.SetXAxisBinding(newValue);
            polygon.InvalidateChart(96u);
        }
        internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            if (polygon.m_yAxisBinding == newValue)
            {
                return;
            }

            polygon.SetYAxisBinding(newValue);
            polygon.InvalidateChart(4192u);
        }
        internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            if (polygon.m_zAxisBinding == newValue)
            {
                return;
            }

            polygon.SetZAxisBinding(newValue);
            polygon.InvalidateChart(96u);
        }
        internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            Material3D newValue = (Material3D)e.NewValue;
            if (polygon.m_material == newValue)
            {
                return;
            }

            polygon.SetMaterial(newValue);
            polygon.mtuov();
            polygon.InvalidateChart(0u);
        }
        internal static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            Polygon3DPoint[] newValue = (Polygon3DPoint[])e.NewValue;
            // This is a reference comparison: editing the elements of the current array in place
            // and setting it again does not rebuild.
            if (polygon.m_aPoints == newValue)
            {
                return;
            }

            polygon.SetPoints(newValue);
            polygon.InvalidateChart(32u);
        }
        internal static void OnYMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            double newValue = (double)e.NewValue;
            if (polygon.m_dYMin == newValue)
            {
                return;
            }

            polygon.m_dYMin = newValue;
            // The Y limits are built into the vertex heights, so a change invalidates the mesh.
            polygon.mtuov();
            polygon.InvalidateChart(0u);
        }
        internal static void OnYMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            double newValue = (double)e.NewValue;
            if (polygon.m_dYMax == newValue)
            {
                return;
            }

            polygon.m_dYMax = newValue;
            polygon.mtuov();
            polygon.InvalidateChart(0u);
        }
        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D polygon = (Polygon3D)d;
            bool newValue = (bool)e.NewValue;
            if (polygon.m_bVisible == newValue)
            {
                return;
            }

            // Only the flag changes here; the mesh is kept.
            polygon.m_bVisible = newValue;
            polygon.InvalidateChart(0u);
        }
        private struct PickInfo
        {
            public Vector3 m_start;
            public Vector3 m_end;
            public int m_index;
        }
    }
}
