using ElvaRo.RenderingEngine;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using ElvaRo.WPF.Charting.TypeConverters;


namespace ElvaRo.WPF.Charting.Annotations
{
    // The engine-side point and size types.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
	/// <summary>
	/// Annotation base class.
	/// </summary>
    public abstract partial class AnnotationBase : 
        DraggableObject,
        IDDContainer
    {
        /// <summary>
		/// Build draw data for GDI render engine drawing.
		/// </summary>
		internal void BuildDrawDataGDI(
            int sweepPageIndex, 
            bool bDrawArrowLine, 
            bool bDrawMainBox, 
            ElvaRo.RenderingDefinitions.PointFloat pnRenderTargetCoord,
            ElvaRo.RenderingDefinitions.PointFloat pnRenderLocationCoord,
            ElvaRo.RenderingDefinitions.SizeFloat renderSizeBox,
            ElvaRo.RenderingDefinitions.SizeFloat renderFillSize
            )
        {
            // Release the draw data from the previous build before anything is rebuilt, so a style
            // or visibility change cannot leave an old fill, border or arrow behind.
            FreeDrawDataGDI(true);

            // With no chart or no GDI render device nothing can be built. The old data is already
            // freed, so the annotation simply draws nothing.
            if(m_Chart == null || m_Chart.m_rdGDI == null)
                return;

            // Start the fill anchor from the plain anchor. The callout auto-growth below may move
            // it when the fill becomes larger than the box.
            m_pnRenderFillAnchor.X = (float) m_pnAnchor.m_dX;
            m_pnRenderFillAnchor.Y = (float)m_pnAnchor.m_dY;

            // Two sweep pages keep separate geometry. Index 0 writes the "0" fields and any other
            // index writes the "1" fields.
            if(sweepPageIndex == 0){
                m_pnRenderLocationCoord0 = pnRenderLocationCoord;
                m_renderSizeBox0 = renderSizeBox;
                m_renderFillSize0 = renderFillSize;
            }
            else
            {
                m_pnRenderLocationCoord1 = pnRenderLocationCoord;
                m_renderSizeBox1 = renderSizeBox;
                m_renderFillSize1 = renderFillSize;
            }


            // The arrow runs from the box location point to the target point, with tips at both
            // ends taken from the begin and end arrow styles.
            if (bDrawArrowLine == true)
			{
				this.m_Chart.m_rdGDI.MakeLineAndArrowTips(
					new ElvaRo.RenderingDefinitions.PointFloat[]{
						new ElvaRo.RenderingDefinitions.PointFloat(
							pnRenderLocationCoord.X,
							pnRenderLocationCoord.Y),
						new ElvaRo.RenderingDefinitions.PointFloat(
							pnRenderTargetCoord.X,
							pnRenderTargetCoord.Y)
                        },
                    m_lineStyleArrow,
					this.m_arrowStyleBegin,
                    this.m_arrowStyleEnd,
					out m_ddGDIArrowLineDrawData,
					out m_ddGDIArrowBeginTip,
					out m_ddGDIArrowEndTip);
            }
			

            // Corner order is top-left, top-right, bottom-left, bottom-right in box-local
            // coordinates, with y growing downward. The box, callout and border code all index the
            // corners by this order.
            SharpDX.Vector2 vec0 = new SharpDX.Vector2();
            vec0.X = 0;
            vec0.Y = 0;

            SharpDX.Vector2 vec1 = new SharpDX.Vector2();
            vec1.X = renderSizeBox.Width;
            vec1.Y = 0;

            SharpDX.Vector2 vec2 = new SharpDX.Vector2();
            vec2.X = 0;
            vec2.Y = renderSizeBox.Height;

            SharpDX.Vector2 vec3 = new SharpDX.Vector2();
            vec3.X = renderSizeBox.Width;
            vec3.Y = renderSizeBox.Height;

            // Box centre in local coordinates. For example, a 100 x 40 box gives (50, 20).
            SharpDX.Vector2 vecCenter = new SharpDX.Vector2();
            vecCenter.X = (vec0.X + vec1.X) / 2;
            vecCenter.Y = (vec0.Y + vec2.Y) / 2;

            // Moves the anchor point of the box to the origin, so rotation happens about the
            // anchor. For example, anchor (0.5, 0.5) on a 100 x 40 box shifts by (-50, -20).
            SharpDX.Matrix matrixTranStart = SharpDX.Matrix.Translation(
            (float)(-m_pnAnchor.m_dX * renderSizeBox.Width),
            (float)(-m_pnAnchor.m_dY * renderSizeBox.Height),
            0);

            SharpDX.Matrix matrixRotate = SharpDX.Matrix.Identity;

            // The angle is negated before rotation, so positive degrees turn the box the opposite
            // way to RotationZ's positive sense in the y-down render space.
            if(m_dAngle != 0){
                matrixRotate = SharpDX.Matrix.RotationZ(
                    (float)(-MathRoutines.DegreesAsRadians(m_dAngle)));
            }

            SharpDX.Matrix matrixTranTarget = SharpDX.Matrix.Translation(
            pnRenderLocationCoord.X,
            pnRenderLocationCoord.Y,
            0);

            // SharpDX uses row vectors, so the product applies left to right: shift the anchor to
            // the origin, rotate, then move to the render location. Changing the order would
            // rotate about the wrong point.
            SharpDX.Matrix matrixTransformations = matrixTranStart * matrixRotate * matrixTranTarget;


            SharpDX.Vector2[] ap2Temp = new SharpDX.Vector2[]{vec0, vec1, vec2, vec3};
            ElvaRo.RenderingDefinitions.PointFloat[] ap2Local = new ElvaRo.RenderingDefinitions.PointFloat[4];

            // The corners are transformed in place. From here on ap2Temp holds render-space
            // corners, and the same array is passed to the shape builders.
            SharpDX.Vector2.TransformCoordinate(ap2Temp, ref matrixTransformations, ap2Temp);

            for(int iI = 0; iI < 4; iI ++){
                ap2Local[iI].X = ap2Temp[iI].X;
                ap2Local[iI].Y = ap2Temp[iI].Y;
            }

            // The centre goes through the same transform, so it stays the true centre of the
            // rotated box.
            vecCenter = SharpDX.Vector2.TransformCoordinate(vecCenter, matrixTransformations);

            ElvaRo.RenderingDefinitions.PointFloat pnCenter = 
                new ElvaRo.RenderingDefinitions.PointFloat(vecCenter.X, vecCenter.Y);

            if(sweepPageIndex == 0){
                m_pnRenderBoxCenter0 = pnCenter;
            }
            else
            {
                m_pnRenderBoxCenter1 = pnCenter;
            }

            if(bDrawMainBox == true)
            {

                if(m_style == AnnotationStyle.Rectangle || 
                    m_style == AnnotationStyle.RectangleArrow || 
                    m_style == AnnotationStyle.Callout){

                    // Rectangle, rectangle-arrow and plain callout all share the box builder. The
                    // callout pointer is added inside it, based on the box style.
                    MakeBoxAnnotationDrawDataGDI(matrixTransformations, pnCenter, ap2Temp, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if(
                    m_style == AnnotationStyle.RoundedRectangle || 
                    m_style == AnnotationStyle.RoundedRectangleArrow || 
                    m_style == AnnotationStyle.RoundedCallout){

                    MakeRoundedAnnotationDrawDataGDI(matrixTransformations, pnCenter, ap2Temp, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if(
                    m_style == AnnotationStyle.Ellipse || 
                    m_style == AnnotationStyle.EllipseArrow ){

                    MakeEllipseAnnotationDrawDataGDI(matrixTransformations, pnCenter, ap2Temp, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if(
                    m_style == AnnotationStyle.Triangle || 
                    m_style == AnnotationStyle.TriangleArrow ){

                        MakeTriangleAnnotationDrawDataGDI(matrixTransformations, pnCenter, ap2Temp, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }

                // Callout auto-growth: the fill is widened or heightened when the target lies
                // beyond the box half-extents along the box's own rotated axes.
                if(m_style == AnnotationStyle.RoundedCallout || 
                    m_style == AnnotationStyle.Callout ){

                        SharpDX.Vector2 vecToTarget = new SharpDX.Vector2();
                        vecToTarget.X = pnRenderTargetCoord.X - vecCenter.X;
                        vecToTarget.Y = pnRenderTargetCoord.Y - vecCenter.Y;

                        SharpDX.Vector2 vecMiddleRight = new SharpDX.Vector2();
                        vecMiddleRight.X = (ap2Temp[3].X + ap2Temp[1].X) / 2;
                        vecMiddleRight.Y = (ap2Temp[3].Y + ap2Temp[1].Y) / 2;

                        SharpDX.Vector2 vecToRight = new SharpDX.Vector2();
                        vecToRight.X = vecMiddleRight.X - vecCenter.X;
                        vecToRight.Y = vecMiddleRight.Y - vecCenter.Y;

                        // The scalar is the projection of centre-to-target onto
                        // centre-to-right-edge, measured in units of the half width. A value of 1
                        // means the target is level with the right edge.
                        float fScalarToTargetProjToRight = Tools2D.CalculateScalarVectorProjection(vecToTarget, vecToRight);

                        SharpDX.Vector2 vecVectorProjToRight = new SharpDX.Vector2();
                        vecVectorProjToRight.X = fScalarToTargetProjToRight * vecToRight.X;
                        vecVectorProjToRight.Y = fScalarToTargetProjToRight * vecToRight.Y;

                        // Corners 0 and 1 are the top edge in local coordinates, so this "bottom"
                        // vector points to the top edge midpoint. A positive projection therefore
                        // means the target lies toward corner 0/1.
                        SharpDX.Vector2 vecMiddleBottom = new SharpDX.Vector2();
                        vecMiddleBottom.X = (ap2Temp[0].X + ap2Temp[1].X) / 2;
                        vecMiddleBottom.Y = (ap2Temp[0].Y + ap2Temp[1].Y) / 2;
                    
                        SharpDX.Vector2 vecToBottom = new SharpDX.Vector2();
                        vecToBottom.X = vecMiddleBottom.X - vecCenter.X;
                        vecToBottom.Y = vecMiddleBottom.Y - vecCenter.Y;

                        float fScalarToTargetProjToBottom = 
                            Tools2D.CalculateScalarVectorProjection(vecToTarget, vecToBottom);

                        SharpDX.Vector2 vecVectorProjToBottom = new SharpDX.Vector2();
                        vecVectorProjToBottom.X = fScalarToTargetProjToBottom * vecToBottom.X;
                        vecVectorProjToBottom.Y = fScalarToTargetProjToBottom * vecToBottom.Y;

                        float fHalfWidth = renderSizeBox.Width/2;

                        //if x-part of target vector is longer than center to right part, say "we need growing", this is autosize feature
                        if(fScalarToTargetProjToRight > 1)
                        {                   
                            renderFillSize.Width = renderFillSize.Width + (fScalarToTargetProjToRight - 1) * fHalfWidth;

                            // The zero check guards the division. A zero-width box with no growth
                            // would otherwise divide by zero.
                            if (renderFillSize.Width != 0)
                            {
                                // Rescales the anchor fraction so it still marks the same pixel in
                                // the wider fill. For example, anchor 0.5, box 100 and fill 200
                                // give 0.25.
                                m_pnRenderFillAnchor.X = (float)(m_pnAnchor.m_dX * renderSizeBox.Width / renderFillSize.Width);
                            }
                        }
                        else if (fScalarToTargetProjToRight < -1)
                        {
                            float fAbs = fScalarToTargetProjToRight * (-1);
                            renderFillSize.Width = renderFillSize.Width + (fAbs - 1) * fHalfWidth;

                            if (renderFillSize.Width != 0)
                            {
                                // Growth toward the other side keeps the distance from the anchor
                                // to the far edge instead. For example, anchor 0.5, box 100 and
                                // fill 200 give 1 - 0.5 * 0.5 = 0.75.
                                m_pnRenderFillAnchor.X = (float)(1 - (1 - m_pnAnchor.m_dX) * renderSizeBox.Width / renderFillSize.Width);
                            }
                        }

                        float fHalfHeight = renderSizeBox.Height / 2;

                        //if y-part of target vector is longer than center to bottom part, say "we need growing", this is autosize feature
                        if (fScalarToTargetProjToBottom > 1)
                        {
                            renderFillSize.Height = renderFillSize.Height + (fScalarToTargetProjToBottom - 1) * fHalfHeight;

                            if (renderFillSize.Height != 0)
                            {
                                m_pnRenderFillAnchor.Y = (float)(1 - (1 - m_pnAnchor.m_dY) * renderSizeBox.Height / renderFillSize.Height);
                            }
                        }
                        else if (fScalarToTargetProjToBottom < -1)
                        {
                            float fAbs = fScalarToTargetProjToBottom * (-1);
                            renderFillSize.Height = renderFillSize.Height + (fAbs - 1) * fHalfHeight;

                            if (renderFillSize.Height != 0)
                            {
                                m_pnRenderFillAnchor.Y = (float)(m_pnAnchor.m_dY * renderSizeBox.Height / renderFillSize.Height);
                            }
                        }


                        // The grown fill size is saved per page. The box geometry itself is built
                        // from the ungrown corners above.
                        if (sweepPageIndex == 0)
                        {
                            m_renderFillSize0 = renderFillSize;
                        }
                        else
                        {
                            m_renderFillSize1 = renderFillSize;
                        }

                }	
            }


            // The shadow is built only when a fill polygon with vertices exists. It is a copy of
            // the fill triangles shifted by the shadow offset in pixels.
            if(	m_ddGDIFillStencil != null &&
				m_ddGDIFillStencil.m_points != null &&
				0 < m_ddGDIFillStencil.m_points.Count)
			{
				// Make shadow fill data
				float afOffset_fScaleX = m_shadow.m_offset.m_iX;
				float afOffset_fScaleY = m_shadow.m_offset.m_iY;

				int iFillDrawVertexCount = m_ddGDIFillStencil.m_points.Count;
				ElvaRo.RenderingDefinitions.PointFloat[] ap2Vertices = new ElvaRo.RenderingDefinitions.PointFloat[iFillDrawVertexCount];
				ElvaRo.RenderingEngine.DrawData ddShadowFill;
				if(0 < iFillDrawVertexCount)
				{
					ElvaRo.RenderingDefinitions.PointFloat[] ap2Source = m_ddGDIFillStencil.m_points.ToArray();

					for(int iVertex = 0; iVertex < iFillDrawVertexCount; iVertex ++)
					{
						ap2Vertices[iVertex].X = ap2Source[iVertex].X + afOffset_fScaleX;
						ap2Vertices[iVertex].Y = ap2Source[iVertex].Y + afOffset_fScaleY;
					}
				}

                // MakeTriangleDrawData takes its target by ref. Passing null makes it build new
                // data, not reuse the old.
                ddShadowFill = null;
                m_Chart.m_rdGDI.MakeTriangleDrawData(
                   ref ddShadowFill,
                   ap2Vertices, 
                   ElvaRo.RenderingDefinitions.ColorRD.FromArgb(m_ciStencilColor), 
                   false);
                m_ddGDIShadowFillStencil = ddShadowFill as ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
			}

            PointFloat pnTextLocation;
            PointFloat pnTextAnchor;

            ElvaRo.RenderingDefinitions.PointFloat pnAnchor = new ElvaRo.RenderingDefinitions.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);

            // The text position is worked out from the unrotated box size, the anchor and the
            // angle, so label placement follows the same rotation as the box.
            Tools2D.CalcLabelTextLocationForRotatedRect(
                renderSizeBox,
                pnRenderLocationCoord,
                pnAnchor,
                m_textStyle.m_enumHorizAlign,
                m_textStyle.m_enumVertAlign,
                m_dAngle,
                m_iAutoSizePadding,
                out pnTextLocation,
                out pnTextAnchor);

            if(sweepPageIndex == 0){
                m_pnTextLocation0 = pnTextLocation;
                m_pnTextAnchor0 = pnTextAnchor;            
            }
            else
            {
                m_pnTextLocation1 = pnTextLocation;
                m_pnTextAnchor1 = pnTextAnchor;
            }

			// Now everything is ready.
			m_aIsDrawDataDirty[sweepPageIndex] = true;
		}


		private void MakeBoxAnnotationDrawDataGDI(
            SharpDX.Matrix mtxTransformations,
            ElvaRo.RenderingDefinitions.PointFloat pnCenter,
            SharpDX.Vector2[] aCornerVectors,
            out ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddFillStencil,
			out ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddBorder)
		{

			ddFillStencil = null;
			ddBorder = null;

			ElvaRo.RenderingDefinitions.PointFloat pnA = new ElvaRo.RenderingDefinitions.PointFloat();
			ElvaRo.RenderingDefinitions.PointFloat pnB = new ElvaRo.RenderingDefinitions.PointFloat();

            bool bIntersectsTop = false;
            bool bIntersectsRight = false;
            bool bIntersectsLeft = false;
            bool bIntersectsBottom = false;
            bool bIntersectsAnything=false;

			if(m_Chart == null || m_Chart.m_rdGDI == null)
				return;

			// Only a plain Callout gets the pointer notch here. The target used is always the
			// page-0 target, whatever sweep page is being built.
			if(m_style == AnnotationStyle.Callout){
                // Check intersections to display arrows in a correct way.
                PointFloat pnFirstPointFloat = m_pnRenderTargetCoord0;

                // Edges are tested in a fixed order: corners 0-1, then 2-3, then 0-2, then 1-3.
                // The first edge crossed by the centre-to-target segment wins, so at most one side
                // flag is set.
                if(bIntersectsAnything == false){
                    PointFloat[] aPointFloat = new PointFloat[2];
                    aPointFloat[0] = new PointFloat(aCornerVectors[0].X, aCornerVectors[0].Y);
                    aPointFloat[1] = new PointFloat(aCornerVectors[1].X, aCornerVectors[1].Y);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnFirstPointFloat, aPointFloat) == true)
                    {
                        pnA = aPointFloat[0];
                        pnB = aPointFloat[1];

                        bIntersectsAnything=true;
                        bIntersectsTop=true;
                    }
                }

                if (bIntersectsAnything == false)
                {
                    PointFloat[] aPointFloat = new PointFloat[2];
                    aPointFloat[0] = new PointFloat(aCornerVectors[2].X, aCornerVectors[2].Y);
                    aPointFloat[1] = new PointFloat(aCornerVectors[3].X, aCornerVectors[3].Y);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnFirstPointFloat, aPointFloat) == true)
                    {
                        pnA = aPointFloat[0];
                        pnB = aPointFloat[1];

                        bIntersectsAnything = true;
                        bIntersectsBottom = true;
                    }
                }

                if (bIntersectsAnything == false)
                {
                    PointFloat[] aPointFloat = new PointFloat[2];
                    aPointFloat[0] = new PointFloat(aCornerVectors[0].X, aCornerVectors[0].Y);
                    aPointFloat[1] = new PointFloat(aCornerVectors[2].X, aCornerVectors[2].Y);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnFirstPointFloat, aPointFloat) == true)
                    {
                        pnA = aPointFloat[0];
                        pnB = aPointFloat[1];

                        bIntersectsAnything = true;
                        bIntersectsLeft = true;
                    }
                }

                if (bIntersectsAnything == false)
                {
                    PointFloat[] aPointFloat = new PointFloat[2];
                    aPointFloat[0] = new PointFloat(aCornerVectors[1].X, aCornerVectors[1].Y);
                    aPointFloat[1] = new PointFloat(aCornerVectors[3].X, aCornerVectors[3].Y);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnFirstPointFloat, aPointFloat) == true)
                    {
                        pnA = aPointFloat[0];
                        pnB = aPointFloat[1];

                        bIntersectsAnything = true;
                        bIntersectsRight = true;
                    }
                }


                // The notch base is half the crossed edge: either its first-to-middle quarters
                // (0.25 to 0.5) or middle-to-last quarters (0.5 to 0.75), whichever lies nearer
                // the target. Squared distances are enough for this comparison.
                if(bIntersectsBottom | bIntersectsLeft | bIntersectsTop | bIntersectsRight){

                        PointFloat pnI = ChartTools.SolvePointBetweenPointsSimple(pnA, pnB, 0.25f);
                        PointFloat pnII = ChartTools.SolvePointBetweenPointsSimple(pnA, pnB, 0.5f);
                        PointFloat pnIII = ChartTools.SolvePointBetweenPointsSimple(pnA, pnB, 0.75f);

                        float fPnI2B = (m_pnRenderTargetCoord0.X - pnI.X)*(m_pnRenderTargetCoord0.X - pnI.X) + (m_pnRenderTargetCoord0.Y - pnI.Y)*(m_pnRenderTargetCoord0.Y - pnI.Y);
                        float fPnIII2B = (m_pnRenderTargetCoord0.X - pnIII.X) * (m_pnRenderTargetCoord0.X - pnIII.X) + (m_pnRenderTargetCoord0.Y - pnIII.Y) * (m_pnRenderTargetCoord0.Y - pnIII.Y);
                        if (fPnI2B < fPnIII2B)
                        {
                            pnA = pnI;
                            pnB = pnII;
                        }
                        else
                        {
                            pnA = pnII;
                            pnB = pnIII;
                        }
                    
                    }
            }

