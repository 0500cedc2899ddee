/*
 * Keeps an editable list of triangle components in step with a stack of
 * PropertyBoxTriangleComponent rows in panel3. Each syncGui click adds a row and its data, and
 * each row's change or remove event updates the list and layout. Add, remove and change all raise
 * TriangleComponentsChanged with the live list. SetTriangleComponents rebuilds every row without
 * raising it. UserControlLabel wraps a label, sizing its width to the text and centering it
 * vertically.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;
using WelveLioTestAPI;
[ToolboxItem(false)]
internal class triangle : UserControl
{
	private const int RowHeight = 18;
	private IContainer components;
	private Panel panel1;
	private Button syncGui;
	private Label label10;
	private Panel panel2;
	private Label label5;
	private Label label4;
	private Label label3;
	private Label label2;
	private Label label1;
	private Panel panel3;
	private Panel panel4;
	private Label label6;
	/// <summary>
	/// Order follows row creation. Handlers receive this same list object, so they see any later
	/// edits.
	/// </summary>
	private List<TriangleComponent> triangleComponents = new List<TriangleComponent>();
	public triangle()
	{
		InitializeComponent();
	}
	public List<TriangleComponent> TriangleComponents => triangleComponents;
	public event TriangleComponentsChangedHandler TriangleComponentsChanged;
	private void syncGui_Click(object sender, EventArgs e)
	{
		PropertyBoxTriangleComponent obj = new PropertyBoxTriangleComponent();
		obj.Parent = panel3;
		panel3.Controls.Add(obj);
		obj.ComponentChanged += Item_Changed;
		obj.RemoveRequested += Item_Removed;
		triangleComponents.Add(obj.ComponentData);
		ArrangeItems();
		if (this.TriangleComponentsChanged != null)
		{
			this.TriangleComponentsChanged(this, triangleComponents);
		}
	}
	private void Item_Removed(object sender)
	{
		panel3.Controls.Remove((Control)sender);
		// List.Remove matches by Equals, so ComponentData must still equal the object added with
		// this row, or nothing is removed.
		triangleComponents.Remove(((PropertyBoxTriangleComponent)sender).ComponentData);
		ArrangeItems();
		if (this.TriangleComponentsChanged != null)
		{
			this.TriangleComponentsChanged(this, triangleComponents);
		}
	}
	private void Item_Changed(object sender, TriangleComponent component)
	{
		if (this.TriangleComponentsChanged != null)
		{
			this.TriangleComponentsChanged(this, triangleComponents);
		}
	}
	private void ArrangeItems()
	{
		int rowTop = 0;
		// Every control in panel3 is cast to PropertyBoxTriangleComponent. Rows stack in Controls
		// order: three rows of height 18 land at 0, 18 and 36.
		foreach (PropertyBoxTriangleComponent control in panel3.Controls)
		{
			control.Location = new System.Drawing.Point(0, rowTop);
			rowTop += control.Height;
		}
	}
	public void SetTriangleComponents(List<TriangleComponent> components)
	{
		triangleComponents.Clear();
		panel3.Controls.Clear();
		foreach (TriangleComponent item in components)
		{
			PropertyBoxTriangleComponent obj = new PropertyBoxTriangleComponent();
			obj.Parent = panel3;
			panel3.Controls.Add(obj);
			// The row is given a new TriangleComponent built from the item, and the list stores
			// that object, not the caller's.
			TriangleComponent triangleComponent = new TriangleComponent(item);
			obj.ComponentData = triangleComponent;
			obj.UpdateControls();
			// Handlers are attached after UpdateControls, so any change it raises does not reach
			// Item_Changed.
			obj.ComponentChanged += Item_Changed;
			obj.RemoveRequested += Item_Removed;
			triangleComponents.Add(triangleComponent);
		}
		// Unlike add and remove, a bulk load raises no TriangleComponentsChanged.
		ArrangeItems();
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
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(triangle));
		panel1 = new Panel();
		syncGui = new Button();
		label10 = new Label();
		panel2 = new Panel();
		panel3 = new Panel();
		panel4 = new Panel();
		label1 = new Label();
		label5 = new Label();
		label2 = new Label();
		label4 = new Label();
		label3 = new Label();
		label6 = new Label();
		panel1.SuspendLayout();
		panel2.SuspendLayout();
		panel4.SuspendLayout();
		SuspendLayout();
		panel1.BorderStyle = BorderStyle.FixedSingle;
		panel1.Controls.Add(syncGui);
		panel1.Controls.Add(label10);
		panel1.Dock = DockStyle.Top;
		panel1.Location = new System.Drawing.Point(0, 0);
		panel1.Name = "panel1";
		panel1.Size = new System.Drawing.Size(652, 23);
		panel1.TabIndex = 2;
		syncGui.Image = (System.Drawing.Image)componentResourceManager.GetObject("syncGui.Image");
		syncGui.Location = new System.Drawing.Point(153, 0);
		syncGui.Name = "syncGui";
		syncGui.Size = new System.Drawing.Size(35, 20);
		syncGui.TabIndex = 2;
		syncGui.UseVisualStyleBackColor = true;
		syncGui.Click += syncGui_Click;
		label10.AutoSize = true;
		label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
		label10.Location = new System.Drawing.Point(3, 5);
		label10.Name = "label10";
		label10.Size = new System.Drawing.Size(125, 13);
		label10.TabIndex = 1;
		label10.Text = "Signal Generator Config";
		panel2.AutoScroll = true;
		panel2.Controls.Add(panel3);
		panel2.Controls.Add(panel4);
		panel2.Dock = DockStyle.Fill;
		panel2.Location = new System.Drawing.Point(0, 23);
		panel2.Name = "panel2";
		panel2.Size = new System.Drawing.Size(652, 204);
		panel2.TabIndex = 3;
		panel3.AutoScroll = true;
		panel3.AutoSize = true;
		panel3.Dock = DockStyle.Fill;
		panel3.Location = new System.Drawing.Point(0, 21);
		panel3.Name = "panel3";
		panel3.Size = new System.Drawing.Size(652, 183);
		panel3.TabIndex = 7;
		panel4.Controls.Add(label6);
		panel4.Controls.Add(label1);
		panel4.Controls.Add(label5);
		panel4.Controls.Add(label2);
		panel4.Controls.Add(label4);
		panel4.Controls.Add(label3);
		panel4.Dock = DockStyle.Top;
		panel4.Location = new System.Drawing.Point(0, 0);
		panel4.Name = "panel4";
		panel4.Size = new System.Drawing.Size(652, 21);
		panel4.TabIndex = 6;
		label1.AutoSize = true;
		label1.Location = new System.Drawing.Point(3, 3);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(46, 13);
		label1.TabIndex = 1;
		label1.Text = "Enabled";
		label5.AutoSize = true;
		label5.Location = new System.Drawing.Point(393, 3);
		label5.Name = "label5";
		label5.Size = new System.Drawing.Size(56, 13);
		label5.TabIndex = 5;
		label5.Text = "Amplitude";
		label2.AutoSize = true;
		label2.Location = new System.Drawing.Point(61, 3);
		label2.Name = "label2";
		label2.Size = new System.Drawing.Size(69, 13);
		label2.TabIndex = 2;
		label2.Text = "Triangle name";
		label4.AutoSize = true;
		label4.Location = new System.Drawing.Point(282, 3);
		label4.Name = "label4";
		label4.Size = new System.Drawing.Size(79, 13);
		label4.TabIndex = 4;
		label4.Text = "Triangle period";
		label3.AutoSize = true;
		label3.Location = new System.Drawing.Point(174, 3);
		label3.Name = "label3";
		label3.Size = new System.Drawing.Size(51, 13);
		label3.TabIndex = 3;
		label3.Text = "Source to";
		label6.AutoSize = true;
		label6.Location = new System.Drawing.Point(504, 3);
		label6.Name = "label6";
		label6.Size = new System.Drawing.Size(52, 13);
		label6.TabIndex = 6;
		label6.Text = "Time zone";
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		BorderStyle = BorderStyle.FixedSingle;
		Controls.Add(panel2);
		Controls.Add(panel1);
		Margin = new System.Windows.Forms.Padding(0);
		Name = "SignalGenSetup";
		Size = new System.Drawing.Size(652, 227);
		panel1.ResumeLayout(false);
		panel1.PerformLayout();
		panel2.ResumeLayout(false);
		panel2.PerformLayout();
		panel4.ResumeLayout(false);
		panel4.PerformLayout();
		ResumeLayout(false);
	}
	public delegate void TriangleComponentsChangedHandler(triangle sender, List<TriangleComponent> components);
}
namespace ElvaRo.WinForms.SignalProcessing
{
	[Serializable]
	[ToolboxItem(false)]
	internal sealed class UserControlLabel : UserControl
	{
		private IContainer components;
		private Label label1;
		[Browsable(true)]
		public string Txt
		{
			get
			{
				return label1.Text;
			}
			set
			{
				label1.Text = value;
				// Called directly to recenter and refit after the text changes, since a new text
				// need not trigger Resize.
				UserControlLabel_Resize(null, null);
			}
		}
		public Label Label => label1;
		public UserControlLabel()
		{
			InitializeComponent();
		}
		private void UserControlLabel_Resize(object sender, EventArgs e)
		{
			// Centers vertically: height 20 with label height 13 gives (10 - 6.5) truncated to 3.
			label1.Top = (int)(Height / 2.0 - label1.Height / 2.0);
			// Detached while Width is set so the resulting Resize does not re-enter this method.
			Resize -= UserControlLabel_Resize;
			Width = label1.Width;
			Resize += UserControlLabel_Resize;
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
			label1 = new Label();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(0, 0);
			label1.Margin = new System.Windows.Forms.Padding(0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(0, 13);
			label1.TabIndex = 0;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(label1);
			Name = "UserControlLabel";
			Size = new System.Drawing.Size(0, 13);
			Resize += UserControlLabel_Resize;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
