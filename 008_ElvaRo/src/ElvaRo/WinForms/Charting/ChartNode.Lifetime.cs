/*
 * Manages the lifetime and tree links of a chart node: each node keeps a parent link and a cached
 * chart reference, and uses them to relay property changes and deliver chart messages. Disposal
 * marks the node, frees its draw data, runs the ImplDispose hook and then clears both links.
 * Reparenting goes through ChangeParentChartNode, which warns through bmtbw when a node that
 * already has a parent gets another, takes the new parent's chart, and frees draw data when the
 * chart changes. The invalid-reference checks classify arguments as null or disposed and report
 * them to the chart with RecoverableError severity.
 */
using ElvaRo.RenderingEngine;

using System;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting
{

    /// <summary>
    /// Chart base node
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Chart base node")]
    public partial class ChartNode : Freezable, IChartNode, IDisposable, IChartNodeInt
    {

        /// <summary>
        /// Set by Dispose(bool) whatever its argument, and reported by m_bIsDisposed. Once set,
        /// ExecPropertyChanged returns silently and ChangeParentChartNode throws
        /// ObjectDisposedException.
        /// </summary>
        [NonSerialized]
        private bool m_bInitDisposeStarted = false;

        /// <summary>
        /// Set only when Dispose(bool) runs with disposing true, after any draw data has been
        /// freed.
        /// </summary>
        [NonSerialized]
        internal bool m_bDisposeCompleted;

        [NonSerialized]
        internal bool m_bNodeFlag;

        /// <summary>
        /// Upward link that ExecPropertyChanged relays along and ImmediateOrParentChart walks. It
        /// is set by the owner constructor and ChangeParentChartNode, and cleared on dispose.
        /// </summary>
        [NonSerialized]
        internal IChartNodeInt m_Parent;

        /// <summary>
        /// Set by the public Dispose before Dispose(true) runs, so a second public Dispose call
        /// returns at once. It is exposed as m_bIsDisposing.
        /// </summary>
        [NonSerialized]
        private bool m_bIsDisposing_internal;

        /// <summary>
        /// Chart taken from the parent. Messages go to it and the rendering engine is read from it.
        /// It is null while the parent has no chart.
        /// </summary>
        [NonSerialized]
        internal LightningChart m_Chart;

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartNode()
        {
            m_bInitDisposeStarted = false;
            m_bDisposeCompleted = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartNode(IChartNode owner) : this()
        {
            // An owner that is null or does not implement IChartNodeInt leaves both links null.
            // The chart is copied once here and is refreshed only by a later ChangeParentChartNode
            // call.
            m_Parent = owner as IChartNodeInt;
            m_Chart = (owner as IChartNodeInt != null) ? (owner as IChartNodeInt).Chart : null;
        }

        #region Dispose
        /// <summary>
        /// Public virtual Dispose
        /// </summary>
        public void Dispose()
        {
            // A call made after Dispose(bool) has already run, even when it was called directly,
            // does nothing.
            if (m_bIsDisposing || m_bInitDisposeStarted)
            {
                return;
            }

            m_bIsDisposing_internal = true;

            // Dispose(true) is virtual, so derived cleanup runs before finalization is suppressed.
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal virtual Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Draw data is freed only on the disposing path; the disposed flag, ImplDispose and
            // the unlinking below run either way.
            if (disposing)
            {
                //Ask DD Freeing
                if (this is IDDContainer)
                {
                    ((IDDContainer)this).FreeDrawData();
                }
                m_bDisposeCompleted = true;
            }
            // The flag is set before ImplDispose, so any property change raised during that
            // cleanup stops in ExecPropertyChanged instead of reaching the parent.
            m_bInitDisposeStarted = true;

            //Do dispose
            ImplDispose(this);

            //Remove from parent
            m_Parent = null;

            //Remove from chart
            m_Chart = null;
        }

        /// <summary>
        /// Hook for derived cleanup. It runs after the node is marked disposed but while m_Parent
        /// and m_Chart still hold their values, so an override can still reach the parent and
        /// chart.
        /// </summary>
        internal virtual void ImplDispose(ChartNode that)
        {
        }
        #endregion Dispose

        #region Messaging & Error Handling

        /// <summary>
        /// Explicit interface member that forwards to the virtual method so derived nodes can
        /// override the relay.
        /// </summary>
        void IChartNodeInt.ExecPropertyChanged(object sender, object tag, uint childid, string propertyname)
        {
            ExecPropertyChanged(sender, tag, childid, propertyname);
        }

        /// <summary>
        /// Relays a change one level up with unchanged arguments; each parent repeats this, so the
        /// change climbs the chain until a node without a parent. It returns silently when this
        /// node is disposed or disposing, or when its chart is disposing.
        /// </summary>
        internal virtual void ExecPropertyChanged(object sender, object tag, uint childid, string propertyname)
        {
            if (m_bInitDisposeStarted || m_bIsDisposing || (m_Chart != null && m_Chart.m_bDisposing))
                return;
            if (m_bInitDisposeStarted)
            {
                throw new ObjectDisposedException(ToString(), m_sObjectAlreadyDisposedMsg);
            }

            if (m_Parent != null && m_Parent != null)
                m_Parent.ExecPropertyChanged(sender, tag, childid, propertyname);
        }

        bool IChartNodeInt.ChangeParentChartNode(IChartNodeInt intnewparent)
        {
            return ChangeParentChartNode(intnewparent);
        }

        /// <summary>
        /// Returns true only when the parent reference changes. Passing this node itself keeps both
        /// the parent and the chart. Example: a node under parent A with chart C1 moved to parent B
        /// with chart C2: bmtbw is called, m_Parent becomes B, draw data is freed because C1
        /// differs from C2, m_Chart becomes C2, and the method returns true. Passing A again
        /// returns false but still refreshes the chart from A.
        /// </summary>
        internal virtual bool ChangeParentChartNode(IChartNodeInt intnewparent)
        {
            if (m_bInitDisposeStarted)
            {
                throw new ObjectDisposedException(ToString(), m_sObjectAlreadyDisposedMsg);
            }

            bool bparentchanged = false;
            LightningChart newpchart = m_Chart;
            if (intnewparent != this)
            {
                //Sharing nodes might cause problems in the theme data registration, for example, so forbid it
                if (intnewparent != m_Parent)
                {
                    // This must run before m_Parent is replaced, because bmtbw reads the node's
                    // Parent, which is m_Parent; after the assignment it would see the new parent
                    // and send no warning.
                    bmtbw(this, intnewparent);
                    bparentchanged = true;
                    m_Parent = intnewparent;
                }
                if (intnewparent != null)
                    newpchart = intnewparent.Chart;
                else
                    newpchart = null;
            }

            if (m_bInitDisposeStarted)
            {
                if (newpchart != null)
                    newpchart.ReportChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, m_sObjectAlreadyDisposedMsg, new System.Diagnostics.StackTrace().ToString(), false, null);
                return false;
            }

            // Draw data is freed only when leaving a non-null chart for a different one, including
            // null. Gaining a chart from none frees nothing.
            if (m_Chart != null && m_Chart != newpchart && this is IDDContainer)
            {
                ((IDDContainer)this).FreeDrawData();
            }

            m_Chart = newpchart;
            return bparentchanged;
        }

        /// <summary>
        /// Conditional chart message sending.
        /// If ExtraChecks flag is true, checks if message actually needs to be sent
        /// </summary>
        /// <param name="eseverity"></param>
        /// <param name="etype"></param>
        /// <param name="sendercomponent"></param>
        /// <param name="message"></param>
        /// <param name="callstack"></param>
        /// <param name="forcenocheck"></param>
        /// <param name="exception"></param>
        internal bool SendChartMessageConditional(MessageSeverity eseverity, MessageType etype, string message = "", string callstack = null, bool forcenocheck = false, System.Exception exception = null, object sendercomponent = null)
        {
            // Defaults: the sender is this node, and the message text is etype and eseverity
            // joined by a slash, so X and Y give "X/Y".
            if (sendercomponent == null)
                sendercomponent = this;

            if (string.IsNullOrEmpty(message))
                message = string.Format("{0}/{1}", etype, eseverity);

            // The stack is captured here, so it includes this method's own frame.
            if (callstack == null)
                callstack = new System.Diagnostics.StackTrace().ToString();

            bool bsent = false;
            // Returns true when a chart received the message. Without a chart the text only goes
            // to the debug log and the method returns false.
            if (m_Chart != null)
            {
                m_Chart.ReportChartMessage(eseverity, etype, sendercomponent, message, callstack, forcenocheck, exception);
                bsent = true;
            }
            else
            {
                Diag.DbgOut.Log(string.Format("Chart message,{0}/{1} with message {2}, can't be sent for {3} type control on callstack {4}", etype, eseverity, message, sendercomponent.GetType().Name, callstack));
                bsent = false;
            }
            return bsent;
        }

        private enum InvalidRefCheckKind
        {
            valid,
            isnull,
            isdisposed
        }

        /// <summary>
        /// A null gives isnull, and a ChartNode whose dispose has started gives isdisposed.
        /// Anything else, including objects that are not chart nodes, is valid.
        /// </summary>
        private InvalidRefCheckKind CheckInvalidRefKind(object item)
        {
            if (item == null)
                return InvalidRefCheckKind.isnull;
            ChartNode cnode = item as ChartNode;
            if (cnode != null && cnode.m_bIsDisposed)
                return InvalidRefCheckKind.isdisposed;
            return InvalidRefCheckKind.valid;
        }

        /// <summary>
        /// Checks if any of the items is invalid reference. If invalid reference  is found, sends a error message to the chart object
        /// </summary>
        /// <param name="items"></param>
        /// <returns>True if error was found, false otherwise</returns>
        protected bool CheckIfInvalidRefAndComplain(object[] items)
        {
            // Stops at the first invalid item, so one message is sent per call. A null array
            // counts as an invalid reference. Example: {a, null, disposedNode} stops at the null
            // and reports InvalidReference; the disposed node is never examined.
            bool biserror = false;
            bool bholdsdisposedelement = false;
            if (items != null)
            {
                foreach (var item in items)
                {
                    var re = CheckInvalidRefKind(item);
                    if (re != InvalidRefCheckKind.valid)
                    {
                        if (re == InvalidRefCheckKind.isdisposed)
                            bholdsdisposedelement = true;
                        biserror = true;
                        break;
                    }
                }
            }
            else
            {
                biserror = true;
            }

            if (biserror)
            {
                string emsg = "Invalid reference offered.";
                MessageType emt = bholdsdisposedelement ? MessageType.DisposedObjectUsage : MessageType.InvalidReference;
                // The send result is ignored, so the method returns true even when no chart
                // received the message.
                SendChartMessageConditional(MessageSeverity.RecoverableError, emt, emsg);
                return true;
            }

            return false;
        }

        protected bool CheckIfInvalidRefAndComplain(object item)
        {
            // Classifies the item exactly like the array overload, but with no early-exit loop.
            var k = CheckInvalidRefKind(item);
            if (k == InvalidRefCheckKind.valid)
                return false;
            string emsg = "Invalid reference";
            MessageType emt = (k == InvalidRefCheckKind.isdisposed) ? MessageType.DisposedObjectUsage : MessageType.InvalidReference;
            SendChartMessageConditional(MessageSeverity.RecoverableError, emt, emsg);
            return true;
        }


        // Used by the ObjectDisposedException message and the disposed-object warning above.
        private static string m_sObjectAlreadyDisposedMsg = "Object is already disposed.";

        // The message text of the parent-sharing warning below.
        private static string m_sParentChangedErrorMsg = "Chart objects parent changed. This could indicate sharing chart's object between multiple parents, and that is not supported";

        /// <summary>
        /// Warns when node newp already has another parent than newparent
        /// </summary>
        /// <param name="newp"></param>
        /// <param name="newparent"></param>
        /// <returns></returns>
        internal static bool bmtbw(IChartNodeInt newp, IChartNodeInt newparent)
        {
            // Returns true only when a warning was delivered. That needs both arguments non-null,
            // a current parent that is non-null and differs from newparent, and a chart found on
            // the node or else on the new parent. A current parent that is a disposed ChartNode is
            // replaced silently.
            if (newp != null && newparent != null)
            {
                IChartNodeInt qparent = newp.Parent;

                ChartNode tchartnode = qparent as ChartNode;
                if (tchartnode != null && tchartnode.m_bIsDisposed)
                {
                    return false;
                }

                if (qparent != newparent)
                {
                    if (qparent != null)
                    {
                        LightningChart pchart = null;
                        if (pchart == null) pchart = newp.Chart;
                        if (pchart == null) pchart = newparent.Chart;

                        if (pchart != null)
                        {
                            pchart.ReportChartMessage(MessageSeverity.Warning, MessageType.ParentSharingError, newp, m_sParentChangedErrorMsg + "New parent: " + qparent.GetType().Name + ". Old parent:" + newparent.GetType().Name, null, false, null);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion Messaging & Error Handling

        #region Properties

        LightningChart IChartNodeInt.Chart
        {
            get { return m_Chart; }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get { return m_Parent; }
        }

        /// <summary>
        /// Looks for the first chart object upwards through node Parent chain.
        /// Warning: expensive call.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static LightningChart ImmediateOrParentChart(object node)
        {
            // The node's own chart wins. Otherwise the loop follows m_Parent through ChartNode
            // instances, starting from the node itself, and returns the first non-ChartNode link
            // if it is a LightningChart. Example: node → ChartNode P without chart → chart L
            // returns L. The cost grows with the depth of the tree.
            IChartNodeInt qn = node as IChartNodeInt;
            if (qn != null && qn.Chart != null)
                return qn.Chart;
            while (node != null && node is ChartNode)
                node = (node as ChartNode).m_Parent;
            if (node != null && node is LightningChart)
                return node as LightningChart;
            return null;
        }

        /// <summary>
        /// Tells is the object disposed
        /// </summary>
        /// <remarks>m_bIsDisposing indicates if the disposing process has already started</remarks>
        internal bool m_bIsDisposed
        {
            // Reports true as soon as Dispose(bool) has started, not only after it finishes.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_bInitDisposeStarted; }
        }

        /// <summary>
        /// Only the public Dispose sets this, so a direct Dispose(bool) call leaves it false.
        /// </summary>
        internal bool m_bIsDisposing
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_bIsDisposing_internal; }
        }

        /// <summary>
        /// Open means not disposed, not disposing and not under a disposing chart; a node without a
        /// chart counts as open.
        /// </summary>
        internal bool m_bReferenceValidOpenForUse
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return !m_bIsDisposed && !m_bIsDisposing && (m_Chart == null || !m_Chart.m_bDisposing); }
        }

        /// <summary>
        /// Returns null while the node has no chart.
        /// </summary>
        internal IRenderingEngine GetRenderingEngine()
        {
            return m_Chart != null ? m_Chart.m_rd : null;
        }

        internal bool IsChartMasterSlave()
        {
            // With no chart accessor there is nothing to be master/slave, so the not-master/slave
            // branch is taken.
            return false;
        }
        #endregion Properties


        #region Private Utility functions

        /// <summary>
        /// Disposes the old value only when it is replaced by a different reference. A non-null new
        /// value is then adopted by parentchartnode, which may raise the parent-sharing warning. A
        /// null new value runs newvalInvalidAction instead. Example: passing the current instance
        /// again skips disposal and only reparents it.
        /// </summary>
        internal static void ChangeNodeParentWithoutImplInit<a>(ref a node, a newval, IChartNodeInt parentchartnode, Action newvalInvalidAction = null) where a : class, IChartNodeInt
        {
            if ((node is IDisposable) && node != null && !(node == newval))
                (node as IDisposable).Dispose();

            node = newval;

            if (node != null)
            {
                node.ChangeParentChartNode(parentchartnode);
            }
            else if (newvalInvalidAction != null)
                newvalInvalidAction();
        }

        /// <summary>
        /// Changes m_member only if the new value is different than the old one
        /// </summary>
        /// <typeparam name="d"></typeparam>
        /// <param name="member"></param>
        /// <param name="newval"></param>
        /// <returns></returns>
        internal static bool SetWhenVDiffers<d>(ref d member, d newval) where d : IComparable
        {
            // Equality follows IComparable. Example: member 5 and newval 5 return false and leave
            // member unchanged; newval 6 stores 6 and returns true.
            if (member.CompareTo(newval) == 0)
                return false;
            member = newval;
            return true;
        }
        #endregion Private Utility functions

        /// <summary>
        /// Freezable: a clone starts as a plain node.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // The new instance has no parent or chart; derived types override this to return their
            // own type.
            return new ChartNode();
        }
    }
}
