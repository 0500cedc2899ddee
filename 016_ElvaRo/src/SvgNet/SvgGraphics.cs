using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using ElvaRo.SvgNet.SvgElements;

namespace ElvaRo.SvgNet
{
	/// <summary>
	/// A drawing surface with the GDI+ Graphics calls that the GDI devices make when they export
	/// to SVG (RenderDeviceGDIPlus, Destination.FileSVG): each call adds an SVG element, drawn with
	/// the current world transform and clip; WriteSVGString returns the document.
	/// </summary>
	internal class SvgGraphics
	{
		/// <summary>
		/// An SVG element of any tag, its attributes set by name.
		/// </summary>
		private class Node : SvgStyledTransformedElement
		{
			private readonly string m_name;

			public Node(string name)
			{
				m_name = name;
			}

			public override string Name => m_name;

			public object this[string attribute]
			{
				set => _atts[attribute] = value;
			}

			public void ClearChildren()
			{
				_children.Clear();
			}
		}

		private readonly Node m_root;
		private readonly Node m_defs;
		private readonly Node m_content;
		private readonly int m_width;
		private readonly int m_height;
		private Matrix m_transform = new Matrix();
		// The clip in device coordinates: the replaced or intersected part, and the paths excluded
		// from it. The clipPath element that stands for both is made on the first draw that needs it.
		private string m_baseClipId;
		private GraphicsPath m_excludePath;
		private string m_clipId;
		private int m_idCounter;

		public SvgGraphics(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_root = new Node("svg");
			m_root["xmlns"] = "http://www.w3.org/2000/svg";
			m_root["xmlns:xlink"] = "http://www.w3.org/1999/xlink";
			m_root["width"] = width;
			m_root["height"] = height;
			m_defs = new Node("defs");
			m_content = new Node("g");
			m_root.AddChild(m_defs);
			m_root.AddChild(m_content);
		}

		/// <summary>
		/// The world transform. As with GDI+, reading gives a copy and setting stores a copy.
		/// </summary>
		public Matrix Transform
		{
			get => m_transform.Clone();
			set => m_transform = value.Clone();
		}

		public void ResetTransform()
		{
			m_transform.Reset();
		}

		public void RotateTransform(float angle)
		{
			m_transform.Rotate(angle);
		}

		public void TranslateTransform(float dx, float dy, MatrixOrder order = MatrixOrder.Prepend)
		{
			m_transform.Translate(dx, dy, order);
		}

		public void ScaleTransform(float sx, float sy)
		{
			m_transform.Scale(sx, sy);
		}

		/// <summary>
		/// Replaces the clip by the rectangle, in world coordinates.
		/// </summary>
		public void SetClip(RectangleF rect)
		{
			var path = new GraphicsPath();
			path.AddRectangle(rect);
			ResetClip();
			m_baseClipId = AddClipPath(ToDevice(path), null, false);
		}

		/// <summary>
		/// Intersects the clip with the path, or excludes the path from it.
		/// </summary>
		public void SetClip(GraphicsPath path, CombineMode mode)
		{
			GraphicsPath devicePath = ToDevice(path);
			switch (mode)
			{
				case CombineMode.Exclude:
					if (m_excludePath == null)
					{
						m_excludePath = new GraphicsPath(FillMode.Alternate);
					}
					m_excludePath.AddPath(devicePath, false);
					break;
				case CombineMode.Intersect:
					m_baseClipId = AddClipPath(devicePath, m_baseClipId, false);
					break;
				default:
					ResetClip();
					m_baseClipId = AddClipPath(devicePath, null, false);
					break;
			}
			m_clipId = null;
		}

		public void ResetClip()
		{
			m_baseClipId = null;
			ResetExcludePath();
		}

		/// <summary>
		/// Drops the excluded paths and keeps the rest of the clip.
		/// </summary>
		public void ResetExcludePath()
		{
			m_excludePath = null;
			m_clipId = null;
		}

		/// <summary>
		/// Fills the whole surface with the colour; what was drawn before is gone.
		/// </summary>
		public void Clear(Color color)
		{
			m_content.ClearChildren();
			var rect = new Node("rect");
			rect["width"] = m_width;
			rect["height"] = m_height;
			SetFill(rect, color);
			m_content.AddChild(rect);
		}

