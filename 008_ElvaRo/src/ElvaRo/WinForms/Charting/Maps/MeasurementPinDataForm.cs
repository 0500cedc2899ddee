using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Dialog showing current measurements and asking for pin data.
    /// </summary>
    internal class MeasurementPinDataForm : Form
    {
        /// <summary>
        /// Designer components.
        /// </summary>
        private IContainer components;

        private System.Windows.Forms.Label lblMeasurements;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label lblPinData;
        private System.Windows.Forms.TextBox pinData;
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        /// Constructor for form.
        /// </summary>
        /// <param name="measurements">Current measurements, if any</param>
        public MeasurementPinDataForm(string measurements)
        {
            InitializeComponent();
            // Shown read-only; only pinData is returned to the caller.
            textBox1.Text = measurements;
        }

        /// <summary>
        /// Called when the form is dismissed by pressing the OK button.
        /// </summary>
        /// <returns></returns>
        public string GetPinData()
        {
            // Leading and trailing whitespace is removed.
            return  pinData.Text.Trim();
        }

        /// <summary>
        /// Called when one of the keyboard keys is pressed.
        /// The OK Button is default button when form is openend,
        /// but capture also keyboard keys like ESC and RETURN.
        /// </summary>
        /// <param name="sender">The object sending the event (the form) </param>
        /// <param name="e">Event arguments, including which key was pressed.</param>
        void ClosingViaKeyboard(object sender, KeyPressEventArgs e)
        {
            // Attached only to pinData. Enter accepts the dialog and Escape cancels it while that
            // box has focus.
            if (e.KeyChar == (char)Keys.Enter)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            if (e.KeyChar == (char)(Keys.Escape))
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
        }

        /// <summary>
        /// Called when the measurement point data form is closed.
        /// </summary>
        /// <param name="disposing">Are we disposeing?</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMeasurements = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.lblPinData = new System.Windows.Forms.Label();
            this.pinData = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMeasurements
            // 
            this.lblMeasurements.AutoSize = true;
            this.lblMeasurements.Location = new System.Drawing.Point(12, 9);
            this.lblMeasurements.Name = gtbbp.ljpln(56511);
            this.lblMeasurements.Size = new System.Drawing.Size(52, 13);
            this.lblMeasurements.TabIndex = 3;
            this.lblMeasurements.Text = gtbbp.ljpln(56488);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBox1.Location = new System.Drawing.Point(15, 25);
            this.textBox1.Name = gtbbp.ljpln(56465);
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(334, 20);
            this.textBox1.TabIndex = 4;
            // 
            // lblPinData
            // 
            this.lblPinData.AutoSize = true;
            this.lblPinData.Location = new System.Drawing.Point(12, 48);
            this.lblPinData.Name = gtbbp.ljpln(56456);
            this.lblPinData.Size = new System.Drawing.Size(61, 13);
            this.lblPinData.TabIndex = 0;
            this.lblPinData.Text = gtbbp.ljpln(56563);
            // 
            // pinData
            // 
            this.pinData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pinData.Location = new System.Drawing.Point(15, 64);
            this.pinData.Name = gtbbp.ljpln(56569);
            this.pinData.Size = new System.Drawing.Size(334, 20);
            this.pinData.TabIndex = 1;
            this.pinData.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ClosingViaKeyboard);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(362, 64);
            this.btnOk.Name = gtbbp.ljpln(56552);
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = gtbbp.ljpln(56529);
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 107);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pinData);
            this.Controls.Add(this.lblPinData);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lblMeasurements);
            this.Name = gtbbp.ljpln(56532);
            this.ShowIcon = false;
            this.Text = gtbbp.ljpln(56516);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
