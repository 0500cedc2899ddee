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
	internal struct RectangleRD {
		/// <summary>
		/// Right and Bottom are cached as X + Width and Y + Height. Every constructor and setter
		/// recomputes them, and the containment and intersection tests read only the cached edges.
		/// A default-initialized value has all six fields at zero, which keeps that rule and equals
		/// Empty.
		/// </summary>
		float m_fX;
		float m_fY;
		float m_fWidth;
		float m_fHeight;
		float m_fRight;
		float m_fBottom;

		#region Public Properties
		/// <summary>
		/// X-coordinate of the left edge of the rectangle.
		/// </summary>
		public float X {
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
		public float Y {
			get { return m_fY; }
			set {
				m_fY = value;
				m_fBottom = m_fY + m_fHeight;
			}
		}
		/// <summary>
		/// Width of the rectangle.
		/// </summary>
		public float Width {
			get { return m_fWidth; }
			set {
				m_fWidth = value;
				// Changing Width moves only the right edge; the left edge stays at X.
				m_fRight = m_fX + m_fWidth;
			}
		}
		/// <summary>
		/// Height of the rectangle.
		/// </summary>
		public float Height {
			get { return m_fHeight; }
			set {
				m_fHeight = value;
				m_fBottom = m_fY + m_fHeight;
			}
		}

		/// <summary>
		/// X-coordinate of the left edge of the rectangle.
		/// </summary>
		public float Left {
			get { return m_fX; }
		}
		/// <summary>
		/// X-coordinate of the right edge of the rectangle.
		/// </summary>
		public float Right {
			get { return m_fRight; }
		}
		/// <summary>
		/// Y-coordinate of the top edge of the rectangle
		/// </summary>
		public float Top {
			get { return m_fY; }
		}
		/// <summary>
		/// Y-coordinate of the bottom of the rectangle
		/// </summary>
		public float Bottom {
			get { return m_fBottom; }
		}

		/// <summary>
		/// Location of the rectangle, which is essentially a pair of X and Y coordinates referring to the top left corner of the rectangle.
		/// </summary>
		public PointFloat Location {
			get { return new PointFloat(m_fX, m_fY); }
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
		public SizeFloat Size {
			get { return new SizeFloat(m_fWidth, m_fHeight); }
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
		public RectangleRD(float fXLeft, float fYTop, float fWidth, float fHeight) {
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
		public RectangleRD(PointFloat xVertex, SizeFloat factSize) {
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
		public bool Contains(float iX, float iY) {
			// All four edges are inclusive, so a point on the border counts; e.g. (10, 5) lies in
			// (0, 0, 10, 10).
			return m_fX <= iX && iX <= m_fRight && m_fY <= iY && iY <= m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle contains (either fully or partially) the specified point.
		/// </summary>
		/// <param name="pt">The point.</param>
		public bool Contains(PointFloat pt) {
			return m_fX <= pt.X && pt.X <= m_fRight && m_fY <= pt.Y && pt.Y <= m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle entirely contains the specified point.
		/// </summary>
		/// <param name="pt">The point.</param>
		public bool ContainsEntirely(PointFloat pt) {
			// Strict comparisons leave out the border: (10, 5) is not entirely inside (0, 0, 10,
			// 10).
			return m_fX < pt.X && pt.X < m_fRight && m_fY < pt.Y && pt.Y < m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle entirely contains the specified rectangle.
		/// </summary>
		/// <param name="rt">The rectangle.</param>
		public bool Contains(RectangleRD rt) {
			// Edges may coincide, so a rectangle contains itself.
			return m_fX <= rt.m_fX && rt.m_fRight <= m_fRight && m_fY <= rt.m_fY && rt.m_fBottom <= m_fBottom;
		}
		/// <summary>
		/// Determines whether this rectangle is contained entirely in the specified rectangle.
		/// </summary>
		/// <param name="rt">The rectangle.</param>
		public bool ContainedBy(RectangleRD rt) {
			return rt.m_fX <= m_fX && m_fRight <= rt.m_fRight && rt.m_fY <= m_fY && m_fBottom <= rt.m_fBottom;
		}

		/// <summary>
		/// Determines whether the specified rectangle intersects with this rectangle.
		/// </summary>
		/// <param name="rt">The specified rectangle.</param>
		public bool IntersectsWith(RectangleRD rt) {
			// The comparisons are strict, so rectangles that only touch at an edge or a corner
			// count as intersecting; (0, 0, 10, 10) and (10, 0, 5, 5) do.
			return !(rt.m_fRight < m_fX || rt.m_fBottom < m_fY || m_fRight < rt.m_fX || m_fBottom < rt.m_fY);
		}
		/// <summary>
		/// Determines whether the specified rectangle intersects with this rectangle.
		/// IntersectsWith method with a change shown in the test below: m_fBottom and rt.m_fY
		/// </summary>
		/// <param name="rt">The specified rectangle.</param>
		public bool StrictIntersection(RectangleRD rt) {
			return !(rt.m_fRight < m_fX || m_fRight < rt.m_fX || rt.m_fY < m_fBottom || m_fY < rt.m_fBottom);
		}

		/// <summary>
		/// Returns the intersection of the two given rectangles.
		/// </summary>
		/// <param name="Rect1">Rectangle 1.</param>
		/// <param name="Rect2">Rectangle 2.</param>
		/// <returns></returns>
		public static RectangleRD Intersect(RectangleRD Rect1, RectangleRD Rect2) {
			// Assigning the struct copies it, so Rect1 is left unchanged and only the copy is
			// narrowed.
			RectangleRD rtCopy1 = Rect1;
			rtCopy1.Intersect(Rect2);
			return rtCopy1;
		}
		/// <summary>
		/// Moves the rectangle by the specified amount.
		/// </summary>
		/// <param name="iX">The x-coordinate of the translation.</param>
		/// <param name="iY">The y-coordinate of the translation.</param>
		public void Translate(float iX, float iY) {
			m_fX += iX;
			m_fY += iY;
			UpdateRightBottom();
		}
		/// <summary>
		/// Replaces this rectangle with the intersection of itself and the specified rectangle.
		/// </summary>
		/// <param name="rt">The specified rectangle.</param>
		public void Intersect(RectangleRD rt) {
			// On overlap this keeps the larger left and top and the smaller right and bottom; e.g.
			// (0, 0, 10, 10) with (5, 5, 10, 10) gives X=5, Y=5, Right=10, Bottom=10. Rectangles
			// that only touch yield a zero width or height.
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
				// The size is derived from the narrowed edges here, the reverse of the other
				// setters, since Right and Bottom were assigned directly.
				m_fWidth = m_fRight - m_fX;
				m_fHeight = m_fBottom - m_fY;
			}
			else {
				// With no overlap every field becomes zero, so the result equals Empty and IsEmpty
				// is true.
				m_fX = m_fY = m_fX = m_fRight = m_fWidth = m_fHeight = m_fBottom = m_fY = 0;
			}
		}

		/// <summary>
		/// Narrows this rectangle to the X span of the segment (BarSeries keeps only the bars' visible
		/// part of a segment); Y and height are kept. Without overlap the width becomes 0.
		/// </summary>
		public void GetVisibleXSegment(RectangleRD segment) {
			if (m_fX < segment.m_fX) {
				m_fX = segment.m_fX;
			}
			if (segment.m_fRight < m_fRight) {
				m_fRight = segment.m_fRight;
			}
			m_fWidth = Math.Max(0, m_fRight - m_fX);
			m_fRight = m_fX + m_fWidth;
		}

		/// <summary>
		/// Returns a value that indicates whether this rectangle is an empty rectangle (X, Y, Width and Height are all 0).
		/// </summary>
		public bool IsEmpty {
			// A zero-size rectangle at any position other than the origin is not empty by this
			// test.
			get { return X == 0 && Y == 0 && Width == 0 && Height == 0; }
		}
		#endregion
		#region == != implementation
		/// <summary>
		/// An empty rectangle (X=0, Y=0, Width=0, Height=0).
		/// </summary>
		public static RectangleRD Empty = new RectangleRD(0, 0, 0, 0);

		/// <summary>
		/// Determines whether two rectangles are equal in location and size.
		/// </summary>
		/// <param name="rect1">The first rectangle.</param>
		/// <param name="rect2">The second rectangle.</param>
		/// <returns></returns>
		public static bool operator ==(RectangleRD rect1, RectangleRD rect2) {
			// Only the four stored inputs are compared; Right and Bottom follow from them.
			return rect1.X == rect2.X && rect1.Y == rect2.Y && rect1.Width == rect2.Width && rect1.Height == rect2.Height;
		}
		/// <summary>
		/// Determines whether two rectangles are unequal in location and size.
		/// </summary>
		/// <param name="rect1">The first rectangle.</param>
		/// <param name="rect2">The second rectangle.</param>
		public static bool operator !=(RectangleRD rect1, RectangleRD rect2) {
			return rect1.X != rect2.X || rect1.Y != rect2.Y || rect1.Width != rect2.Width || rect1.Height != rect2.Height;
		}
		/// <summary>
		/// Determines whether the specified object is an equivalent object. (Overrides Object.Equals(Object).)
		/// </summary>
		/// <param name="obj">Any object.</param>
		/// <returns></returns>
		public override bool Equals(object obj) {
			// Equals defers to == so both always agree.
			return obj is RectangleRD && ((RectangleRD)obj) == this;
		}
		/// <summary>
		/// Returns an integer hash key for this RectangleRD.
		/// </summary>
		public override int GetHashCode() {
			// Each value is truncated toward zero before the XOR, so rectangles differing only in
			// fractions share a hash; equal rectangles still always hash alike.
			return (int)this.X ^ (int)this.Y ^ (int)this.Width ^ (int)this.Height;
		}
		/// <summary>
		/// For debugging only.
		/// </summary>
		public override string ToString() {
			return string.Format(global::jjkxj.mudtt(931), X, Y, Width, Height);
		}
		#endregion
	}
}
