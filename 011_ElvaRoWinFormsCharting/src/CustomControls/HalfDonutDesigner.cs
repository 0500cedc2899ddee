using System.ComponentModel;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.CustomControls
{
    /// <summary>
    /// Creates a HalfDonut User Control.
    /// </summary>
    public partial class HalfDonut
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Disposes the designer and all its containers.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here. The base class releases child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
