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
	private List<TriangleComponent> triangleComponents = new List<TriangleComponent>();
	public triangle()
	{
		InitializeComponent();
	}
	public List<TriangleComponent> TriangleComponents => triangleComponents;
	/// <summary>
	/// Handlers receive the same list instance that TriangleComponents returns, not a snapshot.
	/// </summary>
	public event TriangleComponentsChangedHandler TriangleComponentsChanged;
	private void syncGui_Click(object sender, EventArgs e)
	{
		stkia obj = new stkia();
		((Control)obj).Parent = (Control)(object)panel3;
		((Control)panel3).Controls.Add((Control)(object)obj);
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
		((Control)panel3).Controls.Remove((Control)sender);
		triangleComponents.Remove(((stkia)sender).ComponentData);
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
	/// <summary>
	/// Stacks rows top to bottom in Controls order, each row starting where the previous one ends,
	/// so removing a row closes the gap.
	/// </summary>
	private void ArrangeItems()
	{
		int num = 0;
		foreach (stkia control in ((Control)panel3).Controls)
		{
			((Control)control).Location = new System.Drawing.Point(0, num);
			num += ((Control)control).Height;
		}
	}
	/// <summary>
	/// Replaces every row. Each item gets a new TriangleComponent built from it, so the list held
	/// here is not the caller's list. No change event is raised.
	/// </summary>
	public void SetTriangleComponents(List<TriangleComponent> components)
	{
		triangleComponents.Clear();
		((Control)panel3).Controls.Clear();
		foreach (TriangleComponent item in components)
		{
			stkia obj = new stkia();
			((Control)obj).Parent = (Control)(object)panel3;
			((Control)panel3).Controls.Add((Control)(object)obj);
			TriangleComponent triangleComponent = new TriangleComponent(item);
			obj.ComponentData = triangleComponent;
			obj.UpdateControls();
			obj.ComponentChanged += Item_Changed;
			obj.RemoveRequested += Item_Removed;
			triangleComponents.Add(triangleComponent);
		}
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
		((Control)panel1).SuspendLayout();
		((Control)panel2).SuspendLayout();
		((Control)panel4).SuspendLayout();
		((Control)this).SuspendLayout();
		panel1.BorderStyle = BorderStyle.FixedSingle;
		((Control)panel1).Controls.Add((Control)(object)syncGui);
		((Control)panel1).Controls.Add((Control)(object)label10);
		((Control)panel1).Dock = DockStyle.Top;
		((Control)panel1).Location = new System.Drawing.Point(0, 0);
		((Control)panel1).Name = "panel1";
		((Control)panel1).Size = new System.Drawing.Size(652, 23);
		((Control)panel1).TabIndex = 2;
		((ButtonBase)syncGui).Image = (System.Drawing.Image)componentResourceManager.GetObject("syncGui.Image");
		((Control)syncGui).Location = new System.Drawing.Point(153, 0);
		((Control)syncGui).Name = "syncGui";
		((Control)syncGui).Size = new System.Drawing.Size(35, 20);
		((Control)syncGui).TabIndex = 2;
		((ButtonBase)syncGui).UseVisualStyleBackColor = true;
		((Control)syncGui).Click += syncGui_Click;
		((Control)label10).AutoSize = true;
		((Control)label10).Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
		((Control)label10).Location = new System.Drawing.Point(3, 5);
		((Control)label10).Name = "label10";
		((Control)label10).Size = new System.Drawing.Size(125, 13);
		((Control)label10).TabIndex = 1;
		((Control)label10).Text = "Signal Generator Config";
		((ScrollableControl)panel2).AutoScroll = true;
		((Control)panel2).Controls.Add((Control)(object)panel3);
		((Control)panel2).Controls.Add((Control)(object)panel4);
		((Control)panel2).Dock = DockStyle.Fill;
		((Control)panel2).Location = new System.Drawing.Point(0, 23);
		((Control)panel2).Name = "panel2";
		((Control)panel2).Size = new System.Drawing.Size(652, 204);
		((Control)panel2).TabIndex = 3;
		((ScrollableControl)panel3).AutoScroll = true;
		((Control)panel3).AutoSize = true;
		((Control)panel3).Dock = DockStyle.Fill;
		((Control)panel3).Location = new System.Drawing.Point(0, 21);
		((Control)panel3).Name = "panel3";
		((Control)panel3).Size = new System.Drawing.Size(652, 183);
		((Control)panel3).TabIndex = 7;
		((Control)panel4).Controls.Add((Control)(object)label6);
		((Control)panel4).Controls.Add((Control)(object)label1);
		((Control)panel4).Controls.Add((Control)(object)label5);
		((Control)panel4).Controls.Add((Control)(object)label2);
		((Control)panel4).Controls.Add((Control)(object)label4);
		((Control)panel4).Controls.Add((Control)(object)label3);
		((Control)panel4).Dock = DockStyle.Top;
		((Control)panel4).Location = new System.Drawing.Point(0, 0);
		((Control)panel4).Name = "panel4";
		((Control)panel4).Size = new System.Drawing.Size(652, 21);
		((Control)panel4).TabIndex = 6;
		((Control)label1).AutoSize = true;
		((Control)label1).Location = new System.Drawing.Point(3, 3);
		((Control)label1).Name = "label1";
		((Control)label1).Size = new System.Drawing.Size(46, 13);
		((Control)label1).TabIndex = 1;
		((Control)label1).Text = "Enabled";
		((Control)label5).AutoSize = true;
		((Control)label5).Location = new System.Drawing.Point(393, 3);
		((Control)label5).Name = "label5";
		((Control)label5).Size = new System.Drawing.Size(56, 13);
		((Control)label5).TabIndex = 5;
		((Control)label5).Text = "Amplitude";
		((Control)label2).AutoSize = true;
		((Control)label2).Location = new System.Drawing.Point(61, 3);
		((Control)label2).Name = "label2";
		((Control)label2).Size = new System.Drawing.Size(69, 13);
		((Control)label2).TabIndex = 2;
		((Control)label2).Text = "Triangle name";
		((Control)label4).AutoSize = true;
		((Control)label4).Location = new System.Drawing.Point(282, 3);
		((Control)label4).Name = "label4";
		((Control)label4).Size = new System.Drawing.Size(79, 13);
		((Control)label4).TabIndex = 4;
		((Control)label4).Text = "Triangle period";
		((Control)label3).AutoSize = true;
		((Control)label3).Location = new System.Drawing.Point(174, 3);
		((Control)label3).Name = "label3";
		((Control)label3).Size = new System.Drawing.Size(51, 13);
		((Control)label3).TabIndex = 3;
		((Control)label3).Text = "Source to";
		((Control)label6).AutoSize = true;
		((Control)label6).Location = new System.Drawing.Point(504, 3);
		((Control)label6).Name = "label6";
		((Control)label6).Size = new System.Drawing.Size(52, 13);
		((Control)label6).TabIndex = 6;
		((Control)label6).Text = "Time zone";
		((ContainerControl)this).AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		((ContainerControl)this).AutoScaleMode = AutoScaleMode.Font;
		((UserControl)this).BorderStyle = BorderStyle.FixedSingle;
		((Control)this).Controls.Add((Control)(object)panel2);
		((Control)this).Controls.Add((Control)(object)panel1);
		((Control)this).Margin = new System.Windows.Forms.Padding(0);
		((Control)this).Name = "SignalGenSetup";
		((Control)this).Size = new System.Drawing.Size(652, 227);
		((Control)panel1).ResumeLayout(false);
		((Control)panel1).PerformLayout();
		((Control)panel2).ResumeLayout(false);
		((Control)panel2).PerformLayout();
		((Control)panel4).ResumeLayout(false);
		((Control)panel4).PerformLayout();
		((Control)this).ResumeLayout(false);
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
				return ((Control)label1).Text;
			}
			set
			{
				((Control)label1).Text = value;
				// Called directly so a text change re-centres and re-sizes at once, rather than
				// waiting for the next resize.
				UserControlLabel_Resize(null, null);
			}
		}
		public Label Label => label1;
		public UserControlLabel()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Centres the label vertically, then matches this control's width to the label's. Resize
		/// is unhooked around the width change so that setting Width does not re-enter this
		/// handler.
		/// </summary>
		private void UserControlLabel_Resize(object sender, EventArgs e)
		{
			((Control)label1).Top = (int)((double)((Control)this).Height / 2.0 - (double)((Control)label1).Height / 2.0);
			((Control)this).Resize -= UserControlLabel_Resize;
			((Control)this).Width = ((Control)label1).Width;
			((Control)this).Resize += UserControlLabel_Resize;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				((IDisposable)components).Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			label1 = new Label();
			((Control)this).SuspendLayout();
			((Control)label1).AutoSize = true;
			((Control)label1).Location = new System.Drawing.Point(0, 0);
			((Control)label1).Margin = new System.Windows.Forms.Padding(0);
			((Control)label1).Name = "label1";
			((Control)label1).Size = new System.Drawing.Size(0, 13);
			((Control)label1).TabIndex = 0;
			((ContainerControl)this).AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Font;
			((Control)this).Controls.Add((Control)(object)label1);
			((Control)this).Name = "UserControlLabel";
			((Control)this).Size = new System.Drawing.Size(0, 13);
			((Control)this).Resize += UserControlLabel_Resize;
			((Control)this).ResumeLayout(false);
			((Control)this).PerformLayout();
		}
	}
}
