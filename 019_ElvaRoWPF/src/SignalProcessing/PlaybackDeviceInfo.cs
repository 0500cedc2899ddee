/*
 * Describes one playback device, identified by its driver GUID, which InitializeBuffer uses to
 * open DirectSound. Equality compares only the GUID.
 */
using System;

namespace ElvaRo.WPF.SignalProcessing;

public class PlaybackDeviceInfo
{
	public readonly string Description;

	public readonly Guid DriverGuid;

	public readonly string ModuleName;

	/// <summary>
	/// Fills every field with empty values.
	/// </summary>
	private PlaybackDeviceInfo()
	{
		Description = "";
		DriverGuid = Guid.Empty;
		ModuleName = "";
	}

	public PlaybackDeviceInfo(string description, Guid driverId, string moduleName)
	{
		Description = description;
		DriverGuid = driverId;
		ModuleName = moduleName;
	}

	public override string ToString()
	{
		return Description;
	}

	public override bool Equals(object obj)
	{
		PlaybackDeviceInfo playbackDeviceInfo = obj as PlaybackDeviceInfo;
		if (playbackDeviceInfo != null && playbackDeviceInfo.DriverGuid == DriverGuid)
		{
			return true;
		}
		return false;
	}

	public override int GetHashCode()
	{
		// Combines all three fields. Description or ModuleName must not be null.
		return Description.GetHashCode() ^ DriverGuid.GetHashCode() ^ ModuleName.GetHashCode();
	}
}
