/*
 * A dialog for choosing one field of shapefile records and picking some of that field's values.
 * SetRecords fills the field list from the first record's names and selects the first field. The
 * selection handler decodes that field from every record as UTF-8, sorts the values, drops
 * duplicates and lists them with check boxes. The caller reads back the chosen field and the
 * checked values.
 */
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;

    internal class FieldValueFilterForm : Form
    {
        [NonSerialized] private Encoding encode = System.Text.Encoding.UTF8;

        private List<ShapeFileReader.Row> records;
        private IContainer components = null;
        private System.Windows.Forms.ComboBox comboBoxFields;
        private System.Windows.Forms.Label labelFields;
        private System.Windows.Forms.CheckedListBox checkedListBoxValues;
        private System.Windows.Forms.Label labelValues;
        private System.Windows.Forms.Button buttonOk;
        
        public FieldValueFilterForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting SelectedIndex to 0 fires the selection handler wired in InitializeComponent,
        /// which already loads the values. The explicit call afterwards reloads them and also runs
        /// when the list is empty, where it changes nothing.
        /// </summary>
        internal void SetRecords(List<ShapeFileReader.Row> recordList)
        {
            records = recordList;
            if (0 < recordList.Count)
            {
                List<String> aTemporaryList = new List<string>();
                aTemporaryList.AddRange(recordList[0].rows);

                int        iCount  = aTemporaryList.Count;
                object[] anObjects = new object[iCount];
                for (int i = 0; i < iCount; i++)
                {
                    anObjects[i] = aTemporaryList[i];
                }

                this.comboBoxFields.Items.AddRange(anObjects);
                this.comboBoxFields.SelectedIndex = 0;
            }

            ComboBoxFields_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Returns the checked values as strings in list order, which is sorted order; with nothing
        /// checked the list is empty.
        /// </summary>
        internal List<string> GetCheckedValues()
        {
            List<string> aValues = new List<string>();

            foreach (int iChecked in this.checkedListBoxValues.CheckedIndices)
            {
                aValues.Add(this.checkedListBoxValues.Items[iChecked].ToString());
            }
            return aValues;
        }

        /// <summary>
        /// Needs a selected field whenever records exist. It returns without changing the list if
        /// that field name is not among the first record's names.
        /// </summary>
        private void ComboBoxFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (records != null && 0 < records.Count)
            {
                int        iCount = records.Count;
                List<string> aValues = new List<string>(iCount);
                string     aField = this.comboBoxFields.SelectedItem.ToString();

                int     iField = -1;
                for (int i     = 0; i < records[0].rows.Count; i++)
                {
                    if (records[0].rows[i] == aField)
                    {
                        iField = i;

                        break;
                    }
                }

                if (iField < 0)
                {
                    return;
                }

                for (int i = 0; i < iCount; i++)
                {
                    // Each record's raw bytes for the chosen field are decoded with UTF-8.
                    aValues.Add(this.encode.GetString(records[i].bytesRecords[iField]));
                }

                aValues.Sort();

                // After sorting, equal values are adjacent, so each run is reduced to one. iCount
                // shrinks with every removal to track the list's length. For example,
                // ["a","a","b"]: at i=0 the second "a" is removed, iCount becomes 2, and the loop
                // ends with ["a","b"].
                for (int            i  = 0; i < iCount - 1; i++)
                {
                    int             i2 = i + 1;
                    for (string aValue = aValues[i]; i2 < iCount && aValue == aValues[i2]; iCount--)
                    {
                        aValues.RemoveAt(i2);
                    }
                }

                this.checkedListBoxValues.Items.Clear();
                this.checkedListBoxValues.Items.AddRange(aValues.ToArray());
            }
        }

        /// <summary>
        /// Needs a selected item; SetRecords selects the first field whenever there is at least one
        /// record.
        /// </summary>
        internal string GetSelectedField()
        {
            return this.comboBoxFields.SelectedItem.ToString();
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
            this.comboBoxFields = new System.Windows.Forms.ComboBox();
            this.labelFields = new System.Windows.Forms.Label();
            this.checkedListBoxValues = new System.Windows.Forms.CheckedListBox();
            this.labelValues = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxFields
            // 
            this.comboBoxFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFields.FormattingEnabled = true;
            this.comboBoxFields.Location = new System.Drawing.Point(15, 26);
            this.comboBoxFields.Name = jjkxj.mudtt(67325);
            this.comboBoxFields.Size = new System.Drawing.Size(142, 21);
            this.comboBoxFields.TabIndex = 3;
            this.comboBoxFields.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFields_SelectedIndexChanged);
            // 
            // labelFields
            // 
            this.labelFields.AutoSize = true;
            this.labelFields.Location = new System.Drawing.Point(12, 9);
            this.labelFields.Name = jjkxj.mudtt(67267);
            this.labelFields.Size = new System.Drawing.Size(29, 13);
            this.labelFields.TabIndex = 2;
            this.labelFields.Text = jjkxj.mudtt(67932);
            // 
            // checkedListBoxValues
            // 
            this.checkedListBoxValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxValues.CheckOnClick = true;
            this.checkedListBoxValues.FormattingEnabled = true;
            this.checkedListBoxValues.Location = new System.Drawing.Point(15, 83);
            this.checkedListBoxValues.Name = jjkxj.mudtt(67601);
            this.checkedListBoxValues.Size = new System.Drawing.Size(278, 154);
            this.checkedListBoxValues.TabIndex = 4;
            // 
            // labelValues
            // 
            this.labelValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelValues.AutoSize = true;
            this.labelValues.Location = new System.Drawing.Point(12, 64);
            this.labelValues.Name = jjkxj.mudtt(67707);
            this.labelValues.Size = new System.Drawing.Size(39, 13);
            this.labelValues.TabIndex = 5;
            this.labelValues.Text = jjkxj.mudtt(67698);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(215, 25);
            this.buttonOk.Name = jjkxj.mudtt(67657);
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = jjkxj.mudtt(67650);
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // FieldValueFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 249);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelValues);
            this.Controls.Add(this.checkedListBoxValues);
            this.Controls.Add(this.comboBoxFields);
            this.Controls.Add(this.labelFields);
            this.Name = jjkxj.mudtt(67653);
            this.ShowIcon = false; // false -> avoids icon
            this.Text = jjkxj.mudtt(67664);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
