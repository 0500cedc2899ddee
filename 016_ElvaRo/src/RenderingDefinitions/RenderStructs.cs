/*
 * Defines the value types that the rendering code passes around: a device capability report that
 * formats itself as text, a set of buffer counters, a point shape description with value equality,
 * a 32-bit ARGB color, and a controller that adjusts a sampling rate from frame rates. ColorRD
 * stores its packed integer and the four channel bytes side by side, and every constructor fills
 * both from the same input, so they stay consistent. SamplingRateManager caches a step size from
 * its inertia value, and OptimazeSamplingRate uses that cached step on each frame-rate sample.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using System.Text;
using System.Windows.Media;
using static System.Math;


namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Plain field bag with no constructor logic, so a default instance has Created false and all
    /// capability flags false; the Created description says the other fields mean nothing in that
    /// case.
    /// </summary>
    [Description("Render device info structure.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1067:Implement IEquatable when overriding Object.Equals")]
    internal struct RenderDeviceInfo
    {
        [Description("Is the device created. If false, the other fields of this structure are not valid.")]
        public bool Created;

        [Description("True if optimal pure device mode is supported.")]
        public bool PureDevice;

        [Description("True if your graphics adapter supports fast vertex format.")]
        public bool FastVertexFormat;

        [Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
        public bool HardwareVertexProcessing;

        [Description("True if anti-aliasing is supported.")]
        public bool AntiAliasingSupported;

        [Description("True if anti-aliasing is supported.")]
        public bool ShaderModel3;

        [Description("True 32-bit index buffers are supported")]
        public bool IndexBuffers32Bit;

        [Description("Max index buffer size.")]
        public int IndexBufferMaxSize;

        [Description("Adapter Description.")]
        public string Description;

        [Description("GPU chip manufacturer ID.")]
        public int VendorID;

        [Description("Limited support for textures which size is not power of two.")]
        public bool TexturesSizesNonPowerOf2;

        [Description("Maximum texture width")]
        public int TextureMaxWidth;

        [Description("Maximum texture height")]
        public int TextureMaxHeight;

        [Category("Chart")]
        [Description("DX Feature level of the current device.")]
        public DXFeatureLevel RenderDeviceFeatureLevel;

        [Description("True if anti-aliasing is supported.")]
        public bool D2Dv11Supported;

        [Description("True if D3DImage was used in drawing of the last frame.")]
        public bool D3DImageUsed;

        [Description("Memory in the graphics card (if information is available).")]
        public long Memory;

        public string AllGPUs;
        public string ActiveObjects;

        /// <summary>
        /// Builds a multi-line report, one "Label: value" entry per line. The vendor ID is printed
        /// as lowercase hex with no padding, so 255 becomes "0xff". The memory line is added only
        /// when Memory is above zero, so a zero or unknown value leaves it out. AllGPUs and
        /// ActiveObjects are appended as they are, which adds an empty value when they are null.
        /// </summary>
        public override string ToString()
        {
			string strRet = "Description: " + Description + "\n";
			strRet += "\nVendor ID: 0x" + VendorID.ToString("x");
			if (this.Created)
				strRet += "\nRender device created: Yes";
			else
				strRet += "\nRender device created: No";
			if (this.PureDevice)
				strRet += "\nPure device: Yes";
			else
				strRet += "\nPure device: No";
			if (this.FastVertexFormat)
				strRet += "\nFast vertex format: Yes";
			else
				strRet += "\nFast vertex format: No";
			if (this.HardwareVertexProcessing)
				strRet += "\nHardware vertex processing: Yes";
			else
				strRet += "\nHardware vertex processing: No";
			if (this.AntiAliasingSupported)
				strRet += "\nAnti-aliasing: Yes";
			else
				strRet += "\nAnti-aliasing: No";
            if (this.ShaderModel3)
                strRet += "\nShader model 3: Yes";
            else
                strRet += "\nShader model 3: No";
            if (this.IndexBuffers32Bit)
                strRet += "\nIndex buffers: 32-bit";
            else
                strRet += "\nIndex buffers: 16-bit";
			if (TexturesSizesNonPowerOf2)
				strRet += "\nSupport arbitrary texture size: No";
			else
				strRet += "\nSupport arbitrary texture size: Yes";

            strRet += "\nDX Device feature level: " + RenderDeviceFeatureLevel.ToString();
            strRet += "\nD3DImage used on drawing: " + (D3DImageUsed ? "Yes" : "No");

			strRet += "\nTexture max size (WxH): " + TextureMaxWidth.ToString() + "x" + TextureMaxHeight.ToString();

            if (Memory > 0)
            {
                strRet +=  "\nMemory on graphics card: " + Memory.ToString(); 
            }
            strRet += "\nAll GPUs in system: " + AllGPUs;
            strRet += "\nActive objects: " + ActiveObjects;
            return strRet;
        }
    }

	/// <summary>
	/// Counters for buffer and descriptor activity; the struct does not increment them itself.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BufferStatistics
	{
		public int CreatedDescriptors;
		public int CreatedBuffers;
		public int DescriptorReuses;
		public int BufferReuseOld;
		public int BufferReuseReAssign;
		public int BufferUpdates;
		public int BufferDisposes;
		public int BufferUnnecessaryUpdates;
		public int BufferFreeings;

		/// <summary>
		/// Resets all nine counters to zero, so each field has exactly one reset.
		/// </summary>
		public void Clear()
		{
			CreatedDescriptors = 0;
			CreatedBuffers = 0;
			DescriptorReuses = 0;
			BufferReuseOld = 0;
			BufferReuseReAssign = 0;
			BufferUpdates = 0;
			BufferDisposes = 0;
			BufferFreeings = 0;
			BufferUnnecessaryUpdates = 0;
		}
	}

    /// <summary>
    /// Describes how a single point is drawn, in 2D or 3D, with colors kept as packed ARGB
    /// integers.
    /// </summary>
    internal struct PointShapeData
	{
		public ElvaRo.RenderingDefinitions.Shape shape;
		/// <summary>
		/// used only if (shape == Shape.Bitmap)
		/// </summary>
		public int textureID;
		public bool antialiasing;
		public float width;
		public float height;
		public int color1;
		public int color2;
		public int color3;
		public ElvaRo.RenderingDefinitions.GradientFillPoint gradientFillPoint;
		public ElvaRo.RenderingDefinitions.Direction gradientDirection;
		public float borderWidth;
		public int colorBorder;
		public float angle;
		public int colorBitmapTint;
		public float bodyThickness;
		public PointInt position2D;

        public ShapeType ShapeType;
        //some additional fields to hold 3D data:
        public PointShape3D Shape3D;
        public SizeFloat3D Size3D;
        public int DetailLevel;
        public double RotateX, RotateY, RotateZ;
        public bool OnlyPositionChanged;

		/// <summary>
		/// Shorthand for a shape with all colors 0, border width 1, angle 0 and body thickness 1.
		/// </summary>
		public PointShapeData(Shape shape, float width, float height)
			: this(shape, width, height, 0, 0, 0, 0, 1.0f, 0.0f, 1.0f)
		{
		}

		/// <summary>
		/// Every field is assigned here, as a struct constructor requires. Beyond the parameters,
		/// textureID starts at -1, antialiasing is on, the gradient runs from the edge downwards,
		/// the shape is 2D with a box 3D shape, detail level 1, no rotation, and position and 3D
		/// size are default values.
		/// </summary>
		public PointShapeData(Shape shape, float width, float height, int color1, int color2, int color3, int colorBorder, float borderWidth, float angle, float bodyThickness = 1f)
		{
			this.shape = shape;
			this.width = width;
			this.height = height;
			this.color1 = color1;
			this.color2 = color2;
			this.color3 = color3;
			this.colorBorder = colorBorder;
			this.borderWidth = borderWidth;
			this.angle = angle;
			this.bodyThickness = bodyThickness;
			textureID = -1;
			antialiasing = true;
			gradientFillPoint = ElvaRo.RenderingDefinitions.GradientFillPoint.Edge;
			gradientDirection = ElvaRo.RenderingDefinitions.Direction.Down;
			colorBitmapTint = 0;
            Shape3D = PointShape3D.Box;
            ShapeType = RenderingDefinitions.ShapeType.Shape2D;
            Size3D = new SizeFloat3D();
            DetailLevel = 1;
            RotateX = 0;
            RotateY = 0;
            RotateZ = 0;
            position2D = new PointInt();
            OnlyPositionChanged = false;
		}

        /// <summary>
        /// Overload taking the struct directly, not an override of object.Equals. It compares the
        /// fields with exact == on floats and doubles, so 0.1f + 0.2f and 0.3f can differ.
        /// OnlyPositionChanged is not part of the comparison.
        /// </summary>
        public bool Equals(PointShapeData obj)
        {
            PointShapeData test = obj;

            return test.angle == this.angle && test.position2D.X == this.position2D.X && test.position2D.Y == this.position2D.Y &&
                test.antialiasing == this.antialiasing && test.bodyThickness == this.bodyThickness &&
                test.borderWidth == this.borderWidth && test.color1 == this.color1 && test.color2 == this.color2 &&
                test.color3 == this.color3 && test.colorBitmapTint == this.colorBitmapTint &&
                test.colorBorder == this.colorBorder && test.DetailLevel == this.DetailLevel &&
                test.gradientDirection == this.gradientDirection && test.gradientFillPoint == this.gradientFillPoint &&
                test.height == this.height && test.RotateX == this.RotateX && test.RotateY == this.RotateY &&
                test.RotateZ == this.RotateZ && test.shape == this.shape && test.Shape3D == this.Shape3D &&
                test.ShapeType == this.ShapeType && test.Size3D.Width == this.Size3D.Width &&
                test.Size3D.Height == this.Size3D.Height && test.Size3D.Depth == this.Size3D.Depth &&
                test.textureID == this.textureID && test.width == this.width;
                    
        }

	}

	/// <summary>
	/// Keeps the packed ARGB value in Color and caches each channel in its own byte. The channel
	/// bytes have no setters and are assigned only in the constructors, so they match Color unless
	/// Color is written directly.
	/// </summary>
	[Serializable()]
	[Description("Generic color type.")]
	internal struct ColorRD
	{
		/// <summary>
		/// Color value that is under media structure: Access to RGBA can be retrieved via R,G,B,A properties
		/// </summary>
		public int Color;

		// A
		private byte m_bA;
		public byte A
		{
			get
			{ return m_bA; }
		}

		//R
		private byte m_bR;
		public byte R
		{
			get
			{ return m_bR; }
		}

		//G
		private byte m_bG;
		public byte G
		{
			get
			{ return m_bG; }
		}

		//B
		private byte m_bB;
		public byte B
		{
			get
			{ return m_bB; }
		}

	
		///<summary>
		/// Is the color a Empty 
		///</summary>
		public bool IsEmpty
		{
			get
			{ return Color == 0; }
		}

		#region CONSTRUCTORS

		/// <summary>
		/// Creates a color from an ARGB integer value.
		/// </summary>
		public ColorRD(int color)
		{
			// The full value is kept before the local copy is shifted, so Color keeps the caller's
			// bits, including a set sign bit for opaque colors.
			Color = color;

			// Takes the low byte, then shifts by 8 and masks again. For 0xFF102030 this gives
			// B=0x30, G=0x20, R=0x10 and A=0xFF. The mask discards the sign bits that the
			// arithmetic shift copies in.
			m_bB = (byte)(color & 0xff);
			color = color >> 8;
			m_bG = (byte)(color & 0xff);
			color = color >> 8;
			m_bR = (byte)(color & 0xff);
			color = color >> 8;
			m_bA = (byte)(color & 0xff);
		}

		/// <summary>
		/// Creates red green blue color type
		/// </summary>
		public ColorRD(uint color)
			: this((int)color)
		{
		}

		/// <summary>
		/// Builds the color from its channels and packs them in the same A,R,G,B order that the int
		/// constructor unpacks.
		/// </summary>
		public ColorRD(byte a, byte r, byte g, byte b)
		{
			m_bA = a;
			m_bR = r;
			m_bG = g;
			m_bB = b;
			// Shifting A=0xFF left by 24 makes a negative int. Masking with the uint constants
			// widens to long, and the final cast back to int keeps the low 32 bits, so
			// (255,16,32,48) packs to 0xFF102030 as a negative int.
			Color = (int)(((m_bA << 24) & 0xFF000000) | ((m_bR << 16) & 0x00FF0000) | ((m_bG << 8) & 0x0000FF00) | (m_bB & 0x000000FF));
		}
		#endregion

		/// <summary>
		/// Writes the four channels at index through index+3 in B,G,R,A order, so the array needs
		/// four free bytes from index onwards.
		/// </summary>
		public void WriteToByteArray(byte[] bytes, int index)
		{
			//Note: Color value is in memory stored in the order BGR_;
			bytes[index + 0] = this.m_bB;
			bytes[index + 1] = this.m_bG;
			bytes[index + 2] = this.m_bR;
			bytes[index + 3] = this.m_bA;
		}

		#region STATIC CREATION

		/// <summary>
		/// Creates a ColorRD from the converted a-r-g-b . Each conversion takes 255 value.
		/// </summary>
		public static ColorRD FromArgb(int color)
		{
			return new ColorRD(color);
		}

		/// <summary>
		/// Creates a ColorRD from the converted a-r-g-b . Each conversion takes 255 value.
		/// </summary>
		public static ColorRD FromArgb(int r, int g, int b)
		{
			return new ColorRD(255, (byte)r, (byte)g, (byte)b);
		}

		/// <summary>
		/// Creates a ColorRD from the converted a-r-g-b . Each conversion takes 255 value.
		/// </summary>
		public static ColorRD FromArgb(int a, int r, int g, int b)
		{
			return new ColorRD((byte)a, (byte)r, (byte)g, (byte)b);
		}

		/// <summary>
		/// Creates a ColorRD from the converted a-r-g-b . Each conversion takes 255 value.
		/// </summary>
		public static ColorRD FromArgb(int a, ColorRD color)
		{
			return new ColorRD((byte)a, color.R, color.G, color.B);
		}

		/// <summary>
		/// Update C if Component values have been changed
		/// </summary>
		private void UpdateColorFromComponents()
		{
			this.Color = (int)((m_bA << 24) | (m_bR << 16) |
				(m_bG << 8) | (m_bB));
		}
		#endregion

		#region OPERATORS

		/// <summary>
		/// Compares two colors
		/// </summary>
		/// <param name="c1">Color one.</param>
		/// <param name="c2">Color two.</param>
		/// <returns>TRUE if equal.</returns>
		public static bool operator ==(ColorRD c1, ColorRD c2)
		{
			return (c1.Color == c2.Color);
		}
		/// <summary>
		/// Is one color different from the other.
		/// </summary>
		/// <param name="c1">Color one.</param>
		/// <param name="c2">Color two.</param>
		public static bool operator !=(ColorRD c1, ColorRD c2)
		{
			return !(c1.Color == c2.Color);
		}

		public static ColorRD operator *(ColorRD c1, double m)
		{
			// Each channel is scaled, truncated toward zero and kept inside 0..255. For example,
			// 200 * 0.5 gives 100 and 200 * 2 gives 255.
			return new ColorRD((byte)Math.Max(0.0, Math.Min(255.0, c1.A * m)), (byte)Math.Max(0.0, Math.Min(255.0, c1.R * m)), (byte)Math.Max(0.0, Math.Min(255.0, c1.G * m)), (byte)Math.Max(0.0, Math.Min(255.0, c1.B * m)));
		}

		public static ColorRD operator *(double m, ColorRD c1)
		{
			return c1 * m;
		}

		public static ColorRD operator +(ColorRD c1, ColorRD c2)
		{
			// The channel sums saturate at 255, so 200 + 100 gives 255.
			return new ColorRD((byte)Math.Min(255, c1.A + c2.A), (byte)Math.Min(255, c1.R + c2.R), (byte)Math.Min(255, c1.G + c2.G), (byte)Math.Min(255, c1.B + c2.B));
		}

		#endregion

		#region COLOR CONVERTING OPERATIONS

		/// <summary>
		/// Implicit conversion, because System.Windows.Media has no notion of blue-green-red TYPES.
		/// </summary>
		public static implicit operator System.Windows.Media.Color(ColorRD color)
		{
			// Passes the channels through one to one, so the alpha value is kept.
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Implicit conversion, because System.Windows.Media has no notion of blue-green-red TYPES.
		/// </summary>
		public static implicit operator ColorRD(System.Windows.Media.Color color)
		{
            // Rebuilds the packed value from the four WPF channels.
            return new ColorRD(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Because Render Engine Core does not use .Net Frame work GDI, this method is required.
		/// </summary>
		public static implicit operator ColorRD(int color)
		{
			// Lets packed ARGB integers, such as those in PointShapeData, be used directly where a
			// ColorRD is expected.
			return new ColorRD(color);
		}

		public static implicit operator ColorRD(uint color)
		{
			return new ColorRD(color);
		}
		#endregion

		#region CUSTOM FUNCTIONS

		public int ToArgb()
		{
			return this.Color;
		}

		/// <summary>
		/// Blends linearly from this color toward colorTo, with positionPercents running from 0 to
		/// 100. Values at or below 0 return this color unchanged, and values at or above 100 return
		/// colorTo.
		/// </summary>
		public ColorRD CalculateGradient(ColorRD colorTo, double positionPercents)
		{
			// handle corner cases faster, based on the input value...
			if (positionPercents <= 0.0)
			{
				return this;
			}
			else if (positionPercents >= 100.0)
			{
				return colorTo;
			}

			// Each channel moves by its share of the difference and is then truncated. R going
			// from 0 to 200 at 25 percent gives 50; going from 200 to 0 at 25 percent gives 150.
			return new ColorRD((byte)(A + positionPercents * (colorTo.A - A) / 100.0),
				(byte)(R + positionPercents * (colorTo.R - R) / 100.0),
				(byte)(G + positionPercents * (colorTo.G - G) / 100.0),
				(byte)(B + positionPercents * (colorTo.B - B) / 100.0));
		}

		/// <summary>
		/// Returns the packed value, which matches Equals and == because both compare only Color.
		/// </summary>
		public override int GetHashCode()
		{
		  return Color;
		}

		/// <summary>
		/// Unboxes and uses the == operator, so two colors are equal exactly when their packed
		/// values are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is ColorRD) && ((ColorRD)obj == this);
		}

		public override string ToString()
		{
			// Prints all eight hex digits, with the sign bit shown as part of the alpha byte, so
			// opaque red prints as 0xFFFF0000.
			return string.Format("0x{0:X8}", this.Color);
		}

		public string ToIntegerString()
		{
			// Produces decimal channels in A,R,G,B order, for example "255,16,32,48".
			StringBuilder strBuild = new StringBuilder(15);
			strBuild.Append(this.A.ToString("0") + ",");
			strBuild.Append(this.R.ToString("0") + ",");
			strBuild.Append(this.G.ToString("0") + ",");
			strBuild.Append(this.B.ToString("0"));

			return strBuild.ToString();
		}
		#endregion

		#region COLORS

		/// <summary>
		/// Empty has packed value 0, which is also what IsEmpty checks. Fully transparent black is
		/// therefore treated as empty.
		/// </summary>
		public static readonly ColorRD Empty = new ColorRD(0);
		public static readonly ColorRD AliceBlue = new ColorRD(0xFFF0F8FF);
		public static readonly ColorRD Aqua = new ColorRD(0xFF00FFFF);
		public static readonly ColorRD Azure = new ColorRD(0xFFF0FFFF);
		public static readonly ColorRD Beige = new ColorRD(0xFFF5F5DC);
		public static readonly ColorRD Black = new ColorRD(0xFF000000);
		public static readonly ColorRD Blue = new ColorRD(0xFF0000FF);
		public static readonly ColorRD Cyan = new ColorRD(0xFF00FFFF);
		public static readonly ColorRD DarkBlue = new ColorRD(0xFF00008b);
		public static readonly ColorRD DarkCyan = new ColorRD(0xFF008b8b);
		public static readonly ColorRD DarkGray = new ColorRD(0xFFA9A9A9);
		public static readonly ColorRD DarkOrange = new ColorRD(0xFFFF8C00);
        public static readonly ColorRD DimGray = new ColorRD(0xFF696969);
		public static readonly ColorRD DodgerBlue = new ColorRD(0xFF1E90FF);
		public static readonly ColorRD Gainsboro = new ColorRD(0xFFDCDCDC);
        public static readonly ColorRD Gold = new ColorRD(0xFFFFD700);
        public static readonly ColorRD Gray = new ColorRD(0xFF808080);
        public static readonly ColorRD Green = new ColorRD(0xFF008000);
        public static readonly ColorRD LightGray = new ColorRD(0xFFD3D3D3);
        public static readonly ColorRD LightGreen = new ColorRD(0xFF90EE90);
        public static readonly ColorRD LightSteelBlue = new ColorRD(0xFFB0C4DE);
		public static readonly ColorRD Lime = new ColorRD(0xFF00FF00);
		public static readonly ColorRD Magenta = new ColorRD(0xFFFF00FF);
		public static readonly ColorRD MidnightBlue = new ColorRD(0xFF191970);
		public static readonly ColorRD Navy = new ColorRD(0xFF000080);
		public static readonly ColorRD Orange = new ColorRD(0xFFFFA500);		
        public static readonly ColorRD Purple = new ColorRD(0xFF800080);
        public static readonly ColorRD Red = new ColorRD(0xFFFF0000);
		public static readonly ColorRD RoyalBlue = new ColorRD(0xFF4169e1);
	    public static readonly ColorRD Sienna = new ColorRD(0xFFa0522d);
        public static readonly ColorRD Silver = new ColorRD(0xFFC0C0C0);
		public static readonly ColorRD SkyBlue = new ColorRD(0xFF87CEEB);
		public static readonly ColorRD SteelBlue = new ColorRD(0xFF4682B4);
		public static readonly ColorRD Teal = new ColorRD(0xFF008080);
		/// <summary>
		/// Alpha is 0 but RGB is white, so Transparent is not equal to Empty and IsEmpty is false
		/// for it.
		/// </summary>
		public static readonly ColorRD Transparent = new ColorRD(0x00FFFFFF);
		public static readonly ColorRD Yellow = new ColorRD(0xFFFFFF00);
		public static readonly ColorRD Violet = new ColorRD(0xFFEE82EE);
		public static readonly ColorRD White = new ColorRD(0xFFFFFFFF);
		public static readonly ColorRD WhiteSmoke = new ColorRD(0xFFF5F5F5);

		#endregion
	}

    /// <summary>
    /// Single class to controll the execution of massive amount of data.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    internal class SamplingRateManager : IDisposable
    {
        /// <summary>
        /// Set only by Dispose(bool). No other member reads it except IsDisposed, so the object
        /// stays usable after disposal.
        /// </summary>
        [NonSerialized]
        private bool m_bIsDisposed = false;

        public bool m_enabled;

        /// <summary>
        /// if smr is disabled then this this is the rate
        /// </summary>
        public int m_manualSamplingRate;

        /// <summary>
        /// anmount of fps to stabilize at
        /// </summary>
        public int m_targetFPS;

        /// <summary>
        /// range of global sampling rate mult
        /// </summary>
        public int m_samplingRateRangeMax;

        /// <summary>
        /// range of global sampling rate mult
        /// </summary>
        public int m_samplingRateRangeMin;

        /// <summary>
        /// value of how slow to optimize. 0 is disable 1 is fastest 300 is slowest
        /// </summary>
        public int m_inerthness;

        /// <summary>
        /// global sampling rate mult
        /// </summary>
        public int samplingRate;
        public float m_scaleStep;

        /// <summary>
        /// The rate starts at the maximum. m_targetFPS is not set here and stays 0 until assigned,
        /// so every positive fps counts as above target.
        /// </summary>
        public SamplingRateManager(int inerthness, int minSMR, int maxSMR)
        {
            m_inerthness = inerthness;
            m_samplingRateRangeMax = maxSMR;
            m_samplingRateRangeMin = minSMR;
            // Starting at the top of the range means the first samples can only hold the rate or
            // pull it down.
            samplingRate = maxSMR;
            calculateInerthness();

        }

        /// <summary>
        /// Moves the rate a fixed fraction toward the maximum when fps is strictly above target,
        /// and toward the minimum otherwise, so fps equal to target also lowers it. With rate 100,
        /// max 200 and a step of 0.1, the result is 110.
        /// </summary>
        public int OptimazeSamplingRate(float fps)
        {
            // The blended value is truncated to int before Math.Abs. Near the goal the step can
            // vanish: rate 10 aiming at 12 with step 0.1 gives 10.2, which truncates back to 10.
            samplingRate = Math.Abs((int)lerp(
                samplingRate,
                fps > m_targetFPS ? m_samplingRateRangeMax : m_samplingRateRangeMin,
                m_scaleStep));

            return samplingRate;
        }

        /// <summary>
        /// The step is cached, so this must be called again after m_inerthness changes, or
        /// OptimazeSamplingRate keeps using the old step.
        /// </summary>
        public void calculateInerthness()
        {
            // An inertia of 10 gives a step of 0.1, so each call covers a tenth of the remaining
            // distance. An inertia of 0 gives a step of 0, which freezes the rate, and a negative
            // value is used as the step unchanged.
            if (m_inerthness > 0) m_scaleStep = 1 / (float)m_inerthness;
            else m_scaleStep = m_inerthness;
        }

        private float lerp(float a, float b, float factor)
        {
            return a + factor * (b - a);
        }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);            
        }

        /// <summary>
        /// Sets the flag only; the class owns no other resources to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_bIsDisposed = true;
        }

        /// <summary>
        /// Reports whether Dispose has run on this instance.
        /// </summary>
        public bool IsDisposed
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.m_bIsDisposed; 
            }
        }
    }
}
