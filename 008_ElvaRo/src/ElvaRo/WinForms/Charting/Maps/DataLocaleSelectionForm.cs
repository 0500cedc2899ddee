using ElvaRo.WinForms.Charting.Maps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Dialog for selecting which language to use for map labels (point of interest data, cities etc).
    /// </summary>
    internal class DataLocaleSelectionForm : Form
    {
        /// <summary>
        /// List of available label locales. Each location is a list of label strings located in the data local file
        /// </summary>
        private List<DataLocales> dataLocales;

        /// <summary>
        /// Designer components.
        /// </summary>
        private IContainer components;

        private System.Windows.Forms.ComboBox cmbLocale;
        private System.Windows.Forms.Label lblLocale;
        private System.Windows.Forms.CheckedListBox clbPois;
        private System.Windows.Forms.Label lblPois;
        private System.Windows.Forms.Button btnOk;

        /// <summary>
        /// Encoding used for reading data local file.
        /// </summary>
        [NonSerialized] private Encoding m_encoding = Encoding.UTF8;

        /// <summary>
        /// Constructor for map data local selection form.
        /// </summary>
        public DataLocaleSelectionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializer for map data local form. Adds each data local info to the form.
        /// </summary>
        /// <param name="dlocales">List of locales of labels coming from data local file.</param>
        internal void AddLocales(List<DataLocales> dlocales)
        {
            // The first entry's lineLocales serves as the list of locale names. Each entry's
            // bytesOfLines is indexed by the same position.
            this.dataLocales = dlocales;
            // Add list of locales from dlocales to locale selector,
            // by first selecting list of locales separeted by line of a certain locale,
            // and then each locale to locale selector
            if (dlocales.Count > 0)
            {
                var items = new List<string>();
                items.AddRange(dlocales[0].lineLocales);
                Int32 itemCount = items.Count;
                Object[] itemsArray = new Object[itemCount];
                for (Int32 i = 0; i < itemCount; ++i)
                    itemsArray[i] = items[i];
                cmbLocale.Items.AddRange(itemsArray);
                // visually select first of the locales
                cmbLocale.SelectedIndex = 0;
            }

            // Fills the POI list directly, whether or not setting SelectedIndex above raised the
            // event. With no locales it does nothing.
            cmbLocale_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Returns user-selected list of poi data locales.
        /// </summary>
        /// <returns>User-selected list of poi data locales.</returns>
        internal List<string> GetPoiLocales()
        {
            var list = new List<string>();
            foreach (int ind in clbPois.CheckedIndices)
            {
                list.Add(clbPois.Items[ind].ToString());
            }

            return list;
        }

        /// <summary>
        /// Called after user selects a new language for the map's labels.
        /// Clear previous locale language options and add new languages to choose from.
        /// </summary>
        private void cmbLocale_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dataLocales != null && dataLocales.Count > 0)
            {
                int nLinesOfText = dataLocales.Count;
                List<string> selectedLocalesUnique = new List<string>(nLinesOfText);
                // Assumes a selected item exists whenever there are locales, which AddLocales
                // ensures by selecting index 0.
                string selectedLocale = cmbLocale.SelectedItem.ToString();

                #region MatchingLabels
                // Locale selection matching begins, user has selected a certain locale and we match that with a line that contains labels of that locale
                int selectedLine = -1;
                int i;

                // find index of the selected locale
                for (i = 0; i < dataLocales[0].lineLocales.Count; i++)
                {
                    if (dataLocales[0].lineLocales[i] == selectedLocale)
                    {
                        selectedLine = i;
                        break;
                    }
                }

                // No match, skip label locale matching and UI updating
                if (selectedLine < 0)
                    return;

                // Match all labels of the selected locale to a list for our locale selection
                for (i = 0; i < nLinesOfText; i++)
                {
                    // Takes one string per data entry, all from the column of the selected locale,
                    // decoded with m_encoding.
                    selectedLocalesUnique.Add(m_encoding.GetString(dataLocales[i].bytesOfLines[selectedLine]));
                }
                #endregion MatchingLabels


                #region MakingLabelsUnique
                // Make sure the chosen labels are unique. It may not be unique if some corner cases happen where multi letter characters would result as the same char.
                selectedLocalesUnique.Sort();
                // Sorting puts equal strings next to each other, so each run is collapsed to one
                // entry. nLinesOfText shrinks with the list to stay a valid bound. For example, a,
                // a, b becomes a, b.
                for(i = 0; i < nLinesOfText-1; ++i)
                {
                    int matched = i + 1;
                    string duplicate = selectedLocalesUnique[i];
                    // Delete all duplicates from list
                    while(matched < nLinesOfText && duplicate == selectedLocalesUnique[matched])
                    {
                        nLinesOfText--;
                        selectedLocalesUnique.RemoveAt(matched);
                    }
                }
                #endregion


                // Show found valid language options in the list
                clbPois.Items.Clear(); // Remove any prevously displayed locales

                Object[] chosenItems = selectedLocalesUnique.ToArray();
                clbPois.Items.AddRange(chosenItems);
            }

        }

        /// <summary>
        /// Return user selected locale string.
        /// </summary>
        /// <returns>User selected language string.</returns>
        internal string GetSelectedLanguage()
        {
            // Throws if nothing is selected, which can only happen when AddLocales received no
            // locales.
            return cmbLocale.SelectedItem.ToString();
        }

        /// <summary>
        /// Called when the language data selection form is closed. Does clean up.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbLocale = new System.Windows.Forms.ComboBox();
            this.lblLocale = new System.Windows.Forms.Label();
            this.clbPois = new System.Windows.Forms.CheckedListBox();
            this.lblPois = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cmbLocale
            // 
            this.cmbLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLocale.FormattingEnabled = true;
            this.cmbLocale.Location = new System.Drawing.Point(15, 26);
            this.cmbLocale.Name = gtbbp.ljpln(55983);
            this.cmbLocale.Size = new System.Drawing.Size(142, 21);
            this.cmbLocale.TabIndex = 3;
            this.cmbLocale.SelectedIndexChanged += new System.EventHandler(this.cmbLocale_SelectedIndexChanged);
            // 
            // lblLocale
            // 
            this.lblLocale.AutoSize = true;
            this.lblLocale.Location = new System.Drawing.Point(12, 9);
            this.lblLocale.Name = gtbbp.ljpln(55937);
            this.lblLocale.Size = new System.Drawing.Size(29, 13);
            this.lblLocale.TabIndex = 2;
            this.lblLocale.Text = gtbbp.ljpln(55944);
            // 
            // clbPois
            // 
            this.clbPois.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.clbPois.CheckOnClick = true;
            this.clbPois.FormattingEnabled = true;
            this.clbPois.Location = new System.Drawing.Point(15, 83);
            this.clbPois.Name = gtbbp.ljpln(56038);
            this.clbPois.Size = new System.Drawing.Size(278, 154);
            this.clbPois.TabIndex = 4;
            // 
            // lblPois
            // 
            this.lblPois.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblPois.AutoSize = true;
            this.lblPois.Location = new System.Drawing.Point(12, 64);
            this.lblPois.Name = gtbbp.ljpln(56012);
            this.lblPois.Size = new System.Drawing.Size(39, 13);
            this.lblPois.TabIndex = 5;
            this.lblPois.Text = gtbbp.ljpln(55845);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(215, 25);
            this.btnOk.Name = gtbbp.ljpln(55852);
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = gtbbp.ljpln(55829);
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 249);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblPois);
            this.Controls.Add(this.clbPois);
            this.Controls.Add(this.cmbLocale);
            this.Controls.Add(this.lblLocale);
            this.Name = gtbbp.ljpln(56816);
            this.ShowIcon = false;
            this.Text = gtbbp.ljpln(56686);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
