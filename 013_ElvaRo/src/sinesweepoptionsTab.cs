/*
 * A one-row WinForms control that edits an AmplitudeSineSweepComponent through a checkbox and five
 * numeric fields. Any user edit copies every control value into the shared component and raises
 * AmplitudeChanged with it, and the button raises AmplitudePreview. ConfigComponent works the
 * other way, loading the component into the controls while the change handlers are muted. Callers
 * set the amplitudesinesweepComponent fields first, then call ConfigComponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

[ToolboxItem(false)]
internal class sinesweepoptionsTab : System.Windows.Forms.UserControl
{
    internal delegate void AmplitudeChangedHandler(object sender, AmplitudeSineSweepComponent e);
    internal event AmplitudeChangedHandler AmplitudeChanged;
    internal delegate void AmplitudePreviewHandler(object sender);
    internal event AmplitudePreviewHandler AmplitudePreview;
    /// <summary>
    /// True only while ConfigComponent writes to the controls, so its writes do not come back as
    /// AmplitudeChanged events.
    /// </summary>
    bool ignorechanges;
    internal AmplitudeSineSweepComponent amplitudesinesweepComponent = new AmplitudeSineSweepComponent();

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.NumericUpDown ampto;
    private System.Windows.Forms.Button showButton;
    private System.Windows.Forms.NumericUpDown duration;
    private System.Windows.Forms.NumericUpDown ampfrom;
    private System.Windows.Forms.NumericUpDown offs;
    private System.Windows.Forms.NumericUpDown frq;
    private System.Windows.Forms.CheckBox enabled;

    public sinesweepoptionsTab()
    {
        InitializeComponent();
    }


    /// <summary>
    /// Copies all six controls, not just the one that changed, converting decimal to double.
    /// </summary>
    private void AmplitudeSineSweepComponent_UserConfig()
    {
        amplitudesinesweepComponent.m_bEnabled = enabled.Checked;
        amplitudesinesweepComponent.m_dAmplitudeFrom = (double)ampfrom.Value;
        amplitudesinesweepComponent.m_dAmplitudeTo = (double)ampto.Value;
        amplitudesinesweepComponent.m_dOffset = (double)offs.Value;
        amplitudesinesweepComponent.m_dFrequency = (double)frq.Value;
        amplitudesinesweepComponent.m_dDurationMs = (double)duration.Value;
    }
    /// <summary>
    /// Handles ValueChanged for all five numeric fields.
    /// </summary>
    private void amp_ValueChanged(object sender, EventArgs e)
    {
        if (ignorechanges == false)
        {
            AmplitudeSineSweepComponent_UserConfig();
            if (AmplitudeChanged != null) { AmplitudeChanged(this, amplitudesinesweepComponent); }
        }
    }
    private void enabled_CheckedChanged(object sender, EventArgs e)
    {
        if (ignorechanges == false)
        {
            AmplitudeSineSweepComponent_UserConfig();
            if (AmplitudeChanged != null) { AmplitudeChanged(this, amplitudesinesweepComponent); }
        }
    }

    private void showButton_Click(object sender, EventArgs e)
    {
        if (AmplitudePreview != null)
        {
            AmplitudePreview(this);
        }
    }
    /// <summary>
    /// Assigning Value throws ArgumentOutOfRangeException when a component value lies outside that
    /// control's range; only offs accepts negatives, down to -10000000.
    /// </summary>
    internal void ConfigComponent()
    {
        ignorechanges = true;
        enabled.Checked = amplitudesinesweepComponent.m_bEnabled;
        frq.Value = (decimal)amplitudesinesweepComponent.m_dFrequency;
        offs.Value = (decimal)amplitudesinesweepComponent.m_dOffset;
        ampfrom.Value = (decimal)amplitudesinesweepComponent.m_dAmplitudeFrom;
        ampto.Value = (decimal)amplitudesinesweepComponent.m_dAmplitudeTo;
        duration.Value = (decimal)amplitudesinesweepComponent.m_dDurationMs;
        ignorechanges = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Every numeric field allows values up to 10000000; apart from offs, each keeps the default
    /// Minimum of 0.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sinesweepoptionsTab));
        this.ampto = new System.Windows.Forms.NumericUpDown();
        this.showButton = new System.Windows.Forms.Button();
        this.duration = new System.Windows.Forms.NumericUpDown();
        this.ampfrom = new System.Windows.Forms.NumericUpDown();
        this.offs = new System.Windows.Forms.NumericUpDown();
        this.frq = new System.Windows.Forms.NumericUpDown();
        this.enabled = new System.Windows.Forms.CheckBox();
        ((System.ComponentModel.ISupportInitialize)(this.ampto)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.duration)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ampfrom)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.offs)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.frq)).BeginInit();
        this.SuspendLayout();
        // 
        // ampto
        // 
        this.ampto.DecimalPlaces = 3;
        this.ampto.Location = new System.Drawing.Point(284, 0);
        this.ampto.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
        this.ampto.Name = stkic.xhmxz(25143);
        this.ampto.Size = new System.Drawing.Size(104, 20);
        this.ampto.TabIndex = 19;
        this.ampto.Value = new decimal(new int[] { 100, 0, 0, 0 });
        this.ampto.ValueChanged += new System.EventHandler(this.amp_ValueChanged);
        // 
        // showButton
        // 
        this.showButton.Font = new System.Drawing.Font(stkic.xhmxz(25096), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.showButton.Image = ((System.Drawing.Image)(resources.GetObject(stkic.xhmxz(25078))));
        this.showButton.Location = new System.Drawing.Point(614, 0);
        this.showButton.Name = stkic.xhmxz(25068);
        this.showButton.Size = new System.Drawing.Size(37, 20);
        this.showButton.TabIndex = 18;
        this.showButton.UseVisualStyleBackColor = true;
        this.showButton.Click += new System.EventHandler(this.showButton_Click);
        // 
        // duration
        // 
        this.duration.DecimalPlaces = 2;
        this.duration.Location = new System.Drawing.Point(394, 0);
        this.duration.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
        this.duration.Name = stkic.xhmxz(25051);
        this.duration.Size = new System.Drawing.Size(104, 20);
        this.duration.TabIndex = 17;
        this.duration.Value = new decimal(new int[] { 5000, 0, 0, 0 });
        this.duration.ValueChanged += new System.EventHandler(this.amp_ValueChanged);
        // 
        // ampfrom
        // 
        this.ampfrom.DecimalPlaces = 3;
        this.ampfrom.Location = new System.Drawing.Point(174, 0);
        this.ampfrom.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
        this.ampfrom.Name = stkic.xhmxz(25011);
        this.ampfrom.Size = new System.Drawing.Size(104, 20);
        this.ampfrom.TabIndex = 16;
        this.ampfrom.Value = new decimal(new int[] { 1, 0, 0, 0 });
        this.ampfrom.ValueChanged += new System.EventHandler(this.amp_ValueChanged);
        // 
        // offs
        // 
        this.offs.DecimalPlaces = 2;
        this.offs.Location = new System.Drawing.Point(504, 0);
        this.offs.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
        this.offs.Minimum = new decimal(new int[] { 10000000, 0, 0, -2147483648 });
        this.offs.Name = stkic.xhmxz(24980);
        this.offs.Size = new System.Drawing.Size(104, 20);
        this.offs.TabIndex = 15;
        this.offs.ValueChanged += new System.EventHandler(this.amp_ValueChanged);
        // 
        // frq
        // 
        this.frq.DecimalPlaces = 2;
        this.frq.Location = new System.Drawing.Point(64, 0);
        this.frq.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
        this.frq.Name = stkic.xhmxz(24960);
        this.frq.Size = new System.Drawing.Size(104, 20);
        this.frq.TabIndex = 14;
        this.frq.Value = new decimal(new int[] { 300, 0, 0, 0 });
        this.frq.ValueChanged += new System.EventHandler(this.amp_ValueChanged);
        // 
        // enabled
        // 
        this.enabled.AutoSize = true;
        this.enabled.Checked = true;
        this.enabled.CheckState = System.Windows.Forms.CheckState.Checked;
        this.enabled.Location = new System.Drawing.Point(23, 2);
        this.enabled.Name = stkic.xhmxz(26627);
        this.enabled.Size = new System.Drawing.Size(15, 14);
        this.enabled.TabIndex = 13;
        this.enabled.UseVisualStyleBackColor = true;
        this.enabled.CheckedChanged += new System.EventHandler(this.enabled_CheckedChanged);
        // 
        // sinesweepoptionsTab
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ampto);
        this.Controls.Add(this.showButton);
        this.Controls.Add(this.duration);
        this.Controls.Add(this.ampfrom);
        this.Controls.Add(this.offs);
        this.Controls.Add(this.frq);
        this.Controls.Add(this.enabled);
        this.Name = stkic.xhmxz(30707);
        this.Size = new System.Drawing.Size(746, 20);
        ((System.ComponentModel.ISupportInitialize)(this.ampto)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.duration)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ampfrom)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.offs)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.frq)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
