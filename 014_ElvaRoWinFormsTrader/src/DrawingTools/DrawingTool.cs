using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
namespace ElvaRo.WinForms.Trader.DrawingTools { 
[Serializable]
	public class DrawingTool : VisualObject
	{
		internal bool _objectsConstructed;

		const String DefaultIndicatorTitle = "Drawing tool";

		internal TradingChart _owner;

		/// <summary>
		/// View, where the drawing tool is added.
		/// </summary>
		internal ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY _view;

		/// <summary>
		/// X Axis, where the drawing tool is added.
		/// </summary>
		internal ElvaRo.WinForms.Charting.Axes.AxisX _xAxis;

		/// <summary>
		/// Y Axis, where the drawing tool is added.
		/// </summary>
		internal ElvaRo.WinForms.Charting.Axes.AxisY _yAxis;


		internal DrawingToolState _state;


		internal ObservableCollection<ControlPoint> _controlPoints;
		
		/// <summary>
		/// Collection of control points, which are needed to draw the drawing tool.
		/// </summary>
		public ObservableCollection<ControlPoint> ControlPoints { get => _controlPoints; set => _controlPoints = value; }





		private void _controlPointsInitialize()
		{
			_controlPoints = new ObservableCollection<ControlPoint>();
			_controlPoints.CollectionChanged += _collectionChanged_ControlPoints;
			this._objectsConstructed = true;
		}

