/*
 * A WPF chart node holds two stencil area collections for an intensity series: an additive one
 * that works as a positive mask and a subtractive one that works as a negative mask. Setting
 * either collection through its dependency property runs a change callback. That callback stores
 * the collection in its backing field, detaches the old collection, attaches the new one and each
 * of its items to this node, then calls mtvhe. muafq and muegn pass the call on to every item of
 * both collections.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Maps;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	#region IntensitySeriesStencil
	[Serializable]
	[Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
	public class IntensitySeriesStencil : ChartNode
	{
		#region Fields

		/// <summary>
		/// Not serialized. It is set by the owner constructor, re-read from mtucu in muegn, copied
		/// in ClonePrivates and cleared in Dispose.
		/// </summary>
		[NonSerialized] internal IntensitySeriesBase muafp;

		/// <summary>
		/// After construction these fields are assigned only by the change callbacks. They become
		/// null when a property is set to null, which is why every loop checks them first.
		/// </summary>
		internal StencilAreaCollection m_listAdditiveStencilData = new StencilAreaCollection();
		internal StencilAreaCollection m_listSubtractiveStencilData = new StencilAreaCollection();

		#endregion


		#region Constructor

		public IntensitySeriesStencil() { this.Construct(); }
		public IntensitySeriesStencil(IntensitySeriesBase owner)
			: base(owner)
		{
			this.muafp = owner;
			// muafp is assigned before Construct, so the owner reference already exists when the
			// Construct callbacks attach the new collections.
			this.Construct();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The collections are handed to jjkrh.mttjq only on a disposing call, but muafp is
				// cleared on both paths.
				if (this.m_listAdditiveStencilData != null) global::jjkrh.mttjq(this.m_listAdditiveStencilData);
				if (this.m_listSubtractiveStencilData != null) global::jjkrh.mttjq(this.m_listSubtractiveStencilData);
			}
			this.muafp = null;
			base.Dispose(disposing);
		}
		internal void muafq()
		{
			// count is read once before the loop, so items added during the loop are not visited.
			if (this.m_listAdditiveStencilData != null) { int count = m_listAdditiveStencilData.Count; for (int i = 0; i < count; i++) this.m_listAdditiveStencilData[i].muafq(); }
			if (this.m_listSubtractiveStencilData != null) { int count = m_listSubtractiveStencilData.Count; for (int i = 0; i < count; i++) this.m_listSubtractiveStencilData[i].muafq(); }
		}
		internal override bool muegn(IChartNodeInt owner)
		{
			bool retVal = base.muegn(owner);
			muafp = mtucu as IntensitySeriesBase;
			// |= does not short-circuit, so every item is visited, and the result is true if the
			// base call or any item returned true.
			if (this.m_listAdditiveStencilData != null) { int count = m_listAdditiveStencilData.Count; for (int i = 0; i < count; i++) retVal |= this.m_listAdditiveStencilData[i].muegn(this); }
			if (this.m_listSubtractiveStencilData != null) { int count = m_listSubtractiveStencilData.Count; for (int i = 0; i < count; i++) retVal |= this.m_listSubtractiveStencilData[i].muegn(this); }
			return retVal;
		}
		public override string ToString()
		{
			
			return "";
		}

		#endregion

		#region Properties

		public static readonly DependencyProperty AdditiveAreasProperty = DependencyProperty.Register(global::jjkxj.mudtt(49822), typeof(StencilAreaCollection), typeof(IntensitySeriesStencil), new PropertyMetadata(null, OnAdditiveAreasChanged));

		internal static void OnAdditiveAreasChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var obj = sender as IntensitySeriesStencil;
			var newValue = args.NewValue as StencilAreaCollection;
			var oldValue = args.OldValue as StencilAreaCollection;

			// This is a reference comparison, so assigning the same instance does nothing.
			if (oldValue != newValue)
			{
				obj.m_listAdditiveStencilData = newValue;

				if (oldValue != null)
				{
					oldValue.mtugn.Target = null;
					oldValue.muegp();
				}
				if (newValue != null)
				{
					newValue.mtugn.Target = obj;
					newValue.muego();
					// Each existing item is bound to this node. Items added to the collection
					// later are not bound here.
					foreach (var v in newValue) v.muegn(obj);
				}
				// Runs once per real change, after the swap.
				obj.mtvhe(0u, null);
			}
		}

		/// <summary>
		/// Additive stencil areas. Used like positive mask.
		/// </summary>
		[Description("Additive stencil areas. Used like positive mask.")]
		public StencilAreaCollection AdditiveAreas
		{
			get { return GetValue(AdditiveAreasProperty) as StencilAreaCollection; }
			set { SetValue(AdditiveAreasProperty, value); }
		}
		public static readonly DependencyProperty SubtractiveAreasProperty = DependencyProperty.Register(global::jjkxj.mudtt(49900), typeof(StencilAreaCollection), typeof(IntensitySeriesStencil), new PropertyMetadata(null, OnSubtractiveAreasChanged));

		internal static void OnSubtractiveAreasChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var obj = sender as IntensitySeriesStencil;
			var newValue = args.NewValue as StencilAreaCollection;
			var oldValue = args.OldValue as StencilAreaCollection;

			if (oldValue != newValue)
			{
				obj.m_listSubtractiveStencilData = newValue;

				if (oldValue != null)
				{
					oldValue.mtugn.Target = null;
					oldValue.muegp();
				}
				if (newValue != null)
				{
					newValue.mtugn.Target = obj;
					newValue.muego();
					foreach (var v in newValue) v.muegn(obj);
				}
				obj.mtvhe(0u, null);
			}
		}

		/// <summary>
		/// Subtractive stencil areas. Used like negative mask.
		/// </summary>
		[Description("Subtractive stencil areas. Used like negative mask.")]
		public StencilAreaCollection SubtractiveAreas
		{
			get { return GetValue(SubtractiveAreasProperty) as StencilAreaCollection; }
			set { SetValue(SubtractiveAreasProperty, value); }
		}

		#endregion

		protected void Construct()
		{
			// The values go through SetValue, so both callbacks run and each fresh empty
			// collection is attached.
			AdditiveAreas = new StencilAreaCollection();
			SubtractiveAreas = new StencilAreaCollection();
		}
		/// <summary>
		/// A clone starts from the parameterless constructor, so it gets its own empty collections
		/// before the Freezable copy fills it.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore() { return new IntensitySeriesStencil(); }
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			var Cs = (sourceFreezable as IntensitySeriesStencil);
			// The owner reference is assigned directly, so the clone points at the same series as
			// the source.
			this.muafp = Cs.muafp;
		}
	}
	#endregion
}
