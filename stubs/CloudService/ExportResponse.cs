// Stand-in for the CloudService client library (not in the repo): the 007 service's answer from
// api/export and api/export/start, the current run and the state of each of its jobs.
using System;
using System.Collections.Generic;

namespace DmsCloudServiceClient.Messages.Responses
{
  public class ExportResponse
  {
    public Guid? ExportId { get; set; }
    public Dictionary<string, ExportJobResponseShort> Jobs { get; set; }
    public bool IsPaused { get; set; }
  }

  public class ExportJobResponseShort
  {
    public bool IsCompleted { get; set; }
    public bool IsPaused { get; set; }
    public double Progress { get; set; }
  }
}
