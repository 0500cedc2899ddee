using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Base class for all objects that are entities in Chart Elements Tree.
	/// </summary>
	[System.Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Chart base node")]
	public class ChartNode: Freezable, IChartNode, System.IDisposable, IChartNodeInt {
		#region private stuff
		/// <summary>
		/// Prefix of the warning text that ParentChangedTest sends; the names of the old and new
		/// parent types are appended to it.
		/// </summary>
		static string m_sParentChangedErrorMsg = xtpes.rjwxm(9829);
		/// <summary>
		/// Result of GetIsInvalidRef. Only ChartNode instances can be reported as disposed; any
		/// other non-null object counts as Ok.
		/// </summary>
		enum eInvalidReference {
			Ok, NullReference, DisposedReference
		}
		[NonSerialized]
		bool bDisposed;
		[NonSerialized]
		internal bool m_bStateFlag;
		[NonSerialized]
		internal IChartNodeInt m_Parent;
		[NonSerialized]
		internal LightningChart m_Chart;
		internal delegate object CoerceChartNodeCallback(DependencyObject obj, object val);
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public ChartNode() {
			bDisposed = false;
			m_bIsDisposedByOwner = false;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Object implementing IChartNode interface. If this object is null, autodetection works.</param>
		public ChartNode(IChartNode owner): this() {
			this.m_Parent = owner as IChartNodeInt;
			this.m_Chart = owner is IChartNodeInt ? (owner as IChartNodeInt).Chart : null;
		}

		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		public void Dispose() {
            System.GC.SuppressFinalize(this);
            // Dispose(true) also frees draw data and sets m_bIsDisposedByOwner; a finalizer-driven
            // call would pass false and skip both.
            Dispose(true);
		}

		[NonSerialized]
		protected bool m_bIsDisposedByOwner;
		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			// Draw data is freed only on explicit disposal. Tree links and the disposed flag are
			// cleared either way, so a later OnPropertyChanged or SetNewParent throws
			// ObjectDisposedException.
			if (disposing) {
                if (this is IDDContainer) {
                    (this as IDDContainer).FreeDrawData();
                }
				m_bIsDisposedByOwner = true;
				rbriy(this);
            }
            m_Parent = null;
			this.m_Chart = null;

			bDisposed = true;
		}

		/// <summary>
		/// Removes the disposed node from its owner's list; the nodes that an owner keeps in a list
		/// override it. It runs while the parent and chart links still stand.
		/// </summary>
		internal virtual void rbriy(ChartNode node) {
		}

        void IChartNodeInt.OnPropertyChanged(object sender, object propertyOwner, uint propertyId, string propertyName) {
            // Forwards to the virtual method so overrides in derived nodes also run for calls made
            // through IChartNodeInt.
            OnPropertyChanged(sender, propertyOwner, propertyId, propertyName);
        }

        /// <summary>
        /// This method is called by propertyOwner to inform all external observers that it has changed one of its properties.
        /// </summary>
        /// <param name="sender">Original sender of the property change event.</param>
        /// <param name="propertyOwner">Owner of the property that was changed.</param>
        /// <param name="propertyId">Numeric identifier of the property.</param>
        /// <param name="propertyName">Name of the property.</param>
        internal virtual void OnPropertyChanged(object sender, object propertyOwner, uint propertyId, string propertyName) {
			// Notifications climb one level per call, with each parent forwarding to its own
			// parent. A change reaches the chart only if every node on the path is linked.
			if(bDisposed) { throw new ObjectDisposedException(ToString(), xtpes.rjwxm(10993)); }
            // notify my parent that I have changed
            if (m_Parent != null)
                m_Parent.OnPropertyChanged(sender, propertyOwner, propertyId, propertyName);
		}

        bool IChartNodeInt.SetNewParent(IChartNodeInt newParent) {
            // Forwards to the virtual method so derived overrides also apply to calls through
            // IChartNodeInt.
            return SetNewParent(newParent);
        }

        /// <summary>
        /// Tries a default parent change. If this succeeds sets to the new parent value it and returns true otherwise returns false.
        /// </summary>
        /// <param name="newParent">Reference to the new parent or null.</param>
        /// <returns>true if variable has been updated false otherwise</returns>
        internal virtual bool SetNewParent(IChartNodeInt newParent) {
			if(bDisposed) { throw new ObjectDisposedException(ToString(), xtpes.rjwxm(9521)); }

			// True only for a real change of parent. Reassigning the same parent still refreshes
			// the chart from it but returns false.
			bool res = false;
			LightningChart chart = this.m_Chart;
            // A node cannot become its own parent; in that case parent and chart are left
            // unchanged.
            if (newParent != this) {
                if (newParent != this.m_Parent) {
                    // Moving a node from one parent to another is reported as a warning, but the
                    // move still happens.
                    ParentChangedTest(this, (IChartNodeInt)(newParent));
                    res = true;
                }
                m_Parent = newParent;
                // The chart follows the new parent, and a null parent detaches the node from any
                // chart.
                chart = newParent == null ? null : newParent.Chart;
			}
			if(bDisposed) {
				if(chart != null) {
					chart.OnChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, 
						xtpes.rjwxm(9572), new StackTrace().ToString(), false, null);
				}
				return false;
			}

            // Draw data is dropped when the node moves to a different chart or is detached. A node
            // that had no chart before has nothing to drop.
            if (m_Chart != null && m_Chart != chart && this is IDDContainer)
                (this as IDDContainer).FreeDrawData();

            m_Chart = chart;

            return res;
		}

		/// <summary>
		/// Calls LightningChart.OnChartMessage(MessageSeverity severity, MessageType type, string text, string stackTrace, bool rethrow, Exception e, object sender).
		/// </summary>
		/// <returns>Returns true if the chart reference was non-null and false if null.</returns>
		internal bool OnChartMessage(MessageSeverity severity, MessageType type, string text = "", string stackTrace = null, bool rethrow = false, Exception e = null, object sender = null) {
			// Defaults: this node is the sender, the text is built from type and severity, and the
			// stack trace is captured at this call.
			if (sender == null) {
				sender = this;
			}

			if (string.IsNullOrEmpty(text)) {
				text = string.Format(xtpes.rjwxm(9267), type, severity);
			}

            if (stackTrace == null)
                stackTrace = new StackTrace().ToString();
            bool status = false;
            // Without a chart the message goes only to debug output, so rethrow and e have no
            // effect here and false is returned.
            if(this.m_Chart != null) {
				this.m_Chart.OnChartMessage(severity, type, sender, text, stackTrace, rethrow, e);
				status = true;
            }
            else {
				System.Diagnostics.Debug.WriteLine(string.Format(xtpes.rjwxm(9222), new object[] {
					type, severity, text, sender.GetType().Name, stackTrace }));
				status = false;
			}
			return status;
		}

		private eInvalidReference GetIsInvalidRef(object item) {
			if(item == null)
				return eInvalidReference.NullReference;

			ChartNode chartNode = item as ChartNode;
			if(chartNode != null) {
				if(chartNode.bDisposed)
					return eInvalidReference.DisposedReference;
			}
			return eInvalidReference.Ok;
		}
		/// <summary>
		/// Reports (depending on MessageSeverity set in the chart) if the references are invalid.
		/// </summary>
		/// <param name="items">The objects to check references of.</param>
		/// <returns>Returns true if a message has been sent and false if not.</returns>
		protected bool CheckIfInvalidRefAndComplain(object[] items) {
			// Stops at the first invalid item, so at most one message is sent per call. A null
			// array counts as a null reference.
			bool refInvalid = false, disposedRef = false;
			if(items != null) {
				foreach(object item in items) {
					var invalidRefTestRes = GetIsInvalidRef(item);
					if(invalidRefTestRes != eInvalidReference.Ok) {
						if(invalidRefTestRes == eInvalidReference.DisposedReference)
							disposedRef = true;
						refInvalid = true;
						break;
					}
				}
			}
			else
				refInvalid = true;

			if(refInvalid) {
				string text = xtpes.rjwxm(9443);
				// A disposed item is reported as such; every other failure, including a null
				// array, is reported as a null reference.
				MessageType msgType = disposedRef ? MessageType.DisposedObjectAction : MessageType.NullReference;
				OnChartMessage(MessageSeverity.RecoverableError, msgType, text);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Reports (depending on MessageSeverity set in the chart) if the reference is invalid.
		/// </summary>
		/// <param name="item">The object to check the reference of.</param>
		/// <returns>Returns true if a message has been sent and false if not.</returns>
		protected bool CheckIfInvalidRefAndComplain(object item) {
			// Only null and disposed ChartNode references are reported; every other object passes.
			var invalidRefTestRes = GetIsInvalidRef(item);
			if(invalidRefTestRes == eInvalidReference.Ok)
				return false;

			string text = xtpes.rjwxm(10052);
			MessageType msgType = invalidRefTestRes == eInvalidReference.DisposedReference ? 
				MessageType.DisposedObjectAction : MessageType.NullReference;

			OnChartMessage(MessageSeverity.RecoverableError, msgType, text);
			return true;
		}

		/// <summary>
		/// Reports a warning to the chart if chartNodeToBeUpated already has a parent other than sharedParent.
		/// </summary>
		/// <param name="chartNodeToBeUpated">Chart node which parent is changed.</param>
		/// <param name="sharedParent">New parent.</param>
		/// <returns>true if a warning has been sent to the chart, false otherwise</returns>
		internal static bool ParentChangedTest(IChartNodeInt chartNodeToBeUpated, IChartNodeInt sharedParent) {
			// Only a move between two non-null parents is reported, so a first attach or a detach
			// is silent. The node's chart is preferred over the new parent's; with neither,
			// nothing is sent and false is returned.
			if(chartNodeToBeUpated != null && sharedParent != null) {
				IChartNodeInt parent = chartNodeToBeUpated.Parent;
				if(parent != sharedParent && parent != null) {
                    LightningChart lc = null;
                    if (lc == null) lc = chartNodeToBeUpated.Chart;
                    if (lc == null) lc = sharedParent.Chart;
                    if(lc != null) {
                        lc.OnChartMessage(MessageSeverity.Warning, MessageType.ParentSharingError,
                            chartNodeToBeUpated, m_sParentChangedErrorMsg + xtpes.rjwxm(9747) + parent.GetType().Name + xtpes.rjwxm(9742) + sharedParent.GetType().Name);
                        return true;
                    }
                }
			}
			return false;
		}

		#region IChartNode Members

		LightningChart IChartNodeInt.Chart {
            get { return m_Chart; }
		}

        IChartNodeInt IChartNodeInt.Parent {
            get { return m_Parent; }
		}
		#region internal members
		/// <summary>
		/// Returns the chart of the given node if it is set, otherwise walks up the parent-hierarchy to the owning chart.
		/// </summary>
		/// <param name="chartNode">Chart node for finding its chart guardian.</param>
		/// <returns>Returns chart guardian.</returns>
		internal static LightningChart FindChartGuardian(object chartNode) {
            // Uses the node's own chart if set; otherwise follows m_Parent through ChartNode
            // ancestors. The walk ends at a LightningChart root, or gives null at any other object or at
            // null.
            if ((chartNode is IChartNodeInt) && (chartNode as IChartNodeInt).Chart != null)
                return (chartNode as IChartNodeInt).Chart;
            while (chartNode is ChartNode)
                chartNode = (chartNode as ChartNode).m_Parent;
            if (chartNode is LightningChart) 
                return chartNode as LightningChart;
            return null;
		}
		#endregion



		#endregion
		#region DependencyProperty helpers
		
		/// <summary>
		/// Creates and registers a dependency property of type t in owner-type o with the given default value.
		/// Dependency properties are a requirement for the properties of sliders etc. controls.
		/// </summary>
		/// <typeparam name="t">Type of the property we want to register.</typeparam>
		/// <typeparam name="o">Class that is the owner of the property we want to register.</typeparam>
		/// <param name="sPropertyName">Name of the property we want to create.</param>
		/// <param name="vDefaultValue">Default value of the property.</param>
		/// <param name="pcch">Delegate that handles the changing of the property.</param>
		/// <param name="ccch">Delegate that coerces the property value.</param>
		/// <param name="vvc">Delegate that validates the property value.</param>
		internal static DependencyProperty RegisterDependencyProperty<t, o>(string sPropertyName, t vDefaultValue,
            PropertyChangedCallback pcch, CoerceChartNodeCallback ccch = null, ValidateValueCallback vvc = null) {
            DependencyProperty tempDpp = null;
            // A validation callback is registered only when a coercion callback is given too; pcch
            // must not be null in any branch.
            if (ccch != null && vvc != null) { tempDpp = DependencyProperty.Register(sPropertyName, typeof(t), typeof(o), new PropertyMetadata(vDefaultValue, pcch.Invoke, ccch.Invoke), vvc.Invoke); }
            else if (ccch != null) { tempDpp = DependencyProperty.Register(sPropertyName, typeof(t), typeof(o), new PropertyMetadata(vDefaultValue, pcch.Invoke, ccch.Invoke)); }
            else { tempDpp = DependencyProperty.Register(sPropertyName, typeof(t), typeof(o), new PropertyMetadata(vDefaultValue, pcch.Invoke)); }
			return (tempDpp);
		}

		/// <summary>
		/// Sets this property.
		/// </summary>
		/// <param name="id">ID number of the property.</param>
		/// <param name="propertyName">Name of the property.</param>
        internal virtual void SetProperty(uint id, string propertyName = null) {
            // Nothing is notified for a disposed node or while the chart is disposing.
            var chart = FindChartGuardian(this);
            if (chart != null && !(bDisposed || chart.m_bDisposing)) {
                // The depth counter is shared by all nodes of the chart, so it is changed only
                // under the chart's lock. It is raised for the whole bubble so handlers see a
                // batch in progress, and events fire only after it is lowered again.
                lock (chart.m_updateLock) {
                    ++chart.m_iUpdateCount;
                }
                // inform my parent of the property change, grandparents etc. will be later on informed by the parent
				OnPropertyChanged(this, this, id, propertyName);

				lock (chart.m_updateLock) {
                    --chart.m_iUpdateCount;
                }
                
                chart.RequestInvalidate();
			}
		}
		/// <summary>
		/// Called by the base class's Freezable.Clone and CloneCurrentValue  Derived classes must override this method if 
		/// they implement a custom read-only dependency property.
		/// Same functionality as Clone() methods.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore() {
			return new ChartNode();
		}
		/// <summary>
		/// Makes current instance a copy of the specified sourceFreezable. 
		/// </summary>
		/// <param name="sourceFreezable">Object from which to draw the values to cloned object.</param>
		protected override void CloneCore(Freezable sourceFreezable) {
			base.CloneCore(sourceFreezable);
			// WritePreamble and WritePostscript bracket the copy of the links, so Freezable change
			// notification follows the fields being set.
			WritePreamble();
			ClonePrivates(sourceFreezable);
			WritePostscript();
		}
		/// <summary>
		/// Makes current instance a copy of the specified sourceFreezable. 
		/// </summary>
		/// <param name="sourceFreezable">Object from which to draw the values to cloned object.</param>
		protected override void CloneCurrentValueCore(Freezable sourceFreezable) {
			base.CloneCurrentValueCore(sourceFreezable);
			WritePreamble();
			ClonePrivates(sourceFreezable);
			WritePostscript();
		}
		/// <summary>
		/// Makes the current instance a frozen copy of the specified sourceFreezable. 
		/// </summary>
		/// <param name="sourceFreezable">Object from which to draw the values to cloned object.</param>
		protected override void GetAsFrozenCore(Freezable sourceFreezable) {
			WritePreamble();
			ClonePrivates(sourceFreezable);
			WritePostscript();
			base.GetAsFrozenCore(sourceFreezable);
		}
		/// <summary>
		/// Makes the current instance a frozen copy of the specified source.
		/// </summary>
		/// <param name="sourceFreezable">Object from which to draw the values to cloned object.</param>
		protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable) {
			WritePreamble();
			ClonePrivates(sourceFreezable);
			WritePostscript();
			base.GetCurrentValueAsFrozenCore(sourceFreezable);
		}

		/// <summary>
		/// Clones only internal state, doesn't clone the attached object state.
		/// </summary>
		/// <param name="sourceFreezable">Object to clone the state from.</param>
		protected virtual void ClonePrivates(Freezable sourceFreezable) {
			ChartNode srcNode = sourceFreezable as ChartNode;
			// The copy shares parent and chart with the source but is not registered as a child of
			// that parent.
			this.m_Parent = srcNode.m_Parent;
			this.m_Chart = srcNode.m_Chart;
		}
		/// <summary>
		/// Is object diposed.
		/// </summary>
		internal bool IsDisposed
		{
			[DebuggerStepThrough]
			get { return bDisposed; }
		}
		#endregion // DependencyProperty helpers

		internal ElvaRo.RenderingEngine.IRenderingEngine GetRenderingEngine() {
			if(m_Chart != null) {
				return m_Chart.m_rd;
			}
			return null;
		}

		/// <summary>
		/// Sets target chart node child property value to vchNewVal only after old value is disposed if exists and then unlinking it from the tree.
		/// </summary>
		/// <typeparam name="t">Some ChartNode derived class.</typeparam>
		/// <param name="vchCurrentChild">Current child value.</param>
		/// <param name="vchNewVal">New value.</param>
		/// <param name="childOwner">New parent of the child value.</param>
		/// <param name="childDefaultCreationFun">Default function for creating child value if new value is null.</param>
		internal static void SetChildVal<t>(ref t vchCurrentChild, t vchNewVal, IChartNodeInt childOwner, 
			Action childDefaultCreationFun = null) where t: class, IChartNodeInt {
			// The old child is disposed only when it differs from the new value, so assigning the
			// same instance keeps it alive.
			bool removeCurrent = vchCurrentChild is IDisposable && vchCurrentChild != null && vchCurrentChild != vchNewVal;
			if(removeCurrent)
				(vchCurrentChild as System.IDisposable).Dispose();
			vchCurrentChild = vchNewVal;
			// The default factory runs only when the new value is null; a non-null child is
			// attached to childOwner instead.
			if(vchCurrentChild != null)
				vchCurrentChild.SetNewParent(childOwner);
			else if(childDefaultCreationFun != null)
				childDefaultCreationFun();
		}
		/// <summary>
		/// Compares and sets target value if different.
		/// </summary>
		/// <typeparam name="c">IComparable type.</typeparam>
		/// <param name="valueToBeChanged">Old value.</param>
		/// <param name="newValue">New value.</param>
		/// <returns>true if setting was successful and false otherwise.</returns>
		internal static bool SetTargetValueIfDifferentFrom<c>(ref c valueToBeChanged, c newValue) where c: IComparable {
			// Returns false without assigning when the values compare equal, so callers can skip
			// change notification.
			if(valueToBeChanged.CompareTo(newValue) == 0)
				return false;
			valueToBeChanged = newValue;
			return true;
		}
    }
}
