using System.Windows.Forms;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    internal class TileProvider : Form
    {
        public TileProvider(string strProvider)
        {
            this.InitializeComponent();
            this.m_tileProvider.Text = strProvider;
        }

        public string GetTileProvider()
        {
            return this.m_tileProviderUri.Text.Trim();
        }

        /// <summary>
        /// Enter accepts and Escape cancels from inside the address box, since the form has no
        /// AcceptButton or CancelButton set.
        /// </summary>
        private void EditKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            else if (e.KeyChar == (char)27)
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_providerName = new System.Windows.Forms.Label();
            this.m_tileProvider = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_tileProviderUri = new System.Windows.Forms.TextBox();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_providerName
            // 
            this.m_providerName.AutoSize = true;
            this.m_providerName.Location = new System.Drawing.Point(12, 9);
            this.m_providerName.Name = "m_providerName";
            this.m_providerName.Size = new System.Drawing.Size(52, 13);
            this.m_providerName.TabIndex = 3;
            this.m_providerName.Text = "Provider name";
            // 
            // m_tileProvider
            // 
            this.m_tileProvider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tileProvider.Location = new System.Drawing.Point(15, 25);
            this.m_tileProvider.Name = "m_tileProvider";
            this.m_tileProvider.ReadOnly = true;
            this.m_tileProvider.Size = new System.Drawing.Size(334, 20);
            this.m_tileProvider.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Provider - t";
            // 
            // m_tileProviderUri
            // 
            this.m_tileProviderUri.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tileProviderUri.Location = new System.Drawing.Point(15, 64);
            this.m_tileProviderUri.Name = "m_tileProviderUri";
            this.m_tileProviderUri.Size = new System.Drawing.Size(334, 20);
            this.m_tileProviderUri.TabIndex = 1;
            this.m_tileProviderUri.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditKeyPress);
            // 
            // m_okBtn
            // 
            this.m_okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okBtn.Location = new System.Drawing.Point(362, 64);
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.Size = new System.Drawing.Size(75, 23);
            this.m_okBtn.TabIndex = 2;
            this.m_okBtn.Text = "OK";
            this.m_okBtn.UseVisualStyleBackColor = true;
            // 
            // TileProvider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 107);
            this.Controls.Add(this.m_okBtn);
            this.Controls.Add(this.m_tileProviderUri);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_tileProvider);
            this.Controls.Add(this.m_providerName);
            this.Name = "TileProvider";
            this.ShowIcon = false;
            this.Text = "Tile provider settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Members        
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label m_providerName;
        private System.Windows.Forms.TextBox m_tileProvider;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_tileProviderUri;
        private System.Windows.Forms.Button m_okBtn;
        #endregion
    }
}
