/*
 * A dialog that lets the user choose, for one map layer read from shapefile records, which record
 * field names each item, which items and fields to keep, a few optional special fields, and layer
 * colors. The constructor shows or hides controls by layer type and sets the help text. SetRecords
 * then fills every field list from the first record's keys and builds the item list with one entry
 * per record. The user checks items by hand, with the toggle button, or through a filter dialog
 * whose result the Inverted box can flip. The Get methods then report choices as indices into the
 * key list or the record list.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting.Maps
{
	internal class FieldSelector : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ComboBox comboBoxItemFieldName;
		private System.Windows.Forms.CheckedListBox checkedListBoxStoredItems;
		private System.Windows.Forms.Button buttonToggleAllCountries;
		/// <summary>
		/// Records given to SetRecords. The first record's Keys set the field order for all field
		/// lists, and the item list holds one entry per record in the same order, so a checked item
		/// index is also a record index.
		/// </summary>
		private List<SHPRecord> m_records;
		private System.Windows.Forms.CheckedListBox checkedListBoxStoredFields;
		private System.Windows.Forms.Label labelPopulationField;
		private System.Windows.Forms.ComboBox comboBoxPopulationField;
		/// <summary>
		/// Records whether the last toggle checked everything. It is reset to false whenever the
		/// item list is rebuilt, so the next toggle checks all items.
		/// </summary>
		private bool m_bAllCountriesSelected;
		private System.Windows.Forms.ComboBox comboBoxCountryNameField;
		private System.Windows.Forms.Label labelCountryNameField;
		private System.Windows.Forms.GroupBox groupBoxSelectStoredItems;
		private System.Windows.Forms.GroupBox groupBoxStoredFields;
		private System.Windows.Forms.Button buttonSelectItemFilter;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox listBoxItemSelectionFilters;
		private System.Windows.Forms.CheckBox checkBoxInvertedFilter;
		private System.Windows.Forms.TextBox textBoxHelp;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Decodes each record's raw byte values into display strings for the item list and for
		/// filter matching.
		/// </summary>
		[NonSerialized]
		System.Text.Encoding m_enc = System.Text.Encoding.UTF8;
		/// <summary>
		/// Initial index for the name field combo box, applied in SetRecords. A value of -1 leaves
		/// it unselected.
		/// </summary>
		private int m_iNameField = -1;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxFileName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxLayerName;
		private System.Windows.Forms.Label labelLayerColors;
		private System.Windows.Forms.Button buttonLayerColor;
		private System.Windows.Forms.Button buttonLayerColor2;
		private System.Windows.Forms.Label labelBorderColor;
		private System.Windows.Forms.Button buttonBorderColor;
		private System.Windows.Forms.Label labelLineStrokeWidthField;
		private System.Windows.Forms.ComboBox comboBoxLineStrokeWidthField;

		/// <summary>
		/// Layer types not handled below keep every optional control visible. The colour buttons
		/// stay hidden in every case, because the designer code starts them hidden.
		/// </summary>
		public FieldSelector(MapLayer.LayerType layerType, string strFilename, string strLayerName, int nameField)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			textBoxFileName.Text  = strFilename;
			textBoxLayerName.Text = strLayerName;
			m_iNameField = nameField;

			switch( layerType )
			{
				case MapLayer.LayerType.City:
					labelLineStrokeWidthField.Visible = false;
					comboBoxLineStrokeWidthField.Visible = false;
					break;

				case MapLayer.LayerType.Road:
				case MapLayer.LayerType.River:
					labelCountryNameField.Visible = false;
					comboBoxCountryNameField.Visible = false;
					labelPopulationField.Visible = false;
					comboBoxPopulationField.Visible = false;
					break;

				case MapLayer.LayerType.Lake:
					labelCountryNameField.Visible = false;
					comboBoxCountryNameField.Visible = false;
					labelPopulationField.Visible = false;
					comboBoxPopulationField.Visible = false;
					labelLineStrokeWidthField.Visible = false;
					comboBoxLineStrokeWidthField.Visible = false;
					break;

				case MapLayer.LayerType.Land:
					labelLineStrokeWidthField.Visible = false;
					comboBoxLineStrokeWidthField.Visible = false;
					labelCountryNameField.Visible = false;
					comboBoxCountryNameField.Visible = false;
					break;

			}

			// Land and Lake share the area help text, City gets the point text, and every other
			// type gets the line text.
			if( layerType == MapLayer.LayerType.Land || layerType == MapLayer.LayerType.Lake )
			{
				textBoxHelp.Text = "Select area data items and fields. " + 
					"Items are polygons in the shp file and fields are shp records related to the field. "+
					"Fields are stored to the file with the related area. " +
					"Country field is a cross reference field to point data (use if adding point data [e.g. cities]). Parent country field contains country field for items.";
				toolTip1.SetToolTip(this.comboBoxCountryNameField, "Country name field in area data." );
			}
			else if( layerType == MapLayer.LayerType.City )
			{
				textBoxHelp.Text = "Select point data items and fields. "+
					"Items are points in the shp file and fields are shp records related to the field. "+
					"Fields are stored to the file with the related point.";
				toolTip1.SetToolTip(this.comboBoxCountryNameField, "Country name field in point data.");
			}
			else
			{
				textBoxHelp.Text = "Select line data items and fields. "+
					"Items are lines in the shp file and fields are shp records related to the field. "+
					"Fields are stored to the file with the related line.";
				toolTip1.SetToolTip(this.comboBoxCountryNameField, "Country name field in line data.");
			}

			// Seeds the custom colour slots of the dialog that all three colour buttons share.
			this.colorDialog1.CustomColors = new Int32[] {0x8CC6C6, 0x58ABAB, 0xFF8000, 0xC08000};
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed, and only when called from Dispose rather than
			// a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.comboBoxItemFieldName = new System.Windows.Forms.ComboBox();
			this.checkedListBoxStoredItems = new System.Windows.Forms.CheckedListBox();
			this.buttonToggleAllCountries = new System.Windows.Forms.Button();
			this.checkedListBoxStoredFields = new System.Windows.Forms.CheckedListBox();
			this.labelPopulationField = new System.Windows.Forms.Label();
			this.comboBoxPopulationField = new System.Windows.Forms.ComboBox();
			this.comboBoxCountryNameField = new System.Windows.Forms.ComboBox();
			this.labelCountryNameField = new System.Windows.Forms.Label();
			this.groupBoxSelectStoredItems = new System.Windows.Forms.GroupBox();
			this.checkBoxInvertedFilter = new System.Windows.Forms.CheckBox();
			this.buttonSelectItemFilter = new System.Windows.Forms.Button();
			this.listBoxItemSelectionFilters = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBoxStoredFields = new System.Windows.Forms.GroupBox();
			this.textBoxHelp = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxLayerName = new System.Windows.Forms.TextBox();
			this.labelLayerColors = new System.Windows.Forms.Label();
			this.buttonLayerColor = new System.Windows.Forms.Button();
			this.buttonLayerColor2 = new System.Windows.Forms.Button();
			this.labelBorderColor = new System.Windows.Forms.Label();
			this.buttonBorderColor = new System.Windows.Forms.Button();
			this.labelLineStrokeWidthField = new System.Windows.Forms.Label();
			this.comboBoxLineStrokeWidthField = new System.Windows.Forms.ComboBox();
			this.groupBoxSelectStoredItems.SuspendLayout();
			this.groupBoxStoredFields.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 37);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name field";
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
			// comboBoxItemFieldName
			// 
			this.comboBoxItemFieldName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxItemFieldName.FormattingEnabled = true;
			this.comboBoxItemFieldName.Location = new System.Drawing.Point(11, 54);
			this.comboBoxItemFieldName.Name = "comboBoxItemFieldName";
			this.comboBoxItemFieldName.Size = new System.Drawing.Size(142, 21);
			this.comboBoxItemFieldName.TabIndex = 1;
			this.comboBoxItemFieldName.SelectedIndexChanged += new System.EventHandler(this.comboBoxItemFieldName_SelectedIndexChanged);
			// 
			// checkedListBoxStoredItems
			// 
			this.checkedListBoxStoredItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.checkedListBoxStoredItems.CheckOnClick = true;
			this.checkedListBoxStoredItems.FormattingEnabled = true;
			this.checkedListBoxStoredItems.Location = new System.Drawing.Point(9, 48);
			this.checkedListBoxStoredItems.Name = "checkedListBoxStoredItems";
			this.checkedListBoxStoredItems.Size = new System.Drawing.Size(159, 229);
			this.checkedListBoxStoredItems.TabIndex = 6;
			// 
			// buttonToggleAllCountries
			// 
			this.buttonToggleAllCountries.Location = new System.Drawing.Point(9, 19);
			this.buttonToggleAllCountries.Name = "buttonToggleAllCountries";
			this.buttonToggleAllCountries.Size = new System.Drawing.Size(75, 23);
			this.buttonToggleAllCountries.TabIndex = 5;
			this.buttonToggleAllCountries.Text = "Toggle all";
			this.buttonToggleAllCountries.UseVisualStyleBackColor = true;
			this.buttonToggleAllCountries.Click += new System.EventHandler(this.buttonToggleAllCountries_Click);
			// 
			// checkedListBoxStoredFields
			// 
			this.checkedListBoxStoredFields.CheckOnClick = true;
			this.checkedListBoxStoredFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkedListBoxStoredFields.FormattingEnabled = true;
			this.checkedListBoxStoredFields.Location = new System.Drawing.Point(3, 16);
			this.checkedListBoxStoredFields.Name = "checkedListBoxStoredFields";
			this.checkedListBoxStoredFields.Size = new System.Drawing.Size(199, 259);
			this.checkedListBoxStoredFields.TabIndex = 8;
			// 
			// labelPopulationField
			// 
			this.labelPopulationField.AutoSize = true;
			this.labelPopulationField.Location = new System.Drawing.Point(8, 78);
			this.labelPopulationField.Name = "labelPopulationField";
			this.labelPopulationField.Size = new System.Drawing.Size(79, 13);
			this.labelPopulationField.TabIndex = 2;
			this.labelPopulationField.Text = "Population field";
			// 
			// comboBoxPopulationField
			// 
			this.comboBoxPopulationField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPopulationField.FormattingEnabled = true;
			this.comboBoxPopulationField.Location = new System.Drawing.Point(11, 95);
			this.comboBoxPopulationField.Name = "comboBoxPopulationField";
			this.comboBoxPopulationField.Size = new System.Drawing.Size(139, 21);
			this.comboBoxPopulationField.TabIndex = 3;
			// 
			// comboBoxCountryNameField
			// 
			this.comboBoxCountryNameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCountryNameField.FormattingEnabled = true;
			this.comboBoxCountryNameField.Location = new System.Drawing.Point(184, 95);
			this.comboBoxCountryNameField.Name = "comboBoxCountryNameField";
			this.comboBoxCountryNameField.Size = new System.Drawing.Size(121, 21);
			this.comboBoxCountryNameField.TabIndex = 10;
			// 
			// labelCountryNameField
			// 
			this.labelCountryNameField.AutoSize = true;
			this.labelCountryNameField.Location = new System.Drawing.Point(181, 79);
			this.labelCountryNameField.Name = "labelCountryNameField";
			this.labelCountryNameField.Size = new System.Drawing.Size(65, 13);
			this.labelCountryNameField.TabIndex = 11;
			this.labelCountryNameField.Text = "Country field";
			// 
			// groupBoxSelectStoredItems
			// 
			this.groupBoxSelectStoredItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBoxSelectStoredItems.Controls.Add(this.checkBoxInvertedFilter);
			this.groupBoxSelectStoredItems.Controls.Add(this.buttonSelectItemFilter);
			this.groupBoxSelectStoredItems.Controls.Add(this.listBoxItemSelectionFilters);
			this.groupBoxSelectStoredItems.Controls.Add(this.label2);
			this.groupBoxSelectStoredItems.Controls.Add(this.buttonToggleAllCountries);
			this.groupBoxSelectStoredItems.Controls.Add(this.checkedListBoxStoredItems);
			this.groupBoxSelectStoredItems.Location = new System.Drawing.Point(8, 124);
			this.groupBoxSelectStoredItems.Name = "groupBoxSelectStoredItems";
			this.groupBoxSelectStoredItems.Size = new System.Drawing.Size(431, 279);
			this.groupBoxSelectStoredItems.TabIndex = 12;
			this.groupBoxSelectStoredItems.TabStop = false;
			this.groupBoxSelectStoredItems.Text = "Select stored items";
			// 
			// checkBoxInvertedFilter
			// 
			this.checkBoxInvertedFilter.AutoSize = true;
			this.checkBoxInvertedFilter.Location = new System.Drawing.Point(360, 23);
			this.checkBoxInvertedFilter.Name = "checkBoxInvertedFilter";
			this.checkBoxInvertedFilter.Size = new System.Drawing.Size(65, 17);
			this.checkBoxInvertedFilter.TabIndex = 10;
			this.checkBoxInvertedFilter.Text = "Inverted";
			this.checkBoxInvertedFilter.UseVisualStyleBackColor = true;
			this.checkBoxInvertedFilter.CheckedChanged += new System.EventHandler(this.checkBoxInvertedFilter_CheckedChanged);
			// 
			// buttonSelectItemFilter
			// 
			this.buttonSelectItemFilter.Location = new System.Drawing.Point(221, 19);
			this.buttonSelectItemFilter.Name = "buttonSelectItemFilter";
			this.buttonSelectItemFilter.Size = new System.Drawing.Size(76, 23);
			this.buttonSelectItemFilter.TabIndex = 9;
			this.buttonSelectItemFilter.Text = "Select...";
			this.buttonSelectItemFilter.UseVisualStyleBackColor = true;
			this.buttonSelectItemFilter.Click += new System.EventHandler(this.buttonSelectItemFilter_Click);
			// 
			// listBoxItemSelectionFilters
			// 
			this.listBoxItemSelectionFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxItemSelectionFilters.FormattingEnabled = true;
			this.listBoxItemSelectionFilters.Location = new System.Drawing.Point(189, 48);
			this.listBoxItemSelectionFilters.Name = "listBoxItemSelectionFilters";
			this.listBoxItemSelectionFilters.Size = new System.Drawing.Size(236, 225);
			this.listBoxItemSelectionFilters.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(186, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Filter";
			// 
			// groupBoxStoredFields
			// 
			this.groupBoxStoredFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxStoredFields.Controls.Add(this.checkedListBoxStoredFields);
			this.groupBoxStoredFields.Location = new System.Drawing.Point(445, 124);
			this.groupBoxStoredFields.Name = "groupBoxStoredFields";
			this.groupBoxStoredFields.Size = new System.Drawing.Size(205, 279);
			this.groupBoxStoredFields.TabIndex = 13;
			this.groupBoxStoredFields.TabStop = false;
			this.groupBoxStoredFields.Text = "Select stored fields per item";
			// 
			// textBoxHelp
			// 
			this.textBoxHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxHelp.Location = new System.Drawing.Point(11, 412);
			this.textBoxHelp.Multiline = true;
			this.textBoxHelp.Name = "textBoxHelp";
			this.textBoxHelp.ReadOnly = true;
			this.textBoxHelp.Size = new System.Drawing.Size(639, 37);
			this.textBoxHelp.TabIndex = 14;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(8, 9);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 15;
			this.label3.Text = "File name:";
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxFileName.Location = new System.Drawing.Point(69, 6);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.ReadOnly = true;
			this.textBoxFileName.Size = new System.Drawing.Size(332, 20);
			this.textBoxFileName.TabIndex = 16;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(407, 9);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(65, 13);
			this.label4.TabIndex = 17;
			this.label4.Text = "Layer name:";
			// 
			// textBoxLayerName
			// 
			this.textBoxLayerName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxLayerName.Location = new System.Drawing.Point(472, 6);
			this.textBoxLayerName.Name = "textBoxLayerName";
			this.textBoxLayerName.ReadOnly = true;
			this.textBoxLayerName.Size = new System.Drawing.Size(92, 20);
			this.textBoxLayerName.TabIndex = 18;
			// 
			// labelLayerColors
			// 
			this.labelLayerColors.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelLayerColors.AutoSize = true;
			this.labelLayerColors.Location = new System.Drawing.Point(407, 34);
			this.labelLayerColors.Name = "labelLayerColors";
			this.labelLayerColors.Size = new System.Drawing.Size(59, 13);
			this.labelLayerColors.TabIndex = 19;
			this.labelLayerColors.Text = "Layer color";
			this.labelLayerColors.Visible = false;
			// 
			// buttonLayerColor
			// 
			this.buttonLayerColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLayerColor.Location = new System.Drawing.Point(472, 28);
			this.buttonLayerColor.Name = "buttonLayerColor";
			this.buttonLayerColor.Size = new System.Drawing.Size(32, 23);
			this.buttonLayerColor.TabIndex = 20;
			this.buttonLayerColor.UseVisualStyleBackColor = true;
			this.buttonLayerColor.Visible = false;
			this.buttonLayerColor.Click += new System.EventHandler(this.buttonLayerColor_Click);
			// 
			// buttonLayerColor2
			// 
			this.buttonLayerColor2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLayerColor2.Location = new System.Drawing.Point(504, 28);
			this.buttonLayerColor2.Name = "buttonLayerColor2";
			this.buttonLayerColor2.Size = new System.Drawing.Size(32, 23);
			this.buttonLayerColor2.TabIndex = 21;
			this.buttonLayerColor2.UseVisualStyleBackColor = true;
			this.buttonLayerColor2.Visible = false;
			this.buttonLayerColor2.Click += new System.EventHandler(this.buttonLayerColor2_Click);
			// 
			// labelBorderColor
			// 
			this.labelBorderColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelBorderColor.AutoSize = true;
			this.labelBorderColor.Location = new System.Drawing.Point(408, 57);
			this.labelBorderColor.Name = "labelBorderColor";
			this.labelBorderColor.Size = new System.Drawing.Size(64, 13);
			this.labelBorderColor.TabIndex = 22;
			this.labelBorderColor.Text = "Border color";
			this.labelBorderColor.Visible = false;
			// 
			// buttonBorderColor
			// 
			this.buttonBorderColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBorderColor.Location = new System.Drawing.Point(472, 54);
			this.buttonBorderColor.Name = "buttonBorderColor";
			this.buttonBorderColor.Size = new System.Drawing.Size(64, 23);
			this.buttonBorderColor.TabIndex = 23;
			this.buttonBorderColor.UseVisualStyleBackColor = true;
			this.buttonBorderColor.Visible = false;
			this.buttonBorderColor.Click += new System.EventHandler(this.buttonBorderColor_Click);
			// 
			// labelLineStrokeWidthField
			// 
			this.labelLineStrokeWidthField.AutoSize = true;
			this.labelLineStrokeWidthField.Location = new System.Drawing.Point(181, 37);
			this.labelLineStrokeWidthField.Name = "labelLineStrokeWidthField";
			this.labelLineStrokeWidthField.Size = new System.Drawing.Size(109, 13);
			this.labelLineStrokeWidthField.TabIndex = 24;
			this.labelLineStrokeWidthField.Text = "Line stroke width field";
			// 
			// comboBoxLineStrokeWidthField
			// 
			this.comboBoxLineStrokeWidthField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLineStrokeWidthField.FormattingEnabled = true;
			this.comboBoxLineStrokeWidthField.Location = new System.Drawing.Point(184, 54);
			this.comboBoxLineStrokeWidthField.Name = "comboBoxLineStrokeWidthField";
			this.comboBoxLineStrokeWidthField.Size = new System.Drawing.Size(121, 21);
			this.comboBoxLineStrokeWidthField.TabIndex = 25;
			// 
			// FieldSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(662, 461);
			this.Controls.Add(this.comboBoxLineStrokeWidthField);
			this.Controls.Add(this.labelLineStrokeWidthField);
			this.Controls.Add(this.buttonBorderColor);
			this.Controls.Add(this.labelBorderColor);
			this.Controls.Add(this.buttonLayerColor2);
			this.Controls.Add(this.buttonLayerColor);
			this.Controls.Add(this.labelLayerColors);
			this.Controls.Add(this.textBoxLayerName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxFileName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxHelp);
			this.Controls.Add(this.groupBoxStoredFields);
			this.Controls.Add(this.groupBoxSelectStoredItems);
			this.Controls.Add(this.labelCountryNameField);
			this.Controls.Add(this.comboBoxCountryNameField);
			this.Controls.Add(this.comboBoxPopulationField);
			this.Controls.Add(this.labelPopulationField);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.comboBoxItemFieldName);
			this.Controls.Add(this.label1);
			this.Name = "FieldSelector";
			this.ShowIcon = false;
			this.Text = "Select name field and stored items";
			this.groupBoxSelectStoredItems.ResumeLayout(false);
			this.groupBoxSelectStoredItems.PerformLayout();
			this.groupBoxStoredFields.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Call this before the user interacts with the form. When the list is empty, no control is
		/// filled and the item list stays empty.
		/// </summary>
		internal void SetRecords(List<SHPRecord> records)
		{
			m_records = records;

			if( m_records.Count > 0 )
			{
				// Only the first record's keys are read, so every list assumes each record has the
				// same field layout.
				string [] comboBoxContents = m_records[0].Keys.ToArray();
				this.checkedListBoxStoredFields.Items.AddRange(comboBoxContents);

				this.comboBoxItemFieldName.Items.AddRange(comboBoxContents);
				// ComboBox throws if this index is below -1 or not less than the number of keys. A
				// change here raises SelectedIndexChanged, which builds the item list.
				this.comboBoxItemFieldName.SelectedIndex = m_iNameField;

				// The "---" placeholder sits at index 0 of the three optional combos, so entry i
				// refers to field i-1.
				const string strNoValue = "---";
				this.comboBoxPopulationField.Items.Add(strNoValue);
				this.comboBoxPopulationField.Items.AddRange(comboBoxContents);				
				// Starts with no selection, so the matching getter returns -1 until the user picks
				// something.
				this.comboBoxPopulationField.SelectedIndex = -1;

				this.comboBoxCountryNameField.Items.Add(strNoValue);
				this.comboBoxCountryNameField.Items.AddRange(comboBoxContents);
				this.comboBoxCountryNameField.SelectedIndex = -1;

				this.comboBoxLineStrokeWidthField.Items.Add(strNoValue);
				this.comboBoxLineStrokeWidthField.Items.AddRange(comboBoxContents);
				this.comboBoxLineStrokeWidthField.SelectedIndex = -1;
			}

			// Rebuilds the item list even when the assignment above raised no change event, for
			// example when the index was already -1.
			comboBoxItemFieldName_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Returns the index straight from the combo box, because this list has no placeholder. It
		/// returns -1 when nothing is selected.
		/// </summary>
		internal int GeItemNameField()
		{
			return this.comboBoxItemFieldName.SelectedIndex;
		}

		/// <summary>
		/// Subtracts 1 for the placeholder. Picking "---" (index 0) gives -1, and picking the entry
		/// at index 3 gives field 2.
		/// </summary>
		internal int GetPopulationField()
		{
			if( this.comboBoxPopulationField.SelectedItem != null )
				return this.comboBoxPopulationField.SelectedIndex - 1;
			else
				return -1;
		}

		internal int GetCountryNameField()
		{
			if( this.comboBoxCountryNameField.SelectedItem != null )
				return this.comboBoxCountryNameField.SelectedIndex - 1;
			else
				return -1;
		}

		/// <summary>
		/// Looks up the chosen field's position in the first record's keys and uses that position
		/// for every record. Each item shows that record's decoded value. Rebuilding the list drops
		/// all check marks.
		/// </summary>
		private void comboBoxItemFieldName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( m_records != null && m_records.Count > 0 )
			{
				List<string> items = new List<string>(m_records.Count);

				// Without a selection, the existing item list is left unchanged.
				if( this.comboBoxItemFieldName.SelectedItem == null )
					return;
				string field = this.comboBoxItemFieldName.SelectedItem.ToString();
				var keys = m_records[0].Keys;
				int indexField = -1;
				for( int k = 0; k < keys.Count; ++k )
				{
					if( keys[k] == field )
					{
						indexField = k;
						break;
					}
				}
				if( indexField < 0 )
					return;

				for( int i = 0; i < m_records.Count; ++i )
				{
					items.Add(m_enc.GetString(m_records[i].ValuesRaw[indexField]));
				}

				this.checkedListBoxStoredItems.Items.Clear();
				this.checkedListBoxStoredItems.Items.AddRange(items.ToArray());
				this.m_bAllCountriesSelected = false;
			}
		}

		/// <summary>
		/// Checks every item on the first click and unchecks every item on the next. This holds no
		/// matter which items were checked by hand in between.
		/// </summary>
		private void buttonToggleAllCountries_Click(object sender, System.EventArgs e)
		{
			for( int i = 0; i < this.checkedListBoxStoredItems.Items.Count; ++i )
			{
				checkedListBoxStoredItems.SetItemChecked(i, !m_bAllCountriesSelected);
			}
			m_bAllCountriesSelected = !m_bAllCountriesSelected;
		}

		// helper for filtering
		private void buttonSelectItemFilter_Click(object sender, EventArgs e)
		{
			// The filter list shows strings of the form field = 'value' for display only. The
			// check marks are computed directly from the records.
			ItemFilter iselector = new ItemFilter();
			iselector.SetRecords(m_records);
			if( iselector.ShowDialog() == DialogResult.OK )
			{
				List<string> selIt = iselector.GetCheckedItems();
				string field = iselector.GetItemField();
				
				this.listBoxItemSelectionFilters.Items.Clear();
				for( int i = 0; i < selIt.Count; ++i )
				{
					this.listBoxItemSelectionFilters.Items.Add(field + " = '" + selIt[i] + "'");
				}

				// set areas checked
				this.checkedListBoxStoredItems.ClearSelected();
				// Clears all checks first, so only records that match the filter end up checked.
				for( int i = 0; i < this.checkedListBoxStoredItems.Items.Count; ++i )
					this.checkedListBoxStoredItems.SetItemChecked(i, false);
				bool bInverted = this.checkBoxInvertedFilter.Checked;
				// Item and record indices line up because the item list holds one entry per
				// record. With field F and selected values {A}, a record whose F value is A is
				// checked. When inverted, the records whose F value is not A are checked instead.
				// When inverted, a record is checked if its value differs from at least one
				// selected value.
				for( int recIndex = 0; recIndex < this.checkedListBoxStoredItems.Items.Count; ++recIndex )
				{
					foreach( string item in selIt )
					{
						var keys = m_records[recIndex].Keys;
						for( int k = 0; k < keys.Count; ++k )
						{
							if( !bInverted )
							{
								if( keys[k] == field && m_enc.GetString(m_records[recIndex].ValuesRaw[k]) == item )
								{
									this.checkedListBoxStoredItems.SetItemChecked(recIndex, true);
								}
							}
							else
							{
								if( keys[k] == field && m_enc.GetString(m_records[recIndex].ValuesRaw[k]) != item )
								{
									this.checkedListBoxStoredItems.SetItemChecked(recIndex, true);
								}
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Flips each existing check mark immediately. The box's state is also read the next time a
		/// filter is applied.
		/// </summary>
		private void checkBoxInvertedFilter_CheckedChanged(object sender, EventArgs e)
		{
			// invert the current check states
			for( int i = 0; i < this.checkedListBoxStoredItems.Items.Count; ++i )
			{
				this.checkedListBoxStoredItems.SetItemChecked(i, !this.checkedListBoxStoredItems.GetItemChecked(i));
			}
		}

		/// <summary>
		/// Indices refer to the stored-fields list, which matches the positions in the first
		/// record's keys. They come in the order CheckedIndices yields them.
		/// </summary>
		internal List<int> GetCheckedFields()
		{
			List<int> checkedFields = new List<int>();
			foreach( int item in this.checkedListBoxStoredFields.CheckedIndices )
			{
				checkedFields.Add(item);
			}

			return checkedFields;
		}

		/// <summary>
		/// Scans every item, so the returned record indices are in ascending order.
		/// </summary>
		internal List<int> GetCheckedItems()
		{
			List<int> checkedItems = new List<int>(this.checkedListBoxStoredItems.CheckedIndices.Count);
			for( int i = 0, length = this.checkedListBoxStoredItems.Items.Count; i < length; ++i )
			{
				if( this.checkedListBoxStoredItems.GetItemChecked(i) )
					checkedItems.Add(i);
			}

			return checkedItems;
		}

		/// <summary>
		/// Returns the button's background as ARGB. This is its starting colour until the user
		/// picks one in the dialog.
		/// </summary>
		internal int GetLayerColor()
		{
			return this.buttonLayerColor.BackColor.ToArgb();
		}

		internal int GetLayerColor2()
		{
			return this.buttonLayerColor2.BackColor.ToArgb();
		}

		internal int GetBorderColor()
		{
			return this.buttonBorderColor.BackColor.ToArgb();
		}

		/// <summary>
		/// The dialog instance is shared, so it opens on the colour last chosen for any of the
		/// three buttons. Cancel leaves the button unchanged.
		/// </summary>
		private void buttonLayerColor_Click(object sender, EventArgs e)
		{
			if( colorDialog1.ShowDialog() == DialogResult.OK )
			{
				buttonLayerColor.BackColor = colorDialog1.Color;
			}
		}

		private void buttonLayerColor2_Click(object sender, EventArgs e)
		{
			if( colorDialog1.ShowDialog() == DialogResult.OK )
			{
				buttonLayerColor2.BackColor = colorDialog1.Color;
			}		
		}

		private void buttonBorderColor_Click(object sender, EventArgs e)
		{
			if( colorDialog1.ShowDialog() == DialogResult.OK )
			{
				buttonBorderColor.BackColor = colorDialog1.Color;
			}
		}

		/// <summary>
		/// Uses the same placeholder offset as the population and country getters. Picking "---"
		/// gives -1.
		/// </summary>
		internal int GetLineStrokeWidthFieldIndex()
		{
			if( this.comboBoxLineStrokeWidthField.SelectedItem != null )
				return this.comboBoxLineStrokeWidthField.SelectedIndex - 1;
			else
				return -1;
		}
	}
}
