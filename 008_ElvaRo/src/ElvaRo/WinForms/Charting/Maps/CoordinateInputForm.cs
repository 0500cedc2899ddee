using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Simple dialog for specifying a destination view in map coordinates.
    /// Very simple admittedly: Two text boxes and input validation contraints.
    /// </summary>
    internal class CoordinateInputForm : Form
    {
        /// <summary>
        /// Designer components.
        /// </summary>
        private IContainer components;

        private System.Windows.Forms.Label lblLatitude;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label lblLongitude;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        /// Both boxes allow at most 20 characters.
        /// </summary>
        public CoordinateInputForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Parse lattitude entered by user in dialog, 0 if invalid input.
        /// </summary>
        /// <returns>Latitude for user specified view center, 0 if invalid input.</returns>
        public double FetchLatitude()
        {
            // Invalid or empty text gives 0, which cannot be told apart from an entered 0.
            return TryParseDouble(textBox1.Text);
        }
        /// <summary>
        /// Parse longitude entered by user in dialog, 0 if invalid input.
        /// </summary>
        /// <returns>Longitude for user specified view center, 0 if invalid input.</returns>
        public double FetchLongitude()
        {
            return TryParseDouble(textBox2.Text);
        }

        /// <summary>
        /// Transform longitude or latitude textbox text to a double or 0 
        /// if the text cannot be parsed.
        /// </summary>
        /// <param name="text">Textbox text containing the user specified longitude or latitude.</param>
        /// <returns></returns>
        private static double TryParseDouble(string text)
        {
            double value = 0d;
            try
            {
                // Only a leading sign and a decimal point are allowed, in invariant culture. For
                // example, "-12.5" parses, while "1,5", "1e3" or text with spaces fail. When
                // parsing fails, the out value is set to 0.
                double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
            }
            catch(ArgumentException)
            {
                // 0 by default, nothing else to do
            }

            return value;
        }

        /// <summary>
        /// Called when measurement destination view dialog is closed.
        /// </summary>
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
            this.lblLatitude = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.lblLongitude = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblLatitude
            // 
            this.lblLatitude.AutoSize = true;
            this.lblLatitude.Location = new System.Drawing.Point(9, 9);
            this.lblLatitude.Name = gtbbp.ljpln(56437);
            this.lblLatitude.Size = new System.Drawing.Size(123, 13);
            this.lblLatitude.TabIndex = 0;
            this.lblLatitude.Text = gtbbp.ljpln(56410);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 25);
            this.textBox1.MaxLength = 20;
            this.textBox1.Name = gtbbp.ljpln(57264);
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 1;
            // 
            // lblLongitude
            // 
            this.lblLongitude.AutoSize = true;
            this.lblLongitude.Location = new System.Drawing.Point(9, 58);
            this.lblLongitude.Name = gtbbp.ljpln(57249);
            this.lblLongitude.Size = new System.Drawing.Size(114, 13);
            this.lblLongitude.TabIndex = 2;
            this.lblLongitude.Text = gtbbp.ljpln(57256);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(12, 74);
            this.textBox2.MaxLength = 20;
            this.textBox2.Name = gtbbp.ljpln(57217);
            this.textBox2.Size = new System.Drawing.Size(100, 20);
            this.textBox2.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(251, 9);
            this.btnOk.Name = gtbbp.ljpln(57334);
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = gtbbp.ljpln(57343);
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 110);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.lblLongitude);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lblLatitude);
            this.Name = gtbbp.ljpln(57079);
            this.ShowIcon = false;
            this.Text = gtbbp.ljpln(57061);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
