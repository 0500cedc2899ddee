using System;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        // Visual styles have to be enabled before any control is created, or controls fall back to
        // the classic look.
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
    }
}
