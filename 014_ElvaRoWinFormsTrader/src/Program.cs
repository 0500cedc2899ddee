/*
 * Starts the WinForms application with one 1200 by 800 window holding a docked TradingChart.
 */
using System;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        // Both settings must come before any control is created.
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        // The program's window: one TradingChart filling a form.
        var form = new System.Windows.Forms.Form { Text = "ElvaRo Trader", Width = 1200, Height = 800 };
        form.Controls.Add(new ElvaRo.WinForms.Trader.TradingChart { Dock = System.Windows.Forms.DockStyle.Fill });
        System.Windows.Forms.Application.Run(form);
    }
}
