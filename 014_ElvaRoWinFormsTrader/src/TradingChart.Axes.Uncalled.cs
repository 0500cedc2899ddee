// Uncalled member of TradingChart (014 TradingChart.Axes.cs), kept out of the build: nothing subscribes
// PictureBox_Click, and the snapshot preview it hides (_snapshotPreview) is declared by no part. Moved here verbatim.
using System;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart
    {
        private void PictureBox_Click(object sender, EventArgs e)
        {
            this._snapshotPreview.Picture.Visible = false;
        }
    }
}
