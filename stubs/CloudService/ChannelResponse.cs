// Stand-in for the CloudService client library (not in the repo): a job's channel as the 007 service
// returns it; ExportedUntil marks how far its data has reached the cloud.
using System;

namespace DmsCloudServiceClient.Messages.Responses
{
  public class ChannelResponse
  {
    public string Name { get; set; }
    public string UnitConnection { get; set; }
    public DateTime? ExportedUntil { get; set; }
  }
}
