/*
 * A dialog that shows a fixed path read-only and asks for a name. The name is returned with
 * surrounding white space removed. Enter or the OK button closes the dialog with OK, and Esc
 * closes it with Cancel.
 */
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class PathNameForm : Form
    {
        private IContainer components = null;
        private System.Windows.Forms.Label labelPath;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonOk;

        public PathNameForm(string path)
        {
            InitializeComponent();
            textBoxPath.Text = path;
        }

        public string GetName()
        {
            // Returns the typed name without leading or trailing white space, so a name of only
            // blanks comes back empty.
            return textBoxName.Text.Trim();
        }

        /// <summary>
        /// Handle Enter and ESC key Presses of the Name text box.
        /// </summary>
        /// <param name="sender">   Event emiter object. </param>
        /// <param name="e">        Key Press event arguments. </param>
        private void TextBoxName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is the carriage return sent by Enter, and 27 below is the escape
            // character.
            if (e.KeyChar == (char)13)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            else if (e.KeyChar == (char)27)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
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
            this.labelPath = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPath
            // 
            this.labelPath.AutoSize = true;
            this.labelPath.Location = new System.Drawing.Point(12, 9);
            this.labelPath.Name = jjkxj.mudtt(67715);
            this.labelPath.Size = new System.Drawing.Size(52, 13);
            this.labelPath.TabIndex = 3;
            this.labelPath.Text = jjkxj.mudtt(67792);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPath.Location = new System.Drawing.Point(15, 25);
            this.textBoxPath.Name = jjkxj.mudtt(68393);
            this.textBoxPath.ReadOnly = true;
            this.textBoxPath.Size = new System.Drawing.Size(334, 20);
            this.textBoxPath.TabIndex = 4;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(12, 48);
            this.labelName.Name = jjkxj.mudtt(68408);
            this.labelName.Size = new System.Drawing.Size(61, 13);
            this.labelName.TabIndex = 0;
            this.labelName.Text = jjkxj.mudtt(68415);
            // 
            // textBoxName
            // 
            this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName.Location = new System.Drawing.Point(15, 64);
            this.textBoxName.Name = jjkxj.mudtt(68361);
            this.textBoxName.Size = new System.Drawing.Size(334, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxName_KeyPress);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(362, 64);
            this.buttonOk.Name = jjkxj.mudtt(68376);
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = jjkxj.mudtt(68369);
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // PathNameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 107);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.labelPath);
            this.Name = jjkxj.mudtt(68372);
            this.ShowIcon = false; // false -> avoids icon
            this.Text = jjkxj.mudtt(68452);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
