// RectangleRDD: joined from 017_ElvaRo/src/ElvaRo/RenderingDefinitions/RectangleRDD.cs (the 017 flavour's copy); ElvaRo.Core holds none, 008's and 011's chart files use it.
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions {
	/// <summary>
	/// Stores a set of four floating-point numbers that represent the location and size of a rectangle.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverterEngine))]
	[StructLayout(LayoutKind.Sequential)]
	internal struct RectangleRDD {
		/// <summary>
		/// Right and Bottom are cached as X + Width and Y + Height and recomputed by every
		/// constructor and setter. The tests below read only these cached edges. A
		/// default-initialized value is all zeros and equals Empty.
		/// </summary>
		double m_fX;
		double m_fY;
		double m_fWidth;
		double m_fHeight;
		double m_fRight;
		double m_fBottom;

		#region Public Properties
		/// <summary>
		/// X-coordinate of the left edge of the rectangle.
		/// </summary>
		public double X {
			get { return m_fX; }
			set {
				m_fX = value;
				// Changing X shifts the right edge with it and keeps Width; e.g. X=2 with Width=10
				// gives Right=12.
				m_fRight = m_fX + m_fWidth;
			}
		}
		/// <summary>
		/// Y-coordinate of the top edge of the rectangle.
		/// </summary>
		public double Y {
			get { return m_fY; }
			set {
				m_fY = value;
				m_fBottom = m_fY + m_fHeight;
			}
		}
		/// <summary>
		/// Width of the rectangle.
		/// </summary>
		public double Width {
			get { return m_fWidth; }
			set {
				m_fWidth = value;
				m_fRight = m_fX + m_fWidth;
			}
		}
		/// <summary>
		/// Height of the rectangle.
		/// </summary>
		public double Height {
			get { return m_fHeight; }
			set {
				m_fHeight = value;
				m_fBottom = m_fY + m_fHeight;
			}
		}

		/// <summary>
		/// X-coordinate of the left edge of the rectangle.
		/// </summary>
		public double Left {
			get { return m_fX; }
		}
		/// <summary>
		/// X-coordinate of the right edge of the rectangle.
		/// </summary>
		public double Right {
			get { return m_fRight; }
		}
		/// <summary>
		/// Y-coordinate of the top edge of the rectangle
		/// </summary>
		public double Top {
			get { return m_fY; }
		}
		/// <summary>
		/// Y-coordinate of the bottom of the rectangle
		/// </summary>
		public double Bottom {
			get { return m_fBottom; }
		}

		/// <summary>
		/// Location of the rectangle, which is essentially a pair of X and Y coordinates referring to the top left corner of the rectangle.
		/// </summary>
		public PointDouble2D Location {
			get { return new PointDouble2D(m_fX, m_fY); }
			set {
				// Both coordinates are assigned before the shared recompute, so Right and Bottom
				// reflect the new pair.
				m_fX = value.X;
				m_fY = value.Y;
				UpdateRightBottom();
			}
		}
		/// <summary>
		/// Size of the rectangle. The same as the width and height of the rectangle.
		/// </summary>
		public SizeDouble Size {
			get { return new SizeDouble(m_fWidth, m_fHeight); }
			set {
				m_fWidth = value.Width;
				m_fHeight = value.Height;
				UpdateRightBottom();
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor method. Creates a new rectangle with the specified location and size.
		/// </summary>
		/// <param name="fXLeft">X-coordinate of the left edge of the rectangle.</param>
		/// <param name="fYTop">Y-coordinate of the top edge of the rectangle.</param>
		/// <param name="fWidth">The width of the rectangle.</param>
		/// <param name="fHeight">The height of the rectangle.</param>
		public RectangleRDD(double fXLeft, double fYTop, double fWidth, double fHeight) {
			m_fX = fXLeft;
			m_fY = fYTop;
			m_fWidth = fWidth;
			m_fHeight = fHeight;
			m_fRight = m_fX + m_fWidth;
			m_fBottom = m_fY + m_fHeight;
		}
		/// <summary>
		/// Constructor method. Creates a new rectangle with the specified location and size.
		/// </summary>
		/// <param name="xVertex">Location of the left top corner of the rectangle.</param>
		/// <param name="factSize">Size of the rectangle.</param>
		public RectangleRDD(PointDouble2D xVertex, SizeDouble factSize) {
			m_fX = xVertex.X;
			m_fY = xVertex.Y;
			m_fWidth = factSize.Width;
			m_fHeight = factSize.Height;
			m_fRight = m_fX + m_fWidth;
			m_fBottom = m_fY + m_fHeight;
		}
		#endregion

		#region Methods
		void UpdateRightBottom() {
			m_fRight = m_fX + m_fWidth;
			m_fBottom = m_fY + m_fHeight;
		}

		/// <summary>
		/// Determines whether this rectangle contains (either fully or partially) the specified point.
		/// </summary>
		/// <param name="iX">The x-coordinate of the point.</param>
		/// <param name="iY">The y-coordinate of the point.</param>
		public bool Contains(double iX, double iY) {
			// All four edges are inclusive, so a point on the border counts as contained.
			return m_fX <= iX && iX <= m_fRight && m_fY <= iY && iY <= m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle contains (either fully or partially) the specified point.
		/// </summary>
		/// <param name="pt">The point.</param>
		public bool Contains(PointDouble2D pt) {
			return m_fX <= pt.X && pt.X <= m_fRight && m_fY <= pt.Y && pt.Y <= m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle entirely contains the specified rectangle.
		/// </summary>
		/// <param name="rt">The rectangle.</param>
		public bool Contains(RectangleRDD rt) {
			// Edges may coincide, so a rectangle contains itself.
			return m_fX <= rt.m_fX && rt.m_fRight <= m_fRight && m_fY <= rt.m_fY && rt.m_fBottom <= m_fBottom;
		}
		/// <summary>
		/// Determines whether the specified rectangle intersects with this rectangle.
		/// </summary>
		/// <param name="rt">The specified rectangle.</param>
		public bool IntersectsWith(RectangleRDD rt) {
			// Strict comparisons make rectangles that only touch at an edge or a corner count as
			// intersecting.
			return !(rt.m_fRight < m_fX || rt.m_fBottom < m_fY || m_fRight < rt.m_fX || m_fBottom < rt.m_fY);
		}

		/// <summary>
		/// Returns the intersection of the two given rectangles.
		/// </summary>
		/// <param name="Rect1">Rectangle 1.</param>
		/// <param name="Rect2">Rectangle 2.</param>
		/// <returns></returns>
		public static RectangleRDD Intersect(RectangleRDD Rect1, RectangleRDD Rect2) {
			// The struct is copied on assignment, so Rect1 itself is not modified.
			RectangleRDD rtCopy1 = Rect1;
			rtCopy1.Intersect(Rect2);
			return rtCopy1;
		}
		/// <summary>
		/// Moves rectangle
		/// </summary>
		/// <param name="iX">The x-coordinate of the translation.</param>
		/// <param name="iY">The y-coordinate of the translation.</param>
		public void Translate(double iX, double iY) {
			m_fX += iX;
			m_fY += iY;
			UpdateRightBottom();
		}

		/// <summary>
		/// Replaces this rectangle with the intersection of itself and the specified rectangle.
		/// </summary>
		/// <param name="rt">The specified rectangle.</param>
		public void Intersect(RectangleRDD rt) {
			// On overlap this keeps the larger left and top and the smaller right and bottom; e.g.
			// (0, 0, 10, 10) with (5, 5, 10, 10) gives a 5 by 5 rectangle at (5, 5). Touching
			// rectangles yield a zero width or height.
			if (IntersectsWith(rt)) {
				if (m_fX < rt.m_fX) {
					m_fX = rt.m_fX;
				}
				if (m_fY < rt.m_fY) {
					m_fY = rt.m_fY;
				}
				if (rt.m_fRight < m_fRight) {
					m_fRight = rt.m_fRight;
				}
				if (rt.m_fBottom < m_fBottom) {
					m_fBottom = rt.m_fBottom;
				}
				// The size is derived from the narrowed edges, the reverse of the property
				// setters.
				m_fWidth = m_fRight - m_fX;
				m_fHeight = m_fBottom - m_fY;
			}
			else {
				// With no overlap every field becomes zero, so the result equals Empty.
				m_fX = m_fY = m_fX = m_fRight = m_fWidth = m_fHeight = m_fBottom = m_fY = 0;
			}
		}

		/// <summary>
		/// Returns a value that indicates whether this rectangle is an empty rectangle (X, Y, Width and Height are all 0).
		/// </summary>
		public bool IsEmpty {
			// A zero-size rectangle away from the origin is not empty by this test.
			get { return X == 0 && Y == 0 && Width == 0 && Height == 0; }
		}
		#endregion
		#region == != implementation
		/// <summary>
		/// An empty rectangle (X=0, Y=0, Width=0, Height=0).
		/// </summary>
		public static RectangleRDD Empty = new RectangleRDD(0, 0, 0, 0);

		/// <summary>
		/// Determines whether two rectangles are equal in location and size.
		/// </summary>
		/// <param name="rect1">The first rectangle.</param>
		/// <param name="rect2">The second rectangle.</param>
		/// <returns></returns>
		public static bool operator ==(RectangleRDD rect1, RectangleRDD rect2) {
			// Only the four stored inputs are compared; the cached edges follow from them.
			return rect1.X == rect2.X && rect1.Y == rect2.Y && rect1.Width == rect2.Width && rect1.Height == rect2.Height;
		}
		/// <summary>
		/// Determines whether two rectangles are unequal in location and size.
		/// </summary>
		/// <param name="rect1">The first rectangle.</param>
		/// <param name="rect2">The second rectangle.</param>
		public static bool operator !=(RectangleRDD rect1, RectangleRDD rect2) {
			return rect1.X != rect2.X || rect1.Y != rect2.Y || rect1.Width != rect2.Width || rect1.Height != rect2.Height;
		}
		/// <summary>
		/// Determines whether the specified object is an equivalent object. (Overrides Object.Equals(Object).)
		/// </summary>
		/// <param name="obj">Any object.</param>
		/// <returns></returns>
		public override bool Equals(object obj) {
			return obj is RectangleRDD && ((RectangleRDD)obj) == this;
		}
		/// <summary>
		/// Returns an integer hash key for this RectangleRDD.
		/// </summary>
		public override int GetHashCode() {
			// Values are truncated to int before the XOR, so fractional differences do not change
			// the hash, and equal rectangles always hash alike.
			return (int)this.X ^ (int)this.Y ^ (int)this.Width ^ (int)this.Height;
		}
		/// <summary>
		/// For debugging only.
		/// </summary>
		public override string ToString() {
			return string.Format(global::jjkxj.mudtt(947), X, Y, Width, Height);
		}
		#endregion
	}
}
