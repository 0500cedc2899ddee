using System.ComponentModel;

    /// <summary> Point2D which has double data type. </summary>
    internal struct tcwuc {
        #region --- public ---
        /// <summary> 2D-point. </summary>
        public tcwuc(double x, double y, int color) { this.ppqku = x; this.ppqkv = y; this.ppqkw = color; this.ppqkx = null; }
        /// <summary> 2D-point. </summary>
        public tcwuc(double x, double y, int color, object tag) { this.ppqku = x; this.ppqkv = y; this.ppqkw = color; this.ppqkx = tag; }
        /// <summary> Formats the value of the current instance using the specified format. </summary>
        public override string ToString() { return ""; }
        #endregion
        
        /// <summary> X value. </summary>
        [Description("X value.")]
        public double ppqku;
        /// <summary> Y value. </summary>
        [Description("Y value.")]
        public double ppqkv;
        /// <summary> Color value. </summary>
		[Description("Color value.")]		
        public int ppqkw;
        /// <summary> Tag. Freely assignable object. </summary>
		[Description("Tag. Freely assignable object.")]		
        public object ppqkx;
    }
