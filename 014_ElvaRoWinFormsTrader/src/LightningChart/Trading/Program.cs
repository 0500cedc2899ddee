/*
 * Sets process-wide Windows Forms rendering options; Main opens no form and runs no message loop,
 * so it then returns.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;

namespace LightningChart.Trading
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created; false makes controls draw text with GDI
            // TextRenderer.
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
