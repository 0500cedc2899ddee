/*
 * Lets the user set up one map layer from shape-file attribute rows: which field names each area,
 * which areas and descriptions are checked, which fields supply item, colour and width values, and
 * which colours to use. The constructor uses the layer type to hide the controls that type does
 * not use and to set the hint text. SetAndFillLayerListData must then be called to load the rows,
 * because every list and combo is filled from it. The caller reads the results through the Get
 * methods once the dialog closes. The shared items list ties the area list's positions to the row
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.Text;
using System.Drawing;

namespace Maps_WPF_2D_CS
{
    internal partial class layerform : Form
    {
        /// <summary>
        /// Rows handed in by SetAndFillLayerListData; the first row's rows list is used as the
        /// field names, and area list index i is row i.
        /// </summary>
        private List<ShapeFileReader.Row> items;
        private int selectedLayerIndex = -1;
        [NonSerialized]
        private Encoding encoding = Encoding.UTF8;
        /// <summary>
        /// Toggle state for the All button; false means the next click checks every area.
        /// </summary>
        private bool selectAllChecked;

        /// <param name="selectedLayerIndex">the index of selected fieldname</param>
        public layerform(MapLayer.LayerType layertype, string areatypename, string areaname, int selectedLayerIndex)
        {
            InitializeComponent();
            this.labelareatype.Text = areatypename;
            this.labelarea.Text = areaname;
            this.selectedLayerIndex = selectedLayerIndex;

            // Layer types not listed here keep every field control visible.
            switch (layertype)
            {
                case MapLayer.LayerType.City:
                    labelareaitem.Visible = false;
                    comboareaitem.Visible = false;
                    break;
                case MapLayer.LayerType.Road:
                case MapLayer.LayerType.River:
                    labelcolorfield.Visible = false;
                    comboareacolor.Visible = false;
                    labelwidthfield.Visible = false;
                    combowidthfield.Visible = false;
                    break;
                case MapLayer.LayerType.Lake:
                    labelcolorfield.Visible = false;
                    comboareacolor.Visible = false;
                    labelwidthfield.Visible = false;
                    combowidthfield.Visible = false;
                    labelareaitem.Visible = false;
                    comboareaitem.Visible = false;
                    break;
                case MapLayer.LayerType.Land:
                    labelareaitem.Visible = false;
                    comboareaitem.Visible = false;
                    labelcolorfield.Visible = false;
                    comboareacolor.Visible = false;
                    break;
            }
            
            if (layertype == MapLayer.LayerType.Land || layertype == MapLayer.LayerType.Lake)
            {
                this.textBoxhint.Text =  "In map:   "+
                "\r\n   Fill color fields are added here after map and arealayout is initiated";
                this.toolTip.SetToolTip(this.comboareacolor, "Description values to be shown with status values" );
            }
            else
            if (layertype == MapLayer.LayerType.City)
            {
                this.textBoxhint.Text = "It is recommended to select an area content data (NameFields) in the OpenMap-dialog" +
                                        "\r\nColouring and showing will then be possible for only a selected subset of Areas and colour each different" +
                                        "\r\n    For example:        capital-city";
                this.toolTip.SetToolTip(this.comboareacolor, "Description values to be shown with status values");
            }
            else
            {
                this.textBoxhint.Text = "It is recommended to select an area content data (NameFields) in the OpenMap-dialog";
                this.toolTip.SetToolTip(this.comboareacolor, "Numeric values used for filling colour of areas containing shapes with status");
            }

            //Default colours
            this.cdColorDialog.CustomColors = new int[] { 0x8cc6c6, 0x58abab, 0xff8000, 0xc08000 };
        }

        /// <summary>
        /// Must be called before the dialog is used. With an empty list nothing is added and the
        /// change handler returns at once.
        /// </summary>
        internal void SetAndFillLayerListData(List<ShapeFileReader.Row> areadata)
        {
            this.items = areadata;

            if (0 < areadata.Count)
            {
                string[] strs = areadata[0].rows.ToArray();

                this.checklistboxitems.Items.AddRange(strs);
                this.comboAreaType.Items.AddRange(strs);
                // Throws if selectedLayerIndex is not -1 and not a valid index in the loaded field
                // names.
                this.comboAreaType.SelectedIndex = selectedLayerIndex;

                string nulls = "<"+"Not used"+">";
                // Because "<Not used>" sits at index 0, the getters subtract 1: picking it gives
                // -1, and picking combo index 3 gives field index 2.
                this.comboareaitem.Items.Add(nulls); // null choice first
                this.comboareaitem.Items.AddRange(strs);
                this.comboareaitem.SelectedIndex = -1;

                this.comboareacolor.Items.Add(nulls); // null choice first
                this.comboareacolor.Items.AddRange(strs);
                this.comboareacolor.SelectedIndex = -1;

                this.combowidthfield.Items.Add(nulls); // null choice first
                this.combowidthfield.Items.AddRange(strs);
                this.combowidthfield.SelectedIndex = -1;
            }
            // Fills the area list even when setting SelectedIndex above raised no change event,
            // for example when the index stayed -1.
            comboAreaType_SelectedIndexChanged(null, null);
        }

        internal int GetSelectedLayerIndex()
        {
            return this.comboAreaType.SelectedIndex;
        }
        /// <summary>
        /// Gives the field index, or -1 when nothing or "&lt;Not used&gt;" is chosen.
        /// </summary>
        internal int GetSelectedAreaItem()
        {
            if (comboareaitem.SelectedItem != null)
                return comboareaitem.SelectedIndex - 1;
            return -1;
        }

        /// <summary>
        /// Positions of the checked field names in the first row's name list.
        /// </summary>
        internal List<int> GetSelectedItemIndices()
        {
            List<int> result = new List<int>();

            foreach (int idx in checklistboxitems.CheckedIndices)
                result.Add(idx);

            return result;
        }

        /// <summary>
        /// Checked area indices in ascending order; these are also indices into the rows passed to
        /// SetAndFillLayerListData.
        /// </summary>
        internal List<int> GetSelectedDescriptios()
        {
            List<int> result = new List<int>(checkedlistboxAreas.CheckedIndices.Count);
            int count = checkedlistboxAreas.Items.Count;

            for (int i = 0; i < count; i++)
            {
                if (checkedlistboxAreas.GetItemChecked(i))
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        /// Each colour button's BackColor stores the colour picked for it, so these getters return
        /// whatever the button currently shows.
        /// </summary>
        internal int GetLineColorByArgb()
        {
            return buttonChangeLineColor.BackColor.ToArgb();
        }
        internal int GetFillColorByArgb()
        {
            return buttonChangeFillColor.BackColor.ToArgb();
        }
        internal int GetFillColorForNullAreaByArgb()
        {
            return buttonNullAreaColor.BackColor.ToArgb();
        }
        internal int GetSelectedAreaColor()
        {
            if (comboareacolor.SelectedItem != null)
                return comboareacolor.SelectedIndex - 1;
            return -1;
        }

        /// <summary>
        /// Rebuilds the area list from one column. For example, if the chosen name is at position 2
        /// of the first row, every row's third byte record is decoded and listed in row order.
        /// </summary>
        private void comboAreaType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((items != null) && (0 < items.Count))
            {
                List<string> areas = new List<string>(items.Count);
                if (comboAreaType.SelectedItem == null)
                    return;
                string selected = comboAreaType.SelectedItem.ToString();
                int selectedindex = -1;

                // Finds the first position with a matching name; if no name matches, the list
                // keeps its old contents.
                for (int i = 0; i < items[0].rows.Count; i++)
                {
                    if (items[0].rows[i] == selected)
                    {
                        selectedindex = i;
                        break;
                    }
                }

                if (selectedindex < 0)
                    return;

                for (int i = 0; i < items.Count; i++)
                {
                    areas.Add(encoding.GetString(items[i].bytesRecords[selectedindex]));
                }

                this.checkedlistboxAreas.Items.Clear();
                this.checkedlistboxAreas.Items.AddRange(areas.ToArray());
                // The new list starts unchecked, so the next All click checks everything.
                this.selectAllChecked = false;
            }
        }

        /// <summary>
        /// Alternates between checking and unchecking every area.
        /// </summary>
        private void buttonall_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.checkedlistboxAreas.Items.Count; i++)
            {
                checkedlistboxAreas.SetItemChecked(i, !selectAllChecked);
            }
            selectAllChecked = !selectAllChecked;
        }

        /// <summary>
        /// Opens the value filter and checks each area whose value in the chosen field matches the
        /// picked values.
        /// </summary>
        private void buttonselectdescription_Click(object sender, EventArgs e)
        {
            FieldValueFilterForm selectform = new FieldValueFilterForm();
            selectform.SetRecords(this.items);

            if (selectform.ShowDialog()==DialogResult.OK)
            {
                List<string> descriptions = selectform.GetCheckedValues();
                string descriptionname = selectform.GetSelectedField();

                listboxcolordescritions.Items.Clear();

                for (int i = 0; i < descriptions.Count; i++)
                {
                    listboxcolordescritions.Items.Add(descriptionname + " = " + descriptions[i] + "  ");
                }

                // Clears only the selection highlight; existing check marks stay, and the loop
                // below only adds checks.
                this.checkedlistboxAreas.ClearSelected();
                // The Invert box's state chooses between equality and inequality matching.
                bool switchitem = this.invertmatch.Checked;

                for (int i = 0; i < this.checkedlistboxAreas.Items.Count; i++)
                {
                    foreach (string str in descriptions)
                    {
                        // Scans row i's field names for the chosen field; this assumes area index
                        // i and row i refer to the same record.
                        for (int j = 0; j < items[i].rows.Count; j++)
                        {
                            if (!switchitem)
                            {
                                if ((items[i].rows[j] == descriptionname) &&
                                   (encoding.GetString(items[i].bytesRecords[j]) == str))
                                    checkedlistboxAreas.SetItemChecked(i, true);
                            }
                            else
                            {
                                // Checks the row if its value differs from any one picked value.
                                // With picked values A and B, a row holding A differs from B and
                                // so is checked.
                                if ((items[i].rows[j] == descriptionname) &&
                                    (encoding.GetString(items[i].bytesRecords[j]) != str))
                                    checkedlistboxAreas.SetItemChecked(i, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wired to the Invert box's CheckedChanged event, so every toggle of the box flips every
        /// area's check mark.
        /// </summary>
        private void buttoninvert_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.checkedlistboxAreas.Items.Count; i++)
            {
                this.checkedlistboxAreas.SetItemChecked(i, !this.checkedlistboxAreas.GetItemChecked(i));
            }
        }

        /// <summary>
        /// The colour dialog is shared by all three buttons, so it opens on the last colour chosen
        /// and keeps the custom colours set in the constructor.
        /// </summary>
        private void buttonChangeLineColor_Click(object sender, EventArgs e)
        {
            if (this.cdColorDialog.ShowDialog() == DialogResult.OK)
            {
                buttonChangeLineColor.BackColor = this.cdColorDialog.Color;
            }
        }

        private void buttonChangeFillColor_Click(object sender, EventArgs e)
        {
            if (this.cdColorDialog.ShowDialog() == DialogResult.OK)
            {
                buttonChangeFillColor.BackColor = this.cdColorDialog.Color;
            }
        }

        private void buttonNullAreaColor_Click(object sender, EventArgs e)
        {
            if (this.cdColorDialog.ShowDialog() == DialogResult.OK)
            {
                buttonNullAreaColor.BackColor = this.cdColorDialog.Color;
            }
        }


        /// <summary>
        /// Gives the width field index, or -1 when nothing or "&lt;Not used&gt;" is chosen.
        /// </summary>
        internal int GetSelectedRowWidth()
        {
            if (combowidthfield.SelectedItem != null)
                return combowidthfield.SelectedIndex - 1;
            return -1;
        }

    }
}
