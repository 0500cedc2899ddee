/*
 * Places a rectangle in a 3D view from a center, a rotation in degrees and a width and height, and
 * builds, positions, hit-tests and tracks pointer state for its draw data. The center, rotation,
 * size and fill child objects are attached to this item through rjxjy and report changes back
 * through rjxjx. Those reports and several setters raise rjslc, and rjsrt then rebuilds the draw
 * data through the view's renderer and clears the flag. The axis fields rjswk, rjswl and rjswm are
 * resolved from the owning View3D according to the binding settings, and they must be set before
 * rjsyi or rjsxk convert the center into view coordinates. rjsyi builds the world matrix and
 * passes it, together with the hit-test arrays, to the renderer; rjsxj later uses those arrays to
 * intersect a pointer ray.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.TypeConverters;
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Rectangle in 3D.")]
    public class Rectangle3D : TransparencyRenderItem
    {
        /// <summary>
        /// Center in axis values; each component is converted by its own bound axis in rjsyi and
        /// rjsxk, not used as a raw position.
        /// </summary>
        internal PointDoubleXYZ m_center;
        /// <summary>
        /// Rotation in degrees: X feeds pitch, Y feeds yaw and Z feeds roll of
        /// RotationYawPitchRoll.
        /// </summary>
        internal PointDoubleXYZ m_rotation;
        internal RectangleFill m_rectangleFill;
        /// <summary>
        /// Width and height used both for the renderer geometry in rjsrt and for the corner offsets
        /// in rjsxk; the default is 10 by 10.
        /// </summary>
        internal SizeDoubleXY m_size;
        /// <summary>
        /// Primary selects the view's primary axis; any other value falls through to the secondary
        /// axis in every resolving method.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        /// <summary>
        /// The X, Y and Z axes resolved from the owner for the three bindings, or null while there
        /// is no owner; deserialization does not run field initializers, so OnDeserialized restores
        /// the fields below.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase rjswk;
        [NonSerialized]
        internal Axis3DBase rjswl;
        [NonSerialized]
        internal Axis3DBase rjswm;
        /// <summary>
        /// Renderer draw data. It is released through xtozs.rjorp before each rebuild; while it is
        /// null, rjsyk and rjsxj return without doing any work.
        /// </summary>
        [NonSerialized]
        internal xtozs rjmaa;
        /// <summary>
        /// World matrix from rjsyi; it starts as and is reset to identity until rjsyi runs.
        /// </summary>
        [NonSerialized]
        internal Matrix rjleh = Matrix.Identity;
        /// <summary>
        /// Starts true so the first rjsrt builds draw data; it is raised again by size, fill and
        /// owner changes and by FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal bool rjslc = true;
        [NonSerialized]
        private Vector3[] m_hitTestVertices = new Vector3[0];
        [NonSerialized]
        private Vector3[]
        m_hitTestVectors = new Vector3[0];

        /// <summary>
        /// Without an owner the axes cannot be resolved yet; rjxjy or rjsrt resolves them later
        /// through UpdateAxes.
        /// </summary>
        public Rectangle3D()
        {
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;
            this.Construct();
        }

        public Rectangle3D(View3D owner) : base(owner)
        {
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;
            this.Construct();
        }

        /// <summary>
        /// Lets each axis be bound separately; the bindings are stored before Construct runs.
        /// </summary>
        public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;
            this.Construct();
        }

        /// <summary>
        /// Called from every constructor, so an override runs before the body of a derived
        /// constructor and cannot rely on its fields.
        /// </summary>
        protected virtual void Construct()
        {
            this.CreateCenter();
            this.CreateRotation();
            this.CreateFill();
            this.CreateSize();
        }

        /// <summary>
        /// Child objects are disposed only on the disposing path, but the references are dropped on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_rotation != null)
                {
                    this.m_rotation.Dispose();
                }


                if (this.m_center != null)
                {
                    this.m_center.Dispose();
                }


                if (this.m_size != null)
                {
                    this.m_size.Dispose();
                }


                if (this.m_rectangleFill != null)
                {
                    this.m_rectangleFill.Dispose();
                }
            }


            this.m_rotation = null;
            this.m_center = null;
            this.m_size = null;
            base.Dispose(disposing);
        }

        private void CreateCenter()
        {
            this.m_center = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
        }

        private void CreateRotation()
        {
            this.m_rotation = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
        }

        private void CreateFill()
        {
            this.m_rectangleFill = new RectangleFill(this);
        }

        private void CreateSize()
        {
            this.m_size = new SizeDoubleXY(this, 10.0, 10.0);
        }

        /// <summary>
        /// A null value is replaced by a new origin point, so Center never reads null; a non-null
        /// point is attached to this item through rjxjy.
        /// </summary>
        private void SetCenter(PointDoubleXYZ value)
        {
            this.m_center = value;


            if (this.m_center != null)
            {
                this.m_center.rjxjy(this);


                return;
            }


            this.CreateCenter();
        }

        private void SetRotation(PointDoubleXYZ value)
        {
            this.m_rotation = value;


            if (this.m_rotation != null)
            {
                this.m_rotation.rjxjy(this);


                return;
            }


            this.CreateRotation();
        }

        private void SetFill(RectangleFill value)
        {
            this.m_rectangleFill = value;


            if (this.m_rectangleFill != null)
            {
                this.m_rectangleFill.rjxjy(this);


                return;
            }


            this.CreateFill();
        }

        /// <summary>
        /// Unlike the other setters, this also raises rjslc, because the size is passed to the
        /// renderer in rjsrt rather than only to the matrix.
        /// </summary>
        private void SetSize(SizeDoubleXY value)
        {
            this.m_size = value;


            if (this.m_size != null)
            {
                this.m_size.rjxjy(this);
            }
            else
            {
                this.CreateSize();
            }


            this.rjslc = true;
        }

        /// <summary>
        /// Without an owner only the binding is stored; UpdateAxes in rjxjy resolves the axis once
        /// the item is attached.
        /// </summary>
        private void SetXAxisBinding(Axis3DBinding value)
        {
            this.m_xAxisBinding = value;


            if (this.rjqpt == null)
            {
                return;
            }


            View3D view = this.rjqpt as View3D;
            
            if (this.m_xAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswk = view.m_XAxisPrimary3D;


                return;
            }


            this.rjswk = view.m_XAxisSecondary3D;
        }

        private void SetYAxisBinding(Axis3DBinding value)
        {
            this.m_yAxisBinding = value;


            if (this.rjqpt == null)
            {
                return;
            }


            View3D view = this.rjqpt as View3D;
            
            if (this.m_yAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswl = view.m_YAxisPrimary3D;


                return;
            }


            this.rjswl = view.m_YAxisSecondary3D;
        }

        private void SetZAxisBinding(Axis3DBinding value)
        {
            this.m_zAxisBinding = value;


            if (this.rjqpt == null)
            {
                return;
            }


            View3D view = this.rjqpt as View3D;
            
            if (this.m_zAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswm = view.m_ZAxisPrimary3D;


                return;
            }


            this.rjswm = view.m_ZAxisSecondary3D;
        }

        /// <summary>
        /// Needs a view with a renderer; otherwise nothing is released and the flag stays as it is.
        /// It frees the draw data and the fill's handle and marks the item for a rebuild.
        /// </summary>
        public virtual void FreeDrawData()
        {
            View3D view = this.rjqpt as View3D;
            
            if (view == null || view.rjleg == null || view.rjleg.m_rd == null)
            {
                return;
            }


            xtozs.rjorp(ref this.rjmaa);
            this.rjslc = true;


            // A negative handle means nothing is held; the fill resets it to -1 on dispose.
            if (0 <= this.m_rectangleFill.rjlth)
            {
                xtoyp.rjokw(this.rjleg, ref this.m_rectangleFill.rjlth);
            }
        }

        /// <summary>
        /// Rebuilds draw data from the current size and fill. It does nothing until the owning view
        /// has a renderer.
        /// </summary>
        internal void rjsrt()
        {
            View3D view = this.rjqpt as View3D;
            
            if (view == null || view.rjleg == null || view.rjleg.m_rd == null)
            {
                return;
            }


            // Covers items created before they had an owner, whose axes were never resolved.
            if (this.rjswk == null || this.rjswl == null || this.rjswm == null)
            {
                this.UpdateAxes();
            }


            // The previous draw data is released first, so rjxag receives a freed reference.
            xtozs.rjorp(ref this.rjmaa);
            // The layout is reduced to two cases: Stretched maps to xtouh.rjubx, and every other
            // layout maps to xtouh.rjuby. The image size comes from the fill's rjqpg and rjqph.
            view.rjleg.m_rd.rjxag(this.m_size.m_dWidth, this.m_size.m_dHeight, this.m_rectangleFill.m_iImageAlpha, this.m_rectangleFill.m_bUseImage, this.m_rectangleFill.m_enumLayout == FillLayout.Stretched ? xtouh.rjubx : xtouh.rjuby, this.m_rectangleFill.rjqpg, this.m_rectangleFill.rjqph, this.m_rectangleFill.rjqpj, this.m_rectangleFill.m_iTileCountWidth, this.m_rectangleFill.m_iTileCountHeight, this.m_rectangleFill.m_material.rjsqv, view.m_camera.rjsta, ref this.m_rectangleFill.rjlth, ref this.rjmaa);
            // Records whether the mode was OrderingTriangles at build time; a later mode change
            // takes effect only on the next rebuild.
            this.rjsyp = this.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            this.rjslc = false;
        }

        internal void rjsyi(View3D view)
        {
            // Degrees become radians, for example a Y rotation of 90 gives yaw PI*90/180 = PI/2
            // (about 1.5708).
            Matrix rotation = Matrix.RotationYawPitchRoll((float)(System.Math.PI * this.m_rotation.m_dY / 180.0), (float)(System.Math.PI * this.m_rotation.m_dX / 180.0), (float)(System.Math.PI * this.m_rotation.m_dZ / 180.0));
            // Each axis converts its center component together with the matching view dimension:
            // width for X, height for Y and depth for Z.
            float x = this.rjswk.rjvvb(this.m_center.m_dX, view.m_dimensions.m_dWidth);
            float y = this.rjswl.rjvvb(this.m_center.m_dY, view.m_dimensions.m_dHeight);
            float z = this.rjswm.rjvvb(this.m_center.m_dZ, view.m_dimensions.m_dDepth);
            // With SharpDX row vectors, scaling, then rotation, then translation turns the
            // rectangle about its own center before moving it; a scale of 1,1,1 leaves the size to
            // the renderer geometry.
            Matrix scaling = Matrix.Scaling(1f, 1f, 1f);
            this.rjleh = scaling * rotation * Matrix.Translation(x, 
                y, 
                z);
            // Pushes the new matrix to the renderer so that the hit-test arrays match the new
            // position.
            this.rjsyk();
        }

        /// <summary>
        /// Applies the same Primary-or-secondary choice as the three binding setters, for all axes
        /// at once; it keeps the old axes when there is no owner.
        /// </summary>
        private void UpdateAxes()
        {
            if (this.rjqpt == null)
            {
                return;
            }


            View3D view = this.rjqpt as View3D;
            
            if (this.m_xAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswk = view.m_XAxisPrimary3D;
            }
            else
            {
                this.rjswk = view.m_XAxisSecondary3D;
            }


            if (this.m_yAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswl = view.m_YAxisPrimary3D;
            }
            else
            {
                this.rjswl = view.m_YAxisSecondary3D;
            }


            if (this.m_zAxisBinding == Axis3DBinding.Primary)
            {
                this.rjswm = view.m_ZAxisPrimary3D;


                return;
            }


            this.rjswm = view.m_ZAxisSecondary3D;
        }

        /// <summary>
        /// The binary formatter restores none of these non-serialized fields, so the initial values
        /// are set again and a rebuild is forced.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_hitTestVertices = new Vector3[0];
            this.m_hitTestVectors = new Vector3[0];
            this.rjleh = Matrix.Identity;
            this.rjslc = true;
        }

        /// <summary>
        /// Transforms the draw data by rjleh and refreshes both hit-test arrays by reference; it is
        /// skipped until draw data exists.
        /// </summary>
        internal void rjsyk()
        {
            if (this.rjmaa == null || this.rjleg == null || this.rjleg.m_rd == null)
            {
                return;
            }


            this.rjleg.m_rd.rjohl(this.rjmaa, ref this.rjleh, ref this.m_hitTestVertices, ref this.m_hitTestVectors);
        }

        /// <summary>
        /// Only size changes mark a rebuild here, because center and rotation changes affect only
        /// the matrix built in rjsyi.
        /// </summary>
        internal override void rjxjx(object sender, object source, uint flags, string propertyName)
        {
            if (source == this.m_size)
            {
                this.rjslc = true;
            }


            base.rjxjx(sender, source, flags, propertyName);
        }

        /// <summary>
        /// If the base reports a new owner, a rebuild is forced. Each child is then re-attached to
        /// this item and the change results are ORed, and the axes are resolved again so that a
        /// move to another View3D picks up that view's axes.
        /// </summary>
        internal override bool rjxjy(IChartNodeInt owner)
        {
            bool changed = base.rjxjy(owner);


            if (changed)
            {
                this.rjslc = true;
            }


            if (this.m_center != null)
            {
                changed |= this.m_center.rjxjy(this);
            }


            if (this.m_rotation != null)
            {
                changed |= this.m_rotation.rjxjy(this);
            }


            if (this.m_rectangleFill != null)
            {
                changed |= this.m_rectangleFill.rjxjy(this);
            }


            if (this.m_size != null)
            {
                changed |= this.m_size.rjxjy(this);
            }


            this.UpdateAxes();


            return changed;
        }

        /// <summary>
        /// Returns false when there is no owner chain, interaction is off or no ray source exists.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (this.rjleg == null || !this.m_bUserInteraction || this.rjleg.rjpbd == null)
            {
                return false;
            }
            
            if (useDIP)
            {
                // With useDIP, x and y pass through rjrds first, and both the ray and the later
                // test use the adjusted values.
                UserInteractiveObject.rjrds(ref x, ref y);
            }


            Ray ray = this.rjleg.rjpbd.rjtft(new Vector2((float) x, (float) y));
            float distance = 0f;


            // Only the hit result is used; the distance is discarded.
            return this.rjsxj(x, y, ray, out distance);
        }

        /// <summary>
        /// distance stays float.MaxValue unless rjxes runs, so callers comparing distances rank a
        /// miss last.
        /// </summary>
        internal bool rjsxj(int x, int y, Ray ray, out float distance)
        {
            distance = float.MaxValue;


            if (this.rjmaa == null)
            {
                return false;
            }


            if (!this.m_bUserInteraction)
            {
                return false;
            }


            Vector3 hitPoint;
            


            // The check is short-circuited: xtoyp.rjoko must succeed and a renderer must exist
            // before rjxes is called with the stored hit-test arrays.
            return xtoyp.rjoko(this.rjleg, false) && this.rjleg.m_rd != null && this.rjleg.m_rd.rjxes(this.rjmaa, x, y, ray, this.m_hitTestVertices, this.m_hitTestVectors, out distance, out hitPoint, true);
        }

        /// <summary>
        /// Updates pointer coordinates and the over state for one device event. It returns true
        /// only when HandleOver or HandleNotOver changed rjrda.
        /// </summary>
        internal virtual bool rjsxi(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray ray, xtoyw overState)
        {
            if (!this.m_bUserInteraction)
            {
                // Disabled interaction forces the state to Idle but still reports no change.
                this.rjrda = InteractionState.Idle;


                return false;
            }


            if (this.rjqpt == null || this.rjleg == null || this.rjleg.m_rd == null)
            {
                return false;
            }


            this.rjrde = args;
            this.m_userInteractiveDeviceEventType = eventType;
            // Pointer position from the owner, truncated to int.
            RenderingDefinitions.Double2 position = this.rjleg.rjped;
            int mouseX = (int) position.X;
            int mouseY = (int) position.Y;
            this.rjrdc = false;


            // An Empty event sets the last position to the current one, so the movement is zero.
            // Otherwise the previous current position becomes the last: from (100,50), a move to
            // (104,50) gives last (100,50) and current (104,50).
            if (eventType == UserInteractiveDeviceEventType.Empty)
            {
                this.m_iLastMouseX = mouseX;
                this.m_iLastMouseY = mouseY;
            }
            else
            {
                this.m_iLastMouseX = this.m_iMouseX;
                this.m_iLastMouseY = this.m_iMouseY;
            }


            this.m_iMouseX = mouseX;
            this.m_iMouseY = mouseY;
            // The state is saved before the handlers run so that the change can be detected
            // afterwards.
            this.rjrdb = this.rjrda;


            // rjoku forces over, rjomz forces not over and rjona runs the ray test; any other
            // value keeps the previous rjrdq.
            if (overState == xtoyw.rjoku)
            {
                this.rjrdq = true;
            }


            if (overState == xtoyw.rjomz)
            {
                this.rjrdq = false;
            }


            if (overState == xtoyw.rjona)
            {
                float distance = 0f;
                this.rjrdq = this.rjsxj(this.m_iMouseX, this.m_iMouseY, ray, out distance);
            }


            if (this.rjrdq)
            {
                this.HandleOver();
            }
            else
            {
                this.HandleNotOver();
            }


            // rjrdc is cleared at the start of each call, so it only records a change from this
            // event.
            this.rjrdc |= this.rjrdb != this.rjrda;


            return this.rjrdb != this.rjrda;
        }

        /// <summary>
        /// Appends four corners to the list without clearing it; it does nothing unless the owner
        /// is a View3D, and the axes must already be resolved.
        /// </summary>
        internal void rjsxk<TList>(ref TList corners) where TList : IList<Vector3>
        {
            if (this.rjqpt is View3D)
            {
                float halfWidth = (float) (this.m_size.Width / 2.0);
                float halfHeight = (float) (this.m_size.Height / 2.0);
                // Before rotation the rectangle lies in the XZ plane at y = 0, width along X and
                // height along Z; at the default size of 10 the corners are (-5,0,5), (5,0,5),
                // (5,0,-5) and (-5,0,-5).
                Vector3 corner1 = new Vector3(-halfWidth, 0f, halfHeight);
                Vector3 corner2 = new Vector3(halfWidth, 0f, halfHeight);
                Vector3 corner3 = new Vector3(halfWidth, 0f, -halfHeight);
                Vector3 corner4 = new Vector3(-halfWidth, 0f, -halfHeight);
                Matrix rotation = Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
                corner1 = Vector3.TransformCoordinate(corner1, 
                                                       rotation);
                corner2 = Vector3.TransformCoordinate(corner2, 
                                                       rotation);
                corner3 = Vector3.TransformCoordinate(corner3, 
                                                       rotation);
                corner4 = Vector3.TransformCoordinate(corner4, 
                                                       rotation);
                View3D view = this.rjqpt as View3D;
                // The center is converted the same way as the translation in rjsyi, so these
                // corners follow the same placement as the rendered rectangle.
                Vector3 center = new Vector3(this.rjswk.rjvvb(this.m_center.m_dX, view.m_dimensions.m_dWidth), this.rjswl.rjvvb(this.m_center.m_dY, view.m_dimensions.m_dHeight), this.rjswm.rjvvb(this.m_center.m_dZ, view.m_dimensions.m_dDepth));
                corners.Add(corner1 + center);
                corners.Add(corner2 + center);
                corners.Add(corner3 + center);
                corners.Add(corner4 + center);
            }
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Center of rectangle.")]
        public PointDoubleXYZ Center
        {
            get
            {
                return this.m_center;
            }
            // Assigning null installs a new origin point instead of clearing the center.
            set
            {
                this.SetCenter(value);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Rotation of rectangle.")]
        public PointDoubleXYZ Rotation
        {
            get
            {
                return this.m_rotation;
            }
            set
            {
                this.SetRotation(value);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Rectangle fill.")]
        public RectangleFill Fill
        {
            get
            {
                return this.m_rectangleFill;
            }
            set
            {
                this.SetFill(value);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Rectangle size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return this.m_size;
            }
            // Assigning null installs a new 10 by 10 size, and either way a rebuild is marked.
            set
            {
                this.SetSize(value);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("X axis binding.")]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return this.m_xAxisBinding;
            }
            // When an owner exists, the new axis is resolved immediately before the notification
            // is sent.
            set
            {
                this.SetXAxisBinding(value);
                this.rjxjx(this, this, 96U, "");
            }
        }

        [Description("Y axis binding.")]
        public Axis3DBinding YAxisBinding
        {
            get
                {
                return this.m_yAxisBinding;
            }
            set
            {
                this.SetYAxisBinding(value);
                this.rjxjx(this, this, 4192U, "");
            }
        }

        [Description("Z axis binding.")]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return this.m_zAxisBinding;
            }
            set
            {
                this.SetZAxisBinding(value);
                this.rjxjx(this, this, 96U, "");
            }
        }

        [Description("Visible.")]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }
            // Only the notification is sent; nothing here rebuilds draw data.
            set
            {
                this.m_bVisible = value;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }
    }
}
