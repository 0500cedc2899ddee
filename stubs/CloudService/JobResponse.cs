// Stand-in for DmsCloudServiceClient.Messages.Responses.JobResponse (the CloudService client library,
// not in the repo): a local job as the 007 service returns it from api/jobs.
using System;
using System.Collections.Generic;
using CloudService.Enums;

namespace DmsCloudServiceClient.Messages.Responses
{
  public class JobResponse
  {
    public string Identifier { get; set; }
    public string Name { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? StopTime { get; set; }
    public JobStatus? Status { get; set; }
    public List<ChannelResponse> Channels { get; set; }
  }
}
