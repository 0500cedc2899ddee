// Out of the build: first-commit members of View3D.Construction.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using SharpDX;
using System.Windows;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class View3D
	{
        // Fields of View3D.Construction.cs on types declared nowhere (InteractionState3D, InteractionHelper3D,
        // DimensionsCollection); read by no file.
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal InteractionState3D _transform = null;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal InteractionState3D _mouseRotateView = null;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal InteractionHelper3D _mousePanView = null;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private List<DimensionsCollection> _dimensionListCopy;
	}
}