            // The fill is two triangles covering the box (six points), plus one pointer triangle
            // (three points) when a callout edge was crossed.
            int iSrcArrayCount = 6;
            if (m_style == AnnotationStyle.Callout && bIntersectsAnything == true)
            {
                iSrcArrayCount += 3;
            }
            ElvaRo.RenderingDefinitions.PointFloat[] apf2Points = new ElvaRo.RenderingDefinitions.PointFloat[iSrcArrayCount];

			int iA = 0;

			// This means that callout arrow is always drawn on left side of border (not inside it).
            //rectangle border
			apf2Points[iA].X = aCornerVectors[0].X;						apf2Points[iA++].Y = aCornerVectors[0].Y;
			apf2Points[iA].X = aCornerVectors[3].X;						apf2Points[iA++].Y = aCornerVectors[3].Y;
            apf2Points[iA].X = aCornerVectors[2].X; 					apf2Points[iA++].Y = aCornerVectors[2].Y;

			apf2Points[iA].X = aCornerVectors[0].X; 					apf2Points[iA++].Y = aCornerVectors[0].Y;
			apf2Points[iA].X = aCornerVectors[1].X; 					apf2Points[iA++].Y = aCornerVectors[1].Y;
			apf2Points[iA].X = aCornerVectors[3].X;						apf2Points[iA++].Y = aCornerVectors[3].Y;


