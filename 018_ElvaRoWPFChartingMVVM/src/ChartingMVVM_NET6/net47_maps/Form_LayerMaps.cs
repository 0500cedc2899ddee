/*
 * Keeps four list boxes (file path, version, layer type, modified flag) as parallel columns, where
 * row i of each describes one map file. Every add, delete, move and selection change works on all
 * four at the same index, so the rows stay aligned. After OK, a caller reads the columns back
 * through fileList, versionList, layerTypeList, lastModifiedIndex, mapDllPath and savedMapPath.
 * lastModifiedArray mirrors the modified column as bools. Layer types are edited in place by
 * laying the hidden combo box over the clicked row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartingMVVM_NET6.net47_maps
{
	partial class Form_LayerMaps : System.Windows.Forms.Form
	{
		/// <summary>
		/// Row whose layer type the combo box is editing; set on the list click and read when the
		/// combo selection changes, so the new type goes to that row.
		/// </summary>
		private int movingIndex;
		/// <summary>
		/// Kept in the same order and length as lastModified_listBox; the click handler leaves at
		/// most one entry true.
		/// </summary>
		internal List<bool> lastModifiedArray;
		/// <summary>
		/// Assigned only when OK is pressed with the save box checked and a non-empty path;
		/// otherwise it keeps its default null.
		/// </summary>
		internal string savedMapPath;

		private ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] layerType =
			new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] {
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.City,
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake,
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land,
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River,
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road,
																	 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other};
		/// <summary>
		/// These texts must match LayerType member names, because layerTypeList turns them back
		/// into enum values with Enum.Parse.
		/// </summary>
		private String[] arrayLayerNames = new String[] { "City", "Lake", "Land", "River", "Road", "Other" };

		#region Methods
		public Form_LayerMaps()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Add type names to layer type combo box
			//
			comboBox_layerType.Items.AddRange((object[])this.arrayLayerNames);
			lastModifiedArray = new List<bool>();
		}
		/// <summary>
		/// Single-file mode: Add and Delete are hidden and one row is seeded with version "1", type
		/// City (arrayLayerNames[0]) and modified false.
		/// </summary>
		public Form_LayerMaps(String filename)
		{
			layerType = new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] {
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.City,
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake,
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land,
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River,
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road,
															 ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other};
			arrayLayerNames = new String[] { "City", "Lake", "Land", "River", "Road", "Other" };
			InitializeComponent();
			comboBox_layerType.Items.AddRange((object[])this.arrayLayerNames);
			btn_Add.Enabled = false;
			btn_Add.Visible = false;
			btn_Delete.Enabled = false;
			btn_Delete.Visible = false;
			// Browse moves up into the slot left by the hidden Add button.
			btn_Browse.Top = btn_Add.Top;
			lastModifiedArray = new List<bool>();
			mapPath1_listBox.Items.Add(filename);
			mapVersion_listBox.Items.Add("1");
			mapLayerType_listBox.Items.Add(arrayLayerNames[0]);
			lastModifiedArray.Add(false);
			lastModified_listBox.Items.Add(false);
		}

		/// <summary>
		/// Copies each path row's text in display order; with no rows it returns an empty array.
		/// </summary>
		public String[] fileList()
		{
			String[] retArr = new String[mapPath1_listBox.Items.Count];
			for(int i=0; i<mapPath1_listBox.Items.Count; i++) 
			{
				retArr[i] = mapPath1_listBox.Items[i].ToString();
			}
			return retArr;
		}

		public String[] versionList()
		{
			String[] retArr = new String[mapVersion_listBox.Items.Count];
			for(int i=0; i<mapVersion_listBox.Items.Count; i++) 
			{
				retArr[i] = mapVersion_listBox.Items[i].ToString();
			}
			return retArr;
		}

		/// <summary>
		/// Parses each row's text back into the enum, e.g. "River" gives LayerType.River; text that
		/// names no member makes Enum.Parse throw.
		/// </summary>
		internal ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] layerTypeList()
		{
			ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] retArr = new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[mapLayerType_listBox.Items.Count];
			for(int i=0; i<mapLayerType_listBox.Items.Count; i++) 
			{
				retArr[i] = (ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType)Enum.Parse(typeof(ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType), mapLayerType_listBox.Items[i].ToString());
			}
			return retArr;
		}

	    public string mapDllPath()
	    {
	        return mapDllPath1_textBox.Text;
	    }

		/// <summary>
		/// Index of the first true flag, or -1 when none is set; for flags [false, true, false] it
		/// returns 1.
		/// </summary>
		public int lastModifiedIndex() 
		{
			for(int i=0; i<lastModifiedArray.Count; i++) 
			{
				if(lastModifiedArray[i] == true) 
				{
					return i;
				}
			}
			return -1;
		}

		#endregion Methods

		#region Event Handlers
		/// <summary>
		/// The version label uses the row count after the add, so the third file gets "V3"; new
		/// rows start as City and not modified.
		/// </summary>
		private void btn_Add_Click(object sender, System.EventArgs e)
		{
			if(openFileDialogMap.ShowDialog() == DialogResult.OK)
			{
				mapPath1_listBox.Items.Add(openFileDialogMap.FileName);
				mapVersion_listBox.Items.Add("V"+mapPath1_listBox.Items.Count.ToString());
				mapLayerType_listBox.Items.Add(arrayLayerNames[0]);
				lastModifiedArray.Add(false);
				lastModified_listBox.Items.Add(false);
			}
		}

		/// <summary>
		/// Removes the same index from all four lists and from the flag array, then selects the
		/// previous row. Deleting row 2 of 4 selects row 1; deleting row 0 keeps index 0, which is
		/// now the old row 1.
		/// </summary>
		private void btn_Delete_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = mapPath1_listBox.SelectedIndex;
			if(selectedIndex >= 0)
			{
				mapPath1_listBox.Items.RemoveAt(selectedIndex);
				mapVersion_listBox.Items.RemoveAt(selectedIndex);
				mapLayerType_listBox.Items.RemoveAt(selectedIndex);
				lastModified_listBox.Items.RemoveAt(selectedIndex);
				lastModifiedArray.RemoveAt(selectedIndex);
				if(0 < selectedIndex) 
				{
					selectedIndex--;
				}
				if(0 < mapPath1_listBox.Items.Count) 
				{
					mapPath1_listBox.SelectedIndex = selectedIndex;
					mapVersion_listBox.SelectedIndex = selectedIndex;
					mapLayerType_listBox.SelectedIndex = selectedIndex;
					lastModified_listBox.SelectedIndex = selectedIndex;
				}
			}
		}

		/// <summary>
		/// The scroll bar works as an up/down stepper: a negative value moves the selected row up
		/// one place and a positive value moves it down. The value is reset to 0 at the end so the
		/// next click changes it again, and the early return absorbs the event raised by that
		/// reset.
		/// </summary>
		private void Move_HScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			if(Move_HScrollBar.Value == 0) 
			{
				return;
			}
			if(mapPath1_listBox.SelectedItem != null) 
			{
				if(Move_HScrollBar.Value < 0) 
				{
					int index = mapPath1_listBox.SelectedIndex;
					if(0 < index) 
					{
						// Inserts a copy above, which pushes the original to index+1 where it is
						// removed. For index 2: insert at 1, the original shifts to 3, and 3 is
						// removed.
						mapPath1_listBox.Items.Insert(index-1, mapPath1_listBox.Items[index]);
						mapPath1_listBox.Items.RemoveAt(index+1);
						mapVersion_listBox.Items.Insert(index-1, mapVersion_listBox.Items[index]);
						mapVersion_listBox.Items.RemoveAt(index+1);
						mapLayerType_listBox.Items.Insert(index-1, mapLayerType_listBox.Items[index]);
						mapLayerType_listBox.Items.RemoveAt(index+1);
						lastModified_listBox.Items.Insert(index-1, lastModified_listBox.Items[index]);
						lastModified_listBox.Items.RemoveAt(index+1);
						lastModifiedArray.Insert(index-1, lastModifiedArray[index]);
						lastModifiedArray.RemoveAt(index+1);
						// Setting the path list's selection raises its SelectedIndexChanged
						// handler, which also moves the layer type selection.
						mapPath1_listBox.SelectedIndex = index-1;
						mapVersion_listBox.SelectedIndex = index-1;
						lastModified_listBox.SelectedIndex = index-1;
					}
				} 
				else if(0 < Move_HScrollBar.Value) 
				{
					int index = mapPath1_listBox.SelectedIndex;
					if(index < mapPath1_listBox.Items.Count -1) 
					{
						// Inserts after the next row, then removes the original, which is still at
						// index. For index 1 of 4: insert at 3, remove 1, and the row ends at 2.
						mapPath1_listBox.Items.Insert(index+2, mapPath1_listBox.Items[index]);
						mapPath1_listBox.Items.RemoveAt(index);
						mapVersion_listBox.Items.Insert(index+2, mapVersion_listBox.Items[index]);
						mapVersion_listBox.Items.RemoveAt(index);
						mapLayerType_listBox.Items.Insert(index+2, mapLayerType_listBox.Items[index]);
						mapLayerType_listBox.Items.RemoveAt(index);
						lastModified_listBox.Items.Insert(index+2, lastModified_listBox.Items[index]);
						lastModified_listBox.Items.RemoveAt(index);
						lastModifiedArray.Insert(index+2, lastModifiedArray[index]);
						lastModifiedArray.RemoveAt(index);
						mapPath1_listBox.SelectedIndex = index+1;
						mapVersion_listBox.SelectedIndex = index+1;
						lastModified_listBox.SelectedIndex = index+1;
					}
				}
			}
			else
			{
				// With nothing selected, a step up selects the last row and a step down selects
				// the first.
				if(0 < mapPath1_listBox.Items.Count)
				{
					if(Move_HScrollBar.Value < 0) 
					{
						int i = mapPath1_listBox.Items.Count-1;
						mapPath1_listBox.SelectedIndex = i;
						mapVersion_listBox.SelectedIndex = i;
						mapLayerType_listBox.SelectedIndex = i;
						lastModified_listBox.SelectedIndex = i;
					}
					else
					{
						mapPath1_listBox.SelectedIndex = 0;
						mapVersion_listBox.SelectedIndex = 0;
						mapLayerType_listBox.SelectedIndex = 0;
						lastModified_listBox.SelectedIndex = 0;
					}
				}
			}
			Move_HScrollBar.Value = 0;
		}

		/// <summary>
		/// Renames the selected version entry through PathNameForm. With no selection the last row
		/// is chosen, which also syncs the other columns through the version list's handler.
		/// </summary>
		private void btn_Browse_Click(object sender, System.EventArgs e)
		{
			if(mapVersion_listBox.Items.Count == 0)
			{
				return;
			}
			if(mapVersion_listBox.SelectedIndex < 0)
			{
				mapVersion_listBox.SelectedIndex = mapVersion_listBox.Items.Count - 1;
			}
			ElvaRo.WPF.ChartingMVVM.Maps.PathNameForm form_version = new ElvaRo.WPF.ChartingMVVM.Maps.PathNameForm(mapVersion_listBox.SelectedItem.ToString());
			if(form_version.ShowDialog() == DialogResult.OK)
			{
				mapVersion_listBox.Items[mapVersion_listBox.SelectedIndex] = form_version.GetName();
			}
		}
		
		/// <summary>
		/// Mirrors the path list selection onto the other three columns; -1 (cleared selection) is
		/// ignored.
		/// </summary>
		private void listBox_fileList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int selectedIndex = mapPath1_listBox.SelectedIndex;
			if(selectedIndex < 0) 
			{
				return;
			}
			mapVersion_listBox.SelectedIndex = selectedIndex;
			mapLayerType_listBox.SelectedIndex = selectedIndex;
			lastModified_listBox.SelectedIndex = selectedIndex;
		}

		private void mapVersion_listBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int ind = mapVersion_listBox.SelectedIndex;
			if(ind < 0) 
			{
				return;
			}
			mapPath1_listBox.SelectedIndex = ind;
			mapLayerType_listBox.SelectedIndex = ind;
			lastModified_listBox.SelectedIndex = ind;
		}

		/// <summary>
		/// Lays the combo box over the clicked row. Offsetting by the list's Location turns the
		/// item rectangle from list coordinates into form coordinates. Clearing the combo selection
		/// makes any choice, even the current type, raise SelectedIndexChanged.
		/// </summary>
		private void mapLayerType_listBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			movingIndex = mapLayerType_listBox.SelectedIndex;
			if(movingIndex < 0) { return; }
			System.Drawing.Rectangle rect = mapLayerType_listBox.GetItemRectangle(movingIndex);
			rect.Offset(mapLayerType_listBox.Location);
			comboBox_layerType.Location = rect.Location;
			comboBox_layerType.Size = rect.Size;
			comboBox_layerType.SelectedIndex = -1;
			comboBox_layerType.Show();
		}

		private void comboBox_layerType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Skips the -1 set when the combo box is opened.
			if(comboBox_layerType.SelectedIndex < 0) { return; }
			mapLayerType_listBox.Items[movingIndex] = this.comboBox_layerType.SelectedItem.ToString();
			comboBox_layerType.Hide();
		}

		/// <summary>
		/// Toggles the clicked flag and clears all others, then rewrites every display row. With
		/// flags [true, false], a click on row 1 gives [false, true]; a second click gives [false,
		/// false].
		/// </summary>
		private void lastModified_listBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int selectedIndex = lastModified_listBox.SelectedIndex;
			if(selectedIndex < 0 || lastModifiedArray.Count <= selectedIndex) 
			{
				return;
			}
			lastModifiedArray[selectedIndex] = !lastModifiedArray[selectedIndex];
			for(int i=0; i<lastModifiedArray.Count; i++) 
			{
				if(i != selectedIndex) 
				{
					lastModifiedArray[i] = false;
				}
				lastModified_listBox.Items[i] = lastModifiedArray[i];
			}
		}

		private void button_mapSave_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog op = new OpenFileDialog();
			op.Filter = "Dynamic link library(*.dll;*.exe)|*.dll;*.exe|All files (*.*)|*.*";
			op.Title = "Select file to save map...";
			// Allows naming a file that does not exist yet, while its folder must exist; a chosen
			// file also ticks the save box.
			op.CheckFileExists = false;
			op.CheckPathExists = true;
			op.FileName = "SaveMap.exe";
			if(op.ShowDialog() == DialogResult.OK) 
			{
				textBox_mapSave.Text = op.FileName;
				checkBox_mapSave.Checked = true;
			}
		}

		/// <summary>
		/// When saving is requested, an empty path keeps the form open and focuses the box. Setting
		/// DialogResult closes the modal form with OK.
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			if(checkBox_mapSave.Checked) 
			{
				if(textBox_mapSave.Text.Length < 1)
				{
					MessageBox.Show("Cannot save map, select path!", "Save map");
					textBox_mapSave.Focus();
					return;
				}
				savedMapPath = textBox_mapSave.Text;
			}
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
        
		#endregion Event Handlers

		#region Disposing

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the designer's component container.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Disposing;
	}//class
}//namespace
