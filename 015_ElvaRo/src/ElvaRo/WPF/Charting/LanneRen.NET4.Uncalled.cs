// LightningChart: members that nothing calls: moved verbatim from LanneRen.NET4.cs
// (DrawMouseOverHighlight, DrawMouseDownHighlight). Private, no override/handler/event use; no file in 015/023 (nor XAML)
// calls either name, and GraphicsPathRD, PolylineToRenderer, DrawGraphicsPathRD and AnnotationBase.FillDrawStyle/
// LineDrawStyle are declared in no part. Kept out of the build (exclude.txt); the README names them as uncalled members
// on names no part declares.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Maps;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Mouse-over highlight for Fill or Line styles. Simple draws in the highlight area colour;
		/// Blink draws in the current blink colour and counts one blink per draw. The temporary
		/// path is released after drawing; otherwise the given path is drawn as is.
		/// </summary>
		private void DrawMouseOverHighlight(AnnotationBase annotation, ref GraphicsPathRD mouseOverPathFinal, double lineWidth)
		{
      
			GraphicsPathRD drawingPath = null;
			if(annotation.m_fillDrawStyle == AnnotationBase.FillDrawStyle.Fill || annotation.m_lineDrawStyle == AnnotationBase.LineDrawStyle.Line)
				{
				
        if(annotation.m_mouseHighlight == Highlight.Simple)
					{
              drawingPath = this.m_rd.PolylineToRenderer(mouseOverPathFinal, DefaultColors.SimpleHighlightGradient.ToColorRD(), lineWidth);
					}// Simple mouseover
        else if(annotation.m_mouseHighlight == Highlight.Blink)
					{
              drawingPath = this.m_rd.PolylineToRenderer(mouseOverPathFinal, rbiwi, lineWidth);
              rbixa++;
					}// Blinking
				}// Fill or Line

				if(drawingPath != null)
				{
          m_rd.DrawGraphicsPathRD(drawingPath);
          GraphicsPathRD.Release(drawingPath);
				}
        else
				{
          m_rd.DrawGraphicsPathRD(mouseOverPathFinal);
				}

		}

		/// <summary>
		/// Same as the mouse-over highlight, but applies when either style is Default.
		/// </summary>
		private void DrawMouseDownHighlight(AnnotationBase annotation, ref GraphicsPathRD mouseOverPathFinal, double lineWidth)
		{
			GraphicsPathRD drawingPath = null;
			if(annotation.m_fillDrawStyle == AnnotationBase.FillDrawStyle.Default || annotation.m_lineDrawStyle == AnnotationBase.LineDrawStyle.Default)
			{
				if(annotation.m_mouseHighlight == Highlight.Simple)
				{
					drawingPath = this.m_rd.PolylineToRenderer(mouseOverPathFinal, DefaultColors.SimpleHighlightGradient.ToColorRD(), lineWidth);
				}// Simple mouseover
				else if(annotation.m_mouseHighlight == Highlight.Blink)
				{
					drawingPath = this.m_rd.PolylineToRenderer(mouseOverPathFinal, rbiwi, lineWidth);
					rbixa++;
				}// Blinking
			}// Fill or Line

			if(drawingPath != null)
			{
				m_rd.DrawGraphicsPathRD(drawingPath);
				GraphicsPathRD.Release(drawingPath);
			}
			else
			{
				m_rd.DrawGraphicsPathRD(mouseOverPathFinal);
			}
		}
	}
}
