/*
 * Edits one SquareComponent as a single row of controls for enabled, amplitude, offset, frequency,
 * delay and symmetry. Any user change copies all six values into ComponentData and raises
 * ComponentChanged. The remove button only raises RemoveRequested and leaves the removal to the
 * owner. UpdateControls pushes ComponentData back into the controls with change events muted, so
 * callers should run it after setting ComponentData.
 */
#pragma warning disable CS1591, CS1572, CS1573

using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

[ToolboxItem(false)]
internal class PropertyBoxSquareComponent : System.Windows.Forms.UserControl
{
    /// <summary>
    /// This is true only while UpdateControls writes to the controls. The change handlers check it
    /// so that programmatic writes do not echo back as user edits.
    /// </summary>
    private bool updatingControls;

    internal delegate void ComponentChangedHandler(object sender, SquareComponent component);

    private ComponentChangedHandler componentChanged;

    internal delegate void RemoveRequestedHandler(object sender);

    private RemoveRequestedHandler removeRequested;

    private IContainer components;

    private CheckBox checkBoxEnabled;

    private NumericUpDown numericAmplitude;

    private NumericUpDown numericOffset;

    private NumericUpDown numericFrequency;

    private NumericUpDown numericDelay;

    private Button buttonRemove;

    private NumericUpDown numericSymmetry;

    /// <summary>
    /// Only ReadControls and UpdateControls move values between this object and the controls.
    /// </summary>
    internal SquareComponent ComponentData = new SquareComponent();

    public PropertyBoxSquareComponent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Every field is overwritten from the controls, not only the one that changed, and each
    /// decimal is converted to double.
    /// </summary>
    private void ReadControls()
    {
        ComponentData.m_bEnabled = checkBoxEnabled.Checked;
        ComponentData.m_dAmplitude = (double)numericAmplitude.Value;
        ComponentData.m_dOffset = (double)numericOffset.Value;
        ComponentData.m_dFrequency = (double)numericFrequency.Value;
        ComponentData.m_dDelayMs = (double)numericDelay.Value;
        ComponentData.m_dSymmetry = (double)numericSymmetry.Value;
    }

    /// <summary>
    /// This handler is shared by all five numeric controls and does nothing while UpdateControls
    /// runs.
    /// </summary>
    private void numeric_ValueChanged(object sender, EventArgs e)
    {
        if (!updatingControls)
        {
            ReadControls();
            if (componentChanged != null)
            {
                componentChanged(this, ComponentData);
            }
        }
    }

    private void checkBoxEnabled_CheckedChanged(object sender, EventArgs e)
    {
        if (!updatingControls)
        {
            ReadControls();
            if (componentChanged != null)
            {
                componentChanged(this, ComponentData);
            }
        }
    }

    /// <summary>
    /// This uses the same compare-and-swap loop as RemoveRequested. It retries until the field
    /// still holds the delegate read at the start, so concurrent subscribers are not lost.
    /// </summary>
    internal event ComponentChangedHandler ComponentChanged
    {
        add
        {
            ComponentChangedHandler x = componentChanged;
            ComponentChangedHandler y;
            do
            {
                y = x;
                ComponentChangedHandler value2 = (ComponentChangedHandler)Delegate.Combine(y, value);
                x = Interlocked.CompareExchange(ref componentChanged, value2, y);
            }
            while (x != y);
        }
        remove
        {
            ComponentChangedHandler x = componentChanged;
            ComponentChangedHandler y;
            do
            {
                y = x;
                ComponentChangedHandler value2 = (ComponentChangedHandler)Delegate.Remove(y, value);
                x = Interlocked.CompareExchange(ref componentChanged, value2, y);
            }
            while (x != y);
        }
    }

