/*
 * Frames boxes, frees or rebuilds the draw data held by the XY, 3D, pie 3D, polar and Smith views,
 * switches back from a substitute rendering engine, dispatches chart events, and draws overlay
 * labels, hint and debug text, the background and annotations. The overlay methods share label
 * objects that are created once and then reused, and they place them from rbixd and rbixc, the
 * width and height that ChartRectangle reports. Draw* overlays go through DrawOverlayLabel and
 * Render* overlays through DrawOverlayLabelGDI. RestoreOriginalEngine calls ReleaseDrawResources
 * before it swaps engines. DrawAnnotation layers shadow, arrow, fill, highlight, border, text and
 * handles, and uses the engine stencil to mask each layer.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws a filled, bordered box with an optional drop shadow and returns its rectangle
		/// through boxRect. Width and height are first raised to the LegendBoxBase minimums, so
		/// boxRect holds the clamped size. The outer rectangle grows by the margin on every side
		/// and by the size of the shadow offset. Example: x=10, y=20, width=100, height=50,
		/// margin=4 and shadow offset (-3,5) give an outer size of 108+3 by 58+5 and an origin of
		/// (7-4, 20-4). The result is (3,16,111,63), and the shadow at (7,25,100,50) lies inside
		/// it.
		/// </summary>
		internal void DrawFramedBox(int x, int y, int width, int height, int margin, ref ElvaRo.RenderingDefinitions.RectangleRD boxRect, Shadow shadow, int borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, ElvaRo.WPF.Charting.Fill fill)
		{
			bool flag = width < ElvaRo.WPF.Charting.Views.LegendBoxBase.MinWidth;
			if (flag)
			{
				width = ElvaRo.WPF.Charting.Views.LegendBoxBase.MinWidth;
			}
			bool flag2 = height < ElvaRo.WPF.Charting.Views.LegendBoxBase.MinHeight;
			if (flag2)
			{
				height = ElvaRo.WPF.Charting.Views.LegendBoxBase.MinHeight;
			}
			// The margin is added on both sides, which is why it is doubled.
			int num = width + margin * 2;
			int num2 = height + margin * 2;
			int num3 = x;
			int num4 = y;
			bool m_bVisible = shadow.m_bVisible;
			if (m_bVisible)
			{
				// The outer area grows by the size of the offset. A negative offset also moves the
				// origin left or up, so a shadow cast up or left still falls inside the outer
				// rectangle.
				num += Math.Abs(shadow.m_offset.m_iX);
				num2 += Math.Abs(shadow.m_offset.m_iY);
				bool flag3 = shadow.m_offset.m_iX < 0;
				if (flag3)
				{
					num3 += shadow.m_offset.m_iX;
				}
				bool flag4 = shadow.m_offset.m_iY < 0;
				if (flag4)
				{
					num4 += shadow.m_offset.m_iY;
				}
			}
			ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD((float)(num3 - margin), (float)(num4 - margin), (float)num, (float)num2);
			bool m_bVisible2 = shadow.m_bVisible;
			if (m_bVisible2)
			{
				Fill shadowFill = new Fill(null)
				{
					m_color = shadow.m_color,
					m_enumStyle = RectFillStyle.ColorOnly,
					m_enumGradientFillType = GradientFill.Solid
				};
				// The shadow is the box moved by the shadow offset, at the box's own size, filled
				// in solid shadow colour. The outer rectangle is passed as the last argument.
				this.FillShape(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x + shadow.m_offset.m_iX), (float)(y + shadow.m_offset.m_iY), (float)width, (float)height), shadowFill, true, rectangle);
				// This Fill is created for one draw only and is disposed right after it.
				shadowFill.Dispose();
			}
			// While the box itself is drawn, the clip covers the whole outer area, shadow
			// included.
			this.m_rd.SetClipRect(rectangle);
			ElvaRo.RenderingDefinitions.PointFloat point = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(x, y, width, height);
			bool flag5 = false;
			ElvaRo.RenderingDefinitions.RectangleRD empty = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			// The anchor (0.5,0.5) is passed with an inner border of borderWidth, and the same
			// colour is used for both border colour arguments.
			this.FillShape(rectangleRD, point.ToChartType(), fill, true, empty, 0.0, BorderType.Inner, borderWidth, borderColor, borderColor, flag5);
			boxRect = new ElvaRo.RenderingDefinitions.RectangleRD(x, y, width, height);
			// When the method returns, the clip stays set to the clamped box rectangle, not to the
			// outer one.
			this.m_rd.SetClipRect(boxRect);
		}

		/// <summary>
		/// Frees only the axes draw data, for each of the XY, 3D, polar and Smith views that
		/// exists. The pie 3D view is not touched here.
		/// </summary>
		private void UpdateViews()
		{
			bool flag = this.m_viewXY != null;
			if (flag)
			{
				this.m_viewXY.FreeAxesDrawData();
			}
			bool flag2 = this.m_view3D != null;
			if (flag2)
			{
				this.m_view3D.FreeAxesDrawData();
			}
			bool flag3 = this.m_viewPolar != null;
			if (flag3)
			{
				this.m_viewPolar.FreeAxesDrawData();
			}
			bool flag4 = this.m_viewSmith != null;
			if (flag4)
			{
				this.m_viewSmith.FreeAxesDrawData();
			}
		}

		/// <summary>
		/// Frees series draw data with a false argument for the 3D, XY, polar and Smith views, and
		/// pie draw data for the pie 3D view. Textures, event markers and engine-level draw data
		/// are left alone, unlike in ReleaseDrawResources.
		/// </summary>
		internal void FreeViewsDrawData()
		{
			bool flag = this.m_view3D != null;
			if (flag)
			{
				this.m_view3D.FreeAllSeriesDrawData(false);
			}
			bool flag2 = this.m_viewPie3D != null;
			if (flag2)
			{
				this.m_viewPie3D.FreePieDrawData();
			}
			bool flag3 = this.m_viewXY != null;
			if (flag3)
			{
				this.m_viewXY.FreeAllSeriesDrawData(false);
			}
			bool flag4 = this.m_viewPolar != null;
			if (flag4)
			{
				this.m_viewPolar.FreeAllSeriesDrawData(false);
			}
			bool flag5 = this.m_viewSmith != null;
			if (flag5)
			{
				this.m_viewSmith.FreeAllSeriesDrawData(false);
			}
		}

		/// <summary>
		/// Releases or invalidates draw data for a given reason. freeAll is true only for
		/// EngineChanged or Disposing. In that case draw data is disposed, and for other reasons
		/// much of it is only marked dirty or freed in part. The per-view work runs only while m_rd
		/// is set. The background fill's draw data and rbjdx are released in every case.
		/// </summary>
		internal void ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason reason)
		{
			bool flag = this.m_rd != null;
			if (flag)
			{
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref this.rbiyb);
				// freeAll is passed down to the XY, polar and Smith series and Smith markers, and
				// it decides how event markers and 3D mesh memory are handled.
				bool freeAll = reason == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged || reason == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing;
				bool flag2 = this.m_viewXY != null;
				if (flag2)
				{
					this.m_viewXY.FreeAllBitmapFillTextures();
					this.m_viewXY.FreeAllSeriesDrawData(freeAll);
					this.m_viewXY.FreeDrawData(reason);
					bool flag3 = this.m_viewXY.m_listChartEventMarkers != null;
					if (flag3)
					{
						foreach (ChartEventMarker chartEventMarker in this.m_viewXY.m_listChartEventMarkers)
						{
							// For a full release each event marker's draw data is disposed and
							// nulled. Otherwise only its vertex data is marked dirty, so the
							// existing object is kept and refilled later.
							bool flag4 = freeAll;
							if (flag4)
							{
								global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref chartEventMarker.m_dd);
							}
							else
							{
								bool flag5 = chartEventMarker.m_dd != null;
								if (flag5)
								{
									chartEventMarker.m_dd.MarkVertexDataDirty();
								}
							}
						}
					}
				}
				bool flag6 = this.m_view3D != null;
				if (flag6)
				{
					// Memory-only volume models are freed and fill textures reloaded for every
					// reason. Mesh model memory is freed only on a full release.
					this.m_view3D.FreeMemoryOnlyVolumeModels();
					this.m_view3D.ReloadFillTextures();
					bool flag7 = freeAll;
					if (flag7)
					{
						this.m_view3D.FreeMemoryOnlyMeshModelsMemory();
					}
				}
				bool flag8 = this.m_viewPie3D != null;
				if (flag8)
				{
					this.m_viewPie3D.RefreshAnnotationBitmapFills();
				}
				bool flag9 = this.m_viewPolar != null;
				if (flag9)
				{
					this.m_viewPolar.FreeAllBitmapFillTextures();
					this.m_viewPolar.FreeAllSeriesDrawData(freeAll);
				}
				bool flag10 = this.m_viewSmith != null;
				if (flag10)
				{
					this.m_viewSmith.FreeAllBitmapFillTextures();
					this.m_viewSmith.FreeAllSeriesDrawData(freeAll);
					this.m_viewSmith.FreeMarkersDrawData(freeAll);
				}
				bool flag11 = this.rbjem != null;
				if (flag11)
				{
					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjem);
				}
				bool flag12 = this.m_ddFillWholeArea != null;
				if (flag12)
				{
					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddFillWholeArea);
				}
			}
			// This part sits outside the m_rd check, so it runs even when no engine exists.
			bool flag13 = this.m_fillBackground != null;
			if (flag13)
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_fillBackground.m_ddFill);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_fillBackground.m_ddStencil);
			}
			bool flag14 = this.rbjdx != null;
			if (flag14)
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjdx);
			}
		}

		/// <summary>
		/// Does nothing once the control is disposed, or while the device-recreate timer runs.
		/// </summary>
		internal void RestoreOriginalEngine()
		{
			bool m_bDisposed = this.m_bDisposed;
			if (!m_bDisposed)
			{
				bool flag = ChartTools.IsTimerEnabled(this.m_deviceRecreateTimer);
				if (!flag)
				{
					// When the saved engine is the current one, it is cleared so the swap below
					// neither runs nor disposes the engine still in use.
					bool flag2 = this.m_OrgEngine == this.m_rd && this.m_rd != null;
					if (flag2)
					{
						this.m_OrgEngine = null;
					}
					bool flag3 = this.m_OrgEngine != null;
					if (flag3)
					{
						// Draw resources are released while the engine being replaced is still
						// m_rd. That engine is disposed only after m_OrgEngine has become current.
						this.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
						IRenderingEngine rd = this.m_rd;
						this.m_rd = this.m_OrgEngine;
						this.m_OrgEngine = null;
						this.rbjid(null);
						rd.Dispose();
					}
					object obj = this.rbizw;
					// The rendering state is changed under the rbizw lock. A state of Drawing
					// falls back to DrawingEnabled, and other states are left as they are.
					lock (obj)
					{
						bool flag4 = this.rbizv == LightningChart.RenderingState.Drawing;
						if (flag4)
						{
							this.rbizv = LightningChart.RenderingState.DrawingEnabled;
						}
					}
					this.UpdateEngineErrorNotice();
					// StartDeviceRecreateTimer is queued on the dispatcher at most once until rbjac leaves rbkev
					// again, and the flag is set right after the queueing.
					bool flag5 = this.rbjac == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
					if (!flag5)
					{
						this.Dispatcher.BeginInvoke(new Action(this.StartDeviceRecreateTimer));
						this.rbjac = LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
					}
				}
			}
		}

		/// <summary>
		/// Returns false only when there is no handler or rbiwd is null. Otherwise it returns true,
		/// whether the call was queued, ran, or reported an error.
		/// </summary>
		internal bool RaiseChartEvent(Delegate handler, params object[] args)
		{
			bool flag = handler == null || this.rbiwd == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// When m_bRaiseEventsAfterDraw is on and the rbixr queue exists, the handler and
				// its arguments are queued under a lock on that queue instead of being called now.
				bool flag2 = this.m_chartOptions != null && this.m_chartOptions.m_bRaiseEventsAfterDraw && this.rbixr != null;
				if (flag2)
				{
					Queue<ElvaRo.RenderingDefinitions.DelegateListEntry> obj = this.rbixr;
					lock (obj)
					{
						this.rbixr.Enqueue(new ElvaRo.RenderingDefinitions.DelegateListEntry(handler, args));
					}
				}
				else
				{
					// Each delegate in the invocation list is invoked on its own through
					// reflection. A handler that throws is reported through OnChartMessage, and
					// the remaining handlers still run.
					Delegate[] invocationList = handler.GetInvocationList();
					int num = 0;
					bool flag3 = invocationList != null;
					if (flag3)
					{
						num = invocationList.Length;
					}
					for (int i = 0; i < num; i++)
					{
						try
						{
							MethodInfo method = invocationList[i].Method;
							object target = invocationList[i].Target;
							// Static methods are invoked with a null target. An instance method
							// with no target, or a missing method, is reported as a recoverable
							// error and skipped.
							bool flag4 = method != null && method.IsStatic;
							if (flag4)
							{
								method.Invoke(null, args);
							}
							else
							{
								bool flag5 = method == null || target == null;
								if (flag5)
								{
									this.OnChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, global::tawgm.rbqwg(45523), global::tawgm.rbqwg(45405), new StackTrace().ToString(), false, null);
								}
								else
								{
									method.Invoke(target, args);
								}
							}
						}
						catch (TargetInvocationException)
						{
							this.OnChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, global::tawgm.rbqwg(45241), global::tawgm.rbqwg(45173), new StackTrace().ToString(), false, null);
						}
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Draws a tiny 1-pixel solid black polyline from (200,200) to (202,200) to (202,202) with
		/// no antialiasing. It does nothing when there is no engine.
		/// </summary>
		private void DrawPrimingLine()
		{
			bool flag = this.m_rd == null;
			if (!flag)
			{
				ElvaRo.RenderingDefinitions.PointFloat[] array = new ElvaRo.RenderingDefinitions.PointFloat[3];
				array[0].X = 200f;
				array[0].Y = 200f;
				array[1].X = 202f;
				array[1].Y = 200f;
				array[2].X = 202f;
				array[2].Y = 202f;
				this.m_rd.DrawPolyLine(array, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
			}
		}

		/// <summary>
		/// The label object is created on first use and kept in rbiyk. The text and centre position
		/// are refreshed on every call, so the label follows size changes.
		/// </summary>
		private void DrawTextOverlay(string text)
		{
			bool flag = this.rbiyk == null;
			if (flag)
			{
				this.rbiyk = new Nags.LicensingNag();
			}
			this.rbiyk._label.m_strText = text;
			this.rbiyk._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyk._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabel(this.rbiyk._label);
		}

		private void DrawCenterOverlay()
		{
			bool flag = this.rbiyh == null;
			if (flag)
			{
				this.rbiyh = new Nags.EvaluationNag(this);
			}
			this.rbiyh._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyh._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			// In design mode the stored bitmap height and width are halved in place on each call.
			// For example, 400 by 200 becomes 200 by 100.
			bool flag2 = this.IsDesignMode();
			if (flag2)
			{
				int num = this.rbiyh._label.m_fill.Bitmap.m_iImageHeight / 2;
				this.rbiyh._label.m_fill.Bitmap.m_iImageHeight = num;
				int num2 = this.rbiyh._label.m_fill.Bitmap.m_iImageWidth / 2;
				this.rbiyh._label.m_fill.Bitmap.m_iImageWidth = num2;
			}
			this.DrawOverlayLabel(this.rbiyh._label);
		}

		private void DrawStatusOverlay(string text, bool option)
		{
			bool flag = this.rbiyt == null;
			if (flag)
			{
				// The label is built only on the first call, so the text and option of later calls
				// are not used.
				this.rbiyt = new Nags.TrialTimeAllmostOverNag(this, text, option);
			}
			// The label sits 10 pixels in from the right and bottom margins, measured to its
			// centre. With rbixd=800, m_iMarginRight=20 and width 200, that gives
			// 800-20-100-10=670 pixels, which is converted to DIPs and scaled by DpiXFactor.
			this.rbiyt._label.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(this.rbixd - this.rbiwd.m_iMarginRight - this.rbiyt._label.m_size.m_dWidth / 2.0 - 10.0, true);
			this.rbiyt._label.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(this.rbixc - this.rbiwd.m_iMarginBottom - this.rbiyt._label.m_size.m_dHeight / 2.0 - 10.0, true);
			this.DrawOverlayLabel(this.rbiyt._label);
		}

		private void DrawInfoOverlay()
		{
			bool flag = this.rbiyi == null;
			if (flag)
			{
				this.rbiyi = new Nags.AcademicNag(this);
			}
			this.rbiyi._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyi._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabel(this.rbiyi._label);
		}

		private void DrawCornerOverlay()
		{
			bool flag = this.rbiyj == null;
			if (flag)
			{
				this.rbiyj = new Nags.SubscriptionEndedNag(this);
			}
			// The label centre is placed half its size in from the bottom-right corner. With
			// rbixd=800 and a label width of 300, X is 650.
			this.rbiyj._label.m_pnLocation.m_dX = this.rbixd - this.rbiyj._label.m_size.m_dWidth / 2.0;
			this.rbiyj._label.m_pnLocation.m_dY = this.rbixc - this.rbiyj._label.m_size.m_dHeight / 2.0;
			this.DrawOverlayLabel(this.rbiyj._label);
		}

		/// <summary>
		/// Rebuilds rbizm from the render device description, engine name and feature level, with
		/// fixed separators between them. Extra text is appended when D2D v11 is not supported.
		/// </summary>
		private void UpdateDeviceInfoText()
		{
			RenderDeviceInfo renderDeviceInfo = GetRenderDeviceInfo();
			this.rbizm = renderDeviceInfo.Description + global::tawgm.rbqwg(36550) + renderDeviceInfo.EngineName + global::tawgm.rbqwg(36558) + renderDeviceInfo.RenderDeviceFeatureLevel.ToString();
			bool flag = !renderDeviceInfo.D2Dv11Supported;
			if (flag)
			{
				this.rbizm += global::tawgm.rbqwg(36607);
			}
		}

		/// <summary>
		/// Chooses the hint text in rbizj from the active view rbiwd. When m_chartOptions is null,
		/// rbizj keeps its previous value. Otherwise it is reset to empty and filled only when
		/// hints are shown Always, or DesignTime while in design mode.
		/// </summary>
		internal void UpdateHintText()
		{
			bool flag = this.m_chartOptions != null;
			if (flag)
			{
				this.rbizj = "";
				bool flag2 = this.m_chartOptions.m_ShowHints == HintsVisible.Always || (this.m_chartOptions.m_ShowHints == HintsVisible.DesignTime && this.IsDesignMode());
				if (flag2)
				{
					bool flag3 = this.rbiwd is ViewPolar;
					if (flag3)
					{
						bool flag4 = this.m_viewPolar == null;
						if (flag4)
						{
							this.rbizj = global::tawgm.rbqwg(36534);
						}
						else
						{
							ViewPolar viewPolar = (ViewPolar)this.rbiwd;
							// A null axis list counts as zero axes.
							bool flag5 = ((viewPolar.m_listAxesPolar != null) ? viewPolar.m_listAxesPolar.Count : 0) == 0;
							if (flag5)
							{
								this.rbizj = global::tawgm.rbqwg(36517);
							}
						}
					}
					else
					{
						bool flag6 = this.rbiwd is ViewXY;
						if (flag6)
						{
							bool flag7 = this.m_viewXY == null;
							if (flag7)
							{
								this.rbizj = global::tawgm.rbqwg(36468);
							}
							else
							{
								ViewXY viewXY = (ViewXY)this.rbiwd;
								bool flag8 = ((viewXY.m_listXAxes != null) ? viewXY.m_listXAxes.Count : 0) == 0;
								bool flag9 = ((viewXY.m_listYAxes != null) ? viewXY.m_listYAxes.Count : 0) == 0;
								bool flag10 = flag8 || flag9;
								if (flag10)
								{
									// Both XY axis lists empty gives one message. When only one is
									// empty, the same inserted word, picked by which list is
									// empty, appears twice in the template.
									bool flag11 = flag8 && flag9;
									if (flag11)
									{
										this.rbizj = global::tawgm.rbqwg(36472);
									}
									else
									{
										string arg2;
										if (!flag8)
										{
											arg2 = global::tawgm.rbqwg(36413);
										}
										else
										{
											arg2 = global::tawgm.rbqwg(36415);
										}
										this.rbizj = global::tawgm.rbqwg(36116) + arg2 + global::tawgm.rbqwg(36124) + arg2 + global::tawgm.rbqwg(36102);
									}
								}
							}
						}
					}
					bool flag12 = this.IsDesignMode();
					if (flag12)
					{
						// In design mode this suffix is appended even when no view hint was
						// chosen, so rbizj is then never empty.
						this.rbizj += global::tawgm.rbqwg(36135);
					}
				}
			}
		}

		/// <summary>
		/// Draws nothing when rbjbz is null or its Status is 0, when the engine is not a
		/// RenderingEngineBase, or when UpdateHintText leaves rbizj empty. The hint font is created
		/// once and kept in rbizk.
		/// </summary>
		private void DrawHintText()
		{
			bool flag = this.rbjbz == null || this.rbjbz.Status == 0;
			if (!flag)
			{
				bool flag2 = this.m_rd == null || !(this.m_rd is RenderingEngineBase);
				if (!flag2)
				{
					this.UpdateHintText();
					bool flag3 = string.IsNullOrEmpty(this.rbizj);
					if (!flag3)
					{
						bool flag4 = this.rbizk == null;
						if (flag4)
						{
							this.rbizk = DefaultFonts.Create(FontUsage.ChartHint);
						}
						ElvaRo.RenderingDefinitions.PointFloat point;
						bool flag5 = this.rbiyh == null;
						if (flag5)
						{
							// Without the rbiyh label the hint is anchored at the chart centre.
							// Otherwise it is anchored half that label's height below its
							// location.
							point = new ElvaRo.RenderingDefinitions.PointFloat(this.rbixd / 2f, this.rbixc / 2f);
						}
						else
						{
							point = new ElvaRo.RenderingDefinitions.PointFloat((float)this.rbiyh._label.m_pnLocation.m_dX, (float)(this.rbiyh._label.m_pnLocation.m_dY + this.rbiyh._label.Size.Height / 2.0));
						}
						this.m_rd.DrawString(this.rbizj, point, this.rbizk, this.rbizl, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Far);
					}
				}
			}
		}

		/// <summary>
		/// Draws only when an engine exists and m_bShowDebugData is set, and it reads
		/// m_chartOptions without a null check. The font is created once into rbizi. The text is
		/// drawn at (2,0) in light green with alpha 220.
		/// </summary>
		private void DrawDebugInfo()
		{
			bool flag = this.m_rd == null || !this.m_chartOptions.m_bShowDebugData;
			if (!flag)
			{
				bool flag2 = this.rbizi == null;
				if (flag2)
				{
					this.rbizi = DefaultFonts.Create(FontUsage.RenderingDebugInfo);
				}
				string arg = global::tawgm.rbqwg(36011);
				string text = "";
				bool rbjcu = this.rbjcu;
				// When rbjcu is set, a fixed multi-line block takes the place of the runtime
				// figures. The AppendFormat lines use arg as the format, with two values each.
				if (rbjcu)
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.AppendLine(global::tawgm.rbqwg(35776));
					stringBuilder.AppendLine(global::tawgm.rbqwg(35712));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(35676));
					stringBuilder.AppendLine(global::tawgm.rbqwg(35602));
					stringBuilder.AppendLine(global::tawgm.rbqwg(35576));
					stringBuilder.AppendLine(global::tawgm.rbqwg(35519));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(35429));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(35368));
					stringBuilder.AppendLine("");
					stringBuilder.AppendFormat(arg, global::tawgm.rbqwg(35232), global::tawgm.rbqwg(35140));
					stringBuilder.AppendFormat(arg, global::tawgm.rbqwg(35177), global::tawgm.rbqwg(35092));
					stringBuilder.AppendFormat(arg, global::tawgm.rbqwg(35087), global::tawgm.rbqwg(35107));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(35057));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(35004));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(34910));
					stringBuilder.AppendLine(global::tawgm.rbqwg(34920));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(34770));
					stringBuilder.AppendLine(global::tawgm.rbqwg(34693));
					stringBuilder.AppendLine("");
					stringBuilder.AppendLine(global::tawgm.rbqwg(34679));
					stringBuilder.AppendLine(global::tawgm.rbqwg(34572));
					text = stringBuilder.ToString();
				}
				else
				{
					string text2 = "";
					string text3 = this.m_renderOptions.m_fontsQuality.ToString();
					text2 = global::tawgm.rbqwg(34521) + text3;
					string text4 = "";
					string text5 = "";
					string text6 = "";
					string text7 = "";
					string text8 = "";
					string text9 = "";
					bool flag3 = this.m_rd != null;
					if (flag3)
					{
						text4 = global::tawgm.rbqwg(34507);
						text9 = global::tawgm.rbqwg(34549) + this.m_rd.FrameCount.ToString();
					}
					string text10 = "";
					string text11 = "";
					bool flag5 = this.m_rd != null;
					if (flag5)
					{
						double fps = this.m_rd.FPS;
						// A negative FPS value leaves the FPS part out.
						bool flag6 = 0.0 <= fps;
						if (flag6)
						{
							text11 = global::tawgm.rbqwg(34558) + fps.ToString(global::tawgm.rbqwg(34462));
						}
					}
					string arg2 = "";
					string text12 = "";
					string text13 = "";
					text13 += global::tawgm.rbqwg(34507);
					// The version shown is the one of the executing assembly.
					System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
					text13 = text13 + global::tawgm.rbqwg(34486) + version.ToString();
					// A marker is appended only when the chart's version string is longer than one
					// character.
					bool flag7 = this.Version.Length > 1;
					if (flag7)
					{
						text13 += global::tawgm.rbqwg(34491);
					}
					text13 += global::tawgm.rbqwg(34507);
					string arg3 = "";
					// The debug text joins, in order, the device text from UpdateDeviceInfoText,
					// the font quality, frame count, FPS, version section and the view's
					// m_DebugString.
					text = string.Concat(new string[]
					{
						this.rbizm,
						text2,
						text9,
						text11,
						arg3,
						text12,
						text13,
						text4,
						text6,
						text7,
						text8,
						text4,
						text5,
						text10,
						global::tawgm.rbqwg(34507),
						arg2,
						text4,
						this.rbiwd.m_DebugString
					});
				}
				ElvaRo.RenderingDefinitions.PointFloat point = new ElvaRo.RenderingDefinitions.PointFloat(2f, 0f);
				ElvaRo.RenderingDefinitions.ColorRD fontColourRD = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(220, ElvaRo.RenderingDefinitions.ColorRD.LightGreen);
				this.m_rd.DrawString(text, point, this.rbizi, fontColourRD, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far);
			}
		}

		private void RenderCenterOverlay()
		{
			bool flag = this.rbiyh == null;
			if (flag)
			{
				this.rbiyh = new Nags.EvaluationNag(this);
			}
			this.rbiyh._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyh._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabelGDI(this.rbiyh._label);
		}

		private void RenderTextOverlay(string text)
		{
			bool flag = this.rbiyk == null;
			if (flag)
			{
				this.rbiyk = new Nags.LicensingNag();
			}
			this.rbiyk._label.m_strText = text;
			this.rbiyk._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyk._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabelGDI(this.rbiyk._label);
		}

		private void RenderInfoOverlay()
		{
			bool flag = this.rbiyi == null;
			if (flag)
			{
				this.rbiyi = new Nags.AcademicNag(this);
			}
			this.rbiyi._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyi._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabelGDI(this.rbiyi._label);
		}

		private void RenderStatusOverlay(string text, bool option)
		{
			bool flag = this.rbiyt == null;
			if (flag)
			{
				this.rbiyt = new Nags.TrialTimeAllmostOverNag(this, text, option);
			}
			this.rbiyt._label.m_pnLocation.m_dX = this.rbixd / 2.0;
			this.rbiyt._label.m_pnLocation.m_dY = this.rbixc / 2.0;
			this.DrawOverlayLabelGDI(this.rbiyt._label);
		}

		private void RenderCornerOverlay()
		{
			bool flag = this.rbiyj == null;
			if (flag)
			{
				this.rbiyj = new Nags.SubscriptionEndedNag(this);
			}
			this.rbiyj._label.m_pnLocation.m_dX = this.rbixd - this.rbiyj._label.m_size.m_dWidth / 2.0;
			this.rbiyj._label.m_pnLocation.m_dY = this.rbixc - this.rbiyj._label.m_size.m_dHeight / 2.0;
			this.DrawOverlayLabelGDI(this.rbiyj._label);
		}

		/// <summary>
		/// The chart area starts at the origin and is rbixd wide and rbixc high.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.RectangleRD ChartRectangle
		{
			get
			{
				return new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)this.rbixd, (float)this.rbixc);
			}
		}

		private void DrawBackground()
		{
			bool flag = this.m_fillBackground != null;
			if (flag)
			{
				// The fill starts one pixel above and left of the origin and spans rbixd+1 by
				// rbixc+1. With rbixd=800 it covers -1 to 800.
				ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(-1f, -1f, (float)(this.rbixd + 1), (float)(this.rbixc + 1));
				this.FillShape(rectangle, this.m_fillBackground, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			}
		}

		/// <summary>
		/// Draws one annotation from draw data it has already prepared. flag means a border will be
		/// drawn: the data exists, the border is visible and the style is not Arrow. flag2 means a
		/// filled style with a fill stencil. Text items are collected into groupedLabels when layer
		/// grouping is on.
		/// </summary>
		private void DrawAnnotation(AnnotationBase annotation, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> groupedLabels)
		{
			global::ElvaRo.RenderingEngine.DrawData annotationImage = annotation.m_ddArrowBeginTip0;
			global::ElvaRo.RenderingEngine.DrawData tailImage = annotation.m_ddArrowEndTip0;
			global::ElvaRo.RenderingEngine.DrawData texture = annotation.m_ddBorder0;
			global::ElvaRo.RenderingEngine.DrawData outerLinesImage = annotation.m_ddBorderFill0;
			global::ElvaRo.RenderingEngine.DrawData rect = annotation.m_ddFillStencil0;
			global::ElvaRo.RenderingEngine.DrawData handleStart = annotation.m_ddSelectedStateTargetNib0;
			global::ElvaRo.RenderingEngine.DrawData handleEnd = annotation.m_ddSelectedStateRotationNib0;
			global::ElvaRo.RenderingEngine.DrawData handleRotation = annotation.m_ddSelectedStateAnchorNib0;
			global::ElvaRo.RenderingEngine.DrawData[] array = annotation.m_aSelectedStateResizeNibsDD0;
			ElvaRo.RenderingDefinitions.PointFloat point = annotation.m_pnRenderLocationCoord0;
			ElvaRo.RenderingDefinitions.SizeFloat size = annotation.m_renderFillSize0;
			ElvaRo.RenderingDefinitions.PointFloat point2 = annotation.m_pnTextLocation0;
			ElvaRo.RenderingDefinitions.PointFloat point3 = annotation.m_pnTextAnchor0;
			bool flag = texture != null && annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
			bool flag2 = rect != null && annotation.IsFilledStyle();
			global::ElvaRo.RenderingEngine.DrawData texture2 = annotation.m_ddShadowFillStencil0;
			bool m_bVisible = annotation.m_shadow.m_bVisible;
			if (m_bVisible)
			{
				// The shadow uses the shadow stencil shape, filled as the fill rectangle moved by
				// the shadow offset and rotated by m_dAngle around the fill anchor. Antialiasing
				// is switched on here only when no border will follow.
				bool flag3 = texture2 != null && annotation.m_style != AnnotationStyle.Arrow;
				if (flag3)
				{
					bool flag4 = !flag;
					if (flag4)
					{
						this.m_rd.EnableAntiAlias(true);
					}
					this.m_rd.ClearStencil(this.rbjad, 0);
					this.m_rd.DrawDataAsStencil(texture2);
					ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - size.Width / 2f + annotation.m_shadow.m_offset.m_iX, point.Y - size.Height / 2f + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
					Fill fill = new Fill(null);
					fill.m_color = annotation.m_shadow.m_color;
					fill.m_enumGradientFillType = GradientFill.Solid;
					// The final true argument is used for every stencilled FillShape in this file.
					this.FillShape(rectangleRD, annotation.m_pnRenderFillAnchor.ToChartType(), fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
					this.m_rd.DisableStencil();
					this.m_rd.EnableAntiAlias(false);
					fill.Dispose();
				}
			}
			global::ElvaRo.RenderingEngine.DrawData texture3 = annotation.m_ddArrowLineDrawData0;
			bool flag5 = texture3 != null && annotation.IsArrowStyled();
			if (flag5)
			{
				bool m_enumAntiAliasing = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
				if (m_enumAntiAliasing)
				{
					this.m_rd.EnableAntiAlias(true);
				}
				bool flag6 = flag2;
				if (flag6)
				{
					// For filled styles the stencil is rbjem with the fill shape cleared out of
					// it, so the arrow line and tips are masked where the fill lies.
					this.m_rd.ClearStencil(this.rbjad, 0);
					this.m_rd.DrawDataAsStencil(this.rbjem);
					this.m_rd.ClearDataFromStencil(rect);
				}
				this.m_rd.DrawWithDrawData(texture3);
				bool flag7 = annotationImage != null;
				if (flag7)
				{
					this.m_rd.DrawWithDrawData(annotationImage);
				}
				bool flag8 = tailImage != null;
				if (flag8)
				{
					this.m_rd.DrawWithDrawData(tailImage);
				}
				bool flag9 = flag2;
				if (flag9)
				{
					this.m_rd.DisableStencil();
				}
				bool flag10 = m_enumAntiAliasing;
				if (flag10)
				{
					this.m_rd.EnableAntiAlias(false);
				}
			}
			bool flag11 = flag2;
			if (flag11)
			{
				// Antialiasing for the fill is switched on when the border is hidden, the border's
				// antialiasing is not Normal, or bitmap smoothing is on. It is switched off again
				// before the fill when no border is drawn or smoothing is None.
				bool flag12 = !annotation.m_bBorderVisible || annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal || annotation.m_fill.m_bitmapSmoothingFilter != BitmapSmoothing.None;
				if (flag12)
				{
					this.m_rd.EnableAntiAlias(true);
				}
				this.m_rd.ClearStencil(this.rbjad, 0);
				this.m_rd.DrawDataAsStencil(rect);
				bool flag13 = outerLinesImage != null;
				if (flag13)
				{
					// Only rounded styles add the outer lines shape to the fill stencil.
					bool flag14 = annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow;
					if (flag14)
					{
						this.m_rd.DrawDataAsStencil(outerLinesImage);
					}
				}
				bool flag15 = !flag || annotation.m_fill.m_bitmapSmoothingFilter == BitmapSmoothing.None;
				if (flag15)
				{
					this.m_rd.EnableAntiAlias(false);
				}
				ElvaRo.RenderingDefinitions.RectangleRD rectangleRD2 = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - size.Width / 2f, point.Y - size.Height / 2f, size.Width, size.Height);
				this.FillShape(rectangleRD2, annotation.m_pnRenderFillAnchor.ToChartType(), annotation.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				// && binds tighter than ||. The highlight applies when the annotation is selected
				// with a non-zero interaction state, or when it is highlighted by code.
				bool flag16 = annotation.m_interactionState != 0 && annotation.m_bSelected || annotation.m_bIsHighlightedByCode;
				if (flag16)
				{
					bool flag17 = annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple;
					if (flag17)
					{
						ElvaRo.RenderingDefinitions.ColorRD color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
						bool flag18 = annotation.m_mouseHighlight == Highlight.Blink;
						if (flag18)
						{
							// Blink uses the rbiwi colour and counts each use in rbixa. Simple
							// uses the default highlight gradient colour. Either colour is laid
							// over the fill at alpha 100.
							color = this.rbiwi;
							this.rbixa++;
						}
						else
						{
							bool flag19 = annotation.m_mouseHighlight == Highlight.Simple;
							if (flag19)
							{
								color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
							}
						}
						Fill fill2 = new Fill(null);
						fill2.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, color);
						fill2.m_enumStyle = RectFillStyle.ColorOnly;
						fill2.m_enumGradientFillType = GradientFill.Solid;
						this.FillShape(rectangleRD2, annotation.m_pnRenderFillAnchor.ToChartType(), fill2, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
						fill2.Dispose();
						fill2 = null;
					}
				}
				this.m_rd.DisableStencil();
			}
			bool flag20 = flag;
			if (flag20)
			{
				bool m_enumAntiAliasing2 = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
				if (m_enumAntiAliasing2)
				{
					this.m_rd.EnableAntiAlias(true);
				}
				// The border is drawn without a clip shape.
				this.DrawAnnotationBorder(0, annotation, texture, null);
				texture = null;
				if (m_enumAntiAliasing2)
				{
					this.m_rd.EnableAntiAlias(false);
				}
			}
			bool m_bVisible2 = annotation.m_textStyle.m_bVisible;
			if (m_bVisible2)
			{
				// Batch texts are cleared before each render, so m_listBatchTexts holds only this
				// frame's items before they are copied to groupedLabels.
				annotation.m_listBatchTexts.Clear();
				this.RenderAnnotationText(annotation, point2, point3);
				bool m_bLayerGrouping = annotation.m_bLayerGrouping;
				if (m_bLayerGrouping)
				{
					groupedLabels.AddRange(annotation.m_listBatchTexts);
				}
			}
			// Handles are drawn when the annotation is selected, or when its mouse-over state is
			// anything other than Annotation, always with antialiasing and a highlight amount of
			// 50.
			bool flag21 = annotation.m_bSelected || annotation.m_eMouseOverState != AnnotationBase.MouseOverState.Annotation;
			if (flag21)
			{
				this.m_rd.EnableAntiAlias(true);
				bool flag22 = handleStart != null;
				if (flag22)
				{
					this.RenderAnnotationTargetNib(annotation, ref handleStart, 50.0);
				}
				this.DrawAnnotationEndHandles(annotation, ref handleEnd, array, 50.0);
				bool flag23 = handleRotation != null;
				if (flag23)
				{
					this.RenderAnnotationAnchorNib(annotation, ref handleRotation, 50.0);
				}
				this.m_rd.EnableAntiAlias(false);
			}
		}

		/// <summary>
		/// An opaque border colour (alpha 255) draws the border shape directly, masked by the clip
		/// shape when one is given. Any other alpha turns the border shape, minus the clip, into a
		/// stencil. That area is painted with m_fillBorder after its colour is set to the border
		/// colour, over m_rectBorder0 for rectIndex 0 and m_rectBorder1 otherwise.
		/// </summary>
		private void DrawAnnotationBorder(int rectIndex, AnnotationBase annotation, global::ElvaRo.RenderingEngine.DrawData image, global::ElvaRo.RenderingEngine.DrawData clip = null)
		{
			bool flag = annotation.m_lineStyleBorder.m_color.A == 255;
			if (flag)
			{
				bool flag2 = clip != null;
				if (flag2)
				{
					this.m_rd.ClearStencil(this.rbjad, 0);
					this.m_rd.DrawDataAsStencil(image);
					this.m_rd.ClearDataFromStencil(clip);
				}
				this.m_rd.DrawWithDrawData(image);
				bool flag3 = clip != null;
				if (flag3)
				{
					this.m_rd.DisableStencil();
				}
			}
			else
			{
				this.m_rd.ClearStencil(this.rbjad, 0);
				this.m_rd.DrawDataAsStencil(image);
				bool flag4 = clip != null;
				if (flag4)
				{
					this.m_rd.ClearDataFromStencil(clip);
				}
				ElvaRo.RenderingDefinitions.RectangleRD rectangle;
				if (rectIndex == 0)
				{
					rectangle = annotation.m_rectBorder0;
				}
				else
				{
					rectangle = annotation.m_rectBorder1;
				}
				annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;
				this.FillShape(rectangle, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0.0, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				this.m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// The end handle is highlighted while rotating or while the mouse is over the rotate nib.
		/// Highlighted copies are temporary and disposed after drawing. When no highlight is used,
		/// the original is drawn and the caller's reference is set to null through ref.
		/// </summary>
		private void DrawAnnotationEndHandles(AnnotationBase annotation, ref global::ElvaRo.RenderingEngine.DrawData endHandle, global::ElvaRo.RenderingEngine.DrawData[] handles, double highlightAmount)
		{
			bool flag = endHandle != null;
			if (flag)
			{
				global::ElvaRo.RenderingEngine.DrawData highlighted = null;
				bool flag2 = annotation.m_eSelectedState == AnnotationBase.SelectedState.Rotating || annotation.m_eMouseOverState == AnnotationBase.MouseOverState.RotateNib;
				if (flag2)
				{
					bool flag3 = annotation.m_mouseHighlight == Highlight.Simple;
					if (flag3)
					{
						highlighted = this.m_rd.MakeHighlightedTriangleDrawData(endHandle, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightAmount);
					}
					else
					{
						bool flag4 = annotation.m_mouseHighlight == Highlight.Blink;
						if (flag4)
						{
							highlighted = this.m_rd.MakeHighlightedTriangleDrawData(endHandle, this.rbiwi, highlightAmount);
							this.rbixa++;
						}
					}
				}
				bool flag5 = highlighted != null;
				if (flag5)
				{
					this.m_rd.DrawWithDrawData(highlighted);
					global::ElvaRo.RenderingEngine.DrawData.Dispose(highlighted);
				}
				else
				{
					this.m_rd.DrawWithDrawData(endHandle);
					endHandle = null;
				}
			}
			bool flag6 = handles != null;
			if (flag6)
			{
				int num = 0;
				foreach (global::ElvaRo.RenderingEngine.DrawData handleImage in handles)
				{
					global::ElvaRo.RenderingEngine.DrawData highlighted2 = null;
					// While resizing, every resize nib is highlighted. Otherwise only the nib
					// whose index matches m_iMouseOverResizeNibIndex is, and only when the mouse
					// is over a resize nib. num tracks that index.
					bool flag7 = annotation.m_eSelectedState == AnnotationBase.SelectedState.Resizing || (annotation.m_iMouseOverResizeNibIndex == num && annotation.m_eMouseOverState == AnnotationBase.MouseOverState.ResizeNib);
					if (flag7)
					{
						bool flag8 = annotation.m_mouseHighlight == Highlight.Simple;
						if (flag8)
						{
							highlighted2 = this.m_rd.MakeHighlightedTriangleDrawData(handleImage, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightAmount);
						}
						else
						{
							bool flag9 = annotation.m_mouseHighlight == Highlight.Blink;
							if (flag9)
							{
								// Each Blink-highlighted nib increments rbixa, so one frame can
								// add several counts.
								highlighted2 = this.m_rd.MakeHighlightedTriangleDrawData(handleImage, this.rbiwi, highlightAmount);
								this.rbixa++;
							}
						}
					}
					bool flag10 = highlighted2 != null;
					if (flag10)
					{
						this.m_rd.DrawWithDrawData(highlighted2);
						highlighted2.Dispose();
					}
					else
					{
						this.m_rd.DrawWithDrawData(handleImage);
					}
					num++;
				}
			}
		}
	}
}
