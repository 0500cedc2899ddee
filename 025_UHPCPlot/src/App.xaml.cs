using System.Windows;
using System.Windows.Threading;
using UHPC_Plot.Services;

namespace UHPC_Plot
{
    /// <summary>
    /// The program's start: opens MainWindow and logs errors that nothing else caught.
    /// </summary>
    public partial class App : Application
    {
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogService.WriteToErrorLog(GetType().ToString(), nameof(App_DispatcherUnhandledException), e.Exception.Message, e.Exception.StackTrace);
            DialogUtils.showModernErrorDialog("An unexpected error occurred: " + e.Exception.Message + "\r\nSee the error log in " + GlobalVariables.DefaultUHPCErrorLogFileDirectory);
            e.Handled = true;
        }
    }
}
