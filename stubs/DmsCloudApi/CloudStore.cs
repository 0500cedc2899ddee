// Stand-in for the cloud API and the auth API that the dms cloud service calls: the in-memory
// store behind its routes, seeded from store.json when that file is there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DmsCloudApi
{
	public class CloudValue
	{
		public DateTime Time { get; set; }
		public double Value { get; set; }
	}

	public class CloudChannel
	{
		public string Name { get; set; }
		public string UnitConnection { get; set; }
		public string MeasureUnit { get; set; }
		public List<CloudValue> Values { get; set; } = new List<CloudValue>();
	}

	public class CloudJob
	{
		public string StandardIdentifier { get; set; }
		public string Name { get; set; }
		public int JobType { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime? StopTime { get; set; }
		public Guid? LicenseId { get; set; }
		public Guid? CompanyId { get; set; }
		public List<CloudChannel> Channels { get; set; } = new List<CloudChannel>();
	}

	public class CloudLicense
	{
		public Guid LicenseId { get; set; }
		public string Email { get; set; }
		public DateTime ExpirationDate { get; set; }
	}

	public class CloudCompany
	{
		public Guid Id { get; set; }
		public string RootUserEmail { get; set; }
		public bool IsActivated { get; set; }
		public List<CloudLicense> Licenses { get; set; } = new List<CloudLicense>();
	}

	public class CloudStore
	{
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

		public List<CloudJob> Jobs { get; set; } = new List<CloudJob>();
		public List<CloudCompany> Companies { get; set; } = new List<CloudCompany>();
		[JsonIgnore]
		public HashSet<string> Tokens { get; } = new HashSet<string>();

		public static CloudStore Load(string path)
		{
			return File.Exists(path) ? JsonSerializer.Deserialize<CloudStore>(File.ReadAllText(path), JsonOptions) : new CloudStore();
		}

		public CloudJob FindJob(string standardIdentifier) => Jobs.FirstOrDefault(y => y.StandardIdentifier == standardIdentifier);

		public CloudChannel FindChannel(string standardIdentifier, string unitConnection, string name) =>
			FindJob(standardIdentifier)?.Channels.FirstOrDefault(y => y.UnitConnection == unitConnection && y.Name == name);

		/// <summary>
		/// Adds the job, or updates its fields and adds the channels it did not have; values stay.
		/// </summary>
		public void SaveJob(CloudJob job)
		{
			var stored = FindJob(job.StandardIdentifier);
			if (stored == null)
			{
				job.Channels ??= new List<CloudChannel>();
				Jobs.Add(job);
				return;
			}
			stored.Name = job.Name;
			stored.JobType = job.JobType;
			stored.StartTime = job.StartTime;
			stored.StopTime = job.StopTime;
			stored.LicenseId = job.LicenseId;
			stored.CompanyId = job.CompanyId;
			foreach (var channel in job.Channels ?? new List<CloudChannel>())
			{
				if (FindChannel(job.StandardIdentifier, channel.UnitConnection, channel.Name) == null)
				{
					stored.Channels.Add(channel);
				}
			}
		}

		/// <summary>
		/// Keeps the values in time order; a value at a time already held replaces it.
		/// </summary>
		public static void AddValues(CloudChannel channel, IEnumerable<CloudValue> values)
		{
			var byTime = channel.Values.ToDictionary(y => y.Time);
			foreach (var value in values)
			{
				byTime[value.Time] = value;
			}
			channel.Values = byTime.Values.OrderBy(y => y.Time).ToList();
		}
	}
}
