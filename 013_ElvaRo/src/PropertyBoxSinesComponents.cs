/*
 * Edits a list of SineComponent entries as a stack of row controls below a title bar and column
 * captions. The add button and each row's delete and change events update the list, then raise
 * SineComponentsChanged with the whole list. SetComponents rebuilds all rows from a given list
 * without raising it. Rows are positioned by ArrangeRows, which must run after any row is added or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;
using SignalToolsExamples.DigitalFilterDesigned;

/// <summary>
/// Editor for a list of sine wave rows. The list and the rows stay in step: every row's
/// Component is the same object held in sineComponents, so an edit made in a row changes the
/// list in place.
/// </summary>
[ToolboxItem(false)]
internal class wavetable : System.Windows.Forms.UserControl
{
    private const int RowHeight = 18;

    /// <summary>
    /// Handlers receive the live list itself, not just the entry that was edited.
    /// </summary>
    public delegate void SineComponentsChangedHandler(wavetable sender, List<SineComponent> components);

    private SineComponentsChangedHandler sineComponentsChanged;

    private IContainer components;

    private Panel panelHeader;

    private Button buttonAdd;

    private Label labelTitle;

    private Panel panelContent;

    private Label labelColumn5;

    private Label labelColumn4;

    private Label labelColumn3;

    private Label labelColumn2;

    private Label labelColumn1;

    private Panel panelRows;

    private Panel panelColumnHeaders;
    
    private List<SineComponent> sineComponents = new List<SineComponent>();

    public wavetable()
    {
        InitializeComponent();
    }

    public List<SineComponent> SineComponents => sineComponents;

    /// <summary>
    /// The subscription uses a compare-and-swap loop. The combined delegate is stored only if the
    /// field still holds what was read; otherwise the loop retries, so concurrent add or remove
    /// calls are not lost.
    /// </summary>
    public event SineComponentsChangedHandler SineComponentsChanged
    {
        add
        {
            SineComponentsChangedHandler x = sineComponentsChanged;
            SineComponentsChangedHandler y;
            do
            {
                y = x;
                SineComponentsChangedHandler value2 = (SineComponentsChangedHandler)Delegate.Combine(y, value);
                x = Interlocked.CompareExchange(ref sineComponentsChanged, value2, y);
            }
            while (x != y);
        }
        remove
        {
            SineComponentsChangedHandler x = sineComponentsChanged;
            SineComponentsChangedHandler y;
            do
            {
                y = x;
                SineComponentsChangedHandler value2 = (SineComponentsChangedHandler)Delegate.Remove(y, value);
                x = Interlocked.CompareExchange(ref sineComponentsChanged, value2, y);
            }
            while (x != y);
        }
    }

    /// <summary>
    /// The row's Component is appended before notification, so listeners already see the new entry
    /// last in the list.
    /// </summary>
    private void buttonAdd_Click(object sender, EventArgs e)
    {
        SineComponentControl row = new SineComponentControl();
        row.Parent = panelRows;
        panelRows.Controls.Add(row);
        row.ComponentChanged += Row_ComponentChanged;
        row.DeleteClicked += Row_RemoveRequested;
        sineComponents.Add(row.Component);
        ArrangeRows();
        if (sineComponentsChanged != null)
        {
            sineComponentsChanged(this, sineComponents);
        }
    }

    /// <summary>
    /// The list entry is matched by the row's Component reference, and the remaining rows are then
    /// restacked so no gap is left.
    /// </summary>
    private void Row_RemoveRequested(object sender)
    {
        panelRows.Controls.Remove((Control)sender);
        sineComponents.Remove(((SineComponentControl)sender).Component);
        ArrangeRows();
        if (sineComponentsChanged != null)
        {
            sineComponentsChanged(this, sineComponents);
        }
    }

    /// <summary>
    /// The component argument is ignored, because the list already holds the edit and listeners get
    /// the whole list.
    /// </summary>
    private void Row_ComponentChanged(object sender, SineComponent component)
    {
        if (sineComponentsChanged != null)
        {
            sineComponentsChanged(this, sineComponents);
        }
    }

    /// <summary>
    /// Rows are stacked in control order by summing their heights, so three rows 20 px high land at
    /// 0, 20 and 40.
    /// </summary>
    private void ArrangeRows()
    {
        int rowTop = 0;
        foreach (SineComponentControl item in panelRows.Controls)
        {
            item.Location = new Point(0, rowTop);
            rowTop += item.Height;
        }
    }

    /// <summary>
    /// Each source yields a new SineComponent that is shared by its row and the list.
    /// UpdateControls runs before the handlers are attached, and no change event is raised here.
    /// </summary>
    public void SetComponents(List<SineComponent> components)
    {
        sineComponents.Clear();
        panelRows.Controls.Clear();
        foreach (SineComponent source in components)
        {
            SineComponentControl row = new SineComponentControl();
            row.Parent = panelRows;
            panelRows.Controls.Add(row);
            SineComponent copy = new SineComponent(source);
            row.Component = copy;
            row.UpdateControls();
            row.ComponentChanged += Row_ComponentChanged;
            row.DeleteClicked += Row_RemoveRequested;
            sineComponents.Add(copy);
        }
        ArrangeRows();
    }

    /// <summary>
    /// The container is disposed only on an explicit Dispose, not from a finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The title bar docks at the top and the content panel fills the rest. Inside it, the column
    /// captions dock at the top and the scrolling rows panel fills the space below them.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(wavetable));
        this.panelHeader = new System.Windows.Forms.Panel();
        this.buttonAdd = new System.Windows.Forms.Button();
        this.labelTitle = new System.Windows.Forms.Label();
        this.panelContent = new System.Windows.Forms.Panel();
        this.panelRows = new System.Windows.Forms.Panel();
        this.panelColumnHeaders = new System.Windows.Forms.Panel();
        this.labelColumn1 = new System.Windows.Forms.Label();
        this.labelColumn5 = new System.Windows.Forms.Label();
        this.labelColumn2 = new System.Windows.Forms.Label();
        this.labelColumn4 = new System.Windows.Forms.Label();
        this.labelColumn3 = new System.Windows.Forms.Label();
        this.panelHeader.SuspendLayout();
        this.panelContent.SuspendLayout();
        this.panelColumnHeaders.SuspendLayout();
        this.SuspendLayout();
        // 
        // panelHeader
        // 
        this.panelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panelHeader.Controls.Add(this.buttonAdd);
        this.panelHeader.Controls.Add(this.labelTitle);
        this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelHeader.Location = new System.Drawing.Point(0, 0);
        this.panelHeader.Name = "pxsmv";
        this.panelHeader.Size = new System.Drawing.Size(652, 23);
        this.panelHeader.TabIndex = 2;
        // 
        // buttonAdd
        // 
        this.buttonAdd.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("pxsmw.Image")));
        this.buttonAdd.Location = new System.Drawing.Point(153, 0);
        this.buttonAdd.Name = "pxsmw";
        this.buttonAdd.Size = new System.Drawing.Size(35, 20);
        this.buttonAdd.TabIndex = 2;
        this.buttonAdd.UseVisualStyleBackColor = true;
        this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
        // 
        // labelTitle
        // 
        this.labelTitle.AutoSize = true;
        this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelTitle.Location = new System.Drawing.Point(3, 5);
        this.labelTitle.Name = "pxsmx";
        this.labelTitle.Size = new System.Drawing.Size(104, 13);
        this.labelTitle.TabIndex = 1;
        this.labelTitle.Text = "Sine wave times";
        // 
        // panelContent
        // 
        this.panelContent.AutoScroll = true;
        this.panelContent.Controls.Add(this.panelRows);
        this.panelContent.Controls.Add(this.panelColumnHeaders);
        this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelContent.Location = new System.Drawing.Point(0, 23);
        this.panelContent.Name = "pxsmy";
        this.panelContent.Size = new System.Drawing.Size(652, 80);
        this.panelContent.TabIndex = 3;
        // 
        // panelRows
        // 
        this.panelRows.AutoScroll = true;
        this.panelRows.AutoSize = true;
        this.panelRows.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelRows.Location = new System.Drawing.Point(0, 21);
        this.panelRows.Name = "pxsne";
        this.panelRows.Size = new System.Drawing.Size(652, 59);
        this.panelRows.TabIndex = 7;
        // 
        // panelColumnHeaders
        // 
        this.panelColumnHeaders.Controls.Add(this.labelColumn1);
        this.panelColumnHeaders.Controls.Add(this.labelColumn5);
        this.panelColumnHeaders.Controls.Add(this.labelColumn2);
        this.panelColumnHeaders.Controls.Add(this.labelColumn4);
        this.panelColumnHeaders.Controls.Add(this.labelColumn3);
        this.panelColumnHeaders.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelColumnHeaders.Location = new System.Drawing.Point(0, 0);
        this.panelColumnHeaders.Name = "pxsnf";
        this.panelColumnHeaders.Size = new System.Drawing.Size(652, 21);
        this.panelColumnHeaders.TabIndex = 6;
        // 
        // labelColumn1
        // 
        this.labelColumn1.AutoSize = true;
        this.labelColumn1.Location = new System.Drawing.Point(3, 3);
        this.labelColumn1.Name = "pxsnd";
        this.labelColumn1.Size = new System.Drawing.Size(46, 13);
        this.labelColumn1.TabIndex = 1;
        this.labelColumn1.Text = "Enabled";
        // 
        // labelColumn5
        // 
        this.labelColumn5.AutoSize = true;
        this.labelColumn5.Location = new System.Drawing.Point(393, 3);
        this.labelColumn5.Name = "pxsmz";
        this.labelColumn5.Size = new System.Drawing.Size(56, 13);
        this.labelColumn5.TabIndex = 5;
        this.labelColumn5.Text = "Symmetry";
        // 
        // labelColumn2
        // 
        this.labelColumn2.AutoSize = true;
        this.labelColumn2.Location = new System.Drawing.Point(61, 3);
        this.labelColumn2.Name = "pxsnc";
        this.labelColumn2.Size = new System.Drawing.Size(69, 13);
        this.labelColumn2.TabIndex = 2;
        this.labelColumn2.Text = "Amplitude (V)";
        // 
        // labelColumn4
        // 
        this.labelColumn4.AutoSize = true;
        this.labelColumn4.Location = new System.Drawing.Point(282, 3);
        this.labelColumn4.Name = "pxsna";
        this.labelColumn4.Size = new System.Drawing.Size(79, 13);
        this.labelColumn4.TabIndex = 4;
        this.labelColumn4.Text = "Phase (degree)";
        // 
        // labelColumn3
        // 
        this.labelColumn3.AutoSize = true;
        this.labelColumn3.Location = new System.Drawing.Point(174, 3);
        this.labelColumn3.Name = "pxsnb";
        this.labelColumn3.Size = new System.Drawing.Size(51, 13);
        this.labelColumn3.TabIndex = 3;
        this.labelColumn3.Text = "Offset (V)";
        // 
        // PropertyBoxSinesComponents
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.Controls.Add(this.panelContent);
        this.Controls.Add(this.panelHeader);
        this.Margin = new System.Windows.Forms.Padding(0);
        this.Name = "PropertyBoxSinesComponents";
        this.Size = new System.Drawing.Size(652, 103);
        this.panelHeader.ResumeLayout(false);
        this.panelHeader.PerformLayout();
        this.panelContent.ResumeLayout(false);
        this.panelContent.PerformLayout();
        this.panelColumnHeaders.ResumeLayout(false);
        this.panelColumnHeaders.PerformLayout();
        this.ResumeLayout(false);

    }
}
