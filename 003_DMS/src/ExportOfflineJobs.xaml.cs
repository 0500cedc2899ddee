/*
 * Window that exports a list of jobs to the cloud one after another on a background task,
 * reporting each step in a log list and a progress bar. For each job it starts an export, then
 * polls its state every second until it completes, fails or the window's token is cancelled; a
 * failure leads to a wait for internet access. Afterwards a countdown on the close button closes
 * the window, 10 seconds after success or 60 when some job wasn't exported. Closing the window
 * cancels the token and asks the service to cancel the export tracked in exportingJobId.
 */
using CloudService;
using CloudService.Messages.Responses;
using DmsCloudServiceClient.Messages.Responses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DMS
{
  /// <summary>
  /// Logica di interazione per ExportOfflineJobs.xaml
  /// </summary>
  public partial class ExportOfflineJobs : Window
  {
    dmslib.MainData mainData = null;
    dct.LngDictionary dictionary = null;
    private List<JobResponse> jobsToExport = null;
    private CancellationTokenSource cts = new CancellationTokenSource();
    /// <summary>
    /// Identifier of the job whose export is under way, or empty when none, so Window_Closing knows
    /// whether a cancel request to the service is needed.
    /// </summary>
    private string exportingJobId = "";
    private CloudExport cloudExport = null;
    public ExportOfflineJobs(CloudExport cloudExport, dmslib.MainData mainData, List<JobResponse> jobsToExport, dct.LngDictionary dictionary)
    {
      this.cloudExport = cloudExport;
      this.mainData = mainData;
      this.jobsToExport = jobsToExport;
      this.dictionary = dictionary;
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Runs the export off the UI thread; every UI update from it goes through ShowMessage,
      // ShowProgress or the Dispatcher.
      Task.Factory.StartNew(async () => await SendOfflineJobsTask(cts.Token), cts.Token);
    }

    private async Task SendOfflineJobsTask(CancellationToken token)
    {
      bool internetConnection = InternetConnection.IsAvaillable();
      bool notAllJobsExported= false;
      try
      {
      if (internetConnection)
      {
        bool failed = false;
        for (int i = 0; i < jobsToExport.Count; i++)
        {
          ShortResponse response= new ShortResponse() { ExportState = CloudService.Enums.ExportStates.Progress };

          ShowProgress(i, jobsToExport.Count, 0);
          ShowMessage($"{dictionary.Translate("Exporting")} '{jobsToExport[i].Name}' ({jobsToExport[i].Identifier})");

          exportingJobId = jobsToExport[i].Identifier;
          response = await cloudExport.StartExportAsync(jobsToExport[i].Identifier);


          // Polls once a second: Progress moves the bar, Completed sets it to 100 and clears
          // exportingJobId, and any other state logs an error, sets failed and leaves the loop.
          while (response.ExportState != CloudService.Enums.ExportStates.Completed && !token.IsCancellationRequested)
          {
            await Task.Delay(TimeSpan.FromSeconds(1), token);
            response = await cloudExport.GetExportState(jobsToExport[i].Identifier, 
              jobsToExport[i].StartTime.Value, 
              jobsToExport[i].StopTime.Value,null,null,30);
            if (response.ExportState == CloudService.Enums.ExportStates.Progress)
            {
              ShowProgress(i, jobsToExport.Count, response.Progress);
            }
            else if (response.ExportState == CloudService.Enums.ExportStates.Completed)
            {
              ShowProgress(i, jobsToExport.Count, 100);
              exportingJobId = "";
              dmslib.MyLog.Write(mainData, $"Exporting job '{jobsToExport[i].Name}' ({jobsToExport[i].Identifier}) completed");
              ShowMessage($"{dictionary.Translate("Exporting")} '{jobsToExport[i].Name}' ({jobsToExport[i].Identifier}) {dictionary.Translate("exportCompleted")}");
            }
            else
            {
              dmslib.MyLog.Write(mainData, $"Exporting job '{jobsToExport[i].Name}' ({jobsToExport[i].Identifier}) error {response.Progress}%");
              ShowMessage($"{dictionary.Translate("Exporting")} '{jobsToExport[i].Name}' ({jobsToExport[i].Identifier}) {dictionary.Translate("error")}");
              failed = true;
              break;
            }
          }

          // Up to 100 checks three seconds apart, about 300 seconds, wait for the connection to
          // return; if all fail the counter ends at 0 and the outer loop stops, leaving the
          // remaining jobs unexported.
          int noInternetCnt = 100;
          if (failed)
          {
            notAllJobsExported= true;
            internetConnection = InternetConnection.IsAvaillable();
            while (!internetConnection && noInternetCnt > 0)
            {
              noInternetCnt--;
              dmslib.MyLog.Write(mainData, $"No internet connection!");
              ShowMessage($"{dictionary.Translate("noInternetAccess")}");
              Task.Delay(new TimeSpan(0, 0, 3), cts.Token).Wait();
              internetConnection = InternetConnection.IsAvaillable();
            }
          }
          if (noInternetCnt <= 0) break;
        }
      }
      else
      {
        dmslib.MyLog.Write(mainData, $"No internet connection!");
        ShowMessage($"{dictionary.Translate("noInternetAccess")}");
      }
      }
      catch (Exception ex) when (!(ex is OperationCanceledException) && !token.IsCancellationRequested)
      {
        notAllJobsExported = true;
        dmslib.MyLog.Write(mainData, $"Exporting jobs error: " + ex.Message);
        ShowMessage($"{dictionary.Translate("error")}: {ex.Message}");
      }
      int closeTime = 10;
      if (notAllJobsExported)
        closeTime = 60;
      // The button shows the seconds left: with closeTime 10 it reads Close (9) after the first
      // second down to Close (0), then the window closes; a cancelled token makes the delay throw
      // and ends the countdown.
      for (int i = 0; i < closeTime; i++)
      {
        Task.Delay(new TimeSpan(0, 0, 1), cts.Token).Wait();
        await this.Dispatcher.BeginInvoke(new Action(() =>
        {
          btnClose.Content = dictionary.Translate("Close") + " (" + (closeTime - 1 - i).ToString() + ")";
        }));
      }
      await this.Dispatcher.BeginInvoke(new Action(() =>
      {
        this.Close();
      }));
    }

    private void ShowMessage(string text)
    {
      this.Dispatcher.BeginInvoke(new Action(() =>
      {
        lvLog.Items.Add(text);
        // Scrolls to the newest entry so the latest message stays visible.
        lvLog.ScrollIntoView(lvLog.Items[lvLog.Items.Count- 1]);
      }));
    }

    private void ShowProgress(int job, int numberOfJobs, double progress)
    {
      this.Dispatcher.BeginInvoke(new Action(() =>
      {
        // The job index is zero-based, so job 0 of 3 shows as 1/3.
        LblJobsCounter.Content = $"{job + 1}/{numberOfJobs}";
        pbProgress.Value = progress;
      }));
    }

    private void CancelExporting(string jobIdentifier)
    {
      try
      {
        cloudExport.Cancel(jobIdentifier);
      }
      catch (Exception ex)
      {
        dmslib.MyLog.Write(mainData, $"CancelExportToCloud error: " + ex.Message);
      }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      cts.Cancel();
      this.Close();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      cts.Cancel();

      // Only a job still marked as exporting is cancelled on the service; errors from that call
      // are logged by CancelExporting and don't stop the close.
      if (!string.IsNullOrWhiteSpace(exportingJobId))
        CancelExporting(exportingJobId);

    }
  }
}