		public void DrawLine(Pen pen, PointF p1, PointF p2)
		{
			var line = new Node("line");
			line["x1"] = p1.X;
			line["y1"] = p1.Y;
			line["x2"] = p2.X;
			line["y2"] = p2.Y;
			SetStroke(line, pen);
			Add(line);
		}

		public void DrawLines(Pen pen, PointF[] points)
		{
			var polyline = new Node("polyline");
			polyline["points"] = Points(points);
			SetStroke(polyline, pen);
			polyline["fill"] = "none";
			Add(polyline);
		}

		public void FillEllipse(Brush brush, float x, float y, float width, float height)
		{
			var ellipse = new Node("ellipse");
			ellipse["cx"] = x + width / 2;
			ellipse["cy"] = y + height / 2;
			ellipse["rx"] = width / 2;
			ellipse["ry"] = height / 2;
			SetFill(ellipse, brush);
			Add(ellipse);
		}

		/// <summary>
		/// Fills the rectangle given by its corner points (it may be rotated).
		/// </summary>
		public void FillRectangle(Brush brush, PointF[] corners)
		{
			FillPolygon(brush, corners);
		}

		public void FillRectangle(Brush brush, RectangleF rect)
		{
			FillRectangle(brush, new[] { new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) });
		}

		public void FillPolygon(Brush brush, PointF[] points)
		{
			var polygon = new Node("polygon");
			polygon["points"] = Points(points);
			SetFill(polygon, brush);
			Add(polygon);
		}

		/// <summary>
		/// Draws the bitmap at the origin of the world transform, in its own size.
		/// </summary>
		public void DrawBitmap(Bitmap bitmap)
		{
			DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
		}

		/// <summary>
		/// Draws the source pixels of the bitmap into the destination rectangle.
		/// </summary>
		public void DrawBitmap(Bitmap bitmap, Rectangle destination, Rectangle source)
		{
			DrawImage(bitmap, destination, source, GraphicsUnit.Pixel);
		}

