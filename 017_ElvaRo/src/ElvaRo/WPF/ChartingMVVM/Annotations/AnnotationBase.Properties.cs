/*
 * Connects the annotation to the chart's tree of child nodes and to the WPF dependency-property
 * system. SetSubNodeOwners and ChildPropertyChanged pass ownership down to the child style and
 * coordinate objects and pass their changes up, dropping cached draw data on the way.
 * recalcAutoSize works out a target size from the text rows and an image rectangle. Each static
 * on...Changed handler copies a new property value into a private m_ field, either directly or
 * through a Set... method, and then invalidates the chart, returning early when the value has not
 * changed. Coercion helpers clamp or override incoming values, and the CLR wrappers only read and
 * write the dependency properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
	/// <summary>
	/// Annotations are small shapes or text drawn in Chart area.
	/// <para>- Main types of annotations are TextBox, Callout, Arrow, Legend.</para>
	/// <para>- Annotations can be dragged with a mouse or unlimited number of keyboard keys with SpecifySecondaryDragging method.</para>
	/// <para>- Mouse dragging is by default enabled for anchor, location and target.</para>
	/// <para>- Annotations can be in 'Selected' state, which allows to adjust anchor(in-chart mouse), resize (nibs) and rotate (secondary dragging).</para>
	/// </summary>
	public abstract partial class AnnotationBase : DraggableObject, IDDContainer
	{
		/// <summary>
		/// Runs the base ownership pass with nodeWaitFor, then makes this annotation the owner of
		/// each child object that is not null. The boolean results are ORed, so the method returns
		/// true if the base or any single child reported true.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt nodeWaitFor)
		{
			// The base result starts the accumulator, so a true from the base alone still leads to
			// the FreeDrawData call below.
			bool b = base.SetSubNodeOwners(nodeWaitFor);
			// Each child gets this annotation as its owner, not nodeWaitFor. Null children are
			// skipped, so an annotation with no fill or shadow set still passes through.
			if(this.m_sizeScreenCoords != null)
				b |= this.m_sizeScreenCoords.SetSubNodeOwners(this);
			if(this.m_pnLocationScreenCoords != null)
				b |= this.m_pnLocationScreenCoords.SetSubNodeOwners(this);
			if(this.m_pnAnchor != null)
				b |= this.m_pnAnchor.SetSubNodeOwners(this);
			if(this.m_fill != null)
				b |= this.m_fill.SetSubNodeOwners(this);
			if(this.m_lineStyleBorder != null)
				b |= this.m_lineStyleBorder.SetSubNodeOwners(this);
			if(this.m_lineStyleArrow != null)
				b |= this.m_lineStyleArrow.SetSubNodeOwners(this);
			if(this.m_shadow != null)
				b |= this.m_shadow.SetSubNodeOwners(this);
			if(this.m_textStyle != null)
				b |= this.m_textStyle.SetSubNodeOwners(this);
			if(this.m_pnLocationRelativeOffset != null)
				b |= this.m_pnLocationRelativeOffset.SetSubNodeOwners(this);
			if(this.m_nibStyle != null)
				b |= this.m_nibStyle.SetSubNodeOwners(this);
			if(this.m_targetScreenCoord != null)
				b |= this.m_targetScreenCoord.SetSubNodeOwners(this);
			// Cached drawing data is released only when something reported true; the result is
			// also returned so callers higher up can react in the same way.
			if(b)
				FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
			return b;
		}

		/// <summary>
		/// Receives change notices from child objects such as fill, shadow or text style, and
		/// passes each one on to the base class.
		/// </summary>
		internal override void ChildPropertyChanged(object obj, object attr, uint level, string name)
		{
			// Only a text-style change clears the cached text rectangle and frees draw data here.
			// Other children's changes just pass through to the base.
			if(obj == this.m_textStyle)
			{
				//  make recalc size
				this.m_rectText = RectangleRD.Empty;
				FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
			}
			// The annotation itself is passed as the source object, not the child, so whatever
			// handles this higher up sees the annotation as the thing that changed.
			base.ChildPropertyChanged(this, attr, level, name);
		}

		//  Called by Annotation Reset methods and SetByUser ...
		internal void recalcAutoSize(RectangleRD sizeImage, ref ElvaRo.WPF.ChartingMVVM.SizeFloat szSizeTarget)
		{
			// With null or empty text the row array stays null and iRows stays 0. The loop below
			// is then skipped and the else branch sizes from padding and the image only.
			int iRows = 0;
			this.m_sRowStrings = null;

			if(!(String.IsNullOrEmpty(this.m_strText)))
			{
				// StringSplitOptions.None keeps empty rows, so "a\n\nb" yields three rows and the
				// blank middle row still counts toward iRows.
				this.m_sRowStrings = this.m_strText.Split(new string[] {Environment.NewLine, "\r", "\n", "\r\n"}, StringSplitOptions.None);
				iRows = this.m_sRowStrings.Length;
			}

			float fMaxTextWidth = 0;
			int iLongestRow = 0;
			float fTextHeight = 0;
			for(int i = 0; i < iRows; i++)
			{
				// The rectangle that amxcp returns for a row supplies that row's Width and Height.
				// fTextHeight keeps only the height of the last row measured, and the sizing below
				// uses that value.
				RectangleRD rc = m_chart.amxcp(this.m_sRowStrings[i], m_textStyle.m_fontIndexer);
				fTextHeight = rc.Height;
				// When the text is not centred, the widest row alone decides the width. When it is
				// centred, each row's width is weighted by its index times the row height.
				if(m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
				{
					//  Only widest width is needed
					if(rc.Width > fMaxTextWidth)
						fMaxTextWidth = rc.Width;
				}
				else
				{
					// Worked example with row height 10 and widths 50 then 40. Row 0 gives 50+0 >=
					// 0+0, so it is taken (max 50, longest 0). Row 1 gives 40+10 >= 50+0, which is
					// 50 >= 50, so it is taken too (max 40, longest 1). Because the test uses >=,
					// ties go to the later row.
					if(rc.Width + fTextHeight * i >= fMaxTextWidth + fTextHeight * iLongestRow)
					{
						fMaxTextWidth = rc.Width;
						iLongestRow = i;
					}
				}
			}
			// A single row sizes from the image rectangle, not the measured text, and makes a
			// square. For an image of 20x10 with padding 4: Width = 20+10+8 = 38 and Height = 38.
			if(iRows == 1)
			{
				szSizeTarget.Width = sizeImage.Width + sizeImage.Height + 2 * this.m_iAutoSizePadding;
				szSizeTarget.Height= szSizeTarget.Width;
			}
			else
			{
				// This branch also handles zero rows. With empty text fMaxTextWidth and
				// fTextHeight stay 0, so non-centred text gives Width = image height + 2*padding
				// and centred text gives Width = Height = 2*padding.
				if(m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
				{
					// Example with rows 50 and 40 wide, image height 10 and padding 4: Width =
					// 50+10+8 = 68 and Height = 68+8 = 76.
					szSizeTarget.Width = fMaxTextWidth + sizeImage.Height + 2 * this.m_iAutoSizePadding;
					szSizeTarget.Height= szSizeTarget.Width + 2 * this.m_iAutoSizePadding;
				}
				else
				{
					// The row-index factor is 2 when the longest row is row 1, otherwise the index
					// itself, so row 0 adds nothing. From the loop example (max 40, longest 1,
					// height 10, padding 4): Width = 40+20+8 = 68 and Height = 78.
					szSizeTarget.Width = fMaxTextWidth+fTextHeight*(iLongestRow == 1 ? 2 : iLongestRow) + 2 * this.m_iAutoSizePadding;
					szSizeTarget.Height= szSizeTarget.Width + fTextHeight;
				}
			}
		}

		public override string ToString()
		{
			string strToString = "";
			return strToString;
		}

		#region "Events"

		/// <summary>
		/// These are field-like events, so each stays null until a handler subscribes. Code that
		/// raises them must check for null first.
		/// </summary>
		[Description("Anchor has been adjusted by user.")]
		public event AnnotationBase.AnchorAdjustedByUserEventHandler AnchorAdjustedByUser;
		[Description("Location relative screen coordinate offset has been changed by user.")]
		public event AnnotationBase.LocationRelativeOffsetChangedByUserEventHandler LocationRelativeOffsetChangedByUser;
		[Description("Location screen coordinates have been changed by user.")]
		public event AnnotationBase.LocationScreenCoordinatesChangedByUserEventHandler LocationScreenCoordinatesChangedByUser;
		[Description("Annotation has been rotated by user.")]
		public event AnnotationBase.RotatedByUserEventHandler RotatedByUser;

		#endregion

		#region "Dependency property change handlers"

		/// <summary>
		/// Every handler below follows the same pattern: cast the sender, compare the new value
		/// with the cached m_ field, return early if they match, store the value and call
		/// InvalidateChart. The early return stops a redraw when the value is set to what it
		/// already is.
		/// </summary>
		internal static void onVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			// Unboxing throws InvalidCastException unless the property holds a bool, so the
			// registered property type must match this cast.
			bool bVal = (bool)e.NewValue;
			if(ann.m_bVisible.Equals(bVal))
				return;
			ann.m_bVisible = bVal;

			ann.InvalidateChart(0, null);
		}
		internal static void onArrowBeginWidthMultiplicatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			float dblVal = (float)e.NewValue;

			// This is an exact float comparison. Any value that differs even slightly passes and
			// triggers a redraw.
			if(dblVal == ann.m_fArrowBeginWidthMultiplicator)
				return;

			ann.m_fArrowBeginWidthMultiplicator = dblVal;
			ann.InvalidateChart(0, null);
		}
		internal static void onArrowEndWidthMultiplicatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			float dblVal = (float)e.NewValue;

			if(dblVal == ann.m_fArrowEndWidthMultiplicator)
				return;

			ann.m_fArrowEndWidthMultiplicator = dblVal;
			ann.InvalidateChart(0, null);
		}
		internal static void onAnnotationStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			AnnotationStyle val = (AnnotationStyle) e.NewValue;
			if(ann.m_style.Equals(val))
				return;

			ann.m_style = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onAnnotationNibStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			AnnotationNibStyle val = (AnnotationNibStyle) e.NewValue;
			if(ann.m_nibStyle == val)
				return;

			// Nib style, anchor, location, target, offset, text, text style, size, fill, shadow
			// and line styles all go through Set... methods instead of plain assignment. This
			// keeps the child-object handling that those methods do.
			ann.SetNibStyle(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onAnnotationAnchorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			PointDoubleXY val = (PointDoubleXY) e.NewValue;
			if(ann.m_pnAnchor == val)
				return;

			ann.SetAnchor(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			// The value of the Selected property is cached in m_bKeepCurrentState, not in a field
			// named after Selected.
			if(ann.m_bKeepCurrentState == val)
				return;

			ann.m_bKeepCurrentState = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onLocationScreenCoordsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			PointDoubleXY val = (PointDoubleXY) e.NewValue;
			if(ann.m_pnLocationScreenCoords == val)
				return;

			ann.SetLocationScreenCoords(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onLocationCoordinateSystemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			CoordinateSystem val = (CoordinateSystem) e.NewValue;
			if(ann.m_locationCoordSystem.Equals(val))
				return;

			ann.m_locationCoordSystem = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onTargetCoordinateSystemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			AnnotationTargetCoordinates val = (AnnotationTargetCoordinates) e.NewValue;
			if(ann.m_targetCoordSystem.Equals(val))
				return;

			ann.m_targetCoordSystem = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onTargetScreenCoordsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			PointDoubleXY val = (PointDoubleXY) e.NewValue;
			if(ann.m_targetScreenCoord == val)
				return;

			ann.SetTargetScreenCoords(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onLocationRelativeOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			PointDoubleXY val = (PointDoubleXY) e.NewValue;
			if(ann.m_pnLocationRelativeOffset == val)
				return;

			ann.SetLocationRelativeOffset(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onTextStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			AnnotationTextStyle val = (AnnotationTextStyle) e.NewValue;
			if(ann.m_textStyle == val)
				return;

			ann.SetTextStyle(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onSizeScreenCoordsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			SizeDoubleXY val = (SizeDoubleXY) e.NewValue;
			if(ann.m_sizeScreenCoords == val)
				return;

			ann.SetSizeScreenCoords(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onArrowStyleBeginChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			ArrowStyle arrow = (ArrowStyle) e.NewValue;
			// The previous begin style is still in m_arrowStyleBegin when DisposeAuxBuffers runs;
			// the new value is stored only afterwards.
			if(ann.m_arrowStyleBegin == arrow)
				return;

			// DisposeAuxBuffers runs before the field is overwritten, so it still sees the
			// previous begin style.
			ann.DisposeAuxBuffers();
			ann.m_arrowStyleBegin = arrow;
			ann.InvalidateChart(0, null);
		}
		internal static void onArrowStyleEndChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			ArrowStyle arrow = (ArrowStyle) e.NewValue;
			if(ann.m_arrowStyleEnd == arrow)
				return;

			// This follows the same order as the begin-style handler: auxiliary buffers are
			// disposed while the old end style is still stored.
			ann.DisposeAuxBuffers();
			ann.m_arrowStyleEnd = arrow;
			ann.InvalidateChart(0, null);
		}
		internal static void onArrowEndAspectRatioChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			double val = (double)e.NewValue;
			if(ann.m_dArrowEndAspectRatio == val)
				return;

			ann.m_dArrowEndAspectRatio = val;
			// The square root is cached together with the ratio, so both must always be updated
			// together. A ratio of 4 caches 2, and a negative ratio makes Math.Sqrt return NaN.
			ann.m_dArrowEndSqrtAspectRatio = Math.Sqrt(ann.m_dArrowEndAspectRatio);

			ann.InvalidateChart(0, null);
		}
		internal static void onAllowRotateByMouseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			if(ann.m_bAllowRotateByMouse == val)
				return;

			ann.m_bAllowRotateByMouse = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onAllowAnchorAdjustByMouseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			// Besides storing the flag, this handler keeps m_bAllowSecondaryDragging in step as
			// the combination of the anchor and target mouse permissions.
			if(ann.m_bAllowAnchorAdjustByMouse == val)
				return;

			ann.m_bAllowAnchorAdjustByMouse = val;

			//  Set up secondary dragging state!
			if(val)
			{
				// Turning anchor adjustment on adds Anchor to whatever is already allowed: None
				// becomes Anchor and Target becomes AnchorAndTarget. Anchor and AnchorAndTarget
				// stay as they are.
				if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.None)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Anchor;
				else if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Target)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;
			}
			//  AnchorAdjust(by mouse) set to false!
			else
			{
				// Turning it off removes only the Anchor part: Anchor becomes None and
				// AnchorAndTarget becomes Target. A lone Target is left untouched.
				if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.None;
				else if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Target;
			}

			ann.InvalidateChart(0, null);
		}
		internal static void onAllowResizeByMouseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			if(ann.m_bAllowResizeByMouse == val)
				return;

			ann.m_bAllowResizeByMouse = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onAllowTargetMoveByMouseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			if(ann.m_bAllowTargetMoveByMouse == val)
				return;

			// This mirrors the anchor handler for Target. For example, with both permissions on
			// (AnchorAndTarget), turning target move off leaves Anchor.
			ann.m_bAllowTargetMoveByMouse = val;

			//  Set up secondary dragging state!
			if(val)
			{
				// Enabling adds Target: None becomes Target and Anchor becomes AnchorAndTarget.
				// Values that already include Target do not change.
				if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.None)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Target;
				else if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;
			}
			//  TargetMove(by mouse) set to false!
			else
			{
				if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Target)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.None;
				else if(ann.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
					ann.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Anchor;
			}

			ann.InvalidateChart(0, null);
		}
		internal static void onFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			Fill fl = (Fill) e.NewValue;
			if(ann.m_fill == fl)
				return;

			ann.SetFill(fl);
			ann.InvalidateChart(0, null);
		}
		internal static void onShadowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			Shadow obj = (Shadow) e.NewValue;
			if(ann.m_shadow == obj)
				return;

			ann.SetShadow(obj);
			ann.InvalidateChart(0, null);
		}
		internal static void onStyleBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			LineStyle style = (LineStyle) e.NewValue;
			if(ann.m_lineStyleBorder == style)
				return;

			ann.SetBorderLineStyle(style);
			ann.InvalidateChart(0, null);
		}
		internal static void onBorderVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			if(ann.m_bBorderVisible == val)
				return;

			ann.m_bBorderVisible = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onStyleArrowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			LineStyle style = (LineStyle) e.NewValue;
			if(ann.m_lineStyleArrow == style)
				return;

			ann.SetArrowLineStyle(style);
			ann.InvalidateChart(0, null);
		}
		internal static void onTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			string val = (string) e.NewValue;
			// Strings are compared by value here, so setting identical text again does not call
			// SetText or redraw.
			if(ann.m_strText == val)
				return;

			ann.SetText(val);
			ann.InvalidateChart(0, null);
		}
		internal static void onAutoSizePaddingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			int val = (int)e.NewValue;
			if(ann.m_iAutoSizePadding == val)
				return;

			ann.m_iAutoSizePadding = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onAngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			double val = (double)e.NewValue;
			if(ann.m_dAngle == val)
				return;

			ann.m_dAngle = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onCornerRoundRadiusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			int val = (int)e.NewValue;
			if(ann.m_iCornerRoundRadius == val)
				return;

			ann.m_iCornerRoundRadius = val;
			ann.InvalidateChart(0, null);
		}
		internal static void onLayerGroupingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AnnotationBase ann = (AnnotationBase)sender;

			bool val = (bool)e.NewValue;
			if(ann.m_bLayerGrouping == val)
				return;

			ann.m_bLayerGrouping = val;
			ann.InvalidateChart(0, null);
		}

		#endregion

		#region "property value coercion"

		/// <summary>
		/// Accepts the value only if it is at least 1e-6, so zero and negative widths fail. The
		/// boxed value must be a double or the unboxing throws.
		/// </summary>
		internal static bool isArrowWidthMultiplicatorCoercionCheck(object param)
		{
			double dblParam = (double) param;
			return 1e-6 <= dblParam;
		}
		internal static bool isOffsetCoercionCheck(object param)
		{
			int iParam = (int) param;
			// Zero is accepted and only negative ints fail.
			return 0 <= iParam;
		}
		internal static bool isMinLengthCoercionCheck(object param)
		{
			int iParam = (int) param;
			// The minimum is 1, so 0 fails along with negative values.
			return 1 <= iParam;
		}
		/// <summary>
		/// Clamps from below and leaves large values as they are. For example, 5e-7 becomes 1e-6
		/// and 2.5 stays 2.5. The result is returned boxed as a double.
		/// </summary>
		internal static Object coerceToMinArrowWidthMultiplicator(DependencyObject obj, Object value)
		{
			double dblVal = (double) value;

			if(dblVal < 1e-6)
				dblVal = 1e-6;

			return dblVal;
		}
		/// <summary>
		/// Forces rotation by mouse off for an AnnotationXY whose sizing is AxisValuesBoundaries,
		/// whatever value was requested. Every other annotation keeps the requested value.
		/// </summary>
		internal static Object coerceToAllowRotateByMouse(DependencyObject target, Object baseValue)
		{
			AnnotationBase ann = (AnnotationBase) target;
			bool bVal = (bool) baseValue;

			if(ann is AnnotationXY)
			{
				// The coercion reads m_sizing directly, so a later change to m_sizing does not
				// re-coerce this property on its own.
				if(((AnnotationXY)ann).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
					return false;
			}

			return bVal;
		}
		/// <summary>
		/// Negative ints are raised to 0 and others pass unchanged. For example, -3 becomes 0 and 7
		/// stays 7.
		/// </summary>
		internal static Object coerceToMinZero(DependencyObject target, Object baseValue)
		{
			int iVal = (int) baseValue;

			if(iVal < 0)
				iVal = 0;

			return iVal;
		}
		/// <summary>
		/// For an AnnotationXY sized by AxisValuesBoundaries the value is replaced with 0.0; every
		/// other annotation keeps the requested double.
		/// </summary>
		internal static Object coerceToZeroIfAxisValueSizing(DependencyObject target, Object baseValue)
		{
			AnnotationBase ann = (AnnotationBase) target;
			double dblVal = (double) baseValue;

			if(ann is AnnotationXY)
			{
				if(((AnnotationXY)ann).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
					return 0.00;
			}
			return dblVal;
		}
		/// <summary>
		/// Values below 1 are raised to 1. For example, 0 and -5 both become 1, and 4 stays 4.
		/// </summary>
		internal static Object coerceToMinOne(DependencyObject target, Object baseValue)
		{
			AnnotationBase ann = (AnnotationBase) target;
			int iVal = (int) baseValue;

			if(iVal < 1)
				iVal = 1;

			return iVal;
		}

		#endregion

		#region "dependency properties"

		/// <summary>
		/// Gets annotations Size. This is a dependency property.
		/// </summary>
		[Description("Gets annotations Size. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.SizeFloat Size
		{
			// There is only a getter, so no public CLR setter exists for the size. Any value must
			// be set through SizeProperty itself.
			get
			{
				return (SizeFloat)GetValue(SizeProperty);
			}
		}
		/// <summary>
		/// Gets and sets annotation visible state. This is a dependency property.
		/// </summary>
		[Description("Gets and sets annotation visible state. This is a dependency property.")]
		public bool Visible
		{
			// Like every wrapper below, this one only calls GetValue or SetValue. WPF bindings and
			// direct SetValue calls skip the wrapper, so any logic must go in the change handlers
			// or coercion callbacks, not here.
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}

		/// <summary>
		/// Gets and sets annotation ArrowBeginWidthMultiplicator value. This is a dependency property.
		/// </summary>
		[Description("Gets and sets annotation ArrowBeginWidthMultiplicator value. This is a dependency property.")]
		public float ArrowBeginWidthMultiplicator
		{
			get
			{
				return (float)GetValue(ArrowBeginWidthMultiplicatorProperty);
			}
			set
			{
				SetValue(ArrowBeginWidthMultiplicatorProperty, value);
			}
		}

		/// <summary>
		/// Gets and sets annotation ArrowEndWidthMultiplicator value. This is a dependency property.
		/// </summary>
		[Description("Gets and sets annotation ArrowEndWidthMultiplicator value. This is a dependency property.")]
		public float ArrowEndWidthMultiplicator
		{
			get
			{
				return (float)GetValue(ArrowEndWidthMultiplicatorProperty);
			}
			set
			{
				SetValue(ArrowEndWidthMultiplicatorProperty, value);
			}
		}

		/// <summary>
		/// Gets and sets style of the main layout of annotation. This is a dependency property.
		/// </summary>
		[Description("Gets and sets style of the main layout of annotation. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.AnnotationStyle Style
		{
			get
			{
				return (AnnotationStyle)GetValue(StyleProperty);
			}
			set
			{
				SetValue(StyleProperty, value);
			}
		}

		/// <summary>
		/// Gets and sets nib style. Appearance of the user-interactive nibs. This is a dependency property.
		/// </summary>
		[Description("Gets and sets nib style. Appearance of the user-interactive nibs. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationNibStyle NibStyle
		{
			get
			{
				return (AnnotationNibStyle)GetValue(NibStyleProperty);
			}
			set
			{
				SetValue(NibStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets location where the anchor point is placed, within the control. This is a dependency property.
		/// </summary>
		[Description("Gets or sets location where the anchor point is placed, within the control. This is a dependency property.")]
		public PointDoubleXY Anchor
		{
			get
			{
				return (PointDoubleXY)GetValue(AnchorProperty);
			}
			set
			{
				SetValue(AnchorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if annotation is in 'Selected' state, allowing resizing, rotating and anchor adjustment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if annotation is in 'Selected' state, allowing resizing, rotating and anchor adjustment. This is a dependency property.")]
		[DefaultValue(false)]
		public bool Selected
		{
			get
			{
				return (bool)GetValue(SelectedProperty);
			}
			set
			{
				SetValue(SelectedProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets location as screen coordinates (pixels). This is a dependency property.
		/// </summary>
		[Description("Gets or sets location as screen coordinates (pixels). This is a dependency property.")]
		public PointDoubleXY LocationScreenCoords
		{
			get
			{
				return (PointDoubleXY)GetValue(LocationScreenCoordsProperty);
			}
			set
			{
				SetValue(LocationScreenCoordsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets location coordinate system. This is a dependency property.
		/// </summary>
		[Description("Gets or sets location coordinate system. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.CoordinateSystem LocationCoordinateSystem
		{
			get
			{
				return (CoordinateSystem)GetValue(LocationCoordinateSystemProperty);
			}
			set
			{
				SetValue(LocationCoordinateSystemProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets target coordinate system. This is a dependency property.
		/// </summary>
		[Description("Gets or sets target coordinate system. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.AnnotationTargetCoordinates TargetCoordinateSystem
		{
			get
			{
				return (AnnotationTargetCoordinates)GetValue(TargetCoordinateSystemProperty);
			}
			set
			{
				SetValue(TargetCoordinateSystemProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets screen coordinates. Target is the point that the arrow or callout tip points to. This is a dependency property.
		/// </summary>
		[Description("Gets or sets screen coordinates. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
		public PointDoubleXY TargetScreenCoords
		{
			get
			{
				return (PointDoubleXY)GetValue(TargetScreenCoordsProperty);
			}
			set
			{
				SetValue(TargetScreenCoordsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets location offset in pixels, relative to location. This is a dependency property.
		/// </summary>
		[Description("Gets or sets location offset in pixels, relative to location. This is a dependency property.")]
		public PointDoubleXY LocationRelativeOffset
		{
			get
			{
				return (PointDoubleXY)GetValue(LocationRelativeOffsetProperty);
			}
			set
			{
				SetValue(LocationRelativeOffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets text style. Appearance of the text. This is a dependency property.
		/// </summary>
		[Description("Gets or sets text style. Appearance of the text. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationTextStyle TextStyle
		{
			get
			{
				return (AnnotationTextStyle)GetValue(TextStyleProperty);
			}
			set
			{
				SetValue(TextStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets size as screen coordinates. This is a dependency property.
		/// </summary>
		[Description("Gets or sets size as screen coordinates. This is a dependency property.")]
		public SizeDoubleXY SizeScreenCoords
		{
			get
			{
				return (SizeDoubleXY)GetValue(SizeScreenCoordsProperty);
			}
			set
			{
				SetValue(SizeScreenCoordsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets lead arrow style, in the beginning of line. This is a dependency property.
		/// </summary>
		[Description("Gets or sets lead arrow style, in the beginning of line. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.ArrowStyle ArrowStyleBegin
		{
			get
			{
				return (ArrowStyle)GetValue(ArrowStyleBeginProperty);
			}
			set
			{
				SetValue(ArrowStyleBeginProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets lead arrow style, in Target location. This is a dependency property.
		/// </summary>
		[Description("Gets or sets lead arrow style, in Target location. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.ArrowStyle ArrowStyleEnd
		{
			get
			{
				return (ArrowStyle)GetValue(ArrowStyleEndProperty);
			}
			set
			{
				SetValue(ArrowStyleEndProperty, value);
			}
		}

		#endregion
	}
}
