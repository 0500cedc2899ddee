/*
 * Hosts a header with an add button, a row of column labels and a scrollable stack of
 * RandomNoiseControl rows, and keeps noiseComponents in step with those rows. Adding or deleting a
 * row updates both the panel and the list, restacks the rows with ArrangeControls and raises
 * ComponentsChanged with the whole list. A row's own change event is forwarded the same way.
 * SetComponents rebuilds every row from a caller's list without raising the event.
 */
namespace SignalToolsExamples.DigitalFilterDesigned
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using ElvaRo.WinForms.SignalProcessing;
    using CSharpSignalToolsDemo;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Summary description for RandomNoiseComponentControl.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    internal class noise : UserControl
    {
        // shared event for changing the component list
        public delegate void ComponentsChangedEventHandler(noise sender, List<RandomNoiseComponent> components);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Label labelFreq;
        private System.Windows.Forms.Label labelAmpl;
        private System.Windows.Forms.Label labelEnabled;
        private System.Windows.Forms.Panel panelContents;
        private System.Windows.Forms.Panel panelUnderHeader;

        /// <summary>
        /// Holds one entry per row in panelContents, in the order the rows were added.
        /// ComponentsChanged hands out this same instance, not a copy.
        /// </summary>
        private List<RandomNoiseComponent> noiseComponents = new List<RandomNoiseComponent>();

        public noise()
        {
            InitializeComponent();
        }

        public List<RandomNoiseComponent> NoiseComponents
        {
            get { return noiseComponents; }
        }

        /// <summary>
        /// Event that triggers when any of the noise components changes
        /// </summary>
        public event ComponentsChangedEventHandler ComponentsChanged;

        // On Add button click
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            RandomNoiseControl control = new RandomNoiseControl();

            // Add newly created control to the main panel
            control.Parent = panelContents;
            panelContents.Controls.Add(control);

            // Acquire, Link events
            control.RandomNoiseChanged += new RandomNoiseControl.RandomNoiseChangedEventHandler(this.OnComponentChanged);
            control.RandomNoiseDeleted += new RandomNoiseControl.RandomNoiseDeletedEventHandler(this.OnComponentDelete);

            // Stores the object the row holds in m_component at this moment. Delete later removes
            // that same entry.
            noiseComponents.Add(control.m_component);

            ArrangeControls();

            // Fire changed event
            if (ComponentsChanged != null)
            {
                ComponentsChanged(this, noiseComponents);
            }
        }

        /// <summary>
        /// Sender must be a RandomNoiseControl created here; any other sender makes the casts
        /// throw.
        /// </summary>
        private void OnComponentDelete(object sender)
        {
            // Delete control
            panelContents.Controls.Remove((RandomNoiseControl)sender);

            // Remove from component list
            noiseComponents.Remove(((RandomNoiseControl)sender).m_component);

            // Fix controls' positions
            ArrangeControls();

            // Fire changed event
            if (ComponentsChanged != null)
            {
                // Raised after the row and its component are both gone. List.Remove drops only the
                // first entry equal to the row's m_component and does nothing if none matches.
                ComponentsChanged(this, noiseComponents);
            }
        }

        // On change event from a RandomNoiseControl control
        private void OnComponentChanged(object sender, RandomNoiseComponent component)
        {
            // Fire changed event
            if (ComponentsChanged != null)
            {
                // The component argument is not used; listeners always get the full list,
                // whichever row changed.
                ComponentsChanged(this, noiseComponents);
            }
        }

        # region "Methods"
        // Place the controls one under another
        private void ArrangeControls()
        {
            // Places each row directly under the previous one at x = 0, in Controls order. With
            // row heights of 20 and 20, the rows land at y = 0 and y = 20, and a third row would
            // go at y = 40.
            int y = 0;

            // Set the controls new positions
            foreach (RandomNoiseControl control in panelContents.Controls)
            {
                // The foreach casts every child to RandomNoiseControl, so any other kind of
                // control in panelContents would throw InvalidCastException.
                control.Location = new Point(0, y);
                y += control.Height;
            }
        }

        /// <summary>
        /// Adds a list of RandomNoiseComponents to the Panel
        /// </summary>
        public void SetComponents(List<RandomNoiseComponent> componentList)
        {
            // Both collections are cleared first. An empty componentList leaves no rows, and a
            // null one throws at the foreach only after the old rows are gone.
            noiseComponents.Clear();
            panelContents.Controls.Clear();

            foreach (RandomNoiseComponent component in componentList)
            {
                RandomNoiseControl control = new RandomNoiseControl();

                control.Parent = panelContents;
                panelContents.Controls.Add(control);

                // The row and noiseComponents share this new object, built from the caller's
                // entry, rather than the caller's entry itself.
                RandomNoiseComponent c = new RandomNoiseComponent(component);
                control.m_component = c;
                // m_component is set first so that Init runs with the new component already in
                // place.
                control.Init();

                // Handlers are attached after Init, so any change event Init raises is not
                // forwarded.
                control.RandomNoiseChanged += new RandomNoiseControl.RandomNoiseChangedEventHandler(this.OnComponentChanged);
                control.RandomNoiseDeleted += new RandomNoiseControl.RandomNoiseDeletedEventHandler(this.OnComponentDelete);

                noiseComponents.Add(c);
            }

            // Unlike the add and delete paths, this raises no ComponentsChanged.
            ArrangeControls();
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Windows Form Designer generated code, modified to eliminate resizing"
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(noise));
            this.panelHeader = new System.Windows.Forms.Panel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelContents = new System.Windows.Forms.Panel();
            this.panelUnderHeader = new System.Windows.Forms.Panel();
            this.labelEnabled = new System.Windows.Forms.Label();
            this.labelAmpl = new System.Windows.Forms.Label();
            this.labelFreq = new System.Windows.Forms.Label();
            this.panelHeader.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelUnderHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelHeader.Controls.Add(this.btnAdd);
            this.panelHeader.Controls.Add(this.labelTitle);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(652, 23);
            this.panelHeader.TabIndex = 2;
            // 
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("btnAdd.Image")));
            this.btnAdd.Location = new System.Drawing.Point(153, 0);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(35, 20);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(btnAdd_Click);
            // 
            // label1
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(3, 5);
            this.labelTitle.Name = "label1";
            this.labelTitle.Size = new System.Drawing.Size(111, 13);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "Random noise settings";
            // 
            // panelMain
            // 
            this.panelMain.AutoScroll = true;
            this.panelMain.Controls.Add(this.panelContents);
            this.panelMain.Controls.Add(this.panelUnderHeader);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 23);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(652, 80);
            this.panelMain.TabIndex = 3;
            // 
            // panelContents
            // 
            this.panelContents.AutoScroll = true;
            this.panelContents.AutoSize = true;
            this.panelContents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContents.Location = new System.Drawing.Point(0, 21);
            this.panelContents.Name = "panelContents";
            this.panelContents.Size = new System.Drawing.Size(652, 59);
            this.panelContents.TabIndex = 7;
            // 
            // panelUnderHeader
            // 
            this.panelUnderHeader.Controls.Add(this.labelEnabled);
            this.panelUnderHeader.Controls.Add(this.labelAmpl);
            this.panelUnderHeader.Controls.Add(this.labelFreq);
            this.panelUnderHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUnderHeader.Location = new System.Drawing.Point(0, 0);
            this.panelUnderHeader.Name = "panelUnderHeader";
            this.panelUnderHeader.Size = new System.Drawing.Size(652, 21);
            this.panelUnderHeader.TabIndex = 6;
            // 
            // label1
            // 
            this.labelEnabled.AutoSize = true;
            this.labelEnabled.Location = new System.Drawing.Point(3, 3);
            this.labelEnabled.Name = "label1";
            this.labelEnabled.Size = new System.Drawing.Size(46, 13);
            this.labelEnabled.TabIndex = 1;
            this.labelEnabled.Text = "Enabled";
            // 
            // labelampl
            // 
            this.labelAmpl.AutoSize = true;
            this.labelAmpl.Location = new System.Drawing.Point(61, 3);
            this.labelAmpl.Name = "labelampl";
            this.labelAmpl.Size = new System.Drawing.Size(69, 13);
            this.labelAmpl.TabIndex = 2;
            this.labelAmpl.Text = "Max amplitude";
            // 
            // labelfreq
            // 
            this.labelFreq.AutoSize = true;
            this.labelFreq.Location = new System.Drawing.Point(174, 3);
            this.labelFreq.Name = "labelfreq";
            this.labelFreq.Size = new System.Drawing.Size(51, 13);
            this.labelFreq.TabIndex = 3;
            this.labelFreq.Text = "Max. freq.";
            // 
            // RandomNoiseComponentControl
            // 
            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            base.Controls.Add(this.panelMain);
            base.Controls.Add(this.panelHeader);
            this.Margin = new System.Windows.Forms.Padding(0);
            base.Name = "RandomNoiseComponentControl";
            base.Size = new System.Drawing.Size(652, 103);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panelUnderHeader.ResumeLayout(false);
            this.panelUnderHeader.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
