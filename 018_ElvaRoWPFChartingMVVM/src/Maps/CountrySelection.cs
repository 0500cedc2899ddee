/*
 * A dialog for choosing a country and then one or more tile providers for it. SetComponents stores
 * the provider entries, fills the country drop-down from the keys of the first entry and selects
 * the first country. Each selection change runs FilterHere, which decodes every entry's value for
 * that country, sorts and de-duplicates the texts and shows them as checkable items. After the
 * dialog closes, GetCountry and GetSelected read the chosen country and the checked texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class CountrySelection : Form
    {
        public CountrySelection()
        {
            this.InitializeComponent();
        }

        internal void SetComponents(List<ProvidersTileURLs> mlistProvidersURL)
        {
            this.m_listProviders = mlistProvidersURL;
            if (0 < mlistProvidersURL.Count)
            {
                List<string> m_strCountryCBItems = new List<string>();
                m_strCountryCBItems.AddRange(mlistProvidersURL[0].Keys);
                int il = m_strCountryCBItems.Count;
                var cl = new object[il];
                for (int zz = 0; zz < il; zz++)
                {
                    cl[zz] = m_strCountryCBItems[zz];
                }
                m_countityCB.Items.AddRange(cl);
                // Moving the index from -1 to 0 raises SelectedIndexChanged, which runs
                // FilterHere.
                m_countityCB.SelectedIndex = 0;
            }
            // Runs the filter directly too, so the list is filled even when the index did not
            // change.
            this.FilterHere(null, null);
        }



        internal List<string> GetSelected()
        {
            List<string> listStrSel = new List<string>();
            // CheckedIndices follow list order, so the result comes back in the sorted display
            // order.
            foreach (int i in m_providersList.CheckedIndices)
            {
                listStrSel.Add(m_providersList.Items[i].ToString());
            }
            return listStrSel;
        }


        /// <summary>
        /// The country's position is found in the first entry's keys and then used to index every
        /// entry's values, so all entries must hold their countries at the same positions.
        /// </summary>
        private void FilterHere(object sender, EventArgs e)
        {
            //filter urlPatterns sent by "here" api
            if (m_listProviders != null && 0 < m_listProviders.Count)
            {
                int i = m_listProviders.Count;
                List<string> listTileProv = new List<string>(i);

                string selectedCountry = m_countityCB.SelectedItem.ToString();
                int country_index = -1;
                int spl;
                for (spl = 0; spl < m_listProviders[0].Keys.Count; spl++)
                {
                    if (m_listProviders[0].Keys[spl] == selectedCountry)
                    {
                        country_index = spl;
                        break;
                    }
                }
                // A country missing from the first entry's keys leaves the provider list as it
                // was.
                if (country_index < 0)
                {
                    return;
                }

                for (spl = 0; spl < i; spl++)
                {
                    listTileProv.Add(tileItemTextEncoding.GetString(m_listProviders[spl].Values[country_index]));
                }
                // Sorting puts equal texts side by side so the loop below can drop duplicates by
                // comparing neighbours. For example, a, a, b becomes a, b, and i falls from 3 to
                // 2.
                listTileProv.Sort();

                for (spl = 0; spl < i - 1; spl++)
                {
                    int splNext = spl + 1;
                    string strE = listTileProv[spl];

                    while (splNext < i && strE == listTileProv[splNext])
                    {
                        listTileProv.RemoveAt(splNext);
                        --i;
                    }
                }

                this.m_providersList.Items.Clear();
                this.m_providersList.Items.AddRange(listTileProv.ToArray());
            }
        }

        internal string GetCountry()
        {
            return m_countityCB.SelectedItem.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Members

        private List<ProvidersTileURLs> m_listProviders;
        private IContainer components;
        private ComboBox m_countityCB;
        private Label label1;
        private CheckedListBox m_providersList;
        private Label label2;
        /// <summary>
        /// UTF-8 decoder that FilterHere uses to turn each entry's byte value into list text.
        /// </summary>
        [NonSerialized]
        private System.Text.Encoding tileItemTextEncoding = System.Text.Encoding.UTF8;
        private Button m_okBtn;
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_countityCB = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_providersList = new System.Windows.Forms.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_countityCB
            // 
            this.m_countityCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_countityCB.FormattingEnabled = true;
            this.m_countityCB.Location = new System.Drawing.Point(15, 26);
            this.m_countityCB.Name = "m_countityCB";
            this.m_countityCB.Size = new System.Drawing.Size(142, 21);
            this.m_countityCB.TabIndex = 3;
            this.m_countityCB.SelectedIndexChanged += new System.EventHandler(this.FilterHere);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Country";
            // 
            // m_providersList
            // 
            this.m_providersList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_providersList.CheckOnClick = true;
            this.m_providersList.FormattingEnabled = true;
            this.m_providersList.Location = new System.Drawing.Point(15, 83);
            this.m_providersList.Name = "m_providersList";
            this.m_providersList.Size = new System.Drawing.Size(278, 154);
            this.m_providersList.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Providers";
            // 
            // m_okBtn
            // 
            this.m_okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okBtn.Location = new System.Drawing.Point(215, 25);
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.Size = new System.Drawing.Size(75, 23);
            this.m_okBtn.TabIndex = 6;
            this.m_okBtn.Text = "OK";
            this.m_okBtn.UseVisualStyleBackColor = true;
            // 
            // CountrySelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 249);
            this.Controls.Add(this.m_okBtn);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_providersList);
            this.Controls.Add(this.m_countityCB);
            this.Controls.Add(this.label1);
            this.Name = "CountrySelection";
            this.ShowIcon = false;
            this.Text = "Providers and Countries";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
