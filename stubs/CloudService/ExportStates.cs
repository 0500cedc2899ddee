// Stand-in for CloudService.Enums.ExportStates (the CloudService client library, not in the repo):
// the state of one job's export as the 007 service reports it.
namespace CloudService.Enums
{
  public enum ExportStates
  {
    Progress,
    Completed,
    Paused,
    Failed
  }
}
