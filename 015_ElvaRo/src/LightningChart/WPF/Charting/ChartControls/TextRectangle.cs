/*
 * Pairs a string with a rectangle; the constructor stores both as given.
 */
using System.Drawing;
using System.Windows;
using ElvaRo.RenderingDefinitions;
namespace LightningChart.WPF.Charting.ChartControls
{
	internal class TextRectangle
	{
		internal string Text;

		internal RectangleRD Rectangle;

		internal TextRectangle(string text, RectangleRD rectangle)
		{
			Text = text;
			Rectangle = rectangle;
		}
	}
}
