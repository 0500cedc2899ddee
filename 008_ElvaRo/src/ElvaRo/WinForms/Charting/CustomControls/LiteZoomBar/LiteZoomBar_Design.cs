/*
 * Lays out the black panel, the zoom-mode picture box and the frame control.
 */
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.controlPanel = new LiteControlPanel();
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel.BackColor = System.Drawing.Color.Black;
            this.panel.Controls.Add(this.pictureBox);
            this.pictureBox.Controls.Add(this.controlPanel);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Margin = new System.Windows.Forms.Padding(0);
            this.panel.Name = "panel1";
            this.panel.Size = new System.Drawing.Size(600, 160);
            this.panel.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox.Name = "pictureBox1";
            this.pictureBox.Size = new System.Drawing.Size(600, 160);
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // liteControlPanel1
            // 
            this.controlPanel.Location = new System.Drawing.Point(10, 10);
            this.controlPanel.Margin = new System.Windows.Forms.Padding(0);
            this.controlPanel.Name = "liteControlPanel1";
            this.controlPanel.Size = new System.Drawing.Size(140, 80);
            this.controlPanel.TabIndex = 1;
            this.controlPanel.TabStop = false;
            // 
            // ReferenceFrame
            // 
            this.Controls.Add(this.panel);
            this.Name = "ReferenceFrame";
            this.Size = new System.Drawing.Size(600, 160);
            this.panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
