/*
 * Builds and maintains the grid lines of a Smith axis: three base lines plus generated lines, kept
 * in two lists by kind. RegenerateLines rebuilds the line tree only after the radius or a spacing
 * setting changes. It steps from value to value and gives each new line a parent chosen so that
 * neighbouring lines keep enough pixel spacing. Update runs that step first, then updates and
 * clips every line in parallel against the viewport. Property setters only raise change flags, so
 * their effect appears at the next Update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.Charting.PointFloat;

internal class SmithGridLines
{
	internal AxisSmith Axis;

	private double m_spacingReduction;

	/// <summary>
	/// Indexed by Int(kind). RegenerateLines reads the last entries of each list as the nearest
	/// neighbours.
	/// </summary>
	internal List<SmithGridLine>[] Lines = new List<SmithGridLine>[2]
	{
		new List<SmithGridLine>(),
		new List<SmithGridLine>()
	};

	/// <summary>
	/// Created once and reused by each Reset. Index 0 has kind rbmfu; indexes 1 and 2 have kind
	/// rbmft.
	/// </summary>
	internal SmithGridLine[] BaseLines = new SmithGridLine[3];

	/// <summary>
	/// Extra line options per kind, indexed by Int(kind). A null entry yields no extra lines.
	/// </summary>
	internal IList<GridOptionsSmithExtraLine>[] ExtraLines = new IList<GridOptionsSmithExtraLine>[2];

	double m_radius = double.NaN;
	double m_referenceImpedance = double.NaN;
	bool m_radiusChanged = true;
	double m_divisionFactor = 2;
	double m_minSpacing = 80;
	int m_levelGap = 2;

	bool m_clipToViewport = true;
	bool m_normalized = false;
	/// <summary>
	/// Both change flags start true, so the first RegenerateLines builds the grid.
	/// </summary>
	bool m_settingsChanged = true;
	internal bool UpdateClipping = true;

	internal SmithGridLines(AxisSmith axis, double value = double.NaN)
	{
		Axis = axis;
		Reset(value);
	}


	/// <summary>
	/// Clears both lists, then places the base lines first: Lines[0] holds base 0, and Lines[1]
	/// holds bases 1 and 2. Base 1 takes -value. The parent walk in RegenerateLines relies on these
	/// first entries having no parent.
	/// </summary>
	internal void Reset(double value)
	{
		foreach (List<SmithGridLine> list in Lines)
		{
			list.Clear();
		}

		for (int i = 0; i < 3; ++i)
		{
			if(BaseLines[i] == null)
				BaseLines[i] = new SmithGridLine(this, i==0 ? tawep.rbmfu : tawep.rbmft, null, double.NaN, 0);
		}
		Lines[0].Add(BaseLines[0]);
		Lines[1].Add(BaseLines[1]);
		Lines[1].Add(BaseLines[2]);
		BaseLines[0].Value = value;
		BaseLines[1].Value = -value;
		BaseLines[2].Value = value;

		foreach (SmithGridLine line in BaseLines)
		{
			line.Update();
		}
	}

	

	internal double Radius
    {
		get
        {
			return m_radius;
        }
		set
        {
			if (m_radius != value)
            {
				m_radius = value;
				m_radiusChanged = true;
            }
        }
    }

	/// <summary>
	/// Affects only unnormalized labels, so a change while normalized does not force a rebuild.
	/// </summary>
	internal double ReferenceImpedance
    {
		get
        {
			return m_referenceImpedance;
        }
		set
        {
			if (m_referenceImpedance != value)
            {
				m_referenceImpedance = value;
				if (!m_normalized)
                {
					m_settingsChanged = true;
                }
            }
        }
    }

	

	internal double DivisionFactor
    {
		get
        {
			return m_divisionFactor;
        }
		set
        {
			if (m_divisionFactor != value)
            {
				m_divisionFactor = value;
				m_settingsChanged = true;
            }
        }
    }


	

	internal double SpacingReduction
    {
		get
        {
			return m_spacingReduction;
        }
		set
        {
			if (m_spacingReduction != value)
            {
				m_spacingReduction = value;
				m_settingsChanged = true;
            }
        }
    }

	internal double MinSpacing
    {
		get
        {
			return m_minSpacing;
        }
		set
        {
			if (m_minSpacing != value)
            {
				m_minSpacing = value;
				m_settingsChanged = true;
            }
        }
    }

	

	internal int LevelGap
    {
		get
        {
			return m_levelGap;
        }
		set
        {
			if (m_levelGap != value)
            {
				m_levelGap = value;
				m_settingsChanged = true;
            }
        }
    }

	

	/// <summary>
	/// Not a regeneration setting: it only changes how Clip trims lines on the next clipping pass.
	/// </summary>
	internal bool ClipToViewport
	{
		get
		{
			return m_clipToViewport;
		}
		set
		{
			if (m_clipToViewport != value)
			{
				m_clipToViewport = value;
			}
		}
	}



	internal bool Normalized
    {
		get
        {
			return m_normalized;
        }
		set
        {
			if (m_normalized != value)
            {
				m_normalized = value;
				m_settingsChanged = true;
            }
        }
    }

	

	/// <summary>
	/// Builds standalone lines from the options for one kind. They are not added to Lines and have
	/// no parent, so their end point is (1,0). Each option value passes through NormImg, and
	/// options marked not visible produce no line.
	/// </summary>
	internal List<SmithGridLine> CreateExtraLines(tawep kind, RectangleRD viewport)
	{
		List<SmithGridLine> result = new List<SmithGridLine>();
		if (ExtraLines[global::ElvaRo.Common.InternalExtensions.InternalExtensions.Int(kind)] != null)
        {
			foreach (GridOptionsSmithExtraLine extraLine in ExtraLines[global::ElvaRo.Common.InternalExtensions.InternalExtensions.Int(kind)])
            {
				SmithGridLine line = new SmithGridLine(this, kind, null, Axis.NormImg(extraLine.Value));
				
				if (extraLine.Visible)
				{
					line.GridOptions = (extraLine);
					line.Update();
					line.Clip(viewport);
					result.Add(line);
				}
			}
		}
		return result;
	}

	

	internal void AddLine(SmithGridLine line)
	{
		Lines[global::ElvaRo.Common.InternalExtensions.InternalExtensions.Int(line.Kind)].Add(line);
	}

	

	internal void Update(RectangleRD viewport)
	{
		// RegenerateLines runs before the counts are read, so the parallel pass also covers newly
		// created lines.
		var s = new { Viewport = viewport, Regenerated = RegenerateLines()  };
		int firstCount = Lines[0].Count;
		int count = firstCount + Lines[1].Count;
		System.Threading.Tasks.Parallel.For(0, count, global::ElvaRo.LCMultiThreading.Options, (i) =>
		{
			// Indexes below firstCount map to Lines[0]; the rest map to Lines[1]. Lines are
			// updated again only after a regeneration, while clipping runs whenever UpdateClipping
			// is set.
			SmithGridLine line = (i < firstCount) ? Lines[0][i] : Lines[1][i - firstCount];

			if (s.Regenerated)
			{
				line.Update();
			}
			if (UpdateClipping)
			{
				var clippedRec = s.Viewport;
				

				line.Clip(clippedRec);
			}
		}
		);
	}

	

	// Returns whether the lines were regenerated
	internal bool RegenerateLines()
	{
		if (Axis == null)
		{
			throw new Exception("Trying to update polar axis while it is null");
		}
		// Returns false without changing anything when neither the radius nor any setting changed.
		if (!m_radiusChanged && !m_settingsChanged)
        {
			return false;
        }


		// The start value is a third of MinSpacing in pixels, converted to a normalized real at
		// the current radius, rounded in absolute units, then normalized again.
		double value = Axis.NormReal(Math.Round(Axis.AbsReal(AxisSmithBase.RadToNormReal(m_minSpacing / 3.0, m_radius))));

		Reset(value);
		// When the spacing exceeds the radius only the base lines remain. The flags stay set, so
		// the next call rebuilds again.
		if (m_minSpacing > m_radius)
		{
			return false;
		}
		double previousValue = value;
		int level = 1;

		// Counts every pass whose value does not drop below the previous one, not only consecutive
		// passes; the seventh such pass throws.
		int catchInf = 0;
		while (true)
		{
			string valueStr = "";
			double limit = NextLimit(value);
			if (limit <= 0.0)
			{
				break;
			}
			value = PickDivisionValue(limit, value, ref valueStr);

			if (previousValue <= value)
            {
				if (catchInf++ > 5)
                {
					throw new Exception("Infinite loop");
				}
            }

			previousValue = value;

			// Each pass adds one line per list. The last line of Lines[i] serves as the neighbour,
			// and parents are searched in the list of the inverse kind.
			for (int i = 1; i >= 0; i--)
			{
				int neighbourIndex = Lines[i].Count - 1;
				SmithGridLine neighbour = Lines[i][neighbourIndex];
				List<SmithGridLine> list = Lines[global::ElvaRo.Common.InternalExtensions.InternalExtensions.InverseInt(neighbour.Kind)];
				
				int parentIndex = list.Count - 1;
				SmithGridLine parent = null;

				PointFloat point = PointFloat.NaN;
				// Walks the parents from newest to oldest. It stops at the first parent where the
				// new line's point would come closer than minDistance to the neighbour, or at a
				// root. It stops by index 0 at the latest, because each list starts with a base
				// line.
				while (parentIndex >= 0)
				{
					parent = list[parentIndex];
					point = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(parent.PointAt(value));
				
					if (parent.Parent == null)
					{
						break;
					}


					// With spacing 80, factor 2 and no reduction this is 40 pixels. It halves to
					// 20 when the neighbour's parent level is within LevelGap of the parent's
					// level.
					double minDistance = m_minSpacing / m_divisionFactor - m_spacingReduction;

				

					// Steps back to a neighbour whose parent has a lower level than the candidate
					// parent.
					while (neighbour.Parent != null && neighbour.Parent.Level >= parent.Level)
					{
						neighbourIndex--;
						neighbour = Lines[i][neighbourIndex];
					}
					if (neighbour.Parent != null && neighbour.Parent.Level + m_levelGap >= parent.Level)
					{
						minDistance = m_minSpacing / m_divisionFactor * 0.5 - m_spacingReduction;
					}
					PointFloat neighbourPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(neighbour.PointAt(parent.Value));
					if (point.rbgwf(neighbourPoint) < minDistance)
					{
						break;
					}
					parentIndex--;
				}

				// The crossing point becomes the new line's end point, in chart values.
				ChartPointFloat labelPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(point);
                Axis.m_View.CoordsToUCValue(ref labelPoint, false);

				SmithGridLine line = new SmithGridLine(this, global::ElvaRo.Common.InternalExtensions.InternalExtensions.Inverse(parent.Kind), parent, value, level);
				line.EndPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(labelPoint);

				line.ValueStr = valueStr;
				// The new line is updated first so its arc, points and angles exist for the
				// mirrored copy, which is added before the line itself.
				if (parent.Kind == tawep.rbmfu)
				{
					line.Update();
					parent.AddMirroredChild(line);
				}
				parent.AddChild(line);
			}
			level++;
		}
		m_radiusChanged = false;
		m_settingsChanged = false;
		return true;
	}

	


	/// <summary>
	/// Returns the larger of two candidates. One is the value MinSpacing pixels beyond the current
	/// one along the radius. The other is the imaginary value reached by stepping MinSpacing pixels
	/// from the axis point of the last Lines[1] line, in the direction of its label angle.
	/// </summary>
	private double NextLimit(double value)
	{
		double limit = AxisSmithBase.RadToNormReal(AxisSmithBase.NormRealToRad(value, m_radius) + m_minSpacing, m_radius);

		SmithGridLine last = Lines[1][Math.Max(Lines[1].Count - 1, 0)];


		PointFloat pt = PointFloat.FromAngle(Extensions.DegToRad(last.LabelAngle), (float)m_minSpacing);
		pt.Y *= -1; //Axis angle is -Y
		
		PointFloat pt2 = Axis.m_View.UCValueToCoord(last.AxisPoint, false) + pt;
		double limit2 = Axis.NormImg(Axis.CoordToValue(global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(pt2), false).ImgValue);

		return Math.Max(limit, limit2);
	}

	

	/// <summary>
	/// Turns a limit into a rounded grid value. span is the value range covered by stepping half a
	/// MinSpacing beyond the limit.
	/// </summary>
	private double PickDivisionValue(double limit, double previous, ref string label)
	{
		string valueStr = "";
		double result = double.NaN;
		double halfLimit = AxisSmithBase.RadToNormReal(AxisSmithBase.NormRealToRad(limit, m_radius) + 0.5 * m_minSpacing, m_radius);
		double current = limit;
		
		double half = halfLimit;

		if (!m_normalized)
        {
			current = Axis.AbsReal(current);
			half = Axis.AbsReal(half);
        }
		double span = Math.Abs(current - half);


		// The value snaps to 1 when 1.0 lies strictly between halfLimit and limit, or between
		// limit and previous. On unnormalized axes the label shows the reference impedance rounded
		// according to span. For example, impedance 50 and span 3 give a log of 0.48, so the label
		// is 50.
		if ((halfLimit < 1.0 && 1.0 < limit) || (limit < 1.0 && 1.0 < previous))
		{
			result = (limit = 1);
			double condVal = result;
			if (!m_normalized)
            {
				double Value = Axis.AbsReal(limit);
				double val = Math.Log10(span);

				condVal = Math.Round(Value, (int)Math.Floor(Math.Abs(val)) + 1);

				if (m_referenceImpedance >= 10)
				{
					if (val < 0)
					{
						condVal = Math.Round(m_referenceImpedance, (int)Math.Floor(Math.Abs(val)) + 1);
					}
                    else
                    {
						condVal = Math.Round(m_referenceImpedance);
					}
				}else
                {
					condVal = Math.Round(m_referenceImpedance, (int)Math.Floor(Math.Abs(val)) + 1);
				}
			}
			label += condVal.ToString();
		}
		else
		{
			// Above 10 the step is 5 times a power of ten: current 470 gives exponent 2.67, step
			// 50 and result 450. If that drops by more than 0.4 of span, the step becomes 2 times
			// a power of ten taken from span: span 30 gives step 20 and result 460.
			double exponent = Math.Log10(current);
			if (exponent > 1.0)
			{
				double step = Math.Pow(10.0, Math.Floor(exponent - 1.0)) * 5.0;
				result = Math.Floor(current / step) * step;
				if ((current - result) / span > 0.4)
				{
					exponent = Math.Log10(span);
					step = Math.Pow(10.0, Math.Floor(exponent)) * 2.0;
					result = Math.Floor(current / step) * step;
					valueStr = "2*";
				}
				valueStr = (valueStr + "No of divisions: " + span.ToString() + ", Value: " + step.ToString());
			}
			else if (!double.IsNaN(limit))
			{
				// Otherwise rounds to one more decimal than span's magnitude. Span 0.03 gives a
				// log of -1.52, so 2 decimals, which turns 0.4567 into 0.46.
				exponent = Math.Log10(span); 
				
				result = Math.Round(current, (int)Math.Floor(Math.Abs(exponent)) + 1);
				valueStr = "No of divisions: " + span.ToString() + ", Log 10 rate: " + exponent.ToString();

			}
			if(!m_normalized)
            {
				result = Axis.NormReal(result);
            }
		}
		// A NaN result is returned as 0.
		if (double.IsNaN(result)) 
		{
			return 0.0;
		}

		return result;
	}
}
