using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;


using ElvaRo.WinForms.SignalProcessing;

namespace SignalToolsWinForms
{
    /// <summary>
    /// User control that holds & arranges list of sinesweepoptionsTab.
    /// </summary>
    [ToolboxItem(false)]
    internal partial class AmplitudeSweepUserControl : UserControl
    {
        /// <summary>
        /// Raised after every add, remove or parameter edit with the live list, not a copy, so
        /// handlers see later changes too.
        /// </summary>
        public delegate void OnComponentsListChangedHandler(AmplitudeSweepUserControl sender, List<AmplitudeSineSweepComponent> components);
        public event OnComponentsListChangedHandler OnComponentsListChanged;

        public AmplitudeSweepUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Current list of Sine Sweep components that are defined.
        /// </summary>
        List<AmplitudeSineSweepComponent> mComponents = new List<AmplitudeSineSweepComponent>();

        /// <summary>
        /// Get list of current Sine Sweep components that are defined.
        /// </summary>
        public List<AmplitudeSineSweepComponent> Components
        {
            get
            {
                // Returns the internal list itself; callers that modify it bypass the panel
                // controls and the change event.
                return this.mComponents;
            }
        }



        /// <summary>
        /// Handler for 'Add' button click event.
        /// </summary>
        private void OnButtonAdd(object sender, EventArgs e)
        {
            // create new component control and add to control
            sinesweepoptionsTab componentControl = new sinesweepoptionsTab();
            // Setting Parent already adds the control to panel.Controls, so the Add below only
            // confirms that membership.
            componentControl.Parent = this.panel;
            this.panel.Controls.Add(componentControl);

            // component events
            componentControl.AmplitudeChanged += OnComponentParametersChanged;
            componentControl.AmplitudePreview += OnComponentRemove;

            // add new component into collection
            this.mComponents.Add(componentControl.amplitudesinesweepComponent);

            // re-arrange control vertically
            ArrangeComponents();

            // notify host
            if (this.OnComponentsListChanged != null)
                this.OnComponentsListChanged(this, this.mComponents);
        }



        /// <summary>
        /// Handler for 'Remove' event raised by component control.
        /// </summary>
        private void OnComponentRemove(object sender)
        {
            // remove component control
            this.panel.Controls.Remove((Control)sender);

            // remove matching component from collection
            this.mComponents.Remove(((sinesweepoptionsTab)sender).amplitudesinesweepComponent);

            // re-arrange control vertically
            ArrangeComponents();

            // notify host
            if (this.OnComponentsListChanged != null)
                this.OnComponentsListChanged(this, this.mComponents);
        }



        /// <summary>
        /// Handler for 'Parameters Changed' event raised by component control.
        /// </summary>
        private void OnComponentParametersChanged(object sender, AmplitudeSineSweepComponent component)
        {
            // notify host
            if (this.OnComponentsListChanged != null)
                this.OnComponentsListChanged(this, this.mComponents);
        }



        /// <summary>
        /// Re-arranges components controls vertically.
        /// </summary>
        private void ArrangeComponents()
        {
            int top = 0;
            // The cast assumes panel holds only sinesweepoptionsTab children; any other
            // control type would throw here.
            foreach (sinesweepoptionsTab comp in this.panel.Controls)
            {
                // Stacks children in panel.Controls order, which is insertion order, so removing
                // one closes the gap.
                comp.Location = new Point(0, top);
                top += comp.Height;
            }
        }


        /// <summary>
        /// Set components that should be listed.
        /// </summary>
        public void SetComponents(List<AmplitudeSineSweepComponent> components)
        {
            // Both the list and the panel are emptied first, so the call replaces the whole set
            // rather than appending.
            this.mComponents.Clear();
            this.panel.Controls.Clear();

            foreach (AmplitudeSineSweepComponent comp1 in components)
            {
                sinesweepoptionsTab componentControl = new sinesweepoptionsTab();
                componentControl.Parent = this.panel;
                this.panel.Controls.Add(componentControl);

                // Each entry is copied through the copy constructor, so edits in the list never
                // reach the caller's objects.
                AmplitudeSineSweepComponent comp2 = new AmplitudeSineSweepComponent(comp1);
                componentControl.amplitudesinesweepComponent = comp2;
                // Pushes the copied values into the editor fields before the handlers below are
                // attached.
                componentControl.ConfigComponent();


                // Handlers are attached after the values are loaded, so loading raises no change
                // notification to the host.
                componentControl.AmplitudeChanged += OnComponentParametersChanged;
                componentControl.AmplitudePreview += OnComponentRemove;


                this.mComponents.Add(comp2);
            }

            // Unlike add and remove, this path does not raise OnComponentsListChanged; the caller
            // already holds the values.
            ArrangeComponents();
        }


    }
}
