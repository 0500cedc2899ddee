/*
 * Shows or removes an engine-error text on the canvas, warns once about high font quality with a
 * fully transparent background, and refreshes the DPI factors that turn control sizes into pixel
 * sizes. The size and margin helpers keep the stored pixel sizes and the XY view margins in step,
 * and signal the active view after each change. The two ApplyGradientFill overloads build draw
 * data into a Fill and draw it through m_rd. With displayWholeDirectXSurface they first write a
 * white shape as a stencil and disable the stencil again at the end. The legend methods set X and
 * Y for legend boxes in the side margins or against graph segments, and CalculateLegendEntryLayout
 * derives the pixel positions of one legend entry's checkbox, icon and text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
        #region DirectX Rendering Sharpness related control DPI handling

        
		/// <summary>
		/// The notice appears only once the count rbivx exceeds m_iEngineInitFailCountLimit; at or
		/// below the limit any existing notice is removed instead. The text block is created once
		/// and reused, so repeated calls past the limit add nothing. If m_canvas is null when the
		/// block is created, the block is kept but not attached, and later calls do not attach it
		/// because the field is no longer null.
		/// </summary>
		private void UpdateEngineErrorNotice()
        {
            if (rbivx <= m_iEngineInitFailCountLimit)
            {
                ResolveEngineStartUpConflict();
                return;
            }

            if (m_tbEngineError == null)
            {
                m_tbEngineError = new TextBlock();
                m_tbEngineError.Text = rbivy;
                if (m_canvas != null)
                {
                    m_canvas.Children.Add(m_tbEngineError);
                    // Puts the notice 10 units in from the canvas top-left corner.
                    Canvas.SetLeft(m_tbEngineError, 10);
                    Canvas.SetTop(m_tbEngineError, 10);
                }
                m_tbEngineError.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Detaches the notice and clears the field, so a later call past the limit in
        /// UpdateEngineErrorNotice builds a new block. Calling it with no notice present does
        /// nothing.
        /// </summary>
        private void ResolveEngineStartUpConflict()
        {
            if (m_tbEngineError != null)
            {
                if (m_canvas != null)
                {
                    m_canvas.Children.Remove(m_tbEngineError);
                }
                m_tbEngineError = null;
            }
        }

        /// <summary>
        /// Warns only on entering the conflicting state: rbjce records that the message was sent,
        /// and any call that finds the condition false resets it, so a later return to the conflict
        /// warns again. All conditions must hold: render options present, high font quality, a
        /// background fill whose color alpha is 0, and m_iRenderEngine equal to
        /// FeatureNumberViewPie3D.
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High && m_fillBackground != null && m_fillBackground.m_color.A == 0 && m_iRenderEngine == FeatureNumberViewPie3D)
            {
                if (!rbjce)
                {
                    OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, ("If background opacity is 0 Graph Rendering Quality must be set to Fast. Otherwise crash risk exists."), "", false, null);
                    rbjce = true;
                }
            }
            else
            {
                rbjce = false;
            }
        }

        /// <summary>
        /// Refreshes the DPI factors first so the pixel sizes use current values. For example, a
        /// 400 by 300 control with both factors at 1.5 gives rbixd 600 and rbixc 450, and the int
        /// cast drops any fraction.
        /// </summary>
        internal void DpiMake(double controlWidth, double controlHeight)
        {
            RenewDpiStatus();
            rbixd = (int)(controlWidth * rbjaj);
            rbixc = (int)(controlHeight * rbjak);
        }

        /// <summary>
        /// Pushes the DpiAware flag rbjah into DpiHelper before it rereads the system DPI, then
        /// caches both factors. While m_rd is null the factors cannot be passed on, so rbjai is set
        /// instead.
        /// </summary>
        internal void RenewDpiStatus()
        {
            DpiHelper.DpiAware = rbjah;
            DpiHelper.UpdateDpiFromSystem();
            rbjaj = DpiHelper.DpiXFactor;
            rbjak = DpiHelper.DpiYFactor;

            if (m_rd != null)
            {
                m_rd.SetDpiFactor(rbjaj, rbjak, rbjah);
            }
            else
            {
                rbjai = true;
            }
        }

        #endregion

        /// <summary>
        /// Takes the pixel size from m_rectForVectorPrint, truncated to int. Copying it into rbixe
        /// and rbixf as well means a following UpdateMarginsLayout sees no size change from these
        /// values alone.
        /// </summary>
        private void UpdateRenderingLayout()
		{
			rbixd = (int)m_rectForVectorPrint.Width;
			rbixc = (int)m_rectForVectorPrint.Height;
			rbixe = rbixd;
			rbixf = rbixc;
            NotifyActiveViewResized();
		}

		/// <summary>
		/// Packs the four margins into rbiwz in the order left, top, right, bottom.
		/// UpdateMarginsLayout reads them back from Left, Top, Width and Height in that same order,
		/// so the two methods must stay paired.
		/// </summary>
		private void UpdatePaintArea()
		{
			rbiwz = new RectangleRD(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);
		}

		private void UpdateMarginsLayout()
		{
            // Once m_bResized is true it stays true. It is also set when the current size rbixd,
            // rbixc differs from the last recorded rbixe, rbixf. Those are then updated so the
            // same change is not counted twice.
            m_bResized = m_bResized || rbixe != rbixd || rbixf != rbixc;
            rbixe = rbixd;
            rbixf = rbixc;
			// Reverse of the packing in UpdatePaintArea.
			m_viewXY.m_iMarginLeft = (int)rbiwz.Left;
			m_viewXY.m_iMarginTop = (int)rbiwz.Top;
			m_viewXY.m_iMarginRight = (int)rbiwz.Width;
			m_viewXY.m_iMarginBottom = (int)rbiwz.Height;
			// Resets the transform and the clip on m_rdGDI, checking each reference for null
			// first.
			if (m_rdGDI != null)
			{
				if (m_rdGDI.m_graphics != null)
				{
					m_rdGDI.m_graphics.ResetTransform();
				}
				m_rdGDI.SetClipRect(RectangleRD.Empty);
			}
            NotifyActiveViewResized();
		}

        /// <summary>
        /// The fill center is relative, where 0.5, 0.5 is the middle of bounds, and the angle is in
        /// degrees. A null fill or style None draws nothing. The result is built into fill.m_ddFill
        /// and drawn. With displayWholeDirectXSurface a stencil is first built into
        /// fill.m_ddStencil and enabled, and it is disabled again at the end.
        /// </summary>
        internal void ApplyGradientFill(RectangleRD bounds, PointFloat center, double angle, Fill fill, bool forceUseCircularGradient, bool displayWholeDirectXSurface)
        {
            if (fill == null || fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }
            float w = bounds.Width;
            float h = bounds.Height;
            PointFloat fillCenter = center;
            // apply white fill to make sure AAed pixels, have same intensiy, so when bitmap tranparency is applied, there would be no parts with too high alpha (seen as black borders)
            if (displayWholeDirectXSurface)
            {
                // entire data series area will be covered with a white fill
                PointFloat cWhiteFill = new PointFloat(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
                // Pixel offset of the fill center from the middle of bounds, with Y flipped. For
                // example, center 0.25, 0.5 on a 200-wide rectangle gives (50, 0). The offset is
                // rotated by the angle and added to the rectangle center, truncated to whole
                // pixels.
                PointFloat pCenter = new PointFloat((0.5f - center.X) * w, (center.Y - 0.5f) * h);
                PointFloat cWhiteFill2 = MathRoutines.Rotate(new PointFloat(pCenter.X, pCenter.Y), MathRoutines.DegreesAsRadians(angle));
                cWhiteFill.X += (int)cWhiteFill2.X;
                cWhiteFill.Y -= (int)cWhiteFill2.Y;
                PointFloat centerWhite = new PointFloat(0.5f, 0.5f);
                if (forceUseCircularGradient)
                {
                    // The unrotated MakeRectangle form is used only when the angle is a multiple
                    // of 90 and the center is exactly the middle. Any other case, such as 45
                    // degrees, uses the rotated form.
                    if (angle % 90 == 0 && fillCenter.X == 0.5 && fillCenter.Y == 0.5)
                    {
                        // No need to use rotation, coordinates are axis aligned
                        m_rd.MakeRectangle(bounds, angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                    else
                    {
                        // Apply rotation
                        m_rd.MakeRectangle(centerWhite.ToRenderingType(), cWhiteFill.ToRenderingType(), w, h, (float)angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                }
                else
                {
                    // m is the smaller side. For a 200 by 100 rectangle the circle branch gets
                    // radius 50 and 51 as its following value.
                    float m = w < h ? w : h;
                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // For this case, ellipse in the middle

                        // Enlarge radius
                        w = (float)(w * Math.Sqrt(2) + 1);
                        // Scaling both axes by sqrt 2 makes the ellipse pass through the rectangle
                        // corners, and the extra unit adds slack. A 200 by 100 rectangle becomes
                        // about 283.8 by 142.4.
                        h = (float)(h * Math.Sqrt(2) + 1);
                        m_rd.MakeEllipseSectorDrawData(cWhiteFill.ToRenderingType(), 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), w, h, fill.m_color, fill.m_colorGradient, m, ref fill.m_ddStencil);
                    }
                    else
                    {
                        // For this case, circle in the middle
                        ElvaRo.RenderingDefinitions.PointFloat[] tmp = null;
                        RectangleRD tmp2 = new RectangleRD();
                        m_rd.MakeCircleSectorDrawData(cWhiteFill.ToRenderingType(), 0, Math.PI * 2, 0, 0, m / 2, fill.m_color, fill.m_colorGradient, m / 2 + 1, ref tmp, ref tmp2, ref fill.m_ddStencil);
                    }
                }
                // The stencil is cleared before the white shape is drawn into it, so only this
                // call's shape is in the stencil when the fill below is drawn.
                m_rd.ClearStencil(rbjad, 0);
                m_rd.DrawDataAsStencil(fill.m_ddStencil);
            }
            // The white fill step may have enlarged w and h for RadialStretched.
            w = bounds.Width;
            h = bounds.Height;
            float a, b;
            a = bounds.Width;
            b = bounds.Height;
            // center2 is the pixel center of bounds. The gradient cases move it by the rotated
            // center offset; the Solid case uses it unchanged.
            PointFloat center2 = new PointFloat(bounds.X + a / 2, bounds.Y + b / 2);
            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.Solid:
                    // Solid passes m_color for both colors. The rotated form gets the caller's
                    // relative center rather than 0.5, 0.5.
                    if (angle % 90 == 0 && fillCenter.X == 0.5 && fillCenter.Y == 0.5)
                    {
                        m_rd.MakeRectangle(bounds, angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                    }
                    else
                    {
                        m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(center.X, center.Y), center2.ToRenderingType(), w, h, (float)angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                    }
                    break;
                case GradientFill.Cylindrical:
                case GradientFill.Linear:
                case GradientFill.RadialPerpendicularStretched:
                case GradientFill.RadialStretched:
                    {
                        // Same offset computation as for the white fill. For example, center 0.5,
                        // 0.75 on height 100 gives a Y offset of 25 at angle 0, which is then
                        // subtracted from center2.Y.
                        PointFloat cGrad = new PointFloat((0.5f - center.X) * w, (center.Y - 0.5f) * h);
                        PointFloat cGrad2 = MathRoutines.Rotate(new PointFloat(cGrad.X, cGrad.Y), MathRoutines.DegreesAsRadians(angle));
                        center2.X += (int)cGrad2.X;
                        center2.Y -= (int)cGrad2.Y;
                        // center2 now carries the offset, so the relative center is reset to the
                        // middle for the builders below.
                        center.X = 0.5f;
                        center.Y = 0.5f;
                        // r adds the shape angle to the gradient direction. Because C# remainders
                        // keep the sign, r stays within -360 to 360. For example, angle 30 and
                        // direction 350 give r = 20.
                        double gradientDirection = fill.m_dGradientDirection % 360;
                        double r = ((angle % 360) + gradientDirection) % 360;
                        if (
                            fill.m_enumGradientFillType == GradientFill.Cylindrical
                            ||
                            fill.m_enumGradientFillType == GradientFill.Linear
                            )
                        {
                            // For square bounds without forceUseCircularGradient, a, b keep the
                            // bounds size. Otherwise a, b become the box that encloses
                            // the rotated rectangle. For 200x100 at 30°: a = ceil(200·cos30 +
                            // 100·sin30) = 224 and b = ceil(200·sin30 + 100·cos30) = 187.
                            if (forceUseCircularGradient || bounds.Width != bounds.Height)
                            {
                                gradientDirection = fill.m_dGradientDirection % 360;
                                r = ((angle % 360) + gradientDirection) % 360;
                                float w2 = bounds.Width;
                                float h2 = bounds.Height;
                                w = bounds.Width;
                                h = bounds.Height;
                                // A negative direction is first shifted into 0 to 360. Each
                                // quarter is then folded down to 0 to 90, swapping the two sides
                                // in the second and fourth quarters, so the sine and cosine below
                                // are never negative.
                                if (gradientDirection < 0)
                                {
                                    gradientDirection += 360;
                                }
                                if (gradientDirection <= 90)
                                {
                                }
                                else if (gradientDirection <= 180)
                                {
                                    float helper26 = h2;
                                    h2 = w2;
                                    w2 = helper26;
                                    gradientDirection -= 90;
                                }
                                else if (gradientDirection <= 270)
                                {
                                    gradientDirection -= 180;
                                }
                                else
                                {
                                    float helper27 = h2;
                                    h2 = w2;
                                    w2 = helper27;
                                    gradientDirection -= 270;
                                }
                                gradientDirection = MathRoutines.DegreesAsRadians(gradientDirection);
                                double h3 = Math.Sin(gradientDirection);
                                double w3 = Math.Cos(gradientDirection);
                                a = (int)Math.Ceiling(w2 * w3 + h2 * h3);
                                b = (int)Math.Ceiling(w2 * h3 + h2 * w3);
                            }
                        }
                        // Cylindrical passes m_colorGradient, m_color, m_colorGradient in that
                        // order; Linear goes from m_color to m_colorGradient. Both use the
                        // enclosing box a, b and the combined angle r.
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            m_rd.MakeCylinder(new ElvaRo.RenderingDefinitions.PointFloat(center.X, center.Y), center2.ToRenderingType(), a, b, (float)r, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(center.X, center.Y), center2.ToRenderingType(), a, b, (float)r, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else
                        {
                            // m2 is the smaller side. With forceUseCircularGradient it is instead
                            // the truncated diagonal plus 2; for 200 by 100 that is 223 + 2 = 225.
                            float m2 = w < h ? w : h;
                            if (forceUseCircularGradient)
                            {
                                m2 = (int)Math.Sqrt(w * w + h * h) + (4 / 2);
                            }
                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                // For this case, ellipse in the middle

                                // Enlarge radius
                                w = (int)(w * Math.Sqrt(2) + 1);
                                // Truncated here: 200 by 100 becomes 283 by 142. The ellipse is
                                // turned by the shape angle only, not by r.
                                h = (int)(h * Math.Sqrt(2) + 1);
                                m_rd.MakeEllipseSectorDrawData(center2.ToRenderingType(), 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), w, h, fill.m_color, fill.m_colorGradient, m2, ref fill.m_ddFill);
                            }
                            else
                            {
                                // For this case, circle in the middle
                                ElvaRo.RenderingDefinitions.PointFloat[] tmp = null;
                                RectangleRD tmp2 = new RectangleRD();
                                m_rd.MakeCircleSectorDrawData(center2.ToRenderingType(), 0, Math.PI * 2, 0, 0, m2 / 2, fill.m_color, fill.m_colorGradient, m2 / 2 + 1, ref tmp, ref tmp2, ref fill.m_ddFill);
                            }
                        }
                    }
                    break;
            }

            // Apply gradient fill
            if (fill.m_ddFill != null)
            {
                // Any gradient type not matched by the switch builds nothing, so this draws
                // whatever m_ddFill already holds, or nothing when it is null.
                m_rd.DrawWithDrawData(fill.m_ddFill);
            }
            if (displayWholeDirectXSurface)
            {
                // Runs under the same flag as the stencil setup, so the stencil is disabled only
                // when this call enabled it.
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// The fill is always centered on bounds, so no center offset is applied, and the
        /// axis-aligned shortcuts test only the angle. The folding of the gradient direction runs
        /// for every gradient type whenever the bounds are not square or a circular gradient is
        /// forced. Its result, w2 and h2, sizes only the Cylindrical and Linear shapes.
        /// </summary>
        internal void ApplyGradientFill(RectangleRD bounds, double angle, Fill fill, bool forceUseCircularGradient, bool displayWholeDirectXSurface)
        {
            if (fill == null || fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }

            // apply white fill to make sure AAed pixels, have same intensiy, so when bitmap tranparency is applied, there would be no parts with too high alpha (seen as black borders)
            if (displayWholeDirectXSurface)
            {
                // entire data series area will be covered with a white fill
                float w = bounds.Width;
                float h = bounds.Height;
                // The white shape is centered on bounds with no offset, unlike the overload that
                // takes a center.
                PointFloat cWhiteFill = new PointFloat(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
                PointFloat centerWhite = new PointFloat(0.5f, 0.5f);
                if (forceUseCircularGradient)
                {
                    if (angle % 90 == 0)
                    {
                        // No need to use rotation, coordinates are axis aligned
                        m_rd.MakeRectangle(bounds, angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                    else
                    {
                        // Apply rotation
                        m_rd.MakeRectangle(centerWhite.ToRenderingType(), cWhiteFill.ToRenderingType(), w, h, (float)angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                }
                else
                {
                    float m = w < h ? w : h;
                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // For this case, ellipse in the middle

                        // Enlarge radius
                        w = (float)(w * Math.Sqrt(2) + 1);
                        h = (float)(h * Math.Sqrt(2) + 1);
                        m_rd.MakeEllipseSectorDrawData(cWhiteFill.ToRenderingType(), 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), w, h, fill.m_color, fill.m_colorGradient, m, ref fill.m_ddStencil);
                    }
                    else
                    {
                        // For this case, circle in the middle
                        ElvaRo.RenderingDefinitions.PointFloat[] helper30 = null;
                        RectangleRD helper31 = new RectangleRD();
                        m_rd.MakeCircleSectorDrawData(cWhiteFill.ToRenderingType(), 0, Math.PI * 2, 0, 0, m / 2, fill.m_color, fill.m_colorGradient, m / 2 + 1, ref helper30, ref helper31, ref fill.m_ddStencil);
                    }
                }
                // Same stencil order as in the other overload: clear, then draw the white shape
                // into the stencil, before the fill is drawn.
                m_rd.ClearStencil(rbjad, 0);
                m_rd.DrawDataAsStencil(fill.m_ddStencil);
            }

            float width, height;
            width = bounds.Width;
            height = bounds.Height;
            float a, b;
            a = bounds.Width;
            b = bounds.Height;
            float w2 = width;
            float h2 = height;

            // center2 is taken from the unfolded size, before w2 and h2 may change below.
            PointFloat center2 = new PointFloat(bounds.X + w2 / 2, bounds.Y + h2 / 2);
            double gradientDirection = fill.m_dGradientDirection % 360;
            double r = ((angle % 360) + gradientDirection) % 360;
            // Square bounds without forcing keep w2, h2 at the bounds size. Otherwise they become
            // the box enclosing the rectangle turned by the gradient direction. For example, 100
            // by 50 at 60 degrees gives ceil(50 + 43.3) = 94 and ceil(86.6 + 25) = 112.
            if (
                forceUseCircularGradient || bounds.Width != bounds.Height
                )
            {
                if (gradientDirection < 0)
                {
                    gradientDirection += 360;
                }
                if (gradientDirection <= 90)
                {
                }
                else if (gradientDirection <= 180)
                {
                    float helper33 = height;
                    height = width;
                    width = helper33;
                    gradientDirection -= 90;
                }
                else if (gradientDirection <= 270)
                {
                    gradientDirection -= 180;
                }
                else
                {
                    float helper34 = height;
                    height = width;
                    width = helper34;
                    gradientDirection -= 270;
                }
                gradientDirection = MathRoutines.DegreesAsRadians(gradientDirection);
                double h3 = Math.Sin(gradientDirection);
                double w3 = Math.Cos(gradientDirection);
                w2 = (int)Math.Ceiling(width * w3 + height * h3);
                h2 = (int)Math.Ceiling(width * h3 + height * w3);
            }
            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.Solid:
                    // Solid ignores the folded size and uses the bounds size a, b with the shape
                    // angle.
                    if (angle % 90 == 0)
                    {
                        m_rd.MakeRectangle(bounds, angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                    }
                    else
                    {
                        m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), center2.ToRenderingType(), a, b, (float)angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                    }
                    break;
                case GradientFill.Cylindrical:
                case GradientFill.Linear:
                case GradientFill.RadialPerpendicularStretched:
                case GradientFill.RadialStretched:
                    {
                        PointFloat centerHelp = new PointFloat(0.5f, 0.5f);
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            m_rd.MakeCylinder(centerHelp.ToRenderingType(), center2.ToRenderingType(), w2, h2, (float)r, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(centerHelp.ToRenderingType(), center2.ToRenderingType(), w2, h2, (float)r, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else
                        {
                            // The radial sizes come from the bounds size a, b, not from the folded
                            // w2, h2. With forcing, 200 by 100 gives m2 = 225.
                            float m2 = a < b ? a : b;
                            if (forceUseCircularGradient)
                            {
                                m2 = (int)Math.Sqrt(a * a + b * b) + (4 / 2);
                            }
                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                // For this case, ellipse in the middle

                                // Enlarge radius
                                a = (int)(a * Math.Sqrt(2) + 1);
                                // a and b are overwritten here, but nothing after this branch
                                // reads them.
                                b = (int)(b * Math.Sqrt(2) + 1);
                                m_rd.MakeEllipseSectorDrawData(center2.ToRenderingType(), 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), a, b, fill.m_color, fill.m_colorGradient, m2, ref fill.m_ddFill);
                            }
                            else
                            {
                                // For this case, circle in the middle
                                ElvaRo.RenderingDefinitions.PointFloat[] helper37 = null;
                                RectangleRD helper38 = new RectangleRD();
                                m_rd.MakeCircleSectorDrawData(center2.ToRenderingType(), 0, Math.PI * 2, 0, 0, m2 / 2, fill.m_color, fill.m_colorGradient, m2 / 2 + 1, ref helper37, ref helper38, ref fill.m_ddFill);
                            }
                        }
                    }
                    break;
            }

            // Apply gradient fill
            if (fill.m_ddFill != null)
            {
                m_rd.DrawWithDrawData(fill.m_ddFill);
            }
            if (displayWholeDirectXSurface)
            {
                m_rd.DisableStencil();
            }
        }

		/// <summary>
		/// Runs two passes over the visible legend boxes that the user has not dragged. The first
		/// pass finds the horizontal extent of the left and right margin columns from each box's
		/// current X and width. The second pass places each box in its column by
		/// m_alignmentInVerticalMargin. For example, left boxes at X 5 with widths 80 and 120 give
		/// a column from 5 to 125 centered at 65, and a Center-aligned box of width 80 goes to X
		/// 25.
		/// </summary>
		private void DoLegendBoxAutoPositioning()
		{
			int leftMarginLeft = 0;
			int leftMarginRight = 0;
			int rightMarginLeft = int.MaxValue;
			int rightMarginRight = 0;
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[i];
				if (!legendBoxXY.m_bVisible || legendBoxXY.m_bDraggedByUser)
				{
					continue;
				}
				switch (legendBoxXY.m_position)
				{
				case LegendBoxPosition.TopLeft:
				case LegendBoxPosition.LeftCenter:
				case LegendBoxPosition.BottomLeft:
				case LegendBoxPosition.GraphLeftMarginCenter:
					// leftMarginLeft takes the X of the last left-side box in list order, while
					// leftMarginRight keeps the largest right edge.
					leftMarginLeft = legendBoxXY.m_layoutInfo.X;
					if (leftMarginRight < legendBoxXY.m_layoutInfo.X + legendBoxXY.m_layoutInfo.Width)
					{
						leftMarginRight = legendBoxXY.m_layoutInfo.X + legendBoxXY.m_layoutInfo.Width;
					}
					break;
				case LegendBoxPosition.TopRight:
				case LegendBoxPosition.RightCenter:
				case LegendBoxPosition.BottomRight:
					// rightMarginRight takes the right edge of the last right-side box in list
					// order, while rightMarginLeft keeps the smallest X.
					rightMarginRight = legendBoxXY.m_layoutInfo.X + legendBoxXY.m_layoutInfo.Width;
					if (legendBoxXY.m_layoutInfo.X < rightMarginLeft)
					{
						rightMarginLeft = legendBoxXY.m_layoutInfo.X;
					}
					break;
				case LegendBoxPosition.GraphRightMarginCenter:
					// Pins the column's right edge at rbixd - 1 and widens the column leftward to
					// fit this box. For example, rbixd 800 and width 120 give 799 and 679.
					rightMarginRight = rbixd - 1;
					if (rightMarginRight - legendBoxXY.m_layoutInfo.Width < rightMarginLeft)
					{
						rightMarginLeft = rightMarginRight - legendBoxXY.m_layoutInfo.Width;
					}
					break;
				}
			}
			// A side with no boxes keeps its start values; its center is then not used, since no
			// box on that side reaches the second pass.
			int leftMarginCenter = (leftMarginLeft + leftMarginRight) / 2;
			int rightMarginCenter = (rightMarginLeft + rightMarginRight) / 2;
			for (int j = 0; j < m_viewXY.m_listLegendBoxes.Count; j++)
			{
				LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[j];
				if (!legendBox.m_bVisible || legendBox.m_bDraggedByUser)
				{
					continue;
				}
				switch (legendBox.m_position)
				{
				case LegendBoxPosition.TopLeft:
				case LegendBoxPosition.LeftCenter:
				case LegendBoxPosition.BottomLeft:
				case LegendBoxPosition.GraphLeftMarginCenter:
					switch (legendBox.m_alignmentInVerticalMargin)
					{
					case AlignmentInVerticalMargin.Left:
						legendBox.m_layoutInfo.X = leftMarginLeft;
						break;
					case AlignmentInVerticalMargin.Center:
						legendBox.m_layoutInfo.X = leftMarginCenter - legendBox.m_layoutInfo.Width / 2;
						break;
					case AlignmentInVerticalMargin.Right:
						legendBox.m_layoutInfo.X = leftMarginRight - legendBox.m_layoutInfo.Width;
						break;
					}
					break;
				case LegendBoxPosition.TopRight:
				case LegendBoxPosition.RightCenter:
				case LegendBoxPosition.BottomRight:
				case LegendBoxPosition.GraphRightMarginCenter:
					switch (legendBox.m_alignmentInVerticalMargin)
					{
					case AlignmentInVerticalMargin.Left:
						legendBox.m_layoutInfo.X = rightMarginLeft;
						break;
					case AlignmentInVerticalMargin.Center:
						legendBox.m_layoutInfo.X = rightMarginCenter - legendBox.m_layoutInfo.Width / 2;
						break;
					case AlignmentInVerticalMargin.Right:
						legendBox.m_layoutInfo.X = rightMarginRight - legendBox.m_layoutInfo.Width;
						break;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Acts only on boxes the user has not dragged whose position lies between GraphTopLeft and
		/// GraphBottomRight inclusive in enum order; other positions return at once. Top and bottom
		/// cases set X and then delegate Y to the segment helpers, while the margin-center cases
		/// set only Y.
		/// </summary>
		private void DoLegendBoxGraphLeftTopRightPositioning(LegendBoxXY lbxy)
		{
			if (lbxy.m_bDraggedByUser || lbxy.m_position < LegendBoxPosition.GraphTopLeft || lbxy.m_position > LegendBoxPosition.GraphBottomRight)
			{
				return;
			}
			// SegmentTops and SegmentBottoms in rblum are indexed by segmentIndex, which is first
			// brought into range below.
			GraphSegmentInfo graphSegmentInfo = m_viewXY.rblum;
			bool autoSpace = m_viewXY.m_bAutoSpaceLegendBoxes;
			int segmentIndex = lbxy.m_iSegmentIndex;
			YAxesLayout yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			// A negative index, a Stacked or Segmented index past the last Y axis or segment, or
			// any Layered layout, falls back to segment 0.
			if ((yAxesLayout == YAxesLayout.Stacked && m_viewXY.m_listYAxes.Count - 1 < segmentIndex) || yAxesLayout == YAxesLayout.Layered || segmentIndex < 0
				|| (yAxesLayout == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 < segmentIndex))
			{
				segmentIndex = 0;
			}
			switch (lbxy.m_position)
			{
			case LegendBoxPosition.GraphTopLeft:
				// X starts one unit right of rbjfs but never left of one unit inside the left
				// margin. For example, rbjfs 40 with a 60 margin gives X 61.
				lbxy.m_layoutInfo.X = (int)rbjfs + 1;
				if (lbxy.m_layoutInfo.X < m_viewXY.m_iMarginLeft + 1)
				{
					lbxy.m_layoutInfo.X = m_viewXY.m_iMarginLeft + 1;
				}
				PlaceLegendBoxAtSegmentTop(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphTopCenter:
				// Centers the box on rblup. The box width is halved with integer division, so for
				// odd widths the half unit is dropped. For example, rblup X 100 and width 500 with
				// a box width of 81 give X 310.
				lbxy.m_layoutInfo.X = (int)(m_viewXY.rblup.X + m_viewXY.rblup.Width / 2f - (float)(lbxy.m_layoutInfo.Width / 2));
				PlaceLegendBoxAtSegmentTop(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphTopRight:
				// The box's right edge meets rblup.Right.
				lbxy.m_layoutInfo.X = (int)(m_viewXY.rblup.Right - lbxy.m_layoutInfo.Width);
				PlaceLegendBoxAtSegmentTop(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphLeftMarginCenter:
				// Sets Y midway between the segment's top and bottom, with X left to
				// DoLegendBoxAutoPositioning. For example, top 50, bottom 250 and height 40 give Y
				// 130.
				lbxy.m_layoutInfo.Y = (int)((graphSegmentInfo.SegmentTops[segmentIndex] + graphSegmentInfo.SegmentBottoms[segmentIndex]) / 2f - (float)(lbxy.m_layoutInfo.Height / 2));
				break;
			case LegendBoxPosition.GraphBottomLeft:
				// Same X rule as GraphTopLeft.
				lbxy.m_layoutInfo.X = (int)rbjfs + 1;
				if (lbxy.m_layoutInfo.X < m_viewXY.m_iMarginLeft + 1)
				{
					lbxy.m_layoutInfo.X = m_viewXY.m_iMarginLeft + 1;
				}
				PlaceLegendBoxAtSegmentBottom(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphBottomCenter:
				lbxy.m_layoutInfo.X = (int)(m_viewXY.rblup.X + m_viewXY.rblup.Width / 2f - (float)(lbxy.m_layoutInfo.Width / 2));
				PlaceLegendBoxAtSegmentBottom(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphBottomRight:
				lbxy.m_layoutInfo.X = (int)(m_viewXY.rblup.Right - lbxy.m_layoutInfo.Width);
				PlaceLegendBoxAtSegmentBottom(lbxy, graphSegmentInfo, autoSpace, segmentIndex, yAxesLayout);
				break;
			case LegendBoxPosition.GraphRightMarginCenter:
				lbxy.m_layoutInfo.Y = (int)((graphSegmentInfo.SegmentTops[segmentIndex] + graphSegmentInfo.SegmentBottoms[segmentIndex]) / 2f - (float)(lbxy.m_layoutInfo.Height / 2));
				break;
			}
		}

		/// <summary>
		/// Starts at the segment top. With autoSpace the box moves up by its height, half the
		/// segment gap and its border width, then back down half the gap for segment 0 or a Layered
		/// layout. Without autoSpace only segment 0 moves down one unit. For example, top 100,
		/// height 30, gap 10, border 1 on segment 1 gives Y 64.
		/// </summary>
		private void PlaceLegendBoxAtSegmentTop(LegendBoxXY legendBox, GraphSegmentInfo segmentInfo, bool autoSpace, int segmentIndex, YAxesLayout yAxesLayout)
		{
			legendBox.m_layoutInfo.Y = (int)segmentInfo.SegmentTops[segmentIndex];
			if (autoSpace)
			{
				legendBox.m_layoutInfo.Y -= legendBox.m_layoutInfo.Height + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
				if (yAxesLayout == YAxesLayout.Layered || segmentIndex == 0)
				{
					legendBox.m_layoutInfo.Y += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
			else if (segmentIndex == 0)
			{
				legendBox.m_layoutInfo.Y++;
			}
			// Near alignment outside Layered adds the border width, plus half the gap when the
			// box's own m_iSegmentIndex is positive. That test reads the field, not the
			// segmentIndex parameter, which may have been reset to 0.
			if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near && yAxesLayout != YAxesLayout.Layered)
			{
				legendBox.m_layoutInfo.Y += legendBox.m_iBorderWidth;
				if (0 < legendBox.m_iSegmentIndex)
				{
					legendBox.m_layoutInfo.Y += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
		}

		/// <summary>
		/// With autoSpace the box starts half the gap plus its border below the segment bottom; for
		/// bottom 300, gap 10 and border 1 that is 306. Outside Layered, Near alignment undoes that
		/// shift, and the last segment or Y axis pulls back half the gap. Layered always pulls back
		/// half the gap.
		/// </summary>
		private void PlaceLegendBoxAtSegmentBottom(LegendBoxXY legendBox, GraphSegmentInfo segmentInfo, bool autoSpace, int segmentIndex, YAxesLayout yAxesLayout)
		{
			legendBox.m_layoutInfo.Y = (int)segmentInfo.SegmentBottoms[segmentIndex];
			if (autoSpace)
			{
				legendBox.m_layoutInfo.Y += m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
				if (yAxesLayout != YAxesLayout.Layered)
				{
					if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near)
					{
						legendBox.m_layoutInfo.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
					}
					else if ((yAxesLayout == YAxesLayout.Segmented && legendBox.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1) || (yAxesLayout == YAxesLayout.Stacked && legendBox.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1))
					{
						legendBox.m_layoutInfo.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
					}
				}
				else
				{
					legendBox.m_layoutInfo.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
			else
			{
				// Without autoSpace the box ends above the bottom by m_iHeight rather than
				// m_layoutInfo.Height, and one unit higher for the last Y axis outside Layered.
				legendBox.m_layoutInfo.Y -= legendBox.m_iHeight;
				if (yAxesLayout != YAxesLayout.Layered && segmentIndex == m_viewXY.m_listYAxes.Count - 1)
				{
					legendBox.m_layoutInfo.Y--;
				}
			}
		}

		/// <summary>
		/// Computes everything from its arguments and writes only its out and ref parameters. From
		/// left to right come checkbox, icon and text, and each element that is shown adds its
		/// width plus a 4-unit gap. Categorized boxes indent by 8, and the scroll offsets are
		/// subtracted. For example, left 10, margin 5, column 1 of width 100, checkbox 12 and icon
		/// 20 give X positions 115, 131 and 155.
		/// </summary>
		private static void CalculateLegendEntryLayout(LegendBoxBase legendBox, int left, int top, int margin, int scrollX, int scrollY, int row, int column, int rowHeight, int columnWidth, int textHeight, bool isTitle, bool omitIconWidth, out int textX, out int textCenterY, out int checkboxX, out int checkboxY, out int iconX, out int checkboxCenterY, out int cellX, out int cellY, ref PointInt contentOffset)
		{
			checkboxX = left + margin + column * columnWidth - scrollX;
			if (legendBox.IsCategorized())
			{
				checkboxX += 8;
			}
			iconX = checkboxX;
			if (legendBox.m_bShowCheckboxes)
			{
				iconX += legendBox.m_iCheckBoxSize + 4;
			}
			textX = iconX;
			if (legendBox.m_bShowIcons)
			{
				textX += legendBox.m_iIconWidth + 4;
			}
			// The row top plus 2 plus half the text height gives the text center, with 2 more for
			// a title. When checkboxes are taller than the text it moves down by half the
			// difference; text height 10 with a 14 checkbox adds 2.
			textCenterY = top + margin + row * rowHeight - scrollY + 2 + textHeight / 2;
			if (isTitle)
			{
				textCenterY += 2;
			}
			if (legendBox.m_bShowCheckboxes && textHeight < legendBox.m_iCheckBoxSize)
			{
				textCenterY += (legendBox.m_iCheckBoxSize - textHeight) / 2;
			}
			checkboxY = textCenterY - legendBox.m_iCheckBoxSize / 2;
			// Subtracting and adding the same half size makes checkboxCenterY always equal
			// textCenterY.
			checkboxCenterY = checkboxY + legendBox.m_iCheckBoxSize / 2;
			// The cell origin is scrolled but has no margin or category indent.
			cellX = left + column * columnWidth - scrollX;
			cellY = top + row * rowHeight - scrollY;
			// contentOffset is left unchanged for titles. With both checkbox and icon shown, X is
			// the distance from checkbox to text, 40 in the example above, or 20 when
			// omitIconWidth removes the icon. Y is half the checkbox size plus margin when the
			// text is shorter than the checkbox, otherwise just margin.
			if (!isTitle)
			{
				if (legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
				{
					contentOffset = new PointInt(textX - checkboxX, (textHeight < legendBox.m_iCheckBoxSize) ? (textCenterY - checkboxY + margin) : margin);
					if (omitIconWidth)
					{
						contentOffset.X -= legendBox.m_iIconWidth;
					}
				}
				else if (legendBox.m_bShowCheckboxes && !legendBox.m_bShowIcons)
				{
					// textX - checkboxX is the checkbox size plus 4, and another 4 is added here.
					contentOffset = new PointInt(textX - checkboxX + 4, (textHeight < legendBox.m_iCheckBoxSize) ? (textCenterY - checkboxY + margin) : margin);
				}
				else if (!legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
				{
					// Horizontal layouts use plain margins. Other layouts offset X by the icon
					// width plus 4.
					if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
					{
						contentOffset = new PointInt(margin, margin);
					}
					else
					{
						contentOffset = new PointInt(textX - iconX, margin);
					}
				}
				else
				{
					contentOffset = new PointInt(margin, margin);
				}
				// Applied after every case, matching the 8-unit indent given to checkboxX.
				if (legendBox.IsCategorized())
				{
					contentOffset.X += 8;
				}
			}
		}
	}
}
