/*
 * Lists square-wave components as stacked PropertyBoxSquareComponent rows and keeps
 * squareComponents in step with those rows. Each list entry is the same object as its row's
 * ComponentData, so edits in a row change the list in place. Adding, removing or editing a row
 * raises SquaresChanged with the live list. SetListValues rebuilds the rows and the list from a
 * given list without raising the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

namespace WelveLioTestAPI
{
    [ToolboxItem(false)]
    internal class square : UserControl
    {
        public delegate void SquaresChangedHandler(square sender, List<SquareComponent> components);

        /// <summary>
        /// The handler receives the internal list itself, not a snapshot, so later changes show up
        /// in any reference a handler keeps.
        /// </summary>
        public event SquaresChangedHandler SquaresChanged;
        private List<SquareComponent> squareComponents = new List<SquareComponent>();
        /// <summary>
        /// Exposes that same list object.
        /// </summary>
        public List<SquareComponent> m_values => squareComponents;

        private IContainer components;
        private Panel headerPanel;
        private Button addButton;
        private Label titleLabel;
        private Panel contentPanel;
        private Label headerLabel1;
        private Label headerLabel2;
        private Label headerLabel3;
        private Label headerLabel4;
        private Label headerLabel5;
        private Label headerLabel6;
        private Panel linesPanel;
        private Panel columnHeaderPanel;

        public square()
        {
            InitializeComponent();
        }
        private void addButton_Click(object sender, EventArgs e)
        {
            var lineControl = new PropertyBoxSquareComponent();
            lineControl.Parent = linesPanel;
            linesPanel.Controls.Add(lineControl);

            lineControl.ComponentChanged += line_Changed;
            lineControl.RemoveRequested += line_Removed;

            // The row's default data is added by reference, which ties this list entry to the row.
            squareComponents.Add(lineControl.ComponentData);

            UpdateLayout();             // Update size

            SquaresChanged?.Invoke(this, squareComponents);
        }
        private void line_Removed(object sender)
        {
            linesPanel.Controls.Remove((Control)sender);
            // Removes by the row's data object, so the list entry that belongs to the removed row
            // is the one that goes.
            squareComponents.Remove(((PropertyBoxSquareComponent)sender).ComponentData);
            UpdateLayout();     // Update size
            SquaresChanged?.Invoke(this, squareComponents);
        }
        /// <summary>
        /// The component argument is not needed, because the list already holds that object with
        /// its new values.
        /// </summary>
        private void line_Changed(object sender, SquareComponent component)
        {
            SquaresChanged?.Invoke(this, squareComponents);
        }
        /// <summary>
        /// Stacks the rows top to bottom in collection order; for example, rows 20 pixels high get
        /// tops 0, 20 and 40. The next row's top is the sum of all earlier heights.
        /// </summary>
        private void UpdateLayout()
        {
            int rowTop = 0;
            // The cast assumes linesPanel holds only PropertyBoxSquareComponent rows; any other control there would
            // throw.
            foreach (PropertyBoxSquareComponent control in linesPanel.Controls)
            {
                control.Location = new Point(0, rowTop);
                rowTop += control.Height;
            }
        }
        /// <summary>
        /// Raises no SquaresChanged, so a caller that loads values gets no echo back.
        /// </summary>
        public void SetListValues(List<SquareComponent> list)
        {
            squareComponents.Clear();
            linesPanel.Controls.Clear();
            foreach (SquareComponent ped in list)
            {
                var lineControl = new PropertyBoxSquareComponent();
                lineControl.Parent = linesPanel;
                linesPanel.Controls.Add(lineControl);
                // Rows and the list hold new objects built from each entry rather than the
                // caller's instances.
                var tmpLine = new SquareComponent(ped);
                lineControl.ComponentData = tmpLine;
                // This is called before the handlers are attached, so filling the fields cannot
                // reach line_Changed.
                lineControl.UpdateControls();
                // Subscribe to events
                lineControl.ComponentChanged += line_Changed;
                lineControl.RemoveRequested += line_Removed;
                // Add to collection
                squareComponents.Add(tmpLine);
            }
            UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls added later are docked first, so headerPanel takes the top before contentPanel
        /// fills the rest. Inside contentPanel, the same rule puts columnHeaderPanel above
        /// linesPanel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(square));
            headerPanel = new Panel();
            addButton = new Button();
            titleLabel = new Label();
            contentPanel = new Panel();
            linesPanel = new Panel();
            columnHeaderPanel = new Panel();
            headerLabel1 = new Label();
            headerLabel5 = new Label();
            headerLabel2 = new Label();
            headerLabel4 = new Label();
            headerLabel3 = new Label();
            headerLabel6 = new Label();
            headerPanel.SuspendLayout();
            contentPanel.SuspendLayout();
            columnHeaderPanel.SuspendLayout();
            SuspendLayout();

            headerPanel.BorderStyle = BorderStyle.FixedSingle;
            headerPanel.Controls.Add(addButton);
            headerPanel.Controls.Add(titleLabel);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Name = stkic.xhmxz(27525);
            headerPanel.Size = new Size(652, 23);
            headerPanel.TabIndex = 2;

            addButton.Image = (Image)resources.GetObject(stkic.xhmxz(27531));
            addButton.Location = new Point(153, 0);
            addButton.Name = stkic.xhmxz(27481);
            addButton.Size = new Size(35, 20);
            addButton.TabIndex = 2;
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += addButton_Click;

            titleLabel.AutoSize = true;
            titleLabel.Font = new Font(stkic.xhmxz(27422), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            titleLabel.Location = new Point(3, 5);
            titleLabel.Name = stkic.xhmxz(27381);
            titleLabel.Size = new Size(119, 13);
            titleLabel.TabIndex = 1;
            titleLabel.Text = stkic.xhmxz(27368);

            contentPanel.AutoScroll = true;
            contentPanel.Controls.Add(linesPanel);
            contentPanel.Controls.Add(columnHeaderPanel);
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Location = new Point(0, 23);
            contentPanel.Name = stkic.xhmxz(26928);
            contentPanel.Size = new Size(652, 204);
            contentPanel.TabIndex = 3;

            linesPanel.AutoScroll = true;
            linesPanel.AutoSize = true;
            linesPanel.Dock = DockStyle.Fill;
            linesPanel.Location = new Point(0, 21);
            linesPanel.Name = stkic.xhmxz(26891);
            linesPanel.Size = new Size(652, 183);
            linesPanel.TabIndex = 7;

            columnHeaderPanel.Controls.Add(headerLabel6);
            columnHeaderPanel.Controls.Add(headerLabel1);
            columnHeaderPanel.Controls.Add(headerLabel5);
            columnHeaderPanel.Controls.Add(headerLabel2);
            columnHeaderPanel.Controls.Add(headerLabel4);
            columnHeaderPanel.Controls.Add(headerLabel3);
            columnHeaderPanel.Dock = DockStyle.Top;
            columnHeaderPanel.Location = new Point(0, 0);
            columnHeaderPanel.Name = stkic.xhmxz(26877);
            columnHeaderPanel.Size = new Size(652, 21);
            columnHeaderPanel.TabIndex = 6;

            headerLabel1.AutoSize = true;
            headerLabel1.Location = new Point(3, 3);
            headerLabel1.Name = stkic.xhmxz(26874);
            headerLabel1.Size = new Size(46, 13);
            headerLabel1.TabIndex = 1;
            headerLabel1.Text = stkic.xhmxz(26834);

            headerLabel5.AutoSize = true;
            headerLabel5.Location = new Point(393, 3);
            headerLabel5.Name = stkic.xhmxz(26842);
            headerLabel5.Size = new Size(56, 13);
            headerLabel5.TabIndex = 5;
            headerLabel5.Text = stkic.xhmxz(26819);

            headerLabel2.AutoSize = true;
            headerLabel2.Location = new Point(61, 3);
            headerLabel2.Name = stkic.xhmxz(26804);
            headerLabel2.Size = new Size(69, 13);
            headerLabel2.TabIndex = 2;
            headerLabel2.Text = stkic.xhmxz(26813);

            headerLabel4.AutoSize = true;
            headerLabel4.Location = new Point(282, 3);
            headerLabel4.Name = stkic.xhmxz(26787);
            headerLabel4.Size = new Size(79, 13);
            headerLabel4.TabIndex = 4;
            headerLabel4.Text = stkic.xhmxz(26769);

            headerLabel3.AutoSize = true;
            headerLabel3.Location = new Point(174, 3);
            headerLabel3.Name = stkic.xhmxz(26758);
            headerLabel3.Size = new Size(51, 13);
            headerLabel3.TabIndex = 3;
            headerLabel3.Text = stkic.xhmxz(26767);

            headerLabel6.AutoSize = true;
            headerLabel6.Location = new Point(504, 3);
            headerLabel6.Name = stkic.xhmxz(26736);
            headerLabel6.Size = new Size(52, 13);
            headerLabel6.TabIndex = 7;
            headerLabel6.Text = stkic.xhmxz(26745);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(contentPanel);
            Controls.Add(headerPanel);
            Margin = new Padding(0);
            Name = stkic.xhmxz(26720);
            Size = new Size(652, 227);
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            contentPanel.ResumeLayout(false);
            contentPanel.PerformLayout();
            columnHeaderPanel.ResumeLayout(false);
            columnHeaderPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
