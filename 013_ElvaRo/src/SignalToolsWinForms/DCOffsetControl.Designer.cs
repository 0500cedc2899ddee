namespace SignalToolsWinForms
{
    partial class DCOffsetControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DCOffsetControl));
            this.buttonRemove = new System.Windows.Forms.Button();
            this.scDuration = new System.Windows.Forms.NumericUpDown();
            this.scFrequencyFrom = new System.Windows.Forms.NumericUpDown();
            this.scOffset = new System.Windows.Forms.NumericUpDown();
            this.scAmplitude = new System.Windows.Forms.NumericUpDown();
            this.scControlEnabled = new System.Windows.Forms.CheckBox();
            this.scFrequencyTo = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.scDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scFrequencyFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scAmplitude)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scFrequencyTo)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonRemove
            // 
            this.buttonRemove.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRemove.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Image")));
            this.buttonRemove.Location = new System.Drawing.Point(618, 0);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(37, 20);
            this.buttonRemove.TabIndex = 11;
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.OnButtonRemove);
            // 
            // scDuration
            // 
            this.scDuration.DecimalPlaces = 2;
            this.scDuration.Location = new System.Drawing.Point(394, 0);
            this.scDuration.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.scDuration.Name = "scDuration";
            this.scDuration.Size = new System.Drawing.Size(104, 20);
            this.scDuration.TabIndex = 10;
            this.scDuration.Value = new decimal(new int[] { 5000, 0, 0, 0 });
            this.scDuration.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // scFrequencyFrom
            // 
            this.scFrequencyFrom.DecimalPlaces = 3;
            this.scFrequencyFrom.Location = new System.Drawing.Point(174, 0);
            this.scFrequencyFrom.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.scFrequencyFrom.Name = "scFrequencyFrom";
            this.scFrequencyFrom.Size = new System.Drawing.Size(104, 20);
            this.scFrequencyFrom.TabIndex = 9;
            this.scFrequencyFrom.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // scOffset
            // 
            this.scOffset.DecimalPlaces = 2;
            this.scOffset.Location = new System.Drawing.Point(504, 0);
            this.scOffset.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.scOffset.Minimum = new decimal(new int[] { 10000000, 0, 0, -2147483648 });
            this.scOffset.Name = "scOffset";
            this.scOffset.Size = new System.Drawing.Size(104, 20);
            this.scOffset.TabIndex = 8;
            this.scOffset.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // scAmplitude
            // 
            this.scAmplitude.DecimalPlaces = 2;
            this.scAmplitude.Location = new System.Drawing.Point(64, 0);
            this.scAmplitude.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.scAmplitude.Name = "scAmplitude";
            this.scAmplitude.Size = new System.Drawing.Size(104, 20);
            this.scAmplitude.TabIndex = 7;
            this.scAmplitude.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.scAmplitude.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // scControlEnabled
            // 
            this.scControlEnabled.AutoSize = true;
            this.scControlEnabled.Checked = true;
            this.scControlEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.scControlEnabled.Location = new System.Drawing.Point(23, 2);
            this.scControlEnabled.Name = "scControlEnabled";
            this.scControlEnabled.Size = new System.Drawing.Size(15, 14);
            this.scControlEnabled.TabIndex = 6;
            this.scControlEnabled.UseVisualStyleBackColor = true;
            this.scControlEnabled.CheckedChanged += new System.EventHandler(this.OnEnabledCheckedChanged);
            // 
            // scFrequencyTo
            // 
            this.scFrequencyTo.DecimalPlaces = 3;
            this.scFrequencyTo.Location = new System.Drawing.Point(284, 0);
            this.scFrequencyTo.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.scFrequencyTo.Name = "scFrequencyTo";
            this.scFrequencyTo.Size = new System.Drawing.Size(104, 20);
            this.scFrequencyTo.TabIndex = 12;
            this.scFrequencyTo.Value = new decimal(new int[] { 10000, 0, 0, 0 });
            this.scFrequencyTo.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // DCOffsetControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scFrequencyTo);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.scDuration);
            this.Controls.Add(this.scFrequencyFrom);
            this.Controls.Add(this.scOffset);
            this.Controls.Add(this.scAmplitude);
            this.Controls.Add(this.scControlEnabled);
            this.Name = "DCOffsetControl";
            this.Size = new System.Drawing.Size(678, 20);
            ((System.ComponentModel.ISupportInitialize)(this.scDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scFrequencyFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scAmplitude)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scFrequencyTo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.NumericUpDown scDuration;
        private System.Windows.Forms.NumericUpDown scFrequencyFrom;
        private System.Windows.Forms.NumericUpDown scOffset;
        private System.Windows.Forms.NumericUpDown scAmplitude;
        private System.Windows.Forms.CheckBox scControlEnabled;
        private System.Windows.Forms.NumericUpDown scFrequencyTo;
    }
}
