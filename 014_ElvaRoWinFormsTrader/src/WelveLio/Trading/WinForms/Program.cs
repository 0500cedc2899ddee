/*
 * Entry point that sets the WinForms visual-style and text-rendering defaults.
 */
using System;
using System.Windows.Forms;

namespace WelveLio.Trading.WinForms
{    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
