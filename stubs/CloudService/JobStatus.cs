// Stand-in for the CloudService client library (not in the repo): a local job's export status as the
// 007 service names it (api/jobs/{identifier}/with-statuses).
namespace CloudService.Enums
{
  public enum JobStatus
  {
    NoChannels,
    NotExported,
    PartiallyExported,
    Exported,
    Exporting,
    Paused
  }
}
