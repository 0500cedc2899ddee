using System;

namespace dmsCloudService.Common.Providers
{
	public static class DateTimeProvider
	{
		/// <summary>
		/// The IANA region name of a time zone (for example Europe/Rome), as the cloud expects in
		/// its timezone header; Windows ids are converted, an unknown id is returned as it is.
		/// </summary>
		public static string GetRegionName(TimeZoneInfo timeZone)
		{
			if (timeZone.HasIanaId)
			{
				return timeZone.Id;
			}

			return TimeZoneInfo.TryConvertWindowsIdToIanaId(timeZone.Id, out var ianaId) ? ianaId : timeZone.Id;
		}
	}
}