		public void DrawImage(Image image, RectangleF destination)
		{
			DrawImage(image, destination.X, destination.Y, destination.Width, destination.Height);
		}

		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			var element = new Node("image");
			element["x"] = x;
			element["y"] = y;
			element["width"] = width;
			element["height"] = height;
			element["preserveAspectRatio"] = "none";
			element["xlink:href"] = "data:image/png;base64," + PngBase64(image);
			Add(element);
		}

		/// <summary>
		/// Draws the source part of the image into the destination rectangle.
		/// </summary>
		public void DrawImage(Image image, RectangleF destination, RectangleF source, GraphicsUnit unit)
		{
			int w = Math.Max(1, (int)Math.Ceiling(source.Width));
			int h = Math.Max(1, (int)Math.Ceiling(source.Height));
			using (var part = new Bitmap(w, h))
			{
				using (Graphics g = Graphics.FromImage(part))
				{
					g.DrawImage(image, new RectangleF(0, 0, source.Width, source.Height), source, unit);
				}
				DrawImage(part, destination.X, destination.Y, destination.Width, destination.Height);
			}
		}

		/// <summary>
		/// Draws the text with its baseline at the point, as SVG places text: the devices' SVG
		/// calls add the font's ascent to the point themselves where the top is meant.
		/// </summary>
		public void DrawString(string text, Font font, Brush brush, PointF point, StringFormat format)
		{
			float size = FontPixels(font);
			FontFamily family = font.FontFamily;
			var element = new SvgTextElement(text, point.X, point.Y);
			var style = new StringBuilder();
			style.Append("font-family:").Append(family.Name).Append(";font-size:").Append(Number(size)).Append("px");
			if (font.Bold)
			{
				style.Append(";font-weight:bold");
			}
			if (font.Italic)
			{
				style.Append(";font-style:italic");
			}
			if (font.Underline || font.Strikeout)
			{
				style.Append(";text-decoration:").Append(font.Underline ? "underline" : "line-through");
			}
			style.Append(";white-space:pre");
			element.Style = style.ToString();
			var group = new Node("g");
			SetFill(group, brush);
			group.AddChild(element);
			Add(group);
		}

		/// <summary>
		/// The size GDI+ gives the text in this font and format.
		/// </summary>
		public SizeF MeasureString(string text, Font font, PointF origin, StringFormat format)
		{
			using (var bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				return g.MeasureString(text, font, origin, format);
			}
		}

		/// <summary>
		/// The SVG document: the XML declaration and the svg element with what was drawn.
		/// </summary>
		public string WriteSVGString()
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + m_root.WriteSVGString();
		}

		/// <summary>
		/// Adds a drawn element with the current transform, inside a group that takes the clip
		/// (the clip is in device coordinates, so it must not take the element's transform).
		/// </summary>
		private void Add(Node element)
		{
			if (!m_transform.IsIdentity)
			{
				float[] m = m_transform.Elements;
				element.Transform = "matrix(" + Number(m[0]) + " " + Number(m[1]) + " " + Number(m[2]) + " " +
					Number(m[3]) + " " + Number(m[4]) + " " + Number(m[5]) + ")";
			}
			string clipId = CurrentClip();
			if (clipId == null)
			{
				m_content.AddChild(element);
				return;
			}
			var group = new Node("g");
			group["clip-path"] = "url(#" + clipId + ")";
			group.AddChild(element);
			m_content.AddChild(group);
		}

		private string CurrentClip()
		{
			if (m_clipId == null)
			{
				if (m_excludePath == null)
				{
					m_clipId = m_baseClipId;
				}
				else
				{
					// The whole surface with the excluded paths cut out (even-odd), within the base clip.
					var path = new GraphicsPath(FillMode.Alternate);
					path.AddRectangle(new RectangleF(0, 0, m_width, m_height));
					path.AddPath(m_excludePath, false);
					m_clipId = AddClipPath(path, m_baseClipId, true);
				}
			}
			return m_clipId;
		}

		/// <summary>
		/// Adds a clipPath of the path to the definitions, itself clipped by the given one.
		/// </summary>
		private string AddClipPath(GraphicsPath path, string withinClipId, bool evenOdd)
		{
			string id = "clip" + (++m_idCounter).ToString(CultureInfo.InvariantCulture);
			var clip = new Node("clipPath");
			clip["id"] = id;
			if (withinClipId != null)
			{
				clip["clip-path"] = "url(#" + withinClipId + ")";
			}
			var shape = new Node("path");
			shape["d"] = PathData(path);
			if (evenOdd)
			{
				shape["clip-rule"] = "evenodd";
			}
			clip.AddChild(shape);
			m_defs.AddChild(clip);
			return id;
		}

		private GraphicsPath ToDevice(GraphicsPath path)
		{
			var devicePath = (GraphicsPath)path.Clone();
			if (!m_transform.IsIdentity)
			{
				devicePath.Transform(m_transform);
			}
			return devicePath;
		}

		private static string PathData(GraphicsPath path)
		{
			var d = new StringBuilder();
			if (path.PointCount == 0)
			{
				return "";
			}
			PointF[] points = path.PathPoints;
			byte[] types = path.PathTypes;
			int bezierPoints = 0;
			for (int i = 0; i < points.Length; i++)
			{
				var type = (PathPointType)(types[i] & (byte)PathPointType.PathTypeMask);
				if (type == PathPointType.Start)
				{
					d.Append('M');
				}
				else if (type == PathPointType.Bezier)
				{
					// Cubic Bézier segments come as three points: two control points and the end.
					if (bezierPoints % 3 == 0)
					{
						d.Append('C');
					}
					bezierPoints++;
				}
				else
				{
					d.Append('L');
				}
				if (type != PathPointType.Bezier)
				{
					bezierPoints = 0;
				}
				d.Append(Number(points[i].X)).Append(' ').Append(Number(points[i].Y)).Append(' ');
				if ((types[i] & (byte)PathPointType.CloseSubpath) != 0)
				{
					d.Append("Z ");
				}
			}
			return d.ToString().TrimEnd();
		}

		private static void SetStroke(Node element, Pen pen)
		{
			element["stroke"] = ColorText(pen.Color);
			if (pen.Color.A < 255)
			{
				element["stroke-opacity"] = Number(pen.Color.A / 255f);
			}
			// GDI+ draws a pen of width 0 one pixel wide.
			float width = pen.Width == 0 ? 1 : pen.Width;
			element["stroke-width"] = width;
			if (pen.DashStyle != DashStyle.Solid)
			{
				var dashes = new StringBuilder();
				foreach (float dash in pen.DashPattern)
				{
					dashes.Append(dashes.Length > 0 ? " " : "").Append(Number(dash * width));
				}
				element["stroke-dasharray"] = dashes.ToString();
			}
		}

		private void SetFill(Node element, Brush brush)
		{
			switch (brush)
			{
				case SolidBrush solid:
					SetFill(element, solid.Color);
					break;
				case LinearGradientBrush linear:
					element["fill"] = "url(#" + AddLinearGradient(linear) + ")";
					break;
				case HatchBrush hatch:
					SetFill(element, hatch.ForegroundColor);
					break;
				case PathGradientBrush pathGradient:
					SetFill(element, pathGradient.CenterColor);
					break;
				case TextureBrush texture:
					element["fill"] = "url(#" + AddPattern(texture) + ")";
					break;
			}
		}

		private static void SetFill(Node element, Color color)
		{
			element["fill"] = ColorText(color);
			if (color.A < 255)
			{
				element["fill-opacity"] = Number(color.A / 255f);
			}
		}

		/// <summary>
		/// The brush's two colours from the left to the right edge of its rectangle, under the
		/// brush's own transform.
		/// </summary>
		private string AddLinearGradient(LinearGradientBrush brush)
		{
			string id = "gradient" + (++m_idCounter).ToString(CultureInfo.InvariantCulture);
			RectangleF r = brush.Rectangle;
			var gradient = new Node("linearGradient");
			gradient["id"] = id;
			gradient["gradientUnits"] = "userSpaceOnUse";
			gradient["x1"] = r.Left;
			gradient["y1"] = r.Top;
			gradient["x2"] = r.Right;
			gradient["y2"] = r.Top;
			float[] m = brush.Transform.Elements;
			gradient["gradientTransform"] = "matrix(" + Number(m[0]) + " " + Number(m[1]) + " " + Number(m[2]) + " " +
				Number(m[3]) + " " + Number(m[4]) + " " + Number(m[5]) + ")";
			Color[] colors = brush.LinearColors;
			for (int i = 0; i < colors.Length; i++)
			{
				var stop = new Node("stop");
				stop["offset"] = i == 0 ? 0 : 1;
				stop["stop-color"] = ColorText(colors[i]);
				stop["stop-opacity"] = Number(colors[i].A / 255f);
				gradient.AddChild(stop);
			}
			m_defs.AddChild(gradient);
			return id;
		}

		/// <summary>
		/// The brush's image repeated from the origin.
		/// </summary>
		private string AddPattern(TextureBrush brush)
		{
			string id = "pattern" + (++m_idCounter).ToString(CultureInfo.InvariantCulture);
			Image image = brush.Image;
			var pattern = new Node("pattern");
			pattern["id"] = id;
			pattern["patternUnits"] = "userSpaceOnUse";
			pattern["width"] = image.Width;
			pattern["height"] = image.Height;
			var element = new Node("image");
			element["width"] = image.Width;
			element["height"] = image.Height;
			element["xlink:href"] = "data:image/png;base64," + PngBase64(image);
			pattern.AddChild(element);
			m_defs.AddChild(pattern);
			return id;
		}

		private static string PngBase64(Image image)
		{
			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		private static float FontPixels(Font font)
		{
			return font.Unit == GraphicsUnit.Pixel ? font.Size : font.SizeInPoints * 96f / 72f;
		}

		private static string ColorText(Color color)
		{
			return "#" + color.R.ToString("x2") + color.G.ToString("x2") + color.B.ToString("x2");
		}

		private static string Points(PointF[] points)
		{
			var text = new StringBuilder();
			foreach (PointF p in points)
			{
				text.Append(text.Length > 0 ? " " : "").Append(Number(p.X)).Append(',').Append(Number(p.Y));
			}
			return text.ToString();
		}

		private static string Number(float value)
		{
			return value.ToString("0.###", CultureInfo.InvariantCulture);
		}
	}
}
