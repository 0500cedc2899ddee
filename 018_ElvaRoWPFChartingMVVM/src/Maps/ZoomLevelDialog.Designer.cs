using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    partial class ZoomLevelDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.zoomLevel = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.hisoricalZoomLevelEdit = new System.Windows.Forms.TextBox();
            this.leftOKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(123, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Current zoom level to displayed";
            // 
            // zoomLevel
            // 
            this.zoomLevel.Location = new System.Drawing.Point(12, 25);
            this.zoomLevel.MaxLength = 20;
            this.zoomLevel.Name = "zoomLevel";
            this.zoomLevel.Size = new System.Drawing.Size(100, 20);
            this.zoomLevel.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Current historical zoom level (google and microsoft)";
            // 
            // hisoricalZoomLevelEdit
            // 
            this.hisoricalZoomLevelEdit.Location = new System.Drawing.Point(12, 74);
            this.hisoricalZoomLevelEdit.MaxLength = 20;
            this.hisoricalZoomLevelEdit.Name = "hisoricalZoomLevelEdit";
            this.hisoricalZoomLevelEdit.Size = new System.Drawing.Size(100, 20);
            this.hisoricalZoomLevelEdit.TabIndex = 3;
            // 
            // leftOKButton
            // 
            this.leftOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.leftOKButton.Location = new System.Drawing.Point(251, 9);
            this.leftOKButton.Name = "leftOKButton";
            this.leftOKButton.Size = new System.Drawing.Size(75, 23);
            this.leftOKButton.TabIndex = 4;
            this.leftOKButton.Text = "OK";
            this.leftOKButton.UseVisualStyleBackColor = true;
            // 
            // ZoomLevelDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 110);
            this.Controls.Add(this.leftOKButton);
            this.Controls.Add(this.hisoricalZoomLevelEdit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.zoomLevel);
            this.Controls.Add(this.label1);
            this.Name = "ZoomLevelDialog";
            this.ShowIcon = false;
            this.Text = "ZoomLevelDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox zoomLevel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox hisoricalZoomLevelEdit;
        private System.Windows.Forms.Button leftOKButton;
    }
}
