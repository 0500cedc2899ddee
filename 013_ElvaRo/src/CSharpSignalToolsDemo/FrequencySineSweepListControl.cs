/*
 * Shows an editable, scrolling stack of sine-sweep rows, with one DCOffsetControl per
 * FrequencySineSweepComponent, below a fixed header of column labels and an add button.
 * m_SineSweepList mirrors the rows in the same order. Adding, deleting or reloading rows updates
 * both, and then LayoutSineSweepControls restacks the rows. User edits (add, parameter change,
 * delete) raise SineSweepListChanged with the live list, while SetSineSweepComponents loads rows
 * without raising it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using ElvaRo.WinForms.SignalProcessing;
using SignalToolsWinForms;

namespace CSharpSignalToolsDemo
{
    /// <summary>
    /// Editor for a list of frequency sine-sweep components: each row is a
    /// DCOffsetControl stacked in a scrolling panel, and every add, edit or delete raises
    /// SineSweepListChanged with the whole list.
    /// </summary>
    [ToolboxItem(false)]
    class FrequencySweepUserControl : UserControl
    {
        /// <summary>
        /// Handlers receive the control's own list instance, not a snapshot, so anything they
        /// change alters this control's state.
        /// </summary>
        public delegate void SineSweepListChangedEventHandler(
            FrequencySweepUserControl sender, 
            List<FrequencySineSweepComponent> components);

        SineSweepListChangedEventHandler m_eventSineSweepListChanged = null;

        List<FrequencySineSweepComponent> m_SineSweepList = new List<FrequencySineSweepComponent>();

        /// <summary>
        /// Returns the live backing list; adding or removing entries here bypasses the rows, the
        /// layout and the change event.
        /// </summary>
        public List<FrequencySineSweepComponent> SineSweepList
        {
            get { return m_SineSweepList; }
        }

        /// <summary>
        /// Subscription is lock-free. Each accessor reads the current delegate, builds the combined
        /// or reduced one, and publishes it with CompareExchange only if the field still holds what
        /// was read. Otherwise it retries with the newer value, so concurrent subscribers are not
        /// lost.
        /// </summary>
        public event SineSweepListChangedEventHandler SineSweepListChanged
        {
            add
            {
                SineSweepListChangedEventHandler current = m_eventSineSweepListChanged;
                SineSweepListChangedEventHandler expected;
                do
                {
                    expected = current;
                    SineSweepListChangedEventHandler updated = (SineSweepListChangedEventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventSineSweepListChanged, updated, expected);
                } while (current != expected);
            }
            remove
            {
                SineSweepListChangedEventHandler current = m_eventSineSweepListChanged;
                SineSweepListChangedEventHandler expected;
                do
                {
                    expected = current;
                    SineSweepListChangedEventHandler updated = (SineSweepListChangedEventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventSineSweepListChanged, updated, expected);
                } while (current != expected);
            }
        }

        // GUI

        Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel m_panelSineSweepList;
        Label label2;
        private Label label5;
        private Label label6;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private Panel m_panelSineSweep;
        private System.Windows.Forms.Button m_buttonAddSineSweep;
        private Label label9;

        const int SINE_CONTROL_H = 18;
        private System.ComponentModel.IContainer components;

        public FrequencySweepUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The row joins both the panel and the list before layout and notification, so it is
        /// placed at the bottom (its y is the sum of earlier row heights) and the event already
        /// includes its component.
        /// </summary>
        private void m_buttonAddSineSweep_Click(
            object sender, 
            EventArgs e)
        {
            DCOffsetControl ssc = new DCOffsetControl();
            ssc.Parent = m_panelSineSweepList;

            m_panelSineSweepList.Controls.Add(ssc);
            ssc.OnComponentParametersChanged += new DCOffsetControl.OnComponentParametersChangedHandler(ssc_OnSineSweepComponentChanged);
            ssc.OnComponentRemove += new DCOffsetControl.OnComponentRemoveHandler(ssc_OnSineSweepComponentDeleted);

            m_SineSweepList.Add(ssc.FrequencySineSweepsOffsetComponent);

            LayoutSineSweepControls();

            if (m_eventSineSweepListChanged != null)
            {
                m_eventSineSweepListChanged(this, m_SineSweepList);
            }
        }

        /// <summary>
        /// Expects the sender to be a DCOffsetControl; any other sender makes the cast
        /// throw.
        /// </summary>
        void ssc_OnSineSweepComponentDeleted(object sender)
        {
            // remove component control
            m_panelSineSweepList.Controls.Remove((Control)sender);

            // remove component
            m_SineSweepList.Remove(((DCOffsetControl)sender).FrequencySineSweepsOffsetComponent);

            // Relayout closes the gap: with three 20-pixel rows at y 0, 20 and 40, deleting the
            // middle one moves the last row up to y 20.
            LayoutSineSweepControls();

            // fire event

            if (m_eventSineSweepListChanged != null)
            {
                m_eventSineSweepListChanged(this, m_SineSweepList);
            }
        }

        /// <summary>
        /// The component argument is ignored; the whole list is re-sent instead.
        /// </summary>
        void ssc_OnSineSweepComponentChanged(
            object sender, 
            FrequencySineSweepComponent ssc)
        {
            if (m_eventSineSweepListChanged != null)
            {
                m_eventSineSweepListChanged(this, m_SineSweepList);
            }
        }

        /// <summary>
        /// Stacks rows top to bottom by accumulating their heights. The explicit cast in foreach
        /// means every child of the panel must be a DCOffsetControl, or InvalidCastException is
        /// thrown.
        /// </summary>
        void LayoutSineSweepControls()
        {
            int count = 0;

            foreach (DCOffsetControl sc in m_panelSineSweepList.Controls)
            {
                sc.Location = new Point(0,count);
                count += sc.Height;
            }
        }

        /// <summary>
        /// Replaces all rows from the caller's list. Each entry is passed to the
        /// FrequencySineSweepComponent constructor, and the new objects, not the caller's, are held
        /// by the rows and m_SineSweepList. An empty list leaves no rows, and no change event is
        /// raised.
        /// </summary>
        public void SetSineSweepComponents(
            List<FrequencySineSweepComponent> components)
        {
            // clean up
            m_SineSweepList.Clear();
            m_panelSineSweepList.Controls.Clear();

            foreach (FrequencySineSweepComponent component in components)
            {
                // create and add controls to panel
                DCOffsetControl control = new DCOffsetControl();

                control.Parent = m_panelSineSweepList;
                m_panelSineSweepList.Controls.Add(control);

                // set component values
                FrequencySineSweepComponent newComponent = new FrequencySineSweepComponent(component);

                // Handlers are attached only after this refresh, so anything the row raises while
                // showing the loaded values reaches no handler here.
                control.FrequencySineSweepsOffsetComponent = newComponent;
                control.UpdateFromComponentProperties();

                // add events
                control.OnComponentParametersChanged += 
                    new DCOffsetControl.OnComponentParametersChangedHandler(ssc_OnSineSweepComponentChanged);

                control.OnComponentRemove += 
                    new DCOffsetControl.OnComponentRemoveHandler(ssc_OnSineSweepComponentDeleted);

                // add component to list
                m_SineSweepList.Add(newComponent);
            }

            LayoutSineSweepControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// panel2, docked at the top, holds the title and the add button. panel1 fills the rest,
        /// with the header strip m_panelSineSweep docked at its top and m_panelSineSweepList
        /// filling the remainder, scrolling when rows overflow.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrequencySweepUserControl));
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_panelSineSweepList = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.m_buttonAddSineSweep = new System.Windows.Forms.Button();
            this.m_panelSineSweep = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.m_panelSineSweep.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Min Freq";
            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(284, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Init Amplitude";
            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(64, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Max Freq";
            // m_panelSineSweepList
            this.m_panelSineSweepList.AutoScroll = true;
            this.m_panelSineSweepList.AutoSize = true;
            this.m_panelSineSweepList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panelSineSweepList.Location = new System.Drawing.Point(0, 21);
            this.m_panelSineSweepList.Name = "m_panelSineSweepList";
            this.m_panelSineSweepList.Size = new System.Drawing.Size(895, 118);
            this.m_panelSineSweepList.TabIndex = 7;
            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(174, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(102, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Logarithmic Base (n)";
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(504, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Is Enabled";
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(394, 3);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Random Jitter %";
            // panel1
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.m_panelSineSweepList);
            this.panel1.Controls.Add(this.m_panelSineSweep);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(895, 139);
            this.panel1.TabIndex = 5;
            // panel2
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.m_buttonAddSineSweep);
            this.panel2.Controls.Add(this.label9);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(895, 23);
            this.panel2.TabIndex = 4;
            // label9
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(3, 5);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(178, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Frequency Sine Sweep Components";
            // m_buttonAddSineSweep
            this.m_buttonAddSineSweep.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonAddSineSweep.Image")));
            this.m_buttonAddSineSweep.Location = new System.Drawing.Point(195, 0);
            this.m_buttonAddSineSweep.Name = "m_buttonAddSineSweep";
            this.m_buttonAddSineSweep.Size = new System.Drawing.Size(35, 20);
            this.m_buttonAddSineSweep.TabIndex = 2;
            this.m_buttonAddSineSweep.UseVisualStyleBackColor = true;
            this.m_buttonAddSineSweep.Click += new System.EventHandler(this.m_buttonAddSineSweep_Click);
            // m_panelSineSweep
            this.m_panelSineSweep.Controls.Add(this.label6);
            this.m_panelSineSweep.Controls.Add(this.label1);
            this.m_panelSineSweep.Controls.Add(this.label3);
            this.m_panelSineSweep.Controls.Add(this.label4);
            this.m_panelSineSweep.Controls.Add(this.label5);
            this.m_panelSineSweep.Controls.Add(this.label2);
            this.m_panelSineSweep.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelSineSweep.Location = new System.Drawing.Point(0, 0);
            this.m_panelSineSweep.Name = "m_panelSineSweep";
            this.m_panelSineSweep.Size = new System.Drawing.Size(895, 21);
            this.m_panelSineSweep.TabIndex = 6;
            // FrequencySineSweepListControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "FrequencySineSweepListControl";
            this.Size = new System.Drawing.Size(895, 162);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_panelSineSweep.ResumeLayout(false);
            this.m_panelSineSweep.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