		/// <summary>
		/// Each call fixes the point for the current state, copies the same position into the next
		/// point (if the tool has one) so it starts where the last one ended, and moves the state
		/// on by one. The tool type decides how many points it has and when EndDrawing(true) ends
		/// the sequence. _controlPoints must already hold enough entries for that type, or the
		/// indexing below throws.
		/// </summary>
		internal void PointerMoved(object sender, System.Windows.Point dragPoint)
		{
			// _state==0: first control point is set to moving point.
			// _state==1: second control point is set to moving point.
			// _state==2: third control point is set to moving point.
			// _state==3: fourth control point is set to moving point.
			// _state==4: fifth control point is set to moving point.
			// _state==5: sixth control point is set to moving point.
			// _state==6: seventh control point is set to moving point.
			// _state==7: eighth control point is set to moving point.
			// _state==8: ninth control point is set to moving point.

			var point = PointFromWinUI(dragPoint);
			// Every path reaches the EndUpdate at the end, so the owner's update calls stay
			// paired. An exception from a missing control point would skip it.
			_owner.BeginUpdate();

			bool changed = false;

			if (_state == DrawingToolState.Start)
			{
				//First Control point set to moving point
				if (this is HorizontalLine)
				{
					((HorizontalLine)this).SetLocation(point.Y);
				}
				else if (this is VerticalLine)
				{
					((VerticalLine)this).SetLocation(point.X);
				}
				else if (this is CrossLine)
				{
					((CrossLine)this).SetLocation(point.X, point.Y);
				}
				else if (this is PlainText)
				{
					((PlainText)this).SetLocation(point.X, point.Y);
				}
				else if (this is TextBox)
				{
					((TextBox)this).SetLocation(point.X, point.Y);
				}
				else if (this is Ellipse)
				{
					var ell = (Ellipse)this;
					ell._startX = point.X;
					ell._anchorX = point.X;
					ell._startY = point.Y;
					// The 0.01 offset gives the ellipse a non-zero width and height from its first
					// point, before the second point is placed.
					ell._endX = point.X + 0.01;
					ell._endY = point.Y + 0.01;
					ell.SetLocation(point.X, point.Y, point.X + 0.01, point.Y + 0.01);
				}
				else
				{
					var controlPoint = _controlPoints[0];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;
				}

				//Second control point exists
				if (this is Arrow || this is HorizontalLine || this is HorizontalRay || this is VerticalLine || this is CrossLine || this is PlainText || this is TextBox)
				{
					_state = DrawingToolState.Drawing;
					_owner.SetZoomAndPanSettings(true);
				}
				else
				{
					// Ellipse keeps its corners in its own fields, not in control points.
					if (!(this is Ellipse))
					{
						var controlPoint = _controlPoints[1];
						controlPoint.X = point.X;
						controlPoint.Y = point.Y;
					}

					_state = DrawingToolState.Resizing;
				}

				changed = true;
			}
			else if (_state == DrawingToolState.Resizing)
			{
				if (!(this is Ellipse))
				{
					var controlPoint = _controlPoints[1];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;
				}

				//Third control point exists
				if (this is Triangle || this is Pitchfork || this is XABCDPattern || this is HeadAndShoulders || this is ElliotWave || this is FibonacciExtension)
				{
					_controlPoints[2].X = point.X;
					_controlPoints[2].Y = point.Y;
					_state = DrawingToolState.Drawing3D;
				}
				else if (this is FlatTopBottom || this is ParallelChannel)
				{
					_controlPoints[3].X = point.X;
					_controlPoints[3].Y = point.Y;
					_state = DrawingToolState.Drawing3D;
				}
				else
				{
					//Tool was 2D
					_state = DrawingToolState.Drawing;
					_owner.SetZoomAndPanSettings(true);
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing3D)
			{
				if (this is FlatTopBottom)
				{
					((FlatTopBottom)this)._level = _controlPoints[2].Y;
					((FlatTopBottom)this)._x1 = _controlPoints[0].X;
					((FlatTopBottom)this)._x2 = _controlPoints[1].X;
				}
				else if (this is ParallelChannel)
				{
					((ParallelChannel)this).oldX1 = _controlPoints[0].X;
					((ParallelChannel)this).oldX2 = _controlPoints[1].X;
					// Points 2 and 3 form the second line of the channel, offset by the same
					// amount from points 0 and 1, so the lines stay parallel. Example: Y0=10,
					// Y1=14, pointer Y=20 gives Y2=16 and Y3=20; both lines rise by 4.
					_controlPoints[2].X = _controlPoints[0].X;
					_controlPoints[2].Y = _controlPoints[0].Y - _controlPoints[1].Y + point.Y;
					_controlPoints[3].X = _controlPoints[1].X;
					_controlPoints[3].Y = point.Y;
				}
				else
				{
					var controlPoint = _controlPoints[2];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;
				}

				//Fourth control point exists
				if (this is XABCDPattern || this is HeadAndShoulders || this is ElliotWave)
				{
					_controlPoints[3].X = point.X;
					_controlPoints[3].Y = point.Y;
					_state = DrawingToolState.Drawing4D;
				}
				else
				{
					//Tool was 2D or 3D
					_state = DrawingToolState.Drawing;
					_owner.SetZoomAndPanSettings(true);
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing4D)
			{
				var controlPoint = _controlPoints[3];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				//Fifth control point exists
				if (this is ElliotWave)
				{
					//Elliot tool was 4D
					if (((ElliotWave)this).WaveType == ElliotWaveType.CorrectionWave || ((ElliotWave)this).WaveType == ElliotWaveType.DoubleComboWave)
					{
						_state = DrawingToolState.Drawing;
						_owner.SetZoomAndPanSettings(true);
					}
					else
					{
						_controlPoints[4].X = point.X;
						_controlPoints[4].Y = point.Y;
						_state = DrawingToolState.Drawing5D;
					}
				}
				else
				{
					_controlPoints[4].X = point.X;
					_controlPoints[4].Y = point.Y;
					_state = DrawingToolState.Drawing5D;
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing5D)
			{
				var controlPoint = _controlPoints[4];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				//Sixth control point exists
				if (this is HeadAndShoulders || this is ElliotWave)
				{
					_controlPoints[5].X = point.X;
					_controlPoints[5].Y = point.Y;
					_state = DrawingToolState.Drawing6D;
				}
				else
				{
					_state = DrawingToolState.Drawing;
					_owner.SetZoomAndPanSettings(true);
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing6D)
			{
				var controlPoint = _controlPoints[5];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				//Seventh control point exists
				if (this is ElliotWave)
				{
					//Elliot tool was 6D
					if (((ElliotWave)this).WaveType == ElliotWaveType.ZigZagWave)
					{
						_controlPoints[6].X = point.X;
						_controlPoints[6].Y = point.Y;
						_state = DrawingToolState.Drawing7D;
					}
					else
					{
						_state = DrawingToolState.Drawing;
						_owner.SetZoomAndPanSettings(true);
					}
				}
				else
				{
					_controlPoints[6].X = point.X;
					_controlPoints[6].Y = point.Y;
					_state = DrawingToolState.Drawing7D;
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing7D)
			{
				var controlPoint = _controlPoints[6];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				if (this is ElliotWave)
				{
					//Eighth control point exists
					_controlPoints[7].X = point.X;
					_controlPoints[7].Y = point.Y;
					_state = DrawingToolState.Drawing8D;
				}
				else
				{
					_state = DrawingToolState.Drawing;
					_owner.SetZoomAndPanSettings(true);
				}
				changed = true;
			}
			else if (_state == DrawingToolState.Drawing8D)
			{
				var controlPoint = _controlPoints[7];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				//ninth control point exists
				_controlPoints[8].X = point.X;
				_controlPoints[8].Y = point.Y;
				_state = DrawingToolState.Drawing9D;

				changed = true;
			}
			else if (_state == DrawingToolState.Drawing9D)
			{
				var controlPoint = _controlPoints[8];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;

				//Elliot tool was 9D
				_state = DrawingToolState.Drawing;
				_owner.SetZoomAndPanSettings(true);
				changed = true;
			}

			if (changed)
			{
				_updateLayout();
			}

			_owner.EndUpdate();
		}
		/// <summary>
		/// This does not advance the state. It only moves the point being placed for the current
		/// state and redraws. The Start state is not handled here.
		/// </summary>
		internal void PointerPressed(object sender, System.Windows.Point dragPoint)
		{
			// _state==1: second control point is set to moving point.
			// _state==2: third control point is set to moving point.
			// _state==3: fourth control point is set to moving point.
			// _state==4: fifth control point is set to moving point.
			// _state==5: sixth control point is set to moving point.
			// _state==6: seventh control point is set to moving point.
			// _state==7: eighth control point is set to moving point.
			// _state==8: ninth control point is set to moving point.

			var point = PointFromWinUI(dragPoint);

			if (_state == DrawingToolState.Resizing)
			{
				if (this is Ellipse)
				{
					var temp = (Ellipse)this;
					temp._setEndPoint(point.X, point.Y);
				}
				else
				{
					var controlPoint = _controlPoints[1];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;
				}

				// Points 2 and 3 start on the first line, so the channel has zero width until the
				// Drawing3D step moves them.
				if (this is ParallelChannel)
				{
					_controlPoints[2].X = _controlPoints[0].X;
					_controlPoints[2].Y = _controlPoints[0].Y;
					_controlPoints[3].X = point.X;
					_controlPoints[3].Y = point.Y;
				}
				else if (this is Triangle || this is Pitchfork || this is XABCDPattern || this is HeadAndShoulders || this is ElliotWave || this is FibonacciExtension)
				{
					var controlPoint = _controlPoints[2];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;

				}
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing3D)
			{
				// The bottom edge stays horizontal at the pointer's Y and spans the X positions of
				// points 0 and 1.
				if (this is FlatTopBottom)
				{
					var controlPoint = _controlPoints[2];
					controlPoint.X = _controlPoints[0].X;
					controlPoint.Y = point.Y;
					controlPoint = _controlPoints[3];
					controlPoint.X = _controlPoints[1].X;
					controlPoint.Y = point.Y;
				}
				else if (this is ParallelChannel)
				{
					var controlPoint = _controlPoints[2];
					controlPoint.X = _controlPoints[0].X;
					controlPoint.Y = _controlPoints[0].Y - _controlPoints[1].Y + point.Y;
					controlPoint = _controlPoints[3];
					controlPoint.X = _controlPoints[1].X;
					controlPoint.Y = point.Y;
				}
				else
				{
					var controlPoint = _controlPoints[2];
					controlPoint.X = point.X;
					controlPoint.Y = point.Y;
				}
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing4D)
			{
				var controlPoint = _controlPoints[3];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing5D)
			{
				var controlPoint = _controlPoints[4];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing6D)
			{
				var controlPoint = _controlPoints[5];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing7D)
			{
				var controlPoint = _controlPoints[6];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing8D)
			{
				var controlPoint = _controlPoints[7];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
				return;
			}
			if (_state == DrawingToolState.Drawing9D)
			{
				var controlPoint = _controlPoints[8];
				controlPoint.X = point.X;
				controlPoint.Y = point.Y;
				_updateLayout();
			}
		}
		internal virtual List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
		{
			return null;
		}
		internal virtual void _dispose()
		{
			foreach (var controlPoint in _controlPoints)
			{
				controlPoint.DeleteUIEntity();
			}
			_controlPoints.Clear();
		}
		private void _collectionChanged_ControlPoints(System.Object sender, NotifyCollectionChangedEventArgs e)
		{
		}
		/// <summary>
		/// The callback runs only after _addTo has created the control points. If there is no
		/// owner, it runs without BeginUpdate/EndUpdate.
		/// </summary>
		internal void _beginConstruct(Action callback)
		{
			bool isOwned = this._owner != null;
			if (isOwned)
			{
				this._owner.BeginUpdate();
			}

			if (this._objectsConstructed)
			{
				callback();
			}

			if (isOwned)
			{
				this._owner.EndUpdate();
			}
		}
		internal virtual void _addTo(TradingChart owner)
		{
			// With no ChartView the tool stays unattached. _owner, the axes and _controlPoints
			// remain null, so later pointer handling would fail.
			if (owner._viewXY == null)
			{
				return;
			}

			this._owner = owner;
			this._view = owner._viewXY;
			// Only the first X axis is used. The Y axis comes from the owner for this tool.
			this._xAxis = this._view.XAxes[0];
			this._yAxis = owner.GetIndicatorOwner(this);
			this._controlPointsInitialize();
		}
		/// <summary>
		/// Starts drawing the drawing tool.
		/// </summary>
		public virtual void StartDrawing()
		{
			_state = DrawingToolState.Begin;
			_owner.SetZoomAndPanSettings(false);
		}

		/// <summary>
		/// Sets the start and end control points to selected position and draws the drawing tool.
		/// </summary>
		/// <param name="startPoint">Start control point.</param>
		/// <param name="endPoint">End control point.</param>
		public void SetControlPointsAndDraw(System.Drawing.Point startPoint, System.Drawing.Point endPoint)
		{
			// Leaves the tool unchanged except for its state when it was never added to a chart.
			if (_controlPoints != null)
			{
				var controlPoint = _controlPoints[0];
				controlPoint.X = startPoint.X;
				controlPoint.Y = startPoint.Y;
				// Arrow has only one control point, so the end point is ignored for it.
				if (!(this is Arrow))
				{
					controlPoint = _controlPoints[1];
					controlPoint.X = endPoint.X;
					controlPoint.Y = endPoint.Y;
				}
				_state = DrawingToolState.Drawing;
				_updateLayout();
			}
			// The state is set even when there are no control points, so the tool is still marked
			// as finished.
			_state = DrawingToolState.Drawing;
		}



		/// <summary>
		/// Derived tools override this to lay out their visuals from the control points. The base
		/// does nothing.
		/// </summary>
		internal virtual void _updateLayout()
		{
			return;
		}
		ElvaRo.WinForms.Charting.PointDouble2D PointFromWinUI(System.Windows.Point point)
		{
			var r = new ElvaRo.WinForms.Charting.PointDouble2D(0, 0);

			double tmp;
			// Adding 0.5 before the int cast rounds non-negative X coordinates to the nearest
			// pixel. Example: 3.6 becomes 4 and 3.4 becomes 3.
			_xAxis.CoordToValue((int)(point.X + 0.5), out tmp, false, true);
			r.X = tmp;

			_yAxis.CoordToValue((float)point.Y, out tmp, true);
			r.Y = tmp;

			return r;
		}
		/// <summary>
		/// Notifies the owner that somebody changed the properties. This causes the drawing tool to be redrawn.
		/// </summary>
		/// <param name="flags"></param>
		protected void Update(DrawingToolsUpdateFlags flags)
		{
			// Tools not yet added to a chart are changed silently, with no redraw.
			if (_owner != null)
			{
				_owner.HandleDrawingToolUpdate(new List<DrawingTool> { this }, flags);
			}
		}
	}
}
