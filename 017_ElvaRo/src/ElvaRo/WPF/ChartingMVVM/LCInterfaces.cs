namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.Windows.Media;

    /// <summary>
    /// Internal contract for applying and checking UI settings held in a jjkta instance.
    /// </summary>
    internal interface IUiSettings
    {
        void ApplyUiSettings(jjkta settings);
        /// <summary>
        /// Returns a bool about the given settings; what true means is decided by each implementer.
        /// </summary>
        bool CheckUiSettings(jjkta settings);
    }

    /// <summary>
    /// Internal side of highlighting, kept apart from the public IHighlightingItem so that user
    /// code cannot set hover state directly.
    /// </summary>
    internal interface IHighlightingItemInt
    {
        /// <summary>
        /// The source tells handlers whether the change came from hover, from the legend box or
        /// from user code.
        /// </summary>
        bool InvokeHighlightedStateChangedEvent(HighlightStateSource source);
        void SetHighlightState(bool state);
        void SetHoverState(bool state);

    }

    /// <summary>
    /// A node in the chart's object tree; Parent and Chart let a change notification be passed
    /// upward.
    /// </summary>
    internal interface IChartNodeInt
    {
        IChartNodeInt Parent { get; }
        LanneRen Chart { get; }

        /// <summary>
        /// The flags are an unsigned bitmask whose bit meanings are set by the receiving node.
        /// </summary>
        void NotifyChanged(object sender, object value, uint flags, string propertyName);
        /// <summary>
        /// Tests whether the given node is contained in this node; useful for detecting parent
        /// sharing, which is reported as ParentSharingError.
        /// </summary>
        bool ContainsNode(IChartNodeInt node);
    }

    /// <summary>
    /// Interface for objects implementing user setting of highlight state of item.
    /// </summary>
    public interface IHighlightingItem
    {
        /// <summary>
        /// Explicitly set highlight on item.
        /// </summary>
        void SetHighlight();

        /// <summary>
        /// Explicitly remove highlight from item.
        /// </summary>
        void RemoveHighlight();

        /// <summary>
        /// Test if highlight is set on item.
        /// </summary>
        /// <returns>True if highlight is set on item, else false.</returns>
        bool IsHighlighted();

        #region Properties
        /// <summary>
        /// Highlight type that is used if mouse cursor is over object.
        /// </summary>
        Highlight Highlight
        {
            get;
            set;
        }
        #endregion //Properties

        #region Events
        /// <summary>
        /// Highlightable item's highlighted state has been changed.
        /// </summary>
        [System.ComponentModel.Description("Item highlighted state is changed.")]
        event HighlightedStateEventHandler HighlightedStateChanged;
        #endregion //Events
    }

    /// <summary>
    /// Handling of combined DrawData operations.
    /// </summary>
    [System.ComponentModel.Description("Interface for combined DrawData handling operations.")]
    internal interface IDDContainer
    {
        void FreeDrawData();
    }

    /// <summary>
    /// Representation of 3D Point in Polar coordinate System 
    /// </summary>
    public interface IPointPolar : IPointRound
    {
        /// <summary>
        /// Angle value in degrees.
        /// </summary>
        [System.ComponentModel.Description("Angle value (degrees).")]
        double Angle { get; set; }
        /// <summary>
        /// Amplitude
        /// </summary>
        [System.ComponentModel.Description("Amplitude.")]
        double Amplitude { get; set; }
    }

    /// <summary>
    /// Representation of 3D Point as element in unit circle
    /// </summary>
    public interface IPointUnitCircle : IPointRound
    {
        /// <summary>
        /// X direction coordinate.
        /// </summary>
        [System.ComponentModel.Description("X direction coordinate.")]
        double X { get; set; }
        /// <summary>
        /// Y direction coordinate.
        /// </summary>
        [System.ComponentModel.Description("Y direction coordinate.")]
        double Y { get; set; }

    }

    /// <summary>
    /// Representation of 3D Point as element in smith chart
    /// </summary>
    public interface IPointSmith : IPointRound
    {
        /// <summary>
        /// Imaginary component of value.
        /// </summary>
        [System.ComponentModel.Description("Imaginary component.")]
        double ImgValue { get; set; }
        /// <summary>
        /// RealValue component of value.
        /// </summary>
        [System.ComponentModel.Description("RealValue component.")]
        double RealValue { get; set; }
    }

    /// <summary>
    /// Internal view of a colored point that also exposes the color as an int.
    /// </summary>
    internal interface IColorPointInt : IColoredPoint
    {
        int ColorInt { get; }
    }

    /// <summary>
    /// Interface for a point that can have it's own color.
    /// </summary>
    public interface IColoredPoint
    {
        /// <summary>
        /// Gets or sets a point color.
        /// </summary>
        Color PointColor { get; set; }
    }

    #region IGridOptions
    /// <summary>
    /// Grid settings.
    /// </summary>
    [System.ComponentModel.Description("Grid options.")]
    public interface IGridOptions
    {
        /// <summary>
        /// Gets or sets the color of the grid line.
        /// </summary>
        [System.ComponentModel.Description("Grid color.")]
        Color Color
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets grid line pattern.
        /// </summary>
        [System.ComponentModel.Description("Grid pattern.")]
        LinePattern Pattern
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the pattern scaling.
        /// </summary>
        [System.ComponentModel.Description("Pattern scale.")]
        int PatternScale
        {
            get;
            set;
        }

        /// <summary>
        /// Calls the underlying string conversion function.
        /// </summary>
        /// <returns>String describing object.</returns>
        string ToString();

        /// <summary>
        /// Gets or sets whether grid is visible.
        /// </summary>
        [System.ComponentModel.Description("Grid visible.")]
        bool Visible
        {
            get;
            set;
        }
    }
    #endregion
}