            //part where arrow is/lines to target
            if (bIntersectsBottom | bIntersectsLeft)
            {
                apf2Points[iA].X = pnA.X;							apf2Points[iA++].Y = pnA.Y;
                apf2Points[iA].X = pnB.X;							apf2Points[iA++].Y = pnB.Y;
                apf2Points[iA].X = m_pnRenderTargetCoord0.X;					apf2Points[iA++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (bIntersectsTop | bIntersectsRight)
            {
                apf2Points[iA].X = pnA.X;							apf2Points[iA++].Y = pnA.Y;
                apf2Points[iA].X = m_pnRenderTargetCoord0.X;						apf2Points[iA++].Y = m_pnRenderTargetCoord0.Y;
                apf2Points[iA].X = pnB.X;							apf2Points[iA++].Y = pnB.Y;
            }
         

			ElvaRo.RenderingEngine.DrawData ddFill = null;
			m_Chart.m_rdGDI.MakeTriangleDrawData(
                ref ddFill,
                apf2Points, 
                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(m_ciStencilColor), 
                false);
			ddFillStencil = ddFill as ElvaRo.RenderingEngines.Gdi.DrawDataGdi;


            // The border is a closed polyline: four corners plus the closing return to corner 0,
            // and three more points when the notch is spliced into the crossed edge.
            if(m_bBorderVisible == true){

                int iBorderVertexCount = 5;

                if (m_style == AnnotationStyle.Callout && bIntersectsAnything == true)
                {
                    iBorderVertexCount += 3;
                }

                ElvaRo.RenderingDefinitions.PointFloat[] apf2Points2 = new ElvaRo.RenderingDefinitions.PointFloat[iBorderVertexCount];

                int iB = 0;

                apf2Points2[iB].X = aCornerVectors[0].X;						apf2Points2[iB++].Y = aCornerVectors[0].Y;

                // The notch points are inserted while the outline is walked clockwise 0, 1, 3, 2.
                // On the bottom and left edges A and B are reversed so the path moves forward
                // along the edge.
                if (bIntersectsAnything == true)
                {
                    if (bIntersectsTop)
                    {
                        apf2Points2[iB].X = pnA.X;							apf2Points2[iB++].Y = pnA.Y;
                        apf2Points2[iB].X = m_pnRenderTargetCoord0.X;					apf2Points2[iB++].Y = m_pnRenderTargetCoord0.Y;
                        apf2Points2[iB].X = pnB.X;							apf2Points2[iB++].Y = pnB.Y;
                    }

                    apf2Points2[iB].X = aCornerVectors[1].X; 					apf2Points2[iB++].Y = aCornerVectors[1].Y;

                    if (bIntersectsRight)
                    {
                        apf2Points2[iB].X = pnA.X;							apf2Points2[iB++].Y = pnA.Y;
                        apf2Points2[iB].X = m_pnRenderTargetCoord0.X;					apf2Points2[iB++].Y = m_pnRenderTargetCoord0.Y;
                        apf2Points2[iB].X = pnB.X;							apf2Points2[iB++].Y = pnB.Y;
                    }

                    apf2Points2[iB].X = aCornerVectors[3].X; 					apf2Points2[iB++].Y = aCornerVectors[3].Y;

                    if (bIntersectsBottom)
                    {
                        apf2Points2[iB].X = pnB.X;							apf2Points2[iB++].Y = pnB.Y;
                        apf2Points2[iB].X = m_pnRenderTargetCoord0.X;					apf2Points2[iB++].Y = m_pnRenderTargetCoord0.Y;
                        apf2Points2[iB].X = pnA.X;							apf2Points2[iB++].Y = pnA.Y;
                    }

                    apf2Points2[iB].X = aCornerVectors[2].X; 					apf2Points2[iB++].Y = aCornerVectors[2].Y;

                    if (bIntersectsLeft)
                    {
                        apf2Points2[iB].X = pnB.X;							apf2Points2[iB++].Y = pnB.Y;
                        apf2Points2[iB].X = m_pnRenderTargetCoord0.X;					apf2Points2[iB++].Y = m_pnRenderTargetCoord0.Y;
                        apf2Points2[iB].X = pnA.X;							apf2Points2[iB++].Y = pnA.Y;
                    }
                }
                else
                {
                    apf2Points2[iB].X = aCornerVectors[1].X; 					apf2Points2[iB++].Y = aCornerVectors[1].Y;
                    apf2Points2[iB].X = aCornerVectors[3].X;						apf2Points2[iB++].Y = aCornerVectors[3].Y;
                    apf2Points2[iB].X = aCornerVectors[2].X; 					apf2Points2[iB++].Y = aCornerVectors[2].Y;
                }

                //close border
                apf2Points2[iB].X = aCornerVectors[0].X;						apf2Points2[iB++].Y = aCornerVectors[0].Y;

                ddBorder = m_Chart.m_rdGDI.MakeLineDrawData(
                    apf2Points2, 
                    false, 
                    m_lineStyleBorder, 
                    true);
            }
        }

	}
}
