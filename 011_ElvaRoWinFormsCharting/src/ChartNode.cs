/*
 * Base class for chart tree nodes. Each node keeps a parent link and a cached reference to its
 * chart, passes change notifications up the parent chain, and sends problem reports to the chart.
 * SetParent keeps the cached chart in step with the new parent and frees draw data when the node
 * leaves a chart it had. Dispose cuts both links and marks the node disposed, after which
 * OnChanged and SetParent throw. Static helpers replace a child node while disposing the old one,
 * assign comparable values only when they differ, and find the chart from any object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	#region ChartNode
	//#######################################################################################################

	/// <summary>
	/// Chart base node
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Chart base node")]
    public class ChartNode : IChartNode, 
        IDisposable,
        IChartNodeInt
	{
        #region Fields
        //~~~

        [NonSerialized]
        private bool m_bIsDisposed;
        /// <summary>
        /// Set only when Dispose runs with disposing true.
        /// </summary>
        [NonSerialized]
        protected bool m_bIsDisposedByOwner;

        [NonSerialized]
        internal bool m_bFlag;
        [NonSerialized]
        internal IChartNodeInt m_parent;
        [NonSerialized]
        internal LightningChart m_chart;

        #endregion

        #region Constructors
        //~~~

        public ChartNode()
		{
			m_bIsDisposed = false;
			m_bIsDisposedByOwner = false;
		}
		/// <summary>
		/// The owner sets both links. An owner that does not implement IChartNodeInt leaves parent
		/// and chart null.
		/// </summary>
		public ChartNode(IChartNode owner) : this()
		{
			m_parent = owner as IChartNodeInt;
			m_chart = ((owner is IChartNodeInt) ? (owner as IChartNodeInt).Chart : null);
		}
        
        #endregion

        #region Methods
        //~~~

        public void Dispose()
        {
            // Finalization is suppressed before the virtual Dispose runs. Derived overrides add
            // their own cleanup and then call this base.
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Draw data is freed only on explicit disposal. The links are cleared and the node
                // is marked disposed on either path.
                if (this is IDDContainer)
                    (this as IDDContainer).FreeDrawData();

                m_bIsDisposedByOwner = true;
            }

            m_parent = null;
            m_chart = null;

            m_bIsDisposed = true;
        }
        
        //-

        void IChartNodeInt.OnChanged(object sender, object argument, uint sequence, string computeState)
        {
			OnChanged(sender, argument, sequence, computeState);
		}
        /// <summary>
        /// Changes climb from node to node through m_parent, keeping the original sender, argument,
        /// sequence and state unchanged. A node with no parent ends the chain silently.
        /// </summary>
        internal virtual void OnChanged(object sender, object argument, uint sequence, string computeState)
		{
			if (m_bIsDisposed)
				throw new ObjectDisposedException(ToString(), LightningChart.TEXT_OBJECT_IS_DISPOSED);

            if (m_parent != null)
                if (m_parent != null)
				    m_parent.OnChanged(sender, argument, sequence, computeState);
        }

		bool IChartNodeInt.SetParent(IChartNodeInt parent)
		{
			return SetParent(parent);
		}
		internal virtual bool SetParent(IChartNodeInt parent)
		{
			if (m_bIsDisposed)
				throw new ObjectDisposedException(ToString(), LightningChart.TEXT_OBJECT_IS_DISPOSED);

			// hasChanged is true only when the parent object changes. Passing the node itself as
			// parent keeps the old parent and leaves the cached chart as it was, and the call
			// returns false.
			bool hasChanged = false;
            LightningChart paramchart = m_chart;
            if (parent != this)
			{
				if (parent != m_parent)
				{
                    // Warns through the chart when the node already had a different parent, then
                    // takes the new one anyway.
                    ReportParentingErrorIfConflict(this, parent);
					hasChanged = true;
                    m_parent = parent;
				}
				// A null parent detaches the node from its chart as well.
				paramchart = ((parent == null) ? null : parent.Chart);
			}
			if (this.m_bIsDisposed)
			{
                #region If Parent was already Disposed
                if (paramchart != null)
					paramchart.NotifyIssue(
						MessageSeverity.Warning,
						MessageType.DisposedObjectAction,
						this,
						"Disposed object can't have a parent.",
						new StackTrace().ToString(),
						false,
						null);
				return false;
                #endregion
            }
            // When the node leaves a chart it had, its draw data is freed before the new chart is
            // cached. Gaining a chart from none, or keeping the same chart, keeps the data.
            if (m_chart != null && m_chart != paramchart)
				if (this is IDDContainer)
					(this as IDDContainer).FreeDrawData();

            m_chart = paramchart;

            return hasChanged;
		}        
        
        #endregion

        #region Error Reporting
        //~~~

		/// <summary>
		/// <para>Calls LightningChart.NotifyIssue() to give notice about an event.</para>
		/// return false if no chart is attached. In most cases it may indicate error in library code.
		/// </summary>
		/// <param name="severity"></param>
		/// <param name="messageType"></param>
		/// <param name="msg"></param>
		/// <param name="moreDetails"></param>
		/// <param name="getSystemInfo"></param>
		/// <param name="exception"></param>
		/// <param name="sender">null to use <c>this</c></param>
		/// <returns></returns>
		internal bool NotifyIssue(
			MessageSeverity severity,
			MessageType messageType,
			string msg = "",
			string moreDetails = null,
			bool getSystemInfo = false,
			Exception exception = null,
			object sender = null)
		{
			// Missing arguments get defaults: the node itself as sender, a message built from type
			// and severity, and the current stack trace as details. Without a chart the report
			// goes only to debug output and false is returned.
			if (sender == null)
				sender = this;
			if (string.IsNullOrEmpty(msg))
				msg = String.Format("{0} caused by {1}", messageType.ToString(), severity.ToString());
			if (moreDetails == null)
				moreDetails = new StackTrace().ToString();
			bool hasChart = false;
            if (this.m_chart != null)
            {
                m_chart.NotifyIssue(
					severity,
					messageType,
					sender,
					msg,
					moreDetails,
					getSystemInfo,
					exception);
				hasChart = true;
            }
            else
            {
				DebugTools.WriteLine("Serious error. "
					+ messageType.ToString() + " - " 
					+ severity.ToString() + " - "
					+ msg + " - "
					+ sender.GetType().Name + " - "
					+ moreDetails);
                hasChart = false;
            }
			return hasChart;
		}

		#region CheckIfInvalidRefAndComplain
		//~~

		enum InvalidRefReason
		{
			None = 0,
			Null = 1,
			Disposed = 2
		}

		//-

		private InvalidRefReason CheckValidRef(object _thisItem)
		{
			// Null is detected first. Only ChartNode objects can be found disposed; any other
			// non-null object counts as valid.
			if (_thisItem == null)
				return InvalidRefReason.Null;

			ChartNode thisItem = _thisItem as ChartNode;
			if (thisItem != null)
				if (thisItem.m_bIsDisposed)
					return InvalidRefReason.Disposed;

			return InvalidRefReason.None;
		}

		//-

		/// <summary>
		/// <para>Check if any of a set of objects are null or disposed. __If any are found, an issue is reported with NotifyIssue__</para>
		/// <para>Used from many methods that take IEnumerables[] of other LC Objects, like AddRange()</para>
		/// </summary>
		/// <param name="items"></param>
		/// <returns>a value indicating whether the argument is/was invalid</returns>
		protected bool CheckIfInvalidRefAndComplain(object[] items)
		{
			// Stops at the first bad item, so the message type reflects that item only: for [node,
			// null, disposedNode] the report is NullRefError. A null array is invalid with
			// NullRefError, while an empty array passes.
			bool hasInvalidItem = false;
			bool hasDisposedItem = false;
			if (null != items)
			{
				foreach (object item in items)
				{
					InvalidRefReason reason = CheckValidRef(item);
					if (InvalidRefReason.None != reason)
					{
						if (InvalidRefReason.Disposed == reason)
							hasDisposedItem = true;
						hasInvalidItem = true;
						break;
					}
				}
			}
			else
				hasInvalidItem = true;
			if (hasInvalidItem)
			{
				string msg = "Invalid ref(s) supplied.";
				MessageType msgType = hasDisposedItem ? MessageType.ObjLifetimeError : MessageType.NullRefError;
				NotifyIssue(MessageSeverity.RecoverableError, msgType, msg);
				return true;
			}
			return false;
		}
		/// <summary>
		/// <para>Check if argument is null or disposed. __If so an issue is reported with NotifyIssue__</para>
		/// <para>Used from many methods that take IEnumerables[] of other LC Objects, like AddRange()</para>
		/// </summary>
		/// <param name="item"></param>
		/// <returns>a value indicating whether the argument is/was invalid</returns>
		protected bool CheckIfInvalidRefAndComplain(object item)
		{
			// Same check for a single object, reported as a RecoverableError.
			InvalidRefReason reason = CheckValidRef(item);
			if (InvalidRefReason.None == reason)
				return false;
			string msg = "Invalid ref(s) supplied.";
			MessageType msgType = reason == InvalidRefReason.Disposed ? MessageType.ObjLifetimeError : MessageType.NullRefError;
			NotifyIssue(MessageSeverity.RecoverableError, msgType, msg);
			return true;
		}
		#endregion

		private static string m_sParentChangedErrorMsg = "Conflicting Parent assignment! Loses parent " + "ChartNode(" + "Type" + ")" + " Gains Parent " + "ChartNode(Type" + ")";
		#region ReportParentingErrorIfConflict
		/// <summary>
		/// </summary>
		/// <param name="child"></param>
		/// <param name="newParent"></param>
		/// <returns>true if the report was completed</returns>
		internal static bool ReportParentingErrorIfConflict(IChartNodeInt child, IChartNodeInt newParent)
		{
			// Returns false without reporting when either side is null, when the child had no
			// parent, when the parent is unchanged, or when neither side has a chart. The child's
			// chart is tried before the new parent's.
			if (child == null)
				return false;
			if (newParent == null)
				return false;
			IChartNodeInt oldParent = child.Parent;
			if (oldParent != newParent && oldParent != null)
			{
				LightningChart chart = null;
				if (chart == null)
					chart = child.Chart;
				if (chart == null)
					chart = newParent.Chart;
				if (null != chart)
				{
					chart.NotifyIssue(
						MessageSeverity.Warning,
						MessageType.ParentSharingError,
						child,
						m_sParentChangedErrorMsg +
						"ChartNode(" + oldParent.GetType().Name + ")" +
						" Gains Parent " + "ChartNode(" + newParent.GetType().Name,
						null,
						false,
						null);
					return true;
				}
			}
			return false;
		}
		#endregion
		#endregion

		#region IChartNodeInt
		//~~

		LightningChart IChartNodeInt.Chart { get { return m_chart; } }
		IChartNodeInt IChartNodeInt.Parent { get { return m_parent; } }
        #endregion

        #region Static helpers
        //~

        internal static LightningChart GetParentChart(
			object from)
		{
			// A cached chart is the fast path. Otherwise parent links are followed while the
			// object is a ChartNode, and the object reached is returned only if it is a chart.
			if (from is IChartNodeInt && (from as IChartNodeInt).Chart != null)
				return (from as IChartNodeInt).Chart;

			while (from != null && from is ChartNode)
				from = (from as ChartNode).m_parent;

			if (from != null && from is LightningChart)
				return from as LightningChart;

			return null;
		}

		//-

		internal bool IsDisposed
		{
			[DebuggerStepThrough]
			get
			{
				return m_bIsDisposed;
			}
		}
        #endregion
        
        #region Utils
        //~~

        internal RenderingEngine.IRenderingEngine GetRenderingEngine()
        {
            // Returns the chart's m_rd, or null while the node is not attached to a chart.
            if (null != m_chart)
                return m_chart.m_rd;
            return null;
        }

        #endregion

        #region Object set/zero templates
        //~~

		internal static void SetObj<T>(
			ref T current,
			T newObj,
			IChartNodeInt parent,
			Action nullAction = null) where T : class, IChartNodeInt
		{
			// The old object is disposed only if it differs from the new one, so assigning the
			// same instance again keeps it alive. The new object is then given the parent, or
			// nullAction runs when null is assigned.
			if ((current as System.IDisposable) != null)
				if (current != newObj)
					(current as System.IDisposable).Dispose();
			current = newObj;
			if (newObj != null)
				newObj.SetParent(parent);
			else if (nullAction != null)
				nullAction();
		}

		#endregion

		#region value change template
		//~~

		/// <summary>
		/// sets <paramref name="current"/> to <paramref name="newValue"/> if they are not equal
		/// </summary>
		/// <param name="current"></param>
		/// <param name="newValue"></param>
		/// <returns>true if <paramref name="current"/> was changed</returns>
		internal static bool OnValueChanged<T>(
			ref T current,
			T newValue)
			where T : IComparable
		{
			// CompareTo is called on current, so current must not be null. With current 5 and
			// newValue 5, nothing changes and false is returned; with newValue 7, current becomes
			// 7 and true is returned.
			if (current.CompareTo(newValue) == 0)
				return false;
			else
				current = newValue;
			return true;
		}

		#endregion
	};

	#endregion
}
