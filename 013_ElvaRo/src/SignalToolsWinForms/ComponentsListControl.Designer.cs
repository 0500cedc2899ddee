namespace SignalToolsWinForms
{
    partial class AmplitudeSweepUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AmplitudeSweepUserControl));
            this.panel = new System.Windows.Forms.Panel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelEnabled = new System.Windows.Forms.Label();
            this.labelAmplitude = new System.Windows.Forms.Label();
            this.labelFrequencyFrom = new System.Windows.Forms.Label();
            this.labelFrequencyTo = new System.Windows.Forms.Label();
            this.labelOffset = new System.Windows.Forms.Label();
            this.panelList = new System.Windows.Forms.Panel();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.panelTitle = new System.Windows.Forms.Panel();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.panelHeader.SuspendLayout();
            this.panelList.SuspendLayout();
            this.panelTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.AutoSize = true;
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 21);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(782, 151);
            this.panel.TabIndex = 7;
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.labelDuration);
            this.panelHeader.Controls.Add(this.labelEnabled);
            this.panelHeader.Controls.Add(this.labelAmplitude);
            this.panelHeader.Controls.Add(this.labelFrequencyFrom);
            this.panelHeader.Controls.Add(this.labelFrequencyTo);
            this.panelHeader.Controls.Add(this.labelOffset);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(782, 21);
            this.panelHeader.TabIndex = 6;
            // 
            // labelEnabled
            // 
            this.labelEnabled.AutoSize = true;
            this.labelEnabled.Location = new System.Drawing.Point(3, 3);
            this.labelEnabled.Name = "labelEnabled";
            this.labelEnabled.Size = new System.Drawing.Size(46, 13);
            this.labelEnabled.TabIndex = 1;
            this.labelEnabled.Text = "";
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new System.Drawing.Point(64, 3);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new System.Drawing.Size(79, 13);
            this.labelAmplitude.TabIndex = 5;
            this.labelAmplitude.Text = "";
            // 
            // labelFrequencyFrom
            // 
            this.labelFrequencyFrom.AutoSize = true;
            this.labelFrequencyFrom.Location = new System.Drawing.Point(174, 3);
            this.labelFrequencyFrom.Name = "labelFrequencyFrom";
            this.labelFrequencyFrom.Size = new System.Drawing.Size(92, 13);
            this.labelFrequencyFrom.TabIndex = 2;
            this.labelFrequencyFrom.Text = "";
            // 
            // labelFrequencyTo
            // 
            this.labelFrequencyTo.AutoSize = true;
            this.labelFrequencyTo.Location = new System.Drawing.Point(284, 3);
            this.labelFrequencyTo.Name = "labelFrequencyTo";
            this.labelFrequencyTo.Size = new System.Drawing.Size(81, 13);
            this.labelFrequencyTo.TabIndex = 4;
            this.labelFrequencyTo.Text = "";
            // 
            // labelOffset
            // 
            this.labelOffset.AutoSize = true;
            this.labelOffset.Location = new System.Drawing.Point(504, 3);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Size = new System.Drawing.Size(51, 13);
            this.labelOffset.TabIndex = 3;
            this.labelOffset.Text = "";
            // 
            // panelList
            // 
            this.panelList.AutoScroll = true;
            this.panelList.Controls.Add(this.panel);
            this.panelList.Controls.Add(this.panelHeader);
            this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelList.Location = new System.Drawing.Point(0, 23);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(782, 172);
            this.panelList.TabIndex = 7;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Image")));
            this.buttonAdd.Location = new System.Drawing.Point(195, 0);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(35, 20);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.OnButtonAdd);
            // 
            // panelTitle
            // 
            this.panelTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelTitle.Controls.Add(this.buttonAdd);
            this.panelTitle.Controls.Add(this.labelTitle);
            this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(782, 23);
            this.panelTitle.TabIndex = 6;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(3, 5);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(174, 13);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "";
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(394, 3);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(69, 13);
            this.labelDuration.TabIndex = 6;
            this.labelDuration.Text = "";
            // 
            // ComponentsListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelList);
            this.Controls.Add(this.panelTitle);
            this.Name = "ComponentsListControl";
            this.Size = new System.Drawing.Size(782, 195);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelList.ResumeLayout(false);
            this.panelList.PerformLayout();
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label labelEnabled;
        private System.Windows.Forms.Label labelAmplitude;
        private System.Windows.Forms.Label labelFrequencyFrom;
        private System.Windows.Forms.Label labelFrequencyTo;
        private System.Windows.Forms.Label labelOffset;
        private System.Windows.Forms.Panel panelList;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelDuration;
    }
}
