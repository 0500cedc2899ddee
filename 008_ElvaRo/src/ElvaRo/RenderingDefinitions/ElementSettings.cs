/*
 * A value type holding the placement and appearance settings of one drawable element: size,
 * offsets, order, scale, rotation, opacity, count, three numeric values and several enum-typed
 * modes. The constructors give every field a defined starting value. SameAs compares two instances
 * field by field.
 */
namespace ElvaRo.RenderingDefinitions
{
	internal struct ElementSettings
	{
		public gtarw Kind;
		public int Index;
		public bool Visible;
		public float Width;
		public float Height;
		public int OffsetX;
		public int OffsetY;
		public int OffsetZ;
		public gtarv Mode;
		public gtars Style;
		public float Scale;
		public int Order;
		public float Angle;
		public int Flags;
		public float Opacity;
		public PointInt Location;
		public gtarx Alignment;
		public gtarq Fill;
		public SizeFloat3D Size3D;
		public int Count;
		public double ValueX;
		public double ValueY;
		public double ValueZ;
		public bool Selected;

		/// <summary>
		/// Uses zero offsets and order, scale 1, angle 0 and opacity 1.
		/// </summary>
		public ElementSettings(gtarw kind, float width, float height)
			: this(kind, width, height, 0, 0, 0, 0, 1f, 0f, 1f)
		{
		}

		/// <summary>
		/// Fields that are not parameters get fixed starting values: Index -1, visible, Count 1,
		/// zero values, a default location and not selected.
		/// </summary>
		public ElementSettings(gtarw kind, float width, float height, int offsetX, int offsetY, int offsetZ, int order, float scale, float angle, float opacity = 1f)
		{
			Kind = kind;
			Width = width;
			Height = height;
			OffsetX = offsetX;
			OffsetY = offsetY;
			OffsetZ = offsetZ;
			Order = order;
			Scale = scale;
			Angle = angle;
			Opacity = opacity;
			Index = -1;
			Visible = true;
			Mode = gtarv.dskvw;
			Style = gtars.bouhn;
			Flags = 0;
			Fill = gtarq.ilhow;
			Alignment = gtarx.ybbxy;
			Size3D = default(SizeFloat3D);
			Count = 1;
			ValueX = 0d;
			ValueY = 0d;
			ValueZ = 0d;
			Location = default(PointInt);
			Selected = false;
		}

		/// <summary>
		/// Compares the settings with another instance, ignoring location and selection.
		/// </summary>
		public bool SameAs(ElementSettings other)
		{
			// Compares with exact ==, so float and double fields must match exactly, and a NaN in
			// any of them makes the result false. Location and Selected are left out, so a moved
			// or selected element still counts as the same.
			return other.Angle == Angle
				&& other.Visible == Visible
				&& other.Opacity == Opacity
				&& other.Scale == Scale
				&& other.OffsetX == OffsetX
				&& other.OffsetY == OffsetY
				&& other.OffsetZ == OffsetZ
				&& other.Flags == Flags
				&& other.Order == Order
				&& other.Count == Count
				&& other.Style == Style
				&& other.Mode == Mode
				&& other.Height == Height
				&& other.ValueX == ValueX
				&& other.ValueY == ValueY
				&& other.ValueZ == ValueZ
				&& other.Kind == Kind
				&& other.Fill == Fill
				&& other.Alignment == Alignment
				&& other.Size3D.Width == Size3D.Width
				&& other.Size3D.Height == Size3D.Height
				&& other.Size3D.Depth == Size3D.Depth
				&& other.Index == Index
				&& other.Width == Width;
		}
	}
}
