namespace ChartingMVVM_NET6.net47_maps
{
	partial class Form_LayerMaps
	{
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.openFileDialogMap = new System.Windows.Forms.OpenFileDialog();
			this.listBox_mapLayer = new System.Windows.Forms.Label();
			this.mapPath1_listBox = new System.Windows.Forms.ListBox();
			this.btn_Add = new System.Windows.Forms.Button();
			this.btn_Delete = new System.Windows.Forms.Button();
			this.btn_OK = new System.Windows.Forms.Button();
			this.label_mapDllPath1 = new System.Windows.Forms.Label();
			this.mapDllPath1_textBox = new System.Windows.Forms.TextBox();
			this.Move_HScrollBar = new System.Windows.Forms.VScrollBar();
			this.mapVersion_listBox = new System.Windows.Forms.ListBox();
			this.label_mapLayerVersion = new System.Windows.Forms.Label();
			this.btn_Browse = new System.Windows.Forms.Button();
			this.mapLayerType_listBox = new System.Windows.Forms.ListBox();
			this.label_mapLayerType = new System.Windows.Forms.Label();
			this.comboBox_layerType = new System.Windows.Forms.ComboBox();
			this.lastModified_listBox = new System.Windows.Forms.ListBox();
			this.label_mapLayerModified = new System.Windows.Forms.Label();
			this.checkBox_mapSave = new System.Windows.Forms.CheckBox();
			this.textBox_mapSave = new System.Windows.Forms.TextBox();
			this.label_saveMap = new System.Windows.Forms.Label();
			this.button_mapSave = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// openFileDialogMap
			// 
			this.openFileDialogMap.Filter = "Dynamic link library(*.dll;*.exe)|*.dll;*.exe|All files (*.*)|*.*";
			this.openFileDialogMap.Title = "Select file to get map...";
			// 
			// listBox_mapLayer
			// 
			this.listBox_mapLayer.AutoSize = true;
			this.listBox_mapLayer.Location = new System.Drawing.Point(29, 9);
			this.listBox_mapLayer.Name = "listBox_mapLayer";
			this.listBox_mapLayer.Size = new System.Drawing.Size(222, 13);
			this.listBox_mapLayer.TabIndex = 0;
			this.listBox_mapLayer.Text = "dll files which contains LightningChart MapData";
			// 
			// mapPath1_listBox
			// 
			this.mapPath1_listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Bottom)));
			this.mapPath1_listBox.FormattingEnabled = true;
			this.mapPath1_listBox.Location = new System.Drawing.Point(32, 25);
			this.mapPath1_listBox.Name = "mapPath1_listBox";
			this.mapPath1_listBox.Size = new System.Drawing.Size(321, 212);
			this.mapPath1_listBox.TabIndex = 1;
			this.mapPath1_listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_fileList_SelectedIndexChanged);
			// 
			// btn_Add
			// 
			this.btn_Add.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Add.Location = new System.Drawing.Point(667, 25);
			this.btn_Add.Name = "btn_Add";
			this.btn_Add.Size = new System.Drawing.Size(75, 23);
			this.btn_Add.TabIndex = 8;
			this.btn_Add.Text = "Add";
			this.btn_Add.UseVisualStyleBackColor = true;
			this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
			// 
			// btn_Delete
			// 
			this.btn_Delete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Delete.Location = new System.Drawing.Point(667, 54);
			this.btn_Delete.Name = "btn_Delete";
			this.btn_Delete.Size = new System.Drawing.Size(75, 23);
			this.btn_Delete.TabIndex = 9;
			this.btn_Delete.Text = "Delete";
			this.btn_Delete.UseVisualStyleBackColor = true;
			this.btn_Delete.Click += new System.EventHandler(this.btn_Delete_Click);
			// 
			// btn_OK
			// 
			this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_OK.Location = new System.Drawing.Point(667, 318);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new System.Drawing.Size(75, 23);
			this.btn_OK.TabIndex = 10;
			this.btn_OK.Text = "OK";
			this.btn_OK.UseVisualStyleBackColor = true;
			this.btn_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// label_mapDllPath1
			// 
			this.label_mapDllPath1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_mapDllPath1.AutoSize = true;
			this.label_mapDllPath1.Location = new System.Drawing.Point(29, 260);
			this.label_mapDllPath1.Name = "label_mapDllPath1";
			this.label_mapDllPath1.Size = new System.Drawing.Size(60, 13);
			this.label_mapDllPath1.TabIndex = 6;
			this.label_mapDllPath1.Text = "Map dll file";
			// 
			// mapDllPath1_textBox
			// 
			this.mapDllPath1_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mapDllPath1_textBox.Location = new System.Drawing.Point(32, 276);
			this.mapDllPath1_textBox.Name = "mapDllPath1_textBox";
			this.mapDllPath1_textBox.Size = new System.Drawing.Size(629, 20);
			this.mapDllPath1_textBox.TabIndex = 7;
			this.mapDllPath1_textBox.Text = "C:\\Program Files\\Arction\\LightningChart Ultimate\\DotNet_Demos\\MapConv\\bin\\Debug\\S" +
				"aveMap.exe";
			// 
			// Move_HScrollBar
			// 
			this.Move_HScrollBar.Location = new System.Drawing.Point(9, 25);
			this.Move_HScrollBar.Maximum = 10;
			this.Move_HScrollBar.Minimum = -10;
			this.Move_HScrollBar.Name = "Move_HScrollBar";
			this.Move_HScrollBar.Size = new System.Drawing.Size(20, 36);
			this.Move_HScrollBar.TabIndex = 11;
			this.Move_HScrollBar.ValueChanged += new System.EventHandler(this.Move_HScrollBar_ValueChanged);
			// 
			// mapVersion_listBox
			// 
			this.mapVersion_listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mapVersion_listBox.FormattingEnabled = true;
			this.mapVersion_listBox.Location = new System.Drawing.Point(359, 25);
			this.mapVersion_listBox.Name = "mapVersion_listBox";
			this.mapVersion_listBox.Size = new System.Drawing.Size(109, 212);
			this.mapVersion_listBox.TabIndex = 12;
			this.mapVersion_listBox.SelectedIndexChanged += new System.EventHandler(this.mapVersion_listBox_SelectedIndexChanged);
			// 
			// label_mapLayerVersion
			// 
			this.label_mapLayerVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label_mapLayerVersion.AutoSize = true;
			this.label_mapLayerVersion.Location = new System.Drawing.Point(358, 9);
			this.label_mapLayerVersion.Name = "label_mapLayerVersion";
			this.label_mapLayerVersion.Size = new System.Drawing.Size(62, 13);
			this.label_mapLayerVersion.TabIndex = 13;
			this.label_mapLayerVersion.Text = "Map version";
			// 
			// btn_Browse
			// 
			this.btn_Browse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Browse.Location = new System.Drawing.Point(667, 83);
			this.btn_Browse.Name = "btn_Browse";
			this.btn_Browse.Size = new System.Drawing.Size(75, 23);
			this.btn_Browse.TabIndex = 14;
			this.btn_Browse.Text = "Browse...";
			this.btn_Browse.UseVisualStyleBackColor = true;
			this.btn_Browse.Click += new System.EventHandler(this.btn_Browse_Click);
			// 
			// mapLayerType_listBox
			// 
			this.mapLayerType_listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mapLayerType_listBox.FormattingEnabled = true;
			this.mapLayerType_listBox.Location = new System.Drawing.Point(474, 25);
			this.mapLayerType_listBox.Name = "mapLayerType_listBox";
			this.mapLayerType_listBox.Size = new System.Drawing.Size(98, 212);
			this.mapLayerType_listBox.TabIndex = 15;
			this.mapLayerType_listBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mapLayerType_listBox_MouseClick);
			// 
			// label_mapLayerType
			// 
			this.label_mapLayerType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label_mapLayerType.AutoSize = true;
			this.label_mapLayerType.Location = new System.Drawing.Point(473, 9);
			this.label_mapLayerType.Name = "label_mapLayerType";
			this.label_mapLayerType.Size = new System.Drawing.Size(56, 13);
			this.label_mapLayerType.TabIndex = 16;
			this.label_mapLayerType.Text = "Layer type";
			// 
			// comboBox_layerType
			// 
			this.comboBox_layerType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_layerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_layerType.FormattingEnabled = true;
			this.comboBox_layerType.Location = new System.Drawing.Point(476, 249);
			this.comboBox_layerType.Name = "comboBox_layerType";
			this.comboBox_layerType.Size = new System.Drawing.Size(75, 21);
			this.comboBox_layerType.TabIndex = 17;
			this.comboBox_layerType.Visible = false;
			this.comboBox_layerType.SelectedIndexChanged += new System.EventHandler(this.comboBox_layerType_SelectedIndexChanged);
			// 
			// lastModified_listBox
			// 
			this.lastModified_listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lastModified_listBox.FormattingEnabled = true;
			this.lastModified_listBox.Location = new System.Drawing.Point(578, 25);
			this.lastModified_listBox.Name = "lastModified_listBox";
			this.lastModified_listBox.Size = new System.Drawing.Size(83, 212);
			this.lastModified_listBox.TabIndex = 18;
			this.lastModified_listBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lastModified_listBox_MouseClick);
			// 
			// label_mapLayerModified
			// 
			this.label_mapLayerModified.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label_mapLayerModified.AutoSize = true;
			this.label_mapLayerModified.Location = new System.Drawing.Point(575, 9);
			this.label_mapLayerModified.Name = "label_mapLayerModified";
			this.label_mapLayerModified.Size = new System.Drawing.Size(56, 13);
			this.label_mapLayerModified.TabIndex = 19;
			this.label_mapLayerModified.Text = "Modified";
			// 
			// checkBox_mapSave
			// 
			this.checkBox_mapSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBox_mapSave.AutoSize = true;
			this.checkBox_mapSave.Location = new System.Drawing.Point(578, 321);
			this.checkBox_mapSave.Name = "checkBox_mapSave";
			this.checkBox_mapSave.Size = new System.Drawing.Size(83, 17);
			this.checkBox_mapSave.TabIndex = 20;
			this.checkBox_mapSave.Text = "Create file";
			this.checkBox_mapSave.UseVisualStyleBackColor = true;
			// 
			// textBox_mapSave
			// 
			this.textBox_mapSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_mapSave.Location = new System.Drawing.Point(32, 318);
			this.textBox_mapSave.Name = "textBox_mapSave";
			this.textBox_mapSave.Size = new System.Drawing.Size(519, 20);
			this.textBox_mapSave.TabIndex = 21;
			// 
			// label_saveMap
			// 
			this.label_saveMap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_saveMap.AutoSize = true;
			this.label_saveMap.Location = new System.Drawing.Point(29, 302);
			this.label_saveMap.Name = "label_saveMap";
			this.label_saveMap.Size = new System.Drawing.Size(114, 13);
			this.label_saveMap.TabIndex = 22;
			this.label_saveMap.Text = "File to save map data";
			// 
			// button_mapSave
			// 
			this.button_mapSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_mapSave.Location = new System.Drawing.Point(547, 318);
			this.button_mapSave.Name = "button_mapSave";
			this.button_mapSave.Size = new System.Drawing.Size(25, 20);
			this.button_mapSave.TabIndex = 23;
			this.button_mapSave.Text = "...";
			this.button_mapSave.UseVisualStyleBackColor = true;
			this.button_mapSave.Click += new System.EventHandler(this.button_mapSave_Click);
			// 
			// Form_LayerMaps
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(754, 351);
			this.Controls.Add(this.button_mapSave);
			this.Controls.Add(this.label_saveMap);
			this.Controls.Add(this.textBox_mapSave);
			this.Controls.Add(this.checkBox_mapSave);
			this.Controls.Add(this.label_mapLayerModified);
			this.Controls.Add(this.lastModified_listBox);
			this.Controls.Add(this.comboBox_layerType);
			this.Controls.Add(this.label_mapLayerType);
			this.Controls.Add(this.mapLayerType_listBox);
			this.Controls.Add(this.btn_Browse);
			this.Controls.Add(this.label_mapLayerVersion);
			this.Controls.Add(this.mapVersion_listBox);
			this.Controls.Add(this.Move_HScrollBar);
			this.Controls.Add(this.mapDllPath1_textBox);
			this.Controls.Add(this.label_mapDllPath1);
			this.Controls.Add(this.btn_OK);
			this.Controls.Add(this.btn_Delete);
			this.Controls.Add(this.btn_Add);
			this.Controls.Add(this.mapPath1_listBox);
			this.Controls.Add(this.listBox_mapLayer);
			this.Name = "Form_LayerMaps";
			this.ShowIcon = false;
			this.Text = "Maps with layers";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion

		private System.Windows.Forms.OpenFileDialog openFileDialogMap;
		private System.Windows.Forms.Label listBox_mapLayer;
		private System.Windows.Forms.ListBox mapPath1_listBox;
		private System.Windows.Forms.Button btn_Add;
		private System.Windows.Forms.Button btn_Delete;
		private System.Windows.Forms.Button btn_OK;
		private System.Windows.Forms.Label label_mapDllPath1;
		private System.Windows.Forms.TextBox mapDllPath1_textBox;
		private System.Windows.Forms.VScrollBar Move_HScrollBar;
		private System.Windows.Forms.ListBox mapVersion_listBox;
		private System.Windows.Forms.Label label_mapLayerVersion;
		private System.Windows.Forms.Button btn_Browse;
		private System.Windows.Forms.ListBox mapLayerType_listBox;
		private System.Windows.Forms.Label label_mapLayerType;
		private System.Windows.Forms.ComboBox comboBox_layerType;
		private System.Windows.Forms.ListBox lastModified_listBox;
		private System.Windows.Forms.Label label_mapLayerModified;
		private System.Windows.Forms.CheckBox checkBox_mapSave;
		private System.Windows.Forms.TextBox textBox_mapSave;
		private System.Windows.Forms.Label label_saveMap;
		private System.Windows.Forms.Button button_mapSave;
	}
}