    internal event RemoveRequestedHandler RemoveRequested
    {
        add
        {
            RemoveRequestedHandler x = removeRequested;
            RemoveRequestedHandler y;
            do
            {
                y = x;
                RemoveRequestedHandler value2 = (RemoveRequestedHandler)Delegate.Combine(y, value);
                x = Interlocked.CompareExchange(ref removeRequested, value2, y);
            }
            while (x != y);
        }
        remove
        {
            RemoveRequestedHandler x = removeRequested;
            RemoveRequestedHandler y;
            do
            {
                y = x;
                RemoveRequestedHandler value2 = (RemoveRequestedHandler)Delegate.Remove(y, value);
                x = Interlocked.CompareExchange(ref removeRequested, value2, y);
            }
            while (x != y);
        }
    }

    /// <summary>
    /// The row passes itself as sender so the owner can find it and remove it.
    /// </summary>
    private void buttonRemove_Click(object sender, EventArgs e)
    {
        if (removeRequested != null)
        {
            removeRequested(this);
        }
    }

    /// <summary>
    /// Each assignment fires ValueChanged or CheckedChanged, which the flag turns into no-ops.
    /// Symmetry is capped at 1 because the control's Maximum is 1 and NumericUpDown rejects values
    /// above Maximum, so a stored 1.5 is shown as 1.
    /// </summary>
    internal void UpdateControls()
    {
        updatingControls = true;
        checkBoxEnabled.Checked = ComponentData.m_bEnabled;
        numericAmplitude.Value = (decimal)ComponentData.m_dAmplitude;
        numericOffset.Value = (decimal)ComponentData.m_dOffset;
        numericFrequency.Value = (decimal)ComponentData.m_dFrequency;
        numericDelay.Value = (decimal)ComponentData.m_dDelayMs;
        decimal symmetry = (decimal)ComponentData.m_dSymmetry;
        if (symmetry > decimal.One)
        {
            symmetry = decimal.One;
        }
        numericSymmetry.Value = symmetry;
        updatingControls = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each decimal array gives a value and a scale. The frequency minimum {1,0,0,196608} has scale
    /// 3, so it is 0.001, which matches its three decimal places. Symmetry steps by 0.05 from a
    /// default of 0.5.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(PropertyBoxSquareComponent));
        this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
        this.numericAmplitude = new System.Windows.Forms.NumericUpDown();
        this.numericOffset = new System.Windows.Forms.NumericUpDown();
        this.numericFrequency = new System.Windows.Forms.NumericUpDown();
        this.numericDelay = new System.Windows.Forms.NumericUpDown();
        this.buttonRemove = new System.Windows.Forms.Button();
        this.numericSymmetry = new System.Windows.Forms.NumericUpDown();
        ((System.ComponentModel.ISupportInitialize)(this.numericAmplitude)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericOffset)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericFrequency)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericDelay)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericSymmetry)).BeginInit();
        this.SuspendLayout();
        // 
        // checkBoxEnabled
        // 
        this.checkBoxEnabled.AutoSize = true;
        this.checkBoxEnabled.Checked = true;
        this.checkBoxEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
        this.checkBoxEnabled.Location = new System.Drawing.Point(23, 2);
        this.checkBoxEnabled.Name = "xpcgn";
        this.checkBoxEnabled.Size = new System.Drawing.Size(15, 14);
        this.checkBoxEnabled.TabIndex = 0;
        this.checkBoxEnabled.UseVisualStyleBackColor = true;
        this.checkBoxEnabled.CheckedChanged += new System.EventHandler(this.checkBoxEnabled_CheckedChanged);
        // 
        // numericAmplitude
        // 
        this.numericAmplitude.DecimalPlaces = 2;
        this.numericAmplitude.Location = new System.Drawing.Point(64, 0);
        this.numericAmplitude.Maximum = new decimal(new int[] {
        10000000,
        0,
        0,
        0});
        this.numericAmplitude.Name = "xpcgo";
        this.numericAmplitude.Size = new System.Drawing.Size(104, 20);
        this.numericAmplitude.TabIndex = 1;
        this.numericAmplitude.Value = new decimal(new int[] {
        10,
        0,
        0,
        0});
        this.numericAmplitude.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        // 
        // numericOffset
        // 
        this.numericOffset.DecimalPlaces = 2;
        this.numericOffset.Location = new System.Drawing.Point(174, 0);
        this.numericOffset.Maximum = new decimal(new int[] {
        10000000,
        0,
        0,
        0});
        this.numericOffset.Minimum = new decimal(new int[] {
        10000000,
        0,
        0,
        -2147483648});
        this.numericOffset.Name = "xpcgp";
        this.numericOffset.Size = new System.Drawing.Size(104, 20);
        this.numericOffset.TabIndex = 2;
        this.numericOffset.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        // 
        // numericFrequency
        // 
        this.numericFrequency.DecimalPlaces = 3;
        this.numericFrequency.Location = new System.Drawing.Point(284, 0);
        this.numericFrequency.Maximum = new decimal(new int[] {
        10000000,
        0,
        0,
        0});
        this.numericFrequency.Minimum = new decimal(new int[] {
        1,
        0,
        0,
        196608});
        this.numericFrequency.Name = "xpcgq";
        this.numericFrequency.Size = new System.Drawing.Size(104, 20);
        this.numericFrequency.TabIndex = 3;
        this.numericFrequency.Value = new decimal(new int[] {
        100,
        0,
        0,
        0});
        this.numericFrequency.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        // 
        // numericDelay
        // 
        this.numericDelay.DecimalPlaces = 2;
        this.numericDelay.Location = new System.Drawing.Point(394, 0);
        this.numericDelay.Maximum = new decimal(new int[] {
        10000000,
        0,
        0,
        0});
        this.numericDelay.Minimum = new decimal(new int[] {
        10000000,
        0,
        0,
        -2147483648});
        this.numericDelay.Name = "xpcgr";
        this.numericDelay.Size = new System.Drawing.Size(104, 20);
        this.numericDelay.TabIndex = 4;
        this.numericDelay.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        // 
        // buttonRemove
        // 
        this.buttonRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.buttonRemove.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("xpcgs.Image")));
        this.buttonRemove.Location = new System.Drawing.Point(614, 0);
        this.buttonRemove.Name = "xpcgs";
        this.buttonRemove.Size = new System.Drawing.Size(37, 20);
        this.buttonRemove.TabIndex = 5;
        this.buttonRemove.UseVisualStyleBackColor = true;
        this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
        // 
        // numericSymmetry
        // 
        this.numericSymmetry.DecimalPlaces = 2;
        this.numericSymmetry.Increment = new decimal(new int[] {
        5,
        0,
        0,
        131072});
        this.numericSymmetry.Location = new System.Drawing.Point(504, 0);
        this.numericSymmetry.Maximum = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.numericSymmetry.Name = "xpcgt";
        this.numericSymmetry.Size = new System.Drawing.Size(104, 20);
        this.numericSymmetry.TabIndex = 6;
        this.numericSymmetry.Value = new decimal(new int[] {
        5,
        0,
        0,
        65536});
        this.numericSymmetry.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        // 
        // PropertyBoxSquareComponent
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.numericSymmetry);
        this.Controls.Add(this.buttonRemove);
        this.Controls.Add(this.numericDelay);
        this.Controls.Add(this.numericFrequency);
        this.Controls.Add(this.numericOffset);
        this.Controls.Add(this.numericAmplitude);
        this.Controls.Add(this.checkBoxEnabled);
        this.Margin = new System.Windows.Forms.Padding(0);
        this.Name = "PropertyBoxSquareComponent";
        this.Size = new System.Drawing.Size(660, 20);
        ((System.ComponentModel.ISupportInitialize)(this.numericAmplitude)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericOffset)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericFrequency)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericDelay)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericSymmetry)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
#pragma warning restore CS1591, CS1572, CS1573
