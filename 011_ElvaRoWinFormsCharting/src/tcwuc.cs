using System.ComponentModel;

    /// <summary> Point2D which has double data type. </summary>
    internal struct SeriesPoint {
        #region --- public ---
        /// <summary> 2D-point. </summary>
        public SeriesPoint(double x, double y, int color) { this.X = x; this.Y = y; this.m_iColor = color; this.Tag = null; }
        /// <summary> 2D-point. </summary>
        public SeriesPoint(double x, double y, int color, object tag) { this.X = x; this.Y = y; this.m_iColor = color; this.Tag = tag; }
        /// <summary> Formats the value of the current instance using the specified format. </summary>
        public override string ToString() { return ""; }
        #endregion
        
        /// <summary> X value. </summary>
        [Description("X value.")]
        public double X;
        /// <summary> Y value. </summary>
        [Description("Y value.")]
        public double Y;
        /// <summary> Color value. </summary>
		[Description("Color value.")]		
        public int m_iColor;
        /// <summary> Tag. Freely assignable object. </summary>
		[Description("Tag. Freely assignable object.")]		
        public object Tag;
    }
