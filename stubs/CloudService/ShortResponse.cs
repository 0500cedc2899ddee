// Stand-in for CloudService.Messages.Responses.ShortResponse (the CloudService client library, not in
// the repo): one job's export state and progress in percent.
using CloudService.Enums;

namespace CloudService.Messages.Responses
{
  public class ShortResponse
  {
    public ExportStates ExportState { get; set; }
    public double Progress { get; set; }
    public string Error { get; set; }
  }
}
