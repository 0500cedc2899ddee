namespace Maps_WPF_2D_CS
{
    internal partial class layerform
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            this.labelfieldname = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.comboAreaType = new System.Windows.Forms.ComboBox();
            this.checkedlistboxAreas = new System.Windows.Forms.CheckedListBox();
            this.buttonall = new System.Windows.Forms.Button();
            this.checklistboxitems = new System.Windows.Forms.CheckedListBox();
            this.labelwidthfield = new System.Windows.Forms.Label();
            this.combowidthfield = new System.Windows.Forms.ComboBox();
            this.comboareacolor = new System.Windows.Forms.ComboBox();
            this.labelcolorfield = new System.Windows.Forms.Label();
            this.groupBoxAreas = new System.Windows.Forms.GroupBox();
            this.invertmatch = new System.Windows.Forms.CheckBox();
            this.buttonselectdescription = new System.Windows.Forms.Button();
            this.listboxcolordescritions = new System.Windows.Forms.ListBox();
            this.labeldescriptions = new System.Windows.Forms.Label();
            this.groupBoxItems = new System.Windows.Forms.GroupBox();
            this.textBoxhint = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cdColorDialog = new System.Windows.Forms.ColorDialog();
            this.labelareatypetitle = new System.Windows.Forms.Label();
            this.labelareatype = new System.Windows.Forms.TextBox();
            this.labelareatitle = new System.Windows.Forms.Label();
            this.labelarea = new System.Windows.Forms.TextBox();
            this.labellinecolor = new System.Windows.Forms.Label();
            this.buttonChangeLineColor = new System.Windows.Forms.Button();
            this.buttonChangeFillColor = new System.Windows.Forms.Button();
            this.labelnullareacolor = new System.Windows.Forms.Label();
            this.buttonNullAreaColor = new System.Windows.Forms.Button();
            this.labelareaitem = new System.Windows.Forms.Label();
            this.comboareaitem = new System.Windows.Forms.ComboBox();
            this.groupBoxAreas.SuspendLayout();
            this.groupBoxItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelfieldname
            // 
            this.labelfieldname.AutoSize = true;
            this.labelfieldname.Location = new System.Drawing.Point(8, 37);
            this.labelfieldname.Name = "labelfieldname";
            this.labelfieldname.Size = new System.Drawing.Size(57, 13);
            this.labelfieldname.TabIndex = 0;
            this.labelfieldname.Text = "Name field:";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(575, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // comboAreaType
            // 
            this.comboAreaType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAreaType.FormattingEnabled = true;
            this.comboAreaType.Location = new System.Drawing.Point(11, 54);
            this.comboAreaType.Name = "comboAreaType";
            this.comboAreaType.Size = new System.Drawing.Size(142, 21);
            this.comboAreaType.TabIndex = 1;
            this.comboAreaType.SelectedIndexChanged += new System.EventHandler(this.comboAreaType_SelectedIndexChanged);
            // 
            // checkedlistboxAreas
            // 
            this.checkedlistboxAreas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.checkedlistboxAreas.CheckOnClick = true;
            this.checkedlistboxAreas.FormattingEnabled = true;
            this.checkedlistboxAreas.Location = new System.Drawing.Point(9, 48);
            this.checkedlistboxAreas.Name = "checkedlistboxAreas";
            this.checkedlistboxAreas.Size = new System.Drawing.Size(159, 229);
            this.checkedlistboxAreas.TabIndex = 6;
            // 
            // buttonall
            // 
            this.buttonall.Location = new System.Drawing.Point(9, 19);
            this.buttonall.Name = "buttonall";
            this.buttonall.Size = new System.Drawing.Size(75, 23);
            this.buttonall.TabIndex = 5;
            this.buttonall.Text = "All";
            this.buttonall.UseVisualStyleBackColor = true;
            this.buttonall.Click += new System.EventHandler(this.buttonall_Click);
            // 
            // checklistboxitems
            // 
            this.checklistboxitems.CheckOnClick = true;
            this.checklistboxitems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checklistboxitems.FormattingEnabled = true;
            this.checklistboxitems.Location = new System.Drawing.Point(3, 16);
            this.checklistboxitems.Name = "checklistboxitems";
            this.checklistboxitems.Size = new System.Drawing.Size(199, 259);
            this.checklistboxitems.TabIndex = 8;
            // 
            // labelwidthfield
            // 
            this.labelwidthfield.AutoSize = true;
            this.labelwidthfield.Location = new System.Drawing.Point(8, 78);
            this.labelwidthfield.Name = "labelwidthfield";
            this.labelwidthfield.Size = new System.Drawing.Size(79, 13);
            this.labelwidthfield.TabIndex = 2;
            this.labelwidthfield.Text = "Width field:";
            // 
            // combowidthfield
            // 
            this.combowidthfield.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combowidthfield.FormattingEnabled = true;
            this.combowidthfield.Location = new System.Drawing.Point(11, 95);
            this.combowidthfield.Name = "combowidthfield";
            this.combowidthfield.Size = new System.Drawing.Size(139, 21);
            this.combowidthfield.TabIndex = 3;
            // 
            // comboareacolor
            // 
            this.comboareacolor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboareacolor.FormattingEnabled = true;
            this.comboareacolor.Location = new System.Drawing.Point(184, 95);
            this.comboareacolor.Name = "comboareacolor";
            this.comboareacolor.Size = new System.Drawing.Size(121, 21);
            this.comboareacolor.TabIndex = 10;
            // 
            // labelcolorfield
            // 
            this.labelcolorfield.AutoSize = true;
            this.labelcolorfield.Location = new System.Drawing.Point(181, 79);
            this.labelcolorfield.Name = "labelcolorfield";
            this.labelcolorfield.Size = new System.Drawing.Size(65, 13);
            this.labelcolorfield.TabIndex = 11;
            this.labelcolorfield.Text = "Color field:";
            // 
            // groupBoxAreas
            // 
            this.groupBoxAreas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBoxAreas.Controls.Add(this.invertmatch);
            this.groupBoxAreas.Controls.Add(this.buttonselectdescription);
            this.groupBoxAreas.Controls.Add(this.listboxcolordescritions);
            this.groupBoxAreas.Controls.Add(this.labeldescriptions);
            this.groupBoxAreas.Controls.Add(this.buttonall);
            this.groupBoxAreas.Controls.Add(this.checkedlistboxAreas);
            this.groupBoxAreas.Location = new System.Drawing.Point(8, 124);
            this.groupBoxAreas.Name = "groupBoxAreas";
            this.groupBoxAreas.Size = new System.Drawing.Size(431, 279);
            this.groupBoxAreas.TabIndex = 12;
            this.groupBoxAreas.TabStop = false;
            this.groupBoxAreas.Text = "Areas";
            // 
            // invertmatch
            // 
            this.invertmatch.AutoSize = true;
            this.invertmatch.Location = new System.Drawing.Point(360, 23);
            this.invertmatch.Name = "invertmatch";
            this.invertmatch.Size = new System.Drawing.Size(65, 17);
            this.invertmatch.TabIndex = 10;
            this.invertmatch.Text = "Invert";
            this.invertmatch.UseVisualStyleBackColor = true;
            this.invertmatch.CheckedChanged += new System.EventHandler(this.buttoninvert_Click);
            // 
            // buttonselectdescription
            // 
            this.buttonselectdescription.Location = new System.Drawing.Point(221, 19);
            this.buttonselectdescription.Name = "buttonselectdescription";
            this.buttonselectdescription.Size = new System.Drawing.Size(76, 23);
            this.buttonselectdescription.TabIndex = 9;
            this.buttonselectdescription.Text = "Select...";
            this.buttonselectdescription.UseVisualStyleBackColor = true;
            this.buttonselectdescription.Click += new System.EventHandler(this.buttonselectdescription_Click);
            // 
            // listboxcolordescritions
            // 
            this.listboxcolordescritions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listboxcolordescritions.FormattingEnabled = true;
            this.listboxcolordescritions.Location = new System.Drawing.Point(189, 48);
            this.listboxcolordescritions.Name = "listboxcolordescritions";
            this.listboxcolordescritions.Size = new System.Drawing.Size(236, 225);
            this.listboxcolordescritions.TabIndex = 8;
            // 
            // labeldescriptions
            // 
            this.labeldescriptions.AutoSize = true;
            this.labeldescriptions.Location = new System.Drawing.Point(186, 24);
            this.labeldescriptions.Name = "labeldescriptions";
            this.labeldescriptions.Size = new System.Drawing.Size(29, 13);
            this.labeldescriptions.TabIndex = 7;
            this.labeldescriptions.Text = "Data";
            // 
            // groupBoxItems
            // 
            this.groupBoxItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxItems.Controls.Add(this.checklistboxitems);
            this.groupBoxItems.Location = new System.Drawing.Point(445, 124);
            this.groupBoxItems.Name = "groupBoxItems";
            this.groupBoxItems.Size = new System.Drawing.Size(205, 279);
            this.groupBoxItems.TabIndex = 13;
            this.groupBoxItems.TabStop = false;
            this.groupBoxItems.Text = "Descriptions";
            // 
            // textBoxhint
            // 
            this.textBoxhint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxhint.Location = new System.Drawing.Point(11, 412);
            this.textBoxhint.Multiline = true;
            this.textBoxhint.Name = "textBoxhint";
            this.textBoxhint.ReadOnly = true;
            this.textBoxhint.Size = new System.Drawing.Size(639, 37);
            this.textBoxhint.TabIndex = 14;
            // 
            // labelareatypetitle
            // 
            this.labelareatypetitle.AutoSize = true;
            this.labelareatypetitle.Location = new System.Drawing.Point(8, 9);
            this.labelareatypetitle.Name = "labelareatypetitle";
            this.labelareatypetitle.Size = new System.Drawing.Size(55, 13);
            this.labelareatypetitle.TabIndex = 15;
            this.labelareatypetitle.Text = "Area type:";
            // 
            // labelareatype
            // 
            this.labelareatype.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelareatype.Location = new System.Drawing.Point(69, 6);
            this.labelareatype.Name = "labelareatype";
            this.labelareatype.ReadOnly = true;
            this.labelareatype.Size = new System.Drawing.Size(332, 20);
            this.labelareatype.TabIndex = 16;
            // 
            // labelareatitle
            // 
            this.labelareatitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelareatitle.AutoSize = true;
            this.labelareatitle.Location = new System.Drawing.Point(407, 9);
            this.labelareatitle.Name = "labelareatitle";
            this.labelareatitle.Size = new System.Drawing.Size(65, 13);
            this.labelareatitle.TabIndex = 17;
            this.labelareatitle.Text = "Area name:";
            // 
            // labelarea
            // 
            this.labelarea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelarea.Location = new System.Drawing.Point(472, 6);
            this.labelarea.Name = "labelarea";
            this.labelarea.ReadOnly = true;
            this.labelarea.Size = new System.Drawing.Size(92, 20);
            this.labelarea.TabIndex = 18;
            // 
            // labellinecolor
            // 
            this.labellinecolor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labellinecolor.AutoSize = true;
            this.labellinecolor.Location = new System.Drawing.Point(407, 34);
            this.labellinecolor.Name = "labellinecolor";
            this.labellinecolor.Size = new System.Drawing.Size(59, 13);
            this.labellinecolor.TabIndex = 19;
            this.labellinecolor.Text = "Colors:";
            this.labellinecolor.Visible = false;
            // 
            // buttonChangeLineColor
            // 
            this.buttonChangeLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChangeLineColor.Location = new System.Drawing.Point(472, 28);
            this.buttonChangeLineColor.Name = "buttonChangeLineColor";
            this.buttonChangeLineColor.Size = new System.Drawing.Size(32, 23);
            this.buttonChangeLineColor.TabIndex = 20;
            this.buttonChangeLineColor.UseVisualStyleBackColor = true;
            this.buttonChangeLineColor.Visible = false;
            this.buttonChangeLineColor.Click += new System.EventHandler(this.buttonChangeLineColor_Click);
            // 
            // buttonChangeFillColor
            // 
            this.buttonChangeFillColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChangeFillColor.Location = new System.Drawing.Point(504, 28);
            this.buttonChangeFillColor.Name = "buttonChangeFillColor";
            this.buttonChangeFillColor.Size = new System.Drawing.Size(32, 23);
            this.buttonChangeFillColor.TabIndex = 21;
            this.buttonChangeFillColor.UseVisualStyleBackColor = true;
            this.buttonChangeFillColor.Visible = false;
            this.buttonChangeFillColor.Click += new System.EventHandler(this.buttonChangeFillColor_Click);
            // 
            // labelnullareacolor
            // 
            this.labelnullareacolor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelnullareacolor.AutoSize = true;
            this.labelnullareacolor.Location = new System.Drawing.Point(408, 57);
            this.labelnullareacolor.Name = "labelnullareacolor";
            this.labelnullareacolor.Size = new System.Drawing.Size(64, 13);
            this.labelnullareacolor.TabIndex = 22;
            this.labelnullareacolor.Text = "Null color:";
            this.labelnullareacolor.Visible = false;
            // 
            // buttonNullAreaColor
            // 
            this.buttonNullAreaColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNullAreaColor.Location = new System.Drawing.Point(472, 54);
            this.buttonNullAreaColor.Name = "buttonNullAreaColor";
            this.buttonNullAreaColor.Size = new System.Drawing.Size(64, 23);
            this.buttonNullAreaColor.TabIndex = 23;
            this.buttonNullAreaColor.UseVisualStyleBackColor = true;
            this.buttonNullAreaColor.Visible = false;
            this.buttonNullAreaColor.Click += new System.EventHandler(this.buttonNullAreaColor_Click);
            // 
            // labelareaitem
            // 
            this.labelareaitem.AutoSize = true;
            this.labelareaitem.Location = new System.Drawing.Point(181, 37);
            this.labelareaitem.Name = "labelareaitem";
            this.labelareaitem.Size = new System.Drawing.Size(109, 13);
            this.labelareaitem.TabIndex = 24;
            this.labelareaitem.Text = "Area item field:";
            // 
            // comboareaitem
            // 
            this.comboareaitem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboareaitem.FormattingEnabled = true;
            this.comboareaitem.Location = new System.Drawing.Point(184, 54);
            this.comboareaitem.Name = "comboareaitem";
            this.comboareaitem.Size = new System.Drawing.Size(121, 21);
            this.comboareaitem.TabIndex = 25;
            // 
            // layerform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(662, 461);
            this.Controls.Add(this.comboareaitem);
            this.Controls.Add(this.labelareaitem);
            this.Controls.Add(this.buttonNullAreaColor);
            this.Controls.Add(this.labelnullareacolor);
            this.Controls.Add(this.buttonChangeFillColor);
            this.Controls.Add(this.buttonChangeLineColor);
            this.Controls.Add(this.labellinecolor);
            this.Controls.Add(this.labelarea);
            this.Controls.Add(this.labelareatitle);
            this.Controls.Add(this.labelareatype);
            this.Controls.Add(this.labelareatypetitle);
            this.Controls.Add(this.textBoxhint);
            this.Controls.Add(this.groupBoxItems);
            this.Controls.Add(this.groupBoxAreas);
            this.Controls.Add(this.labelcolorfield);
            this.Controls.Add(this.comboareacolor);
            this.Controls.Add(this.combowidthfield);
            this.Controls.Add(this.labelwidthfield);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboAreaType);
            this.Controls.Add(this.labelfieldname);
            this.Name = "layerform";
            this.ShowIcon = false;
            this.Text = "Layer settings";
            this.groupBoxAreas.ResumeLayout(false);
            this.groupBoxAreas.PerformLayout();
            this.groupBoxItems.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelfieldname;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ComboBox comboAreaType;
        private System.Windows.Forms.CheckedListBox checkedlistboxAreas;
        private System.Windows.Forms.Button buttonall;
        private System.Windows.Forms.CheckedListBox checklistboxitems;
        private System.Windows.Forms.Label labelwidthfield;
        private System.Windows.Forms.ComboBox combowidthfield;
        private System.Windows.Forms.ComboBox comboareacolor;
        private System.Windows.Forms.Label labelcolorfield;
        private System.Windows.Forms.GroupBox groupBoxAreas;
        private System.Windows.Forms.GroupBox groupBoxItems;
        private System.Windows.Forms.Button buttonselectdescription;
        private System.Windows.Forms.Label labeldescriptions;
        private System.Windows.Forms.ListBox listboxcolordescritions;
        private System.Windows.Forms.CheckBox invertmatch;
        private System.Windows.Forms.TextBox textBoxhint;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ColorDialog cdColorDialog;
        private System.Windows.Forms.Label labelareatypetitle;
        private System.Windows.Forms.TextBox labelareatype;
        private System.Windows.Forms.Label labelareatitle;
        private System.Windows.Forms.TextBox labelarea;
        private System.Windows.Forms.Label labellinecolor;
        private System.Windows.Forms.Button buttonChangeLineColor;
        private System.Windows.Forms.Button buttonChangeFillColor;
        private System.Windows.Forms.Label labelnullareacolor;
        private System.Windows.Forms.Button buttonNullAreaColor;
        private System.Windows.Forms.Label labelareaitem;
        private System.Windows.Forms.ComboBox comboareaitem;
    }
}
