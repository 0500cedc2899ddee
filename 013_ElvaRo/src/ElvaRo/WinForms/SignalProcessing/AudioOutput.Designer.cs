using System.ComponentModel;
using System.Windows.Forms;
using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    partial class AudioOutput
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
            _needDisposeSound = true;
            base.Dispose(disposing);
        }

        #region Component Designer generated code


        private System.Windows.Forms.CheckBox chkActive;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelAudioOutputCaption;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cmbOutputDevice;
        private System.Windows.Forms.Panel panelVol;
        private System.Windows.Forms.Label labelVol;
        private System.Windows.Forms.TrackBar vol;
        private System.Windows.Forms.Label volLabel;
        private System.Windows.Forms.Panel panelBal;
        private System.Windows.Forms.Label labelBal;
        private System.Windows.Forms.TrackBar bal;
        private System.Windows.Forms.Label balLabel;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkActive = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmbOutputDevice = new System.Windows.Forms.ComboBox();
            this.labelAudioOutputCaption = new System.Windows.Forms.Label();
            this.panelVol = new System.Windows.Forms.Panel();
            this.labelVol = new System.Windows.Forms.Label();
            this.vol = new System.Windows.Forms.TrackBar();
            this.volLabel = new System.Windows.Forms.Label();
            this.panelBal = new System.Windows.Forms.Panel();
            this.labelBal = new System.Windows.Forms.Label();
            this.bal = new System.Windows.Forms.TrackBar();
            this.balLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelVol.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vol)).BeginInit();
            this.panelBal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bal)).BeginInit();
            this.SuspendLayout();
            // 
            // chkActive
            // 
            this.chkActive.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkActive.Location = new System.Drawing.Point(3, 3);
            this.chkActive.Name = "chkActive";
            this.chkActive.Size = new System.Drawing.Size(65, 23);
            this.chkActive.TabIndex = 0;
            this.chkActive.Text = "&Active";
            this.chkActive.UseVisualStyleBackColor = true;
            this.chkActive.CheckedChanged += new System.EventHandler(this.chkActive_CheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.chkActive);
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.panelVol);
            this.flowLayoutPanel1.Controls.Add(this.panelBal);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(760, 29);
            this.flowLayoutPanel1.TabIndex = 6;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cmbOutputDevice);
            this.panel1.Controls.Add(this.labelAudioOutputCaption);
            this.panel1.Location = new System.Drawing.Point(74, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(252, 21);
            this.panel1.TabIndex = 7;
            // 
            // cmbOutputDevice
            // 
            this.cmbOutputDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbOutputDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOutputDevice.FormattingEnabled = true;
            this.cmbOutputDevice.Location = new System.Drawing.Point(89, 0);
            this.cmbOutputDevice.Name = "cmbOutputDevice";
            this.cmbOutputDevice.Size = new System.Drawing.Size(163, 21);
            this.cmbOutputDevice.TabIndex = 9;
            this.cmbOutputDevice.SelectedIndexChanged += new System.EventHandler(this.cmbOutputDevice_SelectedIndexChanged);
            // 
            // labelAudioOutputCaption
            // 
            this.labelAudioOutputCaption.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelAudioOutputCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAudioOutputCaption.Location = new System.Drawing.Point(0, 0);
            this.labelAudioOutputCaption.Name = "labelAudioOutputCaption";
            this.labelAudioOutputCaption.Size = new System.Drawing.Size(89, 21);
            this.labelAudioOutputCaption.TabIndex = 8;
            this.labelAudioOutputCaption.Text = "Audio output:";
            this.labelAudioOutputCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelVol
            // 
            this.panelVol.Controls.Add(this.labelVol);
            this.panelVol.Controls.Add(this.vol);
            this.panelVol.Controls.Add(this.volLabel);
            this.panelVol.Location = new System.Drawing.Point(332, 3);
            this.panelVol.Name = "panelVol";
            this.panelVol.Size = new System.Drawing.Size(192, 23);
            this.panelVol.TabIndex = 7;
            // 
            // labelVol
            // 
            this.labelVol.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelVol.Location = new System.Drawing.Point(156, 0);
            this.labelVol.Name = "labelVol";
            this.labelVol.Size = new System.Drawing.Size(36, 23);
            this.labelVol.TabIndex = 32;
            this.labelVol.Text = "100%";
            this.labelVol.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vol
            // 
            this.vol.AutoSize = false;
            this.vol.Dock = System.Windows.Forms.DockStyle.Left;
            this.vol.Location = new System.Drawing.Point(49, 0);
            this.vol.Maximum = SOUND_LEVEL;
            this.vol.Name = "vol";
            this.vol.Size = new System.Drawing.Size(107, 23);
            this.vol.TabIndex = 31;
            this.vol.TickStyle = System.Windows.Forms.TickStyle.None;
            this.vol.Value = SOUND_LEVEL;
            this.vol.Scroll += new System.EventHandler(this.vol_Scroll);
            // 
            // volLabel
            // 
            this.volLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.volLabel.Location = new System.Drawing.Point(0, 0);
            this.volLabel.Name = "volLabel";
            this.volLabel.Size = new System.Drawing.Size(49, 23);
            this.volLabel.TabIndex = 29;
            this.volLabel.Text = "Volume:";
            this.volLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelBal
            // 
            this.panelBal.Controls.Add(this.labelBal);
            this.panelBal.Controls.Add(this.bal);
            this.panelBal.Controls.Add(this.balLabel);
            this.panelBal.Location = new System.Drawing.Point(530, 3);
            this.panelBal.Name = "panelBal";
            this.panelBal.Size = new System.Drawing.Size(220, 23);
            this.panelBal.TabIndex = 8;
            // 
            // labelBal
            // 
            this.labelBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelBal.Location = new System.Drawing.Point(156, 0);
            this.labelBal.Name = "labelBal";
            this.labelBal.Size = new System.Drawing.Size(64, 23);
            this.labelBal.TabIndex = 32;
            this.labelBal.Text = "Balanced";
            this.labelBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bal
            // 
            this.bal.AutoSize = false;
            this.bal.Dock = System.Windows.Forms.DockStyle.Left;
            this.bal.Location = new System.Drawing.Point(49, 0);
            this.bal.Maximum = 100;
            this.bal.Minimum = -100;
            this.bal.Name = "bal";
            this.bal.Size = new System.Drawing.Size(107, 23);
            this.bal.TabIndex = 31;
            this.bal.TickStyle = System.Windows.Forms.TickStyle.None;
            this.bal.Scroll += new System.EventHandler(this.bal_Scroll);
            // 
            // balLabel
            // 
            this.balLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.balLabel.Location = new System.Drawing.Point(0, 0);
            this.balLabel.Name = "balLabel";
            this.balLabel.Size = new System.Drawing.Size(49, 23);
            this.balLabel.TabIndex = 29;
            this.balLabel.Text = "Balanced";
            this.balLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AudioOutput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "AudioOutput";
            this.Size = new System.Drawing.Size(760, 29);
            this.ParentChanged += new System.EventHandler(this.AudioOutput_ParentChanged);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelVol.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vol)).EndInit();
            this.panelBal.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bal)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
