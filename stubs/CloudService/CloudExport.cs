// Stand-in for CloudService.CloudExport (the CloudService client library, not in the repo): starts,
// follows and cancels the export of a job to the cloud through the local 007 service (dmsCloudService)
// and its routes api/export/start, api/export, api/jobs/{identifier}/with-statuses and
// api/export/cancel/by-job-identifier/{identifier}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CloudService.Enums;
using CloudService.Messages.Responses;
using DmsCloudServiceClient.Messages.Responses;
using Newtonsoft.Json;

namespace CloudService
{
  public class CloudExport
  {
    private readonly Uri serviceUrl;

    /// <param name="serviceUrl">Address of the dmsCloudService, for instance http://localhost:7001/.</param>
    public CloudExport(string serviceUrl)
    {
      this.serviceUrl = new Uri(serviceUrl.EndsWith("/") ? serviceUrl : serviceUrl + "/");
    }

    /// <summary>The local jobs that the service knows.</summary>
    public async Task<List<JobResponse>> GetJobsAsync()
    {
      using (HttpClient client = CreateClient(30))
        return JsonConvert.DeserializeObject<List<JobResponse>>(await client.GetStringAsync("api/jobs"));
    }

    /// <summary>Asks the service to export the job. A refused request, or no service, gives Failed.</summary>
    public async Task<ShortResponse> StartExportAsync(string jobIdentifier)
    {
      try
      {
        using (HttpClient client = CreateClient(30))
        {
          string body = JsonConvert.SerializeObject(new { JobIdentifiers = new[] { jobIdentifier } });
          HttpResponseMessage message = await client.PostAsync("api/export/start", new StringContent(body, Encoding.UTF8, "application/json"));
          string text = await message.Content.ReadAsStringAsync();
          if (!message.IsSuccessStatusCode)
            return new ShortResponse { ExportState = ExportStates.Failed, Error = text };
          return FromRun(JsonConvert.DeserializeObject<ExportResponse>(text), jobIdentifier)
            ?? new ShortResponse { ExportState = ExportStates.Progress };
        }
      }
      catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
      {
        return new ShortResponse { ExportState = ExportStates.Failed, Error = ex.Message };
      }
    }

    /// <summary>
    /// The job's state in the running export. Once the job has left the run, its channels tell:
    /// all exported is Completed; still exporting gives the share of [from, to] (by default the job's
    /// start and stop time) that the channels have reached; anything else is Failed.
    /// </summary>
    public async Task<ShortResponse> GetExportState(string jobIdentifier, DateTime startTime, DateTime stopTime,
      DateTime? from, DateTime? to, int timeoutSeconds)
    {
      try
      {
        using (HttpClient client = CreateClient(timeoutSeconds))
        {
          ExportResponse run = JsonConvert.DeserializeObject<ExportResponse>(await client.GetStringAsync("api/export"));
          ShortResponse inRun = FromRun(run, jobIdentifier);
          if (inRun != null) return inRun;

          JobResponse job = JsonConvert.DeserializeObject<JobResponse>(
            await client.GetStringAsync("api/jobs/" + Uri.EscapeDataString(jobIdentifier) + "/with-statuses"));
          if (job?.Status == JobStatus.Exported)
            return new ShortResponse { ExportState = ExportStates.Completed, Progress = 100 };
          if (job?.Status == JobStatus.Exporting || job?.Status == JobStatus.Paused)
            return new ShortResponse
            {
              ExportState = job.Status == JobStatus.Paused ? ExportStates.Paused : ExportStates.Progress,
              Progress = Progress(job.Channels, from ?? startTime, to ?? stopTime)
            };
          return new ShortResponse { ExportState = ExportStates.Failed, Error = job?.Status?.ToString() };
        }
      }
      catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
      {
        return new ShortResponse { ExportState = ExportStates.Failed, Error = ex.Message };
      }
    }

    /// <summary>Stops the export of one job.</summary>
    public void Cancel(string jobIdentifier)
    {
      using (HttpClient client = CreateClient(30))
      {
        HttpResponseMessage message = client.PostAsync("api/export/cancel/by-job-identifier/" + Uri.EscapeDataString(jobIdentifier), null).Result;
        message.EnsureSuccessStatusCode();
      }
    }

    private static ShortResponse FromRun(ExportResponse run, string jobIdentifier)
    {
      if (run?.ExportId == null || run.Jobs == null || !run.Jobs.TryGetValue(jobIdentifier, out ExportJobResponseShort job))
        return null;
      if (job.IsCompleted) return new ShortResponse { ExportState = ExportStates.Completed, Progress = 100 };
      return new ShortResponse { ExportState = job.IsPaused ? ExportStates.Paused : ExportStates.Progress, Progress = job.Progress };
    }

    private static double Progress(List<ChannelResponse> channels, DateTime from, DateTime to)
    {
      if (channels == null || channels.Count == 0 || to <= from) return 0;
      double span = (to - from).TotalSeconds;
      return channels.Average(c => c.ExportedUntil.HasValue ? Math.Max(0, Math.Min(1, (c.ExportedUntil.Value - from).TotalSeconds / span)) : 0) * 100;
    }

    private HttpClient CreateClient(int timeoutSeconds)
    {
      return new HttpClient { BaseAddress = serviceUrl, Timeout = TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 30) };
    }
  }
}
