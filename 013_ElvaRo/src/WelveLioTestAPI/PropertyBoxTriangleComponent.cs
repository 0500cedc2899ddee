/*
 * Provides one editable row for a triangle waveform component: a check box and five numeric fields
 * map onto the fields of a TriangleComponent. When the user changes any field, ReadValues copies
 * all of them into ComponentData and ComponentChanged passes out that same object. The remove
 * button only raises RemoveRequested, and the owner decides what happens next. UpdateControls
 * works the other way, writing ComponentData into the fields while updatingControls keeps those
 * writes from coming back as change events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

namespace WelveLioTestAPI
{
    [ToolboxItem(false)]
    internal class PropertyBoxTriangleComponent : UserControl
    {
        internal delegate void ComponentChangedHandler(object sender, TriangleComponent component);
        internal delegate void RemoveRequestedHandler(object sender);

        internal event ComponentChangedHandler ComponentChanged;
        internal event RemoveRequestedHandler RemoveRequested;

        /// <summary>
        /// ReadValues writes into this one instance instead of creating a new one, so anyone who
        /// holds the reference sees each edit.
        /// </summary>
        internal TriangleComponent ComponentData = new TriangleComponent();

        /// <summary>
        /// This is set while UpdateControls runs, because setting Value fires ValueChanged and the
        /// handlers would otherwise read fields that are only partly updated and then raise
        /// ComponentChanged.
        /// </summary>
        private bool updatingControls = false;

        private IContainer components;
        private CheckBox enabledCheckBox;
        private NumericUpDown amplitudeUpDown;
        private NumericUpDown offsetUpDown;
        private NumericUpDown frequencyUpDown;
        private NumericUpDown delayUpDown;
        private Button removeButton;
        private NumericUpDown symmetryUpDown;

        public PropertyBoxTriangleComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies every field, not only the one that changed, converting decimal to double.
        /// </summary>
        private void ReadValues()
        {
            ComponentData.m_bEnabled = enabledCheckBox.Checked;
            ComponentData.m_dAmplitude = (double)amplitudeUpDown.Value;
            ComponentData.m_dOffset = (double)offsetUpDown.Value;
            ComponentData.m_dFrequency = (double)frequencyUpDown.Value;
            ComponentData.m_dDelayMs = (double)delayUpDown.Value;
            ComponentData.m_dSymmetry = (double)symmetryUpDown.Value;
        }
        /// <summary>
        /// All five numeric fields share this handler, so any one edit sends the whole component.
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                ReadValues();
                ComponentChanged?.Invoke(this, ComponentData);
            }
        }
        private void enabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                ReadValues();
                ComponentChanged?.Invoke(this, ComponentData);
            }
        }
        private void removeButton_Click(object sender, EventArgs e)
        {
            RemoveRequested?.Invoke(this);
        }
        /// <summary>
        /// Shows ComponentData in the fields without raising a change.
        /// </summary>
        internal void UpdateControls()
        {
            updatingControls = true;
            enabledCheckBox.Checked = ComponentData.m_bEnabled;
            amplitudeUpDown.Value = (decimal)ComponentData.m_dAmplitude;
            offsetUpDown.Value = (decimal)ComponentData.m_dOffset;
            frequencyUpDown.Value = (decimal)ComponentData.m_dFrequency;
            delayUpDown.Value = (decimal)ComponentData.m_dDelayMs;
            decimal symmetry = (decimal)ComponentData.m_dSymmetry;
            // Setting Value above the control's Maximum of 1 throws, so 1.3 is shown as 1, while
            // ComponentData keeps 1.3 until the next user edit reads the field back.
            if (symmetry > 1m)
            {
                symmetry = 1m;
            }
            symmetryUpDown.Value = symmetry;
            updatingControls = false;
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
        /// Ranges: amplitude 0 to 1e7, offset and delay ±1e7, frequency at least 0.001, symmetry 0
        /// to 1 in steps of 0.05. Each default Value is set before its handler is attached, so
        /// building the control raises no change.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PropertyBoxTriangleComponent));
            enabledCheckBox = new CheckBox();
            amplitudeUpDown = new NumericUpDown();
            offsetUpDown = new NumericUpDown();
            frequencyUpDown = new NumericUpDown();
            delayUpDown = new NumericUpDown();
            removeButton = new Button();
            symmetryUpDown = new NumericUpDown();
            ((ISupportInitialize)amplitudeUpDown).BeginInit();
            ((ISupportInitialize)offsetUpDown).BeginInit();
            ((ISupportInitialize)frequencyUpDown).BeginInit();
            ((ISupportInitialize)delayUpDown).BeginInit();
            ((ISupportInitialize)symmetryUpDown).BeginInit();
            SuspendLayout();

            enabledCheckBox.AutoSize = true;
            enabledCheckBox.Checked = true;
            enabledCheckBox.CheckState = CheckState.Checked;
            enabledCheckBox.Location = new Point(23, 2);
            enabledCheckBox.Name = stkic.xhmxz(27266);
            enabledCheckBox.Size = new Size(15, 14);
            enabledCheckBox.TabIndex = 0;
            enabledCheckBox.UseVisualStyleBackColor = true;
            enabledCheckBox.CheckedChanged += enabledCheckBox_CheckedChanged;

            amplitudeUpDown.DecimalPlaces = 2;
            amplitudeUpDown.Location = new Point(64, 0);
            amplitudeUpDown.Maximum = 10000000m;
            amplitudeUpDown.Name = stkic.xhmxz(27250);
            amplitudeUpDown.Size = new Size(104, 20);
            amplitudeUpDown.TabIndex = 1;
            amplitudeUpDown.Value = 10m;
            amplitudeUpDown.ValueChanged += numericUpDown_ValueChanged;

            offsetUpDown.DecimalPlaces = 2;
            offsetUpDown.Location = new Point(174, 0);
            offsetUpDown.Maximum = 10000000m;
            offsetUpDown.Minimum = -10000000m;
            offsetUpDown.Name = stkic.xhmxz(27243);
            offsetUpDown.Size = new Size(104, 20);
            offsetUpDown.TabIndex = 2;
            offsetUpDown.ValueChanged += numericUpDown_ValueChanged;

            frequencyUpDown.DecimalPlaces = 3;
            frequencyUpDown.Location = new Point(284, 0);
            frequencyUpDown.Maximum = 10000000m;
            frequencyUpDown.Minimum = 0.001m;
            frequencyUpDown.Name = stkic.xhmxz(27207);
            frequencyUpDown.Size = new Size(104, 20);
            frequencyUpDown.TabIndex = 3;
            frequencyUpDown.Value = 100m;
            frequencyUpDown.ValueChanged += numericUpDown_ValueChanged;

            delayUpDown.DecimalPlaces = 2;
            delayUpDown.Location = new Point(394, 0);
            delayUpDown.Maximum = 10000000m;
            delayUpDown.Minimum = -10000000m;
            delayUpDown.Name = stkic.xhmxz(27196);
            delayUpDown.Size = new Size(104, 20);
            delayUpDown.TabIndex = 4;
            delayUpDown.ValueChanged += numericUpDown_ValueChanged;

            removeButton.Font = new Font(stkic.xhmxz(27179), 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            removeButton.Image = (Image)resources.GetObject(stkic.xhmxz(27166));
            removeButton.Location = new Point(614, 0);
            removeButton.Name = stkic.xhmxz(27015);
            removeButton.Size = new Size(37, 20);
            removeButton.TabIndex = 5;
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += removeButton_Click;

            symmetryUpDown.DecimalPlaces = 2;
            symmetryUpDown.Increment = 0.05m;
            symmetryUpDown.Location = new Point(504, 0);
            symmetryUpDown.Maximum = 1m;
            symmetryUpDown.Name = stkic.xhmxz(26981);
            symmetryUpDown.Size = new Size(104, 20);
            symmetryUpDown.TabIndex = 6;
            symmetryUpDown.Value = 0.5m;
            symmetryUpDown.ValueChanged += numericUpDown_ValueChanged;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(symmetryUpDown);
            Controls.Add(removeButton);
            Controls.Add(delayUpDown);
            Controls.Add(frequencyUpDown);
            Controls.Add(offsetUpDown);
            Controls.Add(amplitudeUpDown);
            Controls.Add(enabledCheckBox);
            Margin = new Padding(0);
            Name = stkic.xhmxz(26971);
            Size = new Size(660, 20);
            ((ISupportInitialize)amplitudeUpDown).EndInit();
            ((ISupportInitialize)offsetUpDown).EndInit();
            ((ISupportInitialize)frequencyUpDown).EndInit();
            ((ISupportInitialize)delayUpDown).EndInit();
            ((ISupportInitialize)symmetryUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
