/*
 * A small fixed-size dialog with two text boxes for an X and a Y value and an OK button. The
 * caller reads the entries back as numbers through GetX and GetY.
 */
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;

    internal class CoordinatesInputForm : Form
    {
        private IContainer components = null;
        private System.Windows.Forms.Label labelXCoordinates;
        private System.Windows.Forms.TextBox textBoxX;
        private System.Windows.Forms.Label labelYCoordinates;
        private System.Windows.Forms.TextBox textBoxY;
        private System.Windows.Forms.Button buttonOk;

        public CoordinatesInputForm()
        {
            InitializeComponent();
        }

        public double GetX()
        {
            return ParseDouble(this.textBoxX.Text);
        }

        public double GetY()
        {
            return ParseDouble(this.textBoxY.Text);
        }

        /// <summary>
        /// Uses invariant culture, allowing only a leading sign and a decimal point, and yields 0
        /// when parsing fails. For example, "-12.5" gives -12.5, while "1,000", "1e5" and " 5" all
        /// give 0, because thousands separators, exponents and leading blanks are not allowed.
        /// </summary>
        private static double ParseDouble(string text)
        {
            double d = 0.0;
            try
            {
                // The result of TryParse is not checked, because on failure the out value is
                // already 0.
                Double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out d);
            }
            catch (ArgumentException)
            {
            }
            return d;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelXCoordinates = new System.Windows.Forms.Label();
            this.textBoxX = new System.Windows.Forms.TextBox();
            this.labelYCoordinates = new System.Windows.Forms.Label();
            this.textBoxY = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelXCoordinates
            // 
            this.labelXCoordinates.AutoSize = true;
            this.labelXCoordinates.Location = new System.Drawing.Point(9, 9);
            this.labelXCoordinates.Name = jjkxj.mudtt(68470);
            this.labelXCoordinates.Size = new System.Drawing.Size(123, 13);
            this.labelXCoordinates.TabIndex = 0;
            this.labelXCoordinates.Text = jjkxj.mudtt(68429);
            // 
            // textBoxX
            // 
            this.textBoxX.Location = new System.Drawing.Point(12, 25);
            this.textBoxX.MaxLength = 20;
            this.textBoxX.Name = jjkxj.mudtt(68439);
            this.textBoxX.Size = new System.Drawing.Size(100, 20);
            this.textBoxX.TabIndex = 1;
            // 
            // labelYCoordinates
            // 
            this.labelYCoordinates.AutoSize = true;
            this.labelYCoordinates.Location = new System.Drawing.Point(9, 58);
            this.labelYCoordinates.Name = jjkxj.mudtt(68536);
            this.labelYCoordinates.Size = new System.Drawing.Size(114, 13);
            this.labelYCoordinates.TabIndex = 2;
            this.labelYCoordinates.Text = jjkxj.mudtt(68543);
            // 
            // textBoxY
            // 
            this.textBoxY.Location = new System.Drawing.Point(12, 74);
            this.textBoxY.MaxLength = 20;
            this.textBoxY.Name = jjkxj.mudtt(68504);
            this.textBoxY.Size = new System.Drawing.Size(100, 20);
            this.textBoxY.TabIndex = 3;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(251, 9);
            this.buttonOk.Name = jjkxj.mudtt(68585);
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Text = jjkxj.mudtt(68578);
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // CoordinatesInputForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 110);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxY);
            this.Controls.Add(this.labelYCoordinates);
            this.Controls.Add(this.textBoxX);
            this.Controls.Add(this.labelXCoordinates);
            this.Name = jjkxj.mudtt(68581);
            this.ShowIcon = false; // false -> avoids icon
            this.Text = jjkxj.mudtt(68599);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
