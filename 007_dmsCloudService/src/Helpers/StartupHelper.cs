/*
 * Holds the process start time in UTC, set in Main.
 */
using System;

namespace dmsCloudService.Helpers
{
    public class StartupHelper
    {
        public static DateTime StartupTime { get; set; }
    }
}
