// WizFormNew2: the shape-file selection dialog MapConverter shows (SelectFilesAndConvert, ConvertWithUserInterface,
// which Map.ImportNewLayer calls), in its plainest working form: the shape files with a layer name and type each,
// the base (filter) layer, the text encoding and an optional stored definition file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class WizFormNew2 : Form
    {
        /// <summary>
        /// Definition (configuration) file chosen by the user; empty when MapConverter is to write a temporary one.
        /// </summary>
        internal string returndefinitionfilename = "";

        // The names MapConverter.GetEncoding recognises.
        private static readonly string[] s_encodingNames = { "Default", "ASCII", "UTF8", "Unicode", "BigEndianUnicode", "UTF32", "UTF7" };

        private readonly DataGridView m_grid = new DataGridView();
        private readonly ComboBox m_comboBaseLayer = new ComboBox();
        private readonly ComboBox m_comboEncoding = new ComboBox();
        private readonly TextBox m_textDefinition = new TextBox();

        public WizFormNew2()
            : this(null)
        {
        }

        public WizFormNew2(string filePath)
        {
            Text = "Shape file import";
            Width = 640;
            Height = 420;

            m_grid.Dock = DockStyle.Top;
            m_grid.Height = 220;
            m_grid.AllowUserToAddRows = false;
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "File", ReadOnly = true, Width = 300 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Layer name", Width = 140 });
            DataGridViewComboBoxColumn typeColumn = new DataGridViewComboBoxColumn { HeaderText = "Layer type", Width = 120 };
            foreach (MapLayer.LayerType type in Enum.GetValues(typeof(MapLayer.LayerType)))
                typeColumn.Items.Add(type.ToString());
            m_grid.Columns.Add(typeColumn);

            Button buttonAdd = new Button { Text = "Add files...", Left = 10, Top = 230, Width = 100 };
            buttonAdd.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Shape files|*.shp", Multiselect = true })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        foreach (string file in dlg.FileNames)
                            AddFile(file);
                }
            };

            Label labelBase = new Label { Text = "Base layer:", Left = 10, Top = 266, Width = 100 };
            m_comboBaseLayer.SetBounds(110, 262, 200, 24);
            m_comboBaseLayer.DropDownStyle = ComboBoxStyle.DropDownList;

            Label labelEncoding = new Label { Text = "Encoding:", Left = 10, Top = 298, Width = 100 };
            m_comboEncoding.SetBounds(110, 294, 200, 24);
            m_comboEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboEncoding.Items.AddRange(s_encodingNames);
            m_comboEncoding.SelectedIndex = 0;

            Label labelDefinition = new Label { Text = "Definition file:", Left = 10, Top = 330, Width = 100 };
            m_textDefinition.SetBounds(110, 326, 380, 24);

            Button buttonOK = new Button { Text = "OK", Left = 420, Top = 356, Width = 90, DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Text = "Cancel", Left = 520, Top = 356, Width = 90, DialogResult = DialogResult.Cancel };
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormClosing += (s, e) => returndefinitionfilename = m_textDefinition.Text.Trim();

            Controls.AddRange(new Control[] { m_grid, buttonAdd, labelBase, m_comboBaseLayer, labelEncoding, m_comboEncoding,
                labelDefinition, m_textDefinition, buttonOK, buttonCancel });

            if (!string.IsNullOrEmpty(filePath))
                AddFile(filePath);
            UpdateBaseLayers();
        }

        private void AddFile(string file)
        {
            m_grid.Rows.Add(file, Path.GetFileNameWithoutExtension(file), MapLayer.LayerType.Land.ToString());
            UpdateBaseLayers();
        }

        private void UpdateBaseLayers()
        {
            m_comboBaseLayer.Items.Clear();
            m_comboBaseLayer.Items.Add("(none)");
            for (int i = 0; i < m_grid.Rows.Count; i++)
                m_comboBaseLayer.Items.Add((i + 1).ToString() + ": " + m_grid.Rows[i].Cells[1].Value);
            m_comboBaseLayer.SelectedIndex = 0;
        }

        /// <summary>Selected shape files with their paths.</summary>
        internal string[] GetSelectedFiles()
        {
            List<string> files = new List<string>();
            foreach (DataGridViewRow row in m_grid.Rows)
                files.Add((string)row.Cells[0].Value);
            return files.ToArray();
        }

        /// <summary>Layer name of each selected file.</summary>
        internal string[] GetItemName()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewRow row in m_grid.Rows)
                names.Add(Convert.ToString(row.Cells[1].Value));
            return names.ToArray();
        }

        /// <summary>Layer type of each selected file.</summary>
        internal MapLayer.LayerType[] GetLayerTypes()
        {
            List<MapLayer.LayerType> types = new List<MapLayer.LayerType>();
            foreach (DataGridViewRow row in m_grid.Rows)
                types.Add((MapLayer.LayerType)Enum.Parse(typeof(MapLayer.LayerType), Convert.ToString(row.Cells[2].Value)));
            return types.ToArray();
        }

        /// <summary>
        /// The callers hand this index to the shape-file reader as its base (filter) layer and store it in the definition
        /// file's NumberOfLayers element, which UseConfiguration reads back as the base layer: -1 for none.
        /// </summary>
        internal int GetSelctedEncodingIndex()
        {
            return m_comboBaseLayer.SelectedIndex - 1;
        }

        /// <summary>Name of the selected text encoding (as MapConverter.GetEncoding reads it).</summary>
        internal string GetEncodingName()
        {
            return (string)m_comboEncoding.SelectedItem;
        }
    }
}
