using System.ComponentModel;

    /// <summary> Point2D which has float data type. </summary>
    internal struct gtasy {
        #region --- public ---
        /// <summary> 2D-point. </summary>
        public gtasy(float x, float y, int color) { this.ecusn = x; this.ecuso = y; this.ecusp = color; this.ecusq = null; }
        /// <summary> 2D-point. </summary>
        public gtasy(float x, float y, int color, object tag) { this.ecusn = x; this.ecuso = y; this.ecusp = color; this.ecusq = tag; }
        /// <summary> Formats the value of the current instance using the specified format. </summary>
        public override string ToString() { return ""; }
        #endregion
        
        /// <summary> X value. </summary>
        [Description("X value.")]
        public float ecusn;
        /// <summary> Y value. </summary>
        [Description("Y value.")]
        public float ecuso;
        /// <summary> Color value. </summary>
		[Description("Color value.")]		
        public int ecusp;
        /// <summary> Tag. Freely assignable object. </summary>
		[Description("Tag. Freely assignable object.")]		
        public object ecusq;
    }
