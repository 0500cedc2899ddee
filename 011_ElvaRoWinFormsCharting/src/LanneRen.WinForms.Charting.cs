/*
 * Renders two parts of the chart through the renderer m_rd: the legend box of the 3D pie view and
 * the whole polar view. qbubg collects the pie slices flagged for the legend and places each one
 * in a grid cell, with i as the outer index for horizontal layouts and j as the outer index for
 * vertical ones. For each cell, DrawPieLegendEntry draws the checkbox and icon at once but only
 * queues the text label; qbubg then draws all queued labels in one batch under a clip. qbubi
 * drives a polar frame in a fixed order: grids set behind series, then series, then front grids
 * and axes, all inside a try block that reports failures through qbtwo. Where a step narrows the
 * clip, the rectangle read from mcrjw is reapplied with mcroc afterwards, and series colors
 * changed for highlighting are written back after drawing.
 */
namespace ElvaRo.WinForms.Charting {
	using System;
	using System.Collections.Generic;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WinForms.Charting.Views;
	using ElvaRo.WinForms.Charting.Views.ViewPie3D;
	using ElvaRo.WinForms.Charting.Views.ViewRound;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.SeriesPolar;
	using SharpDX.Mathematics.Interop;

	/// <summary>
	/// Chart control.
	/// 
	/// This part of the class draws the polar view and the 3D pie legend box.
	/// </summary>
	public sealed partial class LanneRen {

