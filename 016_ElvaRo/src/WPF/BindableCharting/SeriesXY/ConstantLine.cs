using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Horizontal line at a Y-axis value. Users can drag it when AllowMoveByUser is set.
/// </summary>
[Serializable]
[Description("Constant line is a horizontal line attached to a Y-axis value.")]
public class ConstantLine : SeriesBaseXY
{
	[Description("The delegate to use for handlers that receive the ValueChanged event.")]
	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

	public static readonly DependencyProperty TitleProperty;

	public static readonly DependencyProperty LineStyleProperty;

	public static readonly DependencyProperty ValueProperty;

	public static readonly DependencyProperty BehindProperty;

	public static readonly DependencyProperty AllowMoveByUserProperty;

	internal SeriesTitle m_title;

	internal LineStyle m_lineStyle;

	internal double m_dValue;

	internal bool m_bIsBehind;

	internal bool m_bMouseMove = true;

	[NonSerialized]
	internal DrawData m_ddLine;

	[NonSerialized]
	internal DrawData m_ddLegendIconLine;

	[NonSerialized]
	internal RectangleRD m_rectDraw;

	[NonSerialized]
	internal float m_fLastRenderRectEndX;

	[NonSerialized]
	internal bool m_bFirstRender = true;

	[NonSerialized]
	private int m_dragOffsetY;

	[NonSerialized]
	private ValueChangedEventHandler m_valueChanged;

	[Description("Gets or sets series title. This is a dependency property.")]
	public SeriesTitle Title
	{
		get
		{
			return (SeriesTitle)GetValue(TitleProperty);
		}
		set
		{
			SetValue(TitleProperty, value);
		}
	}

	[Description("Gets or sets line style. This is a dependency property.")]
	public LineStyle LineStyle
	{
		get
		{
			return (LineStyle)GetValue(LineStyleProperty);
		}
		set
		{
			SetValue(LineStyleProperty, value);
		}
	}

	[Description("Gets or sets constant line value. This is a dependency property.")]
	public double Value
	{
		get
		{
			return (double)GetValue(ValueProperty);
		}
		set
		{
			SetValue(ValueProperty, value);
		}
	}

	[Description("Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.")]
	public bool Behind
	{
		get
		{
			return (bool)GetValue(BehindProperty);
		}
		set
		{
			SetValue(BehindProperty, value);
		}
	}

	[Description("Gets or sets if allows user to move the band. This is a dependency property.")]
	public bool AllowMoveByUser
	{
		get
		{
			return (bool)GetValue(AllowMoveByUserProperty);
		}
		set
		{
			SetValue(AllowMoveByUserProperty, value);
		}
	}

	[Description("Value has been changed.")]
	public event ValueChangedEventHandler ValueChanged
	{
		// Lock-free add and remove: the handler list is swapped with CompareExchange and retried
		// until no other thread has changed it in between.
		add
		{
			ValueChangedEventHandler valueChangedEventHandler = m_valueChanged;
			ValueChangedEventHandler valueChangedEventHandler2;
			do
			{
				valueChangedEventHandler2 = valueChangedEventHandler;
				ValueChangedEventHandler value2 = (ValueChangedEventHandler)Delegate.Combine(valueChangedEventHandler2, value);
				valueChangedEventHandler = Interlocked.CompareExchange(ref m_valueChanged, value2, valueChangedEventHandler2);
			}
			while ((object)valueChangedEventHandler != valueChangedEventHandler2);
		}
		remove
		{
			ValueChangedEventHandler valueChangedEventHandler = m_valueChanged;
			ValueChangedEventHandler valueChangedEventHandler2;
			do
			{
				valueChangedEventHandler2 = valueChangedEventHandler;
				ValueChangedEventHandler value2 = (ValueChangedEventHandler)Delegate.Remove(valueChangedEventHandler2, value);
				valueChangedEventHandler = Interlocked.CompareExchange(ref m_valueChanged, value2, valueChangedEventHandler2);
			}
			while ((object)valueChangedEventHandler != valueChangedEventHandler2);
		}
	}

