/*
 * Describes how a drawing primitive is styled, as a value type: kind, size, three colors, border,
 * fill mode, line style, blend, shape, 3D size, count and three numeric parameters. The short
 * constructor forwards to the full one with zero colors, a border width of 1, zero offset and
 * scale 1. IsSameAs compares two styles field by field.
 */
using System;
using ElvaRo.RenderingDefinitions;

namespace LightningChart.WPF.Charting.ChartControls
{
	internal struct PrimitiveStyle
    {
		public tavvw Kind;

		public int Id;

		public bool Visible;

		public float Width;

		public float Height;

		public int color1;

		public int color2;

		public int color3;

		public tavvv FillMode;

		public tavvs LineStyle;

		public float borderWidth;

		public int BorderColor;

		public float Offset;

		public int Flags;

		public float Scale;

		public PointInt Origin;

		public tavvx Shape;

		public tavvq Blend;

		public SizeFloat3D Size3D;

		public int Count;

		public double ParamX;

		public double ParamY;

		public double ParamZ;

		public bool Flag;

		public PrimitiveStyle(tavvw kind, float width, float height)
			: this(kind, width, height, 0, 0, 0, 0, 1f, 0f, 1f)
		{
		}

		/// <summary>
		/// A struct constructor must assign every field, so those not given as arguments get fixed
		/// starting values: Id -1, visible, count 1, zero parameters, default Origin and Size3D,
		/// and fixed enum members.
		/// </summary>
		public PrimitiveStyle(tavvw kind, float width, float height, int firstColor, int secondColor, int thirdColor, int borderColor, float borderLineWidth, float offset, float scale = 1f)
		{
			Kind = kind;
			Width = width;
			Height = height;
			color1 = firstColor;
			color2 = secondColor;
			color3 = thirdColor;
			BorderColor = borderColor;
			borderWidth = borderLineWidth;
			Offset = offset;
			Scale = scale;
			Id = -1;
			Visible = true;
			FillMode = tavvv.rbgsq;
			LineStyle = tavvs.rbgsh;
			Flags = 0;
			Blend = tavvq.rbgrt;
			Shape = tavvx.rbgtg;
			Size3D = default(SizeFloat3D);
			Count = 1;
			ParamX = 0.0;
			ParamY = 0.0;
			ParamZ = 0.0;
			Origin = default(PointInt);
			Flag = false;
		}

        /// <summary>
        /// Origin and Flag are not compared, so two styles that differ only there count as the
        /// same. Float and double fields use ==, so a NaN in any of them makes a style unequal even
        /// to itself.
        /// </summary>
        public bool IsSameAs(PrimitiveStyle other)
        {
            return other.Offset == Offset && other.Visible == Visible && other.Scale == Scale && other.borderWidth == borderWidth && other.color1 == color1 && other.color2 == color2 && other.color3 == color3 && other.Flags == Flags && other.BorderColor == BorderColor && other.Count == Count && other.LineStyle == LineStyle && other.FillMode == FillMode && other.Height == Height && other.ParamX == ParamX && other.ParamY == ParamY && other.ParamZ == ParamZ && other.Kind == Kind && other.Blend == Blend && other.Shape == Shape && other.Size3D.Width == Size3D.Width && other.Size3D.Height == Size3D.Height && other.Size3D.Depth == Size3D.Depth && other.Id == Id && other.Width == Width;
        }
    }
}
