/*
 * Edits one SineComponent through a single row holding a checkbox, four numeric fields and a
 * delete button. A user edit copies every field into Component through ReadControls and raises
 * ComponentChanged. UpdateControls pushes Component back into the fields with updatingControls
 * set, so that push raises nothing. The delete button only raises DeleteClicked with this row and
 * leaves the removal to the listener.
 */
namespace SignalToolsExamples.DigitalFilterDesigned
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using ElvaRo.WinForms.SignalProcessing;

    /// <summary>
    /// Summary description for SineComponentControl.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    internal class SineComponentControl : UserControl
    {
        internal delegate void ComponentChangedEventHandler(object sender, SineComponent component);
        internal event ComponentChangedEventHandler ComponentChanged;
        internal delegate void DeleteEventHandler(object sender);
        internal event DeleteEventHandler DeleteClicked;

        /// <summary>
        /// True only while UpdateControls writes to the fields. Both change handlers check it and
        /// do nothing while it is set.
        /// </summary>
        private bool updatingControls;
        internal SineComponent Component = new SineComponent();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox checkBoxEnabled;
        private System.Windows.Forms.NumericUpDown numericUpDownAmplitude;
        private System.Windows.Forms.NumericUpDown numericUpDownOffset;
        private System.Windows.Forms.NumericUpDown numericUpDownFrequency;
        private System.Windows.Forms.NumericUpDown numericUpDownDelay;
        private System.Windows.Forms.Button buttonDelete;

        public SineComponentControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies all five values at once, so any single edit rewrites every field of Component
        /// from the current UI.
        /// </summary>
        private void ReadControls()
        {
            Component.m_bEnabled = checkBoxEnabled.Checked;
            Component.m_dAmplitude = (double)numericUpDownAmplitude.Value;
            Component.m_dOffset = (double)numericUpDownOffset.Value;
            Component.m_dFrequency = (double)numericUpDownFrequency.Value;
            Component.m_dDelayMs = (double)numericUpDownDelay.Value;
        }

        private void numericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            if (!updatingControls)
            {
                ReadControls();
                // Fire changed event
                if (ComponentChanged != null)
                {
                    ComponentChanged(this, Component);
                }
            }
        }

        private void checkBoxEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!updatingControls)
            {
                ReadControls();
                // Fire changed event
                if (ComponentChanged != null)
                {
                    ComponentChanged(this, Component);
                }
            }
        }

        private void buttonDelete_Click(object sender, System.EventArgs e)
        {
            if (DeleteClicked != null)
            {
                DeleteClicked(this);
            }
        }

        internal void UpdateControls()
        {
            // Without this flag, changing Checked first would run ReadControls with the old
            // numeric values still shown. For example, an m_dAmplitude of 5 would be overwritten
            // by the 10 on screen before the next lines set the fields.
            updatingControls = true;
            checkBoxEnabled.Checked = Component.m_bEnabled;
            // NumericUpDown.Value throws ArgumentOutOfRangeException if the converted value lies
            // outside that field's Minimum..Maximum set in InitializeComponent.
            numericUpDownAmplitude.Value = (decimal)Component.m_dAmplitude;
            numericUpDownOffset.Value = (decimal)Component.m_dOffset;
            numericUpDownFrequency.Value = (decimal)Component.m_dFrequency;
            numericUpDownDelay.Value = (decimal)Component.m_dDelayMs;
            updatingControls = false;
        }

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

        # region "Windows Form Designer generated code"
        /// <summary>
        /// Each handler is attached after that control's initial Value or Checked is set, so
        /// building the row raises no ComponentChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SineComponentControl));
            this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
            this.numericUpDownAmplitude = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownOffset = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownFrequency = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
            this.buttonDelete = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitude)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox_Add
            // 
            this.checkBoxEnabled.AutoSize = true;
            this.checkBoxEnabled.Checked = true;
            this.checkBoxEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxEnabled.Location = new System.Drawing.Point(23, 2);
            this.checkBoxEnabled.Name = "checkBox_Add";
            this.checkBoxEnabled.Size = new System.Drawing.Size(15, 14);
            this.checkBoxEnabled.TabIndex = 0;
            this.checkBoxEnabled.UseVisualStyleBackColor = true;
            this.checkBoxEnabled.CheckedChanged += new System.EventHandler(checkBoxEnabled_CheckedChanged);
            // 
            // numericUpDown_Ampl
            // 
            this.numericUpDownAmplitude.DecimalPlaces = 2;
            this.numericUpDownAmplitude.Location = new System.Drawing.Point(64, 0);
            this.numericUpDownAmplitude.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericUpDownAmplitude.Name = "numericUpDown_Ampl";
            this.numericUpDownAmplitude.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownAmplitude.TabIndex = 1;
            this.numericUpDownAmplitude.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownAmplitude.ValueChanged += new System.EventHandler(numericUpDown_ValueChanged);
            // 
            // numericUpDown_Offset
            // 
            this.numericUpDownOffset.DecimalPlaces = 2;
            this.numericUpDownOffset.Location = new System.Drawing.Point(174, 0);
            this.numericUpDownOffset.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericUpDownOffset.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.numericUpDownOffset.Name = "numericUpDown_Offset";
            this.numericUpDownOffset.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownOffset.TabIndex = 2;
            this.numericUpDownOffset.ValueChanged += new System.EventHandler(numericUpDown_ValueChanged);
            // 
            // numericUpDown_Freq
            // 
            this.numericUpDownFrequency.DecimalPlaces = 3;
            this.numericUpDownFrequency.Location = new System.Drawing.Point(284, 0);
            this.numericUpDownFrequency.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericUpDownFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownFrequency.Name = "numericUpDown_Freq";
            this.numericUpDownFrequency.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownFrequency.TabIndex = 3;
            this.numericUpDownFrequency.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownFrequency.ValueChanged += new System.EventHandler(numericUpDown_ValueChanged);
            // 
            // numericUpDown_Delay
            // 
            this.numericUpDownDelay.DecimalPlaces = 2;
            this.numericUpDownDelay.Location = new System.Drawing.Point(394, 0);
            this.numericUpDownDelay.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericUpDownDelay.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.numericUpDownDelay.Name = "numericUpDown_Delay";
            this.numericUpDownDelay.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownDelay.TabIndex = 4;
            this.numericUpDownDelay.ValueChanged += new System.EventHandler(numericUpDown_ValueChanged);
            // 
            // button_del
            // 
            this.buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDelete.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("button_del.Image")));
            this.buttonDelete.Location = new System.Drawing.Point(504, 0);
            this.buttonDelete.Name = "button_del";
            this.buttonDelete.Size = new System.Drawing.Size(37, 20);
            this.buttonDelete.TabIndex = 5;
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(buttonDelete_Click);
            // 
            // SineComponentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.numericUpDownDelay);
            this.Controls.Add(this.numericUpDownFrequency);
            this.Controls.Add(this.numericUpDownOffset);
            this.Controls.Add(this.numericUpDownAmplitude);
            this.Controls.Add(this.checkBoxEnabled);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SineComponentControl";
            this.Size = new System.Drawing.Size(544, 20);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitude)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
