using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Base class for all chart's visual elements, with actual content implementation left to subclasses.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Chart base node")]
    public class ChartNode : Freezable, IChartNode, IDisposable, IChartNodeInt
    {
        [NonSerialized]
        bool m_bIsDisposed;

        [NonSerialized]
        internal IChartNodeInt m_owner;
        [NonSerialized]
        internal LightningChart m_chart;

        public ChartNode()
            : base()
        {
        }

        public ChartNode(IChartNode owner)
            : this()
        {
            // An owner that does not implement IChartNodeInt leaves both the owner and the chart null.
            m_owner = owner as IChartNodeInt;
            m_chart = m_owner != null ? m_owner.Chart : null;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Set by Dispose(true): the node was disposed by its owner's code, not by the finalizer.
        /// </summary>
        [NonSerialized]
        internal bool m_bIsDisposedByOwner;

        protected virtual void Dispose(bool disposing)
        {
            m_bIsDisposed = true;
            if (this is IDDContainer)
                (this as IDDContainer).FreeDrawData();
            if (disposing)
            {
                m_bIsDisposedByOwner = true;
                muegk(this);
            }
            m_owner = null;
            m_chart = null;
        }

        /// <summary>
        /// Removes the disposed node from its owner's list; the nodes that an owner keeps in a list
        /// override it. It runs from Dispose(true) while the owner and chart links still stand.
        /// </summary>
        internal virtual void muegk(ChartNode node)
        {
        }

        internal bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        #region IChartNodeInt

        IChartNodeInt IChartNodeInt.Parent
        {
            get { return m_owner; }
        }

        LightningChart IChartNodeInt.Chart
        {
            get { return m_chart; }
        }

        void IChartNodeInt.OnChartObjectPropertyChanged(object sender, object e, uint eventNumber, string ownerMessageInfo)
        {
            ChildPropertyChanged(sender, e, eventNumber, ownerMessageInfo);
        }

        /// <summary>
        /// Passes a change up to the owner; a node without an owner ends the relay.
        /// </summary>
        internal virtual void ChildPropertyChanged(object sender, object e, uint eventNumber, string ownerMessageInfo)
        {
            if (m_bIsDisposed)
                throw new ObjectDisposedException(ToString(), "Trying to change property on disposed item.");
            if (m_owner != null)
                m_owner.OnChartObjectPropertyChanged(sender, e, eventNumber, ownerMessageInfo);
        }

        /// <summary>
        /// Invalidation without dirty flags (the form that most property setters call).
        /// </summary>
        internal void InvalidateChart()
        {
            InvalidateChart(0, null);
        }

        /// <summary>
        /// Announces a change of this node with its dirty flags: the change travels up the owner
        /// chain to the chart, whose change handler repaints.
        /// </summary>
        internal virtual void InvalidateChart(uint flags, string param = null)
        {
            if (!m_bIsDisposed)
                ChildPropertyChanged(this, this, flags, param);
        }

        /// <summary>
        /// InvalidateChart with typed flags (the form that Light3D and Material3D call).
        /// </summary>
        internal void InvalidateInt(InvalidateChartFlags flags, string param)
        {
            InvalidateChart((uint)flags, param);
        }

        /// <summary>
        /// The interface's fourth member is the owner setter (Tile implements it so). It forwards to anglb.
        /// </summary>
        bool IChartNodeInt.IsCallFromChild(IChartNodeInt chartObject)
        {
            return SetSubNodeOwners(chartObject);
        }

        /// <summary>
        /// Sets the owner of this node and takes its chart. Returns true when the owner changed.
        /// </summary>
        internal virtual bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool bChanged = false;
            LightningChart newChart = m_chart;
            if (ownerNode != this)
            {
                if (ownerNode != m_owner)
                {
                    bChanged = true;
                    m_owner = ownerNode;
                }
                newChart = ownerNode == null ? null : ownerNode.Chart;
            }
            if (m_bIsDisposed)
                return false;
            if (m_chart != null && m_chart != newChart && this is IDDContainer)
                (this as IDDContainer).FreeDrawData();
            m_chart = newChart;
            return bChanged;
        }

        #endregion

        #region Helpers for dependency property registration

        /// <summary>
        /// Coerce callback of the registration helpers; adapted through Invoke when the metadata is built.
        /// </summary>
        internal delegate object CoerceValueDelegate(DependencyObject d, object e);

        /// <summary>
        /// Registers a dependency property of OWNERTYPE.
        /// </summary>
        internal static DependencyProperty RegisterDependencyProperty<TYPE, OWNERTYPE>(string name, TYPE defaultValue, PropertyChangedCallback propertyChangedCallback,
            CoerceValueDelegate coerceValueDelegate = null, ValidateValueCallback validateValueCallback = null)
        {
            PropertyMetadata metadata = coerceValueDelegate != null
                ? new PropertyMetadata(defaultValue, propertyChangedCallback, coerceValueDelegate.Invoke)
                : new PropertyMetadata(defaultValue, propertyChangedCallback);
            return DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), metadata, validateValueCallback);
        }

        /// <summary>
        /// Update value if it is not the same as the current value.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        internal static bool UpdateValue<TYPE>(ref TYPE original, TYPE newValue)
        {
            if (Equals(original, newValue))
                return false;
            original = newValue;
            return true;
        }

        /// <summary>
        /// Replaces a child node: the old one is disposed, the new one is owned by owner, and a null
        /// value runs createAction.
        /// </summary>
        internal static void SetMember<T>(ref T member, T value, IChartNodeInt owner, Action createAction = null)
            where T : class, IChartNodeInt
        {
            if (member is IDisposable && member != value)
                (member as IDisposable).Dispose();
            member = value;
            if (member is ChartNode)
                (member as ChartNode).SetSubNodeOwners(owner);
            else if (member == null && createAction != null)
                createAction();
        }

        #endregion

        #region Freezable implementations

        protected override Freezable CreateInstanceCore()
        {
            return new ChartNode();
        }

        protected override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
            WritePreamble();
            ClonePrivates(sourceFreezable);
            WritePostscript();
        }

        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            base.CloneCurrentValueCore(sourceFreezable);
            WritePreamble();
            ClonePrivates(sourceFreezable);
            WritePostscript();
        }

        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            WritePreamble();
            ClonePrivates(sourceFreezable);
            WritePostscript();
            base.GetAsFrozenCore(sourceFreezable);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            WritePreamble();
            ClonePrivates(sourceFreezable);
            WritePostscript();
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
        }

        protected virtual void ClonePrivates(Freezable sourceFreezable)
        {
            ChartNode source = sourceFreezable as ChartNode;
            m_owner = source.m_owner;
            m_chart = source.m_chart;
        }

        #endregion
        #region Invalid reference checks
        // ObjectRefResult, CheckIfInvalidRef and the two CheckIfInvalidRefAndComplain overloads, which the axes and
        // annotations call. The message goes to the chart's HandleChartMessage with this node as its source.
        enum ObjectRefResult { OK, NullRef, DisposedObject };

        private ObjectRefResult CheckIfInvalidRef(object item)
        {
            if (item == null)
                return ObjectRefResult.NullRef;
            ChartNode node = item as ChartNode;
            if (node != null && node.IsDisposed)
                return ObjectRefResult.DisposedObject;
            return ObjectRefResult.OK;
        }

        protected bool CheckIfInvalidRefAndComplain(object[] items)
        {
            bool bSuspiciousNulls = false;
            bool bDisposedInstanceUsed = false;
            if (items != null)
            {
                foreach (var x in items)
                {
                    var result = CheckIfInvalidRef(x);
                    if (result != ObjectRefResult.OK)
                    {
                        if (result == ObjectRefResult.DisposedObject)
                            bDisposedInstanceUsed = true;
                        bSuspiciousNulls = true;
                        break;
                    }
                }
            }
            else
            {
                bSuspiciousNulls = true;
            }

            if (bSuspiciousNulls)
            {
                string message = "Required internal object was null, recovery from situation is attempted, but it can result in weird functionality or something missing from rendered image.";
                MessageType bug_type = bDisposedInstanceUsed ? MessageType.DisposedObjectAction : MessageType.BugInternalChartCode;
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.RecoverableError, bug_type, this, message, null, false, null);
                return true;
            }
            return false;
        }

        protected bool CheckIfInvalidRefAndComplain(object item)
        {
            var result = CheckIfInvalidRef(item);
            if (result == ObjectRefResult.OK)
                return false;
            string message = "Required internal object was null, recovery from situation is attempted, but it can result in weird functionality or something missing from rendered image.";
            MessageType bug_type = result == ObjectRefResult.DisposedObject ? MessageType.DisposedObjectAction : MessageType.BugInternalChartCode;
            if (m_chart != null)
                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, bug_type, this, message, null, false, null);
            return true;
        }
        #endregion

        // The node-level HandleChartMessage that Camera3D, TransparencyRenderItem and View3DBase call: the message goes to
        // the chart with this node as its source. With no chart it is not delivered.
        internal bool HandleChartMessage(MessageSeverity severity, MessageType type, string details = "", string stackTrace = null
            , bool forceThrow = false, Exception exception = null, object source = null)
        {
            if (source == null)
                source = this;
            if (String.IsNullOrEmpty(details))
                details = string.Format("Chart message of type {0} and severity {1}", type, severity);
            if (stackTrace == null)
                stackTrace = new System.Diagnostics.StackTrace().ToString();
            if (m_chart == null)
                return false;
            m_chart.HandleChartMessage(severity, type, source, details, stackTrace, forceThrow, exception);
            return true;
        }
    

        // PrevOwnerCheck, under the name its caller uses (Maps/Tile.cs IsCallFromChild): warns through the chart when a
        // node that has a parent is given another.
        private static string m_sParentChangedErrorMsg = "Chart objects parent changed. This could indicate sharing chart's object between multiple parents, and that is not supported";

        internal static bool ChangeOwner(IChartNodeInt target, IChartNodeInt NewParent)
        {
            if (target != null && NewParent != null)
            {
                IChartNodeInt prevoiusOwner = target.Parent;
                if (prevoiusOwner != NewParent && prevoiusOwner != null)
                {
                    LightningChart obj = null;
                    if (obj == null)
                        obj = target.Chart;
                    if (obj == null)
                        obj = NewParent.Chart;
                    if (obj != null)
                    {
                        obj.HandleChartMessage(MessageSeverity.Warning, MessageType.ParentSharingError, target, m_sParentChangedErrorMsg + " - Parent type changed from " + prevoiusOwner.GetType().Name + " to " + NewParent.GetType().Name);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
