// ItemFilter: a dialog that picks one field of the shape records and the values of that field to filter by;
// FieldSelector.buttonSelectItemFilter_Click opens it.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElvaRo.WPF.Charting.Maps
{
	/// <summary>
	/// Dialog that lists the fields of a set of shape records and the distinct values of the chosen
	/// field; the checked values and the field name are read back after OK.
	/// </summary>
	internal class ItemFilter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox comboBoxField;
		private System.Windows.Forms.CheckedListBox checkedListBoxValues;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private List<SHPRecord> m_records;
		// The same decoding FieldSelector compares the chosen values with.
		System.Text.Encoding m_enc = System.Text.Encoding.UTF8;

		public ItemFilter()
		{
			this.comboBoxField = new System.Windows.Forms.ComboBox();
			this.checkedListBoxValues = new System.Windows.Forms.CheckedListBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.comboBoxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxField.Location = new System.Drawing.Point(8, 8);
			this.comboBoxField.Size = new System.Drawing.Size(272, 21);
			this.comboBoxField.SelectedIndexChanged += new System.EventHandler(this.comboBoxField_SelectedIndexChanged);
			this.checkedListBoxValues.CheckOnClick = true;
			this.checkedListBoxValues.Location = new System.Drawing.Point(8, 36);
			this.checkedListBoxValues.Size = new System.Drawing.Size(272, 244);
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(124, 288);
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(205, 288);
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(288, 319);
			this.Controls.Add(this.comboBoxField);
			this.Controls.Add(this.checkedListBoxValues);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Item filter";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Fields come from the first record's keys, as in FieldSelector.SetRecords.
		/// </summary>
		internal void SetRecords(List<SHPRecord> records)
		{
			m_records = records;
			this.comboBoxField.Items.Clear();
			if( m_records != null && m_records.Count > 0 )
			{
				this.comboBoxField.Items.AddRange(m_records[0].Keys.ToArray());
				if( this.comboBoxField.Items.Count > 0 )
					this.comboBoxField.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Lists each value of the chosen field once, in record order.
		/// </summary>
		private void comboBoxField_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.checkedListBoxValues.Items.Clear();
			int indexField = this.comboBoxField.SelectedIndex;
			if( m_records == null || indexField < 0 )
				return;
			HashSet<string> seen = new HashSet<string>();
			for( int i = 0; i < m_records.Count; ++i )
			{
				if( indexField >= m_records[i].ValuesRaw.Count )
					continue;
				string value = m_enc.GetString(m_records[i].ValuesRaw[indexField]);
				if( seen.Add(value) )
					this.checkedListBoxValues.Items.Add(value);
			}
		}

		internal List<string> GetCheckedItems()
		{
			List<string> items = new List<string>(this.checkedListBoxValues.CheckedItems.Count);
			foreach( object item in this.checkedListBoxValues.CheckedItems )
				items.Add(item.ToString());
			return items;
		}

		internal string GetItemField()
		{
			return this.comboBoxField.SelectedItem != null ? this.comboBoxField.SelectedItem.ToString() : string.Empty;
		}
	}
}