	public ConstantLine()
	{
		Construct();
	}

	public ConstantLine(ViewXY owner, AxisX axisX, AxisY axisY)
		: base(owner)
	{
		m_axisY = axisY;
		m_axisX = axisX;
		UpdateAxisIndexes(owner);
		Construct();
	}

	protected override void Construct()
	{
		base.Construct();
		CreateLineStyle();
		CreateTitle();
	}

	/// <summary>
	/// Only a disposed line removes itself from the owning view's constant-line list.
	/// </summary>
	internal override void ImplDispose(ChartNode node)
	{
		if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listConstantLineSeries != null)
		{
			m_owner.Chart.m_viewXY.m_listConstantLineSeries.Remove((ConstantLine)node);
		}
	}

	/// <summary>
	/// Render data, style and title are freed only when disposing, but the references are always
	/// cleared.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			DrawData.Dispose(m_ddLine);
			DrawData.Dispose(m_ddLegendIconLine);
			if (m_lineStyle != null)
			{
				m_lineStyle.Dispose();
			}
			if (m_title != null)
			{
				m_title.Dispose();
			}
		}
		m_ddLine = null;
		m_ddLegendIconLine = null;
		m_lineStyle = null;
		m_title = null;
		base.Dispose(disposing);
	}

	/// <summary>
	/// The old style is disposed before it is replaced. SetCurrentValue keeps any binding on the
	/// property.
	/// </summary>
	private void CreateLineStyle()
	{
		if (m_lineStyle != null)
		{
			m_lineStyle.Dispose();
		}
		m_lineStyle = new LineStyle(this);
		SetCurrentValue(LineStyleProperty, m_lineStyle);
	}

	protected override void CreateTitle()
	{
		base.CreateTitle();
		if (m_title != null)
		{
			m_title.Dispose();
		}
		m_title = new SeriesTitle(this, FontUsage.SeriesTitle);
		m_title.m_shadow.m_style = TextShadowStyle.Off;
		m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
		m_title.m_enumVertAlign = AlignmentVertical.Top;
		ChartTools.SetColorRD(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
		m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
		m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
		m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
		m_title.SetCurrentValue(TitleBase.ColorProperty, (m_title.m_color).ToPlatColor());
		SetCurrentValue(TitleProperty, m_title);
	}

	internal override bool IsTitleShownInLegendBox(out string title)
	{
		title = m_title.m_strTitleText;
		return m_bShowInLegendBox;
	}

	internal override ColorRD GetTitleTextColor()
	{
		return m_title.m_color;
	}

	internal override SeriesTitle GetTitle()
	{
		return m_title;
	}

	/// <summary>
	/// Render data is marked stale after deserialization, because the render fields are not
	/// serialized, and the title color is rebuilt from m_colorUI.
	/// </summary>
	[OnDeserialized]
	protected void OnDeserialized(StreamingContext context)
	{
		m_bFirstRender = true;
		m_title.m_color = (m_title.m_colorUI).ToColorRD();
	}

	/// <summary>
	/// A missing style or title is recreated. Axes are resolved from their stored indices only if
	/// they are unset and the index is 0 or above.
	/// </summary>
	internal override bool SetSubNodeOwners(IChartNodeInt owner)
	{
		bool changed = base.SetSubNodeOwners(owner);
		if (m_lineStyle == null)
		{
			CreateLineStyle();
		}
		else
		{
			changed |= m_lineStyle.SetSubNodeOwners(this);
		}
		if (m_title == null)
		{
			CreateTitle();
		}
		else
		{
			changed |= m_title.SetSubNodeOwners(this);
		}
		if (m_chart.IsValidRef(false))
		{
			if (m_axisX == null && m_iAssignXAxisIndex >= 0)
			{
				m_axisX = ((m_chart.m_viewXY.m_listXAxes != null) ? m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex] : null);
			}
			if (m_axisY == null && m_iAssignYAxisIndex >= 0)
			{
				m_axisY = ((m_chart.m_viewXY.m_listYAxes != null) ? m_chart.m_viewXY.m_listYAxes[m_iAssignYAxisIndex] : null);
			}
		}
		return changed;
	}

	private void SetTitle(SeriesTitle title)
	{
		SetMember(ref m_title, title, this, CreateTitle);
	}

	/// <summary>
	/// The previous style is disposed only when a different instance replaces it. Setting null
	/// creates a fresh default style.
	/// </summary>
	private void SetLineStyle(LineStyle lineStyle)
	{
		if (m_lineStyle != null && m_lineStyle != lineStyle)
		{
			m_lineStyle.Dispose();
		}
		m_lineStyle = lineStyle;
		if (m_lineStyle != null)
		{
			m_lineStyle.SetSubNodeOwners(this);
		}
		else
		{
			CreateLineStyle();
		}
	}

	/// <summary>
	/// Flag 32 is always sent on a real change. A handler that sets CancelRendering adds 32768.
	/// Equal values raise no event.
	/// </summary>
	private void SetValueInternal(double value)
	{
		bool changed = false;
		if (m_dValue != value)
		{
			changed = true;
		}
		m_dValue = value;
		if (changed)
		{
			uint sceneGraphUpdateFlags = 32u;
			bool cancelRendering = false;
			ValueChangedEventHandler valueChangedEventHandler = m_valueChanged;
			if (valueChangedEventHandler != null)
			{
				ValueChangedEventArgs valueChangedEventArgs = new ValueChangedEventArgs();
				valueChangedEventArgs.NewValue = m_dValue;
				valueChangedEventArgs.ConstantLine = this;
				valueChangedEventArgs.CancelRendering = cancelRendering;
				valueChangedEventHandler(this, valueChangedEventArgs);
				cancelRendering = valueChangedEventArgs.CancelRendering;
			}
			if (cancelRendering)
			{
				sceneGraphUpdateFlags |= 32768u;
			}
			InvalidateChart(sceneGraphUpdateFlags, null);
		}
	}

	public override void Clear()
	{
	}

	internal override void FreeDrawData(bool full = false)
	{
		if (m_title != null)
		{
			m_title.FreeDrawData();
		}
		DrawData.DisposeAndNull(ref m_ddLine);
		m_fLastRenderRectEndX = 0f;
		m_bFirstRender = true;
		base.FreeDrawData(full);
	}

	internal override void FreeLegendBoxIconData()
	{
		DrawData.DisposeAndNull(ref m_ddLegendIconLine);
		base.FreeLegendBoxIconData();
	}

	public override bool IsPositionOver(int x, int y, bool useDIP = false)
	{
		if (useDIP)
		{
			UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
		}
		return m_rectDraw.Contains(x, y);
	}

	protected override void SetItemDragStartPosition()
	{
		base.SetItemDragStartPosition();
		// The offset is taken between the hit rectangle top and the press Y position, so the line
		// does not jump to the cursor during the drag.
		m_dragOffsetY = (int)(m_rectDraw.Y - m_iMouseDownY);
	}

	internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus context, bool keepCursor, bool captured, bool processed)
	{
		if (!m_bVisible || !m_bUserInteraction)
		{
			return false;
		}
		bool result = base.InteractiveDeviceStateChanged(eventArgs, eventType, context, true, captured, processed);
		if (m_interactionState == UserInteractiveObject.InteractionState.Idle && m_enumPrevState == UserInteractiveObject.InteractionState.Idle)
		{
			return false;
		}
		// A press becomes a drag only after more than 5 pixels of Manhattan movement. Example: dx
		// 3 plus dy 3 makes 6, which starts a drag.
		if (m_bMouseMove && m_interactionState == UserInteractiveObject.InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved && (5 < Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)))
		{
			m_interactionState = UserInteractiveObject.InteractionState.Drag;
			SetItemDragStartPosition();
			result = true;
		}
		if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
		{
			result = true;
			if (m_axisY != null)
			{
				double val = 0.0;
				float halfWidth = 0f;
				if (m_lineStyle != null)
				{
					halfWidth = (float)(m_lineStyle.m_dWidth / 2.0);
				}
				// The pixel is shifted by the drag offset, half the line width and 1 before it is
				// converted to an axis value. If the conversion fails, Value is unchanged.
				if (m_axisY.CoordToValueNonDPI(m_iMouseY + m_dragOffsetY + halfWidth + 1f, out val))
				{
					Value = val;
				}
			}
			if (eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				if (!keepCursor)
				{
					SetChartCursor(MouseCursors.Default);
				}
				m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
				result = true;
			}
			else if (m_enumPrevState != UserInteractiveObject.InteractionState.Idle && eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				m_interactionState = UserInteractiveObject.InteractionState.Release;
				result = true;
			}
		}
		if (!keepCursor)
		{
			SetProperCursor();
		}
		return result;
	}

	public override void SetProperCursor()
	{
		Cursor cursor = MouseCursors.Default;
		// The HSplit cursor is shown only when the line is interactive, movable and not idle-out.
		if (m_bUserInteraction && m_bMouseMove && m_interactionState != UserInteractiveObject.InteractionState.Idle)
		{
			cursor = MouseCursors.HSplit;
		}
		else
		{
			cursor = MouseCursors.Default;
		}
		if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null)
		{
			m_chart.m_viewXY.SetChartCursor(cursor);
		}
	}

	internal static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		ConstantLine constantLine = (ConstantLine)sender;
		SeriesTitle seriesTitle = (SeriesTitle)e.NewValue;
		if (constantLine.m_title != seriesTitle)
		{
			constantLine.SetTitle(seriesTitle);
			constantLine.InvalidateChart(0u, null);
		}
	}

	internal static void OnLineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		ConstantLine constantLine = (ConstantLine)sender;
		LineStyle lineStyle = (LineStyle)e.NewValue;
		if (constantLine.m_lineStyle != lineStyle)
		{
			constantLine.SetLineStyle(lineStyle);
			constantLine.InvalidateChart(64u, null);
		}
	}

	internal static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		ConstantLine constantLine = (ConstantLine)sender;
		double newValue = (double)e.NewValue;
		if (constantLine.m_dValue != newValue)
		{
			constantLine.SetValueInternal(newValue);
		}
	}

	internal static void OnBehindChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		ConstantLine constantLine = (ConstantLine)sender;
		bool behind = (bool)e.NewValue;
		if (constantLine.m_bIsBehind != behind)
		{
			constantLine.m_bIsBehind = behind;
			constantLine.InvalidateChart(64u, null);
		}
	}

	internal static void OnAllowMoveByUserChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		((ConstantLine)sender).m_bMouseMove = (bool)e.NewValue;
	}

	protected override Freezable CreateInstanceCore()
	{
		return new ConstantLine();
	}

	/// <summary>
	/// Defaults are: Value 0, Behind false, AllowMoveByUser true. Title and LineStyle start null
	/// and are filled in by Construct.
	/// </summary>
	static ConstantLine()
	{
		TitleProperty = DependencyProperty.Register(jjkxj.mudtt(55011), typeof(SeriesTitle), typeof(ConstantLine), new PropertyMetadata(null, OnTitleChanged));
		LineStyleProperty = DependencyProperty.Register(jjkxj.mudtt(55722), typeof(LineStyle), typeof(ConstantLine), new PropertyMetadata(null, OnLineStyleChanged));
		ValueProperty = DependencyProperty.Register(jjkxj.mudtt(55716), typeof(double), typeof(ConstantLine), new PropertyMetadata((object)0.0, OnValueChanged));
		BehindProperty = DependencyProperty.Register(jjkxj.mudtt(55738), typeof(bool), typeof(ConstantLine), new PropertyMetadata((object)false, OnBehindChanged));
		AllowMoveByUserProperty = DependencyProperty.Register(jjkxj.mudtt(55729), typeof(bool), typeof(ConstantLine), new PropertyMetadata((object)true, OnAllowMoveByUserChanged));
	}
}
