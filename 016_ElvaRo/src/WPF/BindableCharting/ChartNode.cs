using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using ElvaRo.WPF.BindableCharting.Diag;
using ElvaRo.WPF.BindableCharting.TypeConverters;

[assembly: CLSCompliant(true)]

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Base class for all chart's visual elements, with actual content implementation left to subclasses.
    /// </summary>
    /// <remarks>
    /// Chart node on its physical basis is wrapper object for members argument to various Chart's unmanaged DLL commands.
    /// <para>This base class resolves simple painting logic by just associating one rendering engine instance to one independent chart node. </para>
    /// <para>Note, that when a particular rendering engine command takes more than one such objects as an argument it will require that all needed chart nodes must be direct sibling nodes to each other. This requirement exists because "layout" information is sometimes hidden in some of the nodes' own fields, and sometimes it is bit more indirect thing: for example XY chart rendering object reads the axis label setters to pick up position information. </para>
    /// </remarks>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Chart base node")]
    public class ChartNode : Freezable, IChartNode, IDisposable, IChartNodeInt
    {
        enum ObjectRefResult { OK, NullRef, DisposedObject };
        [NonSerialized]
        bool m_bIsDisposed;

        [NonSerialized]
        protected bool m_bIsDisposedByOwner;

        [NonSerialized]
        internal bool m_bForceDDCreationForAllData;

        #region Construction related (internal)

        /// <summary>
        /// construction.
        /// </summary>
        /// <permission cref="System.Security.PermissionSet">Public Access</permission>
        public ChartNode()
            : base()
        {
            m_bIsDisposed = false;
            m_bIsDisposedByOwner = false;
        }
        public ChartNode(IChartNode owner)
            : this()
        {
            // An owner that does not implement IChartNodeInt leaves both the owner and the chart
            // null.
            m_owner = owner as IChartNodeInt;
            m_chart = owner is IChartNodeInt ? (owner as IChartNodeInt).Chart : null;
        }

        [NonSerialized]
        internal IChartNodeInt m_owner;
        [NonSerialized]
        internal LightningChart m_chart;

        #endregion

        public void Dispose()
        {
            // Finalization is suppressed before the cleanup runs, so a cleanup that throws still
            // leaves no finalizer pending.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// With disposing false only the references are cleared and draw data is not freed, because
        /// other managed objects must not be touched then.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this is IDDContainer)
                    (this as IDDContainer).FreeDrawData();
                m_bIsDisposedByOwner = true;
            }

            ImplDispose(this);
            
            // These references are cleared on both paths, so later messages from this node find no
            // chart and cannot be delivered.
            m_owner = null;
            m_chart = null;
            m_bIsDisposed = true;
        }

        /// <summary>
        /// Hook for subclasses (removing the node from its view's list); it runs before the owner and
        /// chart links are cleared, so both are still readable there.
        /// </summary>
        internal virtual void ImplDispose(ChartNode that)
        {
        }

        #region Update / invalidation & "parent" tree interfaces (internal)

        void IChartNodeInt.ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            ChildPropertyChanged(relayer, source, flags, param);
        }

        internal virtual void ChildPropertyChanged(object relayer, object source, uint flags = 0, string param = null)
        {
            // Changes made after disposal are refused here instead of being passed up to a chart
            // that may already be gone.
            if (m_bIsDisposed)
                throw new ObjectDisposedException(this.ToString(), "Trying to change property on disposed item.");

            // A node without an owner ends the relay silently, so changes on detached nodes cause
            // no redraw.
            if (m_owner != null)
            {
                m_owner.ChildPropertyChanged(relayer, source, flags, param);
            }
        }
        #endregion

        #region Subnode owner management
        bool IChartNodeInt.SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            return SetSubNodeOwners(ownerNode);
        }

        /// <summary>
        /// IChartNodeInt.SetSubNodeOwners implementation.
        /// </summary>
        internal virtual bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // A disposed node can still be reached here while the chart tears down its dependency
            // properties, so this is only a warning and processing goes on.
            if (m_bIsDisposed && m_chart != null)
                m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "Illegal parent setting of disposed object detected. Possible false positive result due to Dependency properties handling on Chart disposal.", new StackTrace().ToString());
        
            // Reports true only when the owner reference itself changed; a chart change under the
            // same owner returns false.
            bool bChanged = false;
            LightningChart newChart = m_chart;
            // A node passed as its own owner is ignored, so it never becomes its own parent and
            // the owner chain cannot loop on itself.
            if (ownerNode != this) //just checking / coding some defences
            {
                if (ownerNode != m_owner)
                {
                    // Runs before m_owner is replaced, because the check reads the current parent
                    // through the interface to detect sharing between two parents.
                    PrevOwnerCheck(this, ownerNode);
                    bChanged = true;
                    m_owner = ownerNode;
                }
                // The chart always follows the owner, even when the owner is unchanged, so a
                // parent that has since joined or left a chart passes that on to this node.
                newChart = ownerNode == null ? null : ownerNode.Chart;
            }
            // The owner may already have been replaced above, but a disposed node never takes a
            // new chart and always returns false.
            if (m_bIsDisposed) //detect re-attaching of this node to a new chart instance - this is a problem
            {
                if (newChart != null)
                    newChart.HandleChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "Illegal parent setting of disposed object detected", new StackTrace().ToString());
                
                return false;
            }

            // Draw data belongs to the old chart's rendering engine, so it is freed before the
            // node moves to another chart or is detached.
            if (m_chart != null && m_chart != newChart && this is IDDContainer)
                (this as IDDContainer).FreeDrawData();
            m_chart = newChart;

            return bChanged;
        }
        #endregion





        #region Chart exception and complain handling

        #region Throw possibility
        /// <summary>
        /// Report a chart message, which may be either serves as an (internally) recoverable error, or things that might result as a bug completely outside of the LanneRen library's scope. Note that this function may introduce a chart exception if MessageSeverity is CriticalError.
        /// </summary>
        /// <param name="severity">Defines the severity of the error, each of which may have separate handling routines.</param>
        /// <param name="type">Defines type of the error</param>
        /// <param name="details">Shows very, very specific information (very specific like in error location detail) if available.</param>
        /// <param name="forceThrow">If true, forces the exception to be thrown regardless of what MessageSeverity argument is given and what are the current preferences.</param>
        /// <param name="exception">Input (base) Exception object if present.</param>
        /// <param name="source">The source object that is responsible for generating this message.</param>
        /// <returns>True if report was delivered (= it can be attached exception), false otherwise.</returns>
        internal bool HandleChartMessage(MessageSeverity severity, MessageType type, string details = "", string stackTrace = null
            , bool forceThrow = false, Exception exception = null, object source = null)
        {
            // Messages raised by helper code on behalf of this node are credited to this node when
            // no other source is given.
            if (source == null)
                source = this;//this comes handy when we are already "close" to the desired source but some intrabase object will call us;
            if (String.IsNullOrEmpty(details))
                details = string.Format("Chart message of type {0} and severity {1}", type, severity);
            // The trace is captured here, so it includes this method's own frame.
            if (stackTrace == null)
                stackTrace = new StackTrace().ToString();
            bool bReported = false;
            // With no chart attached the message cannot reach the user's handlers and only goes to
            // the development assert. CriticalError then never throws.
            if (m_chart != null)
            {
                m_chart.HandleChartMessage(severity, type, source, details, stackTrace, forceThrow, exception);
                bReported = true;
            }
            else
            {
                Asserts.AssertDev(String.Format("Undelivered chart message, due to missing reference. type:{0}, severity: {1}, details: '{2}', source: {3}, stackTrace: '{4}'",
                    type, severity, details, source.GetType().Name, stackTrace));

                bReported = false;
            }
            return bReported;
        }
        #endregion Throw possibility





        /// <summary>
        /// Check for code's possible "illegal" of "unexpected" internal undefined null references in single item
        /// </summary>
        /// <param name="item">"Item to check"</param>
        /// <returns>Result telling whether the reference is valid, null or points to a disposed object.</returns>
        private ObjectRefResult CheckIfInvalidRef(object item)
        {
            if (item == null)
                return ObjectRefResult.NullRef;
            ChartNode node = item as ChartNode;
            if (node != null && node.IsDisposed)
                return ObjectRefResult.DisposedObject;
            return ObjectRefResult.OK;
        }

        /// <summary>
        /// Check for code's possible "illegal" of "unexpected" internal undefined null references
        /// </summary>
        /// <param name="items">"Items to check"</param>
        /// <returns>True if there were illegal null references. In this case the natural behavior is call complain function.</returns>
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

                        // The scan stops at the first invalid item, so only one message is raised,
                        // and its type comes from that first item only.
                        bSuspiciousNulls = true;
                        break;
                    }
                }
            }
            else
            {
                // A null array counts as invalid, in the same way as a null item.
                bSuspiciousNulls = true;
            }

            if (bSuspiciousNulls)
            {
                string message = "Required internal object was null, recovery from situation is attempted, but it can result in weird functionality or something missing from rendered image.";
                MessageType bug_type = bDisposedInstanceUsed ? MessageType.DisposedObjectAction : MessageType.BugInternalChartCode;
                HandleChartMessage(MessageSeverity.RecoverableError, bug_type, message, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check for code's possible "illegal" of "unexpected" internal undefined null references
        /// </summary>
        /// <param name="item">"Items to check"</param>
        /// <returns>True if there were illegal null references. In this case the natural behavior is call complain function.</returns>
        protected bool CheckIfInvalidRefAndComplain(object item)
        {
            var result = CheckIfInvalidRef(item);
            if (result == ObjectRefResult.OK)
                return false;
            string message = "Required internal object was null, recovery from situation is attempted, but it can result in weird functionality or something missing from rendered image.";
            MessageType bug_type = result == ObjectRefResult.DisposedObject ? MessageType.DisposedObjectAction : MessageType.BugInternalChartCode;
            HandleChartMessage(MessageSeverity.RecoverableError, bug_type, message, null);
            return true;
        }

        private static string m_sParentChangedErrorMsg = "Chart objects parent changed. This could indicate sharing chart's object between multiple parents, and that is not supported";

        internal static bool PrevOwnerCheck(IChartNodeInt target, IChartNodeInt NewParent)
        {
            if (target != null && NewParent != null)
            {
                // The current parent is read before the caller replaces it; a node with no parent
                // yet is never reported.
                IChartNodeInt prevoiusOwner = target.Parent;
                if (prevoiusOwner != NewParent && prevoiusOwner != null)
                {
                    LightningChart obj = null;
                    // The message goes through the target's chart, or else the new parent's chart.
                    // With neither, nothing is reported and false is returned.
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

        #endregion



        LightningChart IChartNodeInt.Chart
        {
            get { return this.m_chart; }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get { return this.m_owner; }
        }

        //Get chart from node
        internal static LightningChart GetChartFromOwner(object item)
        {
            // Prefers a chart cached on the node; otherwise it walks m_owner links up to a
            // non-ChartNode owner, which counts only if it is the chart itself.
            if (item is IChartNodeInt && (item as IChartNodeInt).Chart != null)
                return (item as IChartNodeInt).Chart;
            while (item != null && item is ChartNode)
            {
                item = (item as ChartNode).m_owner;
            }
            if (item != null && item is LightningChart)
                return item as LightningChart;
            return null;
        }

        #region Helpers for dependency property registration
        /// <summary>
        /// A separate delegate type, so callers pass it here and it is adapted through Invoke when
        /// the metadata is built.
        /// </summary>
        internal delegate object CoerceValueDelegate(DependencyObject d, object e); //Incompatible with System.Windows.CoerceValueCallback

        /// <summary>
        /// Registers a dependency property. Parameter number overload one.
        /// </summary>
        /// <param name="name">Dependency property name.</param>
        /// <param name="defaultValue">Dependency property default value.</param>
        /// <param name="propertyChangedCallback">Property changed callback.</param>
        /// <returns>A dependency containing the specified property name, default value and property changed callback.</returns>
        internal static DependencyProperty RegisterDependencyProperty<TYPE, OWNERTYPE>(string name, TYPE defaultValue, PropertyChangedCallback propertyChangedCallback,
            CoerceValueDelegate coerceValueDelegate = null, ValidateValueCallback validateValueCallback = null)
        {
            DependencyProperty dp = null;
            // A validation callback is used only together with a coerce delegate; passed alone it
            // is ignored.
            if (coerceValueDelegate != null && validateValueCallback != null)
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueDelegate.Invoke), validateValueCallback.Invoke);
            else if (coerceValueDelegate != null)
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueDelegate.Invoke));
            else
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke));
            return dp;
        }
        #endregion

        /// <summary>
        /// Invalidation without dirty flags (the form that most property setters call).
        /// </summary>
        internal void InvalidateChart()
        {
            InvalidateChart(0, null);
        }

        //Proper invalidation w/dirty flags
        internal virtual void InvalidateChart(uint flags, string param = null)
        {
            // The chart is looked up through the owner chain, so a node whose own m_chart is not
            // yet set can still find it.
            LightningChart Chart = BindableCharting.ChartNode.GetChartFromOwner(this);
            if (Chart != null && !m_bIsDisposed && !Chart.m_bDisposing)
            {
                lock (Chart.m_renderingStateLock)
                {
                    // The counter is raised while the change travels up and lowered afterwards.
                    // This stops the relay from starting a render of its own, and the single
                    // render request below does it instead. The counter is lowered even when the
                    // relay throws.
                    ++Chart.m_iBeginEndUpdateCount;
                }
                try
                {
                    ChildPropertyChanged(this, this, flags, param);
                }
                finally
                {
                    lock (Chart.m_renderingStateLock)
                    {
                        --Chart.m_iBeginEndUpdateCount;
                    }
                }

                Chart.RequestRenderingWpf();
            }
        }

        #region Freezable implementations
        /// <summary>
        /// Subclasses that need a clone of their own type must override this; otherwise clones come
        /// out as plain ChartNode.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ChartNode();
        }

        protected override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
            // WritePreamble and WritePostscript wrap the copying of private fields, so the change
            // is checked for thread access and frozen state and then announced the way Freezable
            // expects.
            this.WritePreamble();

            ClonePrivates(sourceFreezable);

            this.WritePostscript();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified developmentObject using base (non-animated) property values.
        /// </summary>
        ///<param name="sourceFreezable">The DevelopmentObject to clone.</param>
        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            base.CloneCurrentValueCore(sourceFreezable);
            this.WritePreamble();

            ClonePrivates(sourceFreezable);

            this.WritePostscript();
        }

        /// <summary>
        /// Makes the current instance a frozen clone of the specified developmentObject. 
        /// If the source developmentObject is frozen, this methodName copies its references; otherwise, 
        /// it calls GetCurrentValueCore.
        /// </summary>
        ///<param name="sourceFreezable">The instance to copy.</param>
        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            // Private fields are copied before the base freezes the clone; after freezing,
            // WritePreamble would throw.
            this.WritePreamble();
            ClonePrivates(sourceFreezable);
            this.WritePostscript();
            base.GetAsFrozenCore(sourceFreezable);
        }

        /// <summary>
        /// Makes the current instance a frozen clone of the specified developmentObject.
        /// This method makes a frozen copy of the source with current values.
        /// </summary>
        ///<param name="sourceFreezable">The animated developmentObject to copy.</param> 
        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            this.WritePreamble();
            ClonePrivates(sourceFreezable);
            this.WritePostscript();
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
        }

        protected virtual void ClonePrivates(Freezable sourceFreezable)
        {
            ChartNode source = sourceFreezable as ChartNode;
            // The clone shares the source's owner and chart references; it is not attached as a
            // child. sourceFreezable must be a ChartNode.
            this.m_owner = source.m_owner;
            this.m_chart = source.m_chart;
        }
        #endregion Freezable implementations


        #region Internal public (<=> not for user) functions

        internal bool IsDisposed
        {
            [DebuggerStepThrough]
            get { return m_bIsDisposed; }
        }

        internal ElvaRo.RenderingEngine.IRenderingEngine GetEngine()
        {
            if (this.m_chart != null)
                return m_chart.m_rd;
            else
                return null;
        }

        internal static void SetMember<T>(ref T member, T value, IChartNodeInt owner, Action createAction = null)
            where T : class, IChartNodeInt
        {
            // The replaced member is disposed only when a different instance is given; assigning
            // the same instance again leaves it alive.
            if (member is IDisposable && member != null && member != value)
                (member as IDisposable).Dispose();
            member = value;
            if (member != null)
                member.SetSubNodeOwners(owner);
            else if (createAction != null)//for convenience
                createAction();
        }

        /// <summary>
        /// Update value if it is not the same as the current value.
        /// </summary>
        /// <returns>True if the new value is valid.</returns>
        internal static bool UpdateValue<TYPE>(ref TYPE original, TYPE newValue)
            where TYPE : IComparable
        {
            // original must not be null, or CompareTo throws.
            if (original.CompareTo(newValue) == 0)
                return false;
            original = newValue;
            return true;
        }

        #endregion


        /// <summary>
        /// Helper for handling collection change properties - binding all '''http://msdn.microsoft.com/en-us/library/system.windows.freezablecollection.getcurrentvalueascollection%28v=vs.110%29.aspx'''
        /// </summary>
        internal static void HandleCollectionChange<COLLECTION, TYPE>(ChartNode owner, COLLECTION newCollection, COLLECTION oldCollection, ref COLLECTION listToUpdate, bool invalidaChart = true)
            where COLLECTION : ChildObjectCollection<TYPE>
            where TYPE : ChartNode
        {
            // Passing the same collection again does nothing and does not invalidate.
            if (newCollection == oldCollection)
                return;
            listToUpdate = newCollection;
            if (oldCollection != null)
            {
                // The old collection is unhooked before the new one is hooked up, so it stops
                // sending changes to this owner.
                oldCollection.m_ownerWeakReference.Target = null;
                oldCollection.UnsubscribeFromCollectionChanged();
            }
            if (newCollection != null)
            {
                newCollection.m_ownerWeakReference.Target = owner;
                newCollection.SubscribeToCollectionChanged();
                // Existing items are attached at once; items added later come through the
                // collection-changed subscription.
                foreach (TYPE item in newCollection)
                    item.SetSubNodeOwners(owner);
                
                //free auto axis resources
                var axisOwner = owner as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;
                // Axis draw data cached by a ViewXY is freed because its axis collection may have
                // been replaced.
                if (axisOwner != null)
                    axisOwner.FreeAxesDrawData();
            }
            if (invalidaChart)
                owner.InvalidateChart(0);
        }
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ChartOptions : ChartNode
    {
        internal bool m_bFallbackWpfImagePresentation = false;
        internal bool m_bAllowInternalMouseCursorChange = true;
        internal bool m_bWheelRequiresFocus = false;
        internal bool m_bShowDebugData = false;

        internal bool m_bThrowOnError;
        internal bool m_bAllowDPIChangeInduceWindowResize = false;

        /// <summary>
        /// A const is static and never serialized, so NonSerialized has no effect on it.
        /// </summary>
        [NonSerialized]
        const HintsVisible d_ShowHintsDefault = HintsVisible.Always;
        internal HintsVisible m_ShowHints = d_ShowHintsDefault;

        internal bool m_bAllowUserInteractionWithInteractionDevice = true;
        internal bool m_bRaiseEventsAfterDraw = false;

        internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;

        public ChartOptions(IChartNode owner)
            : base(owner)
        {
        }
        public ChartOptions()
            : this(null)
        {
        }

        public override string ToString()
        {
            return "";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Dependency property implementations

        /// <summary>
        /// Falls back to the WPF image presentation instead of the D3D image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool FallbackWpfImagePresentation
        {
            get { return m_bFallbackWpfImagePresentation; }
            set
            {
                m_bFallbackWpfImagePresentation = value;
                // The flag is stored even when no engine exists yet; it reaches the engine only if
                // one is attached now and supports debug rendering.
                if(m_chart != null && m_chart.m_rd != null) if (m_chart.m_rd is ElvaRo.RenderingDefinitions.IDebugRE)
                    (m_chart.m_rd as ElvaRo.RenderingDefinitions.IDebugRE).UseD3DImage = !m_bFallbackWpfImagePresentation;
            }
        }

        /// <summary>
        /// Identifies the WheelRequiresFocus dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        /// <value>True if enabled, false otherwise.</value>
        public static readonly DependencyProperty WheelRequiresFocusProperty = DependencyProperty.Register("WheelRequiresFocus", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(false, WheelRequiresFocusChanged));
        /// <summary>
        /// Equals <see cref="WheelRequiresFocusProperty"/>.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        public bool WheelRequiresFocus
        {
            get { return (bool)GetValue(WheelRequiresFocusProperty); }
            set { SetValue(WheelRequiresFocusProperty, value); }
        }
        private static void WheelRequiresFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartOptions).m_bWheelRequiresFocus = (bool)e.NewValue;
        }

        /// <summary>
        /// Identifies the AllowInternalCursorChange dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        /// <value>True if enabled, false otherwise.</value>
        public static readonly DependencyProperty AllowInternalCursorChangeProperty = DependencyProperty.Register("AllowInternalCursorChange", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(true, AllowInternalMouseCursorChangeChanged));
        /// <summary>
        /// Equals <see cref="AllowInternalCursorChangeProperty"/>.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(true)]
        [Description("Allow internal cursor change.")]
        public bool AllowInternalCursorChange
        {
            get { return (bool)GetValue(AllowInternalCursorChangeProperty); }
            set { SetValue(AllowInternalCursorChangeProperty, value); }
        }
        private static void AllowInternalMouseCursorChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The values are boxed, so == compares references; two separate boxes of the same bool
            // do not match, and this check only skips the case where both are the same object.
            if (e.NewValue == e.OldValue)
                return;
            //for some reason, dependancy property migth set's it's value as object
            //it should convert it back to a boolean (as specified when registering the property)
            //but when actually getting the value at a later time it will crash

            //so we have to parse it at the first time this property is registered and store a flag value (as we need to access this information at a later time)
            ((ChartOptions)d).m_bAllowInternalMouseCursorChange = (bool)e.NewValue;
        }

        /// <summary>
        /// Identifies the ShowDebugData dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty ShowDebugDataProperty = DependencyProperty.Register("ShowDebugData", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(false, ShowDebugDataChanged));
                                                                                 
        /// <summary>
        /// Equals <see cref="ShowDebugDataProperty"/>.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Controls showing debugging information on chart.")]
        public bool ShowDebugData
        {
            // The getter reads the mirror field, not the dependency property, so it shows the last
            // value passed to the changed callback.
            get { return m_bShowDebugData; }
            set { SetValue(ShowDebugDataProperty, value); }
        }
        private static void ShowDebugDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart= d as ChartOptions;
            chart.m_bShowDebugData = (bool)e.NewValue;
            chart.ChildPropertyChanged(chart, chart, 0, null);
        }

        /// <summary>
        /// Identifies the ShowHints dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty ShowHintsProperty = DependencyProperty.Register("ShowHints", typeof(HintsVisible), typeof(ChartOptions),
                                                                                 new PropertyMetadata(d_ShowHintsDefault, ShowHintsChanged));
                                                                                 
        /// <summary>
        /// Equals <see cref="ShowHintsProperty"/>.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(d_ShowHintsDefault)]
        [Description("Selects when to show hints about the use of some critical properties.")]
        public HintsVisible ShowHints
        {
            get { return m_ShowHints; }
            set { SetValue(ShowHintsProperty, value); }
        }
        private static void ShowHintsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartOptions chart = (ChartOptions)d;
            chart.m_ShowHints = (HintsVisible)e.NewValue;
            // Hint text is rebuilt only while attached to a chart; the change is passed up in any
            // case.
            if (((IChartNodeInt)chart).Chart != null)
                ((IChartNodeInt)chart).Chart.UpdateHintText();
            chart.ChildPropertyChanged(chart, chart, 0, null);
        }

        /// <summary>
        /// Identifies the ThrowChartExceptions dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty ThrowChartExceptionsProperty = DependencyProperty.Register("ThrowChartExceptions", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(false, ThrowChartExceptionsChanged));
        /// <summary>
        /// Throw/don't throw chart exceptions.
        /// </summary>
        [Category("Chart")]
        [Description("Throw/don't throw chart exceptions.")]
        [DefaultValue(false)]
        public bool ThrowChartExceptions
        {
            get { return (bool)GetValue(ThrowChartExceptionsProperty); }
            set { SetValue(ThrowChartExceptionsProperty, value); }
        }
        internal static void ThrowChartExceptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ...since the dependency property is returning an object type ...
            if (e.NewValue == e.OldValue)
                return;

            ((ChartOptions)d).m_bThrowOnError = (bool)e.NewValue;
        }

         /// <summary>
        /// Identifies the AllowUserInteraction dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty AllowUserInteractionProperty = DependencyProperty.Register("AllowUserInteraction", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(true, MouseInteractionChanged));
        /// <summary>
        /// Allow user interaction
        /// </summary>
        [Category("Chart")]
        [Description("Allow user interaction")]
        public bool AllowUserInteraction
        {
            get { return (bool)GetValue(AllowUserInteractionProperty); }
            set { SetValue(AllowUserInteractionProperty, value); }
        }
        
        /// <summary>
        /// Identifies the RaiseEventsAfterDraw dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty RaiseEventsAfterDrawProperty = DependencyProperty.Register("RaiseEventsAfterDraw", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(false, RaiseEventsAfterDrawChanged));
        /// <summary>
        /// Defines if raising certain events is delayed until end of the frame.
        /// </summary>
        [Category("Chart")]
        [Description("Defines if raising certain events is delayed until end of the frame.")]
        [DefaultValue(false)]
        public bool RaiseEventsAfterDraw
        {
            get { return m_bRaiseEventsAfterDraw; }
            // SetCurrentValue keeps any binding or style on the property, unlike SetValue in the
            // other setters.
            set { SetCurrentValue(RaiseEventsAfterDrawProperty, value); }
        }

        /// <summary>
        /// Identifies the AllowDPIChangeInduceWindowResize dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty AllowDPIChangeInduceWindowResizeProperty = DependencyProperty.Register("AllowDPIChangeInduceWindowResize", typeof(bool), typeof(ChartOptions),
                                                                                 new PropertyMetadata(false, AllowDPIChangeInduceWindowResizeChanged));
        /// <summary>
        /// Allow/don't allow LanneRen automatic resize
        /// </summary>
        [Category("Chart")]
        [Description("Allow/don't allow LanneRen automatic resize")]
        [DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize
        {
            get { return (bool)GetValue(AllowDPIChangeInduceWindowResizeProperty); }
            set { SetValue(AllowDPIChangeInduceWindowResizeProperty, value); }
        }
        internal static void AllowDPIChangeInduceWindowResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ...since the dependency property is returning an object type ...
            if (e.NewValue == e.OldValue)
                return;
            ((ChartOptions)d).m_bAllowDPIChangeInduceWindowResize = (bool)e.NewValue;
        }

        /// <summary>
        /// Change of the mouse interaction
        /// </summary>
        /// <param name="d">Object</param>
        /// <param name="e">Event args</param>
        internal static void MouseInteractionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ...since the dependency property is returning an object type ...
            if (e.NewValue == e.OldValue)
                return;
            ChartOptions chart = (ChartOptions)d;
            bool newMIValue = (bool)e.NewValue;
            // Returns early when the mirror field already holds the new value, so the map and the
            // chart are left unchanged.
            if (chart.m_bAllowUserInteractionWithInteractionDevice == newMIValue)
                return;
            chart.m_bAllowUserInteractionWithInteractionDevice = newMIValue;
            if (newMIValue == false)
            {
                // When interaction is turned off, the map item under the mouse is cleared, so no
                // hover state is left behind.
                if (chart.m_chart != null && chart.m_chart.m_viewXY != null && chart.m_chart.m_viewXY.m_map != null)
                    chart.m_chart.m_viewXY.m_map.m_mouseOverMapItem = null;
            }
            chart.ChildPropertyChanged(chart, chart, 0, null);
        }

        private static void RaiseEventsAfterDrawChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ...since the dependency property is returning an object type ...
            if (e.NewValue == e.OldValue)
                return;
            ChartOptions chart = (ChartOptions)d;
            bool newValue = (bool)e.NewValue;
            chart.m_bRaiseEventsAfterDraw = newValue;
            chart.ChildPropertyChanged(chart, chart, 0, null);
        }

        /// <summary>
        /// Identifies the ChartMessageMinimumLevel dependency property.
        /// PropertyChanged method processes argument.
        /// </summary>
        public static readonly DependencyProperty ChartMessageMinimumLevelProperty = DependencyProperty.Register("ChartMessageMinimumLevel", typeof(MessageSeverity), typeof(ChartOptions),
                                                                                 new PropertyMetadata(MessageSeverity.Warning, ChartMessageMinimumLevelChanged));
                                                                                 
        /// <summary>
        /// Allows setting a minimum ChartMessage MessageSeverity level. 
        /// </summary>
        /// <remarks>
        /// Messages with a MessageSeverity below the minimum level will not be sent to the user.
        /// </remarks>
        [Category("Chart")]
        [Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.")]
        [DefaultValue(MessageSeverity.Warning)]
        public MessageSeverity ChartMessageMinimumLevel
        {
            get { return (MessageSeverity)GetValue(ChartMessageMinimumLevelProperty); }
            set { SetValue(ChartMessageMinimumLevelProperty, value); }
        }
        private static void ChartMessageMinimumLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            
            ChartOptions chart = (ChartOptions)d;
            chart.m_eChartMessageMinimumLevel = (MessageSeverity)e.NewValue;
            chart.ChildPropertyChanged(chart, chart, 0, null);
        }

        #endregion Dependency property implementations

        #region Freezable implementations
        protected override Freezable CreateInstanceCore()
        {
            return new ChartOptions();
        }

        /// <summary>
        /// Copies the private state of the source instance into this instance.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            ChartOptions source = (sourceFreezable as ChartOptions);
            // Only this mirror field is copied; the other mirror fields keep their defaults in the
            // clone until their dependency property callbacks run.
            this.m_bWheelRequiresFocus = source .m_bWheelRequiresFocus;
            base.ClonePrivates(sourceFreezable);
        }
        #endregion Freezable implementations
    }
}
