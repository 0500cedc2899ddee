// RecordEncodingSelector, for MapConverter's shape-file conversion.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace ElvaRo.WinForms.Charting.Maps
{
    [Description("Shape file reader.")]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    internal class RecordEncodingSelector : Form
    {
        List<SHPRecord> m_listRecords = null;
        int m_iNameIndex = 0;
        int m_iRecordCount = 0;
        /// <summary>
        /// Replaced by ASCII when the constructor selects the first encoding entry.
        /// </summary>
        Encoding m_enc = System.Text.Encoding.UTF8;
  
        const string strEncASCII = "ASCII";
        const string strEncBigEndianUnicode = "BigEndianUnicode";
        const string strEncUnicode = "Unicode";
        const string strEncUTF7 = "UTF7";
        const string strEncUTF8 = "UTF8";
        const string strEncUTF32 = "UTF32";
        const string strEncDefault = "System default";

        ShapefileReader m_shapeFileReader = null;
        string m_strFilename = null;
        bool m_bDataOk = false;

        public RecordEncodingSelector(string strFilename, string layerName)
            : base()
        {
            InitializeComponent();
            m_shapeFileReader = new ShapefileReader();
            // The file name must contain a dot. Everything from the last dot on is replaced, so
            // "maps/world.shp" becomes "maps/world.dbf".
            m_strFilename = strFilename.Substring(0, strFilename.LastIndexOf(".")) + ".dbf";
            textBoxFileName.Text = strFilename;
            textBoxLayerName.Text = layerName;
            m_listRecords = m_shapeFileReader.ReadDBFData(m_strFilename);
         
            if (m_listRecords != null)
            {
                // m_iRecordCount is still 0 here, so this only clears the list. The list is filled
                // when the selections below fire their handlers.
                UpdateRecordNameList();
                m_iRecordCount = m_listRecords.Count;
                // Field names come from the first record only, so every record is read with that
                // record's field order.
                if (0 < m_iRecordCount && m_listRecords[0].Keys != null)
                {
                    comboBoxNameFieldIndex.Items.Clear();
                    for (int i = 0; i < m_listRecords[0].Keys.Count; i++)
                    {
                        comboBoxNameFieldIndex.Items.Add(m_listRecords[0].Keys[i]);
                    }
                }

                comboBoxNameEncoding.Items.Clear();
                comboBoxNameEncoding.Items.Add(strEncASCII);
                comboBoxNameEncoding.Items.Add(strEncBigEndianUnicode);
                comboBoxNameEncoding.Items.Add(strEncUnicode);
                comboBoxNameEncoding.Items.Add(strEncUTF7);
                comboBoxNameEncoding.Items.Add(strEncUTF8);
                comboBoxNameEncoding.Items.Add(strEncUTF32);
                comboBoxNameEncoding.Items.Add(strEncDefault);

                // Setting both selections fires both SelectedIndexChanged handlers. This fills the
                // name list and rereads the file with ASCII, the first encoding entry.
                if (0 < comboBoxNameFieldIndex.Items.Count)
                    comboBoxNameFieldIndex.SelectedIndex = 0;
                comboBoxNameEncoding.SelectedIndex = 0;

                // True only when ReadDBFData returned a list.
                m_bDataOk = true;
            }
            
        }

        public bool DataOK()
        {
            return m_bDataOk;
        }

        public System.Text.Encoding GetEncoding()
        {
            return m_enc;
        }

        /// <summary>
        /// Returns the display text of each record the user marked, in list order. Returns an empty
        /// list when none are marked.
        /// </summary>
        public List<string> GetSelectedNames()
        {
            List<string> names = new List<string>();
            if (0 < listBoxRecordNames.SelectedIndices.Count)
            {
                foreach (int i in listBoxRecordNames.SelectedIndices)
                {
                    names.Add(listBoxRecordNames.Items[i].ToString());
                }
            }
            return names;
        }

        /// <summary>
        /// Index into each record's ValuesRaw, matching the position in the first record's key
        /// list.
        /// </summary>
        public int GetNameFieldIndex()
        {
            return m_iNameIndex;
        }

        private void UpdateRecordNameList()
        {
            listBoxRecordNames.Items.Clear();
            if (m_listRecords != null)
            {
                for (int i = 0; i < m_iRecordCount; i++)
                {
                    // The raw bytes of the name field are decoded with the selected encoding, as the
                    // reader decodes names. m_iNameIndex must be a valid index for every record.
                    listBoxRecordNames.Items.Add(m_enc.GetString(m_listRecords[i].ValuesRaw[m_iNameIndex]));
                }
            }
        }

        private void comboBoxNameFieldIndex_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_iNameIndex = comboBoxNameFieldIndex.SelectedIndex;
            UpdateRecordNameList();
        }

        private void comboBoxNameEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cases must match the strings added in the constructor. An unmatched item leaves
            // m_enc unchanged.
            switch (comboBoxNameEncoding.SelectedItem.ToString())
            {
                case strEncASCII:
                    m_enc = System.Text.Encoding.ASCII;
                    break;
                case strEncBigEndianUnicode:
                    m_enc = System.Text.Encoding.BigEndianUnicode;
                    break;
                case strEncUnicode:
                    m_enc = System.Text.Encoding.Unicode;
                    break;
                case strEncUTF7:
                    m_enc = System.Text.Encoding.UTF7;
                    break;
                case strEncUTF8:
                    m_enc = System.Text.Encoding.UTF8;
                    break;
                case strEncUTF32:
                    m_enc = System.Text.Encoding.UTF32;
                    break;
                case strEncDefault:
                    m_enc = System.Text.Encoding.Default;
                    break;
            }
            // The encoding is handed to the reader before rereading, so the records are rebuilt
            // from the file with it.
            m_shapeFileReader.m_enc = m_enc;
            m_listRecords = m_shapeFileReader.ReadDBFData(m_strFilename);
            UpdateRecordNameList();
        }
        /// <summary> 
        /// Clean up any resources being used. 
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer Generated Code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox listBoxRecordNames;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxNameEncoding;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBoxNameFieldIndex;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxLayerName;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxRecordNames = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxNameEncoding = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.comboBoxNameFieldIndex = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxLayerName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // listBoxRecordNames
            // 
            this.listBoxRecordNames.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxRecordNames.FormattingEnabled = true;
            this.listBoxRecordNames.Location = new System.Drawing.Point(12, 127);
            this.listBoxRecordNames.Name = "listBoxRecordNames";
            this.listBoxRecordNames.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.listBoxRecordNames.Size = new System.Drawing.Size(409, 251);
            this.listBoxRecordNames.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 111);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(247, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Record name list / select records with invalid name";
            // 
            // comboBoxNameEncoding
            // 
            this.comboBoxNameEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNameEncoding.FormattingEnabled = true;
            this.comboBoxNameEncoding.Location = new System.Drawing.Point(198, 76);
            this.comboBoxNameEncoding.Name = "comboBoxNameEncoding";
            this.comboBoxNameEncoding.Size = new System.Drawing.Size(109, 21);
            this.comboBoxNameEncoding.TabIndex = 2;
            this.comboBoxNameEncoding.SelectedIndexChanged += new System.EventHandler(this.comboBoxNameEncoding_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(195, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Name encoding";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(346, 76);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // comboBoxNameFieldIndex
            // 
            this.comboBoxNameFieldIndex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNameFieldIndex.FormattingEnabled = true;
            this.comboBoxNameFieldIndex.Location = new System.Drawing.Point(12, 76);
            this.comboBoxNameFieldIndex.Name = "comboBoxNameFieldIndex";
            this.comboBoxNameFieldIndex.Size = new System.Drawing.Size(180, 21);
            this.comboBoxNameFieldIndex.TabIndex = 5;
            this.comboBoxNameFieldIndex.SelectedIndexChanged += new System.EventHandler(this.comboBoxNameFieldIndex_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Name field";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "File name";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFileName.Location = new System.Drawing.Point(70, 6);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.ReadOnly = true;
            this.textBoxFileName.Size = new System.Drawing.Size(351, 20);
            this.textBoxFileName.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 33);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Layer";
            // 
            // textBoxLayerName
            // 
            this.textBoxLayerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLayerName.Location = new System.Drawing.Point(70, 30);
            this.textBoxLayerName.Name = "textBoxLayerName";
            this.textBoxLayerName.ReadOnly = true;
            this.textBoxLayerName.Size = new System.Drawing.Size(351, 20);
            this.textBoxLayerName.TabIndex = 10;
            // 
            // RecordEncodingSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(433, 392);
            this.Controls.Add(this.textBoxLayerName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBoxNameFieldIndex);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxNameEncoding);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBoxRecordNames);
            this.Name = "RecordEncodingSelector";
            this.ShowIcon = false;
            this.Text = "Select Record Encoding and Invalid Name Fields";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
