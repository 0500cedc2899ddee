/*
 * Holds a fixed description of an audio playback device. Identity rests only on DriverGuid: Equals
 * and GetHashCode both use it and ignore the description and module name, so two entries with
 * different text but the same GUID count as one device in lists and dictionaries.
 */
using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Describes an audio playback device.
    /// </summary>
    public class PlaybackDeviceInfo
    {
        /// <summary></summary>
        public readonly string Description;
        /// <summary></summary>
        public readonly Guid DriverGuid;
        /// <summary></summary>
        public readonly string ModuleName;

        private PlaybackDeviceInfo()
        {
            Description = "";
            DriverGuid = Guid.Empty;
            ModuleName = "";
        }

        /// <summary></summary>
        public PlaybackDeviceInfo(string description, Guid driverId, string moduleName)
        {
            // The values are stored unchecked, so a null description makes ToString return null.
            Description = description;
            DriverGuid = driverId;
            ModuleName = moduleName;
        }

        /// <summary></summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary></summary>
        public override bool Equals(object obj)
        {
            PlaybackDeviceInfo other = obj as PlaybackDeviceInfo;
            // Null, a RecordingDeviceInfo or any other type yields false, even when the GUID
            // matches.
            if (other != null && other.DriverGuid == DriverGuid)
                return true;
            return false;
        }

        /// <summary></summary>
        public override int GetHashCode()
        {
            return DriverGuid.GetHashCode();
        }
    }
}
