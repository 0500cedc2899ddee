/*
 * Shared helpers and base state for an abstract rendering engine. The geometry helpers cover
 * ray–triangle picking, splitting a line into dash segments with an interpolated color or value,
 * corner quads for thick lines, triangle fans, gradient color resolution, vertex rotation, and
 * aspect-ratio fitting. It also holds a message struct, an id/index/name struct, static border
 * index tables, headless/service-mode state, and many virtual hooks whose base bodies are mostly
 * empty or return a fixed value. The dash splitters keep their pattern state in ref parameters, so
 * successive calls for the pieces of one polyline continue a single pattern. rbifh builds a
 * primitive mesh and its transform, then passes both to the overridable rbrdw.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace ElvaRo.RenderingEngine
{
	abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
	{
		/// <summary>
		/// Coreamount in use.
		/// </summary>
		protected static int m_iCoreCount = Environment.ProcessorCount;

		/// <summary>
		/// Minimum required point count for arc drawings.
		/// </summary>
		protected static readonly int m_DefaultMinArcPointCount = 7;

		#region Errors

		/// <summary>
		/// Value type for one engine message: severity, message type, description, details, sender,
		/// source and timestamp.
		/// </summary>
		[Description("Structure for EngineMessage.")]
		internal struct jjbmf
		{

			[Description("Message severity level.")]
			internal MessageSeverity rbihk;



			[Description("Message type.")]
			internal EngineMessageType rbiap;



			[Description("Message description.")]
			internal string rbfiz;



			[Description("Message details.")]
			internal string rbiar;



			[Description("Sender rendering engine.")]
			internal IRenderingEngine rbihl;



			[Description("Source of the error.")]
			internal object rbihm;



			[Description("Time when error occured.")]
			internal DateTime rbiao;

			public override string ToString()
			{
				// Fields are joined in a fixed order with separator text from tawgm.rbqwg. Sender
				// and source use ?. so a null one adds empty text, and null description or details
				// also add empty text.
				return global::tawgm.rbqwg(31348) + this.rbihk.ToString() + global::tawgm.rbqwg(31235) + this.rbiap.ToString() + global::tawgm.rbqwg(31283) + this.rbfiz + global::tawgm.rbqwg(31198) + global::tawgm.rbqwg(30813) + this.rbiar + global::tawgm.rbqwg(30798) + this.rbihl?.ToString() + global::tawgm.rbqwg(30842) + this.rbihm?.ToString() + global::tawgm.rbqwg(30737) + this.rbiao.ToString();
			}

			internal jjbmf(MessageSeverity severity, EngineMessageType messageType, string description, string details, IRenderingEngine sender, object source, DateTime time)
			{
				// Zeroes every field first, so the struct is fully assigned before each field is
				// set from the arguments below.
				this = default(RenderingEngineBase.jjbmf);
				this.rbihk = severity;
				this.rbiap = messageType;
				this.rbiar = details;
				this.rbfiz = description;
				this.rbihl = sender;
				this.rbihm = source;
				this.rbiao = time;
			}
		}

		#endregion

		#region Other

		/// <summary>
		/// Holds an id, an index and a name. rbifr gives an instance with id and index of -1 and a
		/// null name, and rbgkd reports whether the id is set.
		/// </summary>
		protected struct jjbmb
		{
			internal int rbgzc;

			internal int rbifp;

			internal string rbifq;

			internal static RenderingEngineBase.jjbmb rbifr
			{
				get
				{
					return new RenderingEngineBase.jjbmb
					{
						rbgzc = -1,
						rbifp = -1
					};
				}
			}

			public bool rbgkd
			{
				get
				{
					// Only a strictly positive id counts, so both the -1 from rbifr and an id of 0
					// give false.
					return this.rbgzc > 0;
				}
			}

			/// <summary>
			/// Stores the arguments without checking them; an id of 0 or less makes rbgkd false.
			/// </summary>
			internal jjbmb(int id, int index, string name)
			{
				this.rbgzc = id;
				this.rbifp = index;
				this.rbifq = name;
			}
		}

		/// <summary>
		/// Single-character arrays allocated once per type and shared by every instance.
		/// </summary>
		static char[] newLine = new char[]{
			'\n'
		};

		static char[] space = new char[]{
			' '
		};

		static char[] slash = new char[]{
			'/'
		};

		static char[] doubleBSlash = new char[]{
			'\\'
		};

		static char[] dot = new char[]{
			'.'
		};

		/// <summary>
		/// Sixteen fixed indices that rbifm copies unchanged into the target buffer when its offset
		/// is positive; firstIndex is not added to them.
		/// </summary>
		static uint[] m_aBorderIndexWithFill = new uint[]{
			1u,
			8u,
			8u,
			7u,
			9u,
			10u,
			11u,
			12u,
			13u,
			14u,
			15u,
			16u,
			17u,
			18u,
			8u,
			7u
		};

		/// <summary>
		/// Fourteen offsets relative to a border's first vertex, used by rbifm when its offset is
		/// not positive. Values run from 0 to 11, so a border covers 12 consecutive vertices. The
		/// last two entries repeat the first two, so the sequence ends where it began.
		/// </summary>
		internal static uint[] m_aBorderIndex = new uint[]{
			0u,
			1u,
			3u,
			2u,
			5u,
			4u,
			7u,
			6u,
			9u,
			8u,
			11u,
			10u,
			0u,
			1u
		};

		#endregion

		#region 2DPlotter

		#region Functions

		/// <summary>
		/// Returns the intersection position of a Ray and a triangle and stores the closest hit.
		/// </summary>
		/// <param name="candidate">Object in question.</param>
		/// <param name="ray">Ray to intersect.</param>
		/// <param name="closestDistance">Closest distance found so far in world space.</param>
		/// <param name="result">PickResult3D structure that will contain information about the intersected object.</param>
		/// <param name="callCount">Not used.</param>
		/// <param name="vertex1">Position of vertex 1 that is processed by this method.</param>
		/// <param name="vertex2">Position of vertex 2 that is processed by this method.</param>
		/// <param name="vertex3">Position of vertex 3 that is processed by this method.</param>
		/// <returns>The position of Ray and plane intersection in world space.</returns>
		public static SharpDX.Vector3 rbifg(tawbs candidate, ref SharpDX.Ray ray, ref float closestDistance, ref tawbs result, uint callCount, ref SharpDX.Vector3 vertex1, ref SharpDX.Vector3 vertex2, ref SharpDX.Vector3 vertex3)
		{
			SharpDX.Vector3 hitPoint;
			// SharpDX tests the ray against the triangle and writes the hit position to hitPoint.
			// That value is returned even when there is no hit, so callers should judge a hit by
			// closestDistance or result, not by the return value.
			if (ray.Intersects(ref vertex1, ref vertex2, ref vertex3, out hitPoint))
			{
				float distance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
				// Strict less-than: a later triangle at exactly the same distance does not replace
				// the earlier hit.
				if (distance < closestDistance)
				{
					closestDistance = distance;
					// tawbs is a reference type (rbifd uses it with as), so result now points to
					// the candidate object itself and the writes below change that object.
					result = candidate;
					result.rbibm = hitPoint;
					result.rbibn[0] = vertex1;
					result.rbibn[1] = vertex2;
					result.rbibn[2] = vertex3;
					// rbibo ends as the index (0 to 2) of the vertex nearest the hit. Squared
					// distances avoid square roots, and ties keep the lower index. For squared
					// distances 4, 1, 1 the result is 1.
					result.rbibo = 0;
					float nearest = SharpDX.Vector3.DistanceSquared(hitPoint, vertex1);
					float current = SharpDX.Vector3.DistanceSquared(hitPoint, vertex2);
					if (current < nearest)
					{
						nearest = current;
						result.rbibo = 1;
					}
					current = SharpDX.Vector3.DistanceSquared(hitPoint, vertex3);
					if (current < nearest)
					{
						nearest = current;
						result.rbibo = 2;
					}
				}
			}
			return hitPoint;
		}

		/// <summary>
		/// Splits the line from start to end into alternating drawn and skipped pieces and returns
		/// vertex pairs for the drawn pieces only, with colors from ColorLerp. Line styles not
		/// handled below leave pattern null and give an empty array. The ref arguments carry the
		/// leftover length, pattern slot and draw flag into the next call, so a dash can continue
		/// across polyline corners.
		/// </summary>
		protected global::tawbl[] rbifa(SharpDX.Vector3 start, SharpDX.Vector3 end, tavvz lineStyle, int lineWidth, int startColor, int endColor, ref float remainder, ref int patternIndex, ref bool drawSegment)
		{
			List<global::tawbl> segments = new List<tawbl>();
			// Pattern lengths scale with width. For width 2, unit is 0.25, so rbgtl gives 4,4 and
			// rbgtm gives 3,2.5,0.5,2.5.
			float unit = (float)lineWidth / 8f;
			float[] pattern = null;
			if (lineStyle == tavvz.rbgtl)
			{
				pattern = new float[]
				{
					unit * 16f,
					unit * 16f
				};
			}
			else if (lineStyle == tavvz.rbgtm)
			{
				pattern = new float[]
				{
					unit * 12f,
					unit * 10f,
					unit * 2f,
					unit * 10f
				};
			}
			else if (lineStyle == tavvz.rbgtj)
			{
				pattern = new float[]
				{
					unit * 4f,
					unit * 4f
				};
			}
			else if (lineStyle == tavvz.rbgto)
			{
				pattern = new float[]
				{
					unit,
					unit
				};
			}
			if (pattern != null)
			{
				SharpDX.Vector3 direction = new SharpDX.Vector3(end.X - start.X, end.Y - start.Y, end.Z - start.Z);
				float length = direction.Length();
				direction.Normalize();
				float travelled = 0f;
				SharpDX.Vector3 current = start;
				int currentColor = startColor;
				int nextColor = endColor;
				// A zero-length line never enters the loop, so it returns an empty array and
				// leaves the ref state unchanged.
				while (travelled < length)
				{
					float step = 0f;
					// A non-zero remainder is used before the pattern entry. After a full step it
					// is set to the next entry, which matches the entry patternIndex then points
					// to, so only a leftover from an earlier call changes the step.
					if (remainder != 0f)
					{
						step = remainder;
					}
					else
					{
						step = pattern[patternIndex];
					}
					travelled += step;
					SharpDX.Vector3 next;
					if (travelled < length)
					{
						next.X = current.X + step * direction.X;
						next.Y = current.Y + step * direction.Y;
						next.Z = current.Z + step * direction.Z;
						// Example with width 8 (unit 1), rbgtj (4,4) and length 10, starting
						// fresh: piece 0–4 is drawn, 4–8 is skipped, then 8–12 passes the end, so
						// 8–10 is drawn and remainder becomes 2. The next call draws 2 more units
						// of that dash.
						remainder = pattern[(patternIndex + 1) % pattern.Length];
						// The fraction travelled/length is strictly between 0 and 1 here, so
						// interior points get blended colors.
						nextColor = ColorLerp(startColor, endColor, travelled / length);
					}
					else
					{
						next.X = end.X;
						next.Y = end.Y;
						next.Z = end.Z;
						if (drawSegment)
						{
							segments.Add(new global::tawbl(current.X, current.Y, current.Z, currentColor));
							// The final point always takes endColor exactly, not an interpolated
							// color.
							segments.Add(new global::tawbl(next.X, next.Y, next.Z, endColor));
						}
						// Overshoot past the end becomes the leftover of the current piece.
						// patternIndex and drawSegment are not advanced, so the next call resumes
						// the same piece.
						remainder = travelled - length;
						break;
					}
					if (drawSegment)
					{
						segments.Add(new global::tawbl(current.X, current.Y, current.Z, currentColor));
						segments.Add(new global::tawbl(next.X, next.Y, next.Z, nextColor));
					}
					current = next;
					drawSegment = !drawSegment;
					patternIndex++;
					if (pattern.Length <= patternIndex)
					{
						patternIndex = 0;
					}
					currentColor = nextColor;
				}
			}
			return segments.ToArray();
		}

		/// <summary>
		/// Same dash-splitting algorithm as the color overload, but each vertex carries a float
		/// blended with ValueLerp instead of a packed color. Changes to the stepping logic should
		/// be made in both overloads.
		/// </summary>
		protected global::tawbm[] rbifa(SharpDX.Vector3 start, SharpDX.Vector3 end, tavvz lineStyle, int lineWidth, float startValue, float endValue, ref float remainder, ref int patternIndex, ref bool drawSegment)
		{
			List<global::tawbm> segments = new List<tawbm>();
			float unit = (float)lineWidth / 8f;
			float[] pattern = null;
			if (lineStyle == tavvz.rbgtl)
			{
				pattern = new float[]
				{
					unit * 16f,
					unit * 16f
				};
			}
			else if (lineStyle == tavvz.rbgtm)
			{
				pattern = new float[]
				{
					unit * 12f,
					unit * 10f,
					unit * 2f,
					unit * 10f
				};
			}
			else if (lineStyle == tavvz.rbgtj)
			{
				pattern = new float[]
				{
					unit * 4f,
					unit * 4f
				};
			}
			else if (lineStyle == tavvz.rbgto)
			{
				pattern = new float[]
				{
					unit,
					unit
				};
			}
			if (pattern != null)
			{
				SharpDX.Vector3 direction = new SharpDX.Vector3(end.X - start.X, end.Y - start.Y, end.Z - start.Z);
				float length = direction.Length();
				direction.Normalize();
				float travelled = 0f;
				SharpDX.Vector3 current = start;
				float currentValue = startValue;
				float nextValue = endValue;
				while (travelled < length)
				{
					float step = 0f;
					if (remainder != 0f)
					{
						step = remainder;
					}
					else
					{
						step = pattern[patternIndex];
					}
					travelled += step;
					SharpDX.Vector3 next;
					if (travelled < length)
					{
						next.X = current.X + step * direction.X;
						next.Y = current.Y + step * direction.Y;
						next.Z = current.Z + step * direction.Z;
						remainder = pattern[(patternIndex + 1) % pattern.Length];
						// Same fraction as the color overload: travelled over total length, always
						// below 1 in this branch.
						nextValue = ValueLerp(startValue, endValue, travelled / length);
					}
					else
					{
						next.X = end.X;
						next.Y = end.Y;
						next.Z = end.Z;
						if (drawSegment)
						{
							segments.Add(new global::tawbm(current.X, current.Y, current.Z, currentValue));
							segments.Add(new global::tawbm(next.X, next.Y, next.Z, endValue));
						}
						// Carries the overshoot into the next call, as in the color overload.
						remainder = travelled - length;
						break;
					}
					if (drawSegment)
					{
						segments.Add(new global::tawbm(current.X, current.Y, current.Z, currentValue));
						segments.Add(new global::tawbm(next.X, next.Y, next.Z, nextValue));
					}
					current = next;
					drawSegment = !drawSegment;
					patternIndex++;
					if (pattern.Length <= patternIndex)
					{
						patternIndex = 0;
					}
					currentValue = nextValue;
				}
			}
			return segments.ToArray();
		}

		/// <summary>
		/// Sets the corner coordinates of a rectangle and its texture range, optionally flipping the range.
		/// </summary>
		/// <param name="uMin">Target range 1 start.</param>
		/// <param name="uMax">Target range 1 end.</param>
		/// <param name="vMin">Target range 2 start.</param>
		/// <param name="vMax">Target range 2 end.</param>
		/// <param name="flipU">Should first pair be swapped.</param>
		/// <param name="flipV">Should second pair be swapped.</param>
		/// <param name="x1">X1 value.</param>
		/// <param name="y1">Y1 value.</param>
		/// <param name="x2">X2 value.</param>
		/// <param name="y2">Y2 value.</param>
		/// <param name="uMinSource">Source for range 1 start.</param>
		/// <param name="uMaxSource">Source for range 1 end.</param>
		/// <param name="vMinSource">Source for range 2 start.</param>
		/// <param name="vMaxSource">Source for range 2 end.</param>
		protected void rbifb(ref float uMin, ref float uMax, ref float vMin, ref float vMax, bool flipU, bool flipV, float x1, float y1, float x2, float y2, float uMinSource, float uMaxSource, float vMinSource, float vMaxSource, out float cornerX1, out float cornerY1, out float cornerX2, out float cornerY2, out float cornerX3, out float cornerY3, out float cornerX4, out float cornerY4)
		{
			// Corners 1 and 2 lie on the x1 edge and corners 3 and 4 on the x2 edge, with odd
			// corners at y2 and even corners at y1. For x1=0, y1=0, x2=4, y2=2 this gives (0,2),
			// (0,0), (4,2), (4,0).
			cornerX1 = x1;
			cornerY1 = y2;
			cornerX2 = x1;
			cornerY2 = y1;
			cornerX3 = x2;
			cornerY3 = y2;
			cornerX4 = x2;
			cornerY4 = y1;
			// The source ranges are copied into the ref outputs first, so the flip flags act only
			// on those outputs.
			vMin = vMinSource;
			vMax = vMaxSource;
			uMin = uMinSource;
			uMax = uMaxSource;
			if (flipV)
			{
				global::tawcb.rbiiq<float>(ref vMin, ref vMax);
			}
			if (flipU)
			{
				global::tawcb.rbiiq<float>(ref uMin, ref uMax);
			}
		}

		/// <summary>
		/// Transforms the points of an object by a matrix into separate coordinate arrays.
		/// </summary>
		public static void rbifc(global::tawbs source, SharpDX.Matrix transform, out float[] xValues, out float[] yValues, out float[] zValues)
		{
			// An empty point array gives three zero-length arrays.
			int pointCount = source.rbibj.rbibb.Length;
			xValues = new float[pointCount];
			yValues = new float[pointCount];
			zValues = new float[pointCount];
			for (int i = 0; i < source.rbibj.rbibb.Length; i++)
			{
				var point = source.rbibj.rbibb[i];
				// SharpDX transforms the point with w taken as 1 and returns a Vector4. Only X, Y
				// and Z are kept, with no division by W.
				SharpDX.Vector4 transformed = SharpDX.Vector3.Transform(new SharpDX.Vector3(point.X, point.Y, point.Z), transform);
				xValues[i] = transformed.X;
				yValues[i] = transformed.Y;
				zValues[i] = transformed.Z;
			}
		}

		/// <summary>
		/// Copies a chain of linked objects.
		/// </summary>
		public static object rbifd(object source)
		{
			// Clones the first object, then walks the rbibk links and appends a clone of each
			// later object to the new chain in the same order. The head of the cloned chain is
			// returned, and the original chain is only read.
			global::tawbs original = source as global::tawbs;
			global::tawbs copy = original.rbfnn();
			global::tawbs head = copy;
			while (original != null)
			{
				// Moves to the next original before copying, because the head was already cloned
				// above.
				original = original.rbibk;
				if (original != null)
				{
					copy.rbibk = original.rbfnn();
					copy = copy.rbibk;
				}
			}
			return head;
		}

		/// <summary>
		/// Calculates the four corners of a thick line between two points.
		/// </summary>
		public static void rbife(float angle, float halfWidth, PointFloat start, PointFloat end, out PointFloat corner1, out PointFloat corner2, out PointFloat corner3, out PointFloat corner4)
		{
			// Exactly vertical and exactly horizontal lines skip the sin/cos offset and are built as
			// axis-aligned rectangles. The far end is extended by 1 so the end pixel is covered.
			if (angle == cfPI_Per2 || angle == -cfPI_Per2)
			{
				float low;
				float high;
				if (start.Y > end.Y)
				{
					low = end.Y;
					high = start.Y + 1f;
				}
				else
				{
					low = start.Y;
					high = end.Y + 1f;
				}
				if (low == high)
				{
					low--;
				}
				// Vertical case: corners 1 and 3 sit at +halfWidth and 2 and 4 at −halfWidth,
				// spanning low to high in either direction. For start (5,2), end (5,8) and
				// halfWidth 1 this gives (6,2), (4,2), (6,9), (4,9).
				corner3.X = corner1.X = start.X + halfWidth;
				corner4.X = corner2.X = start.X - halfWidth;
				corner2.Y = corner1.Y = low;
				corner4.Y = corner3.Y = high;
				return;
			}
			// The angles are compared exactly, and 3.1415927f is π as a float, so angles that are
			// only near horizontal go through the general path below.
			if (angle == 0f || angle == 3.1415927f)
			{
				float left;
				float right;
				if (start.X < end.X)
				{
					left = start.X;
					right = end.X + 1f;
				}
				else
				{
					left = end.X;
					right = start.X + 1f;
				}
				corner2.X = corner1.X = left;
				corner4.X = corner3.X = right;
				// Corners 1 and 3 get −halfWidth, the same side the general formula gives at angle
				// 0, where offsetY equals −halfWidth.
				corner3.Y = corner1.Y = start.Y - halfWidth;
				corner4.Y = corner2.Y = start.Y + halfWidth;
				return;
			}
			// offsetX is halfWidth·sin(angle) and offsetY is −halfWidth·cos(angle). The offset is perpendicular
			// to the line, so both sides are pushed out by halfWidth.
			float offsetX = halfWidth * (float)Math.Sin(angle);
			float offsetY = -halfWidth * (float)Math.Cos(angle);
			corner1.X = start.X + offsetX;
			corner1.Y = start.Y + offsetY;
			corner3.X = end.X + offsetX;
			corner3.Y = end.Y + offsetY;
			corner2.X = start.X - offsetX;
			corner2.Y = start.Y - offsetY;
			corner4.X = end.X - offsetX;
			corner4.Y = end.Y - offsetY;
		}

		/// <summary>
		/// Fills a triangle fan around a center point.
		/// </summary>
		public static void rberh<TVertex>(PointFloat center, global::tawca area, bool flag, float valueA, float valueB, float valueC, float valueD, SharpDX.Vector2[] offsets, ref TVertex[] vertices, int centerColor, int edgeColor, global::tavvv colorModel) where TVertex : RenderingEngineBase.jjbmk
		{
			// Writes three vertices per offset in place, so vertices must already hold at least 3
			// × offsets.Length entries. With 4 offsets, 12 vertices are written, and the last
			// triangle joins offsets[3] back to offsets[0].
			int offsetCount = offsets.Length;
			int innerColor = centerColor;
			int outerColor = edgeColor;
			// Color model rbgsl makes the edge color equal the center color, so the fan is filled
			// with one color.
			if (colorModel == tavvv.rbgsl)
			{
				outerColor = innerColor;
			}
			int vertexIndex = 0;
			for (int i = 0; i < offsetCount; i++)
			{
				int nextIndex = i == offsetCount - 1 ? 0 : i + 1;

				vertices[vertexIndex].rbrob = center.X;
				vertices[vertexIndex].rbroc = center.Y;
				vertices[vertexIndex].rbroe = innerColor;
				vertexIndex++;

				vertices[vertexIndex].rbrob = center.X + offsets[i].X;
				vertices[vertexIndex].rbroc = center.Y + offsets[i].Y;
				vertices[vertexIndex].rbroe = outerColor;
				vertexIndex++;

				vertices[vertexIndex].rbrob = center.X + offsets[nextIndex].X;
				vertices[vertexIndex].rbroc = center.Y + offsets[nextIndex].Y;
				vertices[vertexIndex].rbroe = outerColor;
				vertexIndex++;
			}
		}

		#endregion

		#region Nested Types

		private sealed partial class jjbml
		{
			/// <summary>
			/// Holder of fields with no behaviour of its own.
			/// </summary>
			public int rbexw;

			public bool rbexx;

			public global::tavwx[] rbevz;

			public PointFloat[] rbexy;

			public SharpDX.Vector2[] rbexz;

			public int rbiht;

			public SharpDX.Vector2[] rbeyb;

			public int rbeyc;

			public int rbeyd;

			public int rbihu;

			public int rbihv;
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Is being disposed.
		/// </summary>
		public bool IsDisposing { get { return this.rbfge; } }

		/// <summary>
		/// The getter returns the computed flag, not the value last set. Setting false can still
		/// read back true when headless or service mode also applies.
		/// </summary>
		public bool HeadlessMode
		{
			get { return m_bHeadless; }
			set
			{
				m_bUSetHeadlessness = value;
				rbiff();
			}
		}

		public bool ServiceMode
		{
			get { return m_bInServiceMode; }
		}

		void rbiff()
		{
			// The Process object is disposed right away. Session 0 is the Windows session that
			// services run in, so it marks service mode.
			using (Process p = Process.GetCurrentProcess())
			{
				m_bInServiceMode = (p.SessionId == 0);
			}

			bool oldHeadlessnessValue = m_bHeadless;

			// Headless is true if any of the three conditions holds, and rbrdu runs only when that
			// combined value changes.
			m_bHeadless = (m_bInHeadlessMode || m_bInServiceMode || m_bUSetHeadlessness);

			if (oldHeadlessnessValue != m_bHeadless)
			{
				rbrdu();
			}
		}

		public virtual double FPS
		{
			// The base engine reports -1; engines that measure frame rate override this.
			get { return -1; }
		}

		#endregion

		#region VoxelModel

		internal static int c_ParallelForMinCount = 1000000;

		#endregion

		/// <summary>
		/// Returns false.
		/// </summary>
		public virtual bool IsQLAASupported { get { return false; } }

		/// <summary>
		/// Empty hook that receives the mesh and composed transform from rbifh; derived engines
		/// override it to use them.
		/// </summary>
		protected virtual void rbrdw(global::tawbn mesh, ref SharpDX.Matrix transform)
		{
		}

		/// <summary>
		/// Initializes model data.
		/// </summary>
		/// <param name="model">Model definition with type, size and rotation.</param>
		/// <param name="mesh">Created mesh.</param>
		protected void rbifh(ref tavxn model, ref tawbn mesh)
		{
			SharpDX.Matrix identity = SharpDX.Matrix.Identity;
			// Model types not listed here leave mesh as passed and keep the identity scale.
			switch (model.rbgth)
			{
				case tavvq.rbgrt:
					mesh = this.rbqzq(1f, 1f, 1f);
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Height, (float)model.rbhaz.Depth);
					break;
				case tavvq.rbgrv:
					mesh = this.rbqzt(0.5f, 0.5f, 1f, model.rbhba, 1);
					// This case and the next scale Y by Depth and Z by Height, the reverse of the
					// box case. The two spherical cases scale all axes by Width alone.
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Depth, (float)model.rbhaz.Height);
					break;
				case tavvq.rbgrw:
					mesh = this.rbqzt(0f, 0.5f, 1f, model.rbhba, 1);
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Depth, (float)model.rbhaz.Height);
					break;
				case tavvq.rbgru:
					mesh = this.rbqzs(0.5f, model.rbhba, model.rbhba);
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Width, (float)model.rbhaz.Width);
					break;
				case tavvq.rbgrx:
					mesh = this.rbqzu(0.25f, 0.5f, model.rbhba, model.rbhba);
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Width, (float)model.rbhaz.Width);
					break;
				case tavvq.rbgry:
					mesh = this.rbqzs(0.5f, model.rbhba, model.rbhba);
					identity = SharpDX.Matrix.Scaling((float)model.rbhaz.Width, (float)model.rbhaz.Height, (float)model.rbhaz.Depth);
					break;
			}
			// Degrees are converted to radians (90 becomes π/2). With SharpDX row-vector matrices,
			// the scaling is applied first, then the X, Y and Z rotations in that order.
			SharpDX.Matrix transform = (((identity * SharpDX.Matrix.RotationX((float)(3.141592653589793 * (double)model.rbhbb / 180.0))) * SharpDX.Matrix.RotationY((float)(3.141592653589793 * (double)model.rbhbc / 180.0))) * SharpDX.Matrix.RotationZ((float)(3.141592653589793 * (double)model.rbhbd / 180.0)));
			this.rbrdw(mesh, ref transform);
		}

		public virtual bool QLAA
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// The base body is empty, so an engine that does not override this does nothing; the same
		/// holds for the other empty virtual methods below.
		/// </summary>
		public virtual void rbrir(ref global::tawbn mesh, global::tavxf[] items, int start, int count, bool flag)
		{
		}

		public virtual void rbrdx(ColorRD[] colors, float[][] values)
		{
		}

		public virtual void rbhnp()
		{
		}

		public virtual void rbrdy(ref global::tawbn mesh, double[][,] values, float[][][] coordinates, double[][][,] data, tavxg options)
		{
		}

		public virtual void rbrdz(global::tawbn mesh, tavxg options, int index)
		{
		}

		public virtual void rbrfl()
		{
		}

		public virtual void rbrfm(List<double[,]> values, List<ColorRD> colors, List<double[]> ranges, List<global::tavwm[]> items, List<RectangleRD> rectangles, List<global::tawbn> meshes, ColorRD color, global::tawbn sourceMesh, ref global::tawbn targetMesh, int index)
		{
		}

		protected static void rbhni(float width, float height, ref float left, ref float top, ref float right, ref float bottom, float targetWidth, float targetHeight)
		{
			// Finds normalized margins that center content of width × height inside the target
			// aspect ratio, changing only the top/bottom pair or the left/right pair. For 200 ×
			// 100 into 100 × 100, targetRatio 1 is below 2, so scaledHeight is 200, margin is
			// 0.25, top becomes 0.25 and bottom 0.75. Both heights must be non-zero.
			float targetRatio = targetWidth / targetHeight;
			float ratio = width / height;
			if (targetRatio < ratio)
			{
				float scaledHeight = width / targetRatio;
				float margin = (scaledHeight - height) / scaledHeight / 2f;
				top = margin;
				bottom = 1f - margin;
			}
			else
			{
				float scaledWidth = height * targetRatio;
				float margin = (scaledWidth - width) / scaledWidth / 2f;
				left = margin;
				right = 1f - margin;
			}
		}

		public virtual void rbreb(global::tawbn mesh, SharpDX.Vector3 position)
		{
		}

		public virtual void rbred(RectangleRD rectangle, bool flag)
		{
		}

		public virtual void rbref(RectangleRD rectangle)
		{
		}

		public virtual void rbreh()
		{
		}

		/// <summary>
		/// Default line type returned by engines that do not override this.
		/// </summary>
		public virtual tavwn rbrei(global::tawbn mesh)
		{
			return tavwn.rbgun;
		}

		public virtual void rbrej(ref global::tawbn mesh, double[,] values, uint startColumn, uint startRow, uint columnCount, uint rowCount)
		{
		}

		public virtual void rbrek(ref global::tawbn mesh, double[,] values)
		{
		}

		public virtual void rbrel(ref global::tawbn mesh, PointFloat position, float width, float height, float minimum, float maximum)
		{
		}

		public virtual void rbrin(bool enabled)
		{
			// Stores the flag in rbicp.
			this.rbicp = enabled;
		}

		#region Utilities

		internal void rbifi(tavwn lineType, ref float width, ref tavvz lineStyle)
		{
			// Line types rbgvg and rbguq force width to 1, rbguw and rbgvh raise it to at least 2,
			// and any other type leaves width unchanged.
			switch (lineType)
			{
				case tavwn.rbgvg:
				case tavwn.rbguq:
					width = 1f;
					return;
				case tavwn.rbguw:
				case tavwn.rbgvh:
					if (width < 2f)
					{
						width = 2f;
						return;
					}
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Gets the LineType from given PlotLineWidth, LineType and a boolean.
		/// </summary>
		/// <param name="width">The LineWidth"</param>
		/// <param name="lineStyle">The Current Non Miter/Bevel LineType"</param>
		/// <param name="isLegend">Indicating wheather or not the given line is Legend line"</param>
		///<returns>The converted LineType"</returns>
		internal tavwn rbifj(float width, tavvz lineStyle, bool isLegend)
		{
			// Only a width of exactly 1 with style rbgsl gives a special type: rbgur for plot
			// lines and rbguq for legend lines. Every other case returns rbgus.
			if (width == 1f && lineStyle == tavvz.rbgsl)
			{
				if (!isLegend)
				{
					return tavwn.rbgur;
				}
				return tavwn.rbguq;
			}
			return tavwn.rbgus;
		}

		/// <summary>
		/// Converts an array of colors to array of int32s.
		/// </summary>
		/// <param name="target">The AreaPoint</param>
		/// <param name="colors">The Color array"</param>
		internal void rbifk(global::tawca target, ColorRD[] colors)
		{
			// A null array leaves target.rbiin unchanged; otherwise it is replaced by a new array
			// of packed color ints.
			if (colors != null)
			{
				target.rbiin = new int[colors.Length];
				for (int i = 0; i < colors.Length; i++)
				{
					target.rbiin[i] = colors[i].Color;
				}
			}
		}

		/// <summary>
		/// Resolves the center color and eight surrounding colors for a color model and gradient direction.
		/// </summary>
		/// <param name="colorModel">The ColorModel</param>
		/// <param name="direction">Direction of the gradient"</param>
		/// <param name="firstColor">The first Color"</param>
		/// <param name="secondColor">The second Color"</param>
		internal static void rbibt(tavvv colorModel, tavvs direction, int firstColor, int secondColor, ref int centerColor, ref int color1, ref int color2, ref int color3, ref int color4, ref int color5, ref int color6, ref int color7, ref int color8)
		{
			// Color models not listed, and unknown directions, leave the ref values as passed.
			// Under rbgsm, though, centerColor is already set to the average before the direction
			// switch.
			switch (colorModel)
			{
				case tavvv.rbgsl:
					centerColor = (color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = firstColor))))))));
					return;
				case tavvv.rbgsq:
					centerColor = firstColor;
					// Model rbgsq puts firstColor at the center and secondColor on all eight
					// surrounding colors.
					color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = secondColor)))))));
					return;
				case tavvv.rbgsm:
					{
						if (direction == tavvs.rbgsl)
						{
							centerColor = (color1 = (color2 = (color3 = (color4 = (color5 = (color6 = (color7 = (color8 = firstColor))))))));
							return;
						}
						ColorRD first = new ColorRD(firstColor);
						ColorRD second = new ColorRD(secondColor);
						// Each channel is averaged with integer division. For example, R values
						// 255 and 0 give 127.
						ColorRD average = new ColorRD((byte)(((int)first.A + (int)second.A) / 2), (byte)(((int)first.R + (int)second.R) / 2), (byte)(((int)first.G + (int)second.G) / 2), (byte)(((int)first.B + (int)second.B) / 2));
						centerColor = average.Color;
						// Each direction case sets the eight surrounding colors to firstColor,
						// secondColor or the average. Opposite directions use the same layout with
						// the two colors swapped.
						switch (direction)
						{
							case tavvs.rbgsh:
							case tavvs.rbgsi:
								color1 = (color3 = centerColor);
								color2 = firstColor;
								color4 = secondColor;
								color5 = (color6 = firstColor);
								color7 = (color8 = secondColor);
								return;
							case tavvs.rbgsf:
							case tavvs.rbgsj:
								color1 = firstColor;
								color3 = secondColor;
								color2 = (color4 = centerColor);
								color5 = (color8 = firstColor);
								color6 = (color7 = secondColor);
								return;
							case tavvs.rbgfj:
								color1 = secondColor;
								color3 = firstColor;
								color2 = (color4 = centerColor);
								color5 = (color8 = secondColor);
								color6 = (color7 = firstColor);
								return;
							case tavvs.rbgsg:
								color1 = (color3 = centerColor);
								color2 = secondColor;
								color4 = firstColor;
								color5 = (color6 = secondColor);
								color7 = (color8 = firstColor);
								return;
							default:
								return;
						}
					}
				default:
					return;
			}
		}

		/// <summary>
		/// Calculates two border points of a text polygon.
		/// </summary>
		/// <param name="width">The base width"</param>
		/// <param name="lineWidth">The border line width"</param>
		/// <param name="margin">The margin around the text"</param>
		/// <param name="anchorX">The X position of the anchor"</param>
		/// <param name="textWidth">The width of text"</param>
		/// <param name="textHeight">The height of text"</param>
		/// <param name="anchorY">The Y position of the anchor"</param>
		/// <param name="point2">Point 2"</param>
		/// <param name="point3">Point 3"</param>
		internal static void rbifl(float width, float lineWidth, float margin, float anchorX, float textWidth, float textHeight, float anchorY, out PointFloat point2, out PointFloat point3)
		{
			float x = textWidth;
			float y = textHeight;
			float widthCopy = textWidth;
			float heightCopy = textHeight;
			float edgeY = 0f - textHeight - margin;
			// Starts at the left text edge (anchorX − textWidth/2, −anchorY) and moves it by
			// margin along the unit normal (textHeight, −textWidth).
			SharpDX.Vector2 origin = new SharpDX.Vector2(anchorX - textWidth / 2f, 0f - anchorY);
			SharpDX.Vector2 direction = new SharpDX.Vector2(heightCopy, 0f - widthCopy);
			direction.Normalize();
			PointFloat shift = new PointFloat(direction.X, direction.Y) * margin;
			origin.X += shift.X;
			origin.Y += shift.Y;
			direction.X = 0f - widthCopy;
			direction.Y = 0f - heightCopy;
			// The direction then becomes the unit vector (−textWidth, −textHeight). A segment of
			// length width + lineWidth along it, and one along its opposite, start from the
			// shifted origin.
			direction.Normalize();
			x = origin.X + direction.X * (width + lineWidth);
			y = origin.Y + direction.Y * (width + lineWidth);
			point2 = new PointFloat(textWidth + margin, -textHeight - margin);
			// tawcb.rbiei receives a horizontal reference segment at y = −textHeight − margin and
			// the segment through the shifted origin, and its out value becomes point2.
			global::tawcb.rbiei(new PointFloat(0f, edgeY), new PointFloat((width + lineWidth) * 10f, edgeY), new PointFloat(origin.X, origin.Y), new PointFloat(x, y), out point2);
			x = origin.X - direction.X * (width + lineWidth);
			y = origin.Y - direction.Y * (width + lineWidth);
			point3 = new PointFloat(width, 0f);
			// Same call against the horizontal line y = 0, this time with the opposite half of the
			// segment; the out value becomes point3.
			global::tawcb.rbiei(new PointFloat(0f, 0f), new PointFloat((width + lineWidth) * 10f, 0f), new PointFloat(origin.X, origin.Y), new PointFloat(x, y), out point3);
		}

		/// <summary>
		/// Generates indexes for border vertices.
		/// </summary>
		/// <param name="indices">The bufffer for indexes"</param>
		/// <param name="firstIndex">The first index of the border"</param>
		/// <param name="offset">The position in the target buffer"</param>
		internal static void rbifm(uint[] indices, uint firstIndex, int offset)
		{
			// The buffer must have room for the table written at offset. A positive offset copies
			// the 16-entry fill table unchanged; otherwise firstIndex is added to each of the 14
			// relative entries.
			if (offset > 0)
			{
				Array.Copy(m_aBorderIndexWithFill, 0, indices, offset, m_aBorderIndexWithFill.Length);
				return;
			}
			for (int i = 0; i < m_aBorderIndex.Length; i++)
			{
				// With firstIndex 24 this writes 24, 25, 27, 26, … and ends with 24, 25.
				indices[offset + i] = firstIndex + m_aBorderIndex[i];
			}
		}

		/// <summary>
		/// Rotates vertex buffer by angle and moves by position.
		/// </summary>
		/// <param name="vertices">The vertex buffer to adjust.</param>
		/// <param name="offset">The Move to vector.</param>
		/// <param name="angle">The Angle to rotate.</param>
		internal static void rbifn<TVertex>(TVertex[] vertices, PointFloat offset, float angle) where TVertex : RenderingEngineBase.jjbmk
		{
			// Angles that are multiples of 360, including 0, skip the trigonometry and only
			// translate.
			if (angle % 360f != 0f)
			{
				// The angle in degrees is negated before conversion to radians. For 90, sin is −1
				// and cos is 0, so the point (1,0) becomes (0,−1) before the offset is added.
				double radians = (double)(-(double)angle) / 180.0 * 3.1415926535897931;
				float sin = (float)Math.Sin(radians);
				float cos = (float)Math.Cos(radians);
				for (int i = 0; i < vertices.Length; i++)
				{
					// x is saved because rbrob is overwritten before rbroc is computed from the
					// old x.
					float x = vertices[i].rbrob;
					vertices[i].rbrob = x * cos - vertices[i].rbroc * sin + offset.X;
					vertices[i].rbroc = x * sin + vertices[i].rbroc * cos + offset.Y;
				}
				return;
			}
			for (int j = 0; j < vertices.Length; j++)
			{
				vertices[j].rbrob = vertices[j].rbrob + offset.X;
				vertices[j].rbroc = vertices[j].rbroc + offset.Y;
			}
		}

		#endregion

		static IntPtr m_pToLibraryUser32 = IntPtr.Zero;

		static IntPtr m_pToGetDpiForWindow = IntPtr.Zero;
	}
}
