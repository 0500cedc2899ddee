/*
 * Grid line settings for chart views, in a small hierarchy: GridOptions keeps visibility, color,
 * pattern and pattern scale; GridOptionsRound adds line width and a label color;
 * GridOptionsAngular adds nothing; GridOptionsSmith adds a list of custom grid lines, a line
 * source, label visibility and a dirty flag for cached grid lines. Each color is kept as a
 * serialized Color plus a NonSerialized ColorRD, and each class rebuilds its own ColorRD in an
 * OnDeserialized method. Changes flow up through ExecPropertyChanged: the Smith override marks its
 * caches dirty, the GridOptions override marks a polar axis owner's grid draw data dirty, and then
 * the base class is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;


namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Grid options.
	/// </summary> 
    [Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Grid options.")]
	public class GridOptions : ChartNode, IGridOptions
	{
		#region Fieldz

        internal bool m_bVisible = true;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal Color m_colorUI;
        /// <summary>
        /// Never below 1, because the PatternScale setter clamps smaller values.
        /// </summary>
        internal int m_iPatternScale = 1;
		#region disposables
		#region Color field
		/// <summary>
		/// A separate field.
		/// </summary>
		[NonSerialized]internal ColorRD m_color = ColorRD.White;
		#endregion
		#endregion

		#endregion
        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        public GridOptions() : this(null)
		{}


			
		/// <summary>
        /// GridOptions.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public GridOptions(IChartNode owner)
            : base(owner)
		{
			#region Color field
		// The call receives m_color's white initializer as the value, with both fields of the
		// color pair passed by reference.
		ChartTools.AssignColor(ref m_color, m_color, ref	this . m_colorUI);
		#endregion
		}


		#region Disposal

        #region improved disposal 2
        /// <summary>
        /// Keeps the UI color and its ColorRD copy in step without notifying; the Color setter
        /// notifies afterwards, while deserialization does not.
        /// </summary>
        private void InternalSetColor(Color value)
		{
			
			m_colorUI = value;
			m_color = ChartExtensions.ColorToRD(m_colorUI);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
        #endregion improved disposal 2	

		#endregion
		#region Serialization
		/// <summary>
		/// m_color is NonSerialized, so it is recomputed from the restored m_colorUI.
		/// </summary>
		[OnDeserialized()]
		private void m_OnDeserializedMethod(StreamingContext notUsed)
		{
			this.InternalSetColor(this.m_colorUI);
		}
		#endregion
		#region internal indexed implementations
        internal override void ExecPropertyChanged(object sender, object node, uint chng, string info)
        {

			// A polar axis owner marks its grid draw data dirty on any grid change, so it is
			// rebuilt on the next draw.
			if (m_Parent != null && m_Parent is ElvaRo.WinForms.Charting.Axes.AxisPolarBase)
			{
				(m_Parent as ElvaRo.WinForms.Charting.Axes.AxisPolarBase).m_bIsGridDrawDataDirty = true;
			}
		
			// The sender argument is replaced by this, while node, change flags and info pass
			// through unchanged.
			base.ExecPropertyChanged(this, node, chng, info);
        }

		#endregion
		#region ToString
		/// <summary>
		/// String representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
        #endregion
        #region Properties

        /// <summary>
        /// Is grid visible or not.
        /// </summary>
        [Description("Is grid visible or not.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                // Visible, Color and Pattern notify on every set, even when the value is
                // unchanged.
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Line color.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Line color.")]
		public Color Color
		{
			get { return m_colorUI; }
			set 
			{
				this.InternalSetColor(value);
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}
       
        /// <summary>
        /// Line pattern.
        /// </summary>
        [Description("Line pattern.")]
        public LinePattern Pattern
        {
            get { return m_enumPattern; }
            set
            {
                m_enumPattern = value;
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Pattern scale.
        /// </summary>
        [Description("Pattern scale.")]
        public int PatternScale
        {
            get { return m_iPatternScale; }
            set
            {
                // Clamps to a minimum of 1: a value of 0 or -3 is stored as 1, while 4 stays 4.
                m_iPatternScale = Math.Max(value, 1);
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }
            
        #endregion
    }



    /// <summary>
	/// Grid options for angular grid.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Grid options for angular grid.")]
    public class GridOptionsAngular : GridOptionsRound
    {
        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        public GridOptionsAngular() { }


        /// <summary>
        /// GridOptionsAngular.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public GridOptionsAngular(IChartNode owner)
            : base(owner)
        {
            
        }
    }


    /// <summary>
	/// Grid options of round views.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Grid options of round views.")]
    public class GridOptionsRound : GridOptions
    {
        #region Static

        private const string m_colDefaultLabelColorName = "White";
        #endregion


        /// <summary>
        /// Serialized half of the label color pair; m_colLabelColor below is its NonSerialized
        /// ColorRD copy.
        /// </summary>
        internal Color m_colLabelColorUI;
        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        public GridOptionsRound() : this(null) { }


        #region Fields
        #region disposables
        #region LabelsColor field
        [NonSerialized]internal ColorRD m_colLabelColor = ColorRD.FromArgb(-1);
        #endregion
        #endregion

        /// <summary>
        /// Kept above zero by the LineWidth setter.
        /// </summary>
        internal double m_dLineWidth = 1.0;
        #endregion

        /// <summary>
        /// GridOptionsRound.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public GridOptionsRound(IChartNode owner)
            : base(owner)
        {
            #region LabelsColor field
        // The direction here is the reverse of the other colors: the UI label color is converted
        // from the ColorRD initializer.
        this.m_colLabelColorUI = ChartExtensions.ToColor(m_colLabelColor);
        #endregion
        }


		#region ImplementationCode

        /// <summary>
        /// Returns true only when the color really changes, after updating both halves of the pair;
        /// LabelsColor uses the result to skip notification for an unchanged value.
        /// </summary>
        private bool SetLabelsColor(Color value)
        {
			if (m_colLabelColorUI != value) 
			{
				m_colLabelColorUI = value;
				m_colLabelColor = ChartExtensions.ColorToRD(m_colLabelColorUI);
				return true;
			} 
			else 
			{
				return false;
			}
        }
		#region Serialization
		/// <summary>
		/// Rebuilds only the label ColorRD; GridOptions has its own callback for the line color.
		/// </summary>
		[OnDeserialized()]
		private void m_OnDeserializedMethod(StreamingContext notUsed)
		{
			m_colLabelColor = ChartExtensions.ColorToRD(m_colLabelColorUI);
		}
		#endregion
        #endregion
        #region Properties
        /// <summary>
        /// Line width.
        /// </summary>
        [Description("Line width.")]
        public double LineWidth
        {
            get { return m_dLineWidth; }
            set
            {
				// Zero or negative widths become double.Epsilon, the smallest positive double, so
				// the stored width is never zero or negative: -2 gives double.Epsilon, while 1.5
				// stays 1.5.
				if (value <= 0) 
				{
					m_dLineWidth = double.Epsilon;
				} 
				else 
				{
					m_dLineWidth = value;
				}

				this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Color of the labels.
        /// </summary>
        [Description("Color of the labels.")]
		public Color LabelsColor
		{
			get { return m_colLabelColorUI; }
			set
			{
				if (this.SetLabelsColor(value))
				{
					this.ExecPropertyChanged(this, this, 0, null);
				}
			}
		}

        #endregion
    }


    /// <summary>
	/// Grid options of Smith view.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Grid options of Smith view.")]
    public partial class GridOptionsSmith : GridOptionsRound
    {
        /// <summary>
        /// Starts true, so the first use rebuilds the cached grid lines; every property change sets
        /// it again, and ChangeParentChartNode keeps or raises it.
        /// </summary>
        internal bool m_bIsGridlineSettingsDirty = true;

		/// <summary>
		/// Created only by the owner-taking constructor through InitializeSmithOwnerDependents; the
		/// parameterless constructor leaves it null, which is why Dispose and ChangeParentChartNode
		/// test for null.
		/// </summary>
		internal GridOptionsSmithExtraLineList m_CustomGridVals;
        internal GridLineSource m_GridSource = GridLineSource.Both;
        internal bool m_bLabelsVisible = true;

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
        public GridOptionsSmith() { }



		/// <summary>
        /// GridOptionsSmith.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public GridOptionsSmith(IChartNode owner)
            : base(owner)
        {
			InitializeSmithOwnerDependents();
        }

		/// <summary>
		/// When disposing, the list is emptied without disposing its items; the reference is
		/// dropped on both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (m_CustomGridVals != null)
					m_CustomGridVals.Clear();
			}
			m_CustomGridVals = null;
			base.Dispose(disposing);
		}

		
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// Keeps the dirty flag from before the base call, and adds the base call's result and
			// any child's change to it.
			bool couldBeTrue = this.m_bIsGridlineSettingsDirty;

			// For example, with the flag false, the base returning false and one custom line
			// returning true, both the result and the stored flag become true; a flag that is
			// already true stays true whatever the calls return.
			couldBeTrue |= base.ChangeParentChartNode(owner);
			
		
			if (m_CustomGridVals != null)
			{
				// Null entries are skipped, and every other line is reparented to this grid, not
				// to the new owner.
				foreach (GridOptionsSmithExtraLine item in m_CustomGridVals)
				{
					if (item != null)
						couldBeTrue |= item.ChangeParentChartNode(this);
				}
			}

			this.m_bIsGridlineSettingsDirty = couldBeTrue;

			return couldBeTrue;
		}

        internal override void ExecPropertyChanged(object sender, object node, uint chng, string info)
        {
			this.m_bIsGridlineSettingsDirty = true; //invalidate grid line caches
            // The flag is set before chaining, so the GridOptions override still marks a polar
            // axis owner dirty and the base sees this as the sender.
            base.ExecPropertyChanged(this, node, chng, info);
        }


		#region
		/// <summary>
		/// Empties the current list and then stores the new one; a null argument is replaced by a
		/// new empty list, so CustomGridLines is not null after any set.
		/// </summary>
		private void SetCustomGridVals(GridOptionsSmithExtraLineList CustomGridValList)
		{
			if (this.m_CustomGridVals != null)
				this.m_CustomGridVals.Clear();

			if (CustomGridValList == null)
				this.m_CustomGridVals = new GridOptionsSmithExtraLineList();
			else
				this.m_CustomGridVals = CustomGridValList;
		}

		#endregion



		#region internal indexed implementations

		private void InternalSetGridLineSource(GridLineSource value)
		{
			// Notifies only when the source actually changes.
			if (this.m_GridSource != (value))
			{
				this.m_GridSource = value;
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion

		#region Internals

		#endregion
		#region Functions
		private void InitializeSmithOwnerDependents()
		{
			m_CustomGridVals = new GridOptionsSmithExtraLineList();
		}

		#endregion
		#region Properties

		/// <summary>
		/// List of manually defined gridlines..
		/// </summary>
		[Description("List of manually defined gridlines..")]
		[Category("Chart")]
		public GridOptionsSmithExtraLineList CustomGridLines
		{
			get { return this.m_CustomGridVals; }
			set 
			{
				this.SetCustomGridVals(value);
                // Custom line changes carry the SmithViewCustomGridValues flag instead of 0.
                this.ExecPropertyChanged(this, this, (uint)ChartChangeFlags.SmithViewCustomGridValues, "");
			}
		}

		/// <summary>
		/// Source of the rendered gridlines.
		/// </summary>
		[Description("Source of the rendered gridlines.")]
		[Category("Chart")]
		public GridLineSource Source
		{
			get { return this.m_GridSource; }
			set 
			{
				this.InternalSetGridLineSource(value);
				// This notification runs on every set, in addition to the one
				// InternalSetGridLineSource raises for a real change.
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}


		/// <summary>
		/// Grid labels visible.
		/// </summary>
		[Description("Grid labels visible.")]
		[Category("Chart")]
		public bool LabelsVisible
		{
			get { return this.m_bLabelsVisible; }
			set 
			{
				this.m_bLabelsVisible = value;

				// Label visibility reuses the SmithViewCustomGridValues flag, with null info.
				this.ExecPropertyChanged(this, this, (uint)ChartChangeFlags.SmithViewCustomGridValues, null);
			}
		}

		#endregion



		
	}
}
