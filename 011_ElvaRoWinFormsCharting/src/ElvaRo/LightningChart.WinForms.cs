/*
 * Holds the chart control's helpers for rendering-engine changes, event dispatch and per-frame
 * overlay drawing. OnRenderEngineReinitialized frees or resets the draw data held by each view and
 * by the control when the engine mode changes. RestoreOriginalRenderingEngine swaps a temporary
 * engine back to m_OrgEngine and posts at most one update. InvokeChartEvent either queues handlers
 * to run after drawing or calls each one by reflection, reporting failures instead of throwing.
 * The drawing helpers create their draw data on first use, cache it in fields and place it
 * relative to oapci and oapch. Annotations are drawn in a fixed order: shadow, line and arrows,
 * fill and highlight, border, text, then the mouse-over handles.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using ElvaRo;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Common;
using ElvaRo.WinForms.Charting.Features;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.SelectorClasses;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axis3D;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Legends;
using ElvaRo.WinForms.Charting.Tools;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Licensing;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using ElvaRo.WinForms.Charting.Common.PublicAPI;
using System.Reflection;

namespace ElvaRo
{
	namespace WinForms
	{
		namespace Charting
		{
			// The next #pragma instruction supresses warnings of the kind CS1591 "missing XML comment" that is generated when XML documentation is absent and code has public class/methods. This is because we 
			// have our own additional documentation in the online presentation available for the lcdotnet package, so we cant take additional efforts to write documentation inside code and generate the related xml file.

			#pragma warning disable 1591
			public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
			{
				#region Helper methods

				/// <summary>
				/// Release all bitmap draw data that may be associated with textures. The textures may be cached, so no need to create any new textures.
				/// So release textures, but we dont have to release any bitmaps.
				/// </summary>
				internal void OnRenderEngineReinitialized(RenderingMode newMode)
				{
					// View-level cleanup runs only while an engine exists in m_rd. The background
					// fill and oapin further down are freed even when m_rd is null.
					if(m_rd != null)
					{
						// oapde is passed by ref so the helper can release or replace the
						// control's own field.
						Utils.ClearBitmapSourcesUsedByD3DDrawData(this, ref oapde);

						// OpenGLES and DirectX9 are the only modes in which draw data is freed
						// outright. In every other mode existing draw data is kept and only reset.
						// The same flag is passed to each view so that all views follow one
						// policy.
						bool helpersStopTouchingManagedResources = (newMode == RenderingMode.OpenGLES || newMode == RenderingMode.DirectX9);
						
						if (m_viewXY != null)
						{
							m_viewXY.ReleaseTemporaryBrushScaleCache();
							m_viewXY.ReleaseBitmapSourcesInVertices(helpersStopTouchingManagedResources);
							m_viewXY.OnRenderEngineReinitialized(newMode);

							if (m_viewXY.m_listChartEventMarkers != null)
							{
								// In the two freeing modes each marker's draw data is released
								// through FreeDrawData by ref. In the other modes non-null draw
								// data has only its contents reset.
								foreach (ChartEventMarker eventMarker in m_viewXY.m_listChartEventMarkers)
								{
									if (helpersStopTouchingManagedResources)
									{
										DrawDataD3D.FreeDrawData(ref eventMarker.m_drawData);
									}
									else
									{
										if (eventMarker.m_drawData != null)
											eventMarker.m_drawData.ResetDrawDataContents();
									}
								}
							}
						}
						if (m_view3D != null)
						{
							// Series draw data and bitmap sources of the 3D view are released in
							// every mode. The triangle-list draw data is cleared only for the
							// freeing modes.
							m_view3D.ReleaseSeriesDrawData();
							m_view3D.ReleaseBitmapSourcesInVertices();
							// Force clearing of TriangleList draw data if changing 3D mode.
							if (helpersStopTouchingManagedResources)
							{
								m_view3D.ClearTriangleListDrawData();
							}
						}
						if (m_viewPie3D != null)
						{
							m_viewPie3D.ReleaseTemporaryBrushScaleCache();
						}
						if (m_viewPolar != null)
						{
							m_viewPolar.ReleaseTemporaryBrushScaleCache();
							// Polar and Smith views get the same flag as ViewXY. Smith also frees
							// its marker draw data under that flag.
							m_viewPolar.ReleaseBitmapSourcesInVertices(helpersStopTouchingManagedResources);
						}
						if (m_viewSmith != null)
						{
							m_viewSmith.ReleaseTemporaryBrushScaleCache();
							m_viewSmith.ReleaseBitmapSourcesInVertices(helpersStopTouchingManagedResources);
							m_viewSmith.FreeMarkersDrawData(helpersStopTouchingManagedResources);
						}
						if (oapjc != null)
						{
							// oapjc is the same draw data that DrawTextArea binds as a brush
							// source when it draws annotation lines over a rectangle. Freeing it
							// here means it is not reused under the new engine mode.
							DrawDataD3D.FreeDrawData(ref oapjc);
						}
						if (oapjd != null)
						{
							DrawDataD3D.FreeDrawData(ref oapjd);
						}
					}
					if (m_fillBackground != null)
					{
						// Both the plain and the bitmap draw data of the background fill are
						// freed, whatever the mode.
						DrawDataD3D.FreeDrawData(ref m_fillBackground.m_drawData);
						DrawDataD3D.FreeDrawData(ref m_fillBackground.m_drawDataBitmap);
					}
					if (oapin != null)
					{
						DrawDataD3D.FreeDrawData(ref oapin);
					}
				}

				/// <summary>
				/// Switches back to the original rendering engine, if a temporary one is in use, and schedules a pending update.
				/// </summary>
				internal void RestoreOriginalRenderingEngine()
				{
					// A disposed control is never switched back to another engine.
					if (m_bDisposed)
					{
						return;
					}
					// While the timer in oapdf is still running, the call does nothing and leaves
					// everything as it is.
					if (ChartTools.IsTimerActive(oapdf))
					{
						return;
					}
					// If the saved engine is the one already active, no swap is needed. Clearing
					// m_OrgEngine makes the next block skip.
					if (m_OrgEngine == m_rd && m_rd != null)
					{
						m_OrgEngine = null;
					}
					if (m_OrgEngine != null)
					{
						// The order matters. Resources tied to the temporary engine are released
						// first, then m_rd is pointed back to the original and applied. The
						// temporary engine is disposed last, after it is no longer referenced by
						// m_rd.
						DisposeRenderingResources(false);
						ElvaRo.RenderingEngine.IRenderingEngine temporaryEngine = m_rd;
						m_rd = m_OrgEngine;
						m_OrgEngine = null;
						ApplyRenderingEngine(null);
						temporaryEngine.Dispose();
					}
					// oapem is changed under the oapen lock, and only a Changing state is reset to
					// None. Any other selection state is left as it is.
					lock (oapen)
					{
						if (oapem == LightningChart.RenderingCoreSelection.Changing)
						{
							oapem = LightningChart.RenderingCoreSelection.None;
						}
					}
					// Delayed events are raised before the update is scheduled, whether or not a
					// swap happened.
					RaiseDelayedEvents();
					// If an update is already pending, no second BeginInvoke is posted, so at most
					// one UpdateAfterEngineRestore is queued at a time.
					if (oapet == LightningChart.ControlMode.UpdatePending)
					{
						return;
					}
					// BeginInvoke posts UpdateAfterEngineRestore to the control's UI thread
					// without waiting. The pending flag is set right after posting.
					BeginInvoke(new MethodInvoker(UpdateAfterEngineRestore));
					oapet = LightningChart.ControlMode.UpdatePending;
				}

				/// <summary>
				/// Invokes the given event handlers, or queues them to be raised after drawing.
				/// </summary>
				/// <returns>False if there was nothing to invoke or no view is active.</returns>
				internal bool InvokeChartEvent(Delegate eventHandler, object[] args)
				{
					// Nothing is queued or invoked without a handler or an active view in oapbi.
					// This is the only path that returns false.
					if (eventHandler == null || oapbi == null)
					{
						return false;
					}
					// With raise-after-draw enabled and a queue in oapcu, the call only enqueues a
					// descriptor under the queue's lock and invokes nothing here.
					if (m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw && oapcu != null)
					{
						lock (oapcu)
						{
							oapcu.Enqueue(new DelayedEventDescriptor(eventHandler, args));
						}
					}
					else
					{
						// Each delegate in the multicast list is invoked on its own, so a failure
						// in one handler does not stop the handlers after it.
						Delegate[] handlers = eventHandler.GetInvocationList();
						int handlerCount = 0;
						if (handlers != null)
						{
							handlerCount = handlers.Length;
						}
						for (int i = 0; i < handlerCount; i++)
						{
							try
							{
								MethodInfo method = handlers[i].Method;
								object target = handlers[i].Target;
								// A static method is invoked with a null target. An instance
								// method whose method or target is missing is reported as a
								// recoverable error and skipped.
								if (method != null && method.IsStatic)
								{
									method.Invoke(null, args);
								}
								else if (method == null || target == null)
								{
									ReportMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Event handler could not be invoked.", "Event handler method or target is missing.", new StackTrace().ToString(), false, null);
								}
								else
								{
									method.Invoke(target, args);
								}
							}
							catch (TargetInvocationException)
							{
								ReportMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Event handler raised an exception.", "An exception occurred inside an event handler.", new StackTrace().ToString(), false, null);
							}
						}
					}
					// Returns true once handlers were queued or attempted, even if some of them
					// were reported as failed.
					return true;
				}

				#endregion

				#region Drawing helper functions

				private void DrawDot()
				{
					if(m_rd == null) return;
					// Draws a black, non-antialiased line strip through the three fixed points
					// (200,200), (202,200) and (202,202), an L shape two units on each side.
					PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[3];
					points[0].X = 200;
					points[0].Y = 200;
					points[1].X = 202;
					points[1].Y = 200;
					points[2].X = 202;
					points[2].Y = 202;
					m_rd.CustomDraw(points, 1, DrawingStyle.Linestrip, 1, LineStyle.Solid, ElvaRo.RenderingDefinitions.ColorRD.Black.ToULongRD(), AntialiasingQuality.None);
				}

				private void DrawWarningText(string text)
				{
					// The LicenseWarningText object is created once and reused. Only its text and
					// location change per call.
					if(oapdm == null) oapdm = new LicenseWarningText();
					oapdm.m_text.m_strText = text;

					// The text is centred at half of oapci and oapch, for example (400, 300) for
					// values 800 and 600.
					oapdm.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdm.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItem(oapdm.m_text);
				}

				private void DrawAboutButtonMenu()
				{
					if(oapdj == null)
					{
						// oapdj is cached across calls and shared with DrawLicenseWarningText()
						// and CheckLicense, which reads its location.
						oapdj = new AboutApplicationButtonDrawData(this);
					}
					oapdj.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdj.m_text.m_pnLocation.m_dY = oapch / 2d;

					if(IsDesignTime())
					{
						// At design time the fill bitmap's stored width and height are halved with
						// integer division, for example 101 becomes 50.
						oapdj.m_text.m_fill.Bitmap.m_iWidth = oapdj.m_text.m_fill.Bitmap.m_iWidth / 2;
						oapdj.m_text.m_fill.Bitmap.m_iHeight = oapdj.m_text.m_fill.Bitmap.m_iHeight / 2;
					}
					DrawItem(oapdj.m_text);
				}

				private void DrawAboutHideButton(string a_strAltText, bool a_bUseWebParams)
				{
					if(oapdv == null)
					{
						// Once created, oapdv keeps the alt text and web flag from that first
						// call. Later arguments are ignored, and the object is shared with
						// DrawAboutLinkButton.
						oapdv = new HideAboutButtonDrawData(this, a_strAltText, a_bUseWebParams);
					}
					// The centre is placed so that the item's right and bottom edges sit 10 px
					// inside the view margins. For example, oapci 800, right margin 20 and text
					// width 60 give 800-20-30-10 = 740 px, which is converted to DIPs and then
					// scaled by the DPI factor.
					oapdv.m_text.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(oapci  - oapbi.m_iMarginRight  - oapdv.m_text.m_size.m_dWidth / 2 - 10, true);
					oapdv.m_text.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(oapch - oapbi.m_iMarginBottom - oapdv.m_text.m_size.m_dHeight  / 2 - 10, true);

					DrawItem(oapdv.m_text);
				}

				private void DrawAboutInfoButton()
				{
					if(oapdk == null)
					{
						oapdk = new AboutButtonInfoDrawData(this);
					}
					oapdk.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdk.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItem(oapdk.m_text);
				}

				private void DrawCloseButton()
				{
					if(oapdl == null)
					{
						oapdl = new AboutCloseBtnInfoDrawData(this);
					}
					// Subtracting half the size puts the item's right and bottom edges on oapci
					// and oapch. For example, oapci 800 and width 40 give a centre X of 780.
					oapdl.m_text.m_pnLocation.m_dX = oapci - oapdl.m_text.m_size.m_dWidth / 2d;
					oapdl.m_text.m_pnLocation.m_dY = oapch - oapdl.m_text.m_size.m_dHeight / 2d;
					DrawItem(oapdl.m_text);
				}

				private void UpdateRenderDeviceInfoText()
				{
					RenderDeviceInfo api_rd_device = GetRenderDeviceInfo();
					// oaped is built here and later used as the first part of the debug overlay
					// text in DrawInfoText.
					oaped = api_rd_device.Description + ", using '" + api_rd_device.EngineName + "', " + api_rd_device.RenderDeviceFeatureLevel.ToString();
					// The suffix is appended only when the device reports no Direct2D 1.1 support.
					if (!api_rd_device.D2Dv11Supported)
						oaped += ", does not support all extended capabilities";
				}

				/// <summary>
				/// Generates the hint text that describes what is missing from the current view.
				/// </summary>
				internal void GenerateDataDescriptionText()
				{
					if (m_chartOptions != null)
					{
						// The text is reset first, so no stale hint remains when hints are off or
						// the active view needs no hint.
						oapea = "";

						// Hints are produced when ShowHints is Always, or when it is DesignTime
						// and the control is in design mode. Only polar and XY views are checked,
						// and any other view leaves the text empty.
						if (m_chartOptions.m_ShowHints == HintsVisible.Always || (m_chartOptions.m_ShowHints == HintsVisible.DesignTime && IsDesignTime()))
						{
							if (oapbi is ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar)
							{
								// The active view is polar, but no polar view object is defined in
								// the chart's list of views.
								if (m_viewPolar == null)
								{
									oapea = "Polar view object not defined in the list of views available for chart using Chart.ChartOptions.Views collection.";
									return;
								}
								else
								{
									ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar viewPolar = oapbi as ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar;
									int polarAxesCount = (viewPolar.m_listAxesPolar != null ? viewPolar.m_listAxesPolar.Count : 0);
									if (polarAxesCount == 0)
									{
										oapea = "No polar axes defined.";
										return;
									}
								}
							}
							else if (oapbi is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY)
							{
								if (m_viewXY == null)
								{
									oapea = "XY view object not defined in the list of views available for chart using Chart.ChartOptions.Views collection.";
									return;
								}
								else
								{
									ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY viewXY = oapbi as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
									int xAxesCount = (viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0);
									int yAxesCount = (viewXY.m_listYAxes != null ? viewXY.m_listYAxes.Count : 0);
									bool bNoXAxes = xAxesCount == 0;
									bool bNoYAxes = yAxesCount == 0;

									// If both axis lists are empty one message results. Otherwise
									// the missing type is named, for example no X axes with one Y
									// axis gives "No XAxes defined. At least one XAxis needs to be
									// defined."
									if (bNoXAxes | bNoYAxes)
									{
										if (bNoXAxes & bNoYAxes)
										{
											oapea = "No axes defined.";
											return;
										}
										else
										{
											string strAxisType = bNoXAxes ? "X" : "Y";
											oapea = "No " + strAxisType + "Axes defined. At least one " + strAxisType + "Axis needs to be defined.";
											return;
										}
									}
								}
							}
						}
					}
				}

				private void CheckLicense()
				{
					// Hint text is drawn here only when a license object exists with a status
					// other than Success, and only with an engine derived from
					// RenderingEngineBase.
					if (oapgp == null || oapgp.Status == LicenseStatus.Success) return;
					if (m_rd == null || !(m_rd is ElvaRo.RenderingEngine.RenderingEngineBase))
					{
						return;
					}
					GenerateDataDescriptionText();

					if (!string.IsNullOrEmpty(oapea))
					{
						if (oapeb == null)
						{
							// Text draw data is fetched from the DrawDataManager once and kept in
							// oapeb.
							oapeb = DrawDataManager.GetDrawData(DrawDataType.Text);
						}
						PointFloat pFloat;
						// Without oapdj the hint is centred in the control. Otherwise it starts
						// half the button text's height below the button's centre.
						if (oapdj == null)
							pFloat = new PointFloat(oapci / 2f, oapch / 2f);
						else
							pFloat = new PointFloat((float)oapdj.m_text.m_pnLocation.m_dX, (float)(oapdj.m_text.m_pnLocation.m_dY + oapdj.m_text.Size.Height / 2d));
						m_rd.DrawText(oapea, pFloat, oapeb, oapec, TextAlignment.Center, TextAlignment.Near);
					}
				}

				private void DrawInfoText()
				{
					// Drawn only when debug data is enabled and an engine exists.
					if(m_rd == null || ! m_chartOptions.m_bShowDebugData) return;
					if(oapdz == null)
					{
						oapdz = DrawDataManager.GetDrawData(DrawDataType.DebugText);
					}
					string szLineFormat = "  {0}{1}\r\n";
					string szInfoText = "";
	
					// When oaphm is set, the fixed lagging-task explanation replaces the normal
					// statistics.
					if (oaphm)
					{
						System.Text.StringBuilder sbInfoText = new System.Text.StringBuilder();
						sbInfoText.AppendLine("***   This task is lagging considerably behind   ***");
						sbInfoText.AppendLine("***   Not allowing this task to draw new frames   ***");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("This task has not completed within the configured drawing limits.");
						sbInfoText.AppendLine("To prevent any further lag that would cause the overall system ");
						sbInfoText.AppendLine("performance to deteriorate, drawing will not be performed for ");
						sbInfoText.AppendLine("this task until the performance drops below the drawing limits.");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("This information is for developer debugging purposes.");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("Possible solutions to this situation:");
						sbInfoText.AppendLine("");
						sbInfoText.AppendFormat(szLineFormat, "- ", "Set to draw this task at a lower FPS rate");
						sbInfoText.AppendFormat(szLineFormat, "- ", "Limit the amount of data in this task");
						sbInfoText.AppendFormat(szLineFormat, "- ", "Limit the load other parts of this process generates");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("Information on this issue:");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("This task is not fully completed within the configured drawing time threshold.");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("Therefore this task is not allowed to start drawing again");
						sbInfoText.AppendLine("until it meets the drawing requirements.");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("Interrupted drawing causes the rendering to happen continuously,");
						sbInfoText.AppendLine("which usually deteriorates overall performance.");
						sbInfoText.AppendLine("");
						sbInfoText.AppendLine("It is recommended to investigate this task for excessive CPU usage");
						sbInfoText.AppendLine("and to redesign to avoid this limit being reached.");
						szInfoText = sbInfoText.ToString();
					}
					else
					{
						string qualityText = "";
						string strQuality = m_renderOptions.m_fontsQuality.ToString();
						// The font quality enum name is printed with an "FQ:" prefix, followed by
						// the frame count after "#".
						qualityText = "FQ:" + strQuality;

						string szFrameInfo = "";
						string szTaskInfo = "";
						string szDataInfo = "";
						string mouseInfo = "";
						string szMeasurements = "";
						string szChartMemory = "";

						if (m_rd != null)
						{
							szFrameInfo = "\r\n";
							szChartMemory = "#" + m_rd.FrameCount.ToString();
						}

						string szImageCacheInfo = "";
						string szFps = "";
						if (m_rd != null)
						{
							double fps = m_rd.FPS;
							// A negative FPS value is left out. Otherwise it is shown with one
							// decimal, for example 59.94 becomes " FPS:59.9".
							if (0 <= fps)
							{
								szFps = " FPS:" + fps.ToString("0.0");
							}
						}
						string szCacheHitRatio = "";
						string szSupportType = "";
						string szVersionInfo = "";
						szVersionInfo += "\r\n";
						// The version shown is the one of the assembly this code runs in.
						Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
						szVersionInfo = szVersionInfo + "Version: " + assemblyVersion.ToString();
						if (Version.Length > 1)
						{
							szVersionInfo += " *";
						}
						szVersionInfo += "\r\n";
						// Several parts here are empty strings and add nothing. The view's own
						// debug string from oapbi always ends the text.
						szInfoText = oaped + qualityText + szChartMemory + szFps + szSupportType + szVersionInfo + szFrameInfo + szDataInfo + mouseInfo + szMeasurements + szFrameInfo + szTaskInfo + szImageCacheInfo + "\r\n" + szCacheHitRatio + szFrameInfo + oapbi.m_DebugString;
					}
					ElvaRo.RenderingDefinitions.PointFloat pi = new ElvaRo.RenderingDefinitions.PointFloat(2, 0);
					// The text is drawn at (2, 0), aligned near on both axes, in light green with
					// alpha 220.
					ElvaRo.RenderingDefinitions.ColorRD c = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(220, ElvaRo.RenderingDefinitions.ColorRD.LightGreen);
					m_rd.DrawText(szInfoText, pi, oapdz, c, TextAlignment.Near, TextAlignment.Near);
				}
						
				private void DrawLicenseWarningText()
				{
					// Same placement as DrawAboutButtonMenu, but drawn through DrawItemLicense and
					// without the design-time halving of the bitmap.
					if(oapdj == null) oapdj = new AboutApplicationButtonDrawData(this);
					oapdj.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdj.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItemLicense(oapdj.m_text);
				}

				private void DrawLicenseWarningText(string text)
				{
					// Shares the cached oapdm object with DrawWarningText and overwrites its text
					// on each call.
					if(oapdm == null) oapdm = new LicenseWarningText();
					oapdm.m_text.m_strText = text;
					oapdm.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdm.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItemLicense(oapdm.m_text);
				}

				private void DrawAboutButton()
				{
					if(oapdk == null)
					{
						oapdk = new AboutButtonInfoDrawData(this);
					}
					oapdk.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdk.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItemLicense(oapdk.m_text);
				}

				private void DrawAboutLinkButton(string city, bool web)
				{
					if(oapdv == null)
						oapdv = new HideAboutButtonDrawData(this, city, web);
					
					// Unlike DrawAboutHideButton, this places the shared oapdv item at the centre
					// rather than near the bottom-right margin.
					oapdv.m_text.m_pnLocation.m_dX = oapci / 2d;
					oapdv.m_text.m_pnLocation.m_dY = oapch / 2d;
					DrawItemLicense(oapdv.m_text);
				}

				private void DrawAboutCloseButton()
				{
					if(oapdl == null)
					{
						oapdl = new AboutCloseBtnInfoDrawData(this);
					}
					// Same bottom-right edge alignment as DrawCloseButton, drawn through
					// DrawItemLicense.
					oapdl.m_text.m_pnLocation.m_dX = oapci - oapdl.m_text.m_size.m_dWidth / 2d;
					oapdl.m_text.m_pnLocation.m_dY = oapch - oapdl.m_text.m_size.m_dHeight / 2d;
					DrawItemLicense(oapdl.m_text);
				}

				private void DrawFillBackground()
				{
					if (m_fillBackground != null)
					{
						// The rectangle starts at (-1, -1), and its last two arguments are oapci +
						// 1 and oapch + 1, so it overlaps the control's top and left edges by one
						// unit.
						ElvaRo.RenderingDefinitions.RectangleRD rectBackground = new ElvaRo.RenderingDefinitions.RectangleRD(-1, -1, (oapci) + 1, (oapch) + 1);
						FillItemD3D(rectBackground, m_fillBackground, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					}
				}

				/// <summary>
				/// Draws the given annotation graphics object
				/// </summary>
				/// <param name="text">The annotation object to draw</param>
				/// <param name="newLayerTexts">Receives the texts of the annotation when layer grouping is used</param>
				private void DrawTextArea(AnnotationBase text, System.Collections.Generic.List<TextRenderItem> newLayerTexts)
				{
					// All of the annotation's draw data and geometry are read into locals first.
					// Any draw data that is null simply skips its drawing step below.
					DrawDataD3D arrowStartDrawData = text.m_arrowStartDrawData;
					DrawDataD3D arrowEndDrawData = text.m_arrowEndDrawData;
					DrawDataD3D borderDrawData = text.m_borderDrawData;
					DrawDataD3D outterBorderDrawData = text.m_outerBorderDrawData;
					DrawDataD3D rectangleDrawData = text.m_rectangleDrawData;
					DrawDataD3D targetDrawData = text.m_targetDrawData;
					DrawDataD3D connectorDrawData = text.m_connectorDrawData;
					DrawDataD3D lineToAnchorDrawData = text.m_lineToAnchorDrawData;
					DrawDataD3D[] anchorsDrawData = text.m_anchorsDrawData;
					ElvaRo.RenderingDefinitions.PointFloat center_dip = text.m_centerDip;
					ElvaRo.RenderingDefinitions.SizeFloat size_dip = text.m_sizeDip;
					ElvaRo.RenderingDefinitions.PointFloat ptFloatLine = text.m_textLocation;
					ElvaRo.RenderingDefinitions.PointFloat ptFloatLineToAnchor = text.m_textLocationAnchor;
					// Borders are skipped for the Arrow style, and the rectangle is drawn only
					// while its text is visible.
					bool bDrawBorder = borderDrawData != null && text.m_bBorderVisible && text.m_style != AnnotationStyle.Arrow;
					bool bDrawRectangle = rectangleDrawData != null && text.IsTextVisible();
					DrawDataD3D textRenderDrawData = text.m_shadowDrawData;
					DrawDataD3D lineDrawData;

					// The shadow is a solid fill the size of the annotation, shifted by the shadow
					// offset. For example, centre (100,50), size 40x20 and offset (3,3) give a
					// rectangle at (83,43). Antialiasing is enabled only when no border will be
					// drawn.
					if (text.m_shadow.m_bVisible && textRenderDrawData != null && text.m_style != AnnotationStyle.Arrow)
					{
						if (! bDrawBorder)
						{
							m_rd.AntiAliasing(true);
						}
						m_rd.SetBrush(oapeu, 0);
						m_rd.SetDrawDataD3D(textRenderDrawData);
						RectangleRD shadowRectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(center_dip.X - size_dip.Width/2 + text.m_shadow.m_offset.m_iX, center_dip.Y - size_dip.Height/2 + text.m_shadow.m_offset.m_iY, size_dip.Width, size_dip.Height);
						Fill shadowFill = new Fill(null);
						shadowFill.m_color = text.m_shadow.m_color;
						shadowFill.m_enumGradientFillType = GradientFill.Solid;
						FillItemD3D(shadowRectangleRD, text.m_rotationOrigin, shadowFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, text.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
						m_rd.DrawDataD3D();
						m_rd.AntiAliasing(false);
						// The temporary shadow Fill is disposed right after drawing.
						shadowFill.Dispose();
					}

					lineDrawData = text.m_lineDrawData;
					if (lineDrawData != null && text.IsLineVisible())
					{
						bool bLineAA = text.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
						if (bLineAA)
							m_rd.AntiAliasing(true);

						// When a rectangle is drawn, the line and arrows are drawn with oapjc as
						// brush data and the rectangle as pen data. The parameterless DrawDataD3D
						// call below then ends that pairing.
						if (bDrawRectangle)
						{
							m_rd.SetBrush(oapeu, 0);
							m_rd.SetDrawDataD3D(oapjc);
							m_rd.SetPenDrawDataD3D(rectangleDrawData);
						}
						m_rd.DrawDataD3D(lineDrawData);
						if(arrowStartDrawData != null)
						{
							m_rd.DrawDataD3D(arrowStartDrawData);
						}
						if(arrowEndDrawData != null)
						{
							m_rd.DrawDataD3D(arrowEndDrawData);
						}
						if(bDrawRectangle)
						{
							m_rd.DrawDataD3D();
						}
						if(bLineAA)
							m_rd.AntiAliasing(false);
					}

					if (bDrawRectangle)
					{
						// Antialiasing is turned on for the fill when the border is hidden, the
						// border antialiasing is not Normal, or bitmap smoothing is not Nearest.
						if(! text.m_bBorderVisible || text.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal || text.m_fill.m_bitmapSmoothingFilter != TextureD2D.SmoothingFilter.Nearest)
						{
							m_rd.AntiAliasing(true);
						}
						m_rd.SetBrush(oapeu, 0);
						m_rd.SetDrawDataD3D(rectangleDrawData);
						if(outterBorderDrawData != null)
						{
							// The outer border draw data is bound only for the three rounded
							// styles.
							if(text.m_style == AnnotationStyle.RoundedCallout || text.m_style == AnnotationStyle.RoundedRectangle || text.m_style == AnnotationStyle.RoundedRectangleArrow)
							{
								m_rd.SetDrawDataD3D(outterBorderDrawData);
							}
						}
						// Antialiasing is turned back off without a border or with Nearest
						// smoothing, before the fill is emitted.
						if (! bDrawBorder || text.m_fill.m_bitmapSmoothingFilter == TextureD2D.SmoothingFilter.Nearest)
						{
							m_rd.AntiAliasing(false);
						}
						RectangleRD rectFill = new ElvaRo.RenderingDefinitions.RectangleRD(center_dip.X - size_dip.Width/2,  
							center_dip.Y - size_dip.Height/2,
							size_dip.Width, size_dip.Height);
						
						FillItemD3D(rectFill, text.m_rotationOrigin, text.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, text.m_dAngle, BorderType.None, 0, 
							ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

						// && binds tighter than ||, so a click highlight alone also triggers this
						// block even when there is no mouse-over action.
						if (text.m_mouseOverAction != MouseOverAction.None && text.m_bMouseOver || text.m_bClickHighlighted)
						{
							// highlight rectangle from same coords as the fill
							if (text.m_mouseHighlight == Highlight.Blink || text.m_mouseHighlight == Highlight.Simple)
							{
								ColorRD highlightColor = Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient);
								// Blink uses the colour in oapbn and increments oapcf. Simple uses
								// the default highlight gradient. Either colour is drawn at alpha
								// 100 over the same rectangle and rotation as the fill.
								if (text.m_mouseHighlight == Highlight.Blink)
								{
									highlightColor = oapbn;
									oapcf++;
								}
								else if (text.m_mouseHighlight == Highlight.Simple)
								{
									highlightColor = Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient);
								}
								Fill fillHighlightRectangle = new Fill(null);
								fillHighlightRectangle.m_color = ColorRD.FromArgb(100, highlightColor);
								fillHighlightRectangle.m_enumStyle = RectFillStyle.ColorOnly;
								fillHighlightRectangle.m_enumGradientFillType = GradientFill.Solid;
								FillItemD3D(rectFill, text.m_rotationOrigin, fillHighlightRectangle, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, text.m_dAngle, BorderType.None, 0, 
									ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
								fillHighlightRectangle.Dispose();
								fillHighlightRectangle = null;
							}
						}

						m_rd.DrawDataD3D();
					}
					// The border is drawn after the fill so it lies on top. Index 0 selects
					// m_rectBorderFirst in DrawLineHelper.
					if (bDrawBorder)
					{
						bool bBorderLineAA = text.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
						if (bBorderLineAA)
							m_rd.AntiAliasing(true);
						DrawLineHelper(0, text, borderDrawData, null);
						borderDrawData = null;
						if (bBorderLineAA)
							m_rd.AntiAliasing(false);
					}

					if (text.m_textStyle.m_bVisible)
					{
						// m_layerTexts is cleared first, so with layer grouping only this draw's
						// texts are copied into newLayerTexts.
						text.m_layerTexts.Clear();
						DrawTextItem2(text, ptFloatLine, ptFloatLineToAnchor);
						if (text.m_bLayerGrouping)
						{
							newLayerTexts.AddRange(text.m_layerTexts);
						}
					}

					// The connector, anchors and line to anchor are drawn while the mouse is over
					// the annotation or over one of its parts. All of them get the fixed angle 50
					// for highlight draw data.
					if (text.m_bMouseOver || text.m_mouseOverPart != AnnotationBase.MouseOverPart.None)
					{
						m_rd.AntiAliasing(true);
						if(targetDrawData != null)
							DrawTextConnectorHelper(text, ref targetDrawData, 50);

						DrawTextAnchorHelper(text, ref connectorDrawData, anchorsDrawData, 50);
						if(lineToAnchorDrawData != null)
							DrawTextLineToAnchorHelper(text, ref lineToAnchorDrawData, 50);

						m_rd.AntiAliasing(false);
					}
				}

				/// <summary>
				/// Draws text line using specific polygon border of the given annotation object
				/// </summary>
				private void DrawLineHelper(int polygonBorderIndex, AnnotationBase text, DrawDataD3D borderDrawData, DrawDataD3D borderDrawDataB = null)
				{
					// A fully opaque border colour draws the border draw data directly. With a
					// second draw data it is wrapped in brush and pen binding, closed by the
					// parameterless call.
					if (text.m_lineStyleBorder.m_color.A == 255)
					{
						if (borderDrawDataB != null)
						{
							m_rd.SetBrush(oapeu, 0);
							m_rd.SetDrawDataD3D(borderDrawData);
							m_rd.SetPenDrawDataD3D(borderDrawDataB);
						}

						m_rd.DrawDataD3D(borderDrawData);

						if (borderDrawDataB != null)
						{
							m_rd.DrawDataD3D();
						}
					}
					else
					{
						m_rd.SetBrush(oapeu, 0);
						m_rd.SetDrawDataD3D(borderDrawData);
						if (borderDrawDataB != null)
						{
							m_rd.SetPenDrawDataD3D(borderDrawDataB);
						}

						RectangleRD lineBorderRect;
						if (polygonBorderIndex == 0)
						{
							 // With a non-opaque colour the border is drawn as a fill of the
							 // stored rectangle instead. Index 0 uses the first rectangle, and any
							 // other value uses the second.
							 lineBorderRect = text.m_rectBorderFirst;
						}
						else
						{
							lineBorderRect = text.m_rectBorderSecond;
						}

						// m_fillBorder takes the border line colour and is drawn with rotation
						// origin (0.5, 0.5) and angle 0.
						text.m_fillBorder.m_color = text.m_lineStyleBorder.m_color;
						FillItemD3D(lineBorderRect, new ElvaRo.RenderingDefinitions.PointFloat(.5f,.5f), text.m_fillBorder, false, 
							ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, BorderType.None, 0, 
							ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

						m_rd.DrawDataD3D();
					}
				}

				/// <summary>
				/// Draws the connector and the anchors of the annotation, highlighted if needed.
				/// </summary>
				/// 
				/// <param name="text">The annotation object to draw</param>
				/// <param name="connector">The connector draw data.</param>
				/// <param name="anchorsDrawData">The anchor draw data, one item per anchor.</param>
				/// <param name="angle">The angle used for highlight draw data.</param>
				private void DrawTextAnchorHelper(AnnotationBase text, ref DrawDataD3D connector, DrawDataD3D[] anchorsDrawData, double angle)
				{
					if (connector != null)
					{
						DrawDataD3D highlightDrawData = null;
						// The connector is highlighted when it is the annotation's highlight part
						// or the part under the mouse. The clone is coloured by highlight mode and
						// disposed right after it is drawn.
						if (text.m_highlightPart == AnnotationBase.HighlightPart.Connector || text.m_mouseOverPart == AnnotationBase.MouseOverPart.Connector)
						{
							if (text.m_mouseHighlight == Highlight.Simple)
							{
								highlightDrawData = m_rd.CloneDrawDataD3D(connector, Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient), angle);
							}
							else if (text.m_mouseHighlight == Highlight.Blink)
							{
								highlightDrawData = m_rd.CloneDrawDataD3D(connector, oapbn, angle);
								oapcf++;
							}
						}
						if (highlightDrawData != null)
						{
							m_rd.DrawDataD3D(highlightDrawData);
							DrawDataD3D.DisposeDrawData(highlightDrawData);
						}
						else
						{
							// Without a highlight the original connector is drawn, and the
							// caller's reference is set to null through the ref parameter.
							m_rd.DrawDataD3D(connector);
							connector = null;
						}
					}
					if (anchorsDrawData != null)
					{
						int num = 0;
						foreach (DrawDataD3D anchorDrawData in anchorsDrawData)
						{
							DrawDataD3D highlightDrawData = null;
							// Every anchor is highlighted when the highlight part is Anchors.
							// Otherwise only the anchor whose position in the array equals
							// m_mouseOverAnchorIndex is highlighted, for example index 2 gives the
							// third anchor.
							if (text.m_highlightPart == AnnotationBase.HighlightPart.Anchors || (text.m_mouseOverAnchorIndex == num && text.m_mouseOverPart == AnnotationBase.MouseOverPart.Anchor))
							{
								if (text.m_mouseHighlight == Highlight.Simple)
								{
									highlightDrawData = m_rd.CloneDrawDataD3D(anchorDrawData, Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient), angle);
								}
								else if (text.m_mouseHighlight == Highlight.Blink)
								{
									highlightDrawData = m_rd.CloneDrawDataD3D(anchorDrawData, oapbn, angle);
									oapcf++;
								}
							}
							if (highlightDrawData != null)
							{
								m_rd.DrawDataD3D(highlightDrawData);
								highlightDrawData.Dispose();
							}
							else
							{
								m_rd.DrawDataD3D(anchorDrawData);
							}
							num++;
						}
					}
				}

				/// <summary>
				/// Draws the target graphics of the annotation. Draws with highlighting if needed.
				/// </summary>
				/// 
				/// <param name="text">The annotation object to draw</param>
				/// <param name="connector">The draw data to draw.</param>
				/// <param name="angle">The angle used for highlight draw data.</param>
				private void DrawTextConnectorHelper(AnnotationBase text, ref DrawDataD3D connector, double angle)
				{
					DrawDataD3D highlightDrawData = null;
					// The target is highlighted the same way as the connector, but here the
					// caller's reference is left unchanged.
					if (text.m_highlightPart == AnnotationBase.HighlightPart.Target || text.m_mouseOverPart == AnnotationBase.MouseOverPart.Target)
					{
						if (text.m_mouseHighlight == Highlight.Simple)
						{
							highlightDrawData = m_rd.CloneDrawDataD3D(connector, Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient), angle);
						}
						else if (text.m_mouseHighlight == Highlight.Blink)
						{
							highlightDrawData = m_rd.CloneDrawDataD3D(connector, oapbn, angle);
							oapcf++;
						}
					}
					if (highlightDrawData != null)
					{
						m_rd.DrawDataD3D(highlightDrawData);
						DrawDataD3D.DisposeDrawData(highlightDrawData);
					}
					else
					{
						m_rd.DrawDataD3D(connector);
					}
				}

				/// <summary>
				/// Draws text line to anchor. Draws with highlighting if needed.
				/// </summary>
				/// 
				/// <param name="text">The annotation object to draw</param>
				/// <param name="lineToAnchor">The line to anchor draw data.</param>
				/// <param name="angle">The angle used for highlight draw data.</param>
				private void DrawTextLineToAnchorHelper(AnnotationBase text, ref DrawDataD3D lineToAnchor, double angle)
				{
					DrawDataD3D highlightDrawData = null;
					// The line to anchor is highlighted when it is the highlight part or the part
					// under the mouse. Blink mode also increments oapcf.
					if (text.m_highlightPart == AnnotationBase.HighlightPart.LineToAnchor || text.m_mouseOverPart == AnnotationBase.MouseOverPart.LineToAnchor)
					{
						if (text.m_mouseHighlight == Highlight.Simple)
						{
							highlightDrawData = m_rd.CloneDrawDataD3D(lineToAnchor, Utils.ToArgbColor(DefaultColors.SimpleHighlightGradient), angle);
						}
						else if (text.m_mouseHighlight == Highlight.Blink)
						{
							highlightDrawData = m_rd.CloneDrawDataD3D(lineToAnchor, oapbn, angle);
							oapcf++;
						}
					}
					if (highlightDrawData != null)
					{
						m_rd.DrawDataD3D(highlightDrawData);
						DrawDataD3D.DisposeDrawData(highlightDrawData);
					}
					else
					{
						m_rd.DrawDataD3D(lineToAnchor);
					}
				}

				public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
				{
					// Both overloads forward to the fuller SaveToFile overload with null as the
					// second argument.
					return SaveToFile(fileName, null, width, height, AllowScreenCoordinateChanges);
				}
				public bool SaveToFile(string fileName)
				{
					return SaveToFile(fileName, null);
				}
				#endregion
			}

			#pragma warning restore 1591
		}
	}
}