		/// <summary>
		/// Draws the 3D pie legend, returning at once when there is no renderer or the legend box
		/// is absent or hidden. mcrjl, which receives antialiasing flags elsewhere in this file, is
		/// set to false for the whole legend and set back to true at the end.
		/// </summary>
		void qbubg(global::tcwzw layout) {
			if (m_rd == null || m_viewPie3D.m_legendBox3DPie == null || !m_viewPie3D.m_legendBox3DPie.m_bVisible) {
				return;
			}
			m_rd.mcrjl(false);
			LegendBoxBase legendBox = m_viewPie3D.m_legendBox3DPie;
			if (legendBox != null) {
				legendBox.ysrit(m_viewPie3D);
			}
			qbttu(legendBox, layout.ixmud, layout.ixmue, layout.ixmuf, layout.ixmug, layout.ixmuh, false);
			int pieItemCount = m_viewPie3D.m_listPieItems != null ? m_viewPie3D.m_listPieItems.Count : 0;
			for (int pieItem = 0; pieItem < pieItemCount; pieItem++) {
				// sliceIndex and entryIndex advance together, so slices[sliceIndex] always pairs
				// with entries[entryIndex]. Both restart at zero on each outer pass, and each pass
				// rebuilds both lists.
				int sliceIndex = 0;
				List<global::tcwzf> entries = new List<global::tcwzf>();
				List<PieSlice> slices = new List<PieSlice>();
				int entryIndex = 0;
				if (m_viewPie3D.m_listPieItems != null) {
					// Only slices with m_bShowInLegendBox get a cell, so hidden slices leave no
					// gap in the grid.
					foreach (PieSlice slice in m_viewPie3D.m_listPieItems) {
						if (slice.m_bShowInLegendBox) {
							entries.Add(new global::tcwzf(slice.m_title.m_strTitleText, RectangleRD.Empty, false));
							slices.Add(slice);
						}
					}
				}
				List<global::tcwui> labels = new List<global::tcwui>();
				PointInt cell = default(PointInt);
				ColorRD textColor;
				// Horizontal layouts make i the outer index over layout.ixmui and j the inner
				// index over layout.ixmuk. With ixmui 2, ixmuk 3 and 5 entries, the cells visited
				// are (0,0),(0,1),(0,2),(1,0),(1,1), and the break fires on the sixth cell. The
				// break leaves only the inner loop, but every later inner loop breaks at once.
				if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan) {
					// A missing scroll bar counts as offset 0, and a fractional scroll value is
					// truncated to int.
					int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
					for (int i = 0; i < layout.ixmui; i++) {
						for (int j = 0; j < layout.ixmuk; j++) {
							if (entryIndex >= entries.Count) {
								break;
							}
							// The default text color nvjhp gives way to the slice's own title
							// color when m_bUseSeriesTitlesColors is set.
							textColor = legendBox.nvjhp;
							if (legendBox.m_bUseSeriesTitlesColors) {
								textColor = slices[sliceIndex].m_title.nvjes;
							}
							int textX, textY, checkBoxX, checkBoxY, iconX, iconY, unusedX, unusedY;
							// qbtsu fills all the coordinates for cell (i, j); unusedX and unusedY
							// are discarded, and cell is passed by ref so its value carries from
							// one entry to the next.
							qbtsu(legendBox, layout.ixmud, layout.ixmue, layout.ixmuh, scrollX, scrollY, i, j, layout.ixmuj, layout.ixmul, layout.ixmum, false, false, out textX, out textY, out checkBoxX, out checkBoxY, out iconX, out iconY, out unusedX, out unusedY, ref cell);
							DrawPieLegendEntry(slices[sliceIndex], iconX, iconY, layout.ixmvf, layout.ixmvg, checkBoxX, checkBoxY, legendBox.nvjij, legendBox.nvjip, textX, textY, textColor, ref labels);
							sliceIndex++;
							entryIndex++;
						}
					}
					// Labels are drawn only inside the rectangle from qbuhp. When that rectangle
					// has zero width or height, none of this pass's queued labels are drawn.
					RectangleRD clipArea = qbuhp(legendBox, false);
					if (clipArea.Height > 0f && clipArea.Width > 0f) {
						RectangleRD previousClip = m_rd.mcrjw();
						m_rd.mcroc(clipArea);
						m_rd.mcriv(labels, false);
						m_rd.mcroc(previousClip);
					}
				} else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan) {
					int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
					for (int j = 0; j < layout.ixmuk; j++) {
						for (int i = 0; i < layout.ixmui; i++) {
							if (entryIndex >= entries.Count) {
								break;
							}
							textColor = legendBox.nvjhp;
							if (legendBox.m_bUseSeriesTitlesColors) {
								textColor = slices[sliceIndex].m_title.nvjes;
							}
							int textX, textY, checkBoxX, checkBoxY, iconX, iconY, unusedX, unusedY;
							qbtsv(legendBox, layout.ixmud, layout.ixmue, layout.ixmuh, scrollX, scrollY, i, j, layout.ixmuj, layout.ixmul, layout.ixmum, false, false, out textX, out textY, out checkBoxX, out checkBoxY, out iconX, out iconY, out unusedX, out unusedY, ref cell);
							DrawPieLegendEntry(slices[sliceIndex], iconX, iconY, layout.ixmvf, layout.ixmvg, checkBoxX, checkBoxY, legendBox.nvjij, legendBox.nvjip, textX, textY, textColor, ref labels);
							sliceIndex++;
							entryIndex++;
						}
					}
					RectangleRD clipArea = qbuhp(legendBox, false);
					if (clipArea.Height > 0f && clipArea.Width > 0f) {
						RectangleRD previousClip = m_rd.mcrjw();
						m_rd.mcroc(clipArea);
						m_rd.mcriv(labels, false);
						m_rd.mcroc(previousClip);
					}
				}
			}
			// Clears the clip to Empty instead of restoring an earlier one, so later drawing
			// starts unclipped.
			m_rd.mcroc(RectangleRD.Empty);
			m_rd.mcrjl(true);
		}

		/// <summary>
		/// Draws the checkbox and icon for one slice directly, and appends the text label to labels
		/// for the caller to draw in a batch. Each accepted rectangle is stored on slice.nvjnw
		/// (vakus for the checkbox, vakut for the text), and RectangleRD.Empty is stored when qbuho
		/// rejects it.
		/// </summary>
		void DrawPieLegendEntry(PieSlice slice, int iconX, int iconY, int iconWidth, int iconHeight, int checkBoxX, int checkBoxY, int checkBoxSize, global::tcwut font, int textX, int textY, ColorRD textColor, ref List<global::tcwui> labels) {
			if (m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes) {
				RectangleRD checkBoxBounds = new RectangleRD((float)checkBoxX, (float)checkBoxY, (float)checkBoxSize, (float)checkBoxSize);
				// qbuho gets the bounds by ref and returns a bool. The stored and clipped
				// rectangle is the one it leaves behind, not the original square.
				if (qbuho(m_viewPie3D.m_legendBox3DPie, ref checkBoxBounds, false)) {
					slice.nvjnw.vakus = checkBoxBounds;
					RectangleRD previousClip = m_rd.mcrjw();
					m_rd.mcroc(checkBoxBounds);
					// slice.m_bExplode is the state passed to mcrik for the checkbox.
					m_rd.mcrik(checkBoxX, checkBoxY, checkBoxSize, m_viewPie3D.m_legendBox3DPie.nvjht, slice.m_bExplode, m_viewPie3D.m_legendBox3DPie.nvjhn, m_viewPie3D.m_legendBox3DPie.nvjho);
					m_rd.mcroc(previousClip);
				} else {
					slice.nvjnw.vakus = RectangleRD.Empty;
				}
			}
			if (m_viewPie3D.m_legendBox3DPie.m_bShowIcons) {
				// The icon geometry is built once and cached in slice.nvjnx. Its anchor (0.5, 0.5)
				// sits at iconX + iconWidth / 2 in integer math, so a 15-wide icon at x 100
				// centers at 107.
				if (slice.nvjnx == null && m_viewPie3D.m_legendBox3DPie.m_bShowIcons) {
					m_rd.mcrmu(new PointFloat(0.5f, 0.5f), new PointFloat(iconX + iconWidth / 2, iconY), (float)iconWidth, (float)iconHeight, 0f, slice.nvjnt, slice.nvjnt, ref slice.nvjnx);
				}
				// The icon rectangle is centered vertically on iconY. For example, iconY 40 with
				// height 10 gives top 35.
				RectangleRD iconBounds = new RectangleRD((float)iconX, (float)(iconY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
				if (qbuho(m_viewPie3D.m_legendBox3DPie, ref iconBounds, false)) {
					m_rd.mcrje(slice.nvjnx);
				}
			}
			RectangleRD labelBounds = RectangleRD.Empty;
			// Hover (IdleOver, when m_bHighlightSeriesWhenMouseOverTitle is set) or an active
			// highlight replaces the color with nvjhm. Only this call's copy of textColor changes.
			if ((slice.nvjff == UserInteractiveObject.InteractionState.IdleOver && m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle) || slice.IsHighlighted()) {
				textColor = m_viewPie3D.m_legendBox3DPie.nvjhm;
			}
			string text = slice.m_title.m_strTitleText;
			// The measured text size becomes the label bounds at (textX, textY) before qbuho
			// checks them.
			RectangleRD textSize = oapfv(text, font);
			RectangleRD textBounds = new RectangleRD((float)textX, (float)textY, textSize.Width, textSize.Height);
			if (qbuho(m_viewPie3D.m_legendBox3DPie, ref textBounds, false)) {
				// When qbuho has made the bounds narrower than the measured width, the text and
				// bounds go by ref to qbuhm, along with the measuring function oapfv.
				if (textBounds.Width < textSize.Width) {
					qbuhm(ref text, font, oapfv, ref textBounds, textX);
				}
				labels.Add(new global::tcwui(slice.m_title, slice.m_title, text, new PointFloat(textX, textY), font, textColor, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0d, ref labelBounds));
				slice.nvjnw.vakut = textBounds;
				return;
			}
			slice.nvjnw.vakut = RectangleRD.Empty;
		}

		/// <summary>
		/// Renders one polar frame. mcrga runs even when there is no polar view. After the try
		/// block, mcrjl(false) and sdrlo always run, whether the frame succeeded or qbtwo reported
		/// an exception as a Warning.
		/// </summary>
		void qbubi() {
			m_rd.mcrga();
			if (m_viewPolar == null) {
				return;
			}
			m_viewPolar.ysrit(this);
			m_viewPolar.eaclo();
			// urszs runs only when flag pjhdk is set in nvjjh; sdrmf below runs only when yipqd
			// returns true.
			if (m_viewPolar.nvjjh.HasFlag(global::tcwya.pjhdk)) {
				m_viewPolar.urszs();
			}
			m_rd.mcrjl(m_renderOptions.m_uiAntiAliasLevel > 1);
			if (m_viewPolar.yipqd()) {
				m_viewPolar.sdrmf();
			}
			try {
				m_viewPolar.nvjni.Clear();
				qbtuq();
				// The legend layout is computed before anything is drawn and is consumed by qbubt
				// only after the view state is handed back through eaclv and sdrlr.
				global::tcwzx legendLayout = m_viewPolar.gabbv(oapfa, oapfv);
				m_rd.mcrqb(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight, m_viewPolar.m_iMarginBottom);
				UpdateRoundViewState();
				// The rectangle returned by eaclu is handed back to eaclv after the axes, so every
				// grid, series and axis call runs between the two.
				RectangleRD previousClip = m_viewPolar.eaclu();
				qbubv(m_viewPolar);
				DrawPolarAxisGrids(true);
				// Resets the antialiasing choice, because DrawPolarAxisGrids sets it per axis from
				// m_bAntialiasing.
				m_rd.mcrjl(m_renderOptions.m_uiAntiAliasLevel > 1);
				qbubp(true);
				DrawPolarSeries();
				qbubu(m_viewPolar);
				qbubp(false);
				DrawPolarAxisGrids(false);
				DrawPolarAxes();
				qbubq();
				m_viewPolar.eaclv(previousClip);
				m_viewPolar.sdrlr();
				qbubs();
				qbubt(legendLayout);
				// The data cursor is drawn only when mcrle is true, the cursor exists and is
				// visible, and oapib is set. Its position comes from oapef converted to float.
				if (m_rd != null && m_rd.mcrle() && m_viewPolar != null && m_viewPolar.m_dataCursor != null && m_viewPolar.m_dataCursor.m_bVisible && oapib) {
					PointFloat cursorPosition = new PointFloat((float)oapef.X, (float)oapef.Y);
					m_viewPolar.m_dataCursor.ysrit(m_viewPolar);
					qbtys(m_viewPolar.m_dataCursor, cursorPosition, false);
				}
				m_viewPolar.eacmf();
			} catch (Exception e) {
				qbtwo(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, e.ToString(), e.StackTrace, false, e);
			}
			m_rd.mcrjl(false);
			m_viewPolar.sdrlo();
		}

		/// <summary>
		/// Copies lxhqq into oapim only while oapbi is a ViewRoundBase; otherwise oapim keeps its
		/// value.
		/// </summary>
		void UpdateRoundViewState() {
			if (!(oapbi is ViewRoundBase)) {
				return;
			}
			oapim = m_viewPolar.lxhqq;
		}

		/// <summary>
		/// Caches geometry in oapin, keyed by center, radius and both angles. It rebuilds only when
		/// oapin is null or any key differs, so a repeat call with center (100,100), radius 50 and
		/// the same angles reuses it. The same mcrgk-then-mcrim sequence is used in DrawPolarSeries
		/// before clipping a series.
		/// </summary>
		void qbubk(PointFloat center, float radius, double beginAngle, double endAngle) {
			if (oapin == null || oapio != center || oapip != radius || oapiq != beginAngle || oapir != endAngle) {
				PointFloat[] array = null;
				RectangleRD rectangleRD = default;
				m_rd.mcrln(center, beginAngle, endAngle, 0.0, 0.0, radius, ColorRD.White, ColorRD.White,
							radius, ref array, ref rectangleRD, ref oapin);
				oapio = center;
				oapip = radius;
				oapiq = beginAngle;
				oapir = endAngle;
			}
			if (oapin != null) {
				m_rd.mcrgk(oapeu, 0);
				m_rd.mcrim(oapin);
			}
		}

		/// <summary>
		/// Each visible axis qualifies in exactly one of the two passes qbubi makes. With
		/// behindSeries true, axes whose GridVisibilityOrder is not FrontOfSeries are drawn; with
		/// false, only FrontOfSeries axes are drawn.
		/// </summary>
		void DrawPolarAxisGrids(bool behindSeries) {
			if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null) {
				return;
			}
			for (int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++) {
				AxisPolar axispolar = m_viewPolar.m_listAxesPolar[i];

				if (axispolar.m_bVisible && (axispolar.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries) != behindSeries) {
					if (axispolar.nvksp) {
						axispolar.dhagb();
					}
					axispolar.petsa(false);
					m_rd.mcrjl(axispolar.m_bAntialiasing);
					// The paths go in a fixed order: angular grid, angular circle, the nvjhh and
					// nvjhg lists, nvkss, and then the nvksw labels in one batch on top.
					if (axispolar.m_gridOptionsAngular != null && axispolar.m_gridOptionsAngular.m_bVisible && axispolar.nvksr != null) {
						m_rd.mcrje(axispolar.nvksr);
					}
					if (axispolar.m_bAngularAxisCircleVisible && axispolar.nvkst != null) {
						m_rd.mcrje(axispolar.nvkst);
					}
					if (axispolar.nvjhh != null) {
						foreach (global::tcwpc path in axispolar.nvjhh) {
							m_rd.mcrje(path);
						}
					}
					if (axispolar.nvjhg != null) {
						foreach (global::tcwpc path2 in axispolar.nvjhg) {
							m_rd.mcrje(path2);
						}
					}
					if (axispolar.nvkss != null) {
						m_rd.mcrje(axispolar.nvkss);
					}
					if (axispolar.nvksw != null) {
						m_rd.mcriv(axispolar.nvksw, false);
					}
				}
			}
		}

		/// <summary>
		/// Draws titles, units, axis lines, nibs and labels for each visible axis. It refills
		/// viewPolar.nvjnh with the labels that qbubw produces.
		/// </summary>
		void DrawPolarAxes() {
			if (m_viewPolar.m_listAxesPolar == null || m_viewPolar.m_listAxesPolar.Count < 1) {
				return;
			}
			Views.ViewPolar.ViewPolar viewPolar = m_viewPolar;

			PointFloat viewCenter = viewPolar.lxhqp;
			viewPolar.nvjnh.Clear();
			foreach (AxisPolar axis in viewPolar.m_listAxesPolar) {
				if (axis.m_bVisible) {
					if (axis != null) {
						axis.ysrit(viewPolar);
					}
					List<global::tcwui> list = new List<global::tcwui>();
					double amplAngle = axis.m_dAmplitudeAxisRenderedAngleRad;
					double angleAngle = axis.m_dAngularAxisRenderedAngleRad;
					if (axis.m_title != null && axis.m_title.m_bVisible) {
						// Text size is measured only while nvjtv is Empty, so later frames reuse
						// the cached size.
						if (axis.m_title.nvjtv == RectangleRD.Empty) {
							axis.m_title.nvjtv = oapfv(axis.m_title.m_strTitleText, axis.m_title.nvjet);
						}

						global::tcwui titleLabel = qbubw(viewPolar, axis, axis.m_title, viewCenter, axis.nvksv, amplAngle, axis.m_innerCircleRadiusPercentage, ref list);
						viewPolar.nvjnh.AddRange(list);
						RectangleRD labelBounds;
						{
							// The bounds are centered on the point from qbtxw. For example, a
							// point (200,80) with a 60x20 title gives (170,70,60,20); nvjub keeps
							// an integer-truncated copy.
							PointFloat point = qbtxw(titleLabel, oapfv);
							float left = point.X - axis.m_title.nvjtv.Width / 2f;
							float top = point.Y - axis.m_title.nvjtv.Height / 2f;
							labelBounds = new RectangleRD(
								left,
								top,
								axis.m_title.nvjtv.Width,
								axis.m_title.nvjtv.Height);
						}
						axis.m_title.nvjub = new RectangleRD((int)labelBounds.Left, (int)labelBounds.Top, (int)labelBounds.Width, (int)labelBounds.Height);
						double titleAngle = axis.m_title.m_dAngle;
						// A reversed axis negates the title angle. qbuej rotates by that angle
						// plus the amplitude axis angle in degrees. For example, title angle 10
						// with amplAngle π/2 gives 100, or 80 when reversed. m_dDrawAngle keeps
						// the value without the axis rotation.
						if (axis.m_bReversed) {
							titleAngle = -axis.m_title.m_dAngle;
						}
						qbuej(labelBounds, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, titleAngle + Extensions.Extensions.RadToDeg(amplAngle), axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.nvjel, axis.m_title.m_border.nvjem, false);
						axis.m_title.m_dDrawAngle = titleAngle;
					}
					if (axis.m_units != null && axis.m_units.m_bVisible) {
						if (axis.m_units.nvjtv == RectangleRD.Empty) {
							axis.m_units.nvjtv = oapfv(axis.m_units.m_strTitleText, axis.m_units.nvjet);
						}

						global::tcwui unitsLabel = qbubw(viewPolar, axis, axis.m_units, viewCenter, axis.nvksv, angleAngle, axis.m_innerCircleRadiusPercentage, ref list);
						viewPolar.nvjnh.AddRange(list);
						RectangleRD unitsBounds;
						{
							PointFloat point2 = qbtxw(unitsLabel, oapfv);
							float left2 = point2.X - axis.m_units.nvjtv.Width / 2f;
							float top2 = point2.Y - axis.m_units.nvjtv.Height / 2f;
							unitsBounds = new RectangleRD(
								left2,
								top2,
								axis.m_units.nvjtv.Width,
								axis.m_units.nvjtv.Height);
						}
						axis.m_units.nvjub = new RectangleRD((int)unitsBounds.Left, (int)unitsBounds.Top, (int)unitsBounds.Width, (int)unitsBounds.Height);
						// Same placement and rotation as the title, except the rotation adds the
						// angular axis angle angleAngle.
						double unitsAngle = axis.m_units.m_dAngle;
						if (axis.m_bReversed) {
							unitsAngle = -axis.m_units.m_dAngle;
						}
						qbuej(unitsBounds, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, unitsAngle + Extensions.Extensions.RadToDeg(angleAngle), axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.nvjel, axis.m_units.m_border.nvjem, false);
						axis.m_units.m_dDrawAngle = unitsAngle;
					}
					if (axis.nvkso || axis.m_bAllowMouseScaling) {
						axis.dhage();
					}
					if (axis.m_bDiamAxisLineVisible) {
						m_rd.mcrjl(axis.m_bAntialiasing);
						if (axis.nvksf != null) {
							m_rd.mcrje(axis.nvksf);
						}
						if (axis.nvkse != null) {
							m_rd.mcrje(axis.nvkse);
						}
						if (axis.nvksu != null) {
							m_rd.mcrje(axis.nvksu);
						}
						PointFloat center = new PointFloat(0.5f, 0.5f);
						PointFloat position = new PointFloat(axis.nvksx.X, axis.nvksx.Y);
						SizeFloat scale = new SizeFloat(axis.nvksx.Width, axis.nvksx.Height);
						ColorRD nibColor;
						// The amplitude nib color is nvkrn combined through vhurk at 50.0. It is
						// combined with white for Simple highlight, with oapbn for other highlight
						// modes (which also increments oapcf), and with black when idle. The
						// highlight applies when nvksl is cdeod, or when the mouse is over in
						// state uknoe with nvksl 0 and scrolling allowed.
						if (axis.m_bUserInteraction && axis.m_mouseHighlight != Highlight.None
							&& (axis.nvksl == AxisRoundBase.dxhgp.cdeod || (axis.m_mouseOverState == AxisRoundBase.dxhgq.uknoe && axis.nvksl == 0 && axis.m_bAllowMouseScrolling))) {
							if (axis.m_mouseHighlight == Highlight.Simple) {
								nibColor = axis.nvkrn.vhurk(ColorRD.White, 50.0);
							} else {
								oapcf++;
								nibColor = axis.nvkrn.vhurk(oapbn, 50.0);
							}
						} else {
							nibColor = axis.nvkrn.vhurk(ColorRD.Black, 50.0);
						}
						m_rd.mcris(center, position, scale, nibColor, nibColor, global::tcwsx.kvung, axis.AmplitudeAxisRenderedAngle, global::tcwtj.tvmcq, 0f, axis.nvkrn, axis.nvkrn);
						// The two scale nibs at nvksy and nvksz light up independently. nvksy uses
						// cdeof/uknog and nvksz uses cdeog/uknoh, and both are rotated by
						// m_dAngleScaleNib.
						if (axis.m_bAllowMouseScaling) {
							center = new PointFloat(0.5f, 0.5f);
							position = new PointFloat(axis.nvksy.Left, axis.nvksy.Top);
							scale = new SizeFloat(axis.nvksy.Size.Width, axis.nvksy.Size.Height);
							if (axis.m_bUserInteraction && (axis.nvksl == AxisRoundBase.dxhgp.cdeof || (axis.m_mouseOverState == AxisRoundBase.dxhgq.uknog && axis.nvksl == 0))) {
								nibColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
							} else {
								nibColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.Black, 50.0);
							}
							m_rd.mcris(center, position, scale, nibColor, nibColor, global::tcwsx.kvung, axis.m_dAngleScaleNib, global::tcwtj.tvmcq, 1f, axis.m_scaleNib.nvjes, axis.m_scaleNib.nvjes);
							position = new PointFloat(axis.nvksz.Left, axis.nvksz.Top);
							if (axis.m_bUserInteraction && (axis.nvksl == AxisRoundBase.dxhgp.cdeog || (axis.m_mouseOverState == AxisRoundBase.dxhgq.uknoh && axis.nvksl == 0))) {
								nibColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
							} else {
								nibColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.Black, 50.0);
							}
							scale = new SizeFloat(axis.nvksz.Size.Width, axis.nvksz.Size.Height);
							m_rd.mcris(center, position, scale, nibColor, nibColor, global::tcwsx.kvung, axis.m_dAngleScaleNib, global::tcwtj.tvmcq, 1f, axis.m_scaleNib.nvjes, axis.m_scaleNib.nvjes);
						}
					}
					// Label batches come last, so they sit over the axis lines and nibs.
					if (axis.nvksg != null && 0 < axis.nvksg.Count) {
						m_rd.mcriv(axis.nvksg, false);
					}
					if (0 < list.Count) {
						m_rd.mcriv(list, false);
					}
				}
			}
		}

		/// <summary>
		/// Axes form the outer loop, and each series is drawn only under the axis in its nvjgb.
		/// Series therefore stack by axis order first and by emhql order second.
		/// </summary>
		void DrawPolarSeries() {
			if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null) {
				return;
			}
			List<SeriesBasePolar> list = m_viewPolar.emhql();
			SeriesBasePolar other = null;
			if (m_viewPolar.nvjjj.njfqu is SeriesBasePolar) {
				other = (SeriesBasePolar)m_viewPolar.nvjjj.njfqu;
			}

			for (int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++) {
				AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[i];

				for (int j = 0; j < list.Count; j++) {
					SeriesBasePolar seriesBasePolar = list[j];
					if (seriesBasePolar.m_bVisible && seriesBasePolar.nvjgb == axisPolar) {
						if (seriesBasePolar != null) {
							seriesBasePolar.ysrit(m_viewPolar);
						}
						bool isHighlighted = false;
						// originalColor is written back only when isHighlighted is true, so the
						// Violet start value never reaches a series.
						ColorRD originalColor = ColorRD.Violet;
						bool applyHighlight = seriesBasePolar.IsHighlighted();
						ColorRD highlightColor = originalColor;
						// Blink uses oapbn and increments oapcf, and Simple uses the default
						// gradient color. Both set nvjfa and later tint the palette. The series
						// color itself is tinted here and restored after drawing.
						if (applyHighlight) {
							isHighlighted = true;
							originalColor = seriesBasePolar.m_lineStyle.nvjes;
							if (seriesBasePolar.m_mouseHighlight == Highlight.Blink) {
								oapcf++;
								seriesBasePolar.nvjfa = true;
								highlightColor = oapbn;
							} else if (seriesBasePolar.m_mouseHighlight == Highlight.Simple) {
								seriesBasePolar.nvjfa = true;
								highlightColor = global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
							} else {
								seriesBasePolar.nvjfa = false;
								highlightColor = originalColor;
								// Modes other than Blink and Simple still count as highlighted,
								// but they skip the palette blend below.
								applyHighlight = false;
							}
							// For area series, the saved and tinted color is the fill nvkfw; for
							// the others it is the line color.
							if (seriesBasePolar is AreaSeriesPolar) {
								originalColor = ((AreaSeriesPolar)seriesBasePolar).nvkfw;
								if (seriesBasePolar.IsHighlighted()) {
									((AreaSeriesPolar)seriesBasePolar).nvkfw = originalColor.vhurk(highlightColor, 50.0);
								}
							} else if (seriesBasePolar.IsHighlighted()) {
								seriesBasePolar.m_lineStyle.nvjes = originalColor.vhurk(highlightColor, 50.0);
							}
						} else {
							seriesBasePolar.nvjfa = false;
						}
						// nvjqu holds last frame's isHighlighted (set at the end of this loop), so
						// a series that was highlighted before also gets ylsdz(0.0) on the frame
						// its highlight ends. A non-null njfqu series forces this for every
						// series.
						if (seriesBasePolar.nvjqu || !seriesBasePolar.nvkfu || other != null || applyHighlight) {
							seriesBasePolar.ylsdz(0.0);
						}
						// ClipInsideGraph clips to the geometry from eaclt. Otherwise,
						// inner-circle clipping applies oapjd and then passes geom to mcrgj. The
						// matching mcrid at the end of the loop uses the same condition.
						if (seriesBasePolar.ClipInsideGraph || seriesBasePolar.CenterClipping == CenterClipping.InnerCircle) {
							m_viewPolar.eaclq();
							global::tcwpc geom = ViewPolar.eaclt(axisPolar, seriesBasePolar.ClipInsideGraph, seriesBasePolar.CenterClipping == CenterClipping.InnerCircle);
							m_rd.mcrgk(oapeu, 0);
							if (seriesBasePolar.ClipInsideGraph) {
								m_rd.mcrim(geom);
							} else {
								m_rd.mcrim(oapjd);
								m_rd.mcrgj(geom);
							}
						}
						// nvkfq is always drawn antialiased; the main path nvkfr follows the line
						// style's m_enumAntiAliasing.
						m_rd.mcrjl(true);
						if (seriesBasePolar.nvkfq != null) {
							m_rd.mcrje(seriesBasePolar.nvkfq);
						}
						// The palette effect needs a nonzero ColorStyle and at least one step.
						// ysrip runs before nvjhk is read, and the effect is switched off after
						// nvkfr so that nvkfs is drawn without it.
						bool usePalette = seriesBasePolar.ColorStyle != 0 && seriesBasePolar.m_palette != null && seriesBasePolar.m_palette.Steps.Count > 0;
						if (usePalette) {
							m_rd.mcroa(true);
							seriesBasePolar.m_palette.ysrip();
							m_rd.mcrhq(m_rd.mcrlg(EffectFlags.MultiColorLineEffect, new int[]
							{
								seriesBasePolar.m_palette.nvjhk.Count
							}));
							m_rd.mcrhp(global::tcxcn.pwimw(24471));
							m_rd.mcrhy(global::tcxcn.pwimw(24454), (seriesBasePolar.m_palette.m_type == PaletteType.Gradient) ? 6 : 7);
							// stepValues is built from nvjhk, so its length matches the loop bound
							// and stepValues[k] stays in range.
							float[] stepValues = GetPaletteStepValues(seriesBasePolar.m_palette);
							m_rd.mcrhy(global::tcxcn.pwimw(24562), seriesBasePolar.m_palette.nvjhk.Count);
							for (int k = 0; k < seriesBasePolar.m_palette.nvjhk.Count; k++) {
								m_rd.mcrhy(global::tcxcn.pwimw(24530) + k.ToString() + global::tcxcn.pwimw(16446), stepValues[k]);
								ColorRD stepColor = seriesBasePolar.m_palette.nvjhk[k].nvjes;
								if (applyHighlight) {
									stepColor = stepColor.vhurk(highlightColor, 50.0);
								}
								m_rd.mcrhy<RawColor4>(global::tcxcn.pwimw(16444) + k.ToString() + global::tcxcn.pwimw(16446), global::tcwux.vvypu(stepColor));
							}
							m_rd.mcrhl();
							m_rd.mcrhj();
							m_rd.mcrhk(0);
						}
						m_rd.mcrjl(seriesBasePolar.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
						// Amplitude extremes are taken over the full angle range, from
						// double.MinValue to double.MaxValue.
						seriesBasePolar.GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double.MinValue, double.MaxValue);
						axisPolar.bdgid(out double dataBoundsAmplitudeFixedMin, out double dataBoundsAmplitudeFixedMax);
						bool inView;
						// inView hides a series lying wholly beyond the visible amplitude. For
						// example, with InnerCircle, a non-reversed axis, m_dMinAmplitude 10 and
						// series max 8, the series is hidden. With Center, nvksv 100,
						// dataBoundsAmplitudeFixedMax 50 and m_dMaxAmplitude 20, the threshold is
						// 100/2/-50+20 = 19. All other cases count as in view.
						if (seriesBasePolar.CenterClipping == CenterClipping.InnerCircle && !axisPolar.m_bAmplitudeReversed && maxAmplitude < axisPolar.m_dMinAmplitude) {
							inView = false;
						} else if (seriesBasePolar.CenterClipping == CenterClipping.InnerCircle && axisPolar.m_bAmplitudeReversed && minAmplitude > axisPolar.m_dMaxAmplitude) {
							inView = false;
						} else if (seriesBasePolar.CenterClipping == CenterClipping.Center && !axisPolar.m_bAmplitudeReversed && maxAmplitude < axisPolar.nvksv / 2.0 / -dataBoundsAmplitudeFixedMax + axisPolar.m_dMaxAmplitude) {
							inView = false;
						} else if (seriesBasePolar.CenterClipping == CenterClipping.Center && axisPolar.m_bAmplitudeReversed) {
							inView = !(minAmplitude > axisPolar.nvksv / 2.0 / dataBoundsAmplitudeFixedMax + axisPolar.m_dMinAmplitude);
						} else {
							inView = true;
						}
						if (seriesBasePolar.nvkfr != null & inView) {
							m_rd.mcrje(seriesBasePolar.nvkfr);
						}
						if (usePalette) {
							m_rd.mcroa(false);
							m_rd.mcrhn();
							m_rd.mcrhm();
						}
						if (seriesBasePolar.nvkfs != null & inView) {
							m_rd.mcrje(seriesBasePolar.nvkfs);
						}
						m_rd.mcrjl(false);
						if (seriesBasePolar.m_title.m_bVisible & inView) {
							if (seriesBasePolar.m_title != null) {
								seriesBasePolar.m_title.ysrit(seriesBasePolar);
							}
							qbuby(axisPolar, seriesBasePolar);
						}
						// Restores the color tinted above, so the highlight does not persist in
						// the series' settings.
						if (isHighlighted) {
							if (seriesBasePolar is AreaSeriesPolar) {
								((AreaSeriesPolar)seriesBasePolar).nvkfw = originalColor;
							} else {
								seriesBasePolar.m_lineStyle.nvjes = originalColor;
							}
						}
						if (seriesBasePolar.ClipInsideGraph || seriesBasePolar.CenterClipping == CenterClipping.InnerCircle) {
							m_rd.mcrid();
						}
						seriesBasePolar.nvjqu = isHighlighted;
					}
				}
			}
		}

		/// <summary>
		/// Returns each palette step's m_dMaxValue as float, in nvjhk order. Steps at 0, 50 and 100
		/// give [0, 50, 100], and a null palette gives an empty array.
		/// </summary>
		float[] GetPaletteStepValues(ValueRangePalette palette) {
			if (palette == null) {
				return new float[0];
			}
			float[] array = new float[palette.nvjhk.Count];
			for (int i = 0; i < palette.nvjhk.Count; i++) {
				array[i] = (float)palette.nvjhk[i].m_dMaxValue;
			}
			return array;
		}
	}
}
