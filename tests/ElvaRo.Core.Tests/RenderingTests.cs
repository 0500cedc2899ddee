using System.Linq;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
using ElvaRo.SvgNet.SvgElements;
using SharpDX;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class ColorAndGeometryTests
    {
        [Fact]
        public void ColorRD_PacksAndSplitsArgb()
        {
            ColorRD c = new ColorRD(0x80, 0x11, 0x22, 0x33);
            Assert.Equal(unchecked((int)0x80112233), c.Color);
            ColorRD back = ColorRD.FromArgb(c.Color);
            Assert.Equal(new byte[] { 0x80, 0x11, 0x22, 0x33 }, new[] { back.A, back.R, back.G, back.B });
        }

        [Fact]
        public void ToColorRD_KeepsTheChannelsOfADrawingColor()
        {
            ColorRD c = System.Drawing.Color.FromArgb(10, 20, 30, 40).ToColorRD();
            Assert.Equal(new byte[] { 10, 20, 30, 40 }, new[] { c.A, c.R, c.G, c.B });
        }

        [Fact]
        public void ToRawColor4_MapsChannelsToUnitRange()
        {
            var raw = new ColorRD(255, 128, 0, 255).ToRawColor4();
            Assert.Equal(1f, raw.A);
            Assert.Equal(128 / 255f, raw.R, 5);
            Assert.Equal(0f, raw.G);
        }

        [Fact]
        public void Orthogonal_TurnsTheVectorAQuarterAndKeepsItsLength()
        {
            PointFloat o = new PointFloat(3, 4).Orthogonal();
            Assert.Equal(new PointFloat(4, -3), o);
        }

        [Fact]
        public void TriangulateCircleList_MakesAFanFromEachCenter_SolidForACenterGradient()
        {
            Vector2[] edge = { new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) };
            PointFloatColored[] fan = Tools.TriangulateCircleList(new[] { new PointFloat(10, 20) }, 2, 2, 0, 111, 222, 1,
                GradientFillPoint.Linear, edge);

            Assert.Equal(edge.Length * 3, fan.Length);
            Assert.Equal(new PointFloat(10, 20), new PointFloat(fan[0].X, fan[0].Y));
            Assert.Equal(new PointFloat(11, 20), new PointFloat(fan[11].X, fan[11].Y));
            Assert.Equal(new[] { 111, 222, 222 }, new[] { fan[0].Color, fan[1].Color, fan[2].Color });

            PointFloatColored[] solid = Tools.TriangulateCircleList(new[] { new PointFloat(10, 20) }, 2, 2, 0, 111, 222, 1,
                GradientFillPoint.Center, edge);
            Assert.All(solid, v => Assert.Equal(111, v.Color));
        }

        [Fact]
        public void ArgbColorArray_TakesOneColorOrMany()
        {
            ArgbColorArray one = 5;
            ArgbColorArray many = new[] { 1, 2, 3 };
            Assert.Equal(1, one.Length);
            Assert.Equal(5, (int)one);
            Assert.Equal(3, many.Length);
            Assert.Equal(1, (int)many);
        }
    }

    public class DrawDataTests
    {
        [Fact]
        public void UpdateVertexCountStrideAndSource_TakesTheFirstArraySet()
        {
            var dd = new DrawData11(null);
            dd.TV3 = new TextureVector3[4];
            dd.V2CI = new Vector2ColorInt[6];
            dd.UpdateVertexCountStrideAndSource();
            Assert.Equal(DrawData11.VectorSource.V2CI, dd.CurrentVectorSource);
            Assert.Equal(6, dd.VertexCount);
            Assert.Equal(Vector2ColorInt.Size, dd.VertexStride);

            dd.V2CI = null;
            dd.UpdateVertexCountStrideAndSource();
            Assert.Equal(DrawData11.VectorSource.TV3, dd.CurrentVectorSource);
            Assert.Equal(TextureVector3.Size, dd.VertexStride);
            Assert.Equal(4, dd.BufferLength);
        }

        [Fact]
        public void Copy_OwnsItsArrays()
        {
            var dd = new DrawData11(null) { V2CI = new Vector2ColorInt[2], Index = new uint[] { 0, 1 } };
            DrawData11 copy = dd.Copy();
            copy.V2CI[0].X = 5;
            copy.Index[0] = 9;
            Assert.Equal(0, dd.V2CI[0].X);
            Assert.Equal(0u, dd.Index[0]);
            Assert.Null(copy.VertexBuffer);
        }

        [Fact]
        public void ResizeColors_KeepsTheLeadingColorsAndMarksThemForUpload()
        {
            var dd = new ColoredDrawData11(null) { Colors = new[] { 1, 2, 3 } };
            dd.MarkColorsUpdated();
            dd.ResizeColors(2);
            Assert.Equal(new[] { 1, 2 }, dd.Colors);
            Assert.True(dd.ColorsDirty);
        }

        [Fact]
        public void UpdateAddedBlockCount_WrapsAroundTheRing()
        {
            var dd = new DrawDataFloatArray(null) { m_iTotalBlockCount = 8, m_iAddedDataStartBlockIndex = 6, m_iLastBlockIndex = 1 };
            dd.UpdateAddedBlockCount();
            Assert.Equal(4, dd.m_iAddedBlockCount);
        }
    }

    public class SvgTests
    {
        [Fact]
        public void TextElement_WritesItsAttributesAndEscapedText()
        {
            var text = new SvgTextElement("a<b & c", 1.5f, 2);
            Assert.Equal("<text x=\"1.5\" y=\"2\">a&lt;b &amp; c</text>", text.WriteSVGString());
        }

        [Fact]
        public void TspanElement_WritesListsAndOmitsUnsetAttributes()
        {
            var span = new SvgTspanElement("t") { Rotate = new ElvaRo.SvgNet.SvgTypes.SvgNumList(10, 20) };
            Assert.Equal("<tspan rotate=\"10 20\">t</tspan>", span.WriteSVGString());
        }

        [Fact]
        public void SvgGraphics_DrawsWithTransformAndClipAndDropsTheExclusionOnReset()
        {
            var svg = new ElvaRo.SvgNet.SvgGraphics(100, 50);
            svg.SetClip(new System.Drawing.RectangleF(10, 10, 80, 30));
            var hole = new System.Drawing.Drawing2D.GraphicsPath();
            hole.AddRectangle(new System.Drawing.RectangleF(20, 20, 5, 5));
            svg.SetClip(hole, System.Drawing.Drawing2D.CombineMode.Exclude);
            svg.TranslateTransform(5, 0, System.Drawing.Drawing2D.MatrixOrder.Append);
            svg.FillPolygon(System.Drawing.Brushes.Red, new[] { new System.Drawing.PointF(0, 0), new System.Drawing.PointF(4, 0), new System.Drawing.PointF(0, 4) });
            svg.ResetExcludePath();
            svg.DrawLine(System.Drawing.Pens.Blue, new System.Drawing.PointF(0, 0), new System.Drawing.PointF(1, 1));

            var doc = System.Xml.Linq.XDocument.Parse(svg.WriteSVGString());
            System.Xml.Linq.XNamespace ns = "http://www.w3.org/2000/svg";
            var clips = doc.Descendants(ns + "clipPath").ToList();
            Assert.Equal(2, clips.Count);
            Assert.Equal("url(#clip1)", (string)clips[1].Attribute("clip-path"));
            Assert.Equal("evenodd", (string)clips[1].Element(ns + "path").Attribute("clip-rule"));
            var polygon = doc.Descendants(ns + "polygon").Single();
            Assert.Equal("matrix(1 0 0 1 5 0)", (string)polygon.Attribute("transform"));
            Assert.Equal("#ff0000", (string)polygon.Attribute("fill"));
            Assert.Equal("url(#clip2)", (string)polygon.Parent.Attribute("clip-path"));
            Assert.Equal("url(#clip1)", (string)doc.Descendants(ns + "line").Single().Parent.Attribute("clip-path"));
        }
    }

    public class GdiBitmapTests
    {
        [Fact]
        public void BitmapData_ReadsAGdiBitmap_AndDrawsItBack()
        {
            using (var bmp = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                bmp.SetPixel(0, 0, System.Drawing.Color.FromArgb(255, 200, 0, 0));
                bmp.SetPixel(1, 1, System.Drawing.Color.FromArgb(255, 0, 0, 200));

                var data = new BitmapDataWinForms(bmp);
                Assert.Equal(2f, data.GetSize().Width);

                using (Bitmap back = BitmapDataWinForms.GetImage(data))
                {
                    Assert.Equal(System.Drawing.Color.FromArgb(255, 200, 0, 0).ToArgb(), back.GetPixel(0, 0).ToArgb());
                    Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 200).ToArgb(), back.GetPixel(1, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void BitmapData_KeepsEveryRowOfAnIndexedBitmapWithPaddedRows()
        {
            using (var bmp = new Bitmap(5, 3, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            {
                var locked = bmp.LockBits(new System.Drawing.Rectangle(0, 0, 5, 3), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                System.Runtime.InteropServices.Marshal.WriteByte(locked.Scan0, 2 * locked.Stride + 4, 7);
                bmp.UnlockBits(locked);

                var data = new BitmapDataWinForms(bmp);
                byte[] bytes = data.GetData(false);

                Assert.Equal(data.GetStride() * 3, bytes.Length);
                Assert.Equal(7, bytes[2 * data.GetStride() + 4]);
            }
        }

        [Fact]
        public void GetImage_AnIndexedBitmapWithPaddedRows_ComesBackIndexed()
        {
            using (var bmp = new Bitmap(5, 3, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            {
                // Width 5 at one byte per pixel is stored with the padded GDI+ stride 8.
                var data = new BitmapDataWinForms(bmp);
                using (Bitmap back = BitmapDataWinForms.GetImage(data))
                {
                    // Without the padded-stride rule the stride 8 is read as 32bpp ARGB.
                    Assert.Equal(System.Drawing.Imaging.PixelFormat.Format8bppIndexed, back.PixelFormat);
                }
            }
        }

        [Fact]
        public void GetImage_PremultipliedSemiTransparentData_KeepsItsColour()
        {
            // One BGRA pixel, premultiplied: red 200 at alpha 128 is stored as 100.
            var data = new BitmapDataBase(new byte[] { 0, 0, 100, 128 }, new SizeFloat(1, 1), 4);

            using (Bitmap back = BitmapDataWinForms.GetImage(data))
            {
                System.Drawing.Color c = back.GetPixel(0, 0);
                Assert.Equal(128, c.A);
                Assert.InRange(c.R, 196, 204);
            }
        }
    }
}
