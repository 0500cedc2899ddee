// Out of the build: first-commit members of ImageLayer.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.


namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class ImageLayer
	{
    /// <summary>
    /// Calculate LegendBox icon triangles for the given icon area.
    /// </summary>
    internal void GetPainterIconUI(int posX, int posY, int iconWidth, int iconHeight, out PointFloat[] points, out ColorRD[] colors)
    {
      // Builds four quads, two triangles each, making 24 vertices: one quad on top, two side by
      // side in the middle, and one at the bottom. Each quad is half the icon width and a quarter
      // of its height, inset by 2 pixels.
      int width = (iconWidth - 4) / 2;
      int height = (iconHeight - 4) / 4;
      ColorRD setColor = m_colorSimpleHighlight.ToColorRD(this.m_colorIconRectUI);

      // posY arrives as the vertical centre of the icon and is moved to its top.
      posY -= iconHeight / 2;

      int x = posX + iconWidth / 2 - (width / 2);
      int y = posY + 2;
      points = new PointFloat[4 * 6];
      colors = new ColorRD[4 * 6];

      int i = 0;
      colors[i] = setColor;
      points[i++] = new PointFloat(x, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(x, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(x + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(x + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(x, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(x + width, y + height);

      // Left:
      int xLeft = x - (width / 2) - 1;
      y += height + 2;
      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xLeft + width, y + height);

      // Right:
      int xRight = xLeft + width + 2;
      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y + height);

      // Center:
      xRight = x;
      y += height + 2;
      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight, y + height);

      colors[i] = setColor;
      points[i++] = new PointFloat(xRight + width, y + height);
    }
	}
}
